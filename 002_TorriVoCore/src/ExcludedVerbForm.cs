/*
 * Row type whose primary key is a verb form id; DatabaseService reads it once and drops it.
 */
using SQLite;

namespace TorriVo.Core
{
    internal class ExcludedVerbForm
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}

/*
 * Row type whose primary key is the id of a disabled verb.
 */
using SQLite;

namespace TorriVo.Core
{
    internal class DisabledVerb
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}

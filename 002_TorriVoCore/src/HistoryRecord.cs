/*
 * One practice event: the verb form, its health before and after, and a timestamp; the
 * auto-increment Id follows insertion order.
 */
using SQLite;

namespace TorriVo.Core
{
    public class HistoryRecord
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int VerbFormId { get; set; }
        public string VerbForm { get; set; }
        public uint OldHealth { get; set; }
        public uint NewHealth { get; set; }
        public long Timestamp { get; set; }
    }
}

/*
 * Maps rows of db_version, each holding a major and minor version with the time it was written.
 * DbAdapter.GetLastDbVersion reads the highest one.
 */
using System;

namespace Melmevan.Db
{
    [DbTable("db_version")]
    public class DbVersion
    {
        [DbField(DbValueType.Int, "major", false)]
        public int Major { get; set; }

        [DbField(DbValueType.Int, "minor", false)]
        public int Minor { get; set; }

        [DbField(DbValueType.TimeStamp, "update_time", false)]
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// Major is compared first, then minor: 2.1 against 1.9 gives 1, and 2.1 against 2.3 gives
        /// -1.
        /// </summary>
        public int Compare(int major, int minor) {
            if (Major > major) return 1;
            if (Major < major) return -1;
            if (Minor > minor) return 1;
            if (Minor < minor) return -1;
            return 0;
        }

        public override string ToString() {
            return $"{UpdateTime}:{Major}.{Minor}";
        }
    }
}

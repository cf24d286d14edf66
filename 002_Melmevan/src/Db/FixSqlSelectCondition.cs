/*
 * A condition that places a fixed SQL fragment straight into the WHERE clause and adds no
 * parameters, so the fragment must contain any values itself.
 */
using System.Collections.Generic;
using System.Data.Common;
namespace Melmevan.Db
{
    public class FixSqlSelectCondition : ISelectCondition
    {
        public string CondSql { get; set; }
        public FixSqlSelectCondition(string condSql) {
            CondSql = condSql;
        }

        public void AddDbParameters(DbCommand cmd)
        {
        }

        public List<DbParameter> CreateDbPararmeters(DbCommand cmd)
        {
            return new List<DbParameter>();
        }

        public string GetConditionString()
        {
            return CondSql;
        }
    }
}

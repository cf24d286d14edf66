/*
 * Gathers what DbAdapter's select methods take for one query: columns, condition, grouping, order
 * and limit. It also holds an optional column fetcher and a handler run on each built object.
 */
using System;
using System.Data.Common;

namespace Melmevan.Db
{
    public class SearchOption<T> {
        /// <summary>
        /// A null value here also falls back to *.
        /// </summary>
        public virtual string SelectColNames { get; set; } = "*";
        public virtual int SpecifiedKi { get; set; }
        public virtual ISelectCondition Cond { get; set; }
        public virtual string GroupBy { get; set; }
        public virtual string Order { get; set; }
        public virtual string Having { get; set; }
        public virtual Func<DbDataReader, DbFieldAttribute, object> Fetcher { get; set; }
        public virtual Action<T> PostHandler { get; set; }
        public virtual CountLimitation CountLimitation { get; set; }
    }
}

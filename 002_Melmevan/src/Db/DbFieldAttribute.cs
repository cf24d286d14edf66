/*
 * Marks a property as mapped to a column, giving the column name and the value type that picks its
 * reader in DbAdapter's fetcher map.
 */
using System;

namespace Melmevan.Db
{
    /// <summary>
    /// 汎用データベースPOJOの欄位置づけアトリビュート
    /// </summary>
    public class DbFieldAttribute : Attribute
    {
        public DbValueType ValueType { get; protected set; }
        public string Name { get; protected set; }
        /// <summary>
        /// Insert leaves such properties out and writes the generated key back into them.
        /// </summary>
        public bool IsAutoIncrement { get; protected set; }

        public DbFieldAttribute(DbValueType valueType, string name, bool isAutoIncrement=false)
        {
            ValueType = valueType;
            Name = name;
            IsAutoIncrement = isAutoIncrement;
        }
    }
}

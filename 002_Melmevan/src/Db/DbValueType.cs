/*
 * Sixteen kinds of value a database field can hold, from numeric and date-time types to text and
 * binary.
 */
namespace Melmevan.Db
{
    /// <summary>
    /// DBフィールドの値の型
    /// </summary>
    public enum DbValueType
    {
        Decimal,
        Double,
        Float,
        Long,
        Int,
        TinyInt,
        Binary,
        Byte,
        Currency,
        Boolean,
        Date,
        Time,
        TimeStamp,
        Char,
        String,
        LongBinary
    }
}

/*
 * Supplies WHERE-clause text and adds the matching parameters to a DbCommand.
 */
using System.Data.Common;

namespace Melmevan.Db
{
    /// <summary>
    /// 検索条件（WHERE句とそのパラメータ）
    /// </summary>
    public interface ISelectCondition
    {
        string GetConditionString();

        void AddDbParameters(DbCommand cmd);
    }
}

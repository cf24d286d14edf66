/*
 * Maps attributed classes to database tables over one DbConnection that a subclass supplies
 * through OpenDbcnn. Every operation goes through DbCnn, which reopens the connection when it is
 * missing, closed or broken, so an explicit close is harmless. Reads build a SELECT from a
 * DbTableAttribute and a SearchOption and run it. Each row then becomes a new T, with every
 * DbField property set by a fetcher chosen by the column's value type. Writes build INSERT, UPDATE
 * and DELETE statements from property names, with one @column parameter per column. Attribute
 * lookups are cached in static dictionaries that every adapter shares.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;

namespace Melmevan.Db
{
    /// <summary>
    /// Subclasses must implement OpenDbcnn. All other members are virtual and can be overridden for
    /// a particular database.
    /// </summary>
    public abstract class DbAdapter : IDisposable
    {
        #region DB接続
        /// <summary>
        /// 接続先DbAdapterを参照します。
        /// 使用前に接続状態を検証し接続が無い場合には自分で再接続するので、
        /// 一定時間使用しない場合はConnectionTimeoutで接続が切れます。
        /// 明示的にクローズできるがReOpenする旨の実装点に注意
        /// </summary>
        private DbConnection _dbCnn { get; set; }
        /// <summary>
        /// 接続先DbAdapterを参照
        /// </summary>
        public virtual DbConnection DbCnn
        {
            // The state check runs on each access, so it runs again before every command these
            // methods create.
            get
            {
                if (!VaidateDbCnn())
                {
                    _dbCnn = OpenDbcnn();
                }
                return _dbCnn;
            }
        }
        /// <summary>
        /// Whatever this returns is stored and handed out until it is closed or broken. If it
        /// returns a connection that is not open, the next access calls this again.
        /// </summary>
        protected abstract DbConnection OpenDbcnn();

        protected DbAdapter() {
        }

        /// <summary>
        /// 接続状態を検証します。
        /// </summary>
        /// <returns>状態</returns>
        protected virtual bool VaidateDbCnn()
        {
            // Open, Connecting, Executing and Fetching all count as usable. Only a missing, Closed
            // or Broken connection forces a reopen.
            if (_dbCnn == null) return false;
            var status = _dbCnn.State;
            switch (status)
            {
                case ConnectionState.Closed:
                case ConnectionState.Broken:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 接続をクローズし、接続をリセットします。
        /// </summary>
        public virtual void ResetDbCnn() {
            // Unlike ClosedDbcnn, exceptions from Close propagate here, and _dbCnn stays set if
            // Close throws.
            _dbCnn?.Close();
            _dbCnn = null;
        }

        /// <summary>
        /// 消滅時にDBをクローズします。
        /// </summary>
        ~DbAdapter() {
            // The finalizer routes through Dispose, which closes any connection still held.
            Dispose();
        }

        /// <summary>
        /// 後始末
        /// </summary>
        public virtual void Dispose() {
            // Disposing only closes the connection, and DbCnn reopens on demand, so the adapter
            // can still be used afterwards.
            ClosedDbcnn();
        }

        /// <summary>
        /// 明示的にDBをクローズします。
        /// </summary>
        /// <remarks>
        /// SQL文の発行前に、接続状態を検査して未接続なら接続しなおしてから
        /// SQL文を発行しますので、明示的にクローズしても再度使用可能。
        /// </remarks>
        public virtual void ClosedDbcnn() {
            // Any exception from Close is swallowed. If Close throws, _dbCnn is not cleared, and
            // the next DbCnn access checks its state again.
            try {
                _dbCnn?.Close();
                _dbCnn = null;
            } catch { }
        }
        #endregion

        /// <summary>
        /// Insert文用メソッド。
        /// </summary>
        /// <param name="strSql">パラメータ化されたSQL文。</param>
        /// <returns>成功時はtrueを返す。</returns>
        public virtual bool Insert(string strSql)
        {
            // The statement runs as given, without parameters. The result is true only when at
            // least one row was affected.
            DbCommand wCmd = DbCnn.CreateCommand();
            wCmd.CommandText = strSql;
            if (wCmd.ExecuteNonQuery() <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>テーブルを削除する。</summary>
        /// <param name="tblName">削除するテーブル名称</param>
        /// <returns>影響を受けた行数を返します。</returns>
        public virtual int DropTable(string tblName) {
            var cmd = DbCnn.CreateCommand();
            // The table name is concatenated into the statement exactly as passed.
            cmd.CommandText = "drop table if exists " + tblName;
            return cmd.ExecuteNonQuery();
        }

        /// <summary>テーブルを複製する</summary>
        /// <param name="srcTblName">複製元のテーブル名</param>
        /// <param name="newTblName">複製先のテーブル名</param>
        public virtual void CreateLikeTable(string srcTblName, string newTblName) {
            var cmd = DbCnn.CreateCommand();
            // Only the structure of srcTblName is copied into the new table; no rows are copied.
            cmd.CommandText = "create table " + newTblName + " like " + srcTblName;
            cmd.ExecuteNonQuery();
        }

        /// <summary>条件に合致したデータを別テーブルにコピーする</summary>
        /// <param name="srcTblName">複製元のテーブル名</param>
        /// <param name="dstTblName">複製先のテーブル名</param>
        /// <param name="cond">条件</param>
        public virtual void CopyTableData(string srcTblName, string dstTblName, ISelectCondition cond)
        {
            var cmd = DbCnn.CreateCommand();
            // cond must not be null. AddDbParameters is not called here, so the condition string
            // is sent as it stands. The select * feeds the insert by column position, so both
            // tables need matching column order.
            cmd.CommandText = "insert into " + dstTblName + " select * from " + srcTblName
                + " where " + cond.GetConditionString();
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// DbTableAttributeアトリビュートを属性リストから探します。
        /// </summary>
        /// <param name="t">属性情報、アトリビュート</param>
        /// <returns>見つかればそのアトリビュート、なければnullを返します</returns>
        protected static DbTableAttribute GetDbTblAttrib(Type t) {
            // Null results are cached too, so a type without DbTable is looked up only once. The
            // cache is static and shared by every adapter instance.
            DbTableAttribute dta = null;
            if (!DbTblAttribDict.TryGetValue(t, out dta)) {
                dta = t.GetCustomAttribute<DbTableAttribute>();
                DbTblAttribDict[t] = dta;
            }
            return dta;
        }

        /// <summary>
        /// DbFieldAttribute属性をプロパティリストから探します。
        /// </summary>
        /// <param name="t">プロパティリスト。プロパティ情報</param>
        /// <returns>見つかればそのアトリビュート、なければnullを返します</returns>
        protected static DbFieldAttribute GetDbFieldAttrib(PropertyInfo t) {
            // A null property gives null, so Insert can pass FindAutoIncField's result straight in
            // when the type has no auto-increment column.
            if (t == null) return null;
            DbFieldAttribute dfa = null;
            if (!DbFieldAttribDict.TryGetValue(t, out dfa)) {
                dfa = t.GetCustomAttribute<DbFieldAttribute>();
                DbFieldAttribDict[t] = dfa;
            }
            return dfa;
        }

        /// <summary>
        /// 全データをカウントする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cond">検索条件</param>
        /// <returns></returns>
        public virtual int Count<T>(ISelectCondition cond) {
            return Count<T>(new SearchOption<T>{ Cond= cond});
        }
        /// <summary>
        /// 全データをカウントする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="opt">検索オプション</param>
        /// <returns></returns>
        public virtual int Count<T>(SearchOption<T> opt=null)
        {
            // This throws before any SQL is built if T has no DbTable attribute.
            var dbTbl = GetDbTblAttrib<T>();
            if (opt == null) opt = new SearchOption<T>();
            // SelectColNames is swapped to count(*) only while the command text is built, then
            // restored, so the caller's option keeps its own columns. Condition, grouping, order
            // and limit still shape the count query.
            var bak = opt.SelectColNames;
            opt.SelectColNames = "count(*)";
            DbCommand selCmd = MakeSelectSqlCmd(dbTbl, opt);
            opt.SelectColNames = bak;
            selCmd.Prepare();
            int count = 0;
            using (DbDataReader r = selCmd.ExecuteReader())
            {
                // Only the first column of the first row is read, and with no row the result stays
                // 0. With GroupBy set, this is the count of the first group only.
                if (r.Read())
                {
                    count = r.GetInt32(0);
                }
            }
            return count;
        }
        /// <summary>
        /// DBテーブル属性を取得します。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        protected virtual DbTableAttribute GetDbTblAttrib<T>() {
            var t = typeof(T);
            DbTableAttribute dbTbl = GetDbTblAttrib(t);
            if (dbTbl == null)
            {
                // Unlike the static GetDbTblAttrib(Type), which returns null, this form throws, so
                // read paths fail with a message naming the type.
                throw new Exception($"{t} のDbTableを設定されていません");
            }
            return dbTbl;
        }

        /// <summary>
        /// 指定された条件で、SELECT文を完成させます。
        /// </summary>
        /// <typeparam name="T">検索対象の型</typeparam>
        /// <param name="opt">検索条件</param>
        /// <param name="colNameIdxDict">列名＝＞コラムIndexの辞書</param>
        /// <returns></returns>
        public virtual List<object[]> ReadCols<T>(SearchOption<T> opt, Dictionary<string, int> colNameIdxDict = null) {
            // opt goes straight to MakeSelectSqlCmd, where a null opt selects every column with no
            // condition.
            DbTableAttribute dbTbl = GetDbTblAttrib<T>();
            DbCommand cmd = MakeSelectSqlCmd(dbTbl, opt);
            return ReadCols(cmd, colNameIdxDict);
        }

        /// <summary>
        /// ソースを明示的に指定するReadColsです。
        /// デバッグでクエリ文字列を微調整したい場合に使用すると良いでしょう。
        /// </summary>
        /// <param name="selSql">Selectでもカラム取得限定するからSelectね</param>
        /// <param name="colNameIdxDict">列名＝＞コラムIndexの辞書</param>
        /// <returns>result(full columns) per row array.</returns>
        public virtual List<object[]> ReadCols(string selSql, Dictionary<string, int> colNameIdxDict = null)
        {
            // selSql runs as written, with no parameters bound.
            var cmd = DbCnn.CreateCommand();
            cmd.CommandText = selSql;
            return ReadCols(cmd, colNameIdxDict);
        }

        /// <summary>コマンドを使用し、全列また列名カラムIndex辞書を返します。</summary>
        /// <returns>result(full columns) per row array.</returns>
        public virtual List<object[]> ReadCols(DbCommand cmd, Dictionary<string, int> colNameIdxDict = null)
        {
            var ret = new List<object[]>();
            cmd.Prepare();
            using (var reader = cmd.ExecuteReader())
            {
                bool first = true;
                while (reader.Read())
                {
                    // Each row gets an array sized to the reader's column count and filled with
                    // raw provider values, so a NULL column stays DBNull.Value.
                    var row = new object[reader.FieldCount];
                    for (var col = 0; col < row.Length; col++)
                    {
                        row[col] = reader.GetValue(col);
                        // Column names are recorded only while reading the first row, so a query
                        // with no rows leaves the dictionary unchanged. When column names repeat,
                        // the last index wins.
                        if (first && colNameIdxDict != null) {
                            colNameIdxDict[reader.GetName(col)] = col;
                        }
                    }
                    ret.Add(row);
                    first = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// 全データを取得する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cond">検索条件</param>
        /// <returns></returns>
        public virtual List<T> ReadAll<T>(ISelectCondition cond)
        {
            return ReadAll<T>(new SearchOption<T> { Cond = cond});
        }
        /// <summary>
        /// 指定された条件で、SELECT文を完成させます。
        /// </summary>
        /// <typeparam name="T">検索対象の型</typeparam>
        /// <param name="opt">検索条件</param>
        /// <returns></returns>
        public virtual List<T> ReadAll<T>(SearchOption<T> opt=null)
        {
            // opt may be null. MakeSelectSqlCmd then selects every column with no condition, and
            // Read uses the default fetcher with no post handler.
            var ret = new List<T>();
            var dbTbl = GetDbTblAttrib<T>();
            DbCommand wCmd = MakeSelectSqlCmd(dbTbl, opt);
            wCmd.Prepare();
            using (DbDataReader r = wCmd.ExecuteReader())
            {
                while (r.Read())
                {
                    // Each row becomes a fresh T built by Read.
                    ret.Add(Read<T>(r, opt));
                }
            }
            return ret;
        }
        /// <summary>
        /// 指定された条件にマッチしたデータから一個取得
        /// </summary>
        public virtual T ReadOne<T>(ISelectCondition cond) {
            return ReadOne(new SearchOption<T> { Cond = cond});
        }
        /// <summary>
        /// 指定された条件にマッチしたデータから一個取得
        /// </summary>
        public virtual T ReadOne<T>(SearchOption<T> opt)
        {
            var dbTbl = GetDbTblAttrib<T>();
            // No LIMIT is added, so the query may return many rows. Only the first is read, and
            // the reader is disposed right after.
            DbCommand wCmd = MakeSelectSqlCmd(dbTbl, opt);
            // If no row matches, a reference type T comes back as null.
            T instance = default(T);
            using (DbDataReader r = wCmd.ExecuteReader())
            {
                if (r.Read())
                {
                    instance = Read<T>(r, opt);
                }
            }
            return instance;
        }

        /// <summary>
        /// ReadAll、ReadOne で読み、最後のFetcher Actionを使って
        /// 公開プロパティを設定して返します。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="r"></param>
        /// <returns></returns>
        protected virtual T Read<T>(DbDataReader r, SearchOption<T> opt)
        {
            // A Fetcher set in opt replaces DefaultFetcher for every column of this read.
            var pickup = opt?.Fetcher;
            if (pickup == null) pickup=DefaultFetcher;
            Type t = typeof(T);
            // Properties without DbField keep whatever the parameterless constructor set.
            // Properties with it are always overwritten, and a NULL column gives the fetcher's
            // fallback value.
            PropertyInfo[] props = t.GetProperties();
            // T needs a public parameterless constructor.
            T ret = (T)Activator.CreateInstance(t);
            foreach (PropertyInfo prop in props)
            {
                DbFieldAttribute dbField = GetDbFieldAttrib(prop);
                if (dbField != null) {
                    // The fetched object must be assignable to the property type, for example an
                    // int from a DbValueType.Int column; otherwise SetValue throws.
                    prop.SetValue(ret, pickup(r, dbField));
                }
            }
            if (opt!=null) {
                // PostHandler runs after every mapped property is set, so it can derive values
                // from them.
                opt.PostHandler?.Invoke(ret);
            }
            return ret;
        }

        /// <summary>
        /// SELECT文を作成する子メソッド。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dbTbl">テーブルアトリビュート</param>
        /// <param name="opt">検索オプション</param>
        /// <returns></returns>
        protected virtual DbCommand MakeSelectSqlCmd<T>(DbTableAttribute dbTbl, SearchOption<T> opt)
        {
            StringBuilder st = new StringBuilder();
            var selcolstring = opt?.SelectColNames;
            // A null SelectColNames, or no opt at all, selects *.
            if (selcolstring == null) selcolstring = "*";
            var strSelCols = selcolstring;
            // Clauses follow SQL order: SELECT, WHERE, GROUP BY, HAVING, ORDER BY, LIMIT. For
            // example, condition "major = 1", Order "minor desc" and CountLimitation(0, 1) on
            // db_version give "SELECT * FROM db_version WHERE major = 1 ORDER BY minor desc LIMIT
            // 0, 1".
            st.Append("SELECT " + strSelCols + " FROM ").Append(dbTbl.Name);

            var condString = opt?.Cond?.GetConditionString();
            // A null or empty condition string adds no WHERE.
            if (!string.IsNullOrEmpty(condString))
                st.Append(" WHERE ").Append(condString);

            // Group By & Having
            if (!string.IsNullOrEmpty(opt?.GroupBy))
            {
                st.Append(" GROUP BY ").Append(opt.GroupBy);
                // Having is ignored unless GroupBy is also set.
                if (!string.IsNullOrEmpty(opt.Having))
                    st.Append(" HAVING ").Append(opt.Having);
            }

            // Order By
            if (!string.IsNullOrEmpty(opt?.Order))
                st.Append(" ORDER BY ").Append(opt.Order);

            // Limit
            if (opt?.CountLimitation!=null)
            {
                st.Append(" ").Append(opt.CountLimitation.GetLimitString());
            }

            DbCommand cmd = DbCnn.CreateCommand();
            cmd.CommandText = st.ToString();

            // The condition adds its own parameters, so the placeholder names in its condition
            // string must match the names it adds here.
            opt?.Cond?.AddDbParameters(cmd);

            return cmd;
        }


        /// <summary>
        /// DB Value Type と Fetch関数とのマップ
        /// </summary>
        protected virtual Dictionary<DbValueType, Func<DbDataReader, string, object>> FetcherDict { get; set; }
        /// <summary>
        /// DBから値をFetchする場合に使うデフォルトのアクションを設定
        /// </summary>
        /// <returns></returns>
        protected virtual object DefaultFetcher(DbDataReader r, DbFieldAttribute dbField)
        {
            // The map is built on the first fetch. A DbValueType without an entry throws
            // KeyNotFoundException.
            if (FetcherDict == null)
                InitFetcherDict();

            return FetcherDict[dbField.ValueType](r, dbField.Name);
        }

        protected virtual void InitFetcherDict() {
            // Currency shares the decimal reader, TinyInt and Byte share the byte reader, and
            // Date, Time and TimeStamp all read DateTime. A NULL Boolean reads as false.
            FetcherDict = new Dictionary<DbValueType, Func<DbDataReader, string, object>>
            {
                {DbValueType.Decimal, (r, name) => FetchDecimal(r, name)},
                {DbValueType.Double, (r, name) => FetchDouble(r, name)},
                {DbValueType.Float, (r, name) => FetchFloat(r, name)},
                {DbValueType.Long, (r, name) => FetchLong(r, name)},
                {DbValueType.Int, (r, name) => FetchInt(r, name)},
                {DbValueType.TinyInt, (r, name) => FetchByte(r, name)},
                {DbValueType.Binary, (r, name) => FetchValue(r, name)},
                {DbValueType.Byte, (r, name) => FetchByte(r, name)},
                {DbValueType.Currency, (r, name) => FetchDecimal(r, name)},
                {DbValueType.Boolean, (r, name) => !r.IsDBNull(r.GetOrdinal(name)) && r.GetBoolean(r.GetOrdinal(name))},
                {DbValueType.Date, (r, name) => FetchDateTime(r, name)},
                {DbValueType.Time, (r, name) => FetchDateTime(r, name)},
                {DbValueType.TimeStamp, (r, name) => FetchDateTime(r, name)},
                {DbValueType.Char, (r, name) => FetchChar(r, name)},
                {DbValueType.String, (r, name) => FetchString(r, name)},
                {DbValueType.LongBinary, (r, name) => FetchValue(r, name)}
            };
        }

        /// <summary>
        /// DBからDecimalクエリ結果列を得ます。
        /// </summary>
        /// <param name="name">クエリ結果項目名</param>
        /// <param name="dr">データリーダ</param>
        /// <returns>得られた数字またNULLなら 0 を返します</returns>
        protected virtual decimal FetchDecimal(DbDataReader r, string name)
        {
            // must call int GetOrdinal(string) function.
            var o = r.GetOrdinal(name);
            // GetOrdinal throws if the column is absent from the result, for example when
            // SelectColNames leaves out a mapped column. The same holds for every fetcher below
            // except FetchDateTime, which catches it.
            if (r.IsDBNull(r.GetOrdinal(name)))
            {
                return (new decimal());
            }
            return r.GetDecimal(o);
        }
        /// <summary>
        /// DBからDoubleクエリ結果列を得ます。
        /// </summary>
        /// <param name="name">項目名</param>
        /// <param name="dr">データリーダ</param>
        /// <returns>得られた数字またNULLなら 0 を返します</returns>
        protected virtual double FetchDouble(DbDataReader r, string name)
        {
            // must call int GetOrdinal(string) function.
            var o = r.GetOrdinal(name);
            if (r.IsDBNull(r.GetOrdinal(name)))
            {
                return (0);
            }
            return r.GetDouble(o);
        }
        /// <summary>
        /// DBからFloatクエリ結果列を得ます。
        /// </summary>
        /// <param name="name">項目名</param>
        /// <param name="dr">データリーダ</param>
        /// <returns>得られた数字またNULLなら 0 を返します</returns>
        protected virtual float FetchFloat(DbDataReader r, string name)
        {
            // must call int GetOrdinal(string) function.
            var o = r.GetOrdinal(name);
            if (r.IsDBNull(r.GetOrdinal(name)))
            {
                return (0);
            }
            return r.GetFloat(o);
        }
        /// <summary>
        /// DBからLongクエリ結果列を得ます。
        /// </summary>
        /// <param name="name">項目名</param>
        /// <param name="dr">データリーダ</param>
        /// <returns>得られた数字またNULLなら 0 を返します</returns>
        protected virtual long FetchLong(DbDataReader r, string name)
        {
            // must call int GetOrdinal(string) function.
            var o = r.GetOrdinal(name);
            if (r.IsDBNull(r.GetOrdinal(name)))
            {
                return (0);
            }
            return r.GetInt64(o);
        }
        /// <summary>
        /// DBからIntクエリ結果列を得ます。
        /// </summary>
        /// <param name="name">項目名</param>
        /// <param name="dr">データリーダ</param>
        /// <returns>得られた数字またNULLなら 0 を返します</returns>
        private int FetchInt(DbDataReader r, string name)
        {
            // must call int GetOrdinal(string) function.
            var o = r.GetOrdinal(name);
            // FetchInt, FetchValue and FetchByte are private, so a subclass can change them only
            // by replacing their FetcherDict entries.
            if (r.IsDBNull(r.GetOrdinal(name)))
            {
                return (0);
            }
            return r.GetInt32(o);
        }
        /// <summary>
        /// Common.DbDataReaderからValueクエリ結果列を得ます。
        /// </summary>
        /// <param name="name">項目名</param>
        /// <param name="dr">データリーダ</param>
        /// <returns>得られたValue(object)を返します</returns>
        private object FetchValue(DbDataReader r, string name)
        {
            // must call int GetOrdinal(string) function.
            var o = r.GetOrdinal(name);
            if (r.IsDBNull(r.GetOrdinal(name)))
            {
                // NULL comes back as null, which a byte array property takes.
                return null;
            }
            // Binary and LongBinary columns come back as whatever object the provider returns,
            // without conversion.
            return r.GetValue(o);
        }
        /// <summary>
        /// DBからByte*クエリ結果列を得ます。
        /// </summary>
        /// <param name="name">項目名</param>
        /// <param name="dr">データリーダ</param>
        /// <returns>得られた数字またNULLなら 0 を返します</returns>
        private byte FetchByte(DbDataReader r, string name)
        {
            // must call int GetOrdinal(string) function.
            var o = r.GetOrdinal(name);
            if (r.IsDBNull(r.GetOrdinal(name)))
            {
                return (0);
            }
            // This reader serves both TinyInt and Byte columns.
            return r.GetByte(o);
        }
        /// <summary>
        /// DBからStringクエリ結果列を得ます。
        /// </summary>
        /// <param name="name">項目名</param>
        /// <param name="dr">データリーダ</param>
        /// <returns>得られた文字またNULLなら "" を返します</returns>
        protected virtual string FetchString(DbDataReader r, string name)
        {
            // must call int GetOrdinal(string) function.
            var o = r.GetOrdinal(name);
            if (r.IsDBNull(r.GetOrdinal(name)))
            {
                return (string.Empty);
            }
            return r.GetString(o);
        }

        /// <summary>
        /// DBからCharクエリ結果列を得ます。
        /// </summary>
        /// <param name="name">項目名</param>
        /// <param name="dr">データリーダ</param>
        /// <returns>得られたChar、NULLなら '\0'を返します</returns>
        protected virtual char FetchChar(DbDataReader r, string name)
        {
            // must call int GetOrdinal(string) function.
            var o = r.GetOrdinal(name);
            if (r.IsDBNull(r.GetOrdinal(name)))
            {
                return '\0';
            }
            return r.GetChar(o);
        }

        /// <summary>
        /// DBから日時クエリ結果列を得ます。
        /// </summary>
        /// <param name="name">項目名</param>
        /// <param name="dr">データリーダ</param>
        /// <returns>得られた日時を返します。DB.NULLや無効値なら new DateTime(0) を返します</returns>
        protected virtual DateTime FetchDateTime(DbDataReader r, string name)
        {
            try
            {
                var o = r.GetOrdinal(name);
                // A missing column or a value that cannot be read as DateTime is caught and yields
                // zero ticks, which equals DateTime.MinValue, the same value NULL gives.
                return ((r.IsDBNull(o)) ? new DateTime(0) : r.GetDateTime(o));
            }
            catch
            {
                return new DateTime(0);
            }
        }
        #region Transaction

        /// <summary>
        /// トランザクションを開始し、コールバックを使って処理を実行し
        /// 結果を比較して trueならCOMMITして true を返し falseなら ROLLBACK して false を返し、
        /// 例外発生時には ROLLBACK して falseを返します。
        /// </summary>
        /// <param name="act">処理の内容を作ってください</param>
        /// <returns>True/False</returns>
        public virtual bool DoTransaction(Func<bool> act) {
            System.Data.Common.DbTransaction transaction = null;
            try {
                transaction = DbCnn.BeginTransaction();
                // When act returns false, the transaction rolls back without calling OnException;
                // only a thrown exception reaches it.
                var result = act();
                if (result) {
                    transaction.Commit();
                    return true;
                } else {
                    transaction.Rollback();
                    return false;
                }
            } catch (Exception exp) {
                // If BeginTransaction itself threw, transaction is still null and no rollback is
                // tried. The exception goes to OnException and is never rethrown.
                transaction?.Rollback();
                OnException(exp);
                return false;
            } finally {
                // Disposal errors are swallowed, including the case where no transaction was ever
                // begun.
                try {
                    transaction.Dispose();
                } catch { }
            }
        }

        /// <summary>
        /// By default this does nothing, so exceptions inside DoTransaction stay silent unless a
        /// subclass overrides it.
        /// </summary>
        protected virtual void OnException(Exception exp) { }

        #endregion

        #region CRUD

        /// <summary>
        /// プロパティ名リストからフィールド名 => プロパティ情報 DICTを作る
        /// </summary>
        /// <param name="type"></param>
        /// <param name="propNames"></param>
        /// <returns></returns>
        protected virtual Dictionary<string, PropertyInfo> CreateFieldNamePropertyInfoDict(Type type, List<string> propNames)
        {
            // Keys are column names, not property names. Names that match no property, and
            // properties without DbField or with an empty column name, are skipped silently.
            // Entries follow GetProperties order rather than propNames order.
            Dictionary<string, PropertyInfo> dict = new Dictionary<string, PropertyInfo>();
            PropertyInfo[] props = type.GetProperties();
            foreach (PropertyInfo prop in props)
            {
                if (!propNames.Contains(prop.Name)) continue;
                DbFieldAttribute dbField = GetDbFieldAttrib(prop);
                if (dbField != null && !string.IsNullOrEmpty(dbField.Name))
                {
                    dict[dbField.Name] = prop;
                }
            }
            return dict;
        }
        /// <summary>
        /// オブジェクトの設定されている値を辞書 FieldName ＝＞ PropertyInfo
        /// から該当フィールドを取得し、PropertyInfoから値を取得してSQL文のパラメータ化します。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cmd"></param>
        /// <param name="obj"></param>
        /// <param name="fieldNamePiDict"></param>
        protected virtual void SetParameters<T>(DbCommand cmd, T obj, Dictionary<string, PropertyInfo> fieldNamePiDict)
        {
            foreach (var fieldName in fieldNamePiDict.Keys)
            {
                var prop = fieldNamePiDict[fieldName];
                DbParameter parameter = cmd.CreateParameter();
                // Parameter names are "@" plus the column name, which matches the placeholders
                // that CreateInsertCmd, CreateUpdateCmd and CreateDeleteCmd write.
                parameter.ParameterName = "@" + fieldName;
                parameter.Value = prop.GetValue(obj);
                cmd.Parameters.Add(parameter);
            }
        }
        /// <summary>
        /// INSERT文を実行します。属性DbFieldAttributeからデータベース
        /// テーブルのカラム（フィールド）名を取得し、プロパティ名から
        /// 値を取得し実行します。
        /// </summary>
        /// <typeparam name="T">永続化の型</typeparam>
        /// <param name="obj">値を持つ生成されたインスタンス</param>
        /// <returns>1行にINSERT(affected)の時には1を返してください</returns>
        public virtual int Insert<T>(T obj) {
            // Every DbField property except auto-increment ones is inserted, so the database
            // assigns the key.
            List<string> propNames = MakeInsertFields(obj);
            return Insert(obj, propNames);
        }

        private static List<string> MakeInsertFields<T>(T obj) {
            var propNames = new List<string>();
            // Properties come from obj's runtime type. The list holds property names, which the
            // overload below matches against typeof(T).
            PropertyInfo[] props = obj.GetType().GetProperties();
            foreach (PropertyInfo prop in props) {
                DbFieldAttribute dbField = GetDbFieldAttrib(prop);
                if (dbField != null && !dbField.IsAutoIncrement) {
                    propNames.Add(prop.Name);
                }
            }
            return propNames;
        }

        /// <summary>
        /// INSERT文を実行します。属性DbFieldAttributeからデータベース
        /// テーブルのカラム（フィールド）名を取得し、プロパティ名から
        /// 値を取得し実行します。
        /// </summary>
        /// <typeparam name="T">永続化の型</typeparam>
        /// <param name="obj">値を持つ生成されたインスタンス</param>
        /// <returns>1行にINSERT(affected)の時には1を返してください</returns>
        public virtual int Insert<T>(T obj, List<string> propNames)
        {
            Dictionary<string, PropertyInfo> fieldNamePropDict = CreateFieldNamePropertyInfoDict(typeof(T), propNames);
            var dbTbl = GetDbTblAttrib(typeof(T));
            DbCommand cmd = CreateInsertCmd(dbTbl.Name, fieldNamePropDict);
            SetParameters(cmd, obj, fieldNamePropDict);
            int affected = cmd.ExecuteNonQuery();
            // The key is read back only when exactly one row was inserted and T has an
            // auto-increment DbField; otherwise obj is left unchanged.
            if (affected == 1) {
                // UPDATE IDs for last inserted row.
                PropertyInfo autoIncProp = FindAutoIncField(typeof(T));
                DbFieldAttribute fieldAttrib= GetDbFieldAttrib(autoIncProp);
                if (fieldAttrib!=null) {
                    // The new key is the one this connection's insert generated, not the column's
                    // maximum, which may be another connection's row. It is written into obj, so the
                    // auto-increment property must be int.
                    var idCmd = DbCnn.CreateCommand();
                    idCmd.CommandText = "SELECT LAST_INSERT_ID()";
                    int lastUsedNo = Convert.ToInt32(idCmd.ExecuteScalar());
                    autoIncProp.SetValue(obj, lastUsedNo);
                }
            }
            return affected;
        }

        /// <summary>
        /// This returns the first auto-increment property in GetProperties order, or null when
        /// there is none.
        /// </summary>
        protected virtual PropertyInfo FindAutoIncField(Type type) {
            PropertyInfo[] props = type.GetProperties();
            foreach (PropertyInfo prop in props) {
                DbFieldAttribute dbField = GetDbFieldAttrib(prop);
                if (dbField!=null && dbField.IsAutoIncrement) {
                    return prop;
                }
            }
            return null;
        }

        protected virtual int GetFieldMaxValue<T>(DbFieldAttribute fieldAttrib) {
            var dbTbl = GetDbTblAttrib(typeof(T));
            StringBuilder st = new StringBuilder();
            // For column major on db_version this builds "SELECT MAX(major) FROM db_version". The
            // first column of the first row is then read as int.
            st.Append("SELECT MAX(").Append(fieldAttrib.Name).Append(")").Append(" FROM ").Append(dbTbl.Name);
            var cmd = DbCnn.CreateCommand();
            cmd.CommandText = st.ToString();
            int count = 0;
            using (DbDataReader r = cmd.ExecuteReader()) {
                if (r.Read()) {
                    count = r.GetInt32(0);
                }
            }
            return count;
        }


        /// <summary>
        /// 指定されたパラメータ用 フィールド名 => プロパティ 辞書の要素名でINSERT文を作成します
        /// </summary>
        /// <param name="tblName"></param>
        /// <param name="paramPiDict"></param>
        /// <returns></returns>
        protected virtual DbCommand CreateInsertCmd(string tblName, Dictionary<string, PropertyInfo> paramPiDict)
        {
            List<string> fields = new List<string>();
            List<string> parameters = new List<string>();
            foreach (string fieldName in paramPiDict.Keys)
            {
                fields.Add(fieldName);
                var prop = paramPiDict[fieldName];
                DbFieldAttribute dbField = GetDbFieldAttrib(prop);
                parameters.Add("@"+dbField.Name);
            }
            StringBuilder query = new StringBuilder();
            // For keys major and minor on db_version this builds "INSERT INTO db_version
            // (major,minor) VALUES (@major,@minor)". Each placeholder comes from the attribute's
            // Name, the same string as its key, because CreateFieldNamePropertyInfoDict keys by
            // it.
            query.Append("INSERT INTO ").Append(tblName).Append(" (")
                .Append(string.Join(",", fields))
                .Append(")")
                .Append(" VALUES (")
                .Append(string.Join(",", parameters))
                .Append(")");
            DbCommand cmd = DbCnn.CreateCommand();
            cmd.CommandText = query.ToString();
            return cmd;
        }

        /// <summary>
        /// 指定されたプロパティとその値で、UPDATE文を実行します
        /// </summary>
        /// <param name="obj">プロパティ値を保持するインスタンス</param>
        /// <param name="dstPropName">変更対象プロパティ</param>
        /// <param name="condPropName">条件プロパティ</param>
        /// <returns>Update (affected)行数を返します</returns>
        public virtual int Update<T>(T obj, string dstPropName, string condPropName)
        {
            // Each overload taking a single name wraps it in a list and forwards to the list form.
            return Update(obj, new List<string> { dstPropName }, new List<string> { condPropName } );
        }

        /// <summary>
        /// 指定されたプロパティとその値で、UPDATE文を実行します
        /// </summary>
        /// <param name="obj">プロパティ値を保持するインスタンス</param>
        /// <param name="dstPropNames">変更対象プロパティ</param>
        /// <param name="condPropName">条件プロパティ</param>
        /// <returns>Update (affected)行数を返します</returns>
        public virtual int Update<T>(T obj, List<string> dstPropNames, string condPropName)
        {
            return Update(obj, dstPropNames, new List<string> { condPropName });
        }

        /// <summary>
        /// 指定されたプロパティとその値で、UPDATE文を実行します
        /// </summary>
        /// <param name="obj">プロパティ値を保持するインスタンス</param>
        /// <param name="dstPropName">変更対象プロパティ</param>
        /// <param name="condPropNames">条件プロパティ</param>
        /// <returns>Update (affected)行数を返します</returns>
        public virtual int Update<T>(T obj, string dstPropName, List<string> condPropNames)
        {
            return Update(obj, new List<string> { dstPropName }, condPropNames);
        }

        /// <summary>
        /// 指定されたプロパティとその値で、UPDATE文を実行します
        /// </summary>
        /// <param name="obj">プロパティ値を保持するインスタンス</param>
        /// <param name="dstPropNames">変更対象プロパティ</param>
        /// <param name="condPropNames">条件プロパティ</param>
        /// <returns>Update (affected)行数を返します</returns>
        public virtual int Update<T>(T obj, List<string> dstPropNames, List<string> condPropNames)
        {
            // The set columns and condition columns are resolved separately, and set values are
            // bound before condition values. If condPropNames resolves to no DbField property, no
            // WHERE is written and every row is updated.
            Dictionary<string, PropertyInfo> dstFieldNamePiDict = CreateFieldNamePropertyInfoDict(typeof(T), dstPropNames);
            Dictionary<string, PropertyInfo> condFieldNamePiDict = CreateFieldNamePropertyInfoDict(typeof(T), condPropNames);
            var dbTbl = GetDbTblAttrib(typeof(T));
            DbCommand cmd = CreateUpdateCmd(dbTbl.Name, dstFieldNamePiDict, condFieldNamePiDict);
            SetParameters(cmd, obj, dstFieldNamePiDict);
            SetParameters(cmd, obj, condFieldNamePiDict);
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// 指定されたプロパティとその値で、UPDATE文を実行します
        /// </summary>
        /// <param name="obj">プロパティ値を保持するインスタンス</param>
        /// <param name="dstPropName"></param>
        /// <returns>Update (affected)行数を返します</returns>
        public virtual int Update<T>(T obj, string dstPropName)
        {
            return Update(obj, new List<string> { dstPropName });
        }
        /// <summary>
        /// 指定されたプロパティとその値で、UPDATE文を実行します
        /// </summary>
        /// <param name="obj">プロパティ値を保持するインスタンス</param>
        /// <param name="dstPropNames"></param>
        /// <returns>Update (affected)行数を返します</returns>
        public virtual int Update<T>(T obj, List<string> dstPropNames)
        {
            // With no condition, the UPDATE has no WHERE and changes every row of the table.
            Dictionary<string, PropertyInfo> dstFieldNamePiDict = CreateFieldNamePropertyInfoDict(typeof(T), dstPropNames);
            Dictionary<string, PropertyInfo> condFieldNamePiDict = new Dictionary<string, PropertyInfo>();
            var dbTbl = GetDbTblAttrib(typeof(T));
            DbCommand cmd = CreateUpdateCmd(dbTbl.Name, dstFieldNamePiDict, condFieldNamePiDict);
            SetParameters(cmd, obj, dstFieldNamePiDict);
            return cmd.ExecuteNonQuery();
        }

        protected virtual DbCommand CreateUpdateCmd(string tblName, 
            Dictionary<string, PropertyInfo> dstFieldNamePiDict,
            Dictionary<string, PropertyInfo> condFieldNamePiDict)
        {
            // プレースホルダを使用して動的にクエリを構築
            StringBuilder query = new StringBuilder();
            // With set column name and condition column id on table t this builds "UPDATE t SET
            // name = @name WHERE id = @id". Several conditions are joined with AND.
            query.Append("UPDATE ").Append(tblName).Append(" SET ");
            List<string> parameters = new List<string>();
            foreach (var fieldName in dstFieldNamePiDict.Keys)
            {
                parameters.Add(fieldName + " = @" + fieldName);
            }
            query.Append(string.Join(",", parameters));

            // WHERE句がある場合、条件を追加
            if (condFieldNamePiDict.Count > 0)
            {
                // The same list is reused for the WHERE part once the SET part has been written.
                parameters.Clear();
                foreach (var fieldName in condFieldNamePiDict.Keys)
                {
                    parameters.Add(fieldName + " = @" + fieldName);
                }
                query.Append(" WHERE ").Append(String.Join(" AND ", parameters));
            }
            DbCommand cmd = DbCnn.CreateCommand();
            cmd.CommandText = query.ToString();
            return cmd;
        }

        /// <summary>
        /// 指定されたプロパティの値で、DELETE文を実行します
        /// </summary>
        /// <param name="obj">プロパティ値を保持するインスタンス</param>
        /// <param name="propName">条件プロパティ</param>
        /// <returns>DELETE (affected)行数を返します</returns>
        public virtual int Delete<T>(T obj, string propName)
        {
            return Delete(obj, new List<string> { propName });
        }
        /// <summary>
        /// 指定されたプロパティの値で、DELETE文を実行します
        /// </summary>
        /// <param name="obj">プロパティ値を保持するインスタンス</param>
        /// <param name="condPropNames">条件プロパティ名リスト</param>
        /// <returns>DELETE (affected)行数を返します。</returns>
        public virtual int Delete<T>(T obj, List<string> condPropNames)
        {
            // If no name resolves to a DbField property, the dictionary is empty, CreateDeleteCmd
            // writes no WHERE, and every row is deleted.
            Dictionary<string, PropertyInfo> delFieldNamePiDict = CreateFieldNamePropertyInfoDict(typeof(T), condPropNames);
            DbCommand cmd = CreateDeleteCmd(typeof(T), delFieldNamePiDict);
            SetParameters(cmd, obj, delFieldNamePiDict);
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// データベース要素を削除します
        /// </summary>
        /// <typeparam name="T">型名</typeparam>
        /// <returns>行数を返します</returns>
        public virtual int DeleteAll<T>()
        {
            // The null condition makes Delete<T>(ISelectCondition) write DELETE with no WHERE.
            return Delete<T>((ISelectCondition)null);
        }

        /// <summary>
        /// 条件に一致するデータベース要素を削除します
        /// </summary>
        /// <typeparam name="T">型名</typeparam>
        /// <param name="cond">条件</param>
        /// <returns>行数を返します</returns>
        public virtual int Delete<T>(ISelectCondition cond)
        {
            var dbTbl = GetDbTblAttrib(typeof(T));
            StringBuilder query = new StringBuilder();
            query.Append("DELETE FROM ").Append(dbTbl.Name);
            // A null cond deletes every row. Otherwise both the condition text and its parameters
            // are applied.
            if (cond!=null)
                query.Append(" WHERE ").Append(cond.GetConditionString());
            DbCommand cmd = DbCnn.CreateCommand();
            cmd.CommandText = query.ToString();
            if (cond!=null)
                cond.AddDbParameters(cmd);
            return cmd.ExecuteNonQuery();
        }

        public virtual int ExecuteNonQuery(string sql) {
            // sql runs as written with no parameters, and the provider's affected-row count is
            // returned.
            DbCommand cmd = DbCnn.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// 指定されたプロパティでDELETE文を作成します
        /// </summary>
        /// <param name="type"></param>
        /// <param name="condFieldNamePiDict"></param>
        /// <returns></returns>
        protected virtual DbCommand CreateDeleteCmd(Type type, Dictionary<string, PropertyInfo> condFieldNamePiDict)
        {
            // DBテーブル名を取得
            DbTableAttribute dbTbl = GetDbTblAttrib(type);

            // プレースホルダを使用して動的にクエリを構築
            StringBuilder query = new StringBuilder();
            // Conditions are equality tests joined with AND, so id and kind on table t give
            // "DELETE FROM t WHERE id = @id AND kind = @kind".
            query.Append("DELETE FROM ").Append(dbTbl.Name);

            // WHERE句がある場合、条件を追加
            if (condFieldNamePiDict.Count > 0)
            {
                List<string> parameters = new List<string>();
                foreach (var fieldName in condFieldNamePiDict.Keys)
                {
                    parameters.Add(fieldName + " = @" + fieldName);
                }
                query.Append(" WHERE ").Append(string.Join(" AND ", parameters));
            }
            DbCommand cmd = DbCnn.CreateCommand();
            cmd.CommandText = query.ToString();
            return cmd;
        }
        #endregion

        #region SYSTEM APP VERSION

        public DbVersion GetLastDbVersion() {
            // Sorting by major, then minor, both descending, and taking the first row gives the
            // highest version. The result is null when db_version has no rows.
            var ret = ReadOne<DbVersion>(new SearchOption<DbVersion> {
                Order = "major desc, minor desc"
            });
            return ret;
        }
        #endregion

        #region INSTANCE

        /// <summary>
        /// 新規トランザクション用のパラメータIDシーケンスを作成して返します。
        /// </summary>
        public static string NextParamId
        {
            get {
                // Post-increment means the first read returns "1" and the next "2". The counter is
                // static and shared by every adapter.
                return (nextParamId++).ToString();
            }
        }
        private static int nextParamId = 1;

        #endregion
        /// <summary>
        /// Both caches live for the whole process and are shared by every adapter. Entries are
        /// never removed.
        /// </summary>
        protected static Dictionary<Type, DbTableAttribute> DbTblAttribDict { get; set; } = new Dictionary<Type, DbTableAttribute>();
        protected static Dictionary<PropertyInfo, DbFieldAttribute> DbFieldAttribDict { get; set; } = new Dictionary<PropertyInfo, DbFieldAttribute>();
    }
}

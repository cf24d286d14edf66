/*
 * Turns delimited text into a list of T objects by reflection. Parse splits the text into lines,
 * reads the header line at the property index to map each column position to a property (matched
 * by DbFieldAttribute name or property name, in lower case), then converts every row from the
 * value start index on. ReadRowContent gathers one logical row by joining physical lines while
 * quotes are unbalanced, and ParseRow with ReadNextCol splits it, rejoining segments that a
 * delimiter cut inside quotes. _linePos is the shared read cursor, so the header is read before
 * the rows. Conversion failures are collected in ParseErrors rather than thrown.
 */
using ClosedXML;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Melmevan
{
    public class CsvParser<T>
    {
        protected int _propIndex;
        protected string[] _allLines;
        protected Dictionary<int, PropertyInfo> _propIndexDict;
        /// <summary>
        /// Shared read cursor into _allLines; InitPropIndexDict moves it to the header row and
        /// Parse then resets it to the first value row.
        /// </summary>
        protected int _linePos;
        public List<string> ParseErrors { get; protected set;} = new List<string>();
        protected char _delimiter { get; private set; }
        protected char _quote { get; private set; }
        protected string _escapedQuote { get; private set; }
        protected Type _type = typeof(T);
        protected int _valueStartIndex = 1;

        public CsvParser(int propIndex = 0, int valueStartIndex = 1, char delimiter = ',', char quote = '"')
        {
            _propIndex = propIndex; //プロパティ名が乗ってるIndex
            _valueStartIndex = valueStartIndex; //値(Row)が現れるIndex
            _delimiter = delimiter;
            _quote = quote;
            // Inside a quoted field, a doubled quote stands for one literal quote.
            _escapedQuote = string.Format("{0}{0}", _quote);
        }

        public virtual List<T> Parse(string csvAllLines)
        {
            var rlt = new List<T>();
            ParseErrors = new List<string>();
            // Cleared on each call so a reused parser rebuilds the header map from the new text.
            _propIndexDict = null;
            _allLines = Util.SplitLine(csvAllLines);

            // With the defaults, an input with no lines returns an empty list without reading
            // headers.
            if (_allLines.Length < _valueStartIndex) return rlt;

            if (this._propIndexDict == null) {
                InitPropIndexDict();
            }

            _linePos = _valueStartIndex;
            var columns = new List<string>();
            while (this.ReadNextLine(columns)) {
                var obj = this.ConvertToObject(columns);
                // Blank rows give default(T), which for reference types is null, so they are
                // skipped; the object cast lets the null check compile for any T.
                if ((object)obj != null) {
                    rlt.Add(obj);
                }
            }
            return rlt;
        }

        protected virtual T ConvertToObject(List<string> columns)
        {
            if (columns.Count == 0) {
                return default(T);
            }

            // A single empty column is a blank line and becomes no object.
            if (columns.Count == 1) {
                if (string.IsNullOrEmpty(columns[0])) return default(T);
            }

            T retval = (T)Activator.CreateInstance(this._type);
            for (int i = 0; i < columns.Count; i++) {
                PropertyInfo prop = null;
                // Columns whose header matched no property, or that lie beyond the header's width,
                // are ignored.
                if (this._propIndexDict.TryGetValue(i, out prop)) {
                    if (prop != null) {
                        
                        // Convert.ChangeType cannot turn an empty string into a DateTime, so an
                        // empty cell sets the default DateTime instead.
                        if(columns[i] == "" && prop.PropertyType == typeof(DateTime)) {
                            prop.SetValue(retval, default(DateTime));
                        } else {
                            try {
                                var convertedValue = Convert.ChangeType(columns[i], prop.PropertyType);
                                prop.SetValue(retval, convertedValue);
                            } catch (Exception e) {
                                // The error is recorded and the row continues, so the failing
                                // property keeps the value it got from the constructor.
                                this.ParseErrors.Add(string.Format("{0}\nConvert {1} column [{2}] as {3} failed.", e.Message, i, columns[i], prop.Name));
                            }
                        }
                    }
                }
            }
            return retval;
        }

        protected virtual void InitPropIndexDict()
        {
            _linePos = _propIndex;
            var columns = new List<string>();
            // Reading the header advances _linePos; Parse resets it afterwards.
            if (!ReadNextLine(columns)) throw new Exception("Read CSV headers failed.");
            var namePropDict = ParseNamePropertyInfoDict();
            _propIndexDict = new Dictionary<int, PropertyInfo>();
            for (var i = 0; i < columns.Count; i++) {
                // Example: the header 'Name, Age ' gives the keys 'name' at 0 and 'age' at 1 after
                // trimming and lower-casing.
                var csvHeader = columns[i].Trim().ToLower();
                PropertyInfo prop = null;
                if (namePropDict.TryGetValue(csvHeader, out prop)) {
                    _propIndexDict[i] = prop;
                }
            }
        }

        protected virtual Dictionary<string, PropertyInfo> ParseNamePropertyInfoDict()
        {
            var rlt = new Dictionary<string, PropertyInfo>();
            var props = _type.GetProperties();
            foreach (var prop in props)
            {
                var propName = prop.Name;
                if (prop.HasAttribute<Melmevan.Db.DbFieldAttribute>())
                {
                    // The attribute's Name replaces the property name as the header key.
                    propName = prop.GetCustomAttribute<Melmevan.Db.DbFieldAttribute>().Name;
                }
                propName = propName.ToLower();
                // A later property with the same lower-cased key replaces an earlier one.
                rlt[propName] = prop;
            }
            return rlt;
        }

        protected virtual bool ReadNextLine(List<string> columns)
        {
            columns.Clear();
            // Returning false at the end of input ends Parse's loop, and columns is left empty.
            if (_linePos >= _allLines.Length) return false;
            int quoteCnt = 0;
            var content = ReadRowContent(quoteCnt);
            var rlt = this.ParseRow(content);
            columns.AddRange(rlt);
            return true;
        }

        protected virtual string ReadRowContent(int quoteCnt)
        {
            // Stops the recursion when an open quote runs past the last line.
            if (_linePos >= _allLines.Length) return string.Empty;
            var content = _allLines[_linePos++];
            var matches = Regex.Matches(content, Regex.Escape(_quote.ToString()));
            quoteCnt += matches.Count;
            // An even total quote count means every quoted field is closed. Example: the line
            // 'a,"b' has one quote, so the next line is appended after a newline and counting
            // continues from 1.
            if (quoteCnt % 2 == 0) {
                return content;
            }
            content += "\n" + this.ReadRowContent(quoteCnt);
            return content;
        }

        protected virtual string UnescapeCsv(string seg)
        {
            var rlt = seg;
            // Strips one pair of enclosing quotes, then collapses doubled quotes: '"x,""y"""'
            // becomes 'x,""y""' and then 'x,"y"'.
            var checkStockQuotePattern = string.Format(@"^{0}([\s\S]*){0}$", _quote);
            var match = Regex.Match(seg, checkStockQuotePattern, RegexOptions.Multiline);
            if (match.Success) {
                rlt = match.Groups[1].Value;
            }
            rlt = rlt.Replace(_escapedQuote, _quote.ToString());
            return rlt;
        }

        protected virtual bool ReadNextCol(out string rlt, string[] segs, ref int segIdx)
        {
            rlt = string.Empty;
            if (segIdx >= segs.Length) {
                return false;
            }

            var seg = segs[segIdx++];
            // An empty segment is an empty column, so 'a,,b' yields three columns.
            if (string.IsNullOrEmpty(seg)) {
                return true;
            }

            var quoteCount = Regex.Matches(seg, _quote.ToString(), RegexOptions.Multiline).Count;
            // An odd quote count means the delimiter split a quoted field, so segments are
            // rejoined with the delimiter until the quotes balance. Example: '"a,b",c' splits into
            // '"a', 'b"' and 'c'; the first two rejoin as '"a,b"'.
            while (segIdx < segs.Length && quoteCount % 2 != 0) {
                seg += _delimiter.ToString() + segs[segIdx++];
                quoteCount = Regex.Matches(seg, _quote.ToString(), RegexOptions.Multiline).Count;
            }
            rlt = this.UnescapeCsv(seg);
            return true;
        }

        protected virtual List<string> ParseRow(string content)
        {
            var allCols = new List<string>();
            // StringSplitOptions.None keeps empty segments, so column positions stay aligned with
            // the header.
            var segs = content.Split(new string[] { _delimiter.ToString() }, StringSplitOptions.None);
            string col;
            int segIdx = 0;
            while (this.ReadNextCol(out col, segs, ref segIdx)) {
                allCols.Add(col);
            }
            return allCols;
        }
    }
}

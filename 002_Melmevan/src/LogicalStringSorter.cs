using System.Collections;
using System.Collections.Generic;

namespace Melmevan
{
    /// <summary>
    /// 文字列の中の数字を数として比べる（"file2" が "file10" より前）。大文字小文字は区別しない
    /// </summary>
    public class LogicalStringSorter : IComparer, IComparer<string>
    {
        public static readonly LogicalStringSorter Instance = new LogicalStringSorter();

        public int Compare(object x, object y)
        {
            return Compare(x as string ?? x?.ToString(), y as string ?? y?.ToString());
        }

        public int Compare(string x, string y)
        {
            if (x == null) return y == null ? 0 : -1;
            if (y == null) return 1;
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    // 数字の並びを取り出し、先頭の0を除いて桁数、次に文字で比べる
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    var nx = x.Substring(si, i - si).TrimStart('0');
                    var ny = y.Substring(sj, j - sj).TrimStart('0');
                    if (nx.Length != ny.Length) return nx.Length.CompareTo(ny.Length);
                    int rlt = string.CompareOrdinal(nx, ny);
                    if (rlt != 0) return rlt;
                }
                else
                {
                    int rlt = string.Compare(x[i].ToString(), y[j].ToString(), System.StringComparison.CurrentCultureIgnoreCase);
                    if (rlt != 0) return rlt;
                    i++;
                    j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}

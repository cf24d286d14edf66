/*
 * Orders INameObject items by Name using LogicalStringSorter.Instance. AscInstance returns that
 * result as is, and DescInstance negates it to reverse the order; the protected constructor keeps
 * other instances to subclasses.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melmevan
{
    /// <summary>
    /// 名前でObjを並び変える
    /// </summary>
    public class NameObjectSorter : IComparer<INameObject>
    {
        public static readonly NameObjectSorter AscInstance = new NameObjectSorter(true);
        public static readonly NameObjectSorter DescInstance = new NameObjectSorter(false);

        protected bool Asc { get; set; }
        protected NameObjectSorter(bool asc)
        {
            Asc = asc;
        }

        public int Compare(INameObject x, INameObject y)
        {
            var rlt = LogicalStringSorter.Instance.Compare(x.Name, y.Name);

            if (Asc) return rlt;
            return -rlt;
        }
    }
}

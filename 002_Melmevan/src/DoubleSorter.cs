/*
 * Comparer for items that expose a double SortValue, used through its two static instances:
 * AscSorter orders low to high, and DescSorter swaps the operands to order high to low.
 * double.CompareTo places NaN before every number, so NaN items come first in ascending order and
 * last in descending order.
 */
using System;
using System.Collections.Generic;

namespace Melmevan
{
    /// <summary>
    /// ComparerでSortValueというdoubleの値でソートを行います。static的に使います。
    /// </summary>
    public class DoubleSorter : IComparer<DoubleSorter.IDoubleSortable>
    {
        protected bool Asc { get; set; } = true;

        protected DoubleSorter() { }

        /// <summary>
        /// SortValueでソート
        /// </summary>
        public int Compare(IDoubleSortable x, IDoubleSortable y)
        {
            if (this.Asc) {
                return x.SortValue.CompareTo(y.SortValue);
            }
            return y.SortValue.CompareTo(x.SortValue);
        }

        public static readonly DoubleSorter AscSorter = new DoubleSorter() { Asc = true };
        public static readonly DoubleSorter DescSorter = new DoubleSorter() { Asc = false };

        public interface IDoubleSortable
        {
            double SortValue { get; }
        }
    }
}

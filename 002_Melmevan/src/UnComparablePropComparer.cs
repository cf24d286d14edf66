/*
 * Orders property values of type K with a caller-supplied IComparer<K>, passing name and type
 * unchanged to the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Melmevan
{
    public class UnComparablePropComparer<T, K> : PropComparer<T, K>
    {
        public IComparer<K> Comparor { get; protected set; }
        public UnComparablePropComparer(string name, IComparer<K> comparor, Type type)
            : base(name, type)
        {
            this.Comparor = comparor;
        }

        protected override int CompareProp(K v1, K v2)
        {
            // The result comes straight from Comparor, so a negative value puts v1 first.
            return Comparor.Compare(v1, v2);
        }
    }   
}

/*
 * Base for header entries; ToString prints Type(values) without the "#Id =" prefix that SfcObject
 * uses.
 */
using System;
using System.Linq;
using SfcLib.Parser;

namespace SfcLib.Model
{
    public class SfcHeaderBase : SfcObject
    {
        public SfcHeaderBase()
        {
        }

        public override string ToString()
        {
            return string.Format("{0}({1})", Type, string.Join(", ", Data.ToArray()));
        }
    }
}

/*
 * Pairs a line draw option with a text draw option. Clone copies each nested option, and value
 * equality requires the null or non-null state of each part to match, with the non-null parts
 * equal by their own IsSameValues. Equals delegates to that value check. CopyFrom writes values
 * into the nested objects this instance already holds.
 */
using System;
using static System.Math;

namespace Melmevan.Draw2d
{
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(LineDrawOption))]
    [System.Xml.Serialization.XmlInclude(typeof(TextDrawOption))]
    public class LineTextDrawOption : AbstractDrawOption
    {
        #region Properties

        [System.Xml.Serialization.XmlElement("LineDrawOption")]
        public LineDrawOption LineDrawOption { get; set; }

        [System.Xml.Serialization.XmlElement("TextDrawOption")]
        public TextDrawOption TextDrawOption { get; set; }
        #endregion
        public LineTextDrawOption()
        { }
        public LineTextDrawOption(LineDrawOption lineDrawOpt, TextDrawOption txtDrawOpt)
        {
            LineDrawOption = lineDrawOpt;
            TextDrawOption = txtDrawOpt;
        }

        #region Clone

        public override object Clone()
        {
            var ret = base.Clone() as LineTextDrawOption;
            // Each part is cloned separately, so the copy shares neither nested object with this
            // instance.
            ret.LineDrawOption = this.LineDrawOption?.Clone() as LineDrawOption;
            ret.TextDrawOption = this.TextDrawOption?.Clone() as TextDrawOption;
            return ret;
        }
        #endregion

        #region Equals

        public virtual bool IsSameValues(LineTextDrawOption o)
        {
            // The XOR is true when exactly one side is null, so a null/non-null mismatch fails
            // before any nested comparison.
            if (this.LineDrawOption == null ^ o.LineDrawOption == null)
            { return false; }
            if (this.TextDrawOption == null ^ o.TextDrawOption == null)
            { return false; }
            if (this.LineDrawOption != null && !this.LineDrawOption.IsSameValues(o.LineDrawOption))
            { return false; }
            if (this.TextDrawOption != null && !this.TextDrawOption.IsSameValues(o.TextDrawOption))
            { return false; }
            return true;
        }

        public override bool Equals(object obj)
        {
            // A null argument or another type returns false. Subclasses pass the type check.
            if (!(obj is LineTextDrawOption)) { return false; }
            return IsSameValues(obj as LineTextDrawOption);
        }

        public virtual void CopyFrom(LineTextDrawOption o)
        {
            // Values are copied into the existing nested objects instead of replacing them, so
            // anything else holding those objects sees the new values. Both nested options must be
            // non-null on this instance.
            this.LineDrawOption.CopyFrom(o.LineDrawOption);
            this.TextDrawOption.CopyFrom(o.TextDrawOption);
        }
        #endregion

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

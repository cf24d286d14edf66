/*
 * Holds the settings for drawing a dimension: a kind, integer gear values for point size, arrow
 * length and text offset, an arrow angle, and nested line and text options. Only the gears are
 * stored and written as XML attributes, and the float sizes are derived from them by fixed step
 * factors. Clone deep-copies the two nested options after the base copy. IsSameValues compares the
 * stored gears and angle, then the nested options by their own value checks.
 */
using System;
using System.Xml.Serialization;

using Melmevan.Undo;

namespace Melmevan.Draw2d
{
    [Serializable]
    public class DimensionDrawOption : AbstractDrawOption
    {
        [XmlAttribute("Kind")]
        public DimensionKind Kind { get; set; }

        [XmlAttribute("PointSizeGear")]
        public int PointSizeGear { get; set; }
        /// <summary>
        /// Each point-size gear is worth 50 units, so gear 3 gives 150. Being derived, it never
        /// needs to be saved separately from PointSizeGear.
        /// </summary>
        public float PointSize { get { return PointSizeGear * 50f; } }

        [XmlAttribute("ArrowLenGear")]
        public int ArrowLenGear { get; set; }
        /// <summary>
        /// Arrow length uses the same step of 50, so gear 2 gives 100.
        /// </summary>
        public float ArrowLen { get { return ArrowLenGear * 50f; } }

        [XmlAttribute("ArrowDegree")]
        public float ArrowDegree { get; set; }

        [XmlAttribute("TextOffsetGear")]
        public int TextOffsetGear { get; set; }
        [XmlIgnore]
        [NotMememto]
        public float TextOffset { get { return TextOffsetGear * 100f; } }

        [XmlElement("LineDrawOption")]
        public LineDrawOption LineDrawOption { get; set; }

        [XmlElement("TextDrawOption")]
        public TextDrawOption TextDrawOption { get; set; }

        public DimensionDrawOption()
        { }

        #region Clone,SameValue

        public override object Clone()
        {
            // The nested options are replaced with their own clones so that editing the copy's
            // line or text settings does not go through shared objects. A null nested option stays
            // null.
            var ret = (DimensionDrawOption)base.Clone();
            ret.LineDrawOption = (LineDrawOption)LineDrawOption?.Clone();
            ret.TextDrawOption = (TextDrawOption)TextDrawOption?.Clone();
            return ret;
        }

        /// <summary>
        /// The gears are compared rather than the derived floats, which gives the same outcome
        /// because each float is a fixed multiple of its gear. A null nested option here matches
        /// only a null one on the other side.
        /// </summary>
        public virtual bool IsSameValues(DimensionDrawOption o)
        {
            if (Kind != o.Kind) return false;
            if (PointSizeGear != o.PointSizeGear) return false;
            if (ArrowLenGear != o.ArrowLenGear) return false;
            if (ArrowDegree != o.ArrowDegree) return false;
            if (TextOffsetGear != o.TextOffsetGear) return false;
            if (LineDrawOption == null && o.LineDrawOption != null) return false;
            if (LineDrawOption != null && !LineDrawOption.IsSameValues(o.LineDrawOption)) return false;
            if (TextDrawOption == null && o.TextDrawOption != null) return false;
            if (TextDrawOption != null && !TextDrawOption.IsSameValues(o.TextDrawOption)) return false;
            return true;
        }

        #endregion
    }
}

/*
 * Wraps a System.Drawing Color so it can be XML-serialized as one integer attribute, Value, that
 * holds the packed ARGB. The Color itself is kept out of the XML and is rebuilt from that integer
 * on read. Equality and hashing follow Color, while ordering uses the signed ARGB integer, so the
 * two can disagree for a named and an unnamed color with the same ARGB.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using Undo = Melmevan.Undo;

namespace Melmevan
{
    /// <summary>
    /// シリアライズ可能なColorクラス
    /// </summary>
    [Serializable()]
    [XmlType("Melmevan.Argb")]
    public class Argb : ICloneable, IComparable
    {
        [XmlIgnore]
        [Undo.NotMememto]
        public Color Color { get; set; } = Color.Empty;
        [XmlAttribute("Value")]
        public int Value
        {
            get
            {
                return this.Color.ToArgb();
            }

            set
            {
                // Color.FromArgb gives an unnamed color, so a named color such as Red that is read
                // back from XML no longer Equals the original, even though CompareTo returns 0 for
                // the pair.
                this.Color = Color.FromArgb(value);
            }
        }

        public bool IsTransparent
        {
            get { return Util.IsSameColor(this.Color, Color.Transparent, true); }
        }

        public Argb() { }

        public Argb(Color color)
        {
            this.Color = color;
        }

        public Argb(int value)
            : this(Color.FromArgb(value))
        {
        }

        public Argb(int r, int g, int b)
            : this(Color.FromArgb(r, g, b))
        {
        }

        public object Clone()
        {
            return new Argb(this.Color);
        }

        public override bool Equals(object obj)
        {
            var color = obj as Argb;
            if (color == null) {
                return false;
            }
            return this.Color.Equals(color.Color);
        }

        public override int GetHashCode()
        {
            return this.Color.GetHashCode();
        }

        public override string ToString()
        {
            return this.Color.ToString();
        }

        public int CompareTo(object obj)
        {
            if (obj == null) {
                return 1;
            }
            // A non-Argb argument throws InvalidCastException here.
            var color = (Argb)obj;
            return this.Color.ToArgb().CompareTo(color.Color.ToArgb());
        }
    }
}

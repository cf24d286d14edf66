/*
 * Line styling made of colour, width and dash style, where Color is a view over the serialized
 * Argb, which defaults to black.
 */
using System;
using System.Drawing;

using Melmevan.Undo;

namespace Melmevan.Draw2d {
	[Serializable()]
	public class LineDrawOption : AbstractDrawOption {
		
		/// <summary>
		/// Color is not serialized or snapshotted itself; each set replaces Argb with a new
		/// instance.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		[NotMememto()]
		public Color Color {
			get {
				return Argb.Color;
			}
			set {
				Argb = new Argb(value);
			}
		}
		
		[System.Xml.Serialization.XmlAttribute("Width")]
		public float Width { get; set; }
		
		[System.Xml.Serialization.XmlAttribute("Style")]
		public LineStyle Style { get; set; }
		
		[System.Xml.Serialization.XmlElement("Argb")]
		public Argb Argb { get; set; } = new Argb(Color.Black);

		public LineDrawOption() {}

		public LineDrawOption(Color color, float width, LineStyle style): this(new Argb(color), width, style) { }
		
		public LineDrawOption(Argb argb, float width, LineStyle style) {
			Argb = argb;
			Width = width;
			Style = style;
		}
		
		public override object Clone() {
			LineDrawOption clone = (LineDrawOption)base.Clone();
			clone.Argb = (Argb)Argb?.Clone();
			return clone;
		}

		/// <summary>
		/// Compares width, style and Color; a null argument throws.
		/// </summary>
		public virtual bool IsSameValues(LineDrawOption o) {
			return Width == o.Width && Style == o.Style && Color == o.Color;
		}

		/// <summary>
		/// Color is copied through the setter, so this option gets a new Argb rather than sharing
		/// the one in o.
		/// </summary>
		public virtual void CopyFrom(LineDrawOption o) {
			Width = o.Width;
			Style = o.Style;
			Color = o.Color;
		}
	}
}

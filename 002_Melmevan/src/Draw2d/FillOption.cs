/*
 * Defines how a shape's interior is filled: an abstract base plus four kinds, for no fill, a solid
 * color, a linear gradient and a hatch. Each kind reports its FillType. Clone replaces every Argb
 * reference with a clone of its own, so the copy and the original never share Argb objects.
 * SavePaintInfo adds each color the kind uses to the ArgbSet of a DrawInfoStatistics. IsSameValues
 * compares the kind-specific fields. In the color-based kinds, Transparency is not a stored value
 * but is read from and written to the alpha channel of their colors.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using Melmevan.Undo;

namespace Melmevan.Draw2d {
	[Serializable]
	public abstract class FillOption:ICloneable {
		[NotMememto]
		[XmlIgnore]
		public abstract FillType FillType { get; }

		/// <summary>
		/// 透過度 255[100%]-0[0%]
		/// </summary>
		[NotMememto]
		[XmlIgnore]
		public virtual Int32 Transparency { get; set; }
		public abstract object Clone();

		public abstract void SavePaintInfo( DrawInfoStatistics drawInfoStatistics );

		/// <summary>
		/// The base comparison checks only the kind and Transparency, and a null argument gives
		/// false. The color-based kinds override it with field-by-field checks.
		/// </summary>
		public virtual Boolean IsSameValues( FillOption o ) {
			if( o == null ) {
				return false;
			}
			return this.FillType == o.FillType &&
				this.Transparency == o.Transparency;
		}
	}

	[Serializable]
	public class NoFillOption:FillOption {
		[NotMememto]
		[XmlIgnore]
		public override FillType FillType => FillType.None;

		public override object Clone() {
			return this.MemberwiseClone();
        }

        public override void SavePaintInfo( DrawInfoStatistics drawInfoStatistics ) {
			
		}
		public override Boolean IsSameValues( FillOption o ) {
			// Unlike the other kinds, a null argument counts as equal here, so null and a
			// NoFillOption compare the same.
			return o == null || o is NoFillOption;
        }
	}

	[Serializable]
	public class ColorFillOption:FillOption {
		[NotMememto]
		[XmlIgnore]
		public override FillType FillType => FillType.Color;

		[XmlElement( "Argb" )]
		public Argb Argb { get; set; }

		[NotMememto]
		[XmlIgnore]
		public override Int32 Transparency {
			get {
				return this.Argb.Color.A;
			}
			set {
				var c = this.Argb.Color;
				this.Argb.Color = Color.FromArgb( value , c.R , c.G , c.B );
			}
		}

		public ColorFillOption() : this( Color.Black) {
		}

		public ColorFillOption( Color color) {
			this.Argb = new Argb( color );
        }

		/// <summary>
		/// MemberwiseClone copies the Argb reference, so it is replaced with a clone; a null Argb
		/// stays null.
		/// </summary>
		public override object Clone() {
			var clone = (ColorFillOption)this.MemberwiseClone();
			clone.Argb = (Argb)this.Argb?.Clone();
			return clone;
		}

		public override void SavePaintInfo( DrawInfoStatistics statistis ) {
			statistis.ArgbSet.Add( this.Argb.Value );
		}

		public override Boolean IsSameValues( FillOption o ) {
			if( o == null || !( o is ColorFillOption ) ) {
				return false;
			}
			var other = o as ColorFillOption;
			// Color equality already covers alpha, so transparency needs no separate check.
			return this.Argb.Color == other.Argb.Color;

		}
	}

	[Serializable]
	public class LinearGradientFillOption:FillOption {
		[NotMememto]
		[XmlIgnore]
		public override FillType FillType => FillType.LinearGradient;

		[XmlElement( "StartArgb" )]
		public Argb StartArgb { get; set; }

		[XmlElement( "EndArgb" )]
		public Argb EndArgb { get; set; }

		[XmlAttribute( "Angle" )]
		public float Angle { get; set; }

		/// <summary>
		/// Angle is in degrees and this is the same value in radians: 90 gives π/2.
		/// </summary>
		[XmlIgnore]
		public double Radium => Math.PI * this.Angle / 180.0;

		[NotMememto]
		[XmlIgnore]
		public override Int32 Transparency {
			get {
				return this.StartArgb.Color.A;
			}
			set {
				var c = this.StartArgb.Color;
				this.StartArgb.Color = Color.FromArgb( value , c.R , c.G , c.B );

				c = this.EndArgb.Color;
				this.EndArgb.Color = Color.FromArgb( value , c.R , c.G , c.B );
			}
		}

		/// <summary>
		/// A new gradient runs from white to black at angle 0.
		/// </summary>
		public LinearGradientFillOption() {
			this.StartArgb = new Argb( Color.White );
			this.EndArgb = new Argb( Color.Black );
		}

		public override object Clone() {
			var clone = (LinearGradientFillOption)this.MemberwiseClone();
			clone.StartArgb = (Argb)this.StartArgb?.Clone();
			clone.EndArgb = (Argb)this.EndArgb?.Clone();
			return clone;
		}

        public override void SavePaintInfo(DrawInfoStatistics statistis) {
			statistis.ArgbSet.Add( this.StartArgb.Value );
			statistis.ArgbSet.Add( this.EndArgb.Value );
		}
		public override Boolean IsSameValues( FillOption o ) {
			if( o == null || !( o is LinearGradientFillOption ) ) {
				return false;
			}
			var other = o as LinearGradientFillOption;

			// float.CompareTo treats two NaN angles as equal, which == would not.
			return this.StartArgb.Color == other.StartArgb.Color &&
				this.EndArgb.Color == other.EndArgb.Color &&
				this.Angle.CompareTo( other.Angle ) == 0 &&
				this.Radium.CompareTo( other.Radium ) == 0;

        }
    }

	[Serializable]
	public class HatchFillOption:FillOption {
		[NotMememto]
		[XmlIgnore]
		public override FillType FillType => FillType.Hatch;

		
		[XmlElement( "BgArgb" )]
		public Argb BgArgb { get; set; }

		[XmlElement( "Argb" )]
		public Argb Argb { get; set; }

		[XmlAttribute( "Style" )]
		public System.Drawing.Drawing2D.HatchStyle Style { get; set; }

		/// <summary>
		/// A new hatch fills its background unless this is turned off.
		/// </summary>
		[XmlAttribute( "EnableBackGround" )]
		public Boolean EnableBackGround { get; set; } = true;

		[NotMememto]
		[XmlIgnore]
		public override Int32 Transparency {
			get {
				return this.BgArgb.Color.A;
			}
			set {
				var c = this.BgArgb.Color;
				this.BgArgb.Color = Color.FromArgb( value , c.R , c.G , c.B );
			}
		}


		public HatchFillOption() {
			this.BgArgb = new Argb( Color.White );
			this.Argb = new Argb( Color.Black );
		}

		public override object Clone() {
			var clone = (HatchFillOption)this.MemberwiseClone();
			clone.Argb = (Argb)this.Argb?.Clone();
			clone.BgArgb = (Argb)this.BgArgb?.Clone();
			return clone;
		}

		public override void SavePaintInfo( DrawInfoStatistics statistis ) {
			statistis.ArgbSet.Add( this.BgArgb.Value );
			statistis.ArgbSet.Add( this.Argb.Value );
		}
		public override Boolean IsSameValues( FillOption o ) {
			if( o == null || !( o is HatchFillOption ) ) {
				return false;
			}
			var other = o as HatchFillOption;

			return this.BgArgb.Color == other.BgArgb.Color &&
				this.Argb.Color == other.Argb.Color &&
				this.EnableBackGround == other.EnableBackGround &&
				this.Style == other.Style;

        }

    }
}

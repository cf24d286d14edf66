/*
 * Bundles a surface option and a text option into one drawing option. Clone copies both parts, and
 * IsSameValues compares them part by part.
 */
using System;
using System.Xml.Serialization;

namespace Melmevan.Draw2d {

	
	[Serializable]
	public class FullDrawOption:AbstractDrawOption {
		[XmlElement( "SurfaceDrawOpt" )]
		public SurfaceDrawOption SurfaceDrawOpt { get; set; }

		[XmlElement( "TextDrawOpt" )]
		public TextDrawOption TextDrawOpt { get; set; }
		public FullDrawOption() {
			
		}

		public FullDrawOption( SurfaceDrawOption sOpt, TextDrawOption tOpt ) {
			this.SurfaceDrawOpt = sOpt;
			this.TextDrawOpt = tOpt;
		}

		public virtual void ScaleText( double scale ) {
			this.TextDrawOpt?.Scale( scale );
		}
		/// <summary>
		/// The base clone is taken first, then each sub-option is replaced by its own clone, so
		/// edits to the copy do not reach the original.
		/// </summary>
		public override object Clone() {
			var clone = (FullDrawOption)base.Clone();

			clone.SurfaceDrawOpt = (SurfaceDrawOption)this.SurfaceDrawOpt?.Clone();
			clone.TextDrawOpt = (TextDrawOption)this.TextDrawOpt?.Clone();

			return clone;
		}

		/// <summary>
		/// Two null parts count as equal. The argument itself is dereferenced without a check, so
		/// it must not be null.
		/// </summary>
		public virtual Boolean IsSameValues( FullDrawOption o ) {
			return
				( ( this.SurfaceDrawOpt == null && o.SurfaceDrawOpt == null ) ||
				( this.SurfaceDrawOpt != null && this.SurfaceDrawOpt.IsSameValues( o.SurfaceDrawOpt ) ) )
				&&
				( ( this.TextDrawOpt == null && o.TextDrawOpt == null ) ||
				( this.TextDrawOpt != null && this.TextDrawOpt.IsSameValues( o.TextDrawOpt ) ) );
		}
    }
}

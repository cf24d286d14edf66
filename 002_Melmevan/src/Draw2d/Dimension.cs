/*
 * Holds a measured Line plus a DimensionDrawOption, and decides which length is reported. That is
 * the typed-in value when ShowInputLength is set, and otherwise the line's length, rounded by
 * Round when one is assigned. The draw option is looked up through DrawOptionDict as in ArcShape,
 * and transforms act on the line.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

using DXFLib;
using DXFLib.Entity;
using Melmevan.Undo;

namespace Melmevan.Draw2d {
	[Serializable()]
	public class Dimension : AbstractShape, ITransformable {

		/// <summary>
		/// Round is excluded from XML and from undo snapshots.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		[NotMememto]
		public Round Round { get; set; }

		[System.Xml.Serialization.XmlElement("Line")]
		public Line Line { get; set; }

		/// <summary>
		/// A missing line gives 0. Otherwise the line's length is passed through Round.Calc when
		/// Round is set, or returned as is.
		/// </summary>
		public double AutoLen {
			get {
				if (Line == null) {
					return 0;
				}else if (Round != null) {
					return Round.Calc(Line.Length);
				}else {
					return Line.Length;
				}
			}
		}

		[System.Xml.Serialization.XmlAttribute("InputLength")]
		public double InputLength { get; set; }

		[System.Xml.Serialization.XmlAttribute("ShowInputLength")]
		public bool ShowInputLength { get; set; }

		public double Length {
			get {
				if (ShowInputLength) {
					return InputLength;
				} else {
					return AutoLen;
				}
			}
		}

		[System.Xml.Serialization.XmlElement("DrawOption")]
		public virtual DimensionDrawOption DrawOption { 
			get {
				return _drawOption;
			}
			set {
				long id = 0;
				_drawOption = DrawOptionDict?.GetDimensionDrawOption(value, out id) ?? value;
				DrawOptionId = id;
			}
		}
		private DimensionDrawOption _drawOption;

		public Dimension() : this(null, null){}

		public Dimension(Line line, DimensionDrawOption drawOpt){
			this.Line = line;
			DrawOption = drawOpt;
		}

		/// <summary>
		/// The line is snapshotted before the transform, so the memento holds its earlier position.
		/// </summary>
		public override IMememto TransformUndoable(System.Drawing.Drawing2D.Matrix matrix) {
			EditedMememto mememto = MememtoUtil.TakeShot(this.Line);
			Transform(matrix);
			return mememto;
		}

		public override Object Clone() {
			Dimension clone = (Dimension)MemberwiseClone();
			clone.Line = (Line)this.Line.Clone();
			clone.DrawOption = (DimensionDrawOption)DrawOption.Clone();
			return clone;
		}

		public override void Transform(Matrix matrix) {
			GeomCalc.Transform(matrix, Line);
		}
		
		public override void Scale(double scale) {
			Line.Scale(scale);
		}

		public override void SyncSameDrawOptionFromDict() {
            long id;
			_drawOption = DrawOptionDict.GetDimensionDrawOption(this._drawOption, out id);
			DrawOptionId = id;
		}

		public override void InitDrawOptionById() {
			this._drawOption = DrawOptionDict.GetDimensionDrawOption(DrawOptionId);
		}
		
		/// <summary>
		/// Pairs each DimensionKind with a short display symbol.
		/// </summary>
		public static readonly List<KeyValuePair<DimensionKind, string>> KindNames = new List<KeyValuePair<DimensionKind, string>>(){
			new KeyValuePair<DimensionKind, string>(DimensionKind.Arrow, "←→"),
			new KeyValuePair<DimensionKind, string>(DimensionKind.FillPoint, "●"),
		};
	}
}

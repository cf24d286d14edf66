/*
 * Pairs an Arc geometry with a LineDrawOption that is looked up through DrawOptionDict, keeping
 * DrawOptionId in step with the option in use. Geometric edits go straight to the Arc.
 */
using System;
using System.Drawing.Drawing2D;
using System.Xml;

using Melmevan.Undo;

namespace Melmevan.Draw2d {
	[Serializable()]
	public class ArcShape : AbstractShape {

		[System.Xml.Serialization.XmlElement("DrawOption")]
		public virtual LineDrawOption DrawOption { 
			get {
				return _drawOption;
			}
			// With a dictionary, the stored option is the one it returns for value, along with its
			// id. Without one, value is kept as given and the id is 0.
			set {
				long id = 0;
				_drawOption = DrawOptionDict?.GetLineDrawOption(value, out id) ?? value;
				DrawOptionId = id;
			}
		}
		private LineDrawOption _drawOption;

		[System.Xml.Serialization.XmlElement("Arc")]
		public Arc Arc { get; set; }

		public ArcShape() {}

		public ArcShape(Arc arc, LineDrawOption drawOption) {
			DrawOption = drawOption;
			Arc = arc;
		}
		
		/// <summary>
		/// The snapshot is taken before transforming, so the memento holds the arc's earlier state.
		/// </summary>
		public override IMememto TransformUndoable(System.Drawing.Drawing2D.Matrix matrix) {
			EditedMememto mememto = MememtoUtil.TakeShot(this.Arc);
			Transform(matrix);
			return mememto;
		}
		
		public override Object Clone() {
			ArcShape clone = (ArcShape)MemberwiseClone();
			clone.Arc = (Arc)this.Arc.Clone();
			// Assigning through the setter redoes the dictionary lookup and DrawOptionId for the
			// copy.
			clone.DrawOption = (LineDrawOption)DrawOption?.Clone();
			return clone;
		}

		public override void Transform(Matrix matrix) {
			Arc.Transform(matrix);
		}
		
		public override void Scale(double scale) {
			Arc.Scale(scale);
		}

		/// <summary>
		/// Both this method and InitDrawOptionById need DrawOptionDict to be set. This one maps the
		/// current option to its entry and id, and the other restores the option from the stored
		/// id.
		/// </summary>
		public override void SyncSameDrawOptionFromDict() {
			long id;
			_drawOption = DrawOptionDict.GetLineDrawOption(this._drawOption, out id);
			DrawOptionId = id;
		}

		public override void InitDrawOptionById() {
			this._drawOption = DrawOptionDict.GetLineDrawOption(DrawOptionId);
		}
	}
}

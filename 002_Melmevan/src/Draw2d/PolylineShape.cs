/*
 * Holds a polyline together with its line draw option, and ties that option to a shared option
 * dictionary when one is set. The DrawOption setter, SyncSameDrawOptionFromDict and
 * InitDrawOptionById all write the private field, and two of them also write DrawOptionId, so the
 * id stays matched to the stored option.
 */
using System;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Melmevan.Undo;

namespace Melmevan.Draw2d
{
    [Serializable]
    public class PolylineShape : AbstractShape, ITransformable
    {
        [XmlElement("Polyline")]
        public Polyline Polyline
        {
            get;
            set;
        }

        private LineDrawOption _drawOption;
        [XmlElement("DrawOption")]
        public virtual LineDrawOption DrawOption
        {
            get { return _drawOption; }
            set
            {
                // With a dictionary, the value is replaced by whatever
                // DrawOptionDict.GetLineDrawOption returns, along with its id. Without a
                // dictionary the given value is kept as is and the id becomes 0.
                long id = 0;
                _drawOption = DrawOptionDict?.GetLineDrawOption(value, out id) ?? value;
                DrawOptionId = id;
            }
        }

        public PolylineShape() : this(null, null)
        {
        }

        public PolylineShape(Polyline polyline, LineDrawOption drawOption)
        {
            Polyline = polyline;
            DrawOption = drawOption;
        }

        public override IMememto TransformUndoable(Matrix matrix)
        {
            return Polyline.TransformUndoable(matrix);
        }

        public override object Clone()
        {
            PolylineShape clone = (PolylineShape)MemberwiseClone();
            clone.Polyline = (Polyline)Polyline.Clone();
            // The assignment goes through the setter, so when a dictionary is set the cloned
            // option is replaced by the dictionary's result.
            clone.DrawOption = (LineDrawOption)DrawOption.Clone();
            return clone;
        }

        public override void Transform(Matrix matrix)
        {
            Polyline.Transform(matrix);
        }

        public override void Scale(double scale)
        {
            Polyline.Scale(scale);
        }

        public override void SyncSameDrawOptionFromDict()
        {
            // Runs the current option back through the dictionary to refresh both the instance and
            // its id. DrawOptionDict must be set.
            long id = 0;
            _drawOption = DrawOptionDict.GetLineDrawOption(_drawOption, out id);
            DrawOptionId = id;
        }

        public override void InitDrawOptionById()
        {
            // Works the other way from the sync above: rebuilds the option object from the stored
            // DrawOptionId.
            _drawOption = DrawOptionDict.GetLineDrawOption(DrawOptionId);
        }
    }

}

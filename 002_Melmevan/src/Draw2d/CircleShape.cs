/*
 * Serializable circle or arc geometry carrying a surface draw option, which is pooled through
 * DrawOptionDict when one is present so that equal options share one instance and an id; geometry
 * changes go to the Arc.
 */
using System;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;
using Melmevan.Undo;

namespace Melmevan.Draw2d
{
    [Serializable]
    public class CircleShape : AbstractShape
    {
        private SurfaceDrawOption _drawOption;
        [XmlElement("DrawOption")]
        public virtual SurfaceDrawOption DrawOption
        {
            get { return _drawOption; }
            set
            {
                long optId = 0;
                // Without a DrawOptionDict the value is stored as given and the id becomes 0.
                _drawOption = DrawOptionDict?.GetSurfaceDrawOption(value, out optId) ?? value;
                DrawOptionId = optId;
            }
        }
        [XmlElement("Arc")]
        public Arc Arc { get; set; }
        public CircleShape() { }
        #region constructor
        /// <summary>
        /// Builds a surface option whose fill colour matches the line colour.
        /// </summary>
        public CircleShape(Arc arc, LineDrawOption drawOption) : this(arc, new SurfaceDrawOption()
        {
            FillOption = new ColorFillOption(drawOption.Color),
            LineDrawOption = drawOption
        })
        { }
        public CircleShape(Arc arc, SurfaceDrawOption drawOption)
        {
            DrawOption = drawOption;
            Arc = arc;
        }
        #endregion
        public override IMememto TransformUndoable(Matrix matrix)
        {
            // The Arc is captured before the change so the returned memento can restore it.
            EditedMememto em = MememtoUtil.TakeShot(Arc, "", true);
            Transform(matrix);
            return em;
        }
        public override object Clone()
        {
            CircleShape rlt = (CircleShape)MemberwiseClone();
            rlt.Arc = (Arc)Arc.Clone();
            // Assigned through the setter, so the clone's option copy is pooled again and gets its
            // own id.
            rlt.DrawOption = (SurfaceDrawOption)DrawOption?.Clone();
            return rlt;
        }
        public override void Transform(Matrix matrix)
        {
            Arc.Transform(matrix);
        }
        public override void Scale(double scale)
        {
            Arc.Scale(scale);
        }

        public override void SyncSameDrawOptionFromDict()
        {
            long optId = 0;
            // Uses DrawOptionDict without a null check, so a dictionary must be present.
            _drawOption = DrawOptionDict.GetSurfaceDrawOption(_drawOption, out optId);
            DrawOptionId = optId;
        }

        public override void InitDrawOptionById()
        {
            // Replaces the option with the one the dictionary holds for the stored DrawOptionId.
            _drawOption = DrawOptionDict.GetSurfaceDrawOption(DrawOptionId);
        }
    }
}

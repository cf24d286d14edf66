/*
 * Holds a polygon together with its surface draw style, and ties that style to a shared option
 * dictionary through an id. The DrawOption setter, SyncSameDrawOptionFromDict and
 * InitDrawOptionById each set the stored option from DrawOptionDict. Transform, TransformUndoable
 * and Scale change the polygon in place.
 */
using System.Xml.Serialization;
using Melmevan.Draw2d;
using Melmevan.Undo;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 多边形
    /// </summary>
    [System.Serializable]
    public class PolygonShape : AbstractShape, ITransformable
    {
        private SurfaceDrawOption _drawOption;

        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonShape() : this(null, null) { }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonShape(Polygon polygon, SurfaceDrawOption drawOption)
        {
            Polygon = polygon;
            DrawOption = drawOption;
        }

        #region 属性
        /// <summary>
        /// 多边形
        /// </summary>
        [XmlElement("Polyline")]
        public Polygon Polygon { get; set; }
        /// <summary>
        /// 绘制信息
        /// </summary>
        [XmlElement("DrawOption")]
        public virtual SurfaceDrawOption DrawOption
        {
            get { return _drawOption; }
            // With a dictionary, an equivalent shared option may replace the value and its id is
            // recorded. Without one, the value is kept as given and DrawOptionId becomes 0.
            set { long id = 0L; _drawOption = DrawOptionDict?.GetSurfaceDrawOption(value, out id) ?? value; DrawOptionId = id; }
        }

        #endregion

        #region 方法

        public override object Clone()
        {
            PolygonShape rlt = (PolygonShape)MemberwiseClone();
            rlt.Polygon = (Polygon)Polygon.Clone();
            // Assigning through the setter lets the copied dictionary swap the cloned option for a
            // shared one.
            rlt.DrawOption = (SurfaceDrawOption)DrawOption.Clone();
            return rlt;
        }

        /// <summary>
        /// 变换
        /// </summary>
        public override IMememto TransformUndoable(Matrix matrix)
        {
            // The snapshot is taken before Transform, so the memento holds the polygon as it was
            // before the change.
            EditedMememto rlt = MememtoUtil.TakeShot(Polygon, "", true);

            Transform(matrix);
            return rlt;
        }
        public override void Transform(Matrix matrix)
        {
            GeomCalc.Transform(matrix, Polygon);
        }

        public override void Scale(double scale)
        {
            Polygon.Scale(scale);
        }

        public override void SyncSameDrawOptionFromDict()
        {
            // Unlike the setter, this assumes DrawOptionDict is set. It keeps the dictionary's
            // matching option and its id.
            _drawOption = this.DrawOptionDict.GetSurfaceDrawOption(_drawOption, out long id);
            DrawOptionId = id;
        }

        public override void InitDrawOptionById()
        {
            // Restores the option from the stored DrawOptionId alone.
            _drawOption = this.DrawOptionDict.GetSurfaceDrawOption(DrawOptionId);
        }
        #endregion
    }
}

/*
 * Base for shapes with an interior; its two switches, both on by default, let subclasses paint the
 * fill, the outline, both or neither.
 */
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 可以进行面状态表示抽象图形
    /// </summary>
    public abstract class AbstractSurfaceDrawShape : AbstractDrawShape
    {
        /// <summary>
        /// 是否要填充
        /// </summary>
        public bool FillEnabled { get; set; } = true;
        /// <summary>
        /// 是否要填边框
        /// </summary>
        public bool FrameEnabled { get; set; } = true;
        #region constructor
        protected AbstractSurfaceDrawShape(object owner, bool selectable, bool snappable) : base(owner, selectable, snappable)
        {
        }
        #endregion
    }
}

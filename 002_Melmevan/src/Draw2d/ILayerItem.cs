using System;
using System.Xml.Serialization;
using Melmevan.Draw2d;
using Melmevan.Undo;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    /// <summary>
    ///     图层项.
    /// </summary>
    public interface ILayerItem : ICloneable
    {
        #region Properties

        /// <summary>
        ///     索引.
        /// </summary>
        int Index { get; set; }

        /// <summary>
        ///     删除.
        /// </summary>
        bool Deleted { get; set; }

        /// <summary>
        ///     自身容器.
        /// </summary>
        ILayerItemConainer Container { get; set; }

        #endregion

        #region Delete

        /// <summary>
        ///     检查并设置删除状态.
        /// </summary>
        bool CheckDeleted();

        #endregion

        #region Transform

        /// <summary>
        ///     可撤销的变换.
        /// </summary>
        /// <param name="matrix">矩阵.</param>
        IMememto TransformUndoable(Matrix matrix);

        /// <summary>
        ///     变换.
        /// </summary>
        /// <param name="matrix">矩阵.</param>
        void Transform(Matrix matrix);

        /// <summary>
        ///     移动案板引起的坐标转变.
        /// </summary>
        /// <param name="matrix">矩阵.</param>
        void TransformOnMoveSheet(Matrix matrix);

        #endregion
    }
}

/*
 * Base class for items held in a layer. It carries the index, the deleted flag and the owning
 * container, all marked XmlIgnore and NotMememto. Cloning and both matrix transforms are left to
 * subclasses. CheckDeleted only reports Deleted here. TransformOnMoveSheet forwards to Transform,
 * so a subclass that changes Transform also changes how sheet moves are applied, unless it
 * overrides TransformOnMoveSheet as well.
 */
using Melmevan.Undo;
using System;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    /// <summary>
    ///     图层项.
    /// </summary>
    [Serializable]
    public abstract class AbstractLayerItem : ILayerItem
    {
        /// <summary>
        ///     构造函数.
        /// </summary>
        protected AbstractLayerItem()
        { }

        #region Clone

        /// <summary>
        ///     克隆.
        /// </summary>
        public abstract object Clone();

        #endregion

        #region Delete

        /// <summary>
        ///     索引.
        /// </summary>
        [XmlIgnore]
        [NotMememto]
        public int Index { get; set; }

        /// <summary>
        ///     删除.
        /// </summary>
        [XmlIgnore]
        [NotMememto]
        public bool Deleted { get; set; }

        /// <summary>
        ///     自身容器.
        /// </summary>
        [XmlIgnore]
        [NotMememto]
        public ILayerItemConainer Container { get; set; }

        /// <summary>
        ///     检查并设置删除状态.
        /// </summary>
        public virtual bool CheckDeleted()
        {
            // The base version reads the flag without changing it; overrides may work out the
            // state first.
            return Deleted;
        }
        #endregion
        #region Transform

        public abstract IMememto TransformUndoable(Matrix matrix);

        public abstract void Transform(Matrix matrix);

        /// <summary>
        ///     移动案板引起的坐标转变.
        /// </summary>
        /// <param name="matrix">矩阵.</param>
        public virtual void TransformOnMoveSheet(Matrix matrix)
        {
            // Sheet moves use the plain Transform, so no IMememto is produced for them here,
            // unlike TransformUndoable.
            Transform(matrix);
        }

        #endregion
    }
}

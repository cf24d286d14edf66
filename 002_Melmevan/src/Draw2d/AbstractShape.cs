/*
 * Shape base that adds a draw-option id and a DrawOptionDict reference to the layer item. Both are
 * excluded from XML, but only the dictionary is marked NotMememto, so the id stays part of the
 * shape's memento state. Subclasses implement uniform scaling and the two methods that relate the
 * id to the dictionary.
 */
using System;
using Melmevan.Undo;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    /// <summary>
    ///     图形.
    /// </summary>
    [Serializable]
    public abstract class AbstractShape : AbstractLayerItem
    {
        #region Properties

        /// <summary>
        ///     绘制选项Id.
        /// </summary>
        [XmlIgnore]
        public long DrawOptionId { get; set; }

        /// <summary>
        ///     字典.
        /// </summary>
        [NotMememto]
        [XmlIgnore]
        public DrawOptionDict DrawOptionDict { get; set; }

        #endregion

        #region Method

        public abstract void Scale(double scale);

        /// <summary>
        ///     构造函数.
        /// </summary>
        protected AbstractShape()
        { }

        #endregion

        #region Draw Style
        /// <summary>
        ///     同步相同的绘制创元素.
        /// </summary>
        public abstract void SyncSameDrawOptionFromDict();
        #endregion

        #region Id To Draw Option

        /// <summary>
        ///     通过Id初始化 DrawOption 属性.
        /// </summary>
        public abstract void InitDrawOptionById();

        #endregion
    }
}

/*
 * A layer with an id and a name that holds a list of shapes and sorts by name, then id. Every
 * constructor chains to the (id, name) one, which always installs a fresh empty ShapeItems list.
 * The ShapeItems setter links any non-null list back to this layer through Owner, so a list
 * assigned later, for example during XML deserialization, is linked too. DisplayName is only an
 * alias that reads and writes Name.
 */
using Melmevan.Undo;
using System;
using System.Collections.Generic;

namespace Melmevan.Draw2d
{
    /// <summary>
    ///     图层.
    /// </summary>
    [Serializable]
    public class Layer : IComparable<Layer>
    {
        #region Properties

        /// <summary>
        ///     图层的标识.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Id")]
        public long Id { get; set; }

        /// <summary>
        ///     用来显示的名称.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public virtual string DisplayName
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        /// <summary>
        ///     包含的图形.
        /// </summary>
        [System.Xml.Serialization.XmlArray("ShapeItems")]
        [System.Xml.Serialization.XmlArrayItem("ShapeItem")]
        public virtual LayerItemList<AbstractShape> ShapeItems
        {
            get
            {
                return _shapeItems;
            }
            set
            {
                _shapeItems = value;
                // A null list is stored without an owner, and ExistData then reports false.
                if (value != null) _shapeItems.Owner = this;
            }
        }
        protected LayerItemList<AbstractShape> _shapeItems;

        /// <summary>
        ///     存在数据.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [NotMememto]
        public virtual bool ExistData
        {
            get
            {
                return ShapeItems != null && ShapeItems.Count > 0;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Defaults to id 0 and an empty name.
        /// </summary>
        public Layer() : this(0)
        { }

        public Layer(long id) : this(id, "")
        { }

        public Layer(string name) : this(0, name)
        { }

        /// <summary>
        ///     名称.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Name")]
        public virtual string Name { get; set; } = "";
        /// <summary>
        /// Assigning through the ShapeItems property rather than the field is what sets the new
        /// list's Owner.
        /// </summary>
        public Layer(long id, string name)
        {
            Id = id;
            this.Name = name;
            ShapeItems = new LayerItemList<AbstractShape>();
        }

        /// <summary>
        ///     比较.
        /// </summary>
        public int CompareTo(Layer o)
        {
            // Any layer sorts after null.
            if (null == o)
            {
                return 1;
            }

            // Both keys go to Util.Compare in the order Name, then Id.
            return Util.Compare(
                    new List<IComparable> { Name, Id },
                    new List<IComparable> { o.Name, o.Id });
        }

        public override string ToString()
        {
            // For example, a layer named Roads with id 3 prints as Roads(3).
            return string.Format("{0}({1})", Name, Id);
        }

        #endregion
    }
}

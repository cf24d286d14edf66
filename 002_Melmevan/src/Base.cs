/*
 * Provides comparers for sorting fonts and object properties, plus a serializable store that saves
 * and restores window and control layout. FontComparer and the two property comparers plug into
 * anything that takes an IComparer, and are read through reflection or a PropertyDescriptor at
 * compare time. PropertyComparer must be given a property and direction through Init before its
 * first Compare. StatusStore keeps positions, single values and value lists in three string-keyed
 * dictionaries. Its two-part overloads join keys as "main.key", and its Save and Restore methods
 * return the store so calls can be chained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Management;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Melmevan.Forms;

namespace Melmevan
{
    #region FontComparer
    public class FontComparer : IComparer<Font>
    {
        /// <summary>
        /// Orders by font name through the logical string sorter, then by point size, so two fonts
        /// with the same name sort 9pt before 12pt.
        /// </summary>
        public int Compare(Font x, Font y)
        {
            var rlt = LogicalStringSorter.Instance.Compare(x.Name, y.Name);
            if (rlt == 0) rlt = x.Size.CompareTo(y.Size);

            return rlt;
        }
    }
    #endregion

    #region ListComparer
    public delegate int ListComparerDelegate<T>(T x, T y);

    /// <summary>
    /// T is the compared object and K the property's value type; subclasses supply CompareProp for
    /// two non-null values.
    /// </summary>
    public abstract class PropComparer<T, K> : IComparer<T>
    {
        public string Name { get; protected set; }

        /// <summary>
        /// AdvanceComparer is consulted before the property and decides whenever it is non-zero;
        /// LastComparer only breaks ties between equal non-null property values.
        /// </summary>
        public IComparer<T> AdvanceComparer { get; set; }
        public IComparer<T> LastComparer { get; set; }

        protected PropertyInfo PropInfo { get; set; }

        public PropComparer(string name, Type type)
        {
            Name = name;

            // The property is looked up once, by name on the given type, and reused for every
            // comparison.
            PropInfo = Util.GetPropertyInfo(type, Name);
        }

        public virtual int Compare(T x, T y)
        {
            if (AdvanceComparer != null)
            {
                var rlt0 = AdvanceComparer.Compare(x, y);
                if (rlt0 != 0) return rlt0;
            }

            K x1 = GetValue(x);
            K y1 = GetValue(y);

            // Nulls sort first: null is less than any value, and two nulls are equal without
            // consulting LastComparer.
            if (x1 == null && y1 == null) return 0;
            if (x1 == null && y1 != null) return -1;
            if (x1 != null && y1 == null) return 1;

            if (CompareProp(x1, y1) == 0 && LastComparer != null)
                return LastComparer.Compare(x, y);

            return CompareProp(x1, y1);
        }

        protected abstract int CompareProp(K v1, K v2);

        protected virtual K GetValue(T obj)
        {
            // The boxed property value is cast to K, so the property's value must actually be of
            // type K.
            return (K)PropInfo.GetValue(obj);
        }
    }

    /// <summary>
    /// datagridview排序
    /// 1：可实现点击列后排序
    /// </summary>
    /// <typeparam name="T">分类参数，一个类的类型，或者string</typeparam>
    public class PropertyComparer<T> : Comparer<T>
    {
        protected PropertyDescriptor PropDescrip { get; set; }

        protected IComparer Comparer { get; set; }

        protected ListSortDirection SortDirect { get; set; }

        protected bool UseToString { get; set; }

        public PropertyComparer()
        {
        }

        // 初始化
        public virtual void Init(PropertyDescriptor prop, ListSortDirection direction)
        {
            PropDescrip = prop;
            SortDirect = direction;  //决定它是升序还是降序

            // 判断该属性是否继承了IComparable，如果有就用它，否则，先转换成string数据再比较  
            if (IsIComparableType(prop.PropertyType))
            {
                // 获得属性类型名称 Comparer<string>.Default属性值
                PropertyInfo defaultProperty = typeof(Comparer<>).MakeGenericType(prop.PropertyType).GetProperty("Default"); //获取实体属性的类型 
                // Comparer<>.Default is fetched by reflection because the property type is only
                // known at run time; for an int property this yields Comparer<int>.Default.
                Comparer = (IComparer)defaultProperty.GetValue(null, null);
                UseToString = false;
            }
            else
            {
                // Values of other types are compared by their ToString text with the logical
                // string sorter.
                Comparer = LogicalStringSorter.Instance;
                UseToString = true;
            }
        }
        public override int Compare(T x, T y)
        {

            // 动态获取值  
            object object1 = PropDescrip.GetValue(x);
            object object2 = PropDescrip.GetValue(y);
            if (UseToString)
            {
                // A null value stays null instead of becoming text, so the comparer sees the null
                // itself.
                object1 = (object1 == null ? null : object1.ToString());
                object2 = (object2 == null ? null : object2.ToString());
            }
            return ConvertRlt(Comparer.Compare(object1, object2));
        }

        protected virtual int ConvertRlt(int rlt)
        {
            // Descending order negates the result, so a 1 meaning x after y becomes -1.
            return (SortDirect == ListSortDirection.Ascending ? rlt : -rlt);
        }

        // 判断类型是否继承了IComparable 接口  
        protected static bool IsIComparableType(Type t)
        {
            try
            {
                // A by-name lookup for "IComparable" matches only the non-generic interface.
                // Nullable<T> implements neither interface, which is why it needs its own check,
                // so int? still uses Comparer<int?>.Default.
                if (t.GetInterface("IComparable") != null)
                    return true;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
                    return true;
            }
            catch
            {
                // Any lookup failure counts as not comparable, which falls back to string
                // comparison.
                return false;
            }
            return false;
        }
    }
    #endregion

    #region StatusStore

    [Serializable]
    public class StatusStore
    {
        [XmlElement("PosSizeDict")]
        public DictionaryEx<string, PosSize> PosSizeDict
        {
            get;
            set;
        }

        [XmlElement("ValueDict")]
        public DictionaryEx<string, string> ValueDict
        {
            get;
            set;
        }

        [XmlElement("ValueListDict")]
        public DictionaryEx<string, List<string>> ValueListDict
        {
            get;
            set;
        }

        /// <summary>
        /// Starts with empty dictionaries so a fresh store, or one built by the XmlSerializer
        /// through this parameterless constructor, can be read without null checks.
        /// </summary>
        public StatusStore()
        {
            PosSizeDict = new DictionaryEx<string, PosSize>();
            ValueDict = new DictionaryEx<string, string>();
            ValueListDict = new DictionaryEx<string, List<string>>();
        }

        public bool ExistPosSize(string key)
        {
            return PosSizeDict.ContainsKey(key);
        }
        public void SavePosSize(string key, PosSize value)
        {
            PosSizeDict[key] = value;
        }

        public PosSize GetPosSize(string key)
        {
            // A missing key yields null rather than throwing.
            if (!ExistPosSize(key)) return null;

            return PosSizeDict[key];
        }

        public StatusStore SaveControlPosSize(string key, Control ctrl)
        {
            SavePosSize(key, ctrl.GetCtrlPosSize());

            return this;
        }

        public StatusStore RestoreControlPosSize(string key, Control ctrl)
        {
            // Runs inside Util.TryTo; if nothing was saved, GetPosSize passes null to
            // RestoreCtrlPosSize.
            Util.TryTo(() =>
            {
                ctrl.RestoreCtrlPosSize(GetPosSize(key));
            });

            return this;
        }

        public StatusStore SaveWindowState(string key, Form frm)
        {
            // Stores the state as integer text under "key.WindowState", for example Maximized as
            // "2".
            return SaveValue(key, "WindowState", ((int)frm.WindowState).ToString());
        }

        public StatusStore RestoreWindowState(string key, Form frm)
        {
            // Falls back to the form's current state when nothing was saved, so the assignment
            // below leaves it unchanged.
            var state = GetValue(key, "WindowState", int.Parse, (int)frm.WindowState);

            frm.WindowState = (FormWindowState)state;

            return this;
        }

        public bool ExistValue(string key)
        {
            return ValueDict.ContainsKey(key);
        }

        public StatusStore SaveValue(string mainKey, string key, string value)
        {
            // Joins the keys with a dot, so SaveValue("Main", "Width", "10") is stored under
            // "Main.Width" and the one-part overloads can read it too.
            return SaveValue(mainKey + "." + key, value);
        }

        public StatusStore SaveValue(string key, string value)
        {
            ValueDict[key] = value;

            return this;
        }

        public string GetValue(string mainKey, string key, string defValue = "")
        {
            return GetValue(mainKey + "." + key, defValue);
        }

        public string GetValue(string key, string defValue = "")
        {
            if (!ExistValue(key)) return defValue;

            return ValueDict[key];
        }

        public T GetValue<T>(string mainKey, string key, Func<string, T> converter, T defValue = default)
        {
            return GetValue(mainKey + "." + key, converter, defValue);
        }

        public T GetValue<T>(string key, Func<string, T> converter, T defValue = default)
        {
            if (!ExistValue(key)) return defValue;

            // The converter runs only on stored text; the default is returned unconverted.
            return converter(ValueDict[key]);
        }

        public StatusStore SaveSplitterDistance(string mainKey, string key, SplitContainer ctrl)
        {
            return SaveSplitterDistance(mainKey + "." + key, ctrl);
        }

        public StatusStore SaveSplitterDistance(string key, SplitContainer ctrl)
        {
            SaveValue(key, ctrl.SplitterDistance.ToString());

            return this;
        }

        public StatusStore RestoreSplitterDistance(string mainKey, string key, SplitContainer ctrl)
        {
            return RestoreSplitterDistance(mainKey + "." + key, ctrl);
        }

        public StatusStore RestoreSplitterDistance(string key, SplitContainer ctrl)
        {
            // A missing key leaves the splitter where it is.
            if (!ExistValue(key)) return this;

            Util.TryTo(() =>
            {
                ctrl.SetSplitterDistance(int.Parse(GetValue(key)));
            });

            return this;
        }

        public bool ExistValueList(string key)
        {
            return ValueListDict.ContainsKey(key);
        }
        public StatusStore SaveValueList(string key, List<string> values)
        {
            // Stores the list reference given, not a copy, so later edits to that list show up in
            // the store.
            ValueListDict[key] = values;

            return this;
        }

        public List<string> GetValueList(string key)
        {
            // A missing key gives a new empty list that is not added to the store.
            if (!ExistValueList(key))
                return new List<string>();

            return ValueListDict[key];
        }

        public List<T> GetValueList<T>(string key, Func<string, T> converter)
        {
            var rlt = new List<T>();

            // Converts every stored item in order, so the result matches the stored list one to
            // one.
            GetValueList(key).ForEach(i =>
            {
                rlt.Add(converter(i));
            });

            return rlt;
        }
    }
    #endregion

    #region PosSize
    /// <summary>
    /// Holds a saved position, size and screen name as XML attributes; Pos and Size are get-only,
    /// so the XmlSerializer skips them and they are rebuilt from the four numbers.
    /// </summary>
    [Serializable]
    public class PosSize
    {
        [XmlAttribute("X")]
        public int X { get; set; }
        [XmlAttribute("Y")]
        public int Y { get; set; }
        [XmlAttribute("Width")]
        public int Width { get; set; }
        [XmlAttribute("Height")]
        public int Height { get; set; }

        [XmlAttribute("ScreenName")]
        public string ScreenName { get; set; }

        public Point Pos { get { return new Point(X, Y); } }
        public Size Size { get { return new Size(Width, Height); } }
    }
    #endregion
}

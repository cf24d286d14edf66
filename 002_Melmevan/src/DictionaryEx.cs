/*
 * A Dictionary that XmlSerializer can write and read. Each entry is serialized as a nested
 * KeyValue element through a second XmlSerializer, and ReadXml adds those elements back until it
 * reaches the closing tag. The class also offers a bulk Add from another dictionary, a shallow
 * Clone, and CloneValues, which copies ICloneable values; both kinds of copy keep this
 * dictionary's key comparer.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Melmevan
{
    /// <summary>
    /// シリアライズ可能なdictionaryクラス
    /// </summary>
    /// <typeparam name="TKey">keyの型</typeparam>
    /// <typeparam name="TValue">valueの型</typeparam>
    [Serializable]
    public class DictionaryEx<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable, ICloneable
    {
        /// <summary>
        /// XmlInclude lets the KeyValue serializer handle Argb values when TValue is a broader
        /// declared type such as object.
        /// </summary>
        [XmlInclude(typeof(Argb))]
        public class KeyValue
        {
            public KeyValue() { }

            public KeyValue(TKey key, TValue value)
            {
                this.Key = key;
                this.Value = value;
            }

            public TKey Key { get; set; }
            public TValue Value { get; set; }
        }

        public DictionaryEx()
            : base()
        {
        }

        public DictionaryEx(int capacity)
            : base(capacity)
        {
        }

        public DictionaryEx(IEqualityComparer<TKey> comparer)
            : base(comparer)
        {
        }

        public DictionaryEx(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }

        public DictionaryEx(int capacity, IEqualityComparer<TKey> comparer)
            : base(capacity, comparer)
        {
        }

        public DictionaryEx(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
            : base(dictionary, comparer)
        {
        }

        public virtual void Add(Dictionary<TKey, TValue> otherDict)
        {
            // Dictionary.Add throws ArgumentException on a key that is already present, and the
            // keys added before that point stay in the dictionary.
            foreach (var key in otherDict.Keys)
            {
                base.Add(key, otherDict[key]);
            }
        }

        public virtual object Clone()
        {
            var dst = new DictionaryEx<TKey, TValue>(this.Comparer);
            foreach (var key in this.Keys)
            {
                // Reference-type values are shared between the two dictionaries, not copied.
                dst[key] = this[key];
            }
            return dst;
        }

        //ディープコピー
        public virtual DictionaryEx<TKey, TValue> CloneValues()
        {
            var dst = new DictionaryEx<TKey, TValue>(this.Comparer);
            foreach (var key in this.Keys)
            {
                var cloneable = (this[key] as ICloneable);
                // Values that are not ICloneable, including nulls, are kept as they are.
                dst[key] = cloneable == null ? this[key] : (TValue)cloneable.Clone();
            }
            return dst;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keyValueSerializer = new XmlSerializer(typeof(KeyValue));

            // An empty element has no end tag, so once the reader has moved past it there is
            // nothing more to consume.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            while (reader.NodeType != XmlNodeType.EndElement)
            {
                var kv = keyValueSerializer.Deserialize(reader) as KeyValue;
                if (kv != null) {
                    // Entries are added to any that already exist, without clearing first, and a
                    // repeated key throws.
                    this.Add(kv.Key, kv.Value);
                }
            }     
            // Moves past the dictionary's end element so the caller's reader continues after it.
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keyValueSerializer = new XmlSerializer(typeof(KeyValue));
            foreach (var key in this.Keys)
            {
                keyValueSerializer.Serialize(writer, new KeyValue(key, this[key]));
            }
        }
    }
}

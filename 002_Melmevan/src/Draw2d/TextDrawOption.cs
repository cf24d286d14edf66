/*
 * Holds text drawing settings: color and font live together in one FontAttrib, while alignment,
 * line alignment and trimming are stored on a GDI+ StringFormat and exposed as XML attributes.
 * Setting Color, Argb, FontAttrib or Font raises FontChanged, and Scale raises it through the
 * overridable OnFontChanged. For XML, the current font is written as FontAttrib2. The legacy Argb
 * and FontAttrib elements are still read into the same FontAttrib but are never written, because
 * their getters return null.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using Melmevan.Undo;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 文字列描画オプションクラス
    /// </summary>
    [System.Serializable]
    public class TextDrawOption : AbstractDrawOption
    {
        /// <summary>
        /// フォント変更されたときのイベント
        /// </summary>
        public event EventHandler FontChanged;

        /// <summary>
        /// 文字列色
        /// </summary>
        [XmlIgnore]
        [NotMememto]
        public Color Color
        {
            get
            {
                return _fontAttrib.Color;
            }
            set
            {
                _fontAttrib.Color = value;
                FireFontChanged();
            }
        }

        /// <summary>
        /// XML折り返し対応
        /// </summary>
        [XmlElement("Argb")]
        public Argb OldArgb
        {
            get
            {
                // A null value makes XmlSerializer omit this element on write. The setter still
                // accepts it on read and, unlike Color, raises no FontChanged.
                return null;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                _fontAttrib.Color = value.Color;
            }
        }

        /// <summary>
        /// 文字列色
        /// </summary>
        [XmlIgnore]
        public Argb Argb
        {
            get
            {
                // A new Argb is built on each get, so changing the returned object does not change
                // this option; assign the property instead.
                return new Argb(_fontAttrib.Color);
            }
            set
            {
                _fontAttrib.Color = value.Color;
                FireFontChanged();
            }
        }

        /// <summary>
        /// XML折り返し対応
        /// </summary>
        [XmlElement("FontAttrib")]
        public FontAttrib OldFontAttrib
        {
            get
            {
                return null;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                // Only the font is taken from the legacy element; its color is not copied here.
                _fontAttrib.Font = value.Font;
            }
        }

        /// <summary>
        /// 文字列フォント
        /// </summary>
        [XmlElement("FontAttrib2")]
        public FontAttrib FontAttrib
        {
            get
            {
                return _fontAttrib;
            }
            set
            {
                _fontAttrib = value;
                FireFontChanged();
            }
        }

        /// <summary>
        /// 文字列フォント
        /// </summary>
        [XmlIgnore]
        [NotMememto]
        public Font Font
        {
            get
            {
                // The getter tolerates a null FontAttrib, but the setter writes into it and needs
                // one.
                return FontAttrib?.Font;
            }
            set
            {
                FontAttrib.Font = value;
                FireFontChanged();
            }
        }

        /// <summary>
        /// 文字列の描画フォーマット
        /// </summary>
        [XmlIgnore]
        [NotMememto]
        public StringFormat StringFormat { get; set; }

        /// <summary>
        /// 文字列のアライメント
        /// </summary>
        [XmlAttribute("Alignment")]
        public StringAlignment Alignment
        {
            get
            {
                // These three properties read and write StringFormat directly, so it must exist
                // first. Every constructor creates it, and XmlSerializer runs the parameterless
                // constructor before setting attributes.
                return StringFormat.Alignment;
            }
            set
            {
                StringFormat.Alignment = value;
            }
        }

        /// <summary>
        /// 文字のラインアライメント
        /// </summary>
        [XmlAttribute("LineAligment")]
        public StringAlignment LineAligment
        {
            get
            {
                return StringFormat.LineAlignment;
            }
            set
            {
                StringFormat.LineAlignment = value;
            }
        }

        /// <summary>
        /// 文字列のトミング
        /// </summary>
        [XmlAttribute("Trimming")]
        public StringTrimming Trimming
        {
            get
            {
                return StringFormat.Trimming;
            }
            set
            {
                StringFormat.Trimming = value;
            }
        }
        /// <summary>
        /// フォント
        /// </summary>
        private FontAttrib _fontAttrib = new FontAttrib();

        /// <summary>
        /// コンストラクタ
        /// </summary>


        public TextDrawOption()
        {
            // Setting Argb here raises FontChanged before any handler can be attached, so in
            // effect it only stores black.
            Argb = new Argb(Color.Black);
            StringFormat = new StringFormat();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="argb"></param>
        /// <param name="font"></param>
        public TextDrawOption(int argb, Font font) : this(Color.FromArgb(argb), font) { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="color"></param>
        /// <param name="font"></param>
        public TextDrawOption(Color color, Font font)
        {
            Color = color;
            Font = font;
            StringFormat = new StringFormat();
        }

        /// <summary>
        /// スケール
        /// </summary>
        /// <param name="scale"></param>
        public virtual void Scale(double scale)
        {
            FontAttrib.Scale(scale);
            // Scaling goes through OnFontChanged so a subclass can react around or instead of the
            // event; the base version only raises it.
            OnFontChanged();
        }

        /// <summary>
        /// 文字列オプションが変更されたとき
        /// </summary>
        protected virtual void OnFontChanged()
        {
            FireFontChanged();
        }

        /// <summary>
        /// イベント発火
        /// </summary>
        protected void FireFontChanged()
        {
            FontChanged?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// IClonable実装
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            TextDrawOption ret = (TextDrawOption)base.Clone();

            // The copy is given cloned font attributes and its own StringFormat, so its alignment,
            // line alignment and trimming can change independently of this option.
            ret.Argb = (Argb)this.Argb?.Clone();
            ret.FontAttrib = (FontAttrib)this.FontAttrib?.Clone();
            ret.StringFormat = StringFormat?.Clone() as StringFormat;

            return ret;
        }

        /// <summary>
        /// 標準ToString実装
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("Font={0}, Color={1}, Fmt={2}", Font, Color, StringFormat);
        }

        /// <summary>
        /// 文字列オプションが同一の値であるかどうか
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public virtual bool IsSameValues(TextDrawOption o)
        {
            if (o == null)
            {
                return false;
            }

            // Two options match when their three StringFormat settings are equal and
            // FontAttrib.CompareTo returns 0. FontAttrib must not be null on this side.
            return (
                Alignment == o.Alignment &&
                LineAligment == o.LineAligment &&
                Trimming == o.Trimming &&
                FontAttrib.CompareTo(o.FontAttrib) == 0);
        }

        /// <summary>
        /// フォントとカラーが同一の値であるかどうか
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public  virtual bool IsSameFontAndColor(TextDrawOption o)
        {
            if (o == null)
            {
                return false;
            }

            // Only FontAttrib.CompareTo decides here; alignment and trimming are ignored.
            return FontAttrib.CompareTo(o.FontAttrib) == 0;
        }

        public virtual void CopyFrom(TextDrawOption o)
        {
            // Copies Alignment and the font attributes into this option's existing FontAttrib.
            // Line alignment and trimming are left as they are, and no FontChanged is raised.
            Alignment = o.Alignment;
            FontAttrib.CopyFrom(o.FontAttrib);
        }
    }
}

/*
 * Describes how a surface is painted: a fill option, which may be one of four serialized fill
 * types, and a line option for its outline. Fill is derived from FillOption and is neither
 * serialized nor recorded for undo. Clone gives the copy its own fill and line options, and
 * IsSameValues compares both parts.
 */
using Melmevan.Undo;
using System.Xml.Serialization;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 面描画オプション
    /// </summary>
    [System.Serializable]
    [XmlInclude(typeof(NoFillOption))]
    [XmlInclude(typeof(ColorFillOption))]
    [XmlInclude(typeof(LinearGradientFillOption))]
    [XmlInclude(typeof(HatchFillOption))]
    public class SurfaceDrawOption : AbstractDrawOption
    {
        /// <summary>
        /// 塗りつぶし指定有無
        /// </summary>
        [XmlIgnore]
        [NotMememto]
        public bool Fill
        {
            get
            {
                // A missing fill option counts the same as one whose type is NONE.
                return (FillOption != null && FillOption.FillType != FillType.NONE);
            }
        }

        /// <summary>
        /// 塗りつぶしオプション
        /// </summary>
        [XmlElement("FillOption")]
        public FillOption FillOption { get; set; } = new NoFillOption();

        /// <summary>
        /// 線描画オプション
        /// </summary>
        [XmlElement("LineDrawOption")]
        public LineDrawOption LineDrawOption { get; set; } = new LineDrawOption();

        /// <summary>
        /// コンストラクタ
        /// </summary>


        public SurfaceDrawOption() { }


        public override object Clone()
        {
            SurfaceDrawOption ret = (SurfaceDrawOption)base.Clone();
            ret.LineDrawOption = (LineDrawOption)this.LineDrawOption?.Clone();
            ret.FillOption = (FillOption)this.FillOption?.Clone();
            return ret;
        }

        /// <summary>
        /// 既存描画オプションと同一の値かどうか
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public virtual bool IsSameValues(SurfaceDrawOption o)
        {
            //塗りつぶしオプションの判定
            if (FillOption == null && o.FillOption != null)
            {
                // Fill is compared first and line second. A null on this side matches only a null
                // on the other, while a non-null option decides through its own IsSameValues,
                // which may receive null. o itself must not be null.
                return false;
            }
            else if (FillOption != null && !FillOption.IsSameValues(o.FillOption))
            {
                return false;
            }
            else
            {
                //線描画オプションの判定
                if (LineDrawOption == null && o.LineDrawOption != null)
                {
                    return false;
                }
                else if (LineDrawOption != null && !LineDrawOption.IsSameValues(o.LineDrawOption))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

    }
}

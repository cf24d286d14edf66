/*
 * Pools draw options under long ids, with one dictionary per option kind. All the dictionaries
 * share one id counter, so ids are unique across every kind. Lookup by id returns null when the id
 * is missing. Lookup by value scans the matching dictionary using IsSameValues and returns the
 * existing entry with its id, or else stores the given option under a new id. The counter is
 * serialised along with the dictionaries, so ids issued after a reload continue past the saved
 * ones.
 */
using System;
using System.Xml.Serialization;

namespace Melmevan.Draw2d
{
    [Serializable]
    public class DrawOptionDict
    {
        #region システム

        /// <summary>
        /// This is computed from the five dictionaries and is not saved.
        /// </summary>
        [XmlIgnore]
        public bool ExistData 
        { get { return LineDrawOptionDict.Count > 0 || TextDrawOptionDict.Count > 0 || SurfaceDrawOptionDict.Count > 0 || FullDrawOptionDict.Count > 0 || DimensionDrawOptionDict.Count>0; } }

        #endregion

        #region Properties

        [XmlAttribute("NextDrawOptionId")]
        public long NextDrawOptionId { get; set; } = 1;

        [XmlElement("LineDrawOptionDict")]
        public DictionaryEx<long, LineDrawOption> LineDrawOptionDict { get; set; } = new DictionaryEx<long, LineDrawOption>();

        [XmlElement("TextDrawOptionDict")]
        public DictionaryEx<long, TextDrawOption> TextDrawOptionDict { get; set; } = new DictionaryEx<long, TextDrawOption>();

        [XmlElement("SurfaceDrawOptionDict")]
        public DictionaryEx<long, SurfaceDrawOption> SurfaceDrawOptionDict { get; set; } = new DictionaryEx<long, SurfaceDrawOption>();

        [XmlElement("FullDrawOptionDict")]
        public DictionaryEx<long, FullDrawOption> FullDrawOptionDict { get; set; } = new DictionaryEx<long, FullDrawOption>();

        [XmlElement("DimensionDrawOptionDict")]
        public DictionaryEx<long, DimensionDrawOption> DimensionDrawOptionDict { get; set; } = new DictionaryEx<long, DimensionDrawOption>();

        #endregion
        public DrawOptionDict()
        { }

        #region 取得(LineDrawOption)

        public LineDrawOption GetLineDrawOption(long id)
        {
            LineDrawOption ret = null;
            // For a missing id, TryGetValue leaves ret at null, and the method returns that null.
            LineDrawOptionDict.TryGetValue(id, out ret);
            return ret;
        }
        /// <summary>
        /// The scan is linear and the first match in key order wins. On a miss, the caller's object
        /// itself is stored, so later changes to it change the pooled entry. For example, in an
        /// empty pool with NextDrawOptionId 1, the option gets id 1 and the counter moves to 2. An
        /// equal option passed later gets id 1 back, and the counter stays at 2.
        /// </summary>
        public LineDrawOption GetLineDrawOption(LineDrawOption drawOpt, out long id)
        {
            foreach (var opt_id in LineDrawOptionDict.Keys)
            {
                var opt = LineDrawOptionDict[opt_id];
                if (opt.IsSameValues(drawOpt))
                {
                    id = opt_id;
                    return opt;
                }
            }
            id = GetNextDrawOptionId();
            LineDrawOptionDict[id] = drawOpt;
            return drawOpt;
        }

        #endregion
        #region 取得(TextDrawOption)

        public TextDrawOption GetTextDrawOption(long id)
        {
            TextDrawOption ret = null;
            TextDrawOptionDict.TryGetValue(id, out ret);
            return ret;
        }
        /// <summary>
        /// Uses the same find-or-add steps as the line version, against the text dictionary and the
        /// shared counter.
        /// </summary>
        public TextDrawOption GetTextDrawOption(TextDrawOption drawOpt, out long id)
        {
            foreach (var opt_id in TextDrawOptionDict.Keys)
            {
                var opt = TextDrawOptionDict[opt_id];
                if (opt.IsSameValues(drawOpt))
                {
                    id = opt_id;
                    return opt;
                }
            }
            id = GetNextDrawOptionId();
            TextDrawOptionDict[id] = drawOpt;
            return drawOpt;
        }
        #endregion
        #region 取得(SurfaceDrawOption)

        public SurfaceDrawOption GetSurfaceDrawOption(long id)
        {
            SurfaceDrawOption ret = null;
            SurfaceDrawOptionDict.TryGetValue(id, out ret);
            return ret;
        }
        /// <summary>
        /// Uses the same find-or-add steps for surface options, drawing its id from the same
        /// counter, so a surface option never reuses a line or text option's id.
        /// </summary>
        public SurfaceDrawOption GetSurfaceDrawOption(SurfaceDrawOption drawOpt, out long id)
        {
            foreach (var opt_id in SurfaceDrawOptionDict.Keys)
            {
                var opt = SurfaceDrawOptionDict[opt_id];
                if (opt.IsSameValues(drawOpt))
                {
                    id = opt_id;
                    return opt;
                }
            }
            id = GetNextDrawOptionId();
            SurfaceDrawOptionDict[id] = drawOpt;
            return drawOpt;
        }
        #endregion
        #region 取得(FullDrawOption)

        public FullDrawOption GetFullDrawOption(long id)
        {
            FullDrawOption ret = null;
            FullDrawOptionDict.TryGetValue(id, out ret);
            return ret;
        }
        /// <summary>
        /// Uses the same find-or-add steps for full options.
        /// </summary>
        public FullDrawOption GetFullDrawOption(FullDrawOption drawOpt, out long id)
        {
            foreach (var opt_id in FullDrawOptionDict.Keys)
            {
                var opt = FullDrawOptionDict[opt_id];
                if (opt.IsSameValues(drawOpt))
                {
                    id = opt_id;
                    return opt;
                }
            }
            id = GetNextDrawOptionId();
            FullDrawOptionDict[id] = drawOpt;
            return drawOpt;
        }
        #endregion
        #region 取得(DimensionDrawOption)

        public DimensionDrawOption GetDimensionDrawOption(long id)
        {
            DimensionDrawOption ret = null;
            DimensionDrawOptionDict.TryGetValue(id, out ret);
            return ret;
        }
        /// <summary>
        /// Matching uses DimensionDrawOption.IsSameValues, so two dimension options share an id
        /// only when their gears, angle, kind and nested line and text options all match.
        /// </summary>
        public DimensionDrawOption GetDimensionDrawOption(DimensionDrawOption drawOpt, out long id)
        {
            foreach (var opt_id in DimensionDrawOptionDict.Keys)
            {
                var opt = DimensionDrawOptionDict[opt_id];
                if (opt.IsSameValues(drawOpt))
                {
                    id = opt_id;
                    return opt;
                }
            }
            id = GetNextDrawOptionId();
            DimensionDrawOptionDict[id] = drawOpt;
            return drawOpt;
        }
        #endregion

        #region 独自メソッド

        private long GetNextDrawOptionId()
        {
            // Post-increment returns the current value and then advances it, so consecutive calls
            // give 1, 2, 3 and so on.
            return NextDrawOptionId++;
        }

        #endregion
    }
}

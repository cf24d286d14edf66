/*
 * Reads an ASCII DXF file into a DxfDoc. Load rejects binary files, then a TextDxfReader reads
 * group-code/value line pairs one at a time and hands each SECTION to a handler for HEADER, TABLES
 * or ENTITIES; pairs of any other section are read and dropped until the next SECTION. All
 * handlers share the current pair (lastCode, lastString) and a one-pair pushback flag, LastAsRead,
 * which lets a handler stop on a pair that belongs to its caller. Layers, linetypes and styles
 * from TABLES go into the document's dictionaries by name, and entities are linked to layers
 * through LayerDict, so those links form only when TABLES comes before ENTITIES in the file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Collections.Generic;
using DXFLib.Entity;
using DXFLib.Header;
using DXFLib.Table;

namespace DXFLib
{
    /// <summary>
    /// Each Load call creates a fresh TextDxfReader, so no parse state carries over from one file
    /// to the next.
    /// </summary>
    public class DxfReader
    {
        /// <summary>
        /// Reads up to 22 bytes and looks for the text Binary DXF in the first 18, each byte
        /// widened to a char; a stream shorter than 18 bytes counts as text. After a check on at
        /// least 18 bytes the stream is rewound to 0, so the caller can parse from the start.
        /// </summary>
        public static bool IsBinary(Stream stream)
        {
            // The BinaryReader is not disposed, because disposing it would also close the
            // FileStream that Load still reads.
            var br = new BinaryReader(stream);
            var buf = br.ReadBytes(22);
            if (buf.Length < 18) return false;
            var sb = new StringBuilder(18);
            for (int i = 0; i < 18; i++) sb.Append((char)buf[i]);
            br.BaseStream.Position = 0;
            return -1 != sb.ToString().IndexOf("Binary DXF");
        }

        /// <summary>
        /// Opens the file read-only while allowing other readers. A binary file throws with a
        /// DxfRes message formatted with the file name; otherwise the text reader parses it, and
        /// the stream closes when parsing ends.
        /// </summary>
        public DxfDoc Load(string filename)
        {
            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read, 4096))
            {
                if (IsBinary(fs)) throw new Exception(string.Format(DxfRes.ErrorBinnaryDxfNotSupported, filename));
                return (new TextDxfReader()).Load(fs);
            }
        }

        /// <summary>
        /// Parser contract: it takes the open stream positioned at its start and returns the filled
        /// document.
        /// </summary>
        protected abstract class AbstractDxfReader
        {
            public abstract DxfDoc Load(FileStream fs);
        }

        /// <summary>
        /// Parser for text DXF, where a pair is two lines: an integer group code, then its value.
        /// The state below is shared by every Load method and is advanced through ReadCodeValue().
        /// </summary>
        protected class TextDxfReader : AbstractDxfReader
        {
            protected DxfDoc Doc { get; set; }
            protected StreamReader Fs { get; set; }

            /// <summary>
            /// Counts the lines consumed so far, so after a failure it points at the last code or
            /// value line read; Load puts it in its error message.
            /// </summary>
            protected int currLineNo = 0; //debug用の現在行番号
            /// <summary>
            /// When true, the next ReadCodeValue() returns the current pair again instead of
            /// reading a new one. A handler sets it after reading one pair too far, for example the
            /// code 0 that opens the next entity.
            /// </summary>
            protected bool LastAsRead { get; set; }
            protected int lastCode;
            protected string lastString;

            /// <summary>
            /// These getters re-parse lastString on each access and throw on malformed text, which
            /// surfaces from Load with the line number. Double and float parse with the invariant
            /// culture, so a dot is the decimal separator in any locale; int and long use the
            /// current culture.
            /// </summary>
            protected int lastInt { get { return int.Parse(lastString); } }
            protected long lastLong { get { return long.Parse(lastString); } }
            protected double lastDouble { get { return double.Parse(lastString, CultureInfo.InvariantCulture); } }
            protected float lastFloat { get { return float.Parse(lastString, CultureInfo.InvariantCulture); } }

            /// <summary>
            /// Looks up the value as read, without trimming, and returns null when no style has
            /// that name.
            /// </summary>
            protected DxfStyle lastStyle { get { return (Doc.StyleDict.ContainsKey(lastString)) ? Doc.StyleDict[lastString] : null; } }
            /// <summary>
            /// Trims the value before the lookup, so padding spaces around a layer name still
            /// match; returns null when no layer of that name was loaded.
            /// </summary>
            protected DxfLayer lastLayer
            {
                get
                {
                    var name = lastString.Trim().ToString();
                    return (Doc.LayerDict.ContainsKey(name)) ? Doc.LayerDict[name] : null;
                }
            }
            protected DxfLType lastLType
            {
                get
                {
                    var name = lastString.Trim().ToString();
                    return (Doc.LTypeDict.ContainsKey(name)) ? Doc.LTypeDict[name] : null;
                }
            }

            /// <summary>
            /// Not a pure getter: it reads up to two more pairs. X comes from the current pair; a
            /// following code 10 higher is Y and one 20 higher is Z, measured from the starting
            /// code. For example, starting at code 11, the pairs 21 and 31 give Y and Z. A pair
            /// with any other code is pushed back and the missing axes keep their defaults; with
            /// LWPOLYLINE vertices 10, 20, 10, 20, the second 10 goes back to the caller's loop.
            /// </summary>
            protected DxfPoint3D lastPoint3D
            {
                get
                {
                    var p = new DxfPoint3D();
                    p.X = lastDouble;
                    int startCodeVal = lastCode;
                    for (int i = 0; i < 2; i++)
                    {
                        ReadCodeValue();
                        switch (lastCode - startCodeVal)
                        {
                            case 10: p.Y = lastDouble; break;
                            case 20: p.Z = lastDouble; break;
                            // If this happens on the first pass, the second pass gets the same
                            // pair back and pushes it back again, so no pair is lost.
                            default: LastAsRead = true; break;
                        }
                    }
                    return p;
                }
            }


            /// <summary>
            /// Any exception raised while parsing, including format errors from the value getters,
            /// is replaced by one whose message carries currLineNo.
            /// </summary>
            public override DxfDoc Load(FileStream fs)
            {
                try
                {
                    // Value lines are decoded as Shift-JIS text.
                    Fs = new StreamReader(fs, Encoding.GetEncoding("SJIS"));
                    Doc = new DxfDoc();

                    // Each handler reads pairs until ENDSEC and returns with the reader positioned
                    // just after it.
                    var dict = new Dictionary<string, Action>{
                        { "HEADER", LoadHeader},
                        { "TABLES", LoadTables},
                        { "ENTITIES", LoadEntities},
                    };

                    string sec = "";
                    while (ReadCodeValue())
                    {
                        // A section starts only on a code 0 pair whose value is SECTION; the pair
                        // after it names the section.
                        if (IsSectionStart(lastCode, lastString))
                        {
                            // If the file ends right after SECTION, loading stops. An unlisted
                            // name such as BLOCKS is skipped, because the loop keeps reading and
                            // dropping its pairs until the next SECTION.
                            if (!ReadSectionName(out sec)) break;
                            if (dict.ContainsKey(sec)) dict[sec]();
                        }
                    }

                    return Doc;
                }
                catch
                {
                    throw new Exception(string.Format("DXFファイルの読み込みに失敗しました。\n行：{0}", currLineNo));
                }
            }

            /// <summary>
            /// Reads the pair after SECTION and returns its value trimmed and upper-cased, so a
            /// value of tables becomes TABLES.
            /// </summary>
            protected virtual bool ReadSectionName(out string secName)
            {
                if (!ReadCodeValue()) { secName = null; return false; }
                secName = lastString.Trim().ToUpper();
                return true;
            }
            /// <summary>
            /// Matches code 0 with the value SECTION, ignoring surrounding spaces and letter case.
            /// </summary>
            protected virtual bool IsSectionStart(int code, string str)
            {
                if (0 != code) return false;
                var val = str.Trim().ToUpper();
                return "SECTION" == val;
            }

            #region ENTITIES
            /// <summary>
            /// Dispatches each code 0 pair to the loader for that entity type. Unsupported types
            /// such as POINT are passed over: their pairs are not code 0, so the loop reads past
            /// them to the next entity start. Each loader stops on the next code 0 and pushes it
            /// back, so this loop sees that pair on its next read.
            /// </summary>
            protected virtual void LoadEntities()
            {
                var entityMap = new Dictionary<string, Action>{
                    {"ARC", LoadArc},
                    {"CIRCLE", LoadCircle},
                    {"LINE", LoadLine},
                    {"MLINE", LoadMLine},
                    {"TEXT", LoadText},
                    {"MTEXT", LoadMText},
                    {"LWPOLYLINE", LoadLWPolyline},
                };
                while (ReadCodeValue())
                {
                    // ENDSEC is recognised by the value alone, trimmed and case-insensitive,
                    // before the code is looked at.
                    if (IsEndSec(lastString)) break;
                    if (!IsEntityStart(lastCode)) continue;
                    var secName = lastString.Trim().ToUpper();
                    if (entityMap.ContainsKey(secName)) entityMap[secName]();
                }
            }

            protected virtual bool IsEntityStart(int code) { return 0 == code; }

            /// <summary>
            /// Handles the group codes shared by all entity types and returns true when the current
            /// code is one of them, so the caller skips its own table for that pair. A code listed
            /// here therefore always wins over the same code in an entity's table. The dictionary
            /// is rebuilt on each call, capturing obj.
            /// </summary>
            protected virtual bool SetEntityComProp(DxfEntity obj)
            {
                var dict = new Dictionary<int, Action>
                {
                    { 5, () => { obj.Hdl = lastString; } },
                    { 330, () => { obj.BlockRecId = lastString; } },
                    { 100, () => { } }, //スルー
                    { 8, () =>
                        {
                            // An entity is attached here: it is added to the Entities list of the
                            // layer with that name if TABLES loaded one. Otherwise obj.Layer stays
                            // unset.
                            var layer = lastLayer;
                            if (null != layer)
                            {
                                layer.Entities.Add(obj);
                                obj.Layer = layer;
                            }
                        }
                    },
                    { 6, () => { obj.LType = lastLType; } },
                    { 62, () => { obj.ColorIndex = lastInt; } },
                    { 370, () => { obj.LineWidth = lastDouble; } },
                    { 48, () => { obj.LTypeScale = lastDouble; } },
                    { 420, () => { obj.TrueColor = lastInt; } },
                };
                // Codes that are not shared return false so the entity's own table is tried; a
                // code found in neither table is dropped.
                if (!dict.ContainsKey(lastCode)) return false;
                dict[lastCode]();
                return true;
            }


            /// <summary>
            /// All entity loaders share one shape. They read pairs, offer each to SetEntityComProp
            /// and then to the type's own table, and on code 0 push that pair back and return.
            /// Codes 50 and 51 are stored as read, with no unit conversion.
            /// </summary>
            protected virtual void LoadArc()
            {
                var arc = new DxfArc();
                var dict = new Dictionary<int, Action>
                {
                    { 10, () => { arc.Center = lastPoint3D; } },
                    { 40, () => { arc.Radius = lastDouble; } },
                    { 50, () => { arc.StartAngle = lastDouble; } },
                    { 51, () => { arc.EndAngle = lastDouble; } }
                };

                while (ReadCodeValue())
                {
                    // Code 0 begins the next entity or ENDSEC; pushing it back hands it to
                    // LoadEntities.
                    if (0 == lastCode) { LastAsRead = true; return; }
                    if (!SetEntityComProp(arc) && dict.ContainsKey(lastCode)) dict[lastCode]();
                }
            }

            /// <summary>
            /// Code 10 reads the whole centre through lastPoint3D, taking its 20 and 30 partners
            /// with it.
            /// </summary>
            protected virtual void LoadCircle()
            {
                var circle = new DxfCircle();
                var dict = new Dictionary<int, Action>
                {
                    { 10, () => { circle.Center = lastPoint3D; } },
                    { 40, () => { circle.Radius = lastDouble; } }, //半径
                };

                while (ReadCodeValue())
                {
                    if (0 == lastCode) { LastAsRead = true; return; }
                    if (!SetEntityComProp(circle) && dict.ContainsKey(lastCode)) dict[lastCode]();
                }
            }

            /// <summary>
            /// Codes 10 and 11 each start a point, read together with their 20/30 and 21/31
            /// partners.
            /// </summary>
            protected virtual void LoadLine()
            {
                var line = new DxfLine();
                var dict = new Dictionary<int, Action>
                {
                    { 10, () => { line.P1 = lastPoint3D; } },
                    { 11, () => { line.P2 = lastPoint3D; } },
                };

                while (ReadCodeValue())
                {
                    if (0 == lastCode) { LastAsRead = true; return; }
                    if (!SetEntityComProp(line) && dict.ContainsKey(lastCode)) dict[lastCode]();
                }
            }

            /// <summary>
            /// Code 10 sets the start point; each code 11 appends one vertex, in file order.
            /// </summary>
            protected virtual void LoadMLine()
            {
                var mline = new DxfMLine();
                var dict = new Dictionary<int, Action>
                {
                    { 71, () => { mline.Flag = lastInt; } },
                    { 10, () => { mline.StartPoint = lastPoint3D; } },
                    { 11, () => { mline.Vertexes.Add(lastPoint3D); } },
                };

                while (ReadCodeValue())
                {
                    if (0 == lastCode) { LastAsRead = true; return; }
                    if (!SetEntityComProp(mline) && dict.ContainsKey(lastCode)) dict[lastCode]();
                }
            }


            /// <summary>
            /// Each code 10 appends a vertex: lastPoint3D takes the following 20 and pushes back
            /// the next vertex's 10, so the vertices are collected in order.
            /// </summary>
            protected virtual void LoadLWPolyline()
            {
                var lwp = new DxfLWPolyline();
                var dict = new Dictionary<int, Action>
                {
                    { 70, () => { lwp.Flag = (DxfLWPolyline.FlagType)lastInt; } },
                    { 370, () => { lwp.LineWidth = lastDouble; } },
                    { 10, () => { lwp.Vertexes.Add(lastPoint3D); } },
                };

                while (ReadCodeValue())
                {
                    if (0 == lastCode) { LastAsRead = true; return; }
                    if (!SetEntityComProp(lwp) && dict.ContainsKey(lastCode)) dict[lastCode]();
                }
            }

            /// <summary>
            /// Code 210 is read as a point like 10 and 11, taking its 220 and 230 partners.
            /// </summary>
            protected virtual void LoadText() //単行TEXTの読み込み
            {
                var text = new DxfText();
                var dict = new Dictionary<int, Action>
                {
                    { 10, () => { text.FirstAlignmentPos = lastPoint3D; } },
                    { 11, () => { text.SecondAlignmentPos = lastPoint3D; } },
                    { 210, () => { text.Normal = lastPoint3D; } },
                    { 40, () => { text.Height = lastDouble; } },
                    { 41, () => { text.XScale = lastDouble; } },
                    { 1, () => { text.Content = lastString; } },
                    { 50, () => { text.Angle = lastDouble; } },
                    { 7, () => { text.Style = lastString; } },
                    { 72, () => { text.HAlign = lastInt; } },
                    { 73, () => { text.VAlign = lastInt; } },
                };

                while (ReadCodeValue())
                {
                    if (0 == lastCode) { LastAsRead = true; return; }
                    if (!SetEntityComProp(text) && dict.ContainsKey(lastCode)) dict[lastCode]();
                }
            }

            /// <summary>
            /// Text arrives in chunks. Each code 3 appends to Content; the first code 1 fills
            /// Content only if it is still empty, and any later code 1 appends to SubContent.
            /// Example: pairs 3 "ab" then 1 "cd" give Content "ab" and SubContent "cd", while a
            /// lone 1 "cd" gives Content "cd".
            /// </summary>
            protected virtual void LoadMText() //複行TEXTの読み込み
            {
                var text = new DxfMText();
                var dict = new Dictionary<int, Action>
                {
                    { 10, () => { text.Pos = lastPoint3D; } },
                    { 40, () => { text.Height = lastDouble; } },
                    { 41, () => { text.RefRectWidth = lastDouble; } },
                    { 1, () => { if (string.IsNullOrEmpty(text.Content)) { text.Content = lastString; } else { text.SubContent += lastString; } } },
                    { 3, () => { text.Content += lastString; } },
                    { 7, () => { text.Style = lastString; } },
                    { 50, () => { text.Angle = lastDouble; } },
                };

                while (ReadCodeValue())
                {
                    if (0 == lastCode) { LastAsRead = true; return; }
                    if (!SetEntityComProp(text) && dict.ContainsKey(lastCode)) dict[lastCode]();
                }
            }
            #endregion

            #region SEC_TABLE
            /// <summary>
            /// Each code 0 pair whose value is LAYER, LTYPE or STYLE starts a record loader, which
            /// stops on the next code 0 and pushes it back. TABLE and ENDTAB pairs and records of
            /// other tables are read and passed over.
            /// </summary>
            protected virtual void LoadTables()
            {
                var map = new Dictionary<string, Action>{
                    {"LAYER", LoadLayer},
                    {"LTYPE", LoadLType},
                    {"STYLE", LoadStyle},
                };
                while (ReadCodeValue())
                {
                    if (IsEndSec(lastString)) break;
                    if (!IsTableStart(lastCode)) continue;
                    var secName = lastString.Trim().ToUpper();
                    if (map.ContainsKey(secName)) map[secName]();
                }
            }

            protected virtual bool IsTableStart(int lastCode) { return 0 == lastCode; }

            /// <summary>
            /// Record codes shared by all tables: 2 is the name the document dictionaries are keyed
            /// by, 5 the handle and 360 the owner dictionary id. Returns true when it consumed the
            /// pair.
            /// </summary>
            protected virtual bool SetTableComProp(DxfTableElement tblElem)
            {
                var dict = new Dictionary<int, Action>
                {
                    { 2, () => { tblElem.Name = lastString; } },
                    { 5, () => { tblElem.Hdl = lastString; } },
                    { 360, () => { tblElem.InOwnerDictId = lastString; } },
                };
                if (!dict.ContainsKey(lastCode)) return false;
                dict[lastCode]();
                return true;
            }

            /// <summary>
            /// Each code 49 appends one dash length. The list becomes Pattern even when it is
            /// empty, so a linetype with no 49 pairs ends with an empty array, not null. A record
            /// without a name is not stored, and a repeated name replaces the earlier record.
            /// </summary>
            protected virtual void LoadLType()
            {
                var ltype = new DxfLType();
                var pattern = new List<float>();
                var dict = new Dictionary<int, Action>
                {
                    { 3, () => { ltype.Descrip = lastString; } },
                    { 49, () => { pattern.Add(lastFloat); } },
                };

                while (ReadCodeValue())
                {
                    if (0 == lastCode) { LastAsRead = true; break; }
                    if (!SetTableComProp(ltype) && dict.ContainsKey(lastCode)) dict[lastCode]();
                }
                ltype.Pattern = pattern.ToArray();
                if (!string.IsNullOrEmpty(ltype.Name)) Doc.LTypeDict[ltype.Name] = ltype;
            }

            /// <summary>
            /// Stored in StyleDict under its code 2 name, with the same rules for empty and
            /// repeated names as linetypes. WidthFactor keeps its default of 1 when no code 41
            /// appears.
            /// </summary>
            protected virtual void LoadStyle()
            {
                var style = new DxfStyle();
                var dict = new Dictionary<int, Action>
                {
                    { 3, () => { style.FontName = lastString; } },
                    { 40, () => { style.FixHeight = lastDouble; } },
                    { 41, () => { style.WidthFactor = lastDouble; } },
                    { 50, () => { style.Angle = lastDouble; } },
                };
                while (ReadCodeValue())
                {
                    if (0 == lastCode) { LastAsRead = true; break; }
                    if (!SetTableComProp(style) && dict.ContainsKey(lastCode)) dict[lastCode]();
                }

                if (!string.IsNullOrEmpty(style.Name)) Doc.StyleDict[style.Name] = style;
            }

            /// <summary>
            /// Stored in LayerDict by name, which code 8 on an entity looks up. Code 6 is kept as a
            /// linetype name string and is not resolved to a DxfLType.
            /// </summary>
            protected virtual void LoadLayer()
            {
                var layer = new DxfLayer();
                var dict = new Dictionary<int, Action>
                {
                    { 62, () => { layer.ColorIndex = lastInt; } },
                    { 6, () => { layer.LineStyle = lastString; } },
                    { 370, () => { layer.LineWidthEnum = lastInt; } },
                };
                while (ReadCodeValue())
                {
                    if (0 == lastCode) { LastAsRead = true; break; }
                    if (!SetTableComProp(layer) && dict.ContainsKey(lastCode)) dict[lastCode]();
                }

                if (!string.IsNullOrEmpty(layer.Name)) Doc.LayerDict[layer.Name] = layer;
            }
            #endregion

            #region SEC_HEADER
            /// <summary>
            /// A header variable name (code 9) sets the context for the value pairs that follow it.
            /// Codes 1/70/40/7 are applied only under their own variable.
            /// </summary>
            protected virtual void LoadHeader()
            {
                // Fills the Header object that already exists on the document rather than creating
                // a new one.
                var header = Doc.Header;
                var varName = "";
                // Each point variable is read from its code 10 pair, with lastPoint3D taking the
                // 20 and 30 that follow.
                var xSetterDict = new Dictionary<string, Action>{
                    {"$EXTMAX", () => header.ExtMax = lastPoint3D },
                    {"$EXTMIN", () => header.ExtMin = lastPoint3D },
                    {"$LIMMAX", () => header.LimMax = lastPoint3D },
                    {"$LIMMIN", () => header.LimMin = lastPoint3D },
                    {"$PLIMMAX", () => header.PLimMax = lastPoint3D },
                    {"$PLIMMIN", () => header.PLimMin = lastPoint3D },
               };
                var dict = new Dictionary<int, Action>{
                    {1, () => { if ("$ACADVER" == varName) header.ACADVer = lastString; } },
                    {70, () => { if ("$ANGDIR" == varName) header.AngDir = (DxfAngDir)lastInt; } },
                    {40, () => { if ("$TEXTSIZE" == varName) header.TextSize = lastDouble; } },
                    {7, () => { if ("$TEXTSTYLE" == varName) header.TextStyle = lastString; } },
                    {10, () => { if (xSetterDict.ContainsKey(varName)) xSetterDict[varName](); } },
                };

                while (ReadCodeValue())
                {
                    if (IsEndSec(lastString)) break;

                    // Variable names are compared exactly as read, with no trimming or case
                    // folding.
                    if (9 == lastCode) varName = lastString;
                    else if (dict.ContainsKey(lastCode)) dict[lastCode]();
                }
            }
            #endregion

            #region GENERIC_OPERATION

            /// <summary>
            /// A null value yields null after the conditional access and is not treated as ENDSEC.
            /// </summary>
            protected virtual bool IsEndSec(string str) { return "ENDSEC" == str?.Trim().ToUpper(); }

            /// <summary>
            /// When LastAsRead is set, this returns the pushed-back pair and leaves lastCode and
            /// lastString unchanged; otherwise it reads the next pair into them.
            /// </summary>
            protected virtual bool ReadCodeValue()
            {
                if (LastAsRead)
                {
                    LastAsRead = false; //識別済みのフラグを降りて続行
                    return true;
                }
                return ReadCodeValue(out lastCode, out lastString);
            }

            /// <summary>
            /// Reads the code line, then the value line. Returns false at end of stream, including
            /// when a code has no value line; in that case code still holds the parsed code.
            /// int.Parse accepts padding spaces such as "  0" but throws on other text, and Load
            /// reports that failure with the line number.
            /// </summary>
            protected virtual bool ReadCodeValue(out int code, out string value)
            {
                code = 0;
                value = "";
                if (Fs.EndOfStream) return false;
                this.currLineNo++;
                string rawCode = Fs.ReadLine(); //codeを数値に変換できない場合があるので文字列で受けてから
                code = int.Parse(rawCode);
                if (Fs.EndOfStream) return false;
                this.currLineNo++;
                value = Fs.ReadLine();
                return true;
            }
            #endregion
        }
    }
}

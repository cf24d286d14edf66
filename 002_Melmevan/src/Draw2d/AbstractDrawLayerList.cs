/*
 * Keeps drawable shapes grouped by a layer kind, the enum T, and indexes the same shapes a second
 * time by the object that owns them. This lets them be painted layer by layer and also looked up,
 * selected or removed per owner. Every add path goes through EnsureContainer and the protected
 * Add. That Add puts the shape in the layer list and, for a non-null owner, in that owner's
 * per-kind list, then sets its Owner. Painting and per-kind enumeration follow Enum.GetValues
 * order (ascending underlying value), so higher kinds draw over lower ones. Nested config classes
 * carry the table-cell text and border settings used by AddCell.
 */
using Melmevan.Events;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Melmevan.Draw2d
{
    public class AbstractDrawLayerList<T> where T : struct
    {
        /// <summary>
        /// Copied onto each shape just before it draws, so a change takes effect for every shape on
        /// the next Draw or DrawInClip.
        /// </summary>
        public bool LineStyleEnabled { get;  set; } = true;

        /// <summary>
        /// Handed to every AbstractDrawShapeList this class creates.
        /// </summary>
        protected GeomCalc GeomCalc { get; set; }
        /// <summary>
        /// Built from Enum.GetValues when the instance is created, so a T that is not an enum type
        /// makes construction throw ArgumentException; serves as the default kind set for
        /// SelectDrawShapes.
        /// </summary>
        protected List<T> AllKinds = Enum.GetValues(typeof(T)).OfType<T>().ToList();
        /// <summary>
        /// A kind gets an entry only once something is added under it or EnsureCapacity is called;
        /// it also holds owner-less shapes, so it is the complete set of shapes.
        /// </summary>
        protected Dictionary<T, AbstractDrawShapeList> LayerDrawShapesDict { get; set; } = new Dictionary<T, AbstractDrawShapeList>();
        // 一对一的关系，即一个DrawShape仅以属于一类对象，
        // 例如地块属于第一层的LineShape、Text、Symbol，第二层的Polygon
        protected Dictionary<object, Dictionary<T, List<AbstractDrawShape>>> ObjectDrawShapesDict { get; set; }
            = new Dictionary<object, Dictionary<T, List<AbstractDrawShape>>>();
        /// <summary>
        /// Shared by the cell AddText overloads to shorten text so it fits the padded cell.
        /// </summary>
        protected StringCutter StringCutter { get; set; } = new StringCutter();
        public AbstractDrawLayerList(GeomCalc geomCalc)
        {
            this.GeomCalc = geomCalc;
        }

        /// <summary>
        /// Empties each stored list in place before replacing both dictionaries, so a caller still
        /// holding a layer list from GetLayerDrawShapes sees it empty rather than keeping stale
        /// shapes.
        /// </summary>
        public virtual void Clear()
        {
            foreach (var k in LayerDrawShapesDict.Keys)
            {
                LayerDrawShapesDict[k].Clear();
            }
            foreach (var j in ObjectDrawShapesDict.Keys)
            {
                var shapesDict = ObjectDrawShapesDict[j];
                foreach (var k in shapesDict.Keys)
                {
                    shapesDict[k].Clear();
                }
                ObjectDrawShapesDict[j].Clear();
            }
            this.LayerDrawShapesDict = new Dictionary<T, AbstractDrawShapeList>();
            this.ObjectDrawShapesDict = new Dictionary<object, Dictionary<T, List<AbstractDrawShape>>>();
        }

        /// <summary>
        /// Sums the layer lists, so shapes added with a null owner are counted too.
        /// </summary>
        public virtual int GetShapeCount()
        {
            var count = 0;
            foreach(var shpList in LayerDrawShapesDict.Values)
            {
                count += shpList.Count;
            }
            return count;
        }

        /// <summary>
        /// For a kind with no entry, returns a new empty list that is not stored, so adding to it
        /// registers nothing; otherwise returns the stored list itself, which later adds and
        /// removals change.
        /// </summary>
        public virtual AbstractDrawShapeList GetLayerDrawShapes(T kind)
        {
            if(!LayerDrawShapesDict.ContainsKey(kind))
            {
                return new AbstractDrawShapeList(GeomCalc);
            }
            return LayerDrawShapesDict[kind];
        }

        public virtual List<AbstractDrawShape> GetObjectDrawShapes(object obj, T kind)
        {
            return GetObjectDrawShapes(obj, new List<T> { kind });
        }
        /// <summary>
        /// Collects the owner's shapes in the order of kinds; a kind listed twice adds its shapes
        /// twice, and an unknown owner or kind contributes nothing. A null obj makes
        /// Dictionary.ContainsKey throw ArgumentNullException, since owner-less shapes are kept
        /// only in the layers.
        /// </summary>
        public virtual List<AbstractDrawShape> GetObjectDrawShapes(object obj, List<T> kinds)
        {
            var result = new List<AbstractDrawShape>();
            if (!ObjectDrawShapesDict.ContainsKey(obj))
            {
                return result;
            }
            var dict = ObjectDrawShapesDict[obj];
            foreach (var kind in kinds)
            {
                if (dict.ContainsKey(kind))
                {
                    result.AddRange(dict[kind]);
                }
            }
            return result;
        }

        /// <summary>
        /// True as soon as one listed kind holds at least one shape for obj; an empty kinds list or
        /// an unknown owner gives false.
        /// </summary>
        public virtual bool ExistObjectDrawShapes(object obj, List<T> kinds)
        {
            if (!ObjectDrawShapesDict.ContainsKey(obj))
            {
                return false;
            }
            var dict = ObjectDrawShapesDict[obj];
            foreach (var kind in kinds)
            {
                if(dict.ContainsKey(kind) && dict[kind].Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks kinds in Enum.GetValues order rather than the owner map's key order, so the result
        /// follows drawing order.
        /// </summary>
        public virtual List<AbstractDrawShape> GetObjectDrawShapes(object obj)
        {
            var result = new List<AbstractDrawShape>();
            if (!ObjectDrawShapesDict.ContainsKey(obj))
            {
                return result;
            }
            var dict = ObjectDrawShapesDict[obj];
            foreach (T kind in Enum.GetValues(typeof(T)))
            {
                if (dict.ContainsKey(kind))
                {
                    var list = dict[kind];
                    result.AddRange(list);
                }
            }
            return result;
        }

        /// <summary>
        /// With onlySelectable false returns every shape of the owner; otherwise keeps only shapes
        /// whose Selectable is set.
        /// </summary>
        public virtual List<AbstractDrawShape> GetShapes(object owner, bool onlySelectable = true)
        {
            var allShapes = GetObjectDrawShapes(owner);
            if (onlySelectable == false)
            {
                return allShapes;
            }
            return allShapes.FindAll(s => s.Selectable);
        }

        public virtual List<AbstractDrawShape> SelectDrawShapes(RectangleD rect, bool contained, GeomCalc geomCalc, Func<bool> objFilter = null)
        {
            return SelectDrawShapes(rect, contained, AllKinds, geomCalc, objFilter);
        }
        /// <summary>
        /// Results are grouped by kind in the order of kinds; contained chooses
        /// layer.GetContainedBy over layer.GetOverlappedWith. Kinds with no layer or an empty one
        /// are skipped.
        /// </summary>
        public virtual List<AbstractDrawShape> SelectDrawShapes(RectangleD rect, bool contained, 
            List<T> kinds, GeomCalc geomCalc, Func<bool> objFilter = null)
        {
            var list = new List<AbstractDrawShape>();
            foreach (var kind in kinds)
            {
                var layer = GetLayerDrawShapes(kind);
                if (layer.Count == 0)
                {
                    continue;
                }
                if (contained)
                {
                    list.AddRange(layer.GetContainedBy(rect, true));
                }
                else
                {
                    list.AddRange(layer.GetOverlappedWith(rect, true));
                }
            }
            return list;

        }

        /// <summary>
        /// Ensures the owner and layer containers once, then adds each shape with ensureContainer
        /// false so that lookup is not repeated per shape.
        /// </summary>
        public virtual void Add(object obj, T kind, List<AbstractDrawShape> drawShapes)
        {
            EnsureContainer(obj, kind);

            var objDrawShapes = obj != null ? ObjectDrawShapesDict[obj][kind] : null;
            var layerDrawShapes = LayerDrawShapesDict[kind];
            foreach(var s in drawShapes)
            {
                Add(obj, kind, s, false);
            }
        }

        public virtual void Add(object obj, T kind, AbstractDrawShape drawShape)
        {
            this.Add(obj, kind, drawShape, true);
        }

        /// <summary>
        /// Creates the layer list for kind if it has none yet, so the Capacity assignment always
        /// has a target.
        /// </summary>
        public virtual void EnsureCapacity(T kind, int capacity)
        {
            if (!LayerDrawShapesDict.ContainsKey(kind))
            {
                LayerDrawShapesDict[kind] = new AbstractDrawShapeList(GeomCalc);
            }
            LayerDrawShapesDict[kind].Capacity = capacity;
        }

        /// <summary>
        /// Callers passing ensureContainer false must already have run EnsureContainer for this obj
        /// and kind, or the dictionary lookups throw KeyNotFoundException. A null obj puts the
        /// shape in the layer only, and Owner is then set to null.
        /// </summary>
        protected virtual void Add(object obj, T kind, AbstractDrawShape drawShape, 
            bool ensureContainer)
        {
            if (ensureContainer)
            {
                EnsureContainer(obj, kind);
            }
            if (obj != null)
            {
                ObjectDrawShapesDict[obj][kind].Add(drawShape);
            }
            
            AddLayerShape(kind, drawShape);
            drawShape.Owner = obj;
        }
        private void AddLayerShape(T kind, AbstractDrawShape drawShape)
        {
            LayerDrawShapesDict[kind].Add(drawShape);
        }

        /// <summary>
        /// Settings shared by many cells; the New* methods return altered copies so a base config
        /// can be varied per cell without changing it.
        /// </summary>
        public class CellTextDrawConfig : ICloneable
        {
            public T TextLayerKind { get; set; }
            public StringCutter.CutMethod CutMethod { get; set; }
            public bool TextSelectable { get; set; }
            public bool TextSnappable { get; set; }
            public TextDrawOption TextDrawOpt { get; set; }
            public virtual CellTextDrawConfig NewTextColor(Color color)
            {
                // Clone is shallow, so TextDrawOpt is cloned separately before the color changes,
                // leaving the source config's option untouched.
                var cnf = Clone() as CellTextDrawConfig;
                cnf.TextDrawOpt = TextDrawOpt.Clone() as TextDrawOption;
                cnf.TextDrawOpt.Color = color;
                return cnf;
            }
            public virtual CellTextDrawConfig NewTextAlignment(StringAlignment lineAlignment, StringAlignment alignment)
            {
                var cnf = Clone() as CellTextDrawConfig;
                cnf.TextDrawOpt = TextDrawOpt.Clone() as TextDrawOption;
                cnf.TextDrawOpt.StringFormat.Alignment = alignment;
                cnf.TextDrawOpt.StringFormat.LineAlignment = lineAlignment;
                return cnf;
            }
            /// <summary>
            /// MemberwiseClone copies value members such as Padding, but reference members such as
            /// TextDrawOpt stay shared with the source.
            /// </summary>
            public virtual object Clone()
            {
                return MemberwiseClone() as CellTextDrawConfig;
            }

            /// <summary>
            /// Defaults to 1 on every side; its Horizontal and Vertical sums are subtracted from
            /// the cell size before the text is cut.
            /// </summary>
            public System.Windows.Forms.Padding Padding { get; set; } = new System.Windows.Forms.Padding(1);

            public string TruncatePostFix { get; set; } = "...";

        }

        public class CellLineDrawConfig : ICloneable
        {
            public T LineLayerKind { get; set; }
            public LineDrawOption RightLineDrawOpt { get; set; }
            public LineDrawOption BotLineDrawOpt { get; set; }

            /// <summary>
            /// Shallow copy: RightLineDrawOpt and BotLineDrawOpt stay shared with the source.
            /// </summary>
            public virtual object Clone()
            {
                return MemberwiseClone() as CellLineDrawConfig;
            }

            public bool ShouldDrawRightLine { get; set; } = true;
            public bool ShouldDrawBotLine { get; set; } = true; 
        }

        /// <summary>
        /// 添加表格里的文字和边框。 边框是右边沿和底边沿两边框
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <param name="y1"></param>
        /// <param name="y2"></param>
        /// <param name="txtDrawCnf"></param>
        /// <param name="lineDrawCnf"></param>
        public virtual void AddCell(object txtOwner, object cellLineOwner, string txt, double x1, double x2, 
            double y1, double y2,
            CellTextDrawConfig txtDrawCnf, CellLineDrawConfig lineDrawCnf)
        {
            // Null or empty text adds no text shape, but the borders are still drawn.
            if (!String.IsNullOrEmpty(txt))
            {
                AddText(txtOwner, txt, x1, x2, y1, y2, txtDrawCnf);
            }
            // Only the right and bottom edges are drawn, so in a grid of adjacent cells each inner
            // line comes from one cell. E.g. x1=0, x2=100, y1=0, y2=20 draws (100,0)-(100,20) and
            // (0,20)-(100,20), and the left and top edges come from neighbours or the caller.
            // Border lines are never selectable or snappable.
            if (lineDrawCnf.ShouldDrawRightLine)
            {
                AddLine(cellLineOwner, lineDrawCnf.LineLayerKind, x2, y1, x2, y2, lineDrawCnf.RightLineDrawOpt, false, false);
            }
            if (lineDrawCnf.ShouldDrawBotLine)
            {
                AddLine(cellLineOwner, lineDrawCnf.LineLayerKind, x1, y2, x2, y2, lineDrawCnf.BotLineDrawOpt, false, false);
            }
        }

        public virtual void AddLine(object owner, T layerKind, 
            double x1, double y1, double x2, double y2, LineDrawOption lineDrawOpt, bool selectable = false, bool snappable = false)
        {
            // Goes through the public Add, so the owner and layer containers are created when
            // missing; the same holds for the other Add* helpers below.
            this.Add(owner, layerKind, new LineDrawShape(new LineShape
            {
                Line = new Line(x1, y1, x2, y2),
                DrawOption = lineDrawOpt
            }, selectable, snappable));
        }

        public virtual void AddPolyline(object owner, T layerKind, Polyline polyline, LineDrawOption lineDrawOpt, bool selectable, bool snappable)
        {
            this.Add(owner, layerKind, new PolylineDrawShape(new PolylineShape
            {
                Polyline = polyline,
                DrawOption = lineDrawOpt
            }, selectable, snappable));
        }

        public virtual void AddArc(object owner, T layerKind, Arc arc, LineDrawOption lineDrawOpt, bool selectable, bool snappable)
        {
            this.Add(owner, layerKind, new ArcDrawShape(new ArcShape
            {
                Arc = arc,
                DrawOption = lineDrawOpt
            }, selectable, snappable));
        }

        public virtual void AddCircle(object owner, T layerKind, Arc arc, SurfaceDrawOption lineDrawOpt, bool selectable, bool snappable)
        {
            // Unlike the line shapes, CircleDrawShape also receives owner in its constructor; Add
            // sets Owner again afterwards.
            this.Add(owner, layerKind, new CircleDrawShape(owner, new CircleShape
            {
                Arc = arc,
                DrawOption = lineDrawOpt
            }, selectable, snappable));
        }

        public virtual void AddRect(object owner, T layerKind, double x, double y, double w, double h, SurfaceDrawOption drawOpt, bool selectable, bool snappable,
            bool fillEnabled, bool frameEnabled)
        {
            AddRect(owner, layerKind, new RectangleD(x, y, w, h), drawOpt, selectable, snappable, fillEnabled, frameEnabled);
        }
        public virtual void AddRect(object owner, T layerKind, System.Drawing.Rectangle rect, SurfaceDrawOption drawOpt, bool selectable, bool snappable,
            bool fillEnabled, bool frameEnabled)
        {
            // Converts the integer rectangle through RectangleD.From so every overload ends in the
            // RectangleD version.
            AddRect(owner, layerKind, RectangleD.From(rect), drawOpt, selectable, snappable, fillEnabled, frameEnabled);   
        }
        public virtual void AddRect(object owner, T layerKind, RectangleD rect, SurfaceDrawOption drawOpt, bool selectable, bool snappable,
            bool fillEnabled, bool frameEnabled)
        {
            var rectDrawShape = new RectangleDDrawShape(new RectangleDShape
            {
                Rect = rect,
                DrawOption = drawOpt
            }, selectable, snappable);
            // Fill and frame are toggled independently, so a rectangle can be filled, outlined,
            // both or neither.
            rectDrawShape.FillEnabled = fillEnabled;
            rectDrawShape.FrameEnabled = frameEnabled;
            this.Add(owner, layerKind, rectDrawShape);
        }


        public virtual TextDrawShape AddText(object owner, string txt, System.Drawing.Rectangle rect, CellTextDrawConfig drawCnf)
        {
            PointD pos = CalcTextPos(rect.X, rect.Right, rect.Top, rect.Bottom, drawCnf.TextDrawOpt, drawCnf.Padding);
            // The available size is the rectangle less padding; e.g. a 100×20 rect with Padding(1)
            // leaves 98×18 for StringCutter.Cut, with "..." passed as the suffix.
            string cuttedText = this.StringCutter.Cut(txt, drawCnf.TextDrawOpt.Font, rect.Width - drawCnf.Padding.Horizontal, 
                rect.Height - drawCnf.Padding.Vertical, drawCnf.CutMethod, "...");
            return AddText(owner, drawCnf.TextLayerKind, cuttedText, pos, drawCnf.TextDrawOpt, drawCnf.TextSelectable, drawCnf.TextSnappable);
        }

        public virtual TextDrawShape AddText(object owner, string txt, double x1, double x2, double y1, double y2, 
            CellTextDrawConfig drawCnf)
        {
            PointD pos = CalcTextPos(x1, x2, y1, y2, drawCnf.TextDrawOpt, drawCnf.Padding);
            // Same as the Rectangle overload with the cell given by its edges; the width x2-x1 and
            // height y2-y1 assume x1<=x2 and y1<=y2.
            string cuttedText = this.StringCutter.Cut(txt, drawCnf.TextDrawOpt.Font, x2 - x1 - drawCnf.Padding.Horizontal, y2 - y1 - drawCnf.Padding.Vertical, drawCnf.CutMethod, "...");
            return AddText(owner, drawCnf.TextLayerKind, cuttedText, pos, drawCnf.TextDrawOpt, drawCnf.TextSelectable, drawCnf.TextSnappable);
        }

        public virtual TextDrawShape AddText(object owner, T layerKind, string txt, 
            PointD pos, TextDrawOption drawOpt, bool selectable = false, bool snappable = false)
        {
            // Returns null and adds nothing when txt is null or empty, including when the cut text
            // comes back empty.
            if (string.IsNullOrEmpty(txt))
            {
                return null;
            }
            var txtDrawShape = new TextDrawShape(owner, new TextShape
            {
                Content = txt,
                Pos = pos,
                DrawOption = drawOpt
            }, selectable, snappable);
            this.Add(owner, layerKind, txtDrawShape);
            return txtDrawShape;
        }

        public virtual PointD CalcTextPos(double x1, double x2, double y1, double y2, TextDrawOption textDrawOpt, 
            Padding padding)
        {
            PointD pos = new PointD();
            // The horizontal position is chosen by LineAligment and the vertical one by Alignment;
            // Near and any other value fall to the default branch, and Center ignores padding.
            // E.g. x1=0, x2=100, Padding(1): Center gives X=50, Far gives 99, otherwise 1.
            switch (textDrawOpt.LineAligment)
            {
                case StringAlignment.Center:
                    pos.X = (x1 + x2) / 2;
                    break;
                case StringAlignment.Far:
                    pos.X = x2 - padding.Right;
                    break;
                default:
                    pos.X = x1 + padding.Left;
                    break;
            }
            // Vertically the same rule applies: y1=0, y2=20, Padding(1) gives Y=10 for Center, 19
            // for Far and 1 otherwise.
            switch (textDrawOpt.Alignment)
            {
                case StringAlignment.Center:
                    pos.Y = (y1 + y2) / 2;
                    break;
                case StringAlignment.Far:
                    pos.Y = y2 - padding.Bottom;
                    break;
                default:
                    pos.Y = y1 + padding.Top;
                    break;
            }
            return pos;
        }

        /// <summary>
        /// Creates the missing owner map, owner kind list and layer list; a null obj skips the
        /// owner part, so only the layer is prepared.
        /// </summary>
        protected virtual void EnsureContainer(object obj, T kind)
        {
            if(obj != null)
            {
                Dictionary<T, List<AbstractDrawShape>> objContainer = null;
                if (!ObjectDrawShapesDict.ContainsKey(obj))
                {
                    objContainer = new Dictionary<T, List<AbstractDrawShape>>();
                    ObjectDrawShapesDict[obj] = objContainer;
                }
                else
                {
                    objContainer = ObjectDrawShapesDict[obj];
                }
                if (!objContainer.ContainsKey(kind))
                {
                    objContainer[kind] = new List<AbstractDrawShape>();
                }
            }

            if (!LayerDrawShapesDict.ContainsKey(kind))
            {
                LayerDrawShapesDict[kind] = new AbstractDrawShapeList(GeomCalc);
            }
        }

        /// <summary>
        /// Removes from each layer every shape in the owner's list for that kind, matched through
        /// List.Contains, then drops the owner entry. Shapes added with a null owner cannot be
        /// reached this way, and a null owner makes ContainsKey throw.
        /// </summary>
        public virtual void RemoveShapeOf(object owner)
        {
            if (!ObjectDrawShapesDict.ContainsKey(owner))
            {
                return;
            }
            var ownerMap = ObjectDrawShapesDict[owner];
            foreach (var kind in ownerMap.Keys)
            {
                if (LayerDrawShapesDict.ContainsKey(kind))
                {
                    var layerShapes = ownerMap[kind];
                    LayerDrawShapesDict[kind].RemoveAll(layerShapes.Contains);
                }
            }
            ObjectDrawShapesDict.Remove(owner);
        }

        /// <summary>
        /// 通过坐标选择对象
        /// </summary>
        /// <param name="p"></param>
        /// <param name="radius"></param>
        /// <param name="geomCalc"></param>
        /// <returns></returns>
        public virtual ListEx<object> SelectObjects(PointD p, double radius, GeomCalc geomCalc, bool onLine=true)
        {
            // Turns the point into a square of side 2·radius centred on p; e.g. p=(10,10) with
            // radius 3 gives a 6×6 square around (10,10).
            var rng = RectangleD.FromCenter(p.X, p.Y, radius * 2, radius * 2);
            return SelectObjects(rng, geomCalc, onLine);
        }

        /// <summary>
        /// 通过矩形范围选择对象。 矩形内如果含有对象的图形，则选中
        /// </summary>
        /// <param name="rng"></param>
        /// <param name="geomCalc"></param>
        /// <returns></returns>
        public virtual ListEx<object> SelectObjects(RectangleD rng, GeomCalc geomCalc, bool onLine = true)
        {
            // Only owners are tested, so shapes added with a null owner are never selected; the
            // result follows dictionary enumeration order.
            var objList = new ListEx<object>();
            foreach (var owner in ObjectDrawShapesDict.Keys)
            {
                if(IsObjectInRange(owner, rng, geomCalc, onLine))
                {
                    objList.Add(owner);
                }
            }
            return objList;
        }

        protected virtual bool IsObjectInRange(object obj, RectangleD rng, GeomCalc geomCalc, bool onLine)
        {
            // obj must be a key of ObjectDrawShapesDict; only Selectable shapes count, and one
            // overlapping shape of any kind is enough.
            var map = ObjectDrawShapesDict[obj];
            foreach (var kind in map.Keys)
            {
                // 如果被覆盖
                if (map[kind].Exists(s => s.Selectable && s.IsOverlappedWith(rng, onLine, geomCalc)))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual void Draw(System.Drawing.Graphics g, RectangleD clip, float scale, GeomCalc geomCalc)
        {
            // Kinds without a layer list are skipped; hidden shapes are passed over.
            foreach (T kind in Enum.GetValues(typeof(T)))
            {
                if (LayerDrawShapesDict.ContainsKey(kind))
                {
                    foreach (var drawShape in LayerDrawShapesDict[kind])
                    {
                        if (!drawShape.Hidden)
                        {
                            // Pushing the flag right before drawing makes the list-level switch
                            // override whatever the shape held.
                            drawShape.LineStyleEnabled = this.LineStyleEnabled;
                            drawShape.DrawInClip(g, clip, scale, geomCalc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the highlight on visible text shapes only; hidden ones keep whatever keyword they
        /// had, and nothing is redrawn here.
        /// </summary>
        public void MarkKeyword(string keyword, Color keywordBgColor,  bool keywordCaseSensitive= false)
        {
            foreach (T kind in Enum.GetValues(typeof(T)))
            {
                if (LayerDrawShapesDict.ContainsKey(kind))
                {
                    foreach (var drawShape in LayerDrawShapesDict[kind])
                    {
                        if (drawShape.Hidden)
                        {
                            continue;
                        }
                        if (drawShape is TextDrawShape)
                        {
                            (drawShape as TextDrawShape).Keyword = keyword;
                            (drawShape as TextDrawShape).KeywordBgColor = keywordBgColor;
                            (drawShape as TextDrawShape).KeywordCaseSensitive = keywordCaseSensitive;
                        }
                    }
                }
            }
        }
        public virtual void DrawInClip(System.Drawing.Graphics g, RectangleD clip, 
            float scale, GeomCalc geomCalc)
        {
            // Forces pixel page units on g before any shape draws.
            g.PageUnit = System.Drawing.GraphicsUnit.Pixel;
            // A null clip draws every visible shape; otherwise each layer is first narrowed to
            // shapes overlapping the clip, and those are then drawn with a null clip.
            if (clip == null)
            {
                foreach (T kind in Enum.GetValues(typeof(T)))
                {
                    // GetLayerDrawShapes returns an empty list for unused kinds, so no key check
                    // is needed.
                    var shapeList = GetLayerDrawShapes(kind);
                    Draw(g, scale, geomCalc, shapeList);
                }
            }
            else
            {
                foreach (T kind in Enum.GetValues(typeof(T)))
                {
                    var shapeList = GetLayerDrawShapes(kind);
                    Draw(g, clip, scale, geomCalc, shapeList);
                }
            }
        }

        protected virtual void Draw(System.Drawing.Graphics g, float scale, 
            GeomCalc geomCalc, IEnumerable<AbstractDrawShape> shapeList)
        {
            foreach (var drawShape in shapeList)
            {
                if (drawShape.Hidden)
                {
                    continue;
                }
                drawShape.LineStyleEnabled = this.LineStyleEnabled;
                drawShape.DrawInClip(g, null, scale, geomCalc);
            }
        }

        protected virtual void Draw(System.Drawing.Graphics g, RectangleD clip, float scale,
            GeomCalc geomCalc, AbstractDrawShapeList shapeList)
        {
            var overlappedShapes = shapeList.GetOverlappedWith(clip, true);
            Draw(g, scale, geomCalc, overlappedShapes);
        }

        /// <summary>
        /// Copies only owned shapes, since those added with a null owner live only in the layers.
        /// The same shape instances end up in both lists, and dstList's Add sets their Owner again
        /// to the same owner.
        /// </summary>
        public virtual void CopyTo(AbstractDrawLayerList<T> dstList)
        {
            foreach (var owner in ObjectDrawShapesDict.Keys)
            {
                var kindMap = ObjectDrawShapesDict[owner];
                foreach (var kind in kindMap.Keys)
                {
                    var drawShapes = kindMap[kind];
                    dstList.Add(owner, kind, drawShapes);
                }
            }
        }

        /// <summary>
        /// Visits owned shapes only, grouped by owner and then kind; a visitor that changes the
        /// collections being enumerated makes their enumerators throw InvalidOperationException.
        /// </summary>
        public virtual void VisitAllDrawShape(Action<object, T, AbstractDrawShape> visitor)
       {
            foreach (var owner in ObjectDrawShapesDict.Keys)
            {
                var kindMap = ObjectDrawShapesDict[owner];
                foreach (var kind in kindMap.Keys)
                {
                    foreach (var shape in kindMap[kind])
                    {
                        visitor(owner, kind, shape);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clone is a shallow MemberwiseClone, so reference-typed members of derived options stay
    /// shared unless a subclass overrides it.
    /// </summary>
    [Serializable]
    public abstract class AbstractDrawOption : ICloneable
    {
        protected AbstractDrawOption() { }

        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}

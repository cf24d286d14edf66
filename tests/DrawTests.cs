/*
 * Tests for a 2D drawing library. Shapes are drawn on GDI+ bitmaps in world coordinates, and
 * sampled pixels check colours, dashes, fills, borders and highlights. Other tests cover
 * selection, copying and removal by owner, table layout, a chart panel shown in a real form, and
 * export to DXF and SFC temp files that are read back. The tests share the helper methods and one
 * static GeomCalc. Both export statistics tests use the DrawInfoStatistics singleton, so each
 * calls Reset before collecting anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using DXFLib;
using DXFLib.Entity;
using DXFLib.Header;
using DXFLib.Table;
using SfcLib;
using SfcLib.Model;
using Melmevan;
using Melmevan.Draw2d;
using Xunit;
using Kind = Melmevan.Draw2d.PolylineChartLayerKind;

namespace Tests
{
    /// <summary>
    /// Holds no per-test fields; each test builds its own layer list, bitmap, form or temp file.
    /// </summary>
    public class DrawTests
    {
        /// <summary>
        /// Passed to every layer list, draw call, selection call and writer info, so all tests
        /// measure geometry the same way.
        /// </summary>
        static readonly GeomCalc Calc = new GeomCalc();

        // A white 200x200 bitmap drawn in world coordinates with y upward, as the chart panel does.
        static Bitmap Paint(Action<Graphics> draw)
        {
            // Device pixels 0..199 on each axis; At maps world y to the row 199 - y.
            var bmp = new Bitmap(200, 200);
            // The Graphics is disposed before the bitmap is returned; the caller owns the bitmap.
            using (var g = Graphics.FromImage(bmp))
            {
                // Untouched pixels must read back as Color.White for the gap checks on dashes and
                // hatches.
                g.Clear(Color.White);
                // The flip maps world (x, y) to device (x, 200 - y). For example world (50, 10)
                // lands at device (50, 190), so pixel row 189 covers world y 10..11.
                g.Transform = new Matrix(1, 0, 0, -1, 0, 200);
                // Runs with the flip in place, so callers pass plain world coordinates.
                draw(g);
            }
            return bmp;
        }

        // The colour at world point (x, y).
        static Color At(Bitmap bmp, int x, int y) => bmp.GetPixel(x, 199 - y);

        /// <summary>
        /// Colours are compared as ARGB integers because Color.Equals also compares the
        /// named-colour state, so Color.Red would not equal a red pixel read by GetPixel.
        /// </summary>
        static bool Same(Color expected, Color actual) => expected.ToArgb() == actual.ToArgb();

        /// <summary>
        /// Comparing hex strings makes a failed assertion print both colours as ARGB values.
        /// </summary>
        static void Is(Color expected, Color actual) => Assert.Equal(expected.ToArgb().ToString("X"), actual.ToArgb().ToString("X"));

        // A thin line may fall on either neighbour of the exact pixel.
        static void Near(Color expected, Bitmap bmp, int x, int y) =>
            Assert.Contains(new[] { -1, 0, 1 }.SelectMany(dx => new[] { -1, 0, 1 }.Select(dy => At(bmp, x + dx, y + dy))), c => Same(expected, c));

        /// <summary>
        /// Reads every pixel in device coordinates, which is 40,000 GetPixel calls for a 200x200
        /// bitmap; the count does not depend on the y flip.
        /// </summary>
        static int Count(Bitmap bmp, Func<Color, bool> match)
        {
            int n = 0;
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                    if (match(bmp.GetPixel(x, y))) n++;
            return n;
        }

        /// <summary>
        /// A 12 pt generic sans-serif font; it is the only font used in the export shapes, so the
        /// statistics test expects just this family name.
        /// </summary>
        static TextDrawOption TextOpt(Color color) =>
            new TextDrawOption(color, new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Regular));

        /// <summary>
        /// Every surface made here gets a solid 1 px border in the given colour; only the fill
        /// varies.
        /// </summary>
        static SurfaceDrawOption Fill(FillOption fill, Color line) =>
            new SurfaceDrawOption { FillOption = fill, LineDrawOption = new LineDrawOption(line, 1, LineStyle.Solid) };

        /// <summary>
        /// Puts eight shapes of different kinds and fills in one layer list and draws them through
        /// a full clip. It then checks the pixels, selection by point and by rectangle, the keyword
        /// highlight, and option sharing in a DrawOptionDict.
        /// </summary>
        [Fact]
        public void LayersDrawFillSelectAndMarkKeyword()
        {
            var layers = new AbstractDrawLayerList<Kind>(Calc);
            layers.AddLine("line", Kind.CoordLine, 10, 10, 90, 10, new LineDrawOption(Color.Red, 1, LineStyle.Solid), true, true);
            // Runs along y = 30 from x 10 to 90, then up to y 60; the dash check samples only the
            // horizontal run.
            var zigzag = new Polyline(new List<PointD> { new PointD(10, 30), new PointD(90, 30), new PointD(90, 60) });
            layers.AddPolyline("poly", Kind.ChartLine, zigzag, new LineDrawOption(Color.Blue, 1, LineStyle.Dash), true, false);
            // Centre (150, 150), radius 20, 0 to 90 degrees; the sample at (170, 150) is the arc's
            // 0-degree end.
            layers.AddArc("arc", Kind.ChartLine, new Arc(new PointD(150, 150), 20, 0, 90), new LineDrawOption(Color.Green, 1, LineStyle.Solid), true, false);
            // Centre (50, 150), radius 20; the pixel at the centre must be pure yellow fill.
            layers.AddCircle("circle", Kind.SymbleSurface, new Arc(new PointD(50, 150), 20), Fill(new ColorFillOption(Color.Yellow), Color.Black), true, false);
            var hatch = new HatchFillOption { Style = HatchStyle.Cross, Argb = new Argb(Color.Blue), EnableBackGround = false };
            // Spans x 110..170, y 20..60; the hatch sample takes a block inside it.
            layers.AddRect("hatch", Kind.SymbleSurface, new RectangleD(110, 20, 60, 40), Fill(hatch, Color.Black), true, false, true, true);
            var gradient = new LinearGradientFillOption { StartArgb = new Argb(Color.White), EndArgb = new Argb(Color.Black), Angle = 0 };
            // Spans x 110..170, y 70..100; with angle 0 the gradient runs from white on the left
            // to black on the right.
            layers.AddRect("gradient", Kind.SymbleSurface, new RectangleD(110, 70, 60, 30), Fill(gradient, Color.Black), true, false, true, false);
            layers.AddText("text", Kind.SymbleText, "a key", new PointD(10, 100), TextOpt(Color.Black), true, false);
            var dimOpt = new DimensionDrawOption
            {
                Kind = DimensionKind.Arrow, ArrowLenGear = 1, ArrowDegree = 30,
                LineDrawOption = new LineDrawOption(Color.Purple, 1, LineStyle.Solid), TextDrawOption = TextOpt(Color.Purple),
            };
            // GeomCalc is set on this shape directly; nothing else here sets it for a dimension.
            layers.Add("dim", Kind.CoordLine, new DimensionDrawShape(new Dimension(new Line(10, 180, 190, 180), dimOpt)) { GeomCalc = Calc });
            // Eight Add calls give eight shapes.
            Assert.Equal(8, layers.GetShapeCount());

            // Clip covers the whole bitmap at scale 1, so no shape is cut away.
            var bmp = Paint(g => layers.DrawInClip(g, new RectangleD(0, 0, 200, 200), 1f, Calc));
            Near(Color.Red, bmp, 50, 10);
            Is(Color.Yellow, At(bmp, 50, 150));
            Near(Color.Green, bmp, 170, 150);
            Near(Color.Purple, bmp, 30, 180);
            // The dashed edge has gaps; the hatch leaves the background white between its lines.
            var dashed = Enumerable.Range(12, 70).Select(x => At(bmp, x, 30)).ToList();
            Assert.Contains(dashed, c => Same(Color.Blue, c));
            Assert.Contains(dashed, c => Same(Color.White, c));
            // i % 20 and i / 20 walk a 20x20 block at x 115..134, y 25..44, well inside the
            // hatched rectangle.
            var hatched = Enumerable.Range(0, 400).Select(i => At(bmp, 115 + i % 20, 25 + i / 20)).ToList();
            Assert.Contains(hatched, c => Same(Color.Blue, c));
            Assert.Contains(hatched, c => Same(Color.White, c));
            // At y 85 the left sample is near white and the right one near black, so the red
            // channel must fall by more than 100 from left to right.
            Assert.True(At(bmp, 115, 85).R > At(bmp, 165, 85).R + 100);
            // Scans x 0..79, y 85..109. This area is left of the black gradient border at x 110,
            // so a black pixel there comes from the text at (10, 100).
            Assert.Contains(Enumerable.Range(0, 2000).Select(i => At(bmp, i % 80, 85 + i / 80)), c => Same(Color.Black, c));

            // The point (50, 11) is 1 unit from the red line at y 10 and inside the tolerance of
            // 2. The result lists owners, not shapes.
            Assert.Equal(new object[] { "line" }, layers.SelectObjects(new PointD(50, 11), 2, Calc).ToArray());
            // The rectangle x 25..175, y 125..175 reaches both the arc and the circle. The list is
            // sorted because only the set of owners is checked.
            Assert.Equal(new object[] { "arc", "circle" }, layers.SelectObjects(new RectangleD(25, 125, 150, 50), Calc).OrderBy(o => o).ToArray());
            // Only the hatch and gradient rectangles are returned, in the order they were added.
            // The arc also reaches into x 100..200 but rises above y 110 to 170.
            var inside = layers.SelectDrawShapes(new RectangleD(100, 0, 100, 110), true, Calc);
            Assert.Equal(new object[] { "hatch", "gradient" }, inside.Select(s => s.Owner).ToArray());

            // The first assertion proves no pixel already has this cyan, so the later count can
            // only come from the highlight.
            var keyBg = Color.FromArgb(255, 0, 255, 255);
            Assert.Equal(0, Count(bmp, c => Same(keyBg, c)));
            // The keyword is upper-case and the text reads "a key", yet the highlight appears.
            layers.MarkKeyword("KEY", keyBg);
            // A null clip draws every shape.
            bmp = Paint(g => layers.Draw(g, null, 1f, Calc));
            Assert.True(Count(bmp, c => Same(keyBg, c)) > 10);

            // Shapes sharing a dictionary share one entry for equal options.
            var dict = new DrawOptionDict();
            // Initialisers run in the order written, so the dictionary is set before the option is
            // assigned.
            var a = new LineShape { DrawOptionDict = dict, DrawOption = new LineDrawOption(Color.Red, 1, LineStyle.Solid) };
            var b = new LineShape { DrawOptionDict = dict, DrawOption = new LineDrawOption(Color.Red, 1, LineStyle.Solid) };
            var c2 = new LineShape { DrawOptionDict = dict, DrawOption = new LineDrawOption(Color.Red, 2, LineStyle.Solid) };
            // b now holds the instance stored for a, not the one passed in its initialiser.
            Assert.Same(a.DrawOption, b.DrawOption);
            // Ids count from 1 in order of first registration. Red width 1 gets 1 for both a and
            // b; width 2 is a new option and gets 2.
            Assert.Equal(new long[] { 1, 1, 2 }, new[] { a.DrawOptionId, b.DrawOptionId, c2.DrawOptionId });
        }

        /// <summary>
        /// Lays out a two-by-two table of text cells and checks where the rows and cells sit. It
        /// then draws each cell's text and its border lines and checks the pixels.
        /// </summary>
        [Fact]
        public void TableOfTextCellsLaysOutAndDraws()
        {
            var opt = TextOpt(Color.Black);
            // Every cell starts at the origin; only the layout moves it.
            TextRect Cell(string txt) => new TextRect(new TextDrawShape(new TextShape(new PointD(0, 0), txt, opt)));
            var rows = new[] { new[] { "Name", "Qty" }, new[] { "apple", "12" } }
                .Select(r => new RectRowData(r.Select(t => (RectObject)Cell(t)).ToList(), StringAlignment.Far)).ToList();
            // Cells in each row use StringAlignment.Far, and the rows in the column use
            // StringAlignment.Near.
            var table = new RectColData(rows.Cast<RectObject>().ToList(), StringAlignment.Near);
            // The right and bottom flags set here reach the cells; the drawing loop reads them
            // back from each cell.
            table.SetRectDrawOpt(BorderVisibilities.Right | BorderVisibilities.Bottom, null);

            // The first cell stays where it is; the others line up to its right and below it.
            var first = ((TextRect)rows[0].RectObjects[0]).Text.Bound.Expand(new System.Windows.Forms.Padding(1));
            // The precision 6 rounds both values to six decimals before comparing.
            Assert.Equal(first.Left, table.Bound.Left, 6);
            Assert.Equal(first.Top, table.Bound.Top, 6);
            // Moves the table's top-left corner to (20, 180); with y upward the table hangs down
            // from there.
            table.Translate(20 - table.Bound.Left, 180 - table.Bound.Top);
            var cells = new List<TextRect>();
            // The index checks below show the visit order: row by row, left to right within a row.
            table.VisitAll(r => { if (r is TextRect t) cells.Add(t); });
            Assert.Equal(4, cells.Count);
            Assert.Equal(20, cells[0].Bound.Left, 6);
            Assert.Equal(cells[0].Bound.Right, cells[1].Bound.Left, 6);
            // With y upward, the second row's top equals the first cell's bottom, so rows stack
            // downward.
            Assert.Equal(cells[0].Bound.Bottom, rows[1].Bound.Top, 6);
            Assert.Equal(cells[0].Bound.Left, cells[2].Bound.Left, 6);
            // The expected bound runs from x 20 over the widest row, down to the second row's
            // bottom. It is compared through ToString, so the formatted values must match.
            Assert.Equal(new RectangleD(20, rows[1].Bound.Bottom, rows.Max(r => r.Bound.Width), 180 - rows[1].Bound.Bottom).ToString(), table.Bound.ToString());

            // Each cell draws its text and the right and bottom edges its borders ask for.
            var layers = new AbstractDrawLayerList<Kind>(Calc);
            // One config object is reused; its flags are set from each cell just before that cell
            // is added.
            var border = new AbstractDrawLayerList<Kind>.CellLineDrawConfig
            {
                LineLayerKind = Kind.CoordLine,
                RightLineDrawOpt = new LineDrawOption(Color.Red, 1, LineStyle.Solid),
                BotLineDrawOpt = new LineDrawOption(Color.Red, 1, LineStyle.Solid),
            };
            foreach (var c in cells)
            {
                // The cell is the owner of its own text shape.
                layers.Add(c, Kind.CoordText, c.Text);
                border.ShouldDrawRightLine = c.BorderVisibilities.HasFlag(BorderVisibilities.Right);
                border.ShouldDrawBotLine = c.BorderVisibilities.HasFlag(BorderVisibilities.Bottom);
                var b = c.Bound;
                layers.AddCell(c, c, null, b.Left, b.Right, b.Top, b.Bottom, null, border);
            }
            var bmp = Paint(g => layers.Draw(g, null, 1f, Calc));
            var r0 = cells[0].Bound;
            // Cell 0's right edge is rounded to a pixel at half its height; Near allows a pixel
            // either way.
            Near(Color.Red, bmp, (int)Math.Round(r0.Right), (int)r0.CenterY);
            Near(Color.Red, bmp, (int)r0.CenterX, (int)Math.Round(r0.Bottom));
            foreach (var c in cells)
            {
                // Walks each cell's inner area row by row, with width and height truncated to
                // whole pixels, looking for a black text pixel.
                var b = c.InnerBound;
                Assert.Contains(Enumerable.Range(0, (int)b.Width * (int)b.Height)
                    .Select(i => At(bmp, (int)b.Left + i % (int)b.Width, (int)b.Bottom + i / (int)b.Width)), p => Same(Color.Black, p));
            }
        }

        /// <summary>
        /// Shows a PolyLineChartPanel in a 400x300 form and draws two series. It checks the
        /// computed axis ranges, the legend colours, both series inside the plot, and the black X
        /// axis line.
        /// </summary>
        [Fact]
        public void PolylineChartShowsAxesLinesAndLegendInAWindow()
        {
            using (var form = new System.Windows.Forms.Form { ClientSize = new Size(400, 300) })
            {
                var panel = new PolyLineChartPanel { Dock = System.Windows.Forms.DockStyle.Fill };
                form.Controls.Add(panel);
                // Shows the form before drawing, so the panel is already docked to the 400x300
                // client area.
                form.Show();
                // The 4x2 array holds one row per X value and one column per series. Series a is
                // 0, 10, 20, 30 and series b is 5, 15, 10, 40, at X values 0..3.
                panel.Draw("sales", 3, 1, 4, 10, new[] { "a", "b" }, new[] { TextOpt(Color.Red), TextOpt(Color.Blue) },
                    new double[,] { { 0, 5 }, { 10, 15 }, { 20, 10 }, { 30, 40 } }, new List<double> { 0, 1, 2, 3 });
                // Handles pending window messages before the axes are read and the panel is
                // captured.
                System.Windows.Forms.Application.DoEvents();
                // X covers 0..3 in 3 splits of at least 1, so the step is 1. Y goes up to 40 in 4
                // splits of at least 10, so the step is 10.
                Assert.Equal(new double[] { 0, 3, 1, 0, 40, 10 },
                    new[] { panel.XCoordOpt.MinCoord, panel.XCoordOpt.MaxCoord, panel.XCoordOpt.Step, panel.YCoordOpt.MinCoord, panel.YCoordOpt.MaxCoord, panel.YCoordOpt.Step });

                var bmp = new Bitmap(400, 300);
                // Bitmap rows here run downward, with no world flip.
                panel.DrawToBitmap(bmp, new Rectangle(0, 0, 400, 300));
                // Legend boxes sit right of the plot (which ends 100 px from the right) and step down by 20 px.
                Is(Color.Red, bmp.GetPixel(315, 15));
                Is(Color.Blue, bmp.GetPixel(315, 35));
                // The lines run inside the plot, above the X axis at the bottom padding of 40 px.
                var plot = Enumerable.Range(0, 250 * 200).Select(i => bmp.GetPixel(50 + i % 250, 30 + i / 250)).ToList();
                // The sampled block is x 50..299, y 30..229.
                Assert.Contains(plot, c => Same(Color.Red, c));
                Assert.Contains(plot, c => Same(Color.Blue, c));
                // Rows 259..261 straddle the X axis row, so black at x 100 and x 200 shows the
                // axis is drawn across the plot.
                Assert.All(new[] { 100, 200 }, x => Assert.Contains(new[] { 259, 260, 261 }.Select(y => bmp.GetPixel(x, y)), c => Same(Color.Black, c)));
            }
        }

        /// <summary>
        /// Corners go counter-clockwise with y upward, starting at (x, y), with side w.
        /// </summary>
        static Polygon Square(double x, double y, double w) =>
            new Polygon(new List<PointD> { new PointD(x, y), new PointD(x + w, y), new PointD(x + w, y + w), new PointD(x, y + w) });

        // One of each shape: line, polyline, arc, circle, two-line text, dimension, colour- and hatch-filled polygons.
        static List<AbstractDrawShape> ExportShapes()
        {
            // Shared by the polyline and the arc, so both export in blue.
            var blue = new LineDrawOption(Color.Blue, 1, LineStyle.Solid);
            // DashDot adds a third line style to the statistics, next to Solid and Dash.
            var dimOpt = new DimensionDrawOption
            {
                Kind = DimensionKind.Arrow, TextOffsetGear = 1,
                LineDrawOption = new LineDrawOption(Color.Purple, 1, LineStyle.DashDot), TextDrawOption = TextOpt(Color.Purple),
            };
            // Horizontal hatch lines export as green horizontal lines in both formats.
            var hatch = new HatchFillOption { Style = HatchStyle.Horizontal, Argb = new Argb(Color.Green) };
            // The order matters: tests use indices 3 and 6 and list one value per shape.
            return new List<AbstractDrawShape>
            {
                new LineDrawShape(new LineShape(new Line(0, 0, 100, 0), new LineDrawOption(Color.Red, 2, LineStyle.Dash))),
                new PolylineDrawShape(new PolylineShape(new Polyline(new List<PointD> { new PointD(0, 10), new PointD(50, 10), new PointD(50, 40) }), blue)),
                new ArcDrawShape(new ArcShape(new Arc(new PointD(50, 50), 10, 0, 90), blue)),
                new CircleDrawShape(new CircleShape(new Arc(new PointD(20, 80), 5), Fill(new ColorFillOption(Color.Yellow), Color.Black))),
                new TextDrawShape(new TextShape(new PointD(10, 120), "AB\nCD", TextOpt(Color.Black))),
                new DimensionDrawShape(new Dimension(new Line(0, 150, 100, 150), dimOpt)) { GeomCalc = Calc },
                new PolygonDrawShape(new PolygonShape(Square(60, 60, 40), Fill(new ColorFillOption(Color.Yellow), Color.Black))),
                new PolygonDrawShape(new PolygonShape(Square(110, 0, 40), Fill(hatch, Color.Black))),
            };
        }

        /// <summary>
        /// Collects statistics from the export shapes and builds the DXF header, line types, layer
        /// and text style from them. It writes the entities shifted 1000 in x, reads the file back
        /// and checks entity kinds, coordinates, colours, line types and styles.
        /// </summary>
        [Fact]
        public void ShapesExportToDxfAndReadBack()
        {
            var shapes = ExportShapes();
            // The singleton is also filled by the pen test, so Reset must come before
            // SaveDrawInfo.
            var stat = DrawInfoStatistics.Instance;
            stat.Reset();
            shapes.ForEach(s => s.SaveDrawInfo(stat));
            // Left 0 and bottom 0 come from the red line at the origin. Right 150 is the hatched
            // square's edge at 110 + 40.
            Assert.Equal(new double[] { 0, 0, 150 }, new[] { stat.ExtLeft, stat.ExtBot, stat.ExtRight });
            Assert.True(stat.ExtTop > 150);
            // Red gives Dash, blue and the black borders give Solid, and the dimension gives
            // DashDot.
            Assert.Equal(new[] { LineStyle.Solid, LineStyle.Dash, LineStyle.DashDot }.OrderBy(s => s), stat.LineStyleSet.OrderBy(s => s));
            Assert.Contains(Color.Green.ToArgb(), stat.ArgbSet);
            Assert.Equal(FontFamily.GenericSansSerif.Name, stat.FontNameSet.Single());
            // Only the two colour-filled shapes, the circle and the yellow square, are listed, in
            // add order; the hatched square is not.
            Assert.Equal(new[] { shapes[3], shapes[6] }, stat.FillDrawShapes.Select(p => p.Key));

            var ids = new DxfIdGenerator();
            var tables = new DxfTables();
            // Even entries stay positive and odd entries are negated. For example {a, b, c}
            // becomes {a, -b, c}, which marks dashes and gaps in the line type pattern.
            var ltypes = stat.LineStyleSet.ToDictionary(s => s, s => new DxfLType(s.ToString(), s.ToString())
                { Pattern = AbstractDrawShape.DefaultPenManager.GetOrgDashPattern(s).Select((v, i) => i % 2 == 0 ? v : -v).ToArray() });
            ltypes.Values.ToList().ForEach(tables.LTypes.Add);
            var layer = new DxfLayer { Name = "L1", ColorIndex = 7, LineStyle = "Solid" };
            tables.Layers.Add(layer);
            // The style takes its handle from the same generator the entities use later.
            var style = new DxfStyle { Name = "S1", FontName = stat.FontNameSet.Single(), Hdl = ids.NextId };
            tables.Styles.Add(style);
            // The drawing extents come straight from the statistics.
            var header = new DxfHeader { ACADVer = "AC1015", ExtMin = new DxfPoint3D(stat.ExtLeft, stat.ExtBot, 0), ExtMax = new DxfPoint3D(stat.ExtRight, stat.ExtTop, 0),
                LimMin = new DxfPoint3D(), LimMax = new DxfPoint3D(1000, 1000, 0) };

            var path = Path.GetTempFileName();
            var writer = new DxfWriter(path);
            // Writes the header, then the tables, then the entity section, then the EOF marker.
            header.Write(writer);
            tables.Write(writer);
            writer.WriteSectionStart("ENTITIES");
            // Every line style maps to its table entry and every font maps to S1.
            var info = new DxfWriterInfo(Calc, ids, writer) { DxfLTypeGetter = s => ltypes[s], DxfStyleGetter = f => style, HatchLinePeriod = 10 };
            // The translation applies only to the written coordinates; the final Bound check shows
            // the shapes keep their own.
            info.Matrix = new Matrix();
            info.Matrix.Translate(1000, 0);
            shapes.ForEach(s => s.ToDxf(info, layer));
            writer.WriteSectionEnd().WriteLine(0, "EOF", false);
            writer.Close();

            var doc = new DxfReader().Load(path);
            var es = doc.LayerDict["L1"].Entities;
            // Entities are read back grouped by layer name.
            var lines = es.OfType<DxfLine>().ToList();
            // 1 line, 2 polyline edges, 4 + 4 polygon edges and the horizontal hatch lines.
            Assert.True(lines.Count > 11);
            // The red line from 0 to 100 comes back from 1000 to 1100, with the line type named
            // after LineStyle.Dash.
            Assert.Equal((1000d, 1100d, "Dash"), (lines[0].P1.X, lines[0].P2.X, lines[0].LType.Name));
            Assert.Equal(Color.Red.ToArgb(), lines[0].Color.ToArgb());
            // The hatched square starts at x 110, so after the shift its green hatch lines start
            // at 1110 or later.
            Assert.Contains(lines, l => l.Color.ToArgb() == Color.Green.ToArgb() && l.P1.Y == l.P2.Y && l.P1.X >= 1110);
            var arc = es.OfType<DxfArc>().Single();
            // The translation moves only the centre, to 50 + 1000; radius and angles stay the
            // same.
            Assert.Equal((1050d, 10d, 0d, 90d), (arc.Center.X, arc.Radius, arc.StartAngle, arc.EndAngle));
            Assert.Equal((1020d, 5d), (es.OfType<DxfCircle>().Single().Center.X, es.OfType<DxfCircle>().Single().Radius));
            // The two-line text becomes one text entity per line.
            Assert.Equal(new[] { "AB", "CD" }, es.OfType<DxfText>().Select(t => t.Content));
            Assert.All(es.OfType<DxfText>(), t => Assert.Equal("S1", t.Style));
            Assert.Equal(0, shapes[0].Bound.Left);

            // Solids and dimensions are written but not read back: count them in the file.
            var starts = File.ReadAllLines(path).Select(l => l.Trim()).ToList();
            // Counts trimmed file lines that read exactly SOLID.
            Assert.Equal(1, starts.Count(l => l == "SOLID"));
            Assert.Equal(1, starts.Count(l => l == "DIMENSION"));
            File.Delete(path);
        }

        /// <summary>
        /// Writes the same shapes to an SFC DATA section with the 1000 shift. It first checks which
        /// shapes add composite-curve features, then loads the file and checks curves, lines,
        /// codes, the arc, the circle and the texts.
        /// </summary>
        [Fact]
        public void ShapesExportToSfcAndLoadBack()
        {
            var shapes = ExportShapes();
            var path = Path.GetTempFileName();
            var writer = new SfcWriter(path);
            writer.BeginSec("DATA");
            var info = new SfcWriterInfo(Calc, writer) { HatchLinePeriod = 10 };
            info.Matrix = new Matrix();
            info.Matrix.Translate(1000, 0);
            // Colour-filled circle and polygon become composite curves on layer 2, the rest goes on layer 1.
            Assert.Equal(new[] { 0, 0, 0, 1, 0, 0, 1, 0 }, shapes.Select(s => s.ToSfcCurveOrgFeatures(info, 2)));
            // Runs after the curve pass, so codes the curves took first come before the ones taken
            // here.
            shapes.ForEach(s => s.ToSfc(info, 1));
            writer.EndSec();
            writer.Close();

            var doc = new SfcDocument();
            doc.LoadFile(path);
            File.Delete(path);
            // Sorted by Id, so the circle's curve comes before the polygon's.
            var curves = doc.Data.TableEntities<SfcCcurveOrg>().Values.OrderBy(c => c.Id).ToList();
            Assert.Equal(new[] { typeof(SfcCircle), typeof(SfcPolyline) }, curves.Select(c => c.Features.Single().GetType()));
            // The four-corner square is written with five points.
            Assert.Equal(5, ((SfcPolyline)curves[1].Features[0]).X.Count);
            // Both curves carry colour 1 and flag 1.
            Assert.All(curves, c => Assert.Equal((1, 1), (c.Color, c.Flag)));

            var lines = doc.Data.EntitiesList<SfcLine>(1);
            // Predefined codes for red and the dash type; widths are scaled by 0.2, and 0.4 came after the curves' 0.2.
            Assert.Equal((2, SfcPredefinedLinetype.GetCodeFrom(DashStyle.Dash), SfcWidth.UserCodeStart + 1, 1000d, 1100d),
                (lines[0].ColorId, lines[0].LineTypeId, lines[0].LineWidthId, lines[0].Start_x, lines[0].End_x));
            // Asking for a colour already used returns its code. Purple, from the dimension at
            // index 5, was used before green, from the hatch at index 7.
            var green = info.GetColorCode(Color.Green);
            Assert.Equal(17, info.GetColorCode(Color.Purple));
            Assert.Equal(18, green);
            Assert.Contains(lines, l => l.ColorId == green && l.Start_y == l.End_y);
            // Blue has code 4 and black has code 1, the same black code the pen test checks.
            Assert.Equal(new[] { 4, 1, 1 }, doc.Data.EntitiesList<SfcPolyline>(1).Select(p => p.ColorId));
            var arc = doc.Data.EntitiesList<SfcArc>(1).Single();
            // The centre moves to 1050; the arc keeps blue's code 4.
            Assert.Equal((1050d, 10d, 0d, 90d, 4), (arc.CenterX, arc.Radius, arc.StartAngle, arc.EndAngle, arc.ColorId));
            Assert.Equal(5, doc.Data.EntitiesList<SfcCircle>(1).Single().Radius);
            var texts = doc.Data.EntitiesList<SfcText>(1);
            // The dimension adds a third text, the length of its 0..100 line.
            Assert.Equal(new[] { "AB", "CD", "100" }, texts.Select(t => t.Str));
            // Every text shares font code 1, the only font used.
            Assert.All(texts, t => Assert.Equal(1, t.FontId));
        }

        /// <summary>
        /// Covers owner rules in a layer list: selection needs an owner and selectability, empty
        /// text is skipped, CopyTo copies, removal goes by owner, and Add has a list overload. It
        /// also checks text placement inside a cell.
        /// </summary>
        [Fact]
        public void LayerListOwnersSelectionCopyAndRemoval()
        {
            var opt = new LineDrawOption(Color.Black, 1, LineStyle.Solid);
            var layers = new AbstractDrawLayerList<Kind>(Calc);
            layers.AddLine(null, Kind.CoordLine, 0, 0, 10, 0, opt, true, true);
            layers.AddLine("a", Kind.CoordLine, 0, 5, 10, 5, opt, true, true);
            layers.AddLine("a", Kind.ChartLine, 0, 8, 10, 8, opt);
            // Empty text returns null and adds no shape; the count stays 3.
            Assert.Null(layers.AddText("a", Kind.CoordText, "", new PointD(), TextOpt(Color.Black)));
            Assert.Equal(3, layers.GetShapeCount());

            // A shape without an owner, or one that is not selectable, selects nothing.
            Assert.Empty(layers.SelectObjects(new PointD(5, 0), 1, Calc));
            Assert.Empty(layers.SelectObjects(new PointD(5, 8), 1, Calc));
            Assert.Equal("a", layers.SelectObjects(new PointD(5, 5), 1, Calc).Single());
            // The kind filter leaves only the y = 8 chart line. It is returned even though point
            // selection skips it.
            Assert.Single(layers.SelectDrawShapes(new RectangleD(-1, 4, 12, 5), true, new List<Kind> { Kind.ChartLine }, Calc));

            var copy = new AbstractDrawLayerList<Kind>(Calc);
            // CopyTo leaves one of the three shapes out.
            layers.CopyTo(copy);
            Assert.Equal(2, copy.GetShapeCount());
            // Removes both shapes owned by "a", so the count drops from 3 to 1.
            layers.RemoveShapeOf("a");
            Assert.Equal(1, layers.GetShapeCount());
            Assert.Empty(layers.GetObjectDrawShapes("a"));
            // The list overload takes shapes without an owner, as the single-shape one does.
            layers.Add(null, Kind.ChartLine, new List<AbstractDrawShape> { new LineDrawShape(new LineShape(new Line(0, 9, 10, 9), opt)) });
            Assert.Equal(2, layers.GetShapeCount());

            // With padding 1 in a 0..100 by 0..20 cell, LineAligment Far sets x to 100 - 1 = 99
            // and Alignment Center sets y to the middle, 10.
            var pos = layers.CalcTextPos(0, 100, 0, 20, new TextDrawOption { LineAligment = StringAlignment.Far, Alignment = StringAlignment.Center },
                new System.Windows.Forms.Padding(1));
            Assert.Equal((99d, 10d), (pos.X, pos.Y));
        }

        /// <summary>
        /// Checks number rules: pen widths and dash lengths under a scale, axis step rounding, SFC
        /// code allocation, and which shapes the statistics skip.
        /// </summary>
        [Fact]
        public void PenScaleAxisStepAndExportCodeRules()
        {
            // Widths and dash lengths are divided by the scale; widths under 1 count as 1.
            var pens = new PenManager();
            // Width 4 at scale 2 gives 2.
            var dash = pens.Make(2, Color.Red, LineStyle.Dash, 4);
            Assert.Equal(2f, dash.Width);
            Assert.Equal(new[] { 6f, 2.5f }, pens.GetDashPattern(2, LineStyle.Dash, 2));
            // Width 0.3 counts as 1, so at scale 2 it becomes 0.5.
            Assert.Equal(0.5f, pens.Make(2, Color.Red, LineStyle.Dot, 0.3f).Width);
            // A width of 0 is not raised to 1; it stays 0.
            Assert.Equal(0f, pens.Make(2, Color.Red, LineStyle.Solid, 0).Width);

            // The step is rounded up to a multiple of minStep and the ends snap to it.
            var x = new XCoordOption();
            // 7 / 3 is about 2.33, rounded up to a multiple of 1 gives 3. Three steps then end at
            // 9.
            x.Update(3, 1, 0, 7);
            Assert.Equal((0d, 9d, 3d, 3), (x.MinCoord, x.MaxCoord, x.Step, x.SplitCount));
            // 12 / 10 = 1.2 rounds up to the minimum step 5. Three steps cover 12 and end at 15.
            x.Update(10, 5, 0, 12);
            Assert.Equal(new[] { "0", "5", "10", "15" }, x.GenerateCoords().Select(c => c.XDescription));

            // Fonts are numbered from 1 in order of first use; no name gives -1.
            var info = new SfcWriterInfo(Calc, null);
            // Code lookups need no writer, so the info is built with null.
            Assert.Equal(new[] { 1, 2, 1, -1 }, new[] { "A", "B", "A", "" }.Select(info.GetTextFontCode));
            // Black has code 1. Olive and Navy get 17 and 18 in order of first use, and Olive
            // asked again keeps 17.
            Assert.Equal(new[] { 1, 17, 18, 17 }, new[] { Color.Black, Color.Olive, Color.Navy, Color.Olive }.Select(info.GetColorCode));
            // Asking for 2.5 again returns the code it got first.
            Assert.Equal(new[] { 5, 11, 5 }, new[] { 2.5, 3, 2.5 }.Select(info.GetLineWidthCode));

            // A shape with a negative export layer kind is left out of the statistics.
            var stat = DrawInfoStatistics.Instance;
            stat.Reset();
            // Dot would appear in LineStyleSet if this shape were counted.
            new LineDrawShape(new LineShape(new Line(0, 0, 5, 5), new LineDrawOption(Color.Red, 1, LineStyle.Dot))) { ExportLayerKind = -1 }.SaveDrawInfo(stat);
            Assert.Empty(stat.LineStyleSet);
            // After Reset with nothing added, left stays greater than right.
            Assert.True(stat.ExtLeft > stat.ExtRight);
        }

        /// <summary>
        /// With LineStyleEnabled off, a line, a polyline, a polygon and a rectangle all set to dash
        /// draw solid. This holds through both Draw and DrawInClip.
        /// </summary>
        [Fact]
        public void LineStyleDisabledDrawsDashedLinesSolid()
        {
            var dash = new LineDrawOption(Color.Blue, 1, LineStyle.Dash);
            var layers = new AbstractDrawLayerList<Kind>(Calc) { LineStyleEnabled = false };
            layers.AddLine("line", Kind.CoordLine, 10, 10, 190, 10, dash);
            layers.AddPolyline("poly", Kind.ChartLine, new Polyline(new List<PointD> { new PointD(10, 40), new PointD(190, 40) }), dash, false, false);
            var polygon = new Polygon(new List<PointD> { new PointD(10, 70), new PointD(190, 70), new PointD(190, 90), new PointD(10, 90) });
            layers.Add("polygon", Kind.ChartLine, new PolygonDrawShape(new PolygonShape(polygon, new SurfaceDrawOption { LineDrawOption = dash })));
            layers.AddRect("rect", Kind.SymbleSurface, new RectangleD(10, 120, 180, 20), new SurfaceDrawOption { LineDrawOption = dash }, false, false, false, true);
            var clip = new RectangleD(0, 0, 200, 200);
            foreach (var draw in new Action<Graphics>[] { g => layers.Draw(g, clip, 1f, Calc), g => layers.DrawInClip(g, clip, 1f, Calc) })
            {
                var bmp = Paint(draw);
                // Rows y 10, 40, 70 and 120 are the bottom edges, checked over x 20..179.
                Assert.All(new[] { 10, 40, 70, 120 }, y => Assert.All(Enumerable.Range(20, 160), x => Is(Color.Blue, At(bmp, x, y))));
            }
        }

        /// <summary>
        /// LineArgb and LineWidth set on a shape override the colour and width in its option, for
        /// both a polygon and a rectangle.
        /// </summary>
        [Fact]
        public void DashedPolygonAndRectTakeTheShapesColourAndWidth()
        {
            var dash = new SurfaceDrawOption { LineDrawOption = new LineDrawOption(Color.Blue, 1, LineStyle.Dash) };
            var shapes = new AbstractDrawShape[]
            {
                new PolygonDrawShape(new PolygonShape(Square(20, 20, 60), dash)),
                new RectangleDDrawShape(new RectangleDShape { Rect = new RectangleD(110, 20, 60, 60), DrawOption = dash }),
            };
            // Each shape is drawn once, after setting red at width 5 in place of blue at width 1.
            var bmp = Paint(g => shapes.ToList().ForEach(s => { s.LineArgb = new Argb(Color.Red); s.LineWidth = 5; s.DrawInClip(g, null, 1f, Calc); }));
            // Dashes 1 px inside the bottom edges show the width of 5.
            foreach (var x0 in new[] { 25, 115 })
            {
                // A 5-unit pen centred on the edge at y 20 reaches about 17.5..22.5, so row 21
                // turns red only if the width of 5 is used.
                var row = Enumerable.Range(x0, 50).Select(x => At(bmp, x, 21)).ToList();
                Assert.Contains(row, c => Same(Color.Red, c));
                Assert.DoesNotContain(row, c => Same(Color.Blue, c));
            }
        }

        /// <summary>
        /// Draws a chart whose minimums stay above 0 and checks that no Y label touches the left
        /// edge. It also checks where the Y name, the X name and the lime title land.
        /// </summary>
        [Fact]
        public void ChartLabelsAndAxisNamesStayOnThePanel()
        {
            using (var form = new System.Windows.Forms.Form { ClientSize = new Size(400, 300) })
            {
                var panel = new PolyLineChartPanel { Dock = System.Windows.Forms.DockStyle.Fill };
                form.Controls.Add(panel);
                form.Show();
                // Both ranges start above 0 and keep their minimums, so the axes are clamped to them.
                panel.XCoordOpt.MinCoordAdjuster = panel.YCoordOpt.MinCoordAdjuster = c => c;
                // Lime makes the title's pixels stand apart from the dark labels.
                panel.ChartNameDrawOpt.Color = Color.Lime;
                panel.Draw("Title", 3, 1, 3, 10, new[] { "a" }, new[] { TextOpt(Color.Red) },
                    new double[,] { { 20 }, { 30 }, { 40 }, { 50 } }, new List<double> { 10, 11, 12, 13 });
                // Handles pending window messages before the panel is captured.
                System.Windows.Forms.Application.DoEvents();
                var bmp = new Bitmap(400, 300);
                panel.DrawToBitmap(bmp, new Rectangle(0, 0, 400, 300));
                // Catches black and other dark text; R and G must both be under 128.
                bool Dark(Color c) => c.R < 128 && c.G < 128;
                // No Y label is cut at the left edge.
                Assert.DoesNotContain(Enumerable.Range(0, 300).Select(y => bmp.GetPixel(0, y)), Dark);
                // The Y name sits above the top of the Y axis, the X name right of the X axis's end.
                Assert.Contains(Enumerable.Range(0, 60 * 18).Select(i => bmp.GetPixel(30 + i % 60, i / 60)), Dark);
                // Covers x 305..384, y 262..291.
                Assert.Contains(Enumerable.Range(0, 80 * 30).Select(i => bmp.GetPixel(305 + i % 80, 262 + i / 80)), Dark);
                // The title sits below the X axis.
                Assert.Contains(Enumerable.Range(0, 400 * 40).Select(i => bmp.GetPixel(i % 400, 260 + i / 400)), c => c.G > 200 && c.R < 100 && c.B < 100);
            }
        }

        /// <summary>
        /// A colour-filled circle exports one CIRCLE and one HATCH entity, and the yellow true
        /// colour appears from the HATCH onward.
        /// </summary>
        [Fact]
        public void FilledCircleExportsItsFillToDxf()
        {
            var path = Path.GetTempFileName();
            var writer = new DxfWriter(path);
            var info = new DxfWriterInfo(Calc, new DxfIdGenerator(), writer) { DxfLTypeGetter = s => new DxfLType(s.ToString()) };
            var circle = new CircleDrawShape(new CircleShape(new Arc(new PointD(20, 80), 5), Fill(new ColorFillOption(Color.Yellow), Color.Black)));
            circle.ToDxf(info, new DxfLayer { Name = "L1" });
            writer.Close();
            var lines = File.ReadAllLines(path).Select(l => l.Trim()).ToList();
            File.Delete(path);
            // Counts trimmed file lines that read exactly CIRCLE.
            Assert.Equal(1, lines.Count(l => l == "CIRCLE"));
            Assert.Equal(1, lines.Count(l => l == "HATCH"));
            Assert.Contains(DxfColor.ToTrueColor(Color.Yellow).ToString(), lines.SkipWhile(l => l != "HATCH"));
        }

        /// <summary>
        /// Checks that Clone copies body and decoration, distance to the nearest rectangle side,
        /// text placement in a Rectangle cell, and when a DrawOptionDict reports data.
        /// </summary>
        [Fact]
        public void CloneDistanceCellTextAndOptionDictAsWorkedOut()
        {
            var opt = new LineDrawOption(Color.Black, 1, LineStyle.Solid);
            var comp = new CompositeDrawShape();
            comp.AddToBody(new LineDrawShape(new LineShape(new Line(0, 0, 10, 0), opt)));
            comp.AddToDecoration(new LineDrawShape(new LineShape(new Line(0, 5, 10, 5), opt)));
            var copy = (CompositeDrawShape)comp.Clone();
            // The original keeps its lists, and the copy has one body and one decoration shape.
            Assert.Equal((1, 1, 1, 1), (comp.Body.Count, comp.Decoration.Count, copy.Body.Count, copy.Decoration.Count));

            // The distance is to the nearest side, not to the side lines taken on each axis apart.
            var rect = new RectangleDDrawShape(new RectangleDShape(new RectangleD(0, 0, 10, 10), new SurfaceDrawOption()));
            // (4, 20) is 10 above the top side at y 10.
            Assert.Equal(10, rect.CalcDistanceTo(new PointD(4, 20), Calc), 6);
            // (100, 0) is 90 right of the side at x 10.
            Assert.Equal(90, rect.CalcDistanceTo(new PointD(100, 0), Calc), 6);

            // A Rectangle cell places its text as the x1..y2 overload does.
            var layers = new AbstractDrawLayerList<Kind>(Calc);
            var cnf = new AbstractDrawLayerList<Kind>.CellTextDrawConfig { TextDrawOpt = TextOpt(Color.Black) };
            var cell = new Rectangle(0, 0, 100, 20);
            var near = layers.AddText("a", "a", cell, cnf).TextShape.Pos;
            var far = layers.AddText("a", "a", cell, cnf.NewTextAlignment(StringAlignment.Far, StringAlignment.Far)).TextShape.Pos;
            // With padding 1 in 0..100 by 0..20, Near gives (1, 1) and Far, Far gives (100 - 1, 20
            // - 1).
            Assert.Equal((1d, 1d, 99d, 19d), (near.X, near.Y, far.X, far.Y));

            var dict = new DrawOptionDict();
            // Stays false until the first option is registered.
            Assert.False(dict.ExistData);
            dict.GetTextDrawOption(TextOpt(Color.Black), out _);
            Assert.True(dict.ExistData);
        }

        /// <summary>
        /// Checks that text bounds follow Scale, that FixHeight sets the drawn height, and that the
        /// keyword highlight follows a Transform. It also checks that overlap searches follow
        /// RemoveRange and Clear.
        /// </summary>
        [Fact]
        public void CachedBoundsHighlightAndSearchIndexFollowChanges()
        {
            var text = new TextShape(new PointD(10, 10), "Hello", new TextDrawOption(Color.Black, new Font(FontFamily.GenericSansSerif, 10f)));
            // The bound's left edge is the text position's x.
            Assert.Equal(10, text.Bound.Left, 6);
            // Scaling by 2 doubles both the position and the font size, giving the same bound as
            // 20 pt text at (20, 20).
            text.Scale(2);
            var fresh = new TextShape(new PointD(20, 20), "Hello", new TextDrawOption(Color.Black, new Font(FontFamily.GenericSansSerif, 20f)));
            Assert.Equal(fresh.Bound.ToString(), text.Bound.ToString());
            // A fixed height draws the small font as high as the large one.
            var fixedHigh = new TextShape(new PointD(20, 20), "Hello", new TextDrawOption(Color.Black, new Font(FontFamily.GenericSansSerif, 10f)))
                { FixHeight = Util.CalcTextLineHeight("Hello", fresh.DrawOption.Font) };
            // The heights must agree to three decimals.
            Assert.Equal(fresh.TextPath.GetBounds().Height, fixedHigh.TextPath.GetBounds().Height, 3);

            // The keyword highlight moves with the text.
            var keyBg = Color.FromArgb(255, 0, 255, 255);
            var shape = new TextDrawShape(new TextShape(new PointD(10, 10), "a key", TextOpt(Color.Black))) { KeywordBgColor = keyBg, Keyword = "key" };
            // Drawn once before the move, so anything drawing prepares exists when Transform runs.
            Paint(g => shape.DrawInClip(g, null, 1f, Calc));
            var move = new Matrix();
            move.Translate(100, 100);
            shape.Transform(move);
            var bmp = Paint(g => shape.DrawInClip(g, null, 1f, Calc));
            // Counts key-coloured pixels in the 100x100 world block at (x0, y0).
            int Highlit(int x0, int y0) => Enumerable.Range(0, 100 * 100).Count(i => Same(keyBg, At(bmp, x0 + i % 100, y0 + i / 100)));
            Assert.Equal(0, Highlit(0, 0));
            Assert.True(Highlit(100, 100) > 10);

            // Searches after RemoveRange and Clear see the list as it now is.
            var list = new AbstractDrawShapeList(Calc);
            // Vertical lines at x 0, 5000 and 9000, created with a null option.
            list.AddRange(new[] { 0, 5000, 9000 }.Select(x => (AbstractDrawShape)new LineDrawShape(new LineShape(new Line(x, 0, x, 10), null))));
            // Makes a 2 by 12 box around the line at x.
            RectangleD Around(double x) => new RectangleD(x - 1, -1, 2, 12);
            Assert.Single(list.GetOverlappedWith(Around(0), true));
            list.RemoveRange(0, 1);
            // After the first shape is removed, the box at 5000 finds that line, not a shifted
            // index.
            Assert.Equal(5000, ((LineDrawShape)list.GetOverlappedWith(Around(5000), true).Single()).LineShape.Line.P1.X);
            Assert.Single(list.GetOverlappedWith(Around(9000), true));
            list.Clear();
            // After Clear, the box at 5000 finds nothing.
            Assert.Empty(list.GetOverlappedWith(Around(5000), true));
        }

        /// <summary>
        /// Checks that an axis minimum goes through MinCoordAdjuster: by default it drops to 0, and
        /// a custom adjuster can replace it.
        /// </summary>
        [Fact]
        public void AxisMinimumGoesThroughMinCoordAdjuster()
        {
            // The default adjuster takes the minimum down to 0.
            var x = new XCoordOption();
            // Range 5..10 starts at 0; 10 / 2 gives step 5 and ends at 10.
            x.Update(2, 1, 5, 10);
            Assert.Equal((0d, 10d, 5d), (x.MinCoord, x.MaxCoord, x.Step));
            Assert.Equal(new[] { "0", "5", "10" }, x.GenerateCoords().Select(c => c.XDescription));
            x.MinCoordAdjuster = c => -100;
            x.Update(2, 1, 5, 10);
            // Range -100..10 is 110 wide; 110 / 2 gives 55, and 2 × 55 ends at 10.
            Assert.Equal((-100d, 10d, 55d), (x.MinCoord, x.MaxCoord, x.Step));
        }

        [Fact]
        public void RoundedAxisStepGivesTheTicksUpToTheAxisEnd()
        {
            // X 1..5 in 4 splits of at least 1 rounds to steps of 2 over 0..6; Y 5..50 in 4 splits
            // of at least 10 to steps of 20 over 0..60.
            var panel = new PolyLineChartPanel();
            // The four numbers are the X split count and minimum step, then the Y split count and
            // minimum step, as the comment above traces.
            panel.Draw("Monthly", 4, 1, 4, 10, new[] { "a" }, new[] { TextOpt(Color.Red) },
                new double[,] { { 5 }, { 20 }, { 30 }, { 40 }, { 50 } }, new List<double> { 1, 2, 3, 4, 5 });
            Assert.Equal(new[] { "0", "2", "4", "6" }, panel.XCoordOpt.GenerateCoords().Select(c => c.XDescription));
            // 50 / 4 = 12.5 rounds up to 20, so three steps reach 60.
            Assert.Equal(new[] { 0d, 20, 40, 60 }, panel.YCoordOpt.GenerateCoords().Select(c => c.Y));
            // With no rounding the split count stays as asked.
            panel.YCoordOpt.Update(5, 10, 0, 50);
            // 50 / 5 = 10 is already a multiple of 10, so the step stays 10 in 5 splits.
            Assert.Equal((0d, 50d, 10d, 5), (panel.YCoordOpt.MinCoord, panel.YCoordOpt.MaxCoord, panel.YCoordOpt.Step, panel.YCoordOpt.SplitCount));
        }
}
}

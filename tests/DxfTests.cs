/*
 * Tests a DXF library end to end. A hand-written text DXF and a file produced through DxfWriter
 * are both read with DxfReader and checked by the shared AssertDoc, so the two paths must agree on
 * header values, line types, styles, layer membership and entity order. Other tests cover the
 * refusal of a binary file, header variables that must not overwrite one another, and the
 * colour-index palette. Three colour-picking controls are driven inside real shown windows, where
 * a Shown handler runs the clicks and keeps any failure in driveError for the test thread to
 * rethrow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using DXFLib;
using DXFLib.Entity;
using DXFLib.Header;
using DXFLib.Table;
using Xunit;

namespace Tests
{
    public class DxfTests
    {
        /// <summary>
        /// Both the Shift-JIS file and the writer's output carry this non-ASCII layer name, and
        /// AssertDoc looks the layer up under it, so the name has to survive each encode and decode
        /// unchanged.
        /// </summary>
        const string LayerName = "レイヤ1";

        /// <summary>
        /// A fresh Guid per call gives each test its own file in the temp folder, so no two calls
        /// return the same path.
        /// </summary>
        static string TempDxf() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dxf");

        // What both the hand-written file and the DxfWriter's file hold.
        static void AssertDoc(DxfDoc doc, string styleHdl, string mtext)
        {
            // Both sources are checked against the same expectations, so they must read back
            // identically. Only the style handle and the MTEXT string differ: "1F" and "ABCDEF"
            // for the hand-written file, and "1" and a 553-character string for the written one.
            Assert.Equal("AC1015", doc.Header.ACADVer);
            Assert.Equal(100, doc.Header.ExtMax.X);
            // The dash pattern comes back as single-precision values, in the order of its 49
            // groups.
            Assert.Equal(new[] { 0.5f, -0.25f }, doc.LTypeDict["Dashed"].Pattern);
            Assert.Equal((0.8, styleHdl), (doc.StyleDict["ST"].WidthFactor, doc.StyleDict["ST"].Hdl));
            var layer = doc.LayerDict[LayerName];
            var es = layer.Entities;
            // Entities keep file order, and the list holds exactly these seven types. The SOLID
            // that opens the hand-written ENTITIES section is absent from the layer, and so are
            // the SOLID, DIMENSION and three HATCH entities the writer emits.
            Assert.Equal(new[] { typeof(DxfLine), typeof(DxfCircle), typeof(DxfArc), typeof(DxfLWPolyline), typeof(DxfText), typeof(DxfMText), typeof(DxfMLine) },
                es.Select(e => e.GetType()));
            // Each entity's Layer is the very object found in the dictionary, not a separate
            // instance that merely has an equal name.
            Assert.All(es, e => Assert.Same(layer, e.Layer));
            var line = (DxfLine)es[0];
            Assert.Same(doc.LTypeDict["Dashed"], line.LType);
            Assert.Equal(4, line.P2.Y);
            // Group 62 value 1 picks red from the palette. Comparing ToArgb values ignores how
            // each Color was created, such as whether it carries a known-colour name.
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), line.Color.ToArgb());    // by index
            // The circle has no 62 group and no ColorIndex, so its colour falls back to the
            // layer's index 3, which gives pure green.
            Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), es[1].Color.ToArgb());   // by layer (3)
            Assert.Equal(7, ((DxfCircle)es[1]).Radius);
            var arc = (DxfArc)es[2];
            // The 420 value 1193046 is 0x123456, and the colour is expected back with a full alpha
            // byte as 0xFF123456. That value exceeds int.MaxValue, so it needs the unchecked cast
            // to compare with ToArgb.
            Assert.Equal(unchecked((int)0xFF123456), arc.Color.ToArgb());             // true colour
            Assert.Equal(80, arc.EndAngle);
            var pl = (DxfLWPolyline)es[3];
            // Group 70 value 1 reads as FlagType.Closed. The vertices come from the repeated 10/20
            // pairs, so the second vertex has Y 5.
            Assert.Equal((DxfLWPolyline.FlagType.Closed, 5d), (pl.Flag, pl.Vertexes[1].Y));
            var text = (DxfText)es[4];
            // Group 72 fills HAlign, group 73 fills VAlign, and group 7 names the style as a plain
            // string.
            Assert.Equal(("Hello", "ST", 1, 2, 2.5), (text.Content, text.Style, text.HAlign, text.VAlign, text.Height));
            // FullContent joins every 3 group with the final 1 group in file order, so AB, CD and
            // EF give ABCDEF.
            Assert.Equal(mtext, ((DxfMText)es[5]).FullContent);
            var mline = (DxfMLine)es[6];
            // Group 71 gives the flag. The two vertices match the two 11/21/31 triples, X 0 then
            // 9, so the 10/20/30 point is not counted among them.
            Assert.Equal(3, mline.Flag);
            Assert.Equal(new[] { 0d, 9d }, mline.Vertexes.Select(v => v.X));
        }

        [Fact]
        public void ReaderLoadsTextDxf()
        {
            // Each code and each value sits on its own line, joined with bare line feeds. The
            // header sets version and extent. The tables define one line type, one layer with
            // colour 3 and one style with handle 1F. The entities section then lists one of each
            // kind in the order AssertDoc expects, preceded by a SOLID that AssertDoc must not
            // find in the layer.
            var dxf = string.Join("\n",
                "0", "SECTION", "2", "HEADER", "9", "$ACADVER", "1", "AC1015", "9", "$EXTMAX", "10", "100", "20", "50", "30", "0", "0", "ENDSEC",
                "0", "SECTION", "2", "TABLES",
                "0", "TABLE", "2", "LTYPE", "70", "1", "0", "LTYPE", "2", "Dashed", "70", "64", "3", "Dashed", "72", "65", "73", "2", "40", "0.75", "49", "0.5", "49", "-0.25", "0", "ENDTAB",
                "0", "TABLE", "2", "LAYER", "70", "1", "0", "LAYER", "2", LayerName, "70", "64", "62", "3", "6", "Continuous", "0", "ENDTAB",
                "0", "TABLE", "2", "STYLE", "70", "1", "0", "STYLE", "5", "1F", "2", "ST", "70", "0", "41", "0.8", "3", "txt", "0", "ENDTAB",
                "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES",
                "0", "SOLID", "8", LayerName, "10", "0", "20", "0", "11", "1", "21", "0", "12", "0", "22", "1", "13", "1", "23", "1",
                "0", "LINE", "8", LayerName, "6", "Dashed", "62", "1", "10", "1", "20", "2", "30", "0", "11", "3", "21", "4", "31", "0",
                "0", "CIRCLE", "8", LayerName, "10", "5", "20", "6", "30", "0", "40", "7",
                "0", "ARC", "8", LayerName, "420", "1193046", "10", "0", "20", "0", "30", "0", "40", "2", "50", "10", "51", "80",
                "0", "LWPOLYLINE", "8", LayerName, "90", "2", "70", "1", "10", "0", "20", "0", "10", "5", "20", "5",
                "0", "TEXT", "8", LayerName, "10", "1", "20", "1", "40", "2.5", "7", "ST", "72", "1", "73", "2", "1", "Hello",
                "0", "MTEXT", "8", LayerName, "10", "1", "20", "1", "40", "2.5", "3", "AB", "3", "CD", "1", "EF",
                "0", "MLINE", "8", LayerName, "71", "3", "72", "2", "10", "0", "20", "0", "30", "0", "11", "0", "21", "0", "31", "0", "11", "9", "21", "0", "31", "0",
                "0", "ENDSEC", "0", "EOF");
            var path = TempDxf();
            // The file is written in Shift-JIS, so the reader has to decode the layer name from
            // that encoding for the layer lookup to succeed.
            File.WriteAllText(path, dxf, Encoding.GetEncoding("SJIS"));
            // The style handle comes from the STYLE's group 5, and the MTEXT content from its 3, 3
            // and 1 groups.
            AssertDoc(new DxfReader().Load(path), "1F", "ABCDEF");
        }

        [Fact]
        public void ReaderRefusesBinaryDxf()
        {
            var path = TempDxf();
            // Only the binary sentinel line and a few bytes are written, so the reader has to
            // recognise the binary form from the start of the file alone.
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes("AutoCAD Binary DXF\r\n\x1a\0\0\0"));
            // Assert.Throws matches the exact type, so Load must throw Exception itself rather
            // than a subclass.
            var ex = Assert.Throws<Exception>(() => new DxfReader().Load(path));
            // The expected message is built from the library's own resource, formatted with the
            // file path as argument 0. The check therefore follows whatever wording the resource
            // holds.
            var res = new ResourceManager("DXFLib.DxfRes", typeof(DxfReader).Assembly).GetString("ErrorBinnaryDxfNotSupported");
            Assert.Equal(string.Format(res, path), ex.Message);
        }

        [Fact]
        public void WrittenDxfReadsBack()
        {
            // The generator is shared. The style takes the first id, which reads back as "1", and
            // the three hatches take the next ones in declaration order.
            var ids = new DxfIdGenerator();
            var tables = new DxfTables();
            var dashed = new DxfLType("Dashed", "Dashed") { Pattern = new[] { 0.5f, -0.25f } };
            tables.LTypes.Add(dashed);
            // ColorIndex 3 is the colour the circle inherits, and Continuous is the layer's line
            // type name.
            var layer = new DxfLayer { Name = LayerName, ColorIndex = 3, LineStyle = "Continuous" };
            tables.Layers.Add(layer);
            var style = new DxfStyle { Name = "ST", WidthFactor = 0.8, Hdl = ids.NextId };
            tables.Styles.Add(style);
            var header = new DxfHeader { ACADVer = "AC1015", ExtMin = new DxfPoint3D(), ExtMax = new DxfPoint3D(100, 50, 0), LimMin = new DxfPoint3D(), LimMax = new DxfPoint3D(100, 50, 0) };
            // 300 x, 250 y and END make 553 characters. The reader's FullContent has to equal the
            // whole string, with END last, however the writer splits a long MTEXT.
            var mtext = new string('x', 300) + new string('y', 250) + "END";
            // Two edge boundaries, a line and an arc, for the pattern-filled hatch.
            var edges = new List<DxfHatchBoundary> {
                new DxfHatchBoundaryEdgeLine { SeedPos = new DxfPoint2D(0, 0), EndPos = new DxfPoint2D(1, 0) },
                new DxfHatchBoundaryEdgeArc { Center = new DxfPoint2D(0, 0), Radius = 1, EndAngle = 90 } };
            // One closed three-vertex polyline path, shared by the solid-colour and gradient
            // hatches.
            var square = new List<DxfHatchBoundary> { new DxfHatchBoundaryPolyline { Closed = true, Vertexes = { new DxfPoint2D(0, 0), new DxfPoint2D(1, 0), new DxfPoint2D(1, 1) } } };
            // The first seven entities mirror the hand-written file. The last five are kinds
            // AssertDoc expects to be left out of the layer, so they are checked in the raw file
            // afterwards.
            var entities = new DxfEntity[] {
                new DxfLine { Layer = layer, LType = dashed, ColorIndex = 1, P1 = new DxfPoint3D(1, 2, 0), P2 = new DxfPoint3D(3, 4, 0) },
                new DxfCircle { Layer = layer, Center = new DxfPoint3D(5, 6, 0), Radius = 7 },
                new DxfArc { Layer = layer, TrueColor = 0x123456, Radius = 2, StartAngle = 10, EndAngle = 80 },
                new DxfLWPolyline { Layer = layer, Flag = DxfLWPolyline.FlagType.Closed, Vertexes = { new DxfPoint3D(0, 0, 0), new DxfPoint3D(5, 5, 0) } },
                new DxfText { Layer = layer, FirstAlignmentPos = new DxfPoint3D(1, 1, 0), Content = "Hello", Style = "ST", HAlign = 1, VAlign = 2, Height = 2.5 },
                new DxfMText { Layer = layer, Content = mtext, Style = "ST", Height = 2.5 },
                new DxfMLine { Layer = layer, Flag = 3, Vertexes = { new DxfPoint3D(0, 0, 0), new DxfPoint3D(9, 0, 0) } },
                new DxfSolid2D { Layer = layer, ColorIndex = 5, P1 = new DxfPoint2D(1, 0), P2 = new DxfPoint2D(0, 1), P3 = new DxfPoint2D(1, 1) },
                new DxfAlignedDimension { Layer = layer, DefPos = new DxfPoint3D(), DimType = DxfDimType.Aligned, DimValue = 12.5 },
                new DxfHatchFillPattern { Layer = layer, Hdl = ids.NextId, HatchName = "ANSI31", HatchPatternType = DxfHatch.HatchPatternTypeType.PreDefined,
                    HatchStyle = DxfHatch.HatchStyleType.OuterArea, Boundaries = edges },
                new DxfHatchFillColor { Layer = layer, Hdl = ids.NextId, ColorIndex = 4, Boundaries = square },
                new DxfHatchFillGradation { Layer = layer, Hdl = ids.NextId, Color1 = Color.Red, Color2 = Color.Blue, Boundaries = square },
            };

            var path = TempDxf();
            // Written and read back where the decimal separator is a comma.
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE, 0.8 would print as 0,8 in the current culture. The read-back values and
            // the raw 2.5 below only match if the writer and reader format and parse numbers
            // independently of that culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The finally block restores the culture even when an assertion fails, so later tests
            // run under the original one.
            try
            {
                var writer = new DxfWriter(path);
                header.Write(writer);
                tables.Write(writer);
                writer.WriteSectionStart("ENTITIES");
                foreach (var e in entities) e.Write(writer);
                writer.WriteSectionEnd();
                writer.Close();

                var doc = new DxfReader().Load(path);
                // The style handle reads back as "1", the first id the generator handed out.
                AssertDoc(doc, "1", mtext);
                // An aligned text also gives the point it is aligned to (11/21), its position unless set.
                var aligned = ((DxfText)doc.LayerDict[LayerName].Entities[4]).SecondAlignmentPos;
                Assert.Equal((1d, 1d), (aligned.X, aligned.Y));
            }
            finally { CultureInfo.CurrentCulture = culture; }

            // The kinds the reader skips: one entity start each, and one 93 per boundary path.
            var lines = File.ReadAllLines(path).Select(l => l.Trim()).ToArray();
            // Lines are paired as code and value. int.Parse runs on every even line, so any line
            // out of step would throw here, and an odd last line is dropped by the integer
            // division.
            var pairs = Enumerable.Range(0, lines.Length / 2).Select(i => (code: int.Parse(lines[2 * i]), val: lines[2 * i + 1])).ToList();
            // Skipping to the pair whose value is ENTITIES leaves out the header and tables. That
            // pair itself has code 2, so the first start kept is LINE, and the closing ENDSEC and
            // EOF come last.
            var starts = pairs.SkipWhile(p => p.val != "ENTITIES").Where(p => p.code == 0).Select(p => p.val);
            // In array order, DxfSolid2D writes SOLID, DxfAlignedDimension writes DIMENSION, and
            // each of the three hatch classes writes HATCH.
            Assert.Equal(new[] { "LINE", "CIRCLE", "ARC", "LWPOLYLINE", "TEXT", "MTEXT", "MLINE", "SOLID", "DIMENSION", "HATCH", "HATCH", "HATCH", "ENDSEC", "EOF" }, starts);
            // Codes 92 and 93 must appear equally often across the three hatches, so a path
            // written without its 93 count, or with two, would make the totals differ.
            Assert.Equal(pairs.Count(p => p.code == 92), pairs.Count(p => p.code == 93));
            // Group 5 with value 4 is the handle of the gradient hatch, the fourth id taken from
            // the generator.
            Assert.Contains((5, "4"), pairs);
            // The text height is written with a dot even though the file was made under de-DE.
            Assert.Contains((40, "2.5"), pairs);

            // A dimension whose definition point was never set is written at the origin.
            var dimWriter = new DxfWriter(path);
            // Only this one entity goes into the reused path, overwriting the earlier file, and no
            // section is opened around it.
            new DxfDimension { Layer = layer }.Write(dimWriter);
            dimWriter.Close();
            var dim = File.ReadAllLines(path).Select(l => l.Trim()).ToArray();
            // Scans the code/value pairs for code 10 with value 0, relying on the same two-line
            // layout as above.
            Assert.Contains(Enumerable.Range(0, dim.Length / 2), i => dim[2 * i] == "10" && dim[2 * i + 1] == "0");
        }

        [Fact]
        public void HeaderVariablesAndStyleFontReadBackUnderTheirOwnNames()
        {
            var path = TempDxf();
            // Besides the three values checked, the header carries $MENU, $DIMTXT, $DIMTXSTY and
            // $ATTMODE. Their 40, 7 and 70 groups must not land in TextSize, TextStyle or AngDir:
            // $DIMTXT's 100 must leave TextSize at 2.5, and $DIMTXSTY's DIMTXT must leave
            // TextStyle as Standard.
            File.WriteAllText(path, string.Join("\n", "0", "SECTION", "2", "HEADER", "9", "$ACADVER", "1", "AC1015", "9", "$ANGDIR", "70", "1",
                "9", "$MENU", "1", ".", "9", "$TEXTSIZE", "40", "2.5", "9", "$TEXTSTYLE", "7", "Standard", "9", "$DIMTXT", "40", "100",
                "9", "$DIMTXSTY", "7", "DIMTXT", "9", "$ATTMODE", "70", "0", "0", "ENDSEC", "0", "EOF"));
            var h = new DxfReader().Load(path).Header;
            // $ANGDIR with 70 = 1 reads as DxfAngDir.Clockwise.
            Assert.Equal(("AC1015", 2.5, "Standard", DxfAngDir.Clockwise), (h.ACADVer, h.TextSize, h.TextStyle, h.AngDir));

            // A file holding only the tables section is enough for Load, and the style's FontName
            // goes out and comes back under its own field.
            var tables = new DxfTables();
            tables.Styles.Add(new DxfStyle { Name = "ST", FontName = "romans.shx", Hdl = "1" });
            var writer = new DxfWriter(path);
            tables.Write(writer);
            writer.Close();
            Assert.Equal("romans.shx", new DxfReader().Load(path).StyleDict["ST"].FontName);
        }

        [Fact]
        public void PaletteFollowsTheColorIndex()
        {
            // Each index maps to a fixed RGB value, with no alpha in ToTrueColor's result: 10 is
            // red, 50 yellow, 130 cyan, 14 0x810000, 250 0x333333 and 7 white.
            Assert.Equal(new[] { 0xFF0000, 0xFFFF00, 0x00FFFF, 0x810000, 0x333333, 0xFFFFFF },
                new[] { 10, 50, 130, 14, 250, 7 }.Select(i => DxfColor.ToTrueColor(DxfColor.FromIndex(i))));
            // For all 256 indices, ToDxfSafeColor returns the palette colour unchanged.
            Assert.All(Enumerable.Range(0, 256), i => Assert.Equal(DxfColor.FromIndex(i), DxfColor.ToDxfSafeColor(DxfColor.FromIndex(i))));
            // FromColor accepts a colour that is not exactly a palette entry: (250, 5, 5) gives
            // index 1.
            Assert.Equal(1, DxfColor.FromColor(Color.FromArgb(250, 5, 5)));
            // Color.Empty has no true colour and yields -1.
            Assert.Equal(-1, DxfColor.ToTrueColor(Color.Empty));
        }

        // ---- colour controls, in real windows

        Exception driveError;

        // Runs the steps once the form is shown; closes it if they leave it open.
        void Drive(Form f, Action steps) => f.Shown += (s, e) => {
            // Exceptions are kept in driveError instead of thrown, since they arise inside the
            // window's event handling during Show or ShowDialog; the test rethrows them
            // afterwards. Closing a still-visible form lets ShowDialog return even when the steps
            // failed before pressing OK.
            try { steps(); } catch (Exception ex) { driveError = ex; } finally { if (f.Visible) f.Close(); }
        };

        // A click in the palette's cell (column, row) with the default 12px items and 1px padding.
        static void Click(Control c, int col, int row, string method = "OnMouseClick") =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 13 * col + 7, 13 * row + 7, 0) });

        static void ClickPaletteAndOk(Form frm, int col, int row)
        {
            // Find searches nested controls as well, and [0] throws if the form has no such
            // control.
            var pnl = frm.Controls.Find("pnlPalette", true)[0];
            pnl.Refresh();
            // With the 13-pixel cell pitch, cell (2, 3) is clicked at x 33, y 46.
            Click(pnl, col, row);
            ((Button)frm.Controls.Find("btnOK", true)[0]).PerformClick();
        }

        [Fact]
        public void PalettePanelClickSelectsIndex()
        {
            using (var form = new Form())
            {
                var panel = new DxfColorPalettePanel();
                form.Controls.Add(panel);
                form.Show();
                panel.Refresh();
                var got = new List<int>();
                panel.ColorClicked += (s, i) => got.Add(i);
                // Cell (1, 0) is clicked at (20, 7), and cell (23, 9) at (306, 124).
                Click(panel, 1, 0);
                Click(panel, 23, 9);
                Click(panel, 5, 10);
                Click(panel, 12, 10);
                Click(panel, 20, 10);
                // Five clicks yield four events. The click at (12, 10) raises none, while the
                // row-10 clicks at columns 5 and 20 give indices 5 and 252.
                Assert.Equal(new[] { 20, 249, 5, 252 }, got);
            }
        }

        [Fact]
        public void ColorSelectFormHandsBackClickedIndex()
        {
            using (var frm = new DxfColorSelectForm { ColorIndex = 7 })
            {
                // The Shown handler clicks cell (2, 3) and presses OK, replacing the initial
                // ColorIndex 7 with 33.
                Drive(frm, () => ClickPaletteAndOk(frm, 2, 3));
                var result = frm.ShowDialog();
                // driveError is only checked after ShowDialog returns, because the steps run
                // inside it.
                if (driveError != null) throw driveError;
                Assert.Equal((DialogResult.OK, 33), (result, frm.ColorIndex));
            }
        }

        [Fact]
        public void PickupButtonRaisesColorSelected()
        {
            using (var host = new Form())
            {
                // The constructor colour (250, 5, 5) is moved onto the palette, so SelectedColor
                // reads back as pure red.
                var btn = new DxfColorPickupButton(Color.FromArgb(250, 5, 5));
                host.Controls.Add(btn);
                host.Show();
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), btn.SelectedColor.ToArgb());
                var selected = -1;
                btn.ColorSelected += (s, e) => selected = btn.ColorIndex;
                // The sender of ColorDialogShowing is the dialog form, so Drive hooks its Shown
                // event before the dialog opens; cell (4, 2) is then clicked and OK pressed.
                btn.ColorDialogShowing += (s, e) => Drive((Form)s, () => ClickPaletteAndOk((Form)s, 4, 2));
                // PerformClick returns only after the dialog has closed, so ColorSelected has
                // already set selected when the asserts run.
                btn.PerformClick();
                if (driveError != null) throw driveError;
                Assert.Equal(52, selected);
                // Compared as Color rather than ARGB, so SelectedColor must be the very palette
                // value that FromIndex(52) returns.
                Assert.Equal(DxfColor.FromIndex(52), btn.SelectedColor);
            }
        }

        [Fact]
        public void TextLineAligmentFollowsHAlign()
        {
            // HAlign 2 gives LineAligment Far, while Aligment comes out Near with VAlign 1.
            var t = new DxfText { HAlign = 2, VAlign = 1 };
            Assert.Equal((StringAlignment.Near, StringAlignment.Far), (t.Aligment, t.LineAligment));
            // HAlign 0, 1 and 2 map to Near, Center and Far, and HAlign 4 with VAlign 0 maps to
            // Center.
            Assert.Equal(new[] { StringAlignment.Near, StringAlignment.Center, StringAlignment.Far, StringAlignment.Center },
                new[] { 0, 1, 2, 4 }.Select(h => new DxfText { HAlign = h, VAlign = h == 4 ? 0 : 1 }.LineAligment).ToArray());
        }
    }
}

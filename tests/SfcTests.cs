/*
 * Tests the SFC library on a sample text. One test loads it and checks the header, tables,
 * features and which features each assembly takes. Another writes the loaded model with SfcWriter
 * and loads the result again. Two tests place a symbol through SfcSfigLocate.Config, and the last
 * checks that a record with the wrong parameter count is refused.
 */
using System;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using SfcLib;
using SfcLib.Model;
using SfcLib.Parser;
using Xunit;

namespace Tests
{
    public class SfcTests
    {
        // A symbol "sym" (a line and a circle), then a sheet holding a line, a text, a polyline,
        // an arc and a placement of the symbol at (10,10), turned 90 degrees, scaled 2.
        const string Sample = @"ISO-10303-21;
HEADER;
FILE_DESCRIPTION(('SCADEC level2 feature_mode'),'2;1');
FILE_NAME('plan.sfc','2024-01-02T03:04:05',('太郎'),('Org'),'Ver3.30$$2.0','tr','');
FILE_SCHEMA(('ASSOCIATIVE_DRAUGHTING'));
ENDSEC;
DATA;
/*SXF
#10 = pre_defined_colour_feature('\'black\'')
SXF*/;
/*SXF
#20 = pre_defined_colour_feature('\'red\'')
SXF*/;
#170 = user_defined_colour_feature('10','20','30');
#180 = pre_defined_font_feature('\'dashed\'');
#190 = user_defined_font_feature('\'mine\'','2','(1.5,0.5)');
#200 = width_feature('0.35');
#210 = text_font_feature('\'MS Gothic\'');
#220 = layer_feature('\'L1\'','1');
#230 = line_feature('1','1','1','1','0','0','1','0');
#240 = circle_feature('1','2','1','1','1','0','0.5');
#250 = sfig_org_feature('\'sym\'','3');
#260 = line_feature('1','2','2','4','0','0','100','50');
#270 = text_string_feature('1','17','1','\'あ, b;c\'','5','6','3.5','2','0','0','0','1','1');
#280 = polyline_feature('1','1','1','1','3','(0,1,2)','(0,1,0)');
#290 = arc_feature('1','1','1','1','5','5','2','0','0','90');
#300 = sfig_locate_feature('1','\'sym\'','10','10','90','2','2');
#310 = drawing_sheet_feature('\'S1\'','3','0','420','297');
/*SXF3
#320 = drawing_attribute_feature('\'p\'','\'c\'','\'t\'','\'title\'','\'n\'','\'d\'','\'1:100\'','24','1','2','\'co\'','\'ow\'','\'f\'')
SXF3*/;
ENDSEC;
END-ISO-10303-21;
";

        /// <summary>
        /// LoadFile takes a path, so the text goes through a temporary file that is deleted once it
        /// has been read.
        /// </summary>
        static SfcDocument Load(string text)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            var doc = new SfcDocument();
            doc.LoadFile(path);
            File.Delete(path);
            return doc;
        }

        /// <summary>
        /// Single throws unless the document holds exactly one record of type T, which makes each
        /// call also check that count.
        /// </summary>
        static T One<T>(SfcDocument doc) where T : SfcObject => doc.Data.TableEntities<T>().Values.Single();

        [Fact]
        public void LoadFileReadsHeaderTablesFeaturesAndAssemblies()
        {
            var doc = Load(Sample);
            var h = doc.Header;
            Assert.Equal("SCADEC level2 feature_mode", h.FileDescription.Description.Single());
            Assert.Equal("2;1", h.FileDescription.ImplementationLevel);
            Assert.Equal(new[] { "plan.sfc", "太郎", "" }, new[] { h.FileName.Name, h.FileName.Author.Single(), h.FileName.Authorization });
            Assert.Equal("ASSOCIATIVE_DRAUGHTING", h.FileSchema.Schemas.Single());
            // Header.ToString joins its lines with "\n" and ends with ENDSEC; it does not include
            // ISO-10303-21.
            Assert.StartsWith("HEADER;\nFILE_DESCRIPTION(", h.ToString());
            Assert.EndsWith("\nENDSEC;", h.ToString());

            Assert.Equal("L1", ((SfcLayer)doc.Data.LayerList().Single()).LayerName);
            // Record #20 is the second predefined colour and gets code 2, keyed by its id.
            Assert.Equal(2, doc.Data.TableEntities<SfcPredefinedColour>()[20].Code);
            var user = One<SfcUserdefinedColour>(doc);
            // The user colour gets code 17, the one text record #270 uses as its colour.
            Assert.Equal(17, user.Code);
            Assert.Equal(30, user.ToColor().B);
            Assert.Equal(DashStyle.Dash, One<SfcPredefinedLinetype>(doc).ToDashStyle());
            Assert.Equal(new[] { 1.5, 0.5 }, One<SfcUserdefinedLinetype>(doc).Pitch);
            Assert.Equal(0.35, One<SfcWidth>(doc).LineWidth);
            Assert.Equal("MS Gothic", One<SfcTextFont>(doc).FontName);
            var attr = One<SfcDrawingAttribute>(doc);
            // DYear, DMonth and DDay come from '24','1','2', read as integers.
            Assert.Equal(new object[] { "title", 24, 2, "f" }, new object[] { attr.DTitle, attr.DYear, attr.DDay, attr.FontName });

            // Layer 1 holds both lines: #230 belongs to the symbol and #260 to the sheet, but both
            // are filed under their layer code.
            Assert.Equal(2, doc.Data.EntitiesList<SfcLine>(1).Count);
            var text = doc.Data.EntitiesList<SfcText>(1).Single();
            // The comma and semicolon sit inside \' quotes, so they survive the split into
            // statements at ';' and the split into parameters at ','.
            Assert.Equal("あ, b;c", text.Str);
            Assert.Equal(17, text.ColorId);
            Assert.Equal(new double[] { 0, 1, 0 }, doc.Data.EntitiesList<SfcPolyline>(1).Single().Y);

            var sheet = One<SfcSheet>(doc);
            Assert.Equal(new object[] { "S1", 420, 297 }, new object[] { sheet.SheetName, sheet.Width, sheet.Height });
            // The sheet takes the features read since the previous assembly (#250), so #260 to
            // #300 belong to it and #230, #240 to the symbol; tables are not features and are not
            // taken.
            Assert.Equal(new[] { 260L, 270, 280, 290, 300 }, sheet.Features.Select(f => f.Id));
            var org = One<SfcSfigOrg>(doc);
            // The kind parameter '3' gives Group.
            Assert.Equal(SfcSfigOrgKind.Group, org.SifgOrgKind);
            Assert.Equal(new[] { 230L, 240 }, org.Features.Select(f => f.Id));
        }

        [Fact]
        public void WrittenFileLoadsBackWithPredefinedCodes()
        {
            // Features are written just before the assembly that owns them, because on reading an
            // assembly takes the features that came since the one before it.
            var doc = Load(Sample);
            var path = Path.GetTempFileName();
            var w = new SfcWriter(path);
            doc.Header.Write(w);
            doc.Data.Write(w);
            w.BeginSec("DATA");
            var org = One<SfcSfigOrg>(doc);
            org.Features.ForEach(f => f.Write(w));
            org.Write(w);
            var sheet = One<SfcSheet>(doc);
            sheet.Features.ForEach(f => f.Write(w));
            sheet.Write(w);
            One<SfcDrawingAttribute>(doc).Write(w);
            w.EndSec();
            w.Close();

            var back = new SfcDocument();
            back.LoadFile(path);
            File.Delete(path);

            Assert.Equal("太郎", back.Header.FileName.Author.Single());
            Assert.Equal("2;1", back.Header.FileDescription.ImplementationLevel);
            Assert.Equal("ASSOCIATIVE_DRAUGHTING", back.Header.FileSchema.Schemas.Single());
            // 16 predefined colours come first, so black is code 1 and the user colour 17.
            var colours = back.Data.TableEntities<SfcPredefinedColour>().Values.OrderBy(c => c.Id).ToList();
            Assert.Equal(16, colours.Count);
            Assert.Equal(new long[] { 1, 16 }, new[] { colours[0].Code, colours[15].Code });
            Assert.Equal(17, One<SfcUserdefinedColour>(back).Code);
            var types = back.Data.TableEntities<SfcPredefinedLinetype>().Values.OrderBy(t => t.Id).ToList();
            // The predefined line types come back as the whole CodeNamePairs list, in order, not
            // only the one in the sample.
            Assert.Equal(SfcPredefinedLinetype.CodeNamePairs.Select(p => p.Value), types.Select(t => t.Name));
            var mine = One<SfcUserdefinedLinetype>(back);
            Assert.Equal(2, mine.Segment);
            Assert.Equal(new[] { 1.5, 0.5 }, mine.Pitch);
            Assert.Equal(0.35, One<SfcWidth>(back).LineWidth);
            Assert.Equal("MS Gothic", One<SfcTextFont>(back).FontName);
            Assert.Equal("L1", ((SfcLayer)back.Data.LayerList().Single()).LayerName);
            Assert.Equal("1:100", One<SfcDrawingAttribute>(back).DScale);

            // The symbol's line ends at x 1 and the sheet's at x 100, so this picks the sheet's
            // line.
            var line = back.Data.EntitiesList<SfcLine>(1).Single(l => l.End_x == 100);
            Assert.Equal(new double[] { 2, 2, 4, 50 }, new double[] { line.ColorId, line.LineTypeId, line.LineWidthId, line.End_y });
            Assert.Equal("あ, b;c", back.Data.EntitiesList<SfcText>(1).Single().Str);
            var arc = back.Data.EntitiesList<SfcArc>(1).Single();
            Assert.Equal(new double[] { 5, 2, 90 }, new[] { arc.CenterX, arc.Radius, arc.EndAngle });
            // The sample flag '0' is written back as 0 and read again as counter-clockwise.
            Assert.False(arc.IsClockwise);
            Assert.Equal("sym", back.Data.EntitiesList<SfcSfigLocate>(1).Single().SfigName);
            Assert.Equal(5, One<SfcSheet>(back).Features.Count);
            Assert.Equal(2, One<SfcSfigOrg>(back).Features.Count);
        }

        [Fact]
        public void SfigLocateConfigScalesRotatesThenMovesTheSymbol()
        {
            var doc = Load(Sample);
            var loc = doc.Data.EntitiesList<SfcSfigLocate>(1).Single();
            var org = doc.Data.TableEntities<SfcSfigOrg>().Values.Single(o => o.Name == loc.SfigName);

            // Config scales by 2, turns by 90 degrees and then moves by (10,10). The line (0,0) to
            // (1,0) becomes (0,0) to (2,0), then (0,0) to (0,2), then (10,10) to (10,12). The
            // circle centre (1,0) ends at (10,12) and its radius 0.5 becomes 1.
            var placed = loc.Config(org);

            var line = placed.OfType<SfcLine>().Single();
            Assert.Equal(new[] { 10.0, 10, 10, 12 }, new[] { line.Start_x, line.Start_y, line.End_x, line.End_y }.Select(v => Math.Round(v, 4)));
            var circle = placed.OfType<SfcCircle>().Single();
            Assert.Equal(new[] { 10.0, 12, 1 }, new[] { circle.CenterX, circle.CenterY, circle.Radius }.Select(v => Math.Round(v, 4)));
            // Config places copies, and the symbol's own line still ends at x 1.
            Assert.Equal(1, org.Features.OfType<SfcLine>().Single().End_x);
        }

        [Fact]
        public void SymbolBuiltInCodePlacesTextAndPointMarkerLikeItsLines()
        {
            var org = new SfcSfigOrg { Name = "sym" };
            org.Features.Add(new SfcLine { End_x = 1 });
            org.Features.Add(new SfcText { Str = "t", TextX = 1, Height = 1 });
            org.Features.Add(new SfcPointMarker { Start_x = 1, scale = 1 });
            var loc = new SfcSfigLocate { SfigName = "sym", Pos_X = 10, Pos_Y = 10, Angle = 90, Ratio_X = 2, Ratio_Y = 2 };

            // The text anchor and the marker at (1,0) land at (10,12) as the line's end does; each
            // takes the placement angle 90, and height and scale double from 1 to 2.
            var placed = loc.Config(org);

            var line = placed.OfType<SfcLine>().Single();
            Assert.Equal(new[] { 10.0, 12 }, new[] { line.End_x, line.End_y }.Select(v => Math.Round(v, 4)));
            var text = placed.OfType<SfcText>().Single();
            Assert.Equal(new[] { 10.0, 12, 90, 2 }, new[] { text.TextX, text.TextY, text.Angle, text.Height }.Select(v => Math.Round(v, 4)));
            var marker = placed.OfType<SfcPointMarker>().Single();
            Assert.Equal(new[] { 10.0, 12, 90, 2 }, new[] { marker.Start_x, marker.Start_y, marker.rotate_angle, marker.scale }.Select(v => Math.Round(v, 4)));
        }

        [Fact]
        public void RecordWithWrongParameterCountIsRejected()
        {
            // drawing_sheet_feature needs five parameters and gets four, so Create throws a plain
            // Exception whose message names the record.
            var ex = Assert.Throws<Exception>(() => new SfcReader().Parse(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(
                "DATA;\n#10 = drawing_sheet_feature('\\'S1\\'','3','0','420');\nENDSEC;\n"))));
            Assert.Contains("drawing_sheet_feature", ex.Message);
        }
    }
}

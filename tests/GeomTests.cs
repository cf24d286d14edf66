/*
 * Exercises the geometry, drawing-shape and undo libraries through xUnit facts. Each fact builds
 * small shapes, mostly axis-aligned rectangles plus a few hand-placed outlines, and drives one
 * area of the API: measuring, transforming with undo, boolean operations, inflating, splitting,
 * hatching, routing, layers, drag rectangles or text cutting. It then checks numbers that can be
 * worked out by hand. Transforms change shapes in place, so after an undo record is restored the
 * tests compare against the original values. Helpers build rectangles, sum absolute areas and
 * compare doubles within 1e-3.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Melmevan.Draw2d;
using Melmevan.Undo;
using Xunit;

namespace Tests
{
    public class GeomTests
    {
        /// <summary>
        /// One static instance serves every fact. Its default tolerance treats 1 and 1.05 as equal,
        /// as GeomCalc_Rules shows, so small coordinate offsets in these tests can collapse into
        /// the same value.
        /// </summary>
        static readonly GeomCalc Calc = new GeomCalc();

        // (x0,y0)-(x1,y1) as a counter-clockwise polygon.
        static Polygon Rect(double x0, double y0, double x1, double y1)
        {
            // For x0 < x1 and y0 < y1 the vertices run bottom-left, bottom-right, top-right,
            // top-left. Edge 0 is therefore the bottom edge, and edge 3 closes from (x0,y1) back
            // to (x0,y0). With this winding CalcArea is negative, for example -100 for a 10x10
            // square.
            return new Polygon(new List<PointD> { new PointD(x0, y0), new PointD(x1, y0), new PointD(x1, y1), new PointD(x0, y1) });
        }

        static double Area(IEnumerable<Polygon> polygons)
        {
            // Absolute values let pieces of either winding add up. For example, two 10x10 squares
            // overlapping in a 5x5 corner have a union of 100 + 100 - 25 = 175.
            return polygons.Sum(p => Math.Abs(p.CalcArea()));
        }

        static void Near(double expected, double actual)
        {
            // An absolute tolerance is used because Matrix works in single precision, so a quarter
            // turn leaves small residues instead of exact integers.
            Assert.True(Math.Abs(expected - actual) < 1e-3, $"expected {expected}, got {actual}");
        }

        static void Near(double x, double y, PointD p)
        {
            // X and Y are checked separately, so a failure message names the single coordinate
            // that was off.
            Near(x, p.X);
            Near(y, p.Y);
        }

        [Fact]
        public void Primitives_MeasureAndTransformWithUndo()
        {
            var square = Rect(0, 0, 10, 10);
            // A counter-clockwise ring gives a negative signed area, and IsClockwise agrees with
            // that sign.
            Assert.Equal(-100, square.CalcArea());
            Assert.False(square.IsClockwise);
            Assert.Equal(4, square.EdgeCount);
            // Edge 3 is the closing edge from the last vertex back to the first.
            Assert.Equal("Line:(0,10) - (0,0)", square.GetEdge(3).ToString());

            var polyline = new Polyline(new List<PointD> { new PointD(0, 0), new PointD(4, 0), new PointD(4, 6) });
            // The edges have lengths 4 and 6, so the sum is 10.
            Assert.Equal(10, polyline.EdgeLengthSum);
            // Half the total length is 5, which is 4 along the first edge and then 1 up the second
            // edge, giving (4,1).
            Near(4, 1, polyline.LenthCenter);
            // The nearest point to (6,3) lies on the vertical edge at (4,3), which is 2 away.
            Assert.Equal(2, polyline.CalcDistanceTo(new PointD(6, 3), Calc));

            // A 30x30 frame with a 10x10 hole in its middle. Both rings are counter-clockwise
            // here.
            var surface = new PolygonSurface(Rect(0, 0, 30, 30), new List<Polygon> { Rect(10, 10, 20, 20) });
            Assert.True(Calc.IsContainedBy(surface, new PointD(5, 5), false));
            // (15,15) lies inside the hole, so it is outside the surface even when boundary points
            // count.
            Assert.False(Calc.IsContainedBy(surface, new PointD(15, 15), true));
            // (10,15) sits on the hole's left edge. It is contained only when the last flag is
            // true, so that flag decides whether boundary points count.
            Assert.True(Calc.IsContainedBy(surface, new PointD(10, 15), true));
            Assert.False(Calc.IsContainedBy(surface, new PointD(10, 15), false));
            // The segment along y = 15 passes through the hole.
            Assert.False(Calc.IsContainedBy(surface, new Line(5, 15, 25, 15), true));
            // The segment along y = 5 stays below the hole and inside the frame.
            Assert.True(Calc.IsContainedBy(surface, new Line(5, 5, 25, 5), false));

            // Move by (10,0), then turn a quarter about the origin.
            var m = new Matrix();
            // Appending the rotation and then prepending the translation makes points translate
            // first and rotate second. So (0,0) becomes (10,0) and then (0,10), and (2,0) becomes
            // (12,0) and then (0,12).
            m.Rotate(90, MatrixOrder.Append);
            m.Translate(10, 0, MatrixOrder.Prepend);
            var line = new Line(0, 0, 2, 0);
            // The line is changed in place. The returned record puts the previous coordinates
            // back.
            var undo = line.TransformUndoable(m);
            Near(0, 10, line.P1);
            Near(0, 12, line.P2);
            undo.Restore();
            // The string comparison has no tolerance, so Restore must bring back exactly
            // (0,0)-(2,0), with no residue from the rotation.
            Assert.Equal("Line:(0,0) - (2,0)", line.ToString());

            // A quarter arc of radius 2 centred at the origin, starting at 0 degrees.
            var arc = new Arc(new PointD(0, 0), 2, 0, 90);
            arc.Transform(m);
            Near(0, 10, arc.Center);
            Near(2, arc.Radius);
            Near(90, arc.StartDegree);
            // The centre moves like a point, to (0,10), and the start angle turns by 90 degrees.
            // The start point is therefore the centre plus 2 straight up, which is (0,12).
            Near(0, 12, arc.StartPoint);

            var rect = new RectangleD(1, 1, 2, 3);
            var scale = new Matrix();
            scale.Scale(2, 2);
            GeomCalc.Transform(scale, rect);
            // RectangleD(1,1,2,3) spans left 1, bottom 1, width 2 and height 3. Scaling by 2
            // doubles every value: L2, B2, W4, H6, so R6 and T8.
            Assert.Equal("(L2,B2)-(R6,T8):[W4,H6]", rect.ToString());

            var polygonUndo = square.TransformUndoable(scale);
            // Scaling both axes by 2 multiplies the area by 4, taking -100 to -400. The sign, and
            // so the winding, is kept.
            Assert.Equal(-400, square.CalcArea());
            polygonUndo.Restore();
            Assert.Equal(-100, square.CalcArea());

            // Undoing a surface's transform gives back the edges of its restored rings.
            var surfaceUndo = surface.TransformUndoable(scale);
            // The largest x over all edges doubles from 30 to 60. Reading AllSortedEdges rather
            // than the rings checks that the edge collection follows both the transform and the
            // restore.
            Assert.Equal(60, surface.AllSortedEdges.Max(e => Math.Max(e.X1, e.X2)));
            surfaceUndo.Restore();
            Assert.Equal(30, surface.AllSortedEdges.Max(e => Math.Max(e.X1, e.X2)));
        }

        [Fact]
        public void BoolOp_TwoOverlappingSquares()
        {
            var op = new PolygonBoolOp(Calc);
            var a = Rect(0, 0, 10, 10);
            var b = Rect(5, 5, 15, 15);

            // The union outline has the six outer corners plus the crossing points (10,5) and
            // (5,10), which makes 8 vertices.
            var union = op.Add(a, b);
            Assert.Single(union);
            Assert.Equal(175, Area(union));
            Assert.Equal(8, union[0].VertexCount);

            // Removing b's corner from a leaves one L-shaped polygon of 100 - 25 = 75.
            var diff = op.Subtract(a, b);
            Assert.Single(diff);
            Assert.Equal(75, Area(diff));

            // The overlap is the square (5,5)-(10,10): 4 vertices and area 25.
            var inter = op.Intersect(a, b);
            Assert.Single(inter);
            Assert.Equal(25, Area(inter));
            Assert.Equal(4, inter[0].VertexCount);

            // A square sharing the edge x=10 with a: the union is one 20x10 rectangle.
            var side = op.Add(a, Rect(10, 0, 20, 10));
            // The shared edge must not leave a seam, so the area is 100 + 100 with no overlap
            // subtracted.
            Assert.Equal(200, Area(side));

            // Each polygon gets the crossing points (10,5) and (5,10) inserted.
            var pruned = op.PrunePolygonMutually(Rect(0, 0, 10, 10), Rect(5, 5, 15, 15));
            // Each result starts from its input's first vertex and keeps its winding. In a, (10,5)
            // falls between (10,0) and (10,10), and (5,10) falls between (10,10) and (0,10). In b,
            // the same points fall on its bottom and closing edges.
            Assert.Equal("[0,0],[10,0],[10,5],[10,10],[5,10],[0,10]", pruned[0].ToString());
            Assert.Equal("[5,5],[10,5],[15,5],[15,15],[5,15],[5,10]", pruned[1].ToString());
        }

        [Fact]
        public void Inflectors_GrowAndShrink()
        {
            var square = Rect(0, 0, 10, 10);
            // A positive distance moves the edges inward: 10 - 2 = 8, so 64. A negative distance
            // moves them outward: 12 squared is 144. The exact 144 shows the grown corners stay
            // square.
            Assert.Equal(64, Math.Abs(new PolygonInflector(Calc, square, 1).Calculate().CalcArea()));
            Assert.Equal(144, Math.Abs(new PolygonInflector(Calc, square, -1).Calculate().CalcArea()));
            // PolygonInflector2 gives the same areas as PolygonInflector for this square.
            Assert.Equal(64, Math.Abs(new PolygonInflector2(Calc, square, 1).Calculate().CalcArea()));
            Assert.Equal(144, Math.Abs(new PolygonInflector2(Calc, square, -1).Calculate().CalcArea()));

            // A clockwise input keeps its winding.
            var cw = Rect(0, 0, 10, 10);
            // ReverseVertex flips the ring in place, so CalcArea becomes positive.
            cw.ReverseVertex();
            var grown = new PolygonInflector2(Calc, cw, -1).Calculate();
            Assert.True(grown.IsClockwise);
            // The grown polygon keeps clockwise order, so its signed area is +144 rather than
            // -144.
            Assert.Equal(144, grown.CalcArea());
        }

        [Fact]
        public void Splitters_ConvexQuads_Lines_Voronoi()
        {
            // L shape: one reflex vertex at (10,10).
            var l = new Polygon(new List<PointD> { new PointD(0, 0), new PointD(20, 0), new PointD(20, 10),
                new PointD(10, 10), new PointD(10, 20), new PointD(0, 20) });
            // The L covers 20x10 + 10x10 = 300. Its reflex vertex at (10,10) means no single
            // convex piece can cover it, hence at least two pieces.
            var quads = Calc.SplitSurfaceToRectOrTriangle(l);
            Assert.True(quads.Count >= 2);
            Assert.Equal(300, Area(quads));
            Assert.All(quads, q => Assert.InRange(q.VertexCount, 3, 4));

            // The hole runs clockwise, against the frame.
            var hole = Rect(10, 10, 20, 20);
            // The hole is reversed in place before it is handed to the surface.
            hole.ReverseVertex();
            var holed = new PolygonSurface(Rect(0, 0, 30, 30), new List<Polygon> { hole });
            // The frame minus the hole is 900 - 100 = 800. The pieces must cover exactly that
            // area, each with 3 or 4 vertices.
            var pieces = Calc.SplitSurfaceToRectOrTriangle(holed);
            Assert.Equal(800, Area(pieces));
            Assert.All(pieces, q => Assert.InRange(q.VertexCount, 3, 4));

            // The line x = 4 reaches past the square on both sides. It cuts the square into 4x10
            // and 6x10 pieces, areas 40 and 60.
            var byLine = new PolygonBoundarySplitter(Calc, Rect(0, 0, 10, 10), new List<Line> { new Line(4, -5, 4, 15) }).Exetute();
            Assert.Equal(new double[] { 40, 60 }, byLine.Select(p => Math.Abs(p.CalcArea())).OrderBy(a => a));

            var bySurfaceLine = new SurfaceBoundarySplitter(Calc, new PolygonSurface(Rect(0, 0, 10, 10)),
                new List<Line> { new Line(4, 0, 4, 10) }).Exetute();
            Assert.Equal(new double[] { 40, 60 }, bySurfaceLine.Select(p => Math.Abs(p.CalcArea())).OrderBy(a => a));
            // A clockwise outline split by a T of lines that meet at (4,4).
            var cw = Rect(0, 0, 10, 10);
            // The three lines form a T: x = 4 runs full height and y = 4 runs right of it. The
            // pieces are 4x10 = 40, 6x4 = 24 and 6x6 = 36. Their signed areas are positive, so
            // each piece keeps the clockwise winding of the input.
            cw.ReverseVertex();
            var byT = new SurfaceBoundarySplitter(Calc, new PolygonSurface(cw),
                new List<Line> { new Line(4, 0, 4, 4), new Line(4, 4, 4, 10), new Line(4, 4, 10, 4) }).Exetute();
            Assert.Equal(new double[] { 24, 36, 40 }, byT.Select(p => p.CalcArea()).OrderBy(a => a));

            var vor = new PolygonVoronoiSplitter(new PolygonSurface(Rect(0, 0, 10, 10)),
                new List<PointD> { new PointD(2, 5), new PointD(8, 5) }, Calc).Execute();
            Assert.Single(vor);
            Near(5, vor[0].X1);
            Near(5, vor[0].X2);
            Assert.Equal(10, vor[0].Length, 6);
            // Which site is left and which is right is not fixed here, so both x values are sorted
            // before comparing.
            Assert.Equal(new[] { 2d, 8d }, new[] { vor[0].LeftSiteCoord.X, vor[0].RightSiteCoord.X }.OrderBy(x => x));
        }

        [Fact]
        public void Hatch_EachStyleOverPolygonAndSurface()
        {
            var square = Rect(0, 0, 10, 10);
            var horizontal = Calc.CalcHatchLines(square, HatchStyle.Horizontal, 3);
            // With spacing 3 over y from 0 to 10, lines fall at 3, 6 and 9. None is produced on
            // the bottom edge y = 0, and each line spans the full width of 10.
            Assert.Equal(new[] { 3d, 6d, 9d }, horizontal.Select(i => i.Y1));
            Assert.All(horizontal, i => Assert.Equal(10, i.Length, 6));
            Assert.Equal(3, Calc.CalcHatchLines(square, HatchStyle.Vertical, 3).Count);
            // Cross produces the horizontal and vertical sets together: 3 + 3 = 6.
            Assert.Equal(6, Calc.CalcHatchLines(square, HatchStyle.Cross, 3).Count);
            foreach (var style in new[] { HatchStyle.ForwardDiagonal, HatchStyle.BackwardDiagonal, HatchStyle.OutlinedDiamond })
            {
                var lines = Calc.CalcHatchLines(square, style, 3);
                Assert.NotEmpty(lines);
                // For the diagonal and diamond styles only two things are checked: some lines are
                // produced, and each lies inside or on the square.
                Assert.All(lines, i => Assert.True(Calc.IsContainedBy(square, i, true)));
            }

            var holed = new PolygonSurface(Rect(0, 0, 30, 30), new List<Polygon> { Rect(10, 10, 20, 20) });
            var surfaceLines = Calc.CalcHatchLines(holed, HatchStyle.Horizontal, 7);
            // y = 7, 21 and 28 cross the whole width; y = 14 is cut in two by the hole.
            Assert.Equal(5, surfaceLines.Count);
            // The three full lines give 3 x 30 = 90. The two halves at y = 14, each 10 long, add
            // 20, for a total of 110.
            Assert.Equal(110, surfaceLines.Sum(i => i.Length), 6);
        }

        [Fact]
        public void Route_AroundAnObstacle()
        {
            // Two obstacles 4 apart: their inflated outlines overlap, and the adjuster parts them
            // along the middle of the gap.
            var pair = new RouteGenerateShapeInfo { Surface = new PolygonSurface(Rect(-50, -50, 100, 100)) };
            // Grown by 5, the obstacles span x from -5 to 15 and from 9 to 29. These overlap
            // between 9 and 15, while the originals leave a gap from 10 to 14.
            pair.Obstacles.AddRange(new[] { Rect(0, 0, 10, 10), Rect(14, 0, 24, 10) });
            pair.AdjustedInflatedObstacles.AddRange(pair.Obstacles.Select(o => new PolygonInflector(Calc, o, -5).Calculate()));
            new RouteGenerateShapeInfoAdjuster(Calc, pair, 2).Execute();
            Assert.Equal(new[] { -5d, 12d }, pair.AdjustedInflatedObstacles[0].Vertexes.Select(v => v.X).Distinct().OrderBy(x => x));
            // Both adjusted outlines are cut at 12, the middle of the gap (10 + 14) / 2. Their
            // other x values, -5 and 29, are untouched.
            Assert.Equal(new[] { 12d, 29d }, pair.AdjustedInflatedObstacles[1].Vertexes.Select(v => v.X).Distinct().OrderBy(x => x));

            // The goal is at the origin facing +X; the way along y = 30 is blocked, so the route
            // bends below the obstacle.
            var obstacle = Rect(20, 10, 30, 40);
            // The frame runs from -10 to 100 and is shrunk by 5 to -5..95. The obstacle grown by 5
            // covers x 15..35 and y 5..45, so it blocks the straight way left along y = 30.
            var shapeInfo = new RouteGenerateShapeInfo
            {
                Surface = new PolygonSurface(Rect(-10, -10, 100, 100)),
                InflatedDistance = 5,
                InflatedSurface = new PolygonSurface(new PolygonInflector(Calc, Rect(-10, -10, 100, 100), 5).Calculate()),
            };
            shapeInfo.Obstacles.Add(obstacle);
            shapeInfo.InflatedObstacles.Add(new PolygonInflector(Calc, obstacle, -5).Calculate());
            // No adjuster runs in this case, so the adjusted list is filled directly with the
            // grown outline.
            shapeInfo.AdjustedInflatedObstacles.Add(new PolygonInflector(Calc, obstacle, -5).Calculate());
            var generator = new RouteGenerator(Calc)
            {
                PosInfo = new RouteGeneratePosInfo
                {
                    ShapeInfo = shapeInfo,
                    Goal = new PointD(0, 0),
                    GoalV = new PointD(1, 0),
                    TestStartPoses = new List<PointD> { new PointD(50, 30) },
                },
            };
            // Run works from PosInfo. The flag below reports whether any test start could not be
            // joined to the goal.
            generator.Run();
            Assert.False(generator.ExistUnpassableStartPoint);
            // The route drops from (50,30) to (50,0), below the grown obstacle at y = 5. It then
            // runs along the x axis, the line through the goal in direction GoalV.
            Assert.Equal("(50,30) (50,0) (0,0)", string.Join(" ", generator.PassPoints));
        }

        static string Geometry(AbstractShape shape)
        {
            // Turns each shape subtype into a string of its geometry so the layer test can compare
            // before and after. Any other subtype throws with its type name, so every shape added
            // to that test needs a case here.
            switch (shape)
            {
                case LineShape i: return i.Line.ToString();
                case PolylineShape i: return i.Polyline.ToString();
                case PolygonShape i: return i.Polygon.ToString();
                case ArcShape i: return i.Arc.ToString();
                case CircleShape i: return i.Arc.ToString();
                case TextShape i: return i.Pos + " " + i.Degree;
                case Dimension i: return i.Line.ToString();
                case RectangleDShape i: return i.Rect.ToString();
            }
            throw new ArgumentException(shape.GetType().Name);
        }

        [Fact]
        public void Layer_AddTransformRemoveWithUndo()
        {
            var lineOpt = new LineDrawOption(Color.Black, 1, LineStyle.Solid);
            var surfaceOpt = new SurfaceDrawOption();
            var lineShape = new LineShape(new Line(0, 0, 10, 0), lineOpt);
            var polygonShape = new PolygonShape(Rect(0, 0, 10, 10), surfaceOpt);
            var shapes = new List<AbstractShape>
            {
                lineShape,
                new PolylineShape(new Polyline(new List<PointD> { new PointD(0, 0), new PointD(4, 0), new PointD(4, 6) }), lineOpt),
                polygonShape,
                new ArcShape(new Arc(new PointD(1, 1), 2, 0, 90), lineOpt),
                new CircleShape(new Arc(new PointD(3, 3), 1), surfaceOpt),
                new TextShape(new PointD(2, 2), "text", new TextDrawOption()),
                new Dimension(new Line(0, 0, 0, 5), new DimensionDrawOption()),
                new RectangleDShape(new RectangleD(1, 2, 3, 4), surfaceOpt),
            };
            // A layer numbered 1 and named "L1". The undo buffer records every step that follows.
            var layer = new Layer(1, "L1");
            var buffer = new UndoBuffer();

            var added = new AddDelMememto(false);
            // Each shape is added to the list first and then recorded in the memento, which pairs
            // the list with the item. The false flag marks the record as additions, and undoing it
            // later empties the layer.
            shapes.ForEach(i => { layer.ShapeItems.Add(i); added.Add(layer.ShapeItems, i); });
            buffer.Push(added);
            Assert.Equal(8, layer.ShapeItems.Count);
            Assert.Same(layer.ShapeItems, lineShape.Container);
            // Adding to ShapeItems sets each item's Container and Index. The eighth shape gets
            // index 7.
            Assert.Equal(7, shapes.Last().Index);

            var before = shapes.Select(Geometry).ToList();
            var m = new Matrix();
            m.Translate(5, 7);
            var batch = new MememtoBatch();
            // The batch groups eight undo records into one buffer entry, so the single Undo
            // further down restores every shape.
            shapes.ForEach(i => batch.Add(i.TransformUndoable(m)));
            buffer.Push(batch);
            Assert.Equal("Line:(5,7) - (15,7)", Geometry(lineShape));
            Assert.Equal("C:6,8 R=2 D=90 Start=0 End=90", Geometry(shapes[3]));
            Assert.Equal("(7,9) 0", Geometry(shapes[5]));
            // A move by (5,7): the arc centre (1,1) becomes (6,8), the text position (2,2) becomes
            // (7,9) with its angle unchanged, and the rectangle's left and bottom become 6 and 9.
            Assert.Equal("(L6,B9)-(R9,T13):[W3,H4]", Geometry(shapes[7]));
            Assert.All(shapes.Select(Geometry).Zip(before, (a, b) => a != b), Assert.True);

            // Snapping and picking go through the moved geometry.
            var snaps = new List<PointD>();
            // The snap points are the moved end points of the line.
            new LineDrawShape(lineShape, true, true).GetSpecialSnapplePoints(snaps);
            Assert.Equal("(5,7) (15,7)", string.Join(" ", snaps));
            var polygonDrawShape = new PolygonDrawShape(polygonShape);
            // The moved square spans (5,7)-(15,17). (10,10) lies inside it, so the distance is 0.
            Assert.Equal(0, polygonDrawShape.CalcDistanceTo(new PointD(10, 10), Calc));
            // (18,10) is 3 to the right of the edge x = 15.
            Assert.Equal(3, polygonDrawShape.CalcDistanceTo(new PointD(18, 10), Calc));
            // The box from (14,16) reaches into the square's corner at x 14..15, y 16..17. The box
            // from (16,18) starts beyond x = 15 and misses.
            Assert.True(polygonDrawShape.IntersectWith(new RectangleD(14, 16, 10, 10), true, Calc));
            Assert.False(polygonDrawShape.IntersectWith(new RectangleD(16, 18, 10, 10), true, Calc));

            buffer.Undo();
            // Undoing the batch gives back exactly the strings captured before the move.
            Assert.Equal(before, shapes.Select(Geometry).ToList());

            var removed = new AddDelMememto(true);
            // The true flag marks this record as a removal. It is recorded before the shape leaves
            // the list.
            removed.Add(layer.ShapeItems, polygonShape);
            layer.ShapeItems.Remove(polygonShape);
            buffer.Push(removed);
            Assert.Equal(7, layer.ShapeItems.Count);
            buffer.Undo();
            Assert.Contains(polygonShape, layer.ShapeItems);
            // The second Undo reaches the additions, so the layer ends up with no shapes.
            buffer.Undo();
            Assert.False(layer.ExistData);
            // Redo replays the most recently undone entry, the additions, which puts all eight
            // shapes back.
            buffer.Redo();
            Assert.Equal(8, layer.ShapeItems.Count);
        }

        [Fact]
        public void GeomCalc_Rules()
        {
            Assert.Equal(0, Calc.Compare(1, 1.05));
            // With an explicit tolerance of 0.01, 1 is less than 1.05 and the result is -1.
            Assert.Equal(-1, GeomCalc.Compare(1, 1.05, 0.01));
            // Turning counter-clockwise from (1,0) to (0,-1) takes 3π/2. The other method returns
            // the smaller, unsigned angle, π/2.
            Near(Math.PI * 3 / 2, Calc.CalcVectorRadium2PI(new PointD(1, 0), new PointD(0, -1)));
            Near(Math.PI / 2, Calc.CalcVectorRadium(new PointD(1, 0), new PointD(0, -1)));

            // Segments: a touch at an end counts, parallel and missing ones give null.
            Near(10, 0, Calc.IntersectSeg(new Line(0, 0, 10, 0), new Line(10, -5, 10, 5)));
            // Parallel segments return null even though they are close.
            Assert.Null(Calc.IntersectSeg(new Line(0, 0, 10, 0), new Line(0, 1, 10, 1)));
            Assert.Null(Calc.IntersectSeg(new Line(0, 0, 10, 0), new Line(11, -5, 11, 5)));
            // IntersectLine treats both segments as infinite lines, so it finds (20,0) beyond the
            // end of the first.
            Near(20, 0, Calc.IntersectLine(new Line(0, 0, 10, 0), new Line(20, -5, 20, 5)));
            // The overlap is found whatever the second segment's direction. Here it runs from
            // (4,0) to (10,0).
            Assert.Equal("Line:(4,0) - (10,0)", Calc.GetOverlapSegment(new Line(0, 0, 10, 0), new Line(15, 0, 4, 0)).ToString());
            // Collinear segments that touch only at (10,0) share no overlap.
            Assert.Null(Calc.GetOverlapSegment(new Line(0, 0, 10, 0), new Line(10, 0, 20, 0)));
            // An overlap strictly inside the segment splits it into three parts.
            Assert.Equal(3, Calc.CutLineByOverlap(new Line(0, 0, 10, 0), new Line(2, 0, 6, 0)).Count);
            Near(5, 0, Calc.CalcVerticalPointTo(new Line(0, 0, 10, 0), new PointD(5, 7)));
            // The nearest point of the segment to (13,4) is its end (10,0), a 3-4-5 triangle away.
            // The answer is 5, not the perpendicular distance of 4.
            Assert.Equal(5, Calc.CalcDistanceToLine(new Line(0, 0, 10, 0), new PointD(13, 4)));

            // A segment across the notch of an L shape leaves it, one along its edge stays in.
            var l = new Polygon(new List<PointD> { new PointD(0, 0), new PointD(20, 0), new PointD(20, 10),
                new PointD(10, 10), new PointD(10, 20), new PointD(0, 20) });
            // At x = 10 the segment is at y = 11.5, which is already inside the notch.
            Assert.False(Calc.IsContainedBy(l, new Line(5, 15, 15, 8), true));
            // The upper half of the segment lies on the notch's edge x = 10, so the segment counts
            // only when boundary points do.
            Assert.True(Calc.IsContainedBy(l, new Line(10, 15, 10, 5), true));
            Assert.False(Calc.IsContainedBy(l, new Line(10, 15, 10, 5), false));
            Assert.True(Calc.IsOverlapped(l, new Line(15, 15, 15, 5), false));
            // This segment is partly outside, above y = 20, and partly on the edge. Touching the
            // boundary alone does not count as overlap.
            Assert.False(Calc.IsOverlapped(l, new Line(10, 25, 10, 15), false));
            Assert.True(Calc.IsContainedBy(l, new PointD(10, 15), true, true));
            Assert.False(Calc.IsContainedBy(l, new PointD(15, 15), true, true));

            // Dashes 2 on, 1 off along (0,0)-(10,0), clipped to x <= 5: [0,2], [3,5].
            var dashes = Calc.CutLineSegByDashPattern(new Line(0, 0, 10, 0), new float[] { 2, 1 }, new RectangleF(-1, -1, 6, 2));
            // The clip box spans x from -1 to 5. It keeps the whole first dash [0,2] and cuts the
            // second, [3,6], back to [3,5].
            Assert.Equal(new[] { 0d, 2, 3, 5 }, dashes.Select(p => p.X));

            var arrow = Calc.CreateArrowLine(new PointD(0, 0), new PointD(10, 0), 2, 90);
            Near(0, 2, arrow[0].P2);
            // Both wings, of length 2, end beside the tip at (0,2) and (0,-2).
            Near(0, -2, arrow[1].P2);
            Assert.True(Calc.InSweepRange(new PointD(0, 0), new PointD(1, 0), -Math.PI / 2, 0, -1));
            // Direction (1,0) sits at angle 0, the end of the range from -π/2 to 0. The result
            // flips with the sign of the last argument.
            Assert.False(Calc.InSweepRange(new PointD(0, 0), new PointD(1, 0), -Math.PI / 2, 0, 1));
            // Merging the boxes [1..2,1..2] and [3..5,2..4] gives [1..5,1..4]. Merging that with
            // an empty RectangleD leaves it unchanged.
            Assert.Equal("(L1,B1)-(R5,T4):[W4,H3]", GeomCalc.Merge(new RectangleD(), GeomCalc.Merge(new RectangleD(1, 1, 1, 1), new RectangleD(3, 2, 2, 2))).ToString());

            var toLocal = Calc.CreateCoordTransMatrix(new PointD(10, 10), new PointD(0, 1));
            var p1 = new PointD(10, 15);
            GeomCalc.Transform(toLocal, p1);
            // The matrix maps (10,10) to the origin with (0,1) as the local x axis. (10,15) lies 5
            // along that axis, so it becomes (5,0).
            Near(5, 0, p1);

            var pts = new List<PointD> { new PointD(0, 0), new PointD(0, 0.05), new PointD(5, 0), new PointD(10, 0), new PointD(10, 5) };
            Calc.RemoveSamePoints(pts);
            Calc.RemoveMidVertexInSameLine(pts);
            // (0,0.05) falls within tolerance of (0,0) and is dropped. (5,0) lies on the straight
            // run from (0,0) to (10,0) and is dropped next.
            Assert.Equal("(0,0) (10,0) (10,5)", string.Join(" ", pts));

            // Three sites: three edges meeting at the circumcentre (5, 4.25).
            var vor = new Voronoi(0.1).Generate(new List<PointD> { new PointD(2, 2), new PointD(8, 2), new PointD(5, 8) }, 0, 10, 0, 10);
            // Equal distance to (2,2) and (8,2) gives x = 5. Equal distance to (5,8) gives 9 +
            // (y-2)² = (8-y)², so y = 51/12 = 4.25.
            Assert.Equal(3, vor.Count);
            Assert.All(vor, e => Assert.True(Calc.IsSamePoint(e.P1, new PointD(5, 4.25)) || Calc.IsSamePoint(e.P2, new PointD(5, 4.25))));
        }

        [Fact]
        public void DragRect_AndStringCutter()
        {
            var drag = new DragRect(true, new Point(10, 20));
            drag.UpdateP2(new Point(4, 30));
            // Rect normalises the two corners, whatever the drag direction, into left 4, top 20,
            // width 6 and height 10.
            Assert.Equal(new Rectangle(4, 20, 6, 10), drag.Rect);
            // With the first argument true, y grows downwards. The drag from (10,20) to (4,30)
            // therefore runs from right-top to left-bottom.
            Assert.Equal(DragDirect.RTLB, drag.DirectDirect);

            var dragD = new DragRectD(false, 1.7, 2);
            dragD.UpdateP2(new PointD(4.2, 0.5));
            // The integer Rect takes the whole parts of the corners: 1.7 to 1, 0.5 to 0, 4.2 to 4
            // and 2 to 2. RectD keeps the exact values.
            Assert.Equal(new Rectangle(1, 0, 3, 2), dragD.Rect);
            Assert.Equal("(L1.7,B0.5)-(R4.2,T2):[W2.5,H1.5]", dragD.RectD.ToString());
            // With false, y grows upwards. The drag from (1.7,2) to (4.2,0.5) runs from left-top
            // to right-bottom.
            Assert.Equal(DragDirect.LTBR, dragD.DirectDirect);

            var cutter = new StringCutter();
            using (var font = new Font(FontFamily.GenericSansSerif, 10))
            {
                var text = "abcdefghijklmnopqrstuvwxyz";
                // The width of the first ten letters sets the limit, so the full alphabet must be
                // shortened or broken.
                var width = TextShape.MeasureSize("abcdefghij", font, 1).Width;
                var truncated = cutter.Cut(text, font, width, 100, StringCutter.CutMethod.Truncate);
                Assert.EndsWith("...", truncated);
                Assert.True(truncated.Length < text.Length);
                // Warp keeps every character and only inserts line breaks. Removing the breaks
                // gives back the input.
                var wrapped = cutter.Cut(text, font, width, 1000, StringCutter.CutMethod.Warp);
                Assert.Contains("\n", wrapped);
                Assert.Equal(text, wrapped.Replace("\n", ""));
                // None returns the text unchanged, however wide it is.
                Assert.Equal(text, cutter.Cut(text, font, width, 100, StringCutter.CutMethod.None));
            }
        }

        [Fact]
        public void Polygon_SetClockwiseReordersEdgesAndPath()
        {
            var square = Rect(0, 0, 10, 10);
            Assert.Equal("Line:(0,0) - (10,0)", square.Edges[0].ToString());
            Assert.Equal(new PointF(0, 0), square.GraphicsPath.PathPoints[0]);
            // SetClockwise(true) puts the vertices in the order (0,10), (10,10), (10,0), (0,0).
            // Both Edges and GraphicsPath follow the new order.
            square.SetClockwise(true);
            Assert.Equal("Line:(0,10) - (10,10)", square.Edges[0].ToString());
            Assert.Equal(new PointF(0, 10), square.GraphicsPath.PathPoints[0]);
        }

        [Fact]
        public void ConvexQuadSplitter_AnyWinding()
        {
            // Each piece has an area and is convex: a quad's diagonals cross.
            void Check(List<Polygon> pieces, double area)
            {
                Assert.Equal(area, Area(pieces));
                // A quad is convex exactly when its diagonals q0-q2 and q1-q3 cross. A zero area
                // would mark a degenerate piece.
                Assert.All(pieces, q => Assert.True(q.CalcArea() != 0 && (q.VertexCount == 3
                    || Calc.IntersectSeg(new Line(q[0], q[2]), new Line(q[1], q[3])) != null), q.ToString()));
            }

            // The same L as earlier, reflected top to bottom and given in clockwise order, still
            // covers 300.
            var cwL = new Polygon(new List<PointD> { new PointD(0, 20), new PointD(10, 20), new PointD(10, 10),
                new PointD(20, 10), new PointD(20, 0), new PointD(0, 0) });
            Check(Calc.SplitSurfaceToRectOrTriangle(cwL), 300);
            Check(Calc.SplitSurfaceToRectOrTriangle(new PolygonSurface(Rect(0, 0, 30, 30), new List<Polygon> { Rect(10, 10, 20, 20) })), 800);
            // Clockwise holes whose lower edges lie on y = 10: no diagonal may run along them.
            var holes = new List<Polygon> { Rect(10, 10, 20, 20), Rect(30, 10, 40, 20) };
            holes.ForEach(h => h.ReverseVertex());
            // 50x30 minus two 10x10 holes is 1500 - 200 = 1300.
            Check(Calc.SplitSurfaceToRectOrTriangle(new PolygonSurface(Rect(0, 0, 50, 30), holes)), 1300);
        }

        [Fact]
        public void BoundarySplitter_CrossingLines()
        {
            var pieces = new PolygonBoundarySplitter(Calc, Rect(0, 0, 10, 10),
                new List<Line> { new Line(4, -5, 4, 15), new Line(-5, 6, 15, 6) }).Exetute();
            // The lines x = 4 and y = 6 give four pieces: 4x4 = 16, 6x4 = 24, 4x6 = 24 and 6x6 =
            // 36.
            Assert.Equal(new double[] { 16, 24, 24, 36 }, pieces.Select(p => Math.Abs(p.CalcArea())).OrderBy(a => a));
        }

        [Fact]
        public void RouteAdjuster_ClampedObstacleBounds()
        {
            // The gap of 6 is parted at 13, beside and above the first obstacle.
            foreach (var (second, bounds) in new[] {
                (Rect(16, 0, 26, 10), "(L-5,B-5)-(R13,T15):[W18,H20] (L13,B-5)-(R31,T15):[W18,H20]"),
                (Rect(0, 16, 10, 26), "(L-5,B-5)-(R15,T13):[W20,H18] (L-5,B13)-(R15,T31):[W20,H18]") })
            {
                // The first obstacle grown by 5 spans -5..15. The second spans 11..31 along
                // whichever axis it is shifted. The original gap from 10 to 16 has its middle at
                // 13.
                var info = new RouteGenerateShapeInfo { Surface = new PolygonSurface(Rect(-50, -50, 100, 100)) };
                info.Obstacles.AddRange(new[] { Rect(0, 0, 10, 10), second });
                info.AdjustedInflatedObstacles.AddRange(info.Obstacles.Select(o => new PolygonInflector(Calc, o, -5).Calculate()));
                new RouteGenerateShapeInfoAdjuster(Calc, info, 2).Execute();
                // Only the shared side moves to 13, leaving widths or heights of 18. The other
                // extents keep their grown values.
                Assert.Equal(bounds, string.Join(" ", info.AdjustedInflatedObstacles.Select(o => o.Bound)));
            }
        }

        [Fact]
        public void Arc_BoundAfterUndoAndSet()
        {
            var arc = new Arc(new PointD(0, 0), 2, 0, 90);
            var m = new Matrix();
            m.Rotate(90);
            var undo = arc.Transform(m);
            // A quarter turn moves the arc into the second quadrant, so its bound reaches x = -2.
            Near(-2, arc.Bound.Left);
            undo.Restore();
            // Bound as a fresh arc, and a pick over it finds it.
            Assert.Equal(new Arc(new PointD(0, 0), 2, 0, 90).Bound.ToString(), arc.Bound.ToString());
            // The arc passes through about (1.41,1.41), which is inside the box spanning 1..3 on
            // both axes.
            Assert.True(Calc.IsIntersectWith(new RectangleD(1, 1, 2, 2), arc));
            arc.Radius = 5;
            // Setting Radius alone updates the bound.
            Near(5, arc.Bound.Right);
            arc.Scale(2);
            // With the centre at the origin, scaling by 2 takes the radius to 10.
            Near(10, arc.Bound.Right);
        }

        [Fact]
        public void Hatch_RejectsBadSettings()
        {
            var square = Rect(0, 0, 10, 10);
            var surface = new PolygonSurface(square);
            // An unsupported style throws with a message that names it, for both the polygon and
            // the surface overloads.
            Assert.Equal("Percent50 unsupported", Assert.Throws<Exception>(() => Calc.CalcHatchLines(square, HatchStyle.Percent50, 3)).Message);
            Assert.Equal("Percent50 unsupported", Assert.Throws<Exception>(() => Calc.CalcHatchLines(surface, HatchStyle.Percent50, 3)).Message);
            Assert.Throws<Exception>(() => Calc.CalcHatchLines(square, HatchStyle.Horizontal, 0));
            // A spacing of 0 throws for both overloads.
            Assert.Throws<Exception>(() => Calc.CalcHatchLines(surface, HatchStyle.Horizontal, 0));
        }

        [Fact]
        public void BoolOp_SquaresSharingPartOfAnEdge()
        {
            var op = new PolygonBoolOp(Calc);
            // The small square sits in the corner of the large one. Their union is just the large
            // square: one polygon of area 100.
            var inner = op.Add(Rect(0, 0, 10, 10), Rect(0, 0, 5, 5));
            Assert.Single(inner);
            Assert.Equal(100, Area(inner));
            // The second rectangle contains the first, so the union is its own area, 200.
            Assert.Equal(200, Area(op.Add(Rect(0, 0, 10, 10), Rect(0, 0, 10, 20))));
            // A square that only touches along x = 10 removes nothing.
            var diff = op.Subtract(Rect(0, 0, 10, 10), Rect(10, 0, 20, 10));
            Assert.Single(diff);
            Assert.Equal(100, Area(diff));
            // Edge to edge, as before.
            Assert.Equal(200, Area(op.Add(Rect(0, 0, 10, 10), Rect(10, 0, 20, 10))));
            // Each polygon keeps the shared part of the edge, cut where the other one ends.
            var pruned = op.PrunePolygonMutually(Rect(0, 0, 10, 10), Rect(10, 0, 20, 5));
            // Both areas stay 100 and 50. The first square gains the vertex (10,5) where the
            // second one's top edge meets x = 10, giving 5 vertices.
            Assert.Equal(new[] { 100.0, 50.0 }, pruned.Select(p => Area(new[] { p })));
            Assert.Equal(5, pruned[0].VertexCount);
        }

        [Fact]
        public void Inflectors_ClockwiseShrinkMatchesCounterClockwise()
        {
            var tab = new Polygon(new List<PointD> { new PointD(0, 0), new PointD(40, 0), new PointD(40, 20), new PointD(20, 20),
                new PointD(20, 30), new PointD(15, 30), new PointD(15, 20), new PointD(0, 20) });
            var cw = new Polygon(tab);
            cw.ReverseVertex();
            // The tab is 5 wide, less than twice the shrink distance of 3, so its offset sides
            // pass each other. The clockwise result must match the counter-clockwise one vertex
            // for vertex once reversed.
            foreach (Func<Polygon, Polygon> shrink in new Func<Polygon, Polygon>[] {
                p => new PolygonInflector(Calc, p, 3).Calculate(), p => new PolygonInflector2(Calc, p, 3).Calculate() })
            {
                var ccwResult = shrink(tab);
                var cwResult = shrink(cw);
                Assert.True(cwResult.IsClockwise);
                cwResult.ReverseVertex();
                Assert.Equal(ccwResult.ToString(), cwResult.ToString());
            }
        }

        [Fact]
        public void Polyline_ScaleRefreshesBoundAndEdges()
        {
            var polyline = new Polyline(new List<PointD> { new PointD(0, 0), new PointD(10, 5) });
            Assert.Equal("Line:(0,0) - (10,5)", polyline.Edges[0].ToString());
            Assert.Equal(10, polyline.Bound.Width);
            // With the first vertex at the origin, Scale(2) doubles the other vertex. The edges
            // and the bound follow.
            polyline.Scale(2);
            Assert.Equal("Line:(0,0) - (20,10)", polyline.Edges[0].ToString());
            Assert.Equal("(L0,B0)-(R20,T10):[W20,H10]", polyline.Bound.ToString());
        }

        [Fact]
        public void DragRect_DirectionWithYUpwards()
        {
            var drag = new DragRect(false, new Point(0, 10));
            // With y growing upwards, (0,10) is the left-top corner and (10,0) is the right-bottom
            // corner.
            drag.UpdateP2(new Point(10, 0));
            Assert.Equal(DragDirect.LTBR, drag.DirectDirect);
            var dragD = new DragRectD(false, 10, 10);
            dragD.UpdateP2(new PointD(0, 0));
            Assert.Equal(DragDirect.RTLB, dragD.DirectDirect);
            // Each UpdateP2 is measured against the same first point (10,10). The end point (0,20)
            // is left and above it, so the drag runs from right-bottom to left-top.
            dragD.UpdateP2(new PointD(0, 20));
            Assert.Equal(DragDirect.RBLT, dragD.DirectDirect);
        }

        [Fact]
        public void LayerItemList_RemoveRangeAndRemoveAllRenumber()
        {
            var opt = new LineDrawOption(Color.Black, 1, LineStyle.Solid);
            var a = new LineShape(new Line(0, 0, 1, 0), opt);
            var b = new LineShape(new Line(0, 0, 2, 0), opt);
            var c = new LineShape(new Line(0, 0, 3, 0), opt);
            var list = new LayerItemList<AbstractShape> { a, b, c };
            // Removing a from the front leaves b and c at positions 0 and 1.
            list.RemoveRange(0, 1);
            Assert.Equal(new[] { 0, 1 }, new[] { list.IndexOf(b), list.IndexOf(c) });
            list.Insert(0, a);
            // Inserting a again and then removing it by predicate returns b and c to positions 0
            // and 1.
            list.RemoveAll(x => x == a);
            Assert.Equal(new[] { 0, 1 }, new[] { list.IndexOf(b), list.IndexOf(c) });
        }
    }
}

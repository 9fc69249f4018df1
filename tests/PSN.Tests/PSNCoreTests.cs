/*
 * Feeds PostScript source to an ExecutionContext built over an Interpreter that paints onto a
 * RecordingDevice. The checks then look at what the device was handed (path points, colour, line
 * width, fill rule) and at what is left on the operand stack. Each test builds a new device and
 * context, so no state passes between tests. Xy flattens a sub-path's points into x, y pairs
 * rounded to six places, and Num reads a number from the stack by a negative index, -1 being the
 * top.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using DALVEREX.Telnora;
using PSN;
using Xunit;

namespace PSN.Tests
{
    /// <summary>
    /// Runs PostScript through Interpreter and ExecutionContext as PS2DXF joins them, and checks
    /// what reaches the device.
    /// </summary>
    public class PSNCoreTests
    {
        /// <summary>
        /// One device call: a stroke when Fill is false, with its line width, or a fill with its
        /// fill rule.
        /// </summary>
        class Painted
        {
            public bool Fill;
            public Color Color;
            public double LineWidth;
            public FillMode Mode;
            public List<SubPath> SubPaths = new List<SubPath>();
        }

        /// <summary>
        /// Keeps a copy of every stroked or filled path, since the interpreter clears its path after
        /// painting.
        /// </summary>
        class RecordingDevice : Device
        {
            public List<Painted> Painted = new List<Painted>();
            /// <summary>
            /// Returned as DefaultMatrix; a test sets it before running to see device scaling
            /// applied to the path points.
            /// </summary>
            public Matrix2d Default = new Matrix2d();

            public override void Clear() { }
            public override void PageDone() { }
            public override void DefaultClip(out double x1, out double y1, out double x2, out double y2)
            {
                x1 = 0; y1 = 0; x2 = 100; y2 = 100;
            }
            public override Matrix2d DefaultMatrix => Default;
            public override void DrawPath(PSN.Path path, Color color, double lwt, Matrix2d transform)
            {
                Painted.Add(new Painted { Color = color, LineWidth = lwt, SubPaths = new PSN.Path(path).SubPaths });
            }
            public override void FillPath(PSN.Path path, Color color, FillMode fillmode)
            {
                Painted.Add(new Painted { Fill = true, Color = color, Mode = fillmode, SubPaths = new PSN.Path(path).SubPaths });
            }
            /// <summary>
            /// Images and messages are not recorded by this device.
            /// </summary>
            public override void DrawImage(Image img, Point2d pos, Point2d xaxis, Point2d yaxis) { }
            public override void Message(string txt) { }
        }

        static ExecutionContext Run(RecordingDevice dev, string src)
        {
            ExecutionContext ctx = new ExecutionContext(new Interpreter(dev));
            ctx.DoString(src);
            return ctx;
        }

        static double[] Xy(SubPath sp)
        {
            // Rounding to six places lets exact expected values be compared after transforms such
            // as a 90 degree rotation.
            return sp.Points.SelectMany(p => new[] { Math.Round(p.x, 6), Math.Round(p.y, 6) }).ToArray();
        }

        static double Num(ExecutionContext ctx, int idx)
        {
            return ((TNumber)ctx.PeekOp(idx)).RealValue;
        }

        [Fact]
        public void StackOperatorsFeedTheirResultsToPathOperators()
        {
            RecordingDevice dev = new RecordingDevice();
            // Traced: exch makes the moveto 2 1; dup pop leaves 3 4; 4 2 roll turns 5 6 7 8 into 7
            // 8 5 6, so 5 6 is drawn before 7 8; 2 copy pop pop leaves 12 13; cleartomark drops 9
            // 9; 1 index on 10 11 draws 11 10 and pop takes the 10, so count pushes 0.
            ExecutionContext ctx = Run(dev,
                "1 2 exch moveto 3 4 dup pop lineto 5 6 7 8 4 2 roll lineto lineto " +
                "12 13 2 copy pop pop lineto mark 9 9 cleartomark 10 11 1 index lineto pop " +
                "stroke count");
            Assert.Equal(new double[] { 2, 1, 3, 4, 5, 6, 7, 8, 12, 13, 11, 10 }, Xy(dev.Painted.Single().SubPaths.Single()));
            Assert.Equal(0, ((TInt)ctx.OpStack.Single()).IntValue);
        }

        [Fact]
        public void ControlOperatorsLoopBranchAndCatchErrors()
        {
            RecordingDevice dev = new RecordingDevice();
            // Traced: repeat draws three 10-point steps; for passes 0, 10 and 20 as x, each
            // starting a new sub-path 5 high; exit leaves the loop before 9 9 rlineto, then if and
            // ifelse add 1 0 and 0 1.
            ExecutionContext ctx = Run(dev,
                "0 0 moveto 3 { 10 0 rlineto } repeat " +
                "0 10 20 { 50 moveto 0 5 rlineto } for " +
                "{ 0 100 moveto 5 5 rlineto exit 9 9 rlineto } loop " +
                "true { 1 0 rlineto } if false { 9 9 rlineto } { 0 1 rlineto } ifelse stroke " +
                "{ nosuchoperator } stopped");
            List<SubPath> sps = dev.Painted.Single().SubPaths;
            Assert.Equal(new double[] { 0, 0, 10, 0, 20, 0, 30, 0 }, Xy(sps[0]));
            Assert.Equal(new double[] { 0, 50, 0, 55, 10, 50, 10, 55, 20, 50, 20, 55 }, sps.Skip(1).Take(3).SelectMany(Xy).ToArray());
            Assert.Equal(new double[] { 0, 100, 5, 105, 6, 105, 6, 106 }, Xy(sps[4]));
            // The stopped around the unknown name leaves true on top.
            Assert.True(((TBool)ctx.OpStack.Last()).Value);

            // An exit with no loop around it is an invalidexit error.
            Stop err = Assert.Throws<Stop>(() => Run(new RecordingDevice(), "{ exit } stopped"));
            // This error is not caught by the surrounding stopped but leaves DoString as a Stop
            // whose message begins with the error name.
            Assert.StartsWith("invalidexit", err.Message);
        }

        [Fact]
        public void CopyOfAFileObjectStillReadsTheFile()
        {
            string file = System.IO.Path.GetTempFileName();
            // The first line is a PostScript comment, so only the moveto, lineto and stroke draw.
            System.IO.File.WriteAllText(file, "% drawing\n0 0 moveto 5 5 lineto stroke");
            RecordingDevice dev = new RecordingDevice();
            ExecutionContext ctx = new ExecutionContext(new Interpreter(dev));
            ctx.PushOp(TFile.CreateFromFile(file));
            // dup copies the file object, cvx makes the copy executable and exec runs it, which
            // still reads the drawing.
            ctx.DoString("dup cvx exec");
            System.IO.File.Delete(file);
            Assert.Equal(new double[] { 0, 0, 5, 5 }, Xy(dev.Painted.Single().SubPaths.Single()));
        }

        [Fact]
        public void MatrixOperatorsTransformUserSpaceOntoTheDeviceMatrix()
        {
            RecordingDevice dev = new RecordingDevice();
            dev.Default = Matrix2d.CreateScaling(0.5, 0.5);
            // Traced for 0 0: rotation leaves it, translate gives 10 20, scale gives 20 60 and the
            // device's 0.5 gives 10 30; 1 0 turns to 0 1, then 10 21, 20 63 and 10 31.5; after
            // initmatrix only the default matrix acts, so 4 4 lands at 2 2.
            ExecutionContext ctx = Run(dev, "2 3 scale 10 20 translate 90 rotate 0 0 moveto 1 0 lineto " +
                "initmatrix 4 4 lineto stroke 6 array defaultmatrix 0 get");
            Assert.Equal(new double[] { 10, 30, 10, 31.5, 2, 2 }, Xy(dev.Painted.Single().SubPaths.Single()));
            // defaultmatrix fills the array with the device's matrix, whose first element is the
            // 0.5 scale.
            Assert.Equal(0.5, Num(ctx, -1));
        }

        [Fact]
        public void PathOperatorsBuildLinesCurvesArcsAndClosedSubpaths()
        {
            RecordingDevice dev = new RecordingDevice();
            // With no current point, arc starts at 60 50 (radius 10 at 0 degrees) and ends at 50
            // 60 after 90 degrees; its control points stay inside 50 50 .. 60 60.
            ExecutionContext ctx = Run(dev,
                "0 0 moveto 10 0 lineto 10 10 lineto closepath " +
                "20 0 moveto 30 0 30 10 20 10 rcurveto stroke " +
                "50 50 10 0 90 arc currentpoint pathbbox");
            List<SubPath> sps = dev.Painted.Single().SubPaths;
            Assert.True(sps[0].Closed);
            // Each point's type names the segment that leaves it; the last point is None, and the
            // closing edge is shown by Closed.
            Assert.Equal(new[] { PathPointType.LineTo, PathPointType.LineTo, PathPointType.None }, sps[0].Points.Select(p => p.Type).ToArray());
            Assert.False(sps[1].Closed);
            // The rcurveto offsets count from 20 0, giving the controls 50 0 and 50 10 and the end
            // 40 10.
            Assert.Equal(new double[] { 20, 0, 50, 0, 50, 10, 40, 10 }, Xy(sps[1]));
            Assert.Equal(PathPointType.CurveTo, sps[1].Points[0].Type);
            // currentpoint after the quarter arc, then the arc's box (control points included)
            Assert.Equal(new double[] { 50, 60, 50, 50, 60, 60 }, Enumerable.Range(0, 6).Select(i => Math.Round(Num(ctx, i - 6), 4)));

            // arcto on a straight line gives the corner as both tangent points; the box of a turned
            // square holds all four of its corners
            ctx = Run(new RecordingDevice(), "0 0 moveto 50 0 100 0 5 arcto newpath 45 rotate 0 0 moveto 100 0 lineto 100 100 lineto 0 100 lineto pathbbox");
            // A collinear arcto pushes the corner 50 0 twice; the turned square's device box,
            // mapped back through the rotation, turns a corner such as -70.7 0 into -50 50, so the
            // box spans -50 to 150.
            Assert.Equal(new double[] { 50, 0, 50, 0, -50, -50, 150, 150 }, Enumerable.Range(0, 8).Select(i => Math.Round(Num(ctx, i - 8), 4)));

            Stop err = Assert.Throws<Stop>(() => Run(new RecordingDevice(), "newpath 1 1 lineto"));
            // A lineto right after newpath has no current point.
            Assert.StartsWith("nocurrentpoint", err.Message);
        }

        [Fact]
        public void PaintOperatorsHandColourFillRuleAndLineWidthToTheDevice()
        {
            RecordingDevice dev = new RecordingDevice();
            Run(dev,
                "1 0 0 setrgbcolor 3 setlinewidth 0 0 moveto 5 0 lineto stroke " +
                "0.5 setgray 0 0 moveto 5 0 lineto 5 5 lineto fill " +
                "0 1 1 0 setcmykcolor 0 0 moveto 5 5 lineto 0 5 lineto eofill " +
                "nulldevice 0 0 moveto 5 5 lineto stroke");
            // what is painted after nulldevice goes nowhere
            Assert.Equal(3, dev.Painted.Count);
            Assert.False(dev.Painted[0].Fill);
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), dev.Painted[0].Color.ToArgb());
            Assert.Equal(3.0, dev.Painted[0].LineWidth);
            // fill uses the nonzero winding rule and eofill the even-odd rule, reported as
            // FillMode.Winding and Alternate.
            Assert.Equal(FillMode.Winding, dev.Painted[1].Mode);
            // 0.5 gray gives 127 rather than 128: 0.5 x 255 = 127.5 and the fraction is dropped.
            Assert.Equal(Color.FromArgb(127, 127, 127).ToArgb(), dev.Painted[1].Color.ToArgb());
            // fill closes the open triangle by itself.
            Assert.True(dev.Painted[1].SubPaths.Single().Closed);
            Assert.Equal(FillMode.Alternate, dev.Painted[2].Mode);
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), dev.Painted[2].Color.ToArgb());
        }

        [Fact]
        public void GraphicStateIsSavedRestoredAndConvertedBetweenColourModels()
        {
            RecordingDevice dev = new RecordingDevice();
            // The last two values pushed are currentlinewidth and the length of the dash array
            // after initgraphics, so the HSB and gray values sit at -6 to -3.
            ExecutionContext ctx = Run(dev,
                "3 setlinewidth 0 0 1 setrgbcolor " +
                "gsave 7 setlinewidth 0 1 1 sethsbcolor 0 0 moveto 1 1 lineto stroke grestore " +
                "0 0 moveto 1 1 lineto stroke " +
                "0 1 0 setrgbcolor currenthsbcolor currentgray " +
                "[3] 0 setdash copypage currentlinewidth initgraphics currentdash pop length");
            // The stroke inside gsave uses width 7 and HSB 0 1 1, which is red; grestore brings
            // back width 3 and blue for the second stroke.
            Assert.Equal(7.0, dev.Painted[0].LineWidth);
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), dev.Painted[0].Color.ToArgb());
            Assert.Equal(3.0, dev.Painted[1].LineWidth);
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), dev.Painted[1].Color.ToArgb());
            // green is hue 1/3, full saturation and brightness; its gray is 0.59
            Assert.Equal(new double[] { 0.3333, 1, 1, 0.59 }, Enumerable.Range(0, 4).Select(i => Math.Round(Num(ctx, i - 6), 4)));
            // copypage keeps the graphics state; initgraphics makes lines solid again
            Assert.Equal(new double[] { 3, 0 }, new[] { Num(ctx, -2), Num(ctx, -1) });
        }

        [Fact]
        public void ShowFillsTheGlyphOutlinesOfTheSelectedFont()
        {
            RecordingDevice dev = new RecordingDevice();
            // FontType 99 is pushed first, then currentpoint's x and y, so they are read at -3, -2
            // and -1.
            ExecutionContext ctx = Run(dev,
                "currentfont /FontType get /Helvetica findfont 20 scalefont setfont 10 10 moveto (I) show currentpoint");
            // before any setfont, currentfont gives the default system font
            Assert.Equal(99, Num(ctx, -3));
            Painted glyph = dev.Painted.Single();
            Assert.True(glyph.Fill);
            Assert.NotEmpty(glyph.SubPaths);
            // the capital I stands between the pen and its advance, about 0.7 em high (the lone
            // point left in the path is where the pen moved on to)
            List<PathPoint> pts = glyph.SubPaths.Where(sp => sp.Points.Count > 1).SelectMany(sp => sp.Points).ToList();
            Assert.InRange(pts.Min(p => p.x), 10, 15);
            // The glyph's right edge lies no further right than the pen's new x, read at -2.
            Assert.InRange(pts.Max(p => p.x), 10, Num(ctx, -2));
            Assert.InRange(pts.Max(p => p.y) - pts.Min(p => p.y), 12, 16);
            // the pen moved on by the advance width of the glyph
            Assert.InRange(Num(ctx, -2), 12, 20);
            // The pen moves along the baseline, so y stays at 10.
            Assert.Equal(10.0, Num(ctx, -1), 6);
        }
    }
}

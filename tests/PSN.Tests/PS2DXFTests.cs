using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PS2DXF;
using Xunit;

// These tests redirect Console.Out, which the test classes share: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSN.Tests
{
    /// <summary>
    /// Runs the PS2DXF program as a user does, through its Main, and reads the DXF it writes.
    /// </summary>
    public class PS2DXFTests
    {
        class Polyline
        {
            public int Color;
            public bool Closed;
            public List<double[]> Vertices = new List<double[]>();
        }

        static int RunProgram(out string output, params string[] args)
        {
            TextWriter old = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            try
            {
                return (int)typeof(DXFOutDevice).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(old);
                output = sw.ToString();
            }
        }

        static string SamplePath
        {
            get { return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.ps"); }
        }

        /// <summary>
        /// Reads the POLYLINE entities of a DXF: colour (62), closed flag (70) and VERTEX points.
        /// </summary>
        static List<Polyline> ReadPolylines(string file)
        {
            string[] l = File.ReadAllLines(file).Select(s => s.Trim()).ToArray();
            List<Polyline> res = new List<Polyline>();
            Polyline cur = null;
            bool inVertex = false;
            // a DXF is a list of group code / value line pairs
            for (int i = 0; i + 1 < l.Length; i += 2)
            {
                string code = l[i], val = l[i + 1];
                if (code == "0")
                {
                    inVertex = val == "VERTEX";
                    if (val == "POLYLINE")
                        res.Add(cur = new Polyline());
                    if (inVertex)
                        cur.Vertices.Add(new double[2]);
                }
                else if (inVertex && (code == "10" || code == "20"))
                    cur.Vertices.Last()[code == "10" ? 0 : 1] = double.Parse(val, CultureInfo.InvariantCulture);
                else if (!inVertex && cur != null && code == "62")
                    cur.Color = int.Parse(val);
                else if (!inVertex && cur != null && code == "70")
                    cur.Closed = val == "1";
            }
            return res;
        }

        [Fact]
        public void ConvertingTheSampleWritesItsShapesInMillimetres()
        {
            string dxf = System.IO.Path.GetTempFileName();
            string output;
            Assert.Equal(0, RunProgram(out output, SamplePath, dxf));
            Assert.Contains("Done.", output);
            List<Polyline> polys = ReadPolylines(dxf);
            // -l ("lines only") hands fills on as strokes, and the writer writes both as outlines
            // without a line weight: the output is the same
            string dxfl = System.IO.Path.GetTempFileName();
            Assert.Equal(0, RunProgram(out output, "-l", SamplePath, dxfl));
            Assert.Equal(File.ReadAllText(dxf), File.ReadAllText(dxfl));
            File.Delete(dxf);
            File.Delete(dxfl);

            // frame, triangle, curve, ellipse, square, then the outlines of "PS2DXF"
            // (P, S, 2, D, X, F: 8 contours)
            Assert.Equal(13, polys.Count);
            Assert.Equal(new[] { 1, 5, 94, 8, 30 }, polys.Take(5).Select(p => p.Color));
            Assert.All(polys.Skip(5), p => Assert.Equal(7, p.Color));
            // only the curve is open; the ellipse and the glyph outlines are closed
            Assert.Equal(new[] { true, true, false, true, true }, polys.Take(5).Select(p => p.Closed));
            Assert.All(polys.Skip(5), p => Assert.True(p.Closed));

            // 72 72 .. 523 770 points is 25.4 25.4 .. 184.5 271.6 mm
            Assert.Equal(new[] { 25.4, 25.4, 184.503, 25.4, 184.503, 271.639, 25.4, 271.639 },
                polys[0].Vertices.SelectMany(v => v).Select(d => Math.Round(d, 3)));
            // the curve ends where it was drawn to, 500 150
            Assert.Equal(176.389, Math.Round(polys[2].Vertices.Last()[0], 3));
            Assert.Equal(52.917, Math.Round(polys[2].Vertices.Last()[1], 3));
            // the ellipse is twice as wide as high: 80 by 40 points around 400 450
            Assert.Equal(56.444, Math.Round(polys[3].Vertices.Max(v => v[0]) - polys[3].Vertices.Min(v => v[0]), 3));
            Assert.Equal(28.222, Math.Round(polys[3].Vertices.Max(v => v[1]) - polys[3].Vertices.Min(v => v[1]), 3));
            // the text sits on its base line at 650 points, starting at 100
            Assert.All(polys.Skip(5).SelectMany(p => p.Vertices), v => Assert.InRange(v[1], 225, 245));
            Assert.InRange(polys.Skip(5).SelectMany(p => p.Vertices).Min(v => v[0]), 35.2, 38);
        }

        [Fact]
        public void FewerThanTwoArgumentsPrintTheUsage()
        {
            string output;
            Assert.Equal(-1, RunProgram(out output, SamplePath));
            Assert.Contains("Usage: PS2DXF [options] infile.ps outfile.dxf", output);
            Assert.Contains("-l Output lines only", output);
        }

        [Fact]
        public void MissingInputFileIsReported()
        {
            string output;
            Assert.Equal(-1, RunProgram(out output, "/no/such/file.ps", "out.dxf"));
            Assert.Contains("Error: cant open infile '/no/such/file.ps'", output);
        }
    }
}

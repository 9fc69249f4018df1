/*
 * Runs PostScript through ExecutionContext to check file objects and currentfile reads,
 * SubFileDecode, inline image data, save and restore, resources and the errors raised as Stop. It
 * also checks an eexec-encrypted Type 1 font that the test builds itself. Stack returns the final
 * operand stack as space-separated ToString forms, and AssertError expects a Stop whose message
 * begins with the error name and " :". The font is assembled in three steps: Charstring encodes a
 * glyph program, Encrypt enciphers it with key 4330, and Latin1 enciphers the Private dictionary
 * holding the charstrings with the eexec key before it follows currentfile eexec.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;
using DALVEREX.Telnora;
using PSN;
using Xunit;

namespace PSN.Tests
{
    /// <summary>
    /// Files and inline data, eexec and embedded Type 1 fonts, save/restore, resources and the
    /// error path, run as PostScript through ExecutionContext.
    /// </summary>
    public class PSNFileVMTests
    {
        /// <summary>
        /// Records each fill, each image's three placement points and its pixels in row order, and
        /// every message.
        /// </summary>
        class RecordingDevice : Device
        {
            public List<PSN.Path> Fills = new List<PSN.Path>();
            public List<Point2d[]> Images = new List<Point2d[]>();
            public List<Color> ImagePixels = new List<Color>();
            public List<string> Messages = new List<string>();

            public override void Clear() { }
            public override void PageDone() { }
            public override void DefaultClip(out double x1, out double y1, out double x2, out double y2)
            {
                x1 = 0; y1 = 0; x2 = 100; y2 = 100;
            }
            public override Matrix2d DefaultMatrix => new Matrix2d();
            public override void DrawPath(PSN.Path path, Color color, double lwt, Matrix2d transform) { }
            /// <summary>
            /// A copy is stored rather than the interpreter's own path object.
            /// </summary>
            public override void FillPath(PSN.Path path, Color color, FillMode fillmode) { Fills.Add(new PSN.Path(path)); }
            public override void DrawImage(Image img, Point2d pos, Point2d xaxis, Point2d yaxis)
            {
                Images.Add(new[] { pos, xaxis, yaxis });
                // The cast requires the image to arrive as a Bitmap.
                Bitmap b = (Bitmap)img;
                for (int y = 0; y < b.Height; y++)
                    for (int x = 0; x < b.Width; x++)
                        ImagePixels.Add(b.GetPixel(x, y));
            }
            public override void Message(string txt) { Messages.Add(txt); }
        }

        static ExecutionContext Run(string src, RecordingDevice dev = null)
        {
            // A device is made when none is passed, for tests that only look at the stack.
            ExecutionContext ctx = new ExecutionContext(new Interpreter(dev ?? new RecordingDevice()));
            ctx.DoString(src);
            return ctx;
        }

        static string Stack(string src)
        {
            return string.Join(" ", Run(src).OpStack.Select(o => o.ToString()));
        }

        static void AssertError(string error, string src)
        {
            Stop err = Assert.Throws<Stop>(() => Run(src));
            // The name must be followed by a space and a colon, so "undefined" does not match an
            // "undefinedresource" message.
            Assert.StartsWith(error + " :", err.Message);
        }

        /// <summary>
        /// A Type 1 charstring: ints are numbers, strings are commands (the Type 1 font format's
        /// encoding).
        /// </summary>
        static byte[] Charstring(params object[] items)
        {
            // One-byte command codes; the escape commands below are written as 12 followed by
            // their code.
            Dictionary<string, byte> cmd = new Dictionary<string, byte> {
                { "hsbw", 13 }, { "rmoveto", 21 }, { "rlineto", 5 }, { "rrcurveto", 8 }, { "closepath", 9 }, { "endchar", 14 } };
            Dictionary<string, byte> escape = new Dictionary<string, byte> { { "callothersubr", 16 }, { "pop", 17 }, { "setcurrentpoint", 33 } };
            List<byte> res = new List<byte>();
            foreach (object o in items)
            {
                if (o is string)
                {
                    if (escape.ContainsKey((string)o)) res.AddRange(new byte[] { 12, escape[(string)o] });
                    else res.Add(cmd[(string)o]);
                    continue;
                }
                int v = (int)o;
                // Numbers from -107 to 107 take one byte: 0 is 139 and 100 is 239.
                if (v >= -107 && v <= 107)
                    res.Add((byte)(v + 139));
                else if (v >= 108 && v <= 1131)
                    res.AddRange(new[] { (byte)((v - 108) / 256 + 247), (byte)((v - 108) % 256) });
                else
                    res.AddRange(new[] { (byte)((-v - 108) / 256 + 251), (byte)((-v - 108) % 256) });
            }
            return res.ToArray();
        }

        /// <summary>
        /// The Type 1 encryption (eexec r = 55665, charstrings r = 4330) behind four zero bytes.
        /// </summary>
        static string Encrypt(byte[] plain, int r)
        {
            StringBuilder sb = new StringBuilder();
            // Four zero bytes go in front of the plain text, and their cipher bytes are part of
            // the output.
            foreach (byte p in new byte[4].Concat(plain))
            {
                // Each cipher byte is the plain byte XOR the high byte of r, and r then advances
                // from the cipher byte: with r = 4330 the first zero byte becomes 4330 >> 8 = 16,
                // and r becomes (16 + 4330) x 52845 + 22719 modulo 65536 = 48945.
                int c = p ^ (r >> 8);
                r = ((c + r) * 52845 + 22719) & 0xFFFF;
                // Each byte is kept as one char from 0 to 255, so the string's length is the byte
                // count that RD reads.
                sb.Append((char)c);
            }
            return sb.ToString();
        }

        static string Latin1(string s)
        {
            // Code page 28591 is ISO-8859-1, which maps each char to one byte.
            return Encrypt(Encoding.GetEncoding(28591).GetBytes(s), 55665);
        }

        [Fact]
        public void CurrentFileReadsTheDataThatFollowsInTheProgram()
        {
            // Traced: readhexstring skips the line breaks and reads 41 42 ff; readline takes the
            // next line; read returns Z as 90, since the newline after read was consumed with the
            // token; the last readline hits the end of the data and pushes false.
            Assert.Equal("(AB\\377) true (first line) true 90 true (last) false",
                Stack("currentfile 3 string readhexstring\n41 42\nff\n" +
                      "currentfile 20 string readline\nfirst line\n" +
                      "currentfile read\nZ currentfile 9 string readline\nlast"));
            // A line longer than the string, abc into 2 bytes, is a rangecheck.
            AssertError("rangecheck", "currentfile 2 string readline\nabc\n");

            string data = System.IO.Path.GetTempFileName();
            File.WriteAllText(data, "hello");
            File.SetLastWriteTimeUtc(data, new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            File.SetLastAccessTimeUtc(data, new DateTime(2021, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            string run = System.IO.Path.GetTempFileName();
            File.WriteAllText(run, "/fromrun 42 def\n%%EOF\n/notrun 1 def\n");
            // Traced: status gives 1 page, 5 bytes, the access time and then the write time set
            // above as Unix seconds, and true; after (hel) the position is 3; setfileposition 2
            // leaves 3 bytes; readstring gets llo and false; bytesavailable at the end is -1;
            // status is true while open and false after closefile; run stops at %%EOF, so notrun
            // is not found.
            Assert.Equal("1 5 1609459200 1577836800 true (hel) true 3 3 (llo) false -1 true false 42 false",
                Stack("(" + data + ") status (" + data + ") (r) file dup 3 string readstring 2 index fileposition 3 index dup 2 setfileposition " +
                      "bytesavailable 4 index 9 string readstring 6 index bytesavailable 7 index status " +
                      "8 index closefile 8 index status 10 -1 roll pop (" + run + ") run fromrun /notrun where"));
            AssertError("undefinedfilename", "(/no/such/file) (r) file");
            File.Delete(data);
            File.Delete(run);
        }

        [Fact]
        public void SubFileDecodeEndsTheDataBeforeItsMarker()
        {
            // the marker is read but is no data, reads after it find the end, the program goes on after it
            Assert.Equal("(abc) false false 1",
                Stack("currentfile 0 (~) /SubFileDecode filter dup 9 string readstring\nabc~ 3 -1 roll read 1"));
            // With count 1 the first END passes as data and the second one ends it.
            Assert.Equal("(aa END bb ) false 1",
                Stack("currentfile 1 (END) /SubFileDecode filter 20 string readstring\naa END bb END 1"));
            // an empty marker: the count is a number of bytes
            Assert.Equal("(abc) false 1", Stack("currentfile 3 () /SubFileDecode filter 9 string readstring\nabc 1"));
            // The filtered data runs as a program and gives 3, then the interpreter resumes after
            // the marker with 4.
            Assert.Equal("3 4", Stack("currentfile 0 (%%EndData) /SubFileDecode filter cvx exec\n1 2 add\n%%EndData\n4"));
            // a marker that begins inside a partial match
            Assert.Equal("(xa) false 1", Stack("currentfile 0 (ab) /SubFileDecode filter 9 string readstring\nxaab 1"));
        }

        [Fact]
        public void ImageWithInlineHexDataReachesTheDevice()
        {
            RecordingDevice dev = new RecordingDevice();
            // The image matrix maps the 2 x 2 image onto the unit square, which translate and
            // scale place at 10 20 with sides of 50.
            ExecutionContext ctx = Run("/picstr 2 string def 10 20 translate 50 50 scale\n" +
                "2 2 8 [2 0 0 2 0 0] {currentfile picstr readhexstring pop} image\n00ff\n8040\n(after)", dev);
            // Each readhexstring call reads one two-byte row, so the data is used up exactly and
            // (after) runs as program text.
            Assert.Equal("(after)", string.Join(" ", ctx.OpStack));
            Point2d[] corners = Assert.Single(dev.Images);
            // The second and third points are the ends of the x and y axes: 10 + 50, 20 and 10, 20
            // + 50.
            Assert.Equal(new double[] { 10, 20, 60, 20, 10, 70 }, corners.SelectMany(p => new[] { p.x, p.y }));
            Assert.Equal(new[] { 0, 255, 128, 64 }, dev.ImagePixels.Select(c => (int)c.R));
            // each row of a 1-bit image starts on a new byte
            dev.ImagePixels.Clear();
            Run("3 2 1 [3 0 0 2 0 0] {<a040>} image", dev);
            // a0 is 1010 0000 and 40 is 0100 0000; only the first three bits of each byte are
            // pixels, giving 1 0 1 and 0 1 0.
            Assert.Equal(new[] { 255, 0, 255, 0, 255, 0 }, dev.ImagePixels.Select(c => (int)c.R));
        }

        [Fact]
        public void EmbeddedType1FontDrawsItsGlyphOutlines()
        {
            // A: a 400 by 700 box from x 100; B: a curve from 300 0 to 500 200; both 600 wide
            string a = Encrypt(Charstring(0, 600, "hsbw", 100, 0, "rmoveto", 400, 0, "rlineto", 0, 700, "rlineto",
                -400, 0, "rlineto", "closepath", "endchar"), 4330);
            string b = Encrypt(Charstring(0, 600, "hsbw", 300, 0, "rmoveto", 100, 0, 100, 100, 0, 100, "rrcurveto",
                "closepath", "endchar"), 4330);
            // C: a flex that ends at 300 200 from the glyph start, then a line up from there
            string c = Encrypt(Charstring(0, 600, "hsbw", 100, 0, "rmoveto", 50, 300, 200, 3, 0, "callothersubr", "pop", "pop",
                "setcurrentpoint", 0, 100, "rlineto", "closepath", "endchar"), 4330);
            // RD reads the given number of bytes from currentfile right after itself, so each
            // charstring's length in chars must be exact; the section ends with currentfile
            // closefile.
            string priv = "dup /Private 8 dict dup begin\n/RD {string currentfile exch readstring pop} executeonly def\n" +
                "/ND {noaccess def} executeonly def\n/Subrs 0 array ND\n" +
                "2 index /CharStrings 3 dict dup begin\n/A " + a.Length + " RD " + a + " ND\n/B " + b.Length + " RD " + b + " ND\n" +
                "/C " + c.Length + " RD " + c + " ND\n" +
                "end\nend\nreadonly put\nnoaccess put\ndup /FontName get exch definefont pop\nmark currentfile closefile\n";
            // After currentfile eexec come the enciphered Private part, 512 zeros in eight lines,
            // and cleartomark.
            string font = "%!PS-AdobeFont-1.0: Test\n10 dict begin\n/FontName /Test def\n/FontType 1 def\n" +
                "/FontMatrix [0.001 0 0 0.001 0 0] readonly def\n/Encoding StandardEncoding def\n" +
                "currentdict end\ncurrentfile eexec\n" + Latin1(priv) + "\n" + string.Concat(Enumerable.Repeat(new string('0', 64) + "\n", 8)) +
                "cleartomark\n";
            RecordingDevice dev = new RecordingDevice();
            ExecutionContext ctx = Run(font + "/Test findfont 100 scalefont setfont 10 10 moveto (AB) show currentpoint", dev);

            // With FontMatrix 0.001 and size 100, one unit is 0.1, so two advances of 600 move the
            // pen from 10 to 130.
            Assert.Equal("130 10", string.Join(" ", ctx.OpStack));
            Assert.Equal(2, dev.Fills.Count);
            // each glyph's path ends with the move to the next glyph
            SubPath box = dev.Fills[0].SubPaths[0];
            Assert.True(box.Closed);
            // 100 0 becomes 10 + 10 = 20, 10, and the 400 by 700 box becomes 40 by 70.
            Assert.Equal(new double[] { 20, 10, 60, 10, 60, 80, 20, 80 }, box.Points.SelectMany(p => new[] { Math.Round(p.x, 3), Math.Round(p.y, 3) }));
            SubPath curve = dev.Fills[1].SubPaths[0];
            Assert.Equal(PathPointType.CurveTo, curve.Points[0].Type);
            // B starts at 10 + 60 + 30 = 100; each offset 100 0, 100 100 and 0 100 adds a tenth of
            // itself, giving 110 10, 120 20 and 120 30.
            Assert.Equal(new double[] { 100, 10, 110, 10, 120, 20, 120, 30 }, curve.Points.SelectMany(p => new[] { Math.Round(p.x, 3), Math.Round(p.y, 3) }));
            dev.Fills.Clear();
            Run(font + "/Test findfont 100 scalefont setfont 10 10 moveto (C) show", dev);
            // The point 300 200 from setcurrentpoint maps to 40 30 and the rlineto to 40 40; 70 10
            // is the pen after the advance; no point of the first rmoveto appears.
            Assert.Equal(new double[] { 40, 30, 40, 40, 70, 10 }, dev.Fills[0].SubPaths.SelectMany(s => s.Points).SelectMany(p => new[] { Math.Round(p.x, 3), Math.Round(p.y, 3) }));

            // the cipher text may also be hexadecimal
            string hex = string.Concat(Latin1("(hex form) mark currentfile closefile\n").Select(c => ((int)c).ToString("x2")));
            Assert.Equal("(hex form)", Stack("currentfile eexec\n" + hex + "\n" + new string('0', 64) + "\ncleartomark"));
        }

        [Fact]
        public void RestoreUndoesDefAndPutAndTheGraphicsState()
        {
            // Traced: inside save, x is 2 and a 0 get is 9; 3 -1 roll brings the save object up
            // for restore, which brings back x 1, element 1, width 1 and an undefined y.
            Assert.Equal("2 9 1 1 1 false",
                Stack("/x 1 def /a [1 2 3] def 1 setlinewidth save /x 2 def /y 3 def a 0 9 put 5 setlinewidth x a 0 get " +
                      "3 -1 roll restore x a 0 get currentlinewidth /y where { pop true } { false } ifelse"));
            // The save level from vmstatus is 1 inside the save and 0 after restore; a dict made
            // under true setglobal is global, one made after false is not, and an integer passes
            // gcheck.
            Assert.Equal("1 0 true true false true", Stack("save vmstatus pop pop exch restore vmstatus pop pop " +
                "true setglobal currentglobal 1 dict gcheck false setglobal 1 dict gcheck 5 gcheck"));
            // a save undone by an outer restore, or a newer object still on the stack
            AssertError("invalidrestore", "save save exch restore restore");
            AssertError("invalidrestore", "save 1 array exch restore");
        }

        [Fact]
        public void ResourcesAreDefinedAndFoundByCategory()
        {
            // resourcestatus pushes 1 0 true for the defined ProcSet and only false once it is
            // undefined; findencoding gives /A at code 65.
            Assert.Equal("1 1 0 true /A false 1",
                Stack("/MyProc << /a 1 >> /ProcSet defineresource pop /MyProc /ProcSet findresource /a get " +
                      "/MyProc /ProcSet resourcestatus /StandardEncoding findencoding 65 get " +
                      "/MyProc /ProcSet undefineresource /MyProc /ProcSet resourcestatus " +
                      "/F1 << /FontType 1 >> /Font defineresource pop /F1 findfont /FontType get"));
            // the category Category holds the categories, the standard ones and those the program defines
            Assert.Equal("dicttype 0 0 true 7 1 0 true false",
                Stack("/Generic /Category findresource type /Font /Category resourcestatus " +
                      "/MyCat 10 dict /Category defineresource pop /x 7 /MyCat defineresource pop /x /MyCat findresource " +
                      "/MyCat /Category resourcestatus /Nope /Category resourcestatus"));
            AssertError("undefinedresource", "/Nope /ProcSet findresource");
            // An unknown category makes defineresource fail with undefined.
            AssertError("undefined", "/x 1 /NoSuchCategory defineresource");
        }

        [Fact]
        public void ErrorsOfTheCoreAreCaughtByStopped()
        {
            // stopped catches the stackunderflow of the second pop and pushes true.
            Assert.Equal("true", Stack("{1 pop pop} stopped"));
            AssertError("stackunderflow", "pop");
            AssertError("syntaxerror", "(}) token");
            // A def into a read-only dict on the dictionary stack is invalidaccess.
            AssertError("invalidaccess", "1 dict readonly begin /a 1 def");
            AssertError("typecheck", "1 show");
            // An increment of 0 never reaches the limit, so for pushes its counter until the stack
            // overflows.
            AssertError("stackoverflow", "1 0 1 {} for");
        }

        [Fact]
        public void PathforallAndGrestoreLeaveTheStateAsItWas()
        {
            // pathforall reports user space without moving the path's own points
            Assert.Equal("5 10 5 10", Stack("newpath 10 20 moveto 2 2 scale {} {} {} {} pathforall {} {} {} {} pathforall"));
            // grestore brings back the Helvetica font scaled by 10, so the first FontMatrix
            // element is 10.
            Assert.Equal("10", Stack("/Helvetica findfont 10 scalefont setfont gsave /Courier findfont 12 scalefont setfont " +
                "grestore currentfont /FontMatrix get 0 get"));
        }
    }
}

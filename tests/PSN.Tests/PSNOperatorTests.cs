/*
 * Runs PostScript snippets through a fresh ExecutionContext and compares the operand stack,
 * printed in == form, with the expected text; errors are checked by the Stop exception's message
 * prefix. TextDevice satisfies the Device contract with no drawing and records each string the
 * interpreter sends to Message, so output operators can be checked. The last test writes a
 * PostScript file, runs the PS2DXF program's entry point on it, and reads the POLYLINE entities
 * back from the DXF it writes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using DALVEREX.Telnora;
using PS2DXF;
using PSN;
using Xunit;

namespace PSN.Tests
{
    /// <summary>
    /// The language operators (math, relational, dictionaries, arrays, strings, attributes,
    /// output), run as PostScript through ExecutionContext, and one hand-written file through PS2DXF.
    /// </summary>
    public class PSNOperatorTests
    {
        /// <summary>
        /// Keeps the text the interpreter writes; draws nothing.
        /// </summary>
        class TextDevice : Device
        {
            /// <summary>
            /// Holds one entry per Message call, in call order; the output test compares the whole
            /// list.
            /// </summary>
            public List<string> Messages = new List<string>();

            public override void Clear() { }
            public override void PageDone() { }
            public override void DefaultClip(out double x1, out double y1, out double x2, out double y2)
            {
                x1 = 0; y1 = 0; x2 = 100; y2 = 100;
            }
            public override Matrix2d DefaultMatrix => new Matrix2d();
            public override void DrawPath(PSN.Path path, Color color, double lwt, Matrix2d transform) { }
            public override void FillPath(PSN.Path path, Color color, FillMode fillmode) { }
            public override void DrawImage(Image img, Point2d pos, Point2d xaxis, Point2d yaxis) { }
            public override void Message(string txt) { Messages.Add(txt); }
        }

        /// <summary>
        /// Runs src in a new context and returns the operand stack in == form, bottom first.
        /// </summary>
        static string Stack(string src, TextDevice dev = null)
        {
            // Each call builds its own interpreter and context, so definitions, the random seed
            // and the dictionary stack never carry over between snippets.
            ExecutionContext ctx = new ExecutionContext(new Interpreter(dev ?? new TextDevice()));
            ctx.DoString(src);
            return string.Join(" ", ctx.OpStack.Select(o => o.ToString()));
        }

        static void AssertError(string error, string src)
        {
            // The message must start with the error name and " :", so a different error with the
            // same leading letters does not pass.
            Stop err = Assert.Throws<Stop>(() => Stack(src));
            Assert.StartsWith(error + " :", err.Message);
        }

        [Fact]
        public void ArithmeticKeepsIntegersAndTurnsOverflowAndDivisionIntoReals()
        {
            // Overflow and division promote: 2147483647 1 add gives 2147483648 as a real; -2.5
            // round gives -2, rounding half up; -7 2 mod keeps the dividend's sign and gives -1.
            Assert.Equal("12 integertype 2147483648 realtype 3.5 realtype 3 -1 -2 realtype 3 3 -4 -3",
                Stack("3 4 mul dup type 2147483647 1 add dup type 7 2 div dup type 7 2 idiv -7 2 mod " +
                      "-2.5 round dup type 3 round 3.7 truncate -3.7 floor 3 neg abs neg"));
            // After 5 srand, rrand must equal the value rand just returned, so both entries are
            // the same number.
            Assert.Equal("4 45 180 1 1 1024 2 84035 84035",
                Stack("16 sqrt 1 1 atan 0 -1 atan 90 sin 0 cos 2 10 exp 100 log 5 srand rand rrand"));
            AssertError("undefinedresult", "1 0 idiv");
            AssertError("undefinedresult", "1 0.0 div");
            AssertError("rangecheck", "-1 sqrt");
            // After an error inside stopped, the operands of the failing mod stay on the stack and
            // stopped pushes true.
            Assert.Equal("1 0 true", Stack("1 0 { mod } stopped"));
        }

        [Fact]
        public void RelationalBooleanAndBitwiseOperatorsDriveConditions()
        {
            // [1] dup eq is true because both are the same array, while two separate [1] are not
            // equal; -16 -2 bitshift shifts the 32-bit pattern right without the sign, giving
            // 1073741820.
            Assert.Equal("true true true true false true false true false 6 -6 16 1073741820",
                Stack("1 1.0 eq (ab) /ab eq (ab) (ac) lt 3 2 ge 3 2 le [1] dup eq [1] [1] eq 1 2 ne " +
                      "true false and 12 10 xor 5 not 1 4 bitshift -16 -2 bitshift"));
            Assert.Equal("(yes) (no)", Stack("2 1 gt true and { (yes) } { (no) } ifelse 1 2 gt not not { (yes) } { (no) } ifelse"));
            AssertError("typecheck", "(a) 1 lt");
            AssertError("typecheck", "1 true and");
        }

        [Fact]
        public void DictionariesDefineLookUpAndScopeNames()
        {
            // store replaces x where it is already defined, so twice gives 14; x inside the 2 dict
            // scope is 1 and the dictionary stack grows from 3 to 4; after end, /x load finds 7
            // again.
            Assert.Equal("10 14 true false 3 1 4 3 2 1 7",
                Stack("/x 5 def /twice { x 2 mul } def twice /x 7 store twice " +
                      "currentdict /x known /nosuch where countdictstack " +
                      "2 dict begin /x 1 def x countdictstack end countdictstack " +
                      "<< /a 1 /b 2 >> dup /b get exch dup /a undef length /x load"));
            AssertError("undefined", "/nosuch load");
            AssertError("dictstackunderflow", "end");
            // A << >> list with an odd number of entries has a key without a value.
            AssertError("rangecheck", "<< /a >>");
        }

        [Fact]
        public void ArraysAndStringsAreBuiltReadAndShareTheirElements()
        {
            // getinterval shares its elements, so putting 99 into the sub-array turns the original
            // into [1 99 3]; astore fills a new 2-array from the top two operands.
            Assert.Equal("[1 99 3] 3 (abXYef) [1 9 8 4] 1 2 3 [1 2 3] [7 8] 2 98",
                Stack("[1 2 3] dup 1 2 getinterval 0 99 put dup length " +
                      "(abcdef) dup 2 (XY) putinterval [1 2 3 4] dup 1 [9 8] putinterval " +
                      "[1 2 3] aload 7 8 2 array astore (ab) dup length exch 1 get"));
            // search leaves post, match, pre and true; anchorsearch matches only at the start;
            // token returns the rest of the string, then the token, then true, and a blank string
            // gives just false.
            Assert.Equal("(orld) (o w) (hell) true (llo) (he) (hi) false ({x} 2) 1 true false",
                Stack("(hello world) (o w) search (hello) (he) anchorsearch pop (hi) (x) search " +
                      "(1 {x} 2) token (   ) token"));
            // packedarray makes a read-only array, so wcheck is false; a new string holds zero
            // bytes.
            Assert.Equal("false 1 2 3 [1 2 3] (\\000\\000)", Stack("1 2 3 3 packedarray dup wcheck exch aload 2 string"));
            AssertError("rangecheck", "[1 2] 2 get");
            AssertError("typecheck", "1 0 get");
        }

        /// <summary>
        /// A negative index was tested against the window start instead of the index, and copy walked
        /// the whole backing store of a sub-array or sub-string.
        /// </summary>
        [Fact]
        public void SubArraysAndSubStringsStayInsideTheirWindow()
        {
            AssertError("rangecheck", "[1 2 3] 1 2 getinterval -1 get");
            AssertError("rangecheck", "(abc) 1 2 getinterval -1 get");
            // copy writes only the source window into the destination and returns that much of it:
            // two elements give [2 3], and three characters give (cde).
            Assert.Equal("[2 3] (cde)", Stack("[1 2 3 4] 1 2 getinterval 5 array copy (abcdef) 2 3 getinterval (xyz) copy"));
        }

        [Fact]
        public void AttributesAndConversionsFollowThePostScriptRules()
        {
            Assert.Equal("integertype realtype stringtype nametype arraytype dicttype booleantype operatortype",
                Stack("1 type 1.5 type (s) type /n type {1} type 1 dict type true type /add load type"));
            // The failing put inside stopped leaves its three operands, [1] 0 5, and stopped
            // pushes true.
            Assert.Equal("false true false 7 false true [1] 0 5 true",
                Stack("{1} cvlit xcheck /add cvx xcheck /x xcheck (3 4 add) cvx exec " +
                      "[1] readonly wcheck [1] readonly rcheck { [1] readonly 0 5 put } stopped"));
            // cvi truncates -3.7 to -3 and reads radix text such as 16#FF as 255; -1 in radix 16
            // prints the 32-bit pattern FFFFFFFF; an array given to cvs becomes --nostringval--.
            Assert.Equal("-3 255 2 1.5 /abc (123) (true) (--nostringval--) (FF) (FFFFFFFF) (1010)",
                Stack("-3.7 cvi (16#FF) cvi (2.5) cvi (1.5) cvr (abc) cvn 123 10 string cvs true 5 string cvs " +
                      "[1] 20 string cvs 255 16 5 string cvrs -1 16 8 string cvrs 10 2 4 string cvrs"));
            AssertError("typecheck", "(abc) cvi");
            // 12345 needs five characters and the string holds three.
            AssertError("rangecheck", "12345 3 string cvs");
        }

        [Fact]
        public void OutputOperatorsWriteThroughTheDevice()
        {
            TextDevice dev = new TextDevice();
            // stack prints each entry in = form from the top down (x, then 1) and pstack in ==
            // form ((x), then 1); neither removes anything, so the stack stays 1 (x).
            Assert.Equal("1 (x)", Stack("(hi) print 1.5 = (s) = (s) == /n == [1 (a) {b}] == 1 (x) stack pstack", dev));
            Assert.Equal(new[] { "hi", "1.5", "s", "(s)", "/n", "[1 (a) {b}]", "x", "1", "(x)", "1" }, dev.Messages);
            // The string holds one backslash, and == form escapes it again as two.
            Assert.Equal(@"(a\\b)", Stack(@"(a\\b)"));
            AssertError("typecheck", "1 print");
        }

        /// <summary>
        /// One POLYLINE as read back from the DXF: group 62 colour, group 70 closed flag, and the x
        /// y of each VERTEX in order.
        /// </summary>
        class Poly
        {
            public int Color;
            public bool Closed;
            public List<double> Xy = new List<double>();
        }

        /// <summary>
        /// A PostScript file as a user writes one by hand: procedures with def, loops with
        /// arithmetic, a polygon drawn from an array, a dictionary of colours and a condition.
        /// </summary>
        [Fact]
        public void PS2DXFConvertsAHandWrittenFileWithProceduresLoopsArraysAndDictionaries()
        {
            string ps = System.IO.Path.GetTempFileName();
            string dxf = System.IO.Path.GetTempFileName();
            // mm turns millimetres into points; the four boxes start at x = 10, 25, 40 and 55 mm,
            // and the polygon is moved 100 mm in x and y.
            File.WriteAllText(ps,
                "%!PS\n" +
                "/mm { 72 mul 25.4 div } def\n" +
                "/box { /s exch def /y exch def /x exch def\n" +
                "  newpath x y moveto s 0 rlineto 0 s rlineto s neg 0 rlineto closepath stroke } bind def\n" +
                "/pts [ [0 0] [30 0] [30 20] [15 35] [0 20] ] def\n" +
                "/style << /red [1 0 0] /blue [0 0 1] >> def\n" +
                "style /red get aload pop setrgbcolor\n" +
                "0 1 3 { /i exch def i 15 mul 10 add mm 10 mm 10 mm box } for\n" +
                "style /blue get aload pop setrgbcolor\n" +
                "newpath pts 0 get aload pop exch 100 add mm exch 100 add mm moveto\n" +
                "1 1 pts length 1 sub { pts exch get aload pop exch 100 add mm exch 100 add mm lineto } for\n" +
                "closepath stroke\n" +
                "pts length 5 eq { 0 setgray 150 mm 150 mm 20 mm box } if\n" +
                "showpage\n");
            // The program's console output is left alone: other test classes redirect Console.Out
            // while they run, and a redirection here could take their output.
            Assert.Equal(0, typeof(DXFOutDevice).Assembly.EntryPoint.Invoke(null, new object[] { new[] { ps, dxf } }));

            // Each POLYLINE: its colour (62), closed flag (70) and the x y of its VERTEX records.
            string[] l = File.ReadAllLines(dxf).Select(s => s.Trim()).ToArray();
            // The DXF text is already in memory, so both temporary files can go before parsing.
            File.Delete(ps);
            File.Delete(dxf);
            List<Poly> polys = new List<Poly>();
            bool vertex = false;
            // DXF is a list of group-code and value line pairs, so the loop steps by two and reads
            // the code at i and its value at i + 1.
            for (int i = 0; i + 1 < l.Length; i += 2)
            {
                if (l[i] == "0")
                {
                    // Each entity start resets the flag, so codes 62 and 70 that follow a POLYLINE
                    // go to the polyline, and codes 10 and 20 count only inside a VERTEX.
                    vertex = l[i + 1] == "VERTEX";
                    if (l[i + 1] == "POLYLINE")
                        polys.Add(new Poly());
                }
                else if (vertex && (l[i] == "10" || l[i] == "20"))
                    polys.Last().Xy.Add(Math.Round(double.Parse(l[i + 1], CultureInfo.InvariantCulture), 3));
                else if (!vertex && l[i] == "62")
                    polys.Last().Color = int.Parse(l[i + 1]);
                else if (!vertex && l[i] == "70")
                    polys.Last().Closed = l[i + 1] == "1";
            }

            // Four boxes from the loop, the polygon, and the box drawn by the if.
            Assert.Equal(6, polys.Count);
            Assert.All(polys, p => Assert.True(p.Closed));
            // The red boxes come out as colour 1, the blue polygon as 5, and the box after 0
            // setgray as 7.
            Assert.Equal(new[] { 1, 1, 1, 1, 5, 7 }, polys.Select(p => p.Color));
            // The last loop box, i = 3, starts at 3 * 15 + 10 = 55 mm with side 10, and its
            // corners come back in millimetres.
            Assert.Equal(new double[] { 55, 10, 65, 10, 65, 20, 55, 20 }, polys[3].Xy);
            Assert.Equal(new double[] { 100, 100, 130, 100, 130, 120, 115, 135, 100, 120 }, polys[4].Xy);
            Assert.Equal(new double[] { 150, 150, 170, 150, 170, 170, 150, 170 }, polys[5].Xy);
        }
    }
}

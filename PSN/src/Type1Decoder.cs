/*
 * Interprets Type 1 font charstrings: each glyph's encrypted bytes are decrypted one at a time and
 * dispatched either as numbers onto a private integer stack or as commands that become PostScript
 * path operators on the execution context. BuildChar draws a glyph by running the whole charstring
 * under the font matrix and then moving the current point by the advance width, while CharWidth
 * decodes only until hsbw supplies the width. Both reset and then share the per-glyph fields
 * (decoder stack, width, side bearing, nesting depth), so one instance decodes one glyph at a
 * time. Subroutines and OtherSubrs recurse through the same dispatcher.
 */
using System;
using DALVEREX.Telnora;
using PSN;

namespace PSN
{
    internal class Type1Decoder : PSN.FontDecoder
    {
        /// <summary>
        /// Creates a new decoder instance from Type1 dictionary
        /// </summary>
        /// <param name="font">The Type1 font dict containing the information required to decode the font outlines</param>
        internal Type1Decoder(TDict font) : base(font)
        {
            // lenIV gives how many leading decrypted bytes of each charstring are skipped; a
            // missing entry means 4, and a negative value is clamped to 0 so the skip loops never
            // run a negative count.
            TNumber n = font.TryGet(new TName("lenIV", true)) as TNumber;
            if (n != null)
            {
                decryptskip = Math.Max(n.IntValue, 0);
            }
            else
            {
                decryptskip = 4;
            }
            // CharStrings, Private, Subrs and FontMatrix are fetched with Get and Cast during
            // construction, while OtherSubrs is read with TryGet and may stay null, which
            // ExecuteCallOtherSubr checks before use.
            CharStrings = TDict.Cast(font.Get(new TName("CharStrings", true)));
            Private = TDict.Cast(font.Get(new TName("Private", true)));
            Subrs = TArray.Cast(Private.Get(new TName("Subrs", true)));
            OtherSubrs = Private.TryGet(new TName("OtherSubrs", true)) as TArray;
            FontMatrix = TArray.Cast(font.Get(new TName("FontMatrix", true)));
            // The six FontMatrix numbers are copied once into a matrix; BuildChar uses it to map
            // charstring units into user space and CharWidth uses it to scale the width.
            FontMatrixMatrix = new DALVEREX.Telnora.Matrix2d(
                TNumber.Cast(FontMatrix.RawArray[0]).RealValue,
                TNumber.Cast(FontMatrix.RawArray[1]).RealValue,
                TNumber.Cast(FontMatrix.RawArray[2]).RealValue,
                TNumber.Cast(FontMatrix.RawArray[3]).RealValue,
                TNumber.Cast(FontMatrix.RawArray[4]).RealValue,
                TNumber.Cast(FontMatrix.RawArray[5]).RealValue
            );
        }

        private void BeginGlyph(ExecutionContext ps)
        {
            OpGraphicState.gsave(ps); // save graphic state (we will change the currentpoint)
            Point2d p = ps.GraphicState.CurrentPoint;   // save the currentpoint
            // Starting a fresh path inside gsave keeps the caller's path apart from the outline:
            // grestore in EndGlyph brings the caller's state back after the glyph is filled.
            OpPath.newpath(ps);
            // restore the currentpoint (newpath clears it)
            ps.PushOp(new TReal(p.x));
            ps.PushOp(new TReal(p.y));
            OpPath.moveto(ps);
        }

        private void EndGlyph(ExecutionContext ps)
        {
            // The point is read before fill, which ends the path and its current point, and before
            // grestore, which would put back the point from before the glyph; moving to it
            // afterwards leaves the pen advanced by the glyph width.
            Point2d p = ps.GraphicState.CurrentPoint;   // save the currentpoint
            OpPaint.fill(ps);        // we have to fill because startchar clears the path
            OpGraphicState.grestore(ps); // restore the graphic state (old currentpoint is also restored)
            // restore the currentpoint while keeping the clipping path
            ps.PushOp(new TReal(p.x));
            ps.PushOp(new TReal(p.y));
            OpPath.moveto(ps);
        }

        /// <summary>
        /// Looks up the encrypted charstring for the specified character code
        /// </summary>
        private TString GetGlyphData(int index)
        {
            // GetEncodingName turns the character code into a glyph name; if CharStrings has no
            // entry, or the entry is not a string, null comes back and callers treat the glyph as
            // empty.
            TAny name = GetEncodingName(index);
            TAny data = CharStrings.TryGet(name);
            return data as TString;
        }

        /// <summary>
        /// Decrypts the next byte of the charstring, returns -1 at the end of the data
        /// </summary>
        private int Decrypt(TString source, ref ushort seed)
        {
            int cipher = source.ReadChar();
            if (cipher < 0) return -1;   // end of data
            // Type 1 charstring decryption: the plain byte is the cipher byte XOR the high byte of
            // the seed, then the seed becomes (cipher + seed) * 52845 + 22719 in ushort
            // arithmetic, wrapping modulo 65536. With seed 4330 the high byte is 16, so a cipher
            // byte of 16 decrypts to 0.
            int plain = (byte)(cipher ^ (seed >> 8));
            ushort next = (ushort)cipher;
            next += seed;
            next *= 52845;
            next += 22719;
            seed = next;
            return plain & 0xFF;
        }

        internal override void BuildChar(ExecutionContext ps, int ch, bool render)
        {
            Point2d p = ps.GraphicState.CurrentPoint;   // save the currentpoint
            TString charstr = GetGlyphData(ch);
            if (charstr == null) return;    // no glyph data
            // Per-glyph state is reset before decoding: int.MinValue marks width and side bearing
            // as not yet set by hsbw, and charwidthmode false lets hsbw move the pen by the side
            // bearing.
            stackindex = 0;
            sidebearingx = int.MinValue;
            charwidthx = int.MinValue;
            charwidthy = int.MinValue;
            recursiondepth = 0;
            charwidthmode = false;
            if (render)
            {
                BeginGlyph(ps);
            }

            // The caller's CTM is kept so it can be put back after decoding; combining the font
            // matrix into the CTM lets the path operators be given raw charstring units.
            Matrix2d old = ps.GraphicState.ctm;
            ps.GraphicState.ctm = FontMatrixMatrix * ps.GraphicState.ctm;
            p = glyphorigin = ps.GraphicState.CurrentPoint;   // the start point in character space, as the width is
            ExecuteEncryptedCharString(ps, charstr);
            // The pen then moves to the glyph origin plus the hsbw advance, still under the font
            // matrix, so a width of 500 with a FontMatrix scale of 0.001 advances 0.5 user units.
            ps.PushOp(new TReal(p.x + charwidthx));
            ps.PushOp(new TReal(p.y + charwidthy));
            OpPath.moveto(ps);
            // The CTM is restored before EndGlyph, so EndGlyph's fill, grestore and moveto run
            // under the caller's matrix.
            ps.GraphicState.ctm = old;
            if (render)
            {
                EndGlyph(ps);
            }
        }

        internal override void CharWidth(ExecutionContext ps, int ch, out double x, out double y)
        {
            TString charstr = GetGlyphData(ch);
            if (charstr == null)
            {
                x = 0;
                y = 0;
                return;
            }
            // Same reset as in BuildChar, but charwidthmode true keeps hsbw from moving the
            // current point.
            stackindex = 0;
            sidebearingx = int.MinValue;
            charwidthx = int.MinValue;
            charwidthy = int.MinValue;
            recursiondepth = 0;
            charwidthmode = true;
            TString source = charstr.Clone() as TString;
            // 4330 is the charstring decryption key, and every charstring and subroutine
            // starts from it.
            ushort seed = 4330;    // r
            int i;
            for (i = 0; i < decryptskip; i++)
            {
                this.Decrypt(source, ref seed); // skip header, we don't need it anymore
            }
            // Commands run only until hsbw sets the width; an endchar or return reached first
            // makes DoCommand return false and is reported as failure, and data ending early sends
            // -1 to DoNumberCommand, which throws.
            do
            {
                i = this.Decrypt(source, ref seed);
                if (!DoCommand(ps, (Type1Command)i, ref seed, source))
                {
                    throw new Exception("Unable to extract charwidth for symbol #" + ch.ToString());
                }
            } while (charwidthx == int.MinValue && charwidthy == int.MinValue);
            if (charwidthx == int.MinValue || charwidthy == int.MinValue)
            {
                throw new Exception("Unable to extract charwidth for symbol #" + ch.ToString());
            }
            // The width is in charstring units and is transformed by the font matrix into
            // user-space units before being returned.
            Vector2d width = new Vector2d(charwidthx, charwidthy);
            width.Transform(FontMatrixMatrix);
            x = width.x;
            y = width.y;
        }

        private void ExecuteEncryptedCharString(ExecutionContext ps, TString charstring)
        {
            TString source = charstring.Clone() as TString;
            ushort seed = 4330;    // r
            int i;
            for (i = 0; i < decryptskip; i++)
            {
                this.Decrypt(source, ref seed); // skip header, we don't need it anymore
            }
            // Decoding stops at end of data or when DoCommand returns false, which endchar and a
            // subroutine's return do; a return therefore ends only the subroutine's own loop, and
            // control resumes in the caller's loop right after callsubr.
            while (true)
            {
                int cmd = this.Decrypt(source, ref seed);
                if (cmd == -1) break; // end of stream
                if (!DoCommand(ps, (Type1Command)cmd, ref seed, source))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Decoder operand stack of 128 ints, separate from the PostScript operand stack;
        /// stackindex is the next free slot, so 0 means empty. Subroutines share it, so operands
        /// pushed before callsubr are visible inside the subroutine.
        /// </summary>
        private int[] stack = new int[128];
        private int stackindex;

        private TDict CharStrings;
        private TDict Private;
        private TArray Subrs;
        private TArray OtherSubrs;
        private TArray FontMatrix;

        private DALVEREX.Telnora.Matrix2d FontMatrixMatrix;
        private int decryptskip;
        /// <summary>
        /// int.MinValue means not yet set; hsbw fills sidebearingx, charwidthx and charwidthy
        /// together.
        /// </summary>
        private int sidebearingx;
        private int charwidthx;
        private int charwidthy;
        /// <summary>
        /// Current subroutine nesting level; RETURN at level 0 throws, and ExecuteCallSubr refuses
        /// to nest past MaxSubrDepth.
        /// </summary>
        private int recursiondepth;
        private bool charwidthmode;
        /// <summary>
        /// Glyph start point captured by BuildChar; setcurrentpoint adds its operands to it.
        /// </summary>
        private Point2d glyphorigin;
        private const int MaxSubrDepth = 10;   // subroutine nesting limit of the Type 1 format
        /// <summary>
        /// Dispatches one decrypted byte: listed commands run and return true, RETURN inside a
        /// subroutine and ENDCHAR return false to stop the current decode loop, and anything else
        /// is decoded as a number. Command operands come off the decoder stack via Pop, so handlers
        /// receive them in reverse of their written order.
        /// </summary>
        internal bool DoCommand(ExecutionContext ps, Type1Command cmd, ref ushort seed, TString source)
        {
            switch (cmd)
            {
                // Hints are not applied, but their two operands are popped so later commands find
                // the stack as expected.
                case Type1Command.HSTEM:
                    Pop();
                    Pop();
                    break;
                case Type1Command.VSTEM:
                    Pop();
                    Pop();
                    break;
                case Type1Command.VMOVETO:
                    ExecuteVMoveTo(ps, source, ref seed);
                    break;
                case Type1Command.RLINETO:
                    ExecuteRLineTo(ps, source, ref seed);
                    break;
                case Type1Command.HLINETO:
                    ExecuteHLineTo(ps, source, ref seed);
                    break;
                case Type1Command.VLINETO:
                    ExecuteVLineTo(ps, source, ref seed);
                    break;
                case Type1Command.RCURVETO:
                    ExecuteRCurveTo(ps, source, ref seed);
                    break;
                case Type1Command.CLOSEPATH:
                    ps.GraphicState.ClosePath(false);
                    break;
                case Type1Command.CALLSUBR:
                    ExecuteCallSubr(ps);
                    break;
                case Type1Command.RETURN:
                    if (recursiondepth <= 0)
                    {
                        throw new Exception("Return command called without subroutine beeing called");
                    }
                    else
                    {
                        return false;
                    }
                case Type1Command.ESCAPE:
                    ExecuteEscape(ps, source, ref seed);
                    break;
                case Type1Command.HSBW:
                    // hsbw is written sbx wx, so wx is on top and popped first, and the vertical
                    // width is always 0. When drawing, the pen moves right by the side bearing,
                    // e.g. sbx 50 moves to (50, 0) in charstring units.
                    charwidthx = Pop();
                    charwidthy = 0;
                    sidebearingx = Pop();
                    if (!charwidthmode)
                    {
                        ps.PushOp(new TInt(sidebearingx));
                        ps.PushOp(new TInt(0));
                        OpPath.rmoveto(ps);
                    }
                    break;
                case Type1Command.ENDCHAR:
                    return false;
                case Type1Command.RMOVETO:
                    ExecuteRMoveTo(ps, source, ref seed);
                    break;
                case Type1Command.HMOVETO:
                    ExecuteHMoveTo(ps, source, ref seed);
                    break;
                case Type1Command.VHCURVETO:
                    ExecuteVHCurveTo(ps, source, ref seed);
                    break;
                case Type1Command.HVCURVETO:
                    ExecuteHVCurveTo(ps, source, ref seed);
                    break;
                // Every other byte, including unlisted command codes and the -1 end marker, goes
                // to number decoding, which throws for codes below 32.
                default:
                    DoNumberCommand((int)cmd, ref seed, source);
                    break;
            }
            return true;
        }

        private void ExecuteCallSubr(ExecutionContext ps)
        {
            // The subroutine is looked up before the depth check. The level is raised around the
            // nested decode, so a RETURN inside it is accepted; with MaxSubrDepth 10 an eleventh
            // nested call throws invalidfont.
            int subrindex = Pop();
            TString subr = TString.Cast(Subrs.Get(subrindex));
            if (recursiondepth >= MaxSubrDepth)
            {
                throw new Stop(PostScriptError.invalidfont, "Subroutine nesting too deep in type 1 decoder");
            }
            recursiondepth++;
            this.ExecuteEncryptedCharString(ps, subr);
            recursiondepth--;
        }

        private void ExecuteRMoveTo(ExecutionContext ps, TString source, ref ushort seed)
        {
            // The first Pop yields the operand written last; pushing the two popped values back in
            // reverse restores the written order, so 10 20 in the charstring reaches rmoveto as 10
            // 20.
            int dx = Pop();
            int dy = Pop();
            ps.PushOp(new TInt(dy));
            ps.PushOp(new TInt(dx));
            OpPath.rmoveto(ps);
        }

        private void ExecuteVMoveTo(ExecutionContext ps, TString source, ref ushort seed)
        {
            int dy = Pop();
            // vmoveto has one operand; zero is supplied as the horizontal part, as hmoveto below
            // supplies zero as the vertical part.
            ps.PushOp(new TInt(0));
            ps.PushOp(new TInt(dy));
            OpPath.rmoveto(ps);
        }

        private void ExecuteHMoveTo(ExecutionContext ps, TString source, ref ushort seed)
        {
            int dx = Pop();
            ps.PushOp(new TInt(dx));
            ps.PushOp(new TInt(0));
            OpPath.rmoveto(ps);
        }

        private void ExecuteRCurveTo(ExecutionContext ps, TString source, ref ushort seed)
        {
            int a, b, c, d, e, f;
            // rrcurveto gives each point relative to the previous one, while rcurveto wants all
            // three relative to the current point, so the deltas are summed: written 10 0 20 30 0
            // 10 becomes 10 0 30 30 30 40.
            a = Pop();
            b = Pop();
            c = Pop();
            d = Pop();
            e = Pop();
            f = Pop();
            ps.PushOp(new TInt(f));       // p2x'"
            ps.PushOp(new TInt(e));       //'p2y
            ps.PushOp(new TInt(f + d));   // p3x'
            ps.PushOp(new TInt(e + c));     // p3y'
            ps.PushOp(new TInt(f + d + b));   // p4x'
            ps.PushOp(new TInt(e + c + a));    //p4y'
            OpPath.rcurveto(ps);
        }

        private void ExecuteHVCurveTo(ExecutionContext ps, TString source, ref ushort seed)
        {
            int a, b, c, d;
            // hvcurveto starts horizontally and ends vertically: written dx1 dx2 dy2 dy3 becomes
            // the points (dx1,0), (dx1+dx2,dy2), (dx1+dx2,dy2+dy3), so 10 20 30 40 becomes 10 0 30
            // 30 30 70.
            a = Pop();
            b = Pop();
            c = Pop();
            d = Pop();
            ps.PushOp(new TInt(d));
            ps.PushOp(new TInt(0));
            ps.PushOp(new TInt(d + c));
            ps.PushOp(new TInt(b));
            ps.PushOp(new TInt(d + c));
            ps.PushOp(new TInt(b + a));
            OpPath.rcurveto(ps);
        }

        private void ExecuteVHCurveTo(ExecutionContext ps, TString source, ref ushort seed)
        {
            int a, b, c, d;
            // vhcurveto starts vertically and ends horizontally: written dy1 dx2 dy2 dx3 becomes
            // (0,dy1), (dx2,dy1+dy2), (dx2+dx3,dy1+dy2), so 10 20 30 40 becomes 0 10 20 40 60 40.
            a = Pop();
            b = Pop();
            c = Pop();
            d = Pop();
            ps.PushOp(new TInt(0));
            ps.PushOp(new TInt(d));
            ps.PushOp(new TInt(c));
            ps.PushOp(new TInt(d + b));
            ps.PushOp(new TInt(c + a));
            ps.PushOp(new TInt(d + b));
            OpPath.rcurveto(ps);
        }

        private void ExecuteRLineTo(ExecutionContext ps, TString source, ref ushort seed)
        {
            // Same reversal as for rmoveto, so rlineto receives the two operands in their written
            // order.
            int dx = Pop();
            int dy = Pop();
            ps.PushOp(new TInt(dy));
            ps.PushOp(new TInt(dx));
            OpPath.rlineto(ps);
        }

        private void ExecuteHLineTo(ExecutionContext ps, TString source, ref ushort seed)
        {
            int dx = Pop();
            // hlineto and vlineto carry one operand each; the other direction is pushed as zero.
            ps.PushOp(new TInt(dx));
            ps.PushOp(new TInt(0));
            OpPath.rlineto(ps);
        }

        private void ExecuteVLineTo(ExecutionContext ps, TString source, ref ushort seed)
        {
            int dy = Pop();
            ps.PushOp(new TInt(0));
            ps.PushOp(new TInt(dy));
            OpPath.rlineto(ps);
        }

        private int Pop()
        {
            // An empty decoder stack raises stackunderflow instead of reading below slot 0.
            if (stackindex == 0)
            {
                throw new Stop(PostScriptError.stackunderflow, "Stack underflow in Type1 decoder");
            }
            stackindex--;
            return stack[stackindex];
        }

        private void DoNumberCommand(int cmd, ref ushort seed, TString source)
        {
            int v = 0;
            // Type 1 number encoding: bytes 32 to 246 stand for -107 to 107 with 139 as 0; 247 to
            // 250 plus one following byte give 108 to 1131, e.g. 247 then 10 gives 118; 251 to 254
            // give -108 to -1131; 255 is followed by four bytes read big-endian, so bytes 0 0 1 0
            // give 256.
            if (cmd >= 32 && cmd < 247)
            {
                v = cmd - 139;
            }
            else if (cmd >= 247 && cmd <= 250)
            {
                v = ((cmd - 247) << 8) + 108 + Decrypt(source, ref seed);
            }
            else if (cmd >= 251 && cmd <= 254)
            {
                v = -(((cmd - 251) << 8) + 108 + Decrypt(source, ref seed));
            }
            else if (cmd == 255)
            {
                for (int i = 0; i < 4; i++)
                {
                    v = v << 8;
                    v = v + Decrypt(source, ref seed);
                }
            }
            else
            {
                throw new Exception("Internal error in font decoder");
            }
            // The push is bounds-checked against the 128 slots, and overflow raises invalidfont.
            if (stackindex >= this.stack.Length)
            {
                throw new Stop(PostScriptError.invalidfont, "to much data pushed in type 1 decoder stack");
            }
            else
            {
                this.stack[stackindex++] = v;
            }
        }

        private void ExecuteSetCurrentPoint(ExecutionContext ps)
        {
            // setcurrentpoint takes x y, so y is on top. The point is relative to the glyph's start.
            int y = Pop();
            int x = Pop();
            // Unlike the relative moves this is an absolute moveto from the glyph origin, so 100
            // 200 setcurrentpoint lands at origin plus (100, 200) in charstring units.
            ps.PushOp(new TReal(glyphorigin.x + x));
            ps.PushOp(new TReal(glyphorigin.y + y));
            OpPath.moveto(ps);
        }

        private void ExecuteDiv(ExecutionContext ps)
        {
            // div operand
            int num2 = Pop();
            // div operator
            int num1 = Pop();
            // Integer division truncates toward zero, so 7 2 div leaves 3 and -7 2 div leaves -3;
            // the push needs no bounds check because two slots were just freed.
            if (num2 == 0)
                throw new Stop(PostScriptError.undefinedresult, "Type1 decoder div => division by zero");
            this.stack[stackindex++] = num1 / num2;
        }

        private void ExecuteCallOtherSubr(ExecutionContext ps)
        {
            // callothersubr is written with the arguments, then their count, then the index, so
            // the index is on top and popped first.
            int othersubr = Pop();
            int npop = Pop();
            // Indices of 3 and below, negatives included, are handled here without running any
            // PostScript.
            if (othersubr <= 3)
            {
                if (othersubr == 3)
                {
                    // For 3 the single argument is dropped and 3 is pushed on the operand stack,
                    // so the following POP brings 3 back to the decoder stack.
                    Pop();
                    ps.PushOp(new TInt(3));
                }
                else if (othersubr == 0)
                {
                    // For 0 the two values go onto the operand stack with x on top, so two POPs
                    // rebuild x then y on the decoder stack, and a following setcurrentpoint pops
                    // y first as it expects.
                    int y = Pop();
                    int x = Pop();
                    Pop();  // vector
                    ps.PushOp(new TInt(y));
                    ps.PushOp(new TInt(x));
                }
                else
                {
                    // Other low indices just discard their npop arguments.
                    for (int i = 0; i < npop; i++)
                    {
                        Pop();
                    }
                }
            }
            else
            {
                if (OtherSubrs == null)
                {
                    throw new Stop(PostScriptError.invalidaccess, "Call to OtherSubrs in Type1 decoder, but OtherSubrs does not exist in this font");
                }
                if (othersubr < 0 || othersubr >= OtherSubrs.Length)
                {
                    throw new Exception("Othersubrs index out of range in Type1 decoder");
                }
                // Arguments move one by one from the decoder stack to the operand stack, which
                // reverses their order: the last written argument ends up deepest.
                for (int i = 0; i < npop; i++)
                {
                    ps.PushOp(new TInt(Pop()));
                }
                // systemdict and then the font dictionary are pushed on the dictionary stack, so
                // names in the OtherSubrs procedure resolve in the font first; both are removed
                // after exec, so the procedure has to leave the dictionary stack balanced. Its
                // results come back through later POP commands.
                ps.PushOp(ps.Interpreter.SystemDict);
                OpStringDictArray.begin(ps);
                ps.PushOp(this.Font);
                OpStringDictArray.begin(ps);
                ps.PushOp(OtherSubrs.RawArray[othersubr]);
                OpControl.exec(ps);
                OpStringDictArray.end(ps);
                OpStringDictArray.end(ps);
            }
        }

        private void ExecutePop(ExecutionContext ps)
        {
            // POP moves the top PostScript operand, truncated to an int, onto the decoder stack,
            // checking the 128-slot bound first.
            int x = TNumber.Cast(ps.PeekOp(-1)).IntValue;
            ps.PopOp(1);
            if (stackindex >= this.stack.Length)
            {
                throw new Stop(PostScriptError.invalidfont, "to much data pushed in type 1 decoder stack (ex-pop)");
            }
            else
            {
                this.stack[stackindex++] = x;
            }
        }

        private void ExecuteEscape(ExecutionContext ps, TString source, ref ushort seed)
        {
            // The byte after the escape is decrypted with the same running seed and selects the
            // extended command.
            Type1ExCommand cmd = (Type1ExCommand)this.Decrypt(source, ref seed);
            switch (cmd)
            {
                case Type1ExCommand.DOTSECTION:
                    break;
                case Type1ExCommand.VSTEM3:
                    // Stem3 hints are not applied; their six operands are discarded.
                    Pop();
                    Pop();
                    Pop();
                    Pop();
                    Pop();
                    Pop();
                    break;
                case Type1ExCommand.HSTEM3:
                    Pop();
                    Pop();
                    Pop();
                    Pop();
                    Pop();
                    Pop();
                    break;
                case Type1ExCommand.SEAC:
                    // seac pops four operands here and draws no composite glyph.
                    Pop();
                    Pop();
                    Pop();
                    Pop();
                    break;
                case Type1ExCommand.SBW:
                    throw new Exception("Sidebearing SBW not implemented in type1 decoder");
                case Type1ExCommand.DIV:
                    this.ExecuteDiv(ps);
                    break;
                case Type1ExCommand.CALLOTHERSUBR:
                    this.ExecuteCallOtherSubr(ps);
                    break;
                case Type1ExCommand.POP:
                    this.ExecutePop(ps);
                    break;
                case Type1ExCommand.SETCURRENTPOINT:
                    this.ExecuteSetCurrentPoint(ps);
                    break;
                default:
                    // Any other extended code throws a plain exception rather than a PostScript
                    // error.
                    throw new Exception("Unknown extended command in Type1 decoder");
            }
        }
    }
}

/*
 * Implements the PostScript font and text operators on top of an ExecutionContext. findfont and
 * definefont produce font dictionaries, scalefont and makefont derive copies with a new
 * FontMatrix, and setfont turns a dictionary into the FontDecoder stored in the graphic state. The
 * show family and the width and path operators walk a string character by character, hand each
 * code to that decoder's BuildChar or CharWidth, and adjust the current point between glyphs. Most
 * operators read their operands with PeekOp and pop them only after the casts succeed, so a
 * typecheck leaves the stack as it was. Register binds every operator name to its method.
 */
using System;
using DALVEREX.Telnora;

namespace PSN
{
    public static class OpFont
    {
        /// <summary>
        /// Expects a key with a font dictionary above it. The dictionary is made read-only before
        /// it is stored in FontDirectory under the key, so a later findfont with that key returns
        /// this very object. The same dictionary is then left on the stack as the result.
        /// </summary>
        internal static void definefont(ExecutionContext ps)
        {
            TAny key = ps.PeekOp(-2);
            TDict dict = TDict.Cast(ps.PeekOp(-1));

            dict.Access = AccessType.ReadOnly;

            TDict fonts = ps.FontDirectory;

            fonts.Put(key, dict);

            // Both operands are popped only after the store, so a failed cast above leaves them in
            // place.
            ps.PopOp(2);
            ps.PushOp(dict);
        }

        /// <summary>
        /// Pops a name or string and pushes a font dictionary. If FontDirectory holds the key, the
        /// dictionary registered through definefont is returned; otherwise a new one describing a
        /// system face is built. Built dictionaries are not entered in FontDirectory, so two
        /// findfont calls for an undefined name yield distinct objects.
        /// </summary>
        public static void findfont(ExecutionContext ps)
        {
            TAny keyObj;

            keyObj = ps.PeekOp(-1);
            // The key is popped before its type is checked, so a typecheck here has already
            // removed it from the stack.
            ps.PopOp(1);
            TDict fd = null;

            String fname;
            if (keyObj is TName)
            {
                fname = ((TName)keyObj).NameString;
            }
            else if (keyObj is TString)
            {
                fname = ((TString)keyObj).ToNetString();
            }
            else
                throw new Stop(PostScriptError.typecheck, "findfont wants name or string object for id");

            // A font that the program defined (definefont) is found by its name first.
            TAny defined = ps.FontDirectory.TryGet(keyObj);
            // The lookup uses the original key object, not the normalized face name computed
            // further down.
            if (defined != null)
            {
                ps.PushOp(defined);
                return;
            }

            // Capacity 10 is only the initial size; the fields written below are FontType,
            // FontMatrix, TrueTypeName and Encoding. Global memory is used whatever the current
            // allocation mode is.
            fd = new TDict(ps.GlobalMemory, 10);
            fd.Put(new TName("FontType", true), new TInt(99));

            // Entries 0 and 3 take OpMatrix.one and the other four take OpMatrix.zero, in the a b
            // c d tx ty layout. scalefont and makefont later multiply into this array.
            TArray fm = new TArray(ps.GlobalMemory, 6, true);
            fm.Put(0, OpMatrix.one);
            fm.Put(1, OpMatrix.zero);
            fm.Put(2, OpMatrix.zero);
            fm.Put(3, OpMatrix.one);
            fm.Put(4, OpMatrix.zero);
            fm.Put(5, OpMatrix.zero);
            fd.Put(new TName("FontMatrix", true), fm);

            // Normalizes the name so the comparisons below ignore case and hyphens. For example,
            // Times-BoldItalic becomes TIMES BOLDITALIC, which the chain maps to Times New Roman
            // with both flags set.
            fname = fname.Replace('-', ' ').ToUpper();
            bool isBold = false;
            bool isLean = false;

            // Each standard family maps to one system face name. Weight and slant words only set
            // isBold or isLean: Demi counts as bold, and Oblique counts as italic.
            if (fname == "COURIER")
            {
                fname = "Courier New";
            }
            else if (fname == "COURIER BOLD")
            {
                fname = "Courier New";
                isBold = true;
            }
            else if (fname == "COURIER OBLIQUE")
            {
                fname = "Courier New";
                isLean = true;
            }
            else if (fname == "COURIER BOLDOBLIQUE")
            {
                fname = "Courier New";
                isBold = true;
                isLean = true;
            }
            else if (fname == "TIMES ROMAN")
            {
                fname = "Times New Roman";
            }
            else if (fname == "TIMES BOLD")
            {
                fname = "Times New Roman";
                isBold = true;
            }
            else if (fname == "TIMES ITALIC")
            {
                fname = "Times New Roman";
                isLean = true;
            }
            else if (fname == "TIMES BOLDITALIC")
            {
                fname = "Times New Roman";
                isBold = true;
                isLean = true;
            }
            else if (fname == "HELVETICA")
            {
                fname = "Arial";
            }
            else if (fname == "HELVETICA BOLD")
            {
                fname = "Arial";
                isBold = true;
            }
            else if (fname == "HELVETICA OBLIQUE")
            {
                fname = "Arial";
                isLean = true;
            }
            else if (fname == "HELVETICA BOLDOBLIQUE")
            {
                fname = "Arial";
                isBold = true;
                isLean = true;
            }
            else if (fname == "SYMBOL")
            {
                fname = "Symbol";
            }
            else if (fname == "PALATINO ROMAN")
            {
                fname = "Book Antiqua";
            }
            else if (fname == "PALATINO BOLD")
            {
                fname = "Book Antiqua";
                isBold = true;
            }
            else if (fname == "PALATINO BOLDITALIC")
            {
                fname = "Book Antiqua";
                isBold = true;
                isLean = true;
            }
            else if (fname == "PALATINO ITALIC")
            {
                fname = "Book Antiqua";
                isLean = true;
            }
            else if (fname == "HELVETICA NARROW")
            {
                fname = "Arial Narrow";
            }
            else if (fname == "HELVETICA NARROW BOLD")
            {
                fname = "Arial Narrow";
                isBold = true;
            }
            else if (fname == "HELVETICA NARROW OBLIQUE")
            {
                fname = "Arial Narrow";
                isLean = true;
            }
            else if (fname == "HELVETICA NARROW BOLDOBLIQUE")
            {
                fname = "Arial Narrow";
                isBold = true;
                isLean = true;
            }
            else if (fname == "BOOKMAN LIGHT")
            {
                fname = "Bookman Old Style";
            }
            else if (fname == "BOOKMAN DEMI")
            {
                fname = "Bookman Old Style";
                isBold = true;
            }
            else if (fname == "BOOKMAN DEMIITALIC")
            {
                fname = "Bookman Old Style";
                isBold = true;
                isLean = true;
            }
            else if (fname == "BOOKMAN LIGHTITALIC")
            {
                fname = "Bookman Old Style";
                isLean = true;
            }
            else if (fname == "AVANTGARDE BOOK")
            {
                fname = "Century Gothic";
            }
            else if (fname == "AVANTGARDE DEMI")
            {
                fname = "Century Gothic";
                isBold = true;
            }
            else if (fname == "AVANTGARDE DEMIOBLIQUE")
            {
                fname = "Century Gothic";
                isBold = true;
                isLean = true;
            }
            else if (fname == "AVANTGARDE BOOKOBLIQUE")
            {
                fname = "Century Gothic";
                isLean = true;
            }
            else if (fname == "NEWCENTURYSCHLBK ROMAN")
            {
                fname = "Century Schoolbook";
            }
            else if (fname == "NEWCENTURYSCHLBK BOLD")
            {
                fname = "Century Schoolbook";
                isBold = true;
            }
            else if (fname == "NEWCENTURYSCHLBK BOLDITALIC")
            {
                fname = "Century Schoolbook";
                isBold = true;
                isLean = true;
            }
            else if (fname == "NEWCENTURYSCHLBK ITALIC")
            {
                fname = "Century Schoolbook";
                isLean = true;
            }
            else if ((fname == "ZAPFCHANCERY MEDIUMITALIC"))
            {
                fname = "Monotype Corsiva";
            }
            else if ((fname == "ZAPFDINGBATS"))
            {
                fname = "Monotype Sorts";
            }
            else
            {
                // Any name not listed falls back to plain Arial, including a family with an
                // unlisted style such as Symbol-Bold.
                fname = "Arial";
            }

            // The flags are appended as suffixes with B always before I, so the Times-BoldItalic
            // example ends as Times New Roman,B,I.
            if (isBold)
                fname += ",B";
            if (isLean)
                fname += ",I";

            // StandardEncoding is fetched from systemdict through identifier resolution on every
            // call and placed in the Encoding field.
            TDict sysdict = ps.ResolveIdentifier(new TName("systemdict", true)) as TDict;
            TArray encoding = sysdict.Get(new TName("StandardEncoding", true)) as TArray;

            fd.Put(new TName("TrueTypeName", true), new TName(fname,true));
            fd.Put(new TName("Encoding", true), encoding);

            ps.PushOp(fd);
        }

        /// <summary>
        /// Replaces the graphic state's decoder with one built from the dictionary on top. The
        /// operand is popped only after CreateDecoder returns, so a failure there leaves it on the
        /// stack.
        /// </summary>
        public static void setfont(ExecutionContext ps)
        {
            TDict key;

            key = TDict.Cast(ps.PeekOp(-1));

            ps.GraphicState.FontDecoder = FontDecoder.CreateDecoder(key);

            ps.PopOp(1);
        }

        /// <summary>
        /// Passes each character code of the string to the current decoder's BuildChar in order.
        /// When no font has been set, the string is consumed and nothing is drawn.
        /// </summary>
        public static void show(ExecutionContext ps)
        {
            TString key;

            key = TString.Cast(ps.PeekOp(-1));

            for (int i = 0; i < key.Length; i++)
            {
                int c = key.Get(i);

                if (ps.GraphicState.FontDecoder != null)
                    ps.GraphicState.FontDecoder.BuildChar(ps, c, true);
            }

            ps.PopOp(1);
        }

        /// <summary>
        /// Operands are a string and an array holding two numbers per character, x then y.
        /// </summary>
        public static void xyshow(ExecutionContext ps)
        {
            TString key;
            TArray vec;

            key = TString.Cast(ps.PeekOp(-2));
            vec = TArray.Cast(ps.PeekOp(-1));

            int a = 0;
            for (int n = 0; n < key.Length; n++)
            {
                // The index a advances by two per character, so character n reads entries 2n and
                // 2n+1.
                double dx = TNumber.Cast(vec.Get(a++)).RealValue;
                double dy = TNumber.Cast(vec.Get(a++)).RealValue;
                int c = key.Get(n);
                // Remembers the point before the glyph; after BuildChar the current point is set
                // to that point plus the displacement, overriding any advance BuildChar applied.
                // For "AB" with 10 0 12 0 and a start at x 100, A is drawn at 100, B at 110, and
                // the point ends at 122.
                Point2d origin = ps.GraphicState.CurrentPoint;
                ps.GraphicState.FontDecoder.BuildChar(ps, c, true);
                ps.GraphicState.MoveTo(origin.x + dx, origin.y + dy);
            }
            ps.PopOp(2);
        }

        /// <summary>
        /// Works like xyshow, but the array holds one x displacement per character and y never
        /// changes.
        /// </summary>
        public static void xshow(ExecutionContext ps)
        {
            TString key;
            TArray vec;

            key = TString.Cast(ps.PeekOp(-2));
            vec = TArray.Cast(ps.PeekOp(-1));

            int a = 0;
            for (int n = 0; n < key.Length; n++)
            {
                double dx = TNumber.Cast(vec.Get(a++)).RealValue;
                double dy = 0;
                int c = key.Get(n);
                Point2d origin = ps.GraphicState.CurrentPoint;
                ps.GraphicState.FontDecoder.BuildChar(ps, c, true);
                ps.GraphicState.MoveTo(origin.x + dx, origin.y + dy);
            }
            ps.PopOp(2);
        }

        /// <summary>
        /// Works like xyshow, but the array holds one y displacement per character and x never
        /// changes.
        /// </summary>
        public static void yshow(ExecutionContext ps)
        {
            TString key;
            TArray vec;

            key = TString.Cast(ps.PeekOp(-2));
            vec = TArray.Cast(ps.PeekOp(-1));

            int a = 0;

            for (int n = 0; n < key.Length; n++)
            {
                double dx = 0;
                double dy = TNumber.Cast(vec.Get(a++)).RealValue;
                int c = key.Get(n);
                Point2d origin = ps.GraphicState.CurrentPoint;
                ps.GraphicState.FontDecoder.BuildChar(ps, c, true);
                ps.GraphicState.MoveTo(origin.x + dx, origin.y + dy);
            }
            ps.PopOp(2);
        }

        /// <summary>
        /// Operands are an executable procedure and a string. cshow draws nothing itself: for each
        /// character it pushes the code and its width, then runs the procedure, which decides what
        /// to do with them.
        /// </summary>
        public static void cshow(ExecutionContext ps)
        {
            TArray proc;
            TString key;

            proc = TArray.Cast(ps.PeekOp(-2));
            if (proc.Literal)
                throw new Stop(PostScriptError.invalidaccess, "cshow => invalid procedure (not an executable array)");
            key = TString.Cast(ps.PeekOp(-1));
            // Both operands are popped before the loop, so the procedure sees only what this loop
            // pushes above the caller's stack.
            ps.PopOp(2);

            // Iterates the RawString characters, rather than calling Get(i) as the other operators
            // here do.
            foreach (char c in key.RawString)
            {
                ps.PushOp(new TInt(c));

                // Without a font, the width is reported as 0 0 so the procedure still receives
                // three operands.
                if (ps.GraphicState.FontDecoder == null)
                {
                    ps.PushOp(new TReal(0.0));
                    ps.PushOp(new TReal(0.0));
                }
                else
                {
                    double cx, cy;
                    ps.GraphicState.FontDecoder.CharWidth(ps, c, out cx, out cy);
                    ps.PushOp(new TReal(cx));
                    ps.PushOp(new TReal(cy));
                }
                proc.Exec(ps);
            }
        }

        /// <summary>
        /// Operands are ax ay string. After every glyph the current point moves by ax ay through
        /// OpPath.rmoveto, so this spacing is added on top of whatever BuildChar does.
        /// </summary>
        internal static void ashow(ExecutionContext ps)
        {
            double ax = TNumber.Cast(ps.PeekOp(-3)).RealValue;
            double ay = TNumber.Cast(ps.PeekOp(-2)).RealValue;
            TString s = TString.Cast(ps.PeekOp(-1));

            // The same pair of TReal objects is pushed again on every pass, and rmoveto consumes
            // them each time.
            TNumber dosx = new TReal(ax);
            TNumber dosy = new TReal(ay);

            for (int n = 0; n < s.Length; n++)
            {
                int c = s.Get(n);
                ps.GraphicState.FontDecoder.BuildChar(ps, c, true);
                ps.PushOp(dosx);
                ps.PushOp(dosy);
                OpPath.rmoveto(ps);
            }

            // The three operands stay on the stack during the loop and are removed only at the
            // end.
            ps.PopOp(3);
        }

        /// <summary>
        /// Operands are cx cy char string. The extra cx cy move is applied only after characters
        /// whose code equals char; with char 32, every space in a line is widened by cx.
        /// </summary>
        internal static void widthshow(ExecutionContext ps)
        {
            double cx = TNumber.Cast(ps.PeekOp(-4)).RealValue;
            double cy = TNumber.Cast(ps.PeekOp(-3)).RealValue;
            // The IntValue of the char operand is compared directly with each code, with no
            // reduction to a byte range.
            int cchar = TNumber.Cast(ps.PeekOp(-2)).IntValue;
            TString s = TString.Cast(ps.PeekOp(-1));

            TNumber cxo = new TReal(cx);
            TNumber cyo = new TReal(cy);

            for (int n = 0; n < s.Length; n++)
            {
                int c = s.Get(n);
                ps.GraphicState.FontDecoder.BuildChar(ps, c, true);
                if (c == cchar)
                {
                    ps.PushOp(cxo);
                    ps.PushOp(cyo);
                    OpPath.rmoveto(ps);
                }
            }

            ps.PopOp(4);
        }

        /// <summary>
        /// Combines widthshow and ashow, with operands cx cy char ax ay string. After each glyph,
        /// the cx cy move comes first and only for matching codes, then ax ay for every character.
        /// With ax 1, cx 4 and char 32, a space moves 5 units after BuildChar and any other
        /// character 1.
        /// </summary>
        internal static void awidthshow(ExecutionContext ps)
        {
            double cx = TNumber.Cast(ps.PeekOp(-6)).RealValue;
            double cy = TNumber.Cast(ps.PeekOp(-5)).RealValue;
            int cchar = TNumber.Cast(ps.PeekOp(-4)).IntValue;
            double ax = TNumber.Cast(ps.PeekOp(-3)).RealValue;
            double ay = TNumber.Cast(ps.PeekOp(-2)).RealValue;
            TString s = TString.Cast(ps.PeekOp(-1));

            TNumber cxo = new TReal(cx);
            TNumber cyo = new TReal(cy);
            TNumber axo = new TReal(ax);
            TNumber ayo = new TReal(ay);

            for (int n = 0; n < s.Length; n++)
            {
                int c = s.Get(n);
                ps.GraphicState.FontDecoder.BuildChar(ps, c, true);
                if (c == cchar)
                {
                    ps.PushOp(cxo);
                    ps.PushOp(cyo);
                    OpPath.rmoveto(ps);
                }
                ps.PushOp(axo);
                ps.PushOp(ayo);
                OpPath.rmoveto(ps);
            }
            ps.PopOp(6);
        }

        /// <summary>
        /// Operands are a font dictionary and a scale factor. Leaves a new dictionary holding the
        /// font's entries and a FontMatrix equal to the scaling matrix times the old one. The
        /// original dictionary, which definefont may have made read-only, is not changed.
        /// </summary>
        public static void scalefont(ExecutionContext ps)
        {
            TDict fd = TDict.Cast(ps.PeekOp(-2));
            double f = TNumber.Cast(ps.PeekOp(-1)).RealValue;
            // Only the number is popped; fd stays so that it sits below nd for the copy that
            // follows.
            ps.PopOp(1);
            TName fmname = new TName("FontMatrix", true);
            // Sized to the source's entry count and allocated in current memory, unlike findfont's
            // dictionaries, which use global memory.
            TDict nd = new TDict(ps.CurrentMemory, fd.Hashtable.Count);
            ps.PushOp(nd);
            // With fd below nd, this runs the dictionary form of copy, which copies fd's entries
            // into nd. Nothing later in the method pushes or pops the result.
            OpStack.copy(ps);
            Matrix2d fms = Matrix2d.CreateScaling(f);
            TArray oldFM = TArray.Cast(fd.Get(fmname));
            // ReadMatrix reads from the operand stack, so the old FontMatrix array is pushed for
            // it and popped right after.
            ps.PushOp(oldFM);
            Matrix2d cfms = OpMatrix.ReadMatrix(ps, -1);
            ps.PopOp(1);
            // If CreateScaling(12) is a uniform scale, findfont's matrix with ones in entries 0
            // and 3 becomes 12 0 0 12 0 0.
            Matrix2d fmsr = fms * cfms;
            TArray fmar = new TArray(ps.CurrentMemory, 6, true);
            for (int i = 0; i < 6; ++i)
            {
                fmar.RawArray[i] = new TReal(fmsr[i]);
            }
            // Writes the new array straight into the hashtable instead of calling Put, replacing
            // the FontMatrix entry copied from fd.
            nd.Hashtable[fmname] = fmar;
        }

        /// <summary>
        /// Works like scalefont, except the factor is a full matrix operand, read before it is
        /// popped, which multiplies the old FontMatrix in place of a uniform scale.
        /// </summary>
        public static void makefont(ExecutionContext ps)
        {
            TDict fd = TDict.Cast(ps.PeekOp(-2));
            Matrix2d vfms = OpMatrix.ReadMatrix(ps, -1);
            ps.PopOp(1);
            TName fmname = new TName("FontMatrix", true);
            TDict nd = new TDict(ps.CurrentMemory, fd.Hashtable.Count);
            ps.PushOp(nd);
            OpStack.copy(ps);
            TArray oldFM = TArray.Cast(fd.Get(fmname));
            ps.PushOp(oldFM);
            Matrix2d cfms = OpMatrix.ReadMatrix(ps, -1);
            ps.PopOp(1);
            Matrix2d fmsr = vfms * cfms;
            TArray fmar = new TArray(ps.CurrentMemory, 6, true);
            for (int i = 0; i < 6; ++i)
            {
                fmar.RawArray[i] = new TReal(fmsr[i]);
            }
            nd.Hashtable[fmname] = fmar;
        }

        /// <summary>
        /// Pushes the dictionary of the current decoder. With no font set, a Helvetica entry placed
        /// in FontDirectory by definefont wins; otherwise a fresh Arial dictionary is built on each
        /// call.
        /// </summary>
        internal static void currentfont(ExecutionContext ps)
        {
            if (ps.GraphicState.FontDecoder == null)
            {
                // With no font set, the default face from findfont is pushed.
                ps.PushOp(new TName("Helvetica", true));
                findfont(ps);
                return;
            }
            ps.PushOp(ps.GraphicState.FontDecoder.Font);
        }

        /// <summary>
        /// Sums CharWidth over the string and replaces the string with the total x and y. For
        /// example, widths 5 and 7 give an x of 12. Nothing is drawn.
        /// </summary>
        internal static void stringwidth(ExecutionContext ps)
        {
            TString st = TString.Cast(ps.PeekOp(-1));
            double cx = 0.0, cy = 0.0;
            for (int i = 0; i < st.Length; ++i)
            {
                int c = st.Get(i);
                double charW, charH;
                ps.GraphicState.FontDecoder.CharWidth(ps,c, out charW, out charH);
                cx += charW;
                cy += charH;
            }
            ps.PopOp(1);
            ps.PushOp(new TReal(cx));
            ps.PushOp(new TReal(cy));
        }


        /// <summary>
        /// Operands are a procedure and a string. Before every character except the first, it
        /// pushes the previous and current codes and runs the procedure, then draws the current
        /// character. For "AV" it draws A, runs the procedure with 65 86, then draws V.
        /// </summary>
        internal static void kshow(ExecutionContext ps)
        {
            TArray proc = TArray.Cast(ps.PeekOp(-2));
            if (proc.Literal)
            throw new Stop(PostScriptError.invalidaccess,
                "kshow => invalid procedure (not an executable array)");
                TString key = TString.Cast(ps.PeekOp(-1));
                // The operands are popped before the loop, so the procedure works on the caller's
                // stack plus the two codes.
                ps.PopOp(2);

                int intervalc = 0;
            for (int n = 0; n < key.Length; n++)
            {
                int c = key.Get(n);
                if (n != 0)
                {
                    ps.PushOp(new TInt(intervalc));
                    ps.PushOp(new TInt(c));
                    proc.Exec(ps);
                }
                ps.GraphicState.FontDecoder.BuildChar(ps, c, true);
                intervalc = c;
            }
        }

        #region system op stubs

        /// <summary>
        /// Operands are a key and either a number or a matrix. The second operand is set aside
        /// while findfont runs by executing its name through OpControl.exec. The operand is then
        /// pushed back above the resulting font so that scalefont or makefont, then setfont, can
        /// follow.
        /// </summary>
        internal static void selectfont(ExecutionContext ps)
        {
            TAny mat = ps.PeekOp(-1);
            ps.PopOp(1);
            ps.PushOp(new TName("findfont", false));
            OpControl.exec(ps);
            ps.PushOp(mat);

            // An array takes the makefont path and a number the scalefont path; any other type
            // raises typecheck only after findfont has already run.
            if (mat is TArray)
            {
                makefont(ps);
                setfont(ps);
            }
            else if (mat is TNumber)
            {
                scalefont(ps);
                setfont(ps);
            }
            else
                throw new Stop(PostScriptError.typecheck, "findfont => unknow second operand needs matrix or number");
        }

        /// <summary>
        /// Feeds each code to BuildChar with false as the last argument, where show passes true.
        /// </summary>
        internal static void charpath(ExecutionContext ps)
        {
            TString key;
            TBool stroke;

            key = TString.Cast(ps.PeekOp(-2));
            stroke = TBool.Cast(ps.PeekOp(-1));

            for (int i = 0; i < key.Length; i++)
            {
                int c = key.Get(i);
                ps.GraphicState.FontDecoder.BuildChar(ps, c, false);
            }

            bool doStroke = stroke.Value;

            ps.PopOp(2);
        }

        /// <summary>
        /// Casting all six operands still raises typecheck for a non-number before anything is
        /// popped.
        /// </summary>
        internal static void setcachedevice(ExecutionContext ps)
        {
            TNumber ur_y = TNumber.Cast(ps.PeekOp(-1));
            TNumber ur_x = TNumber.Cast(ps.PeekOp(-2));
            TNumber ll_y = TNumber.Cast(ps.PeekOp(-3));
            TNumber ll_x = TNumber.Cast(ps.PeekOp(-4));
            TNumber wy = TNumber.Cast(ps.PeekOp(-5));
            TNumber wx = TNumber.Cast(ps.PeekOp(-6));

            // we don't actually cache characters, so these operants don't matter

            ps.PopOp(6);
        }

        /// <summary>
        /// Both numbers are read only to check their type, and are then discarded.
        /// </summary>
        internal static void setcharwidth(ExecutionContext ps)
        {
            double x = ps.ReadNumber(-1);
            double y = ps.ReadNumber(-2);

            ps.PopOp(2);
        }

        #endregion 

        #region op registration

        /// <summary>
        /// Binds each of the twenty operator names to its method; these name strings are what
        /// PostScript programs use to call them.
        /// </summary>
        internal static void Register(Interpreter i)
        {
            i.RegisterSystemOp("ashow", ashow);
            i.RegisterSystemOp("definefont", definefont);
            i.RegisterSystemOp("findfont", findfont);
            i.RegisterSystemOp("setfont", setfont);
            i.RegisterSystemOp("show", show);
            i.RegisterSystemOp("scalefont", scalefont);
            i.RegisterSystemOp("makefont", makefont);
            i.RegisterSystemOp("currentfont", currentfont);
            i.RegisterSystemOp("widthshow", widthshow);
            i.RegisterSystemOp("awidthshow", awidthshow);
            i.RegisterSystemOp("stringwidth", stringwidth);
            i.RegisterSystemOp("kshow", kshow);
            i.RegisterSystemOp("charpath", charpath);
            i.RegisterSystemOp("setcachedevice", setcachedevice);
            i.RegisterSystemOp("setcharwidth", setcharwidth);
            i.RegisterSystemOp("xyshow", xyshow);
            i.RegisterSystemOp("xshow", xshow);
            i.RegisterSystemOp("yshow", yshow);
            i.RegisterSystemOp("cshow", cshow);
            i.RegisterSystemOp("selectfont", selectfont);
        }

        #endregion
    }
}

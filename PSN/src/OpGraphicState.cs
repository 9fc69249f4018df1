/*
 * Implements the PostScript operators that read and change the interpreter's current graphic
 * state, plus a few page-level device operators, each working on the operand stack of the
 * ExecutionContext it receives. Most setters peek their operands, check or clamp them, write
 * fields of ps.GraphicState and pop only at the end, so a Stop thrown by a check leaves the
 * operands on the stack. Getters push new objects built from those fields. gsave and grestore move
 * state between ps.GraphicState and ps.GraphicStateStack, and initgraphics drives several setters
 * by pushing default operands and calling them directly.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Telnora;

namespace PSN {
    // These ops are grouped together as they
    // work only with the graphic state
    
    internal static class OpGraphicState {

        /// <summary>
        /// Builds a new GraphicState for the same device with save level -1, fills it from the live
        /// state through CopyTo and appends it to the stack; the live object stays in place, and
        /// the -1 is what later lets grestore remove this entry.
        /// </summary>
        internal static void gsave(
            ExecutionContext ps)
        {
            GraphicState g = new GraphicState(ps, ps.Interpreter.Device, -1);
            ps.GraphicState.CopyTo(g);

            ps.GraphicStateStack.Add(g);
        }

        /// <summary>
        /// Copies the top saved entry back into the live state; on an empty stack nothing happens
        /// and no error is raised.
        /// </summary>
        internal static void grestore(
            ExecutionContext ps)
        {
            if (ps.GraphicStateStack.Count > 0) {
                GraphicState g = ps.GraphicStateStack[ps.GraphicStateStack.Count - 1];
                g.CopyTo(ps.GraphicState);

                // we may not want to remvoe the grpahic state, in case we are using the internal save/restore
                // to contain allocations that happen inside procedures (in systemdict)
                // for this, we use the SaveLevel to mark the level that requires the internvention of save/restore
                // anything below SaveLevel(>=0) will invoke the save/restore
                if (g.SaveLevel < 0)
                    ps.GraphicStateStack.RemoveAt(ps.GraphicStateStack.Count - 1);
            }
        }

        /// <summary>
        /// Repeats grestore until a call leaves the count unchanged, which happens on an empty
        /// stack or on an entry with SaveLevel &gt;= 0 that grestore restores but keeps. Example:
        /// levels 0, -1, -1 from bottom to top give counts 3 to 2, 2 to 1, then 1 stays 1, ending
        /// with the state taken from the level-0 entry.
        /// </summary>
        internal static void grestoreall(
            ExecutionContext ps)
        {
            int l;
            do {
                l = ps.GraphicStateStack.Count;
                grestore(ps);
            } while (l != ps.GraphicStateStack.Count);
        }

        /// <summary>
        /// Flatness is clamped into [0.2, 100] rather than rejected: 0.05 becomes 0.2 and 250
        /// becomes 100.
        /// </summary>
        internal static void setflat(
            ExecutionContext ps)
        {
            double v = TNumber.Cast(ps.PeekOp(-1)).RealValue;
            if (v < 0.2) v = 0.2;
            if (v > 100) v = 100;

            ps.GraphicState.flat = v;

            ps.PopOp(1);
        }


        internal static void currentflat(
            ExecutionContext ps)
        {
            ps.PushOp(new TReal(ps.GraphicState.flat));
        }

        /// <summary>
        /// The absolute value is stored, so -2 and 2 both give a width of 2.
        /// </summary>
        internal static void setlinewidth(
            ExecutionContext ps)
        {
            double v = System.Math.Abs(TNumber.Cast(ps.PeekOp(-1)).RealValue);
            ps.GraphicState.linewidth = v;
            ps.PopOp(1);
        }

        /// <summary>
        /// Clamps into [0, 1] and switches the space to DeviceGray; the red, green and blue fields
        /// keep their old values, and the color getters ignore them while the space is gray.
        /// </summary>
        internal static void setgray(
            ExecutionContext ps)
        {
            double v = TNumber.Cast(ps.PeekOp(-1)).RealValue;
            if (v < 0) v = 0;
            if (v > 1) v = 1;
            ps.GraphicState.currentcolorspace = ColorSpace.DeviceGray;
            ps.GraphicState.currentgray = v;

            ps.PopOp(1);
        }
        
        /// <summary>
        /// Operands lie deepest-first, red three below the top. Each component is clamped on its
        /// own, so 1.5 0.5 -1 is stored as 1 0.5 0.
        /// </summary>
        internal static void setrgbcolor(
            ExecutionContext ps)
        {
            double red = TNumber.Cast(ps.PeekOp(-3)).RealValue;
            double green = TNumber.Cast(ps.PeekOp(-2)).RealValue;
            double blue = TNumber.Cast(ps.PeekOp(-1)).RealValue;
            if (red < 0) red = 0;
            if (red > 1) red = 1;
            if (green < 0) green = 0;
            if (green > 1) green = 1;
            if (blue < 0) blue = 0;
            if (blue > 1) blue = 1;
            ps.GraphicState.currentcolorspace = ColorSpace.DeviceRGB;
            ps.GraphicState.currentred = red;
            ps.GraphicState.currentgreen = green;
            ps.GraphicState.currentblue = blue;

            ps.PopOp(3);
        }

        /// <summary>
        /// The HSB operands are converted through HSB2RGB without any clamping here, and only the
        /// RGB result is kept, so currentrgbcolor returns the converted values, not the HSB
        /// operands.
        /// </summary>
        internal static void sethsbcolor(
            ExecutionContext ps)
        {
            double red;
            double green;
            double blue;
            TNumber pocH = TNumber.Cast(ps.PeekOp(-3));
            TNumber pocS = TNumber.Cast(ps.PeekOp(-2));
            TNumber pocB = TNumber.Cast(ps.PeekOp(-1));

            ConvertColor.HSB2RGB(
                pocH.RealValue, pocS.RealValue, pocB.RealValue, 
                out red, out green, out blue);

            ps.GraphicState.currentcolorspace = ColorSpace.DeviceRGB;
            ps.GraphicState.currentred = red;
            ps.GraphicState.currentgreen = green;
            ps.GraphicState.currentblue = blue;

            ps.PopOp(3);
        }

        internal static void initgraphics(
            ExecutionContext ps)
        {
            // we do not reset the device here. The PSN Interpreter class
            // will take care of it!!

            OpMatrix.initmatrix(ps);
            OpPath.newpath(ps);

            // Each default is pushed and then consumed by its setter, so the operand stack ends at
            // the depth it had on entry; all values pass the setters' checks (cap and join 0,
            // miter limit 10).
            ps.PushOp(new TReal(0));
            setgray(ps);

            ps.PushOp(new TReal(1));
            setlinewidth(ps);

            ps.PushOp(new TInt(0));
            setlinecap(ps);

            ps.PushOp(new TInt(0));
            setlinejoin(ps);

            ps.PushOp(new TReal(10));
            setmiterlimit(ps);

            // An empty dash array passes setdash because the zero-length check only applies when
            // the array has elements; empty with offset 0 is the solid-line pattern.
            ps.PushOp(new TArray(ps.CurrentMemory, 0, true));
            ps.PushOp(new TReal(0));
            setdash(ps);
        }

        // Cap == 0 -> No line cap
        // Cap == 1 -> Round
        // Cap == 2 -> Square
        internal static void setlinecap(ExecutionContext ps)
        {
            // ReadInt reads the top operand without popping it; anything outside 0..2 raises
            // rangecheck before the state changes.
            int lc = ps.ReadInt(-1);
            if (lc < 0 || lc > 2)
                throw new Stop(PostScriptError.rangecheck,
                    "setlinecap => invalid linecap:" + lc.ToString());
            ps.GraphicState.linecap = lc;

            ps.PopOp(1);
        }


        internal static void setlinejoin(ExecutionContext ps)
        {
            // Same 0..2 range as setlinecap; the value is kept as a plain integer.
            int lj = ps.ReadInt(-1);
            if (lj < 0 || lj > 2)
                throw new Stop(PostScriptError.rangecheck,
                    "setlinejoin => invalid linejoin:" + lj.ToString());
            ps.GraphicState.linejoin = lj;

            ps.PopOp(1);
        }

        // the size of the cutoff amount is the angle measured from the
        // middle of both lines... I don't know how it should be in degrees
        internal static void setmiterlimit(ExecutionContext ps)
        {
            // The threshold sits just under 1, so a value a hair below 1 such as 0.99999999999999
            // is accepted while 0.5 raises rangecheck.
            double v = TNumber.Cast(ps.PeekOp(-1)).RealValue;
            if (v < 0.9999999999999) {
                throw new Stop(PostScriptError.rangecheck,
                    "setmiterlimit => miterlimit must be >= 1.0");
            }
            ps.GraphicState.miterlimit = v;

            ps.PopOp(1);
        }

        /// <summary>
        /// Sums the dash array while checking each entry: a non-number or a negative length raises
        /// rangecheck. A non-empty array whose total is below 1e-8, such as [0 0], is also
        /// rejected, while an empty array is allowed. The array reference itself is stored in the
        /// state.
        /// </summary>
        internal static void setdash(ExecutionContext ps)
        {
            TArray dv = TArray.Cast(ps.PeekOp(-2));
            int dl = dv.Length;
            double len = 0;
            int i;
            TNumber n;
            for (i = 0; i < dl; i++) {
                n = dv.Get(i) as TNumber;
                if (n == null)
                    throw new Stop(PostScriptError.rangecheck,
                        "setdash => dash array must contain numbers only");
                if (n.RealValue < 0) {
                    throw new Stop(PostScriptError.rangecheck,
                        "setdash => negative dash length");
                }
                len += n.RealValue;
            }
            if (len < 1e-8 && dv.Length > 0) {
                throw new Stop(PostScriptError.rangecheck,
                    "setdash => dashpattern has zero length");
            }
            // The offset is read only after the array passes, so a bad array is reported before a
            // non-numeric offset.
            double offset = TNumber.Cast(ps.PeekOp(-1)).RealValue;

            ps.GraphicState.dashpattern = dv;
            ps.GraphicState.dashoffset = offset;

            ps.PopOp(2);
        }

        internal static void currentlinewidth(ExecutionContext ps)
        {
            ps.PushOp(new TReal(ps.GraphicState.linewidth));
        }

        internal static void currentlinejoin(ExecutionContext ps)
        {
            ps.PushOp(new TInt(ps.GraphicState.linejoin));
        }

        internal static void currentmiterlimit(ExecutionContext ps)
        {
            ps.PushOp(new TReal(ps.GraphicState.miterlimit));
        }

        /// <summary>
        /// Records DeviceCMYK as the space but keeps no CMYK values: the components are converted
        /// straight into the red, green and blue fields, which the getters then read as for
        /// DeviceRGB. No clamping is done here.
        /// </summary>
        internal static void setcmykcolor(ExecutionContext ps)
        {
            double cyan = TNumber.Cast(ps.PeekOp(-4)).RealValue;
            double magenta = TNumber.Cast(ps.PeekOp(-3)).RealValue;
            double yellow = TNumber.Cast(ps.PeekOp(-2)).RealValue;
            double black = TNumber.Cast(ps.PeekOp(-1)).RealValue;

            ps.GraphicState.currentcolorspace = ColorSpace.DeviceCMYK;

            ConvertColor.CMYK2RGB(cyan, magenta, yellow, black,
                out ps.GraphicState.currentred,
                out ps.GraphicState.currentgreen,
                out ps.GraphicState.currentblue);

            ps.PopOp(4);
        }

        /// <summary>
        /// Pushes the result of Clone on the stored pattern, then the offset, in the order setdash
        /// takes them (array below, offset on top).
        /// </summary>
        internal static void currentdash(ExecutionContext ps)
        {
            ps.PushOp((TArray)ps.GraphicState.dashpattern.Clone());
            ps.PushOp(new TReal(ps.GraphicState.dashoffset));
        }

        /// <summary>
        /// Gray returns the stored level; RGB and CMYK both derive it from the RGB fields through
        /// RGB2Gray, since CMYK is kept only in RGB form. Any other space throws a plain Exception
        /// rather than a Stop.
        /// </summary>
        internal static void currentgray(ExecutionContext ps)
        {
            switch (ps.GraphicState.currentcolorspace) {
                case ColorSpace.DeviceGray:
                    ps.PushOp(new TReal(
                        ps.GraphicState.currentgray));
                    break;
                case ColorSpace.DeviceRGB:
                case ColorSpace.DeviceCMYK:
                    double b;
                    ConvertColor.RGB2Gray(
                        ps.GraphicState.currentred,
                        ps.GraphicState.currentgreen,
                        ps.GraphicState.currentblue,
                        out b);
                    ps.PushOp(new TReal(b));
                    break;
                default:
                    throw new Exception("unknow colorspace in currentgray");
            }
        }

        /// <summary>
        /// For gray the level is repeated three times, so gray 0.3 gives 0.3 0.3 0.3. The values
        /// are pushed as new TReal objects, which currenthsbcolor casts to and overwrites.
        /// </summary>
        internal static void currentrgbcolor(ExecutionContext ps)
        {
            switch (ps.GraphicState.currentcolorspace) {
                case ColorSpace.DeviceCMYK:
                case ColorSpace.DeviceRGB:
                    ps.PushOp(new TReal(ps.GraphicState.currentred));
                    ps.PushOp(new TReal(ps.GraphicState.currentgreen));
                    ps.PushOp(new TReal(ps.GraphicState.currentblue));
                    break;
                case ColorSpace.DeviceGray:
                    double g = ps.GraphicState.currentgray;
                    ps.PushOp(new TReal(g));
                    ps.PushOp(new TReal(g));
                    ps.PushOp(new TReal(g));
                    break;
                default:
                    throw new Exception("Unknow colorspace in currentrgbcolor");
            }
        }

        internal static void currenthsbcolor(ExecutionContext ps)
        {
            currentrgbcolor(ps);
            // in the stack now we have something like 
            // 123: r -- 124 g --- 125. b
            TReal r = (TReal)ps.PeekOp(-3);
            TReal g = (TReal)ps.PeekOp(-2);
            TReal b = (TReal)ps.PeekOp(-1);

            double h ,s, bb;
            // The three TReal objects just pushed by currentrgbcolor are overwritten in place with
            // h, s and b, so the stack grows by exactly three with no extra pop or push.
            ConvertColor.RGB2HSB(r.RealValue, g.RealValue, b.RealValue, out h, out s, out bb);
            r.RealValue = h;
            g.RealValue = s;
            b.RealValue = bb;

        }

        internal static void currentlinecap(ExecutionContext ps)
        {
            ps.PushOp(new TInt(ps.GraphicState.linecap));
        }

        /// <summary>
        /// Only an executable array is accepted; a literal array raises invalidaccess. The state
        /// receives a clone, and currenttransfer pushes another clone of it.
        /// </summary>
        internal static void settransfer(ExecutionContext ps)
        {
            TArray tf = TArray.Cast(ps.PeekOp(-1));
            if (tf.Literal)
                throw new Stop(PostScriptError.invalidaccess,
                    "settransfer => procedure expected");
            ps.GraphicState.currenttransfer = tf.Clone() as TArray;
            ps.PopOp(1);
        }

        internal static void currenttransfer(ExecutionContext ps)
        {
            ps.PushOp(ps.GraphicState.currenttransfer.Clone() as TAny);
        }

        /// <summary>
        /// Checks that the operand is an executable array and pops it without storing it, so
        /// currentblackgeneration answers with a new empty array whatever was set.
        /// </summary>
        internal static void setblackgeneration(ExecutionContext ps)
        {
            TArray tf = TArray.Cast(ps.PeekOp(-1));
            if (tf.Literal)
                throw new Stop(PostScriptError.invalidaccess,
                    "setblackgeneration => procedure expected");
            ps.PopOp(1);
        }

        internal static void currentblackgeneration(ExecutionContext ps)
        {
            ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
        }

        internal static void currentundercolorremoval(ExecutionContext ps)
        {
            ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
        }

        /// <summary>
        /// Pushes four separate empty arrays, each newly allocated in current memory.
        /// </summary>
        internal static void currentcolortransfer(ExecutionContext ps)
        {
            ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
            ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
            ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
            ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
        }

        /// <summary>
        /// Builds a fresh dictionary holding a single MaxPatternCache entry, keyed by a string
        /// rather than a name.
        /// </summary>
        internal static void currentsystemparams(ExecutionContext ps)
        {
            TDict d = new TDict(ps.CurrentMemory, 5);
            d.Put(new TString(ps.CurrentMemory, "MaxPatternCache".ToCharArray(), true),
                new TInt(1000));
            ps.PushOp(d);
        }

        /// <summary>
        /// TDict.Cast serves as the type check: a non-dictionary operand fails there; otherwise the
        /// dictionary is popped and its entries are not applied.
        /// </summary>
        internal static void setuserparams(ExecutionContext ps)
        {
            TDict userparams = TDict.Cast(ps.PeekOp(-1));

            ps.PopOp(1);
        }

        /// <summary>
        /// Pops its single operand without inspecting it.
        /// </summary>
        internal static void setoverprint(ExecutionContext ps)
        {
            ps.PopOp(1);
        }

        /// <summary>
        /// Instalar nueva function para calcular el spot de halftoning
        /// </summary>
        /// <param name="ps"></param>
        internal static void setscreen(ExecutionContext ps)
        {
            // Operands lie frequency, angle, procedure from bottom to top; all three are stored
            // before they are popped.
            TArray procedure = ps.ReadProcedure(-1);
            double angle = ps.ReadNumber(-2);
            double frequency = ps.ReadNumber(-3);
            ps.GraphicState.spotfunction = procedure;
            ps.GraphicState.screenangle = angle;
            ps.GraphicState.screenfrequency = frequency;
            ps.PopOp(3);

            // Execute the spot function once with (0,0) and discard its results
            int sz = ps.OpStack.Count;
            ps.PushOp(new TReal(0));
            ps.PushOp(new TReal(0));
            procedure.Exec(ps);
            // Drops whatever the procedure left by popping back to the depth recorded before the
            // two zeros were pushed; if it consumed more than it pushed, the count is already at
            // or below that depth and nothing is popped.
            while (ps.OpStack.Count > sz) {
                ps.PopOp(1);
            }
        }

        /// <summary>
        /// Pushes in the order setscreen takes its operands, so currentscreen followed by setscreen
        /// sets the same screen again; the procedure goes through PushOpClone.
        /// </summary>
        internal static void currentscreen(ExecutionContext ps)
        {
            ps.PushOp(new TReal(ps.GraphicState.screenfrequency));
            ps.PushOp(new TReal(ps.GraphicState.screenangle));
            ps.PushOpClone(ps.GraphicState.spotfunction);
        }

        /// <summary>
        /// Describes the screen as a type 1 halftone from the stored angle and spot function; the
        /// Frequency entry is a fixed number, not the stored screenfrequency.
        /// </summary>
        internal static void currenthalftone(ExecutionContext ps)
        {
            TDict d = new TDict(ps.CurrentMemory, 4);
            d.Put(new TName("Angle",true), new TReal(ps.GraphicState.screenangle));
            d.Put(new TName("HalftoneType", true), new TInt(1));
            d.Put(new TName("SpotFunction", true), ps.GraphicState.spotfunction);
            d.Put(new TName("Frequency", true), new TReal(8.99943829));
            ps.PushOp(d);
        }

        /// <summary>
        /// Binds each operator name to its method; initgraphics and the setters it calls are also
        /// invoked directly from C#, which bypasses these bindings.
        /// </summary>
        public static void Register(Interpreter i) {
            // state and states

            i.RegisterSystemOp("gsave", gsave);
            i.RegisterSystemOp("grestore", grestore);
            i.RegisterSystemOp("grestoreall", grestoreall);
            i.RegisterSystemOp("setflat", setflat);
            i.RegisterSystemOp("currentflat", currentflat);
            i.RegisterSystemOp("setlinewidth", setlinewidth);
            i.RegisterSystemOp("initgraphics", initgraphics);
            i.RegisterSystemOp("setgray", setgray);
            i.RegisterSystemOp("setrgbcolor", setrgbcolor);
            i.RegisterSystemOp("setlinecap", setlinecap);
            i.RegisterSystemOp("setlinejoin", setlinejoin);
            i.RegisterSystemOp("setmiterlimit", setmiterlimit);
            i.RegisterSystemOp("setdash", setdash);
            i.RegisterSystemOp("currentlinewidth", currentlinewidth);
            i.RegisterSystemOp("currentlinejoin", currentlinejoin);
            i.RegisterSystemOp("currentmiterlimit", currentmiterlimit);
            i.RegisterSystemOp("currentrgbcolor", currentrgbcolor);
            i.RegisterSystemOp("sethsbcolor", sethsbcolor);
            i.RegisterSystemOp("currentdash", currentdash);
            i.RegisterSystemOp("currentgray", currentgray);
            i.RegisterSystemOp("currentrgbcolor", currentrgbcolor);
            i.RegisterSystemOp("currenthsbcolor", currenthsbcolor);
            i.RegisterSystemOp("currentlinecap", currentlinecap);
            i.RegisterSystemOp("settransfer", settransfer);
            i.RegisterSystemOp("currenttransfer", currenttransfer);
            i.RegisterSystemOp("currentscreen", currentscreen);
            i.RegisterSystemOp("setscreen", setscreen);
            i.RegisterSystemOp("setblackgeneration", setblackgeneration);
            i.RegisterSystemOp("currentblackgeneration", currentblackgeneration);
            i.RegisterSystemOp("currentundercolorremoval", currentundercolorremoval);
            i.RegisterSystemOp("setoverprint", setoverprint);
            i.RegisterSystemOp("currentcolortransfer", currentcolortransfer);
            i.RegisterSystemOp("currentsystemparams", currentsystemparams);
            i.RegisterSystemOp("setuserparams", setuserparams);
            i.RegisterSystemOp("currenthalftone", currenthalftone);
            i.RegisterSystemOp("setcmykcolor", setcmykcolor);
        }


    }

    /// <summary>
    /// Page-level operators that act on the device held by the current graphic state.
    /// </summary>
    public static class OpDevice
    {
        /// <summary>
        /// Order matters: PageDone runs on the finished page first, then initgraphics resets the
        /// state, then Clear empties the device for the next page; copypage calls only PageDone.
        /// </summary>
        internal static void showpage(
            ExecutionContext ps)
        {
            ps.GraphicState.device.PageDone();
            OpGraphicState.initgraphics(ps);
            ps.GraphicState.device.Clear();
        }

        internal static void copypage(
            ExecutionContext ps)
        {
            ps.GraphicState.device.PageDone();
        }

        /// <summary>
        /// Replaces the device of the current graphic state only, leaving entries already on the
        /// graphic state stack untouched, then calls initmatrix.
        /// </summary>
        internal static void nulldevice(
            ExecutionContext ps)
        {
            ps.GraphicState.device = new NullDevice();
            OpMatrix.initmatrix(ps);
        }

        internal static void currentpagedevice(ExecutionContext ps)
        {
            // Allocates the empty dictionary in local memory, unlike the other builders here,
            // which use current memory.
            ps.PushOp(new TDict(ps.LocalMemory, 0));
        }
        
        public static void Register(Interpreter i) {
            i.RegisterSystemOp("showpage", OpDevice.showpage);
            i.RegisterSystemOp("copypage", OpDevice.copypage);
            i.RegisterSystemOp("nulldevice", OpDevice.nulldevice);
            i.RegisterSystemOp("currentpagedevice", OpDevice.currentpagedevice);
        }
    }

}

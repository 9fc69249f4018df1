#region Using directives

using System;

#endregion

namespace PSN
{
    /// <summary>
    /// Implements the type, attribute and conversion operators, and the operators that write
    /// objects as text to the device (print = == stack pstack)
    /// </summary>
    public static class OpAttrib
    {
        #region Type and attributes

        /// <summary>
        /// Operand "type" : any type name (an executable name such as integertype)
        /// </summary>
        public static void type(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-1);
            ps.PopOp(1);
            ps.PushOp(new TName(t.TypeString, false));
        }

        /// <summary>
        /// Operand "cvlit" : any cvlit any (makes the object on the stack literal)
        /// </summary>
        public static void cvlit(
            ExecutionContext ps)
        {
            ps.PeekOp(-1).Literal = true;
        }

        /// <summary>
        /// Operand "cvx" : any cvx any. The object on the stack itself is made executable, not a
        /// copy of it, so DoString and DoFile can run the file they pushed.
        /// </summary>
        public static void cvx(
            ExecutionContext ps)
        {
            ps.PeekOp(-1).Literal = false;
        }

        /// <summary>
        /// Operand "xcheck" : any xcheck bool (true if executable)
        /// </summary>
        public static void xcheck(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-1);
            ps.PopOp(1);
            ps.PushOp(new TBool(!t.Literal));
        }

        /// <summary>
        /// Access attributes belong to arrays, dictionaries, strings and files only
        /// </summary>
        private static TAny ReadAccessObject(ExecutionContext ps, string op)
        {
            TAny t = ps.PeekOp(-1);
            if (!(t is TComposite) && !(t is TFile))
                throw new Stop(PostScriptError.typecheck, op + " => array, dict, string or file expected but got " + t.TypeString);
            return t;
        }

        /// <summary>
        /// Lowers the access of the top object to the given level. Access is never raised again.
        /// </summary>
        private static void ReduceAccess(ExecutionContext ps, AccessType a, string op)
        {
            TAny t = ReadAccessObject(ps, op);
            if (t.Access < a)
                t.Access = a;
        }

        public static void @readonly(
            ExecutionContext ps)
        {
            ReduceAccess(ps, AccessType.ReadOnly, "readonly");
        }

        public static void executeonly(
            ExecutionContext ps)
        {
            ReduceAccess(ps, AccessType.ExecuteOnly, "executeonly");
        }

        public static void noaccess(
            ExecutionContext ps)
        {
            ReduceAccess(ps, AccessType.NoAccess, "noaccess");
        }

        /// <summary>
        /// Operand "rcheck" : any rcheck bool (true if readable)
        /// </summary>
        public static void rcheck(
            ExecutionContext ps)
        {
            TAny t = ReadAccessObject(ps, "rcheck");
            ps.PopOp(1);
            ps.PushOp(new TBool(t.IsReadable()));
        }

        /// <summary>
        /// Operand "wcheck" : any wcheck bool (true if writeable)
        /// </summary>
        public static void wcheck(
            ExecutionContext ps)
        {
            TAny t = ReadAccessObject(ps, "wcheck");
            ps.PopOp(1);
            ps.PushOp(new TBool(t.IsWriteable()));
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Reads the top operand as a number. A string is scanned as a PostScript number, so
        /// (16#FF) gives 255 and (1.5) gives 1.5.
        /// </summary>
        private static TNumber ReadNumberOrString(ExecutionContext ps, string op)
        {
            TAny t = ps.PeekOp(-1);
            if (t is TNumber)
                return (TNumber)t;
            if (t is TString)
            {
                // The tokenizer consumes what it reads, so it works on a copy of the string.
                TNumber n = new Tokenizer().ReadObject(ps, (TString)t.Clone()) as TNumber;
                if (n != null)
                    return n;
            }
            throw new Stop(PostScriptError.typecheck, op + " => number or numeric string expected");
        }

        /// <summary>
        /// Operand "cvi" : num or string cvi int (a real is truncated toward zero)
        /// </summary>
        public static void cvi(
            ExecutionContext ps)
        {
            TNumber n = ReadNumberOrString(ps, "cvi");
            double d = Math.Truncate(n.RealValue);
            if (d > int.MaxValue || d < int.MinValue)
                throw new Stop(PostScriptError.rangecheck, "cvi => value out of integer range");
            ps.PopOp(1);
            ps.PushOp(new TInt((int)d));
        }

        /// <summary>
        /// Operand "cvr" : num or string cvr real
        /// </summary>
        public static void cvr(
            ExecutionContext ps)
        {
            TNumber n = ReadNumberOrString(ps, "cvr");
            ps.PopOp(1);
            ps.PushOp(new TReal(n.RealValue));
        }

        /// <summary>
        /// Operand "cvn" : string cvn name (literal or executable as the string is)
        /// </summary>
        public static void cvn(
            ExecutionContext ps)
        {
            TString s = ps.ReadString(-1);
            ps.PopOp(1);
            ps.PushOp(new TName(s.CVSString(), s.Literal));
        }

        /// <summary>
        /// Writes text into the start of str (which the caller has checked is long enough) and
        /// pushes the part of str that holds it
        /// </summary>
        private static void PushText(ExecutionContext ps, TString str, string text)
        {
            for (int i = 0; i < text.Length; i++)
                str.Put(i, text[i]);
            ps.PushOp(str.SubString(0, text.Length));
        }

        /// <summary>
        /// Operand "cvs" : any string cvs substring. Objects without a text form give
        /// --nostringval--.
        /// </summary>
        public static void cvs(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-2);
            TString s = ps.ReadString(-1);
            string text = t.CVSString();
            if (text.Length > s.Length)
                throw new Stop(PostScriptError.rangecheck, "cvs => string too short for the result");
            ps.PopOp(2);
            PushText(ps, s, text);
        }

        /// <summary>
        /// Operand "cvrs" : num radix string cvrs substring. Outside radix 10 the number is
        /// truncated to an integer, and a negative one is written as its 32 bit two's complement.
        /// </summary>
        public static void cvrs(
            ExecutionContext ps)
        {
            TNumber n = TNumber.Cast(ps.PeekOp(-3));
            int radix = ps.ReadInt(-2);
            TString s = ps.ReadString(-1);
            if (radix < 2 || radix > 36)
                throw new Stop(PostScriptError.rangecheck, "cvrs => radix must be from 2 to 36");
            string text;
            if (radix == 10)
            {
                text = n.CVSString();
            }
            else
            {
                double d = Math.Truncate(n.RealValue);
                if (d > int.MaxValue || d < int.MinValue)
                    throw new Stop(PostScriptError.rangecheck, "cvrs => value out of integer range");
                text = new string(Utilities.IntToStringRadix((uint)(int)d, (uint)radix));
            }
            if (text.Length > s.Length)
                throw new Stop(PostScriptError.rangecheck, "cvrs => string too short for the result");
            ps.PopOp(3);
            PushText(ps, s, text);
        }

        #endregion

        #region Output

        /// <summary>
        /// Operand "print" : string print - (writes the characters of the string)
        /// </summary>
        public static void print(
            ExecutionContext ps)
        {
            TString s = ps.ReadString(-1);
            ps.PopOp(1);
            ps.Interpreter.Device.Message(s.ToNetString());
        }

        /// <summary>
        /// Operand "=" : any = - (writes the text form that cvs gives)
        /// </summary>
        public static void equals(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-1);
            ps.PopOp(1);
            ps.Interpreter.Device.Message(t.CVSString());
        }

        /// <summary>
        /// Operand "==" : any == - (writes the object in PostScript syntax, strings in
        /// parentheses and literal names with a slash)
        /// </summary>
        public static void equalsequals(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-1);
            ps.PopOp(1);
            ps.Interpreter.Device.Message(t.ToString());
        }

        /// <summary>
        /// Operand "stack" : writes every operand as = does, from the top down, leaving the stack
        /// as it is
        /// </summary>
        public static void stack(
            ExecutionContext ps)
        {
            for (int i = ps.OpStack.Count - 1; i >= 0; i--)
                ps.Interpreter.Device.Message(ps.OpStack[i].CVSString());
        }

        /// <summary>
        /// Operand "pstack" : writes every operand as == does, from the top down, leaving the stack
        /// as it is
        /// </summary>
        public static void pstack(
            ExecutionContext ps)
        {
            for (int i = ps.OpStack.Count - 1; i >= 0; i--)
                ps.Interpreter.Device.Message(ps.OpStack[i].ToString());
        }

        #endregion

        #region Register

        internal static void Register(Interpreter i)
        {
            i.RegisterSystemOp("type",        new OperandDelegate(type));
            i.RegisterSystemOp("cvlit",       new OperandDelegate(cvlit));
            i.RegisterSystemOp("cvx",         new OperandDelegate(cvx));
            i.RegisterSystemOp("xcheck",      new OperandDelegate(xcheck));
            i.RegisterSystemOp("readonly",    new OperandDelegate(@readonly));
            i.RegisterSystemOp("executeonly", new OperandDelegate(executeonly));
            i.RegisterSystemOp("noaccess",    new OperandDelegate(noaccess));
            i.RegisterSystemOp("rcheck",      new OperandDelegate(rcheck));
            i.RegisterSystemOp("wcheck",      new OperandDelegate(wcheck));
            i.RegisterSystemOp("cvi",         new OperandDelegate(cvi));
            i.RegisterSystemOp("cvr",         new OperandDelegate(cvr));
            i.RegisterSystemOp("cvn",         new OperandDelegate(cvn));
            i.RegisterSystemOp("cvs",         new OperandDelegate(cvs));
            i.RegisterSystemOp("cvrs",        new OperandDelegate(cvrs));
            i.RegisterSystemOp("print",       new OperandDelegate(print));
            i.RegisterSystemOp("=",           new OperandDelegate(equals));
            i.RegisterSystemOp("==",          new OperandDelegate(equalsequals));
            i.RegisterSystemOp("stack",       new OperandDelegate(stack));
            i.RegisterSystemOp("pstack",      new OperandDelegate(pstack));
        }

        #endregion
    }
}

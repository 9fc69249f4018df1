#region Using directives

using System;

#endregion

namespace PSN
{
    /// <summary>
    /// Implements the arithmetic, relational, boolean and bitwise operators
    /// </summary>
    public static class OpMath
    {
        #region Helpers

        /// <summary>
        /// Converts an angle in degrees (as PostScript gives them) to radians
        /// </summary>
        public static double DegToRad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        /// <summary>
        /// Converts an angle in radians to degrees
        /// </summary>
        public static double RadToDeg(double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        /// <summary>
        /// Pushes the result of an integer operation. A value that does not fit into an integer
        /// becomes a real, as PostScript does on integer overflow.
        /// </summary>
        private static void PushInteger(ExecutionContext ps, long v)
        {
            if (v > int.MaxValue || v < int.MinValue)
            {
                ps.PushOp(new TReal(v));
            }
            else
            {
                ps.PushOp(new TInt((int)v));
            }
        }

        /// <summary>
        /// Pushes a real result. Results that are not a number or infinite are undefinedresult.
        /// </summary>
        private static void PushReal(ExecutionContext ps, double v, string op)
        {
            if (double.IsNaN(v) || double.IsInfinity(v))
            {
                throw new Stop(PostScriptError.undefinedresult, op + " => result out of range");
            }
            ps.PushOp(new TReal(v));
        }

        #endregion

        #region Arithmetic

        /// <summary>
        /// Operand "add" : num1 num2 add sum
        /// </summary>
        public static void add(
            ExecutionContext ps)
        {
            TNumber a = TNumber.Cast(ps.PeekOp(-2));
            TNumber b = TNumber.Cast(ps.PeekOp(-1));
            ps.PopOp(2);
            if (a is TInt && b is TInt)
                PushInteger(ps, (long)a.IntValue + b.IntValue);
            else
                PushReal(ps, a.RealValue + b.RealValue, "add");
        }

        /// <summary>
        /// Operand "sub" : num1 num2 sub difference
        /// </summary>
        public static void sub(
            ExecutionContext ps)
        {
            TNumber a = TNumber.Cast(ps.PeekOp(-2));
            TNumber b = TNumber.Cast(ps.PeekOp(-1));
            ps.PopOp(2);
            if (a is TInt && b is TInt)
                PushInteger(ps, (long)a.IntValue - b.IntValue);
            else
                PushReal(ps, a.RealValue - b.RealValue, "sub");
        }

        /// <summary>
        /// Operand "mul" : num1 num2 mul product
        /// </summary>
        public static void mul(
            ExecutionContext ps)
        {
            TNumber a = TNumber.Cast(ps.PeekOp(-2));
            TNumber b = TNumber.Cast(ps.PeekOp(-1));
            ps.PopOp(2);
            if (a is TInt && b is TInt)
                PushInteger(ps, (long)a.IntValue * b.IntValue);
            else
                PushReal(ps, a.RealValue * b.RealValue, "mul");
        }

        /// <summary>
        /// Operand "div" : num1 num2 div quotient. The result is always a real.
        /// </summary>
        public static void div(
            ExecutionContext ps)
        {
            double a = ps.ReadNumber(-2);
            double b = ps.ReadNumber(-1);
            if (b == 0)
                throw new Stop(PostScriptError.undefinedresult, "div => division by zero");
            ps.PopOp(2);
            PushReal(ps, a / b, "div");
        }

        /// <summary>
        /// Operand "idiv" : int1 int2 idiv quotient, truncated toward zero
        /// </summary>
        public static void idiv(
            ExecutionContext ps)
        {
            int a = ps.ReadInt(-2);
            int b = ps.ReadInt(-1);
            if (b == 0)
                throw new Stop(PostScriptError.undefinedresult, "idiv => division by zero");
            ps.PopOp(2);
            // Done in long so that the smallest integer divided by -1 does not trap.
            ps.PushOp(new TInt((int)((long)a / b)));
        }

        /// <summary>
        /// Operand "mod" : int1 int2 mod remainder. The sign of the result is that of int1.
        /// </summary>
        public static void mod(
            ExecutionContext ps)
        {
            int a = ps.ReadInt(-2);
            int b = ps.ReadInt(-1);
            if (b == 0)
                throw new Stop(PostScriptError.undefinedresult, "mod => division by zero");
            ps.PopOp(2);
            ps.PushOp(new TInt((int)((long)a % b)));
        }

        /// <summary>
        /// Operand "neg" : num neg -num
        /// </summary>
        public static void neg(
            ExecutionContext ps)
        {
            TNumber a = TNumber.Cast(ps.PeekOp(-1));
            ps.PopOp(1);
            if (a is TInt)
                PushInteger(ps, -(long)a.IntValue);
            else
                ps.PushOp(new TReal(-a.RealValue));
        }

        /// <summary>
        /// Operand "abs" : num abs |num|
        /// </summary>
        public static void abs(
            ExecutionContext ps)
        {
            TNumber a = TNumber.Cast(ps.PeekOp(-1));
            ps.PopOp(1);
            if (a is TInt)
                PushInteger(ps, Math.Abs((long)a.IntValue));
            else
                ps.PushOp(new TReal(Math.Abs(a.RealValue)));
        }

        /// <summary>
        /// Shared part of ceiling, floor, round and truncate: an integer is left as it is, a real
        /// is rounded and stays a real.
        /// </summary>
        private static void RoundOp(ExecutionContext ps, Func<double, double> f)
        {
            TNumber a = TNumber.Cast(ps.PeekOp(-1));
            if (a is TInt)
                return;
            ps.PopOp(1);
            ps.PushOp(new TReal(f(a.RealValue)));
        }

        public static void ceiling(
            ExecutionContext ps)
        {
            RoundOp(ps, Math.Ceiling);
        }

        public static void floor(
            ExecutionContext ps)
        {
            RoundOp(ps, Math.Floor);
        }

        /// <summary>
        /// Operand "round": a value halfway between two integers goes to the greater one, so
        /// -2.5 gives -2.
        /// </summary>
        public static void round(
            ExecutionContext ps)
        {
            RoundOp(ps, x => Math.Floor(x + 0.5));
        }

        public static void truncate(
            ExecutionContext ps)
        {
            RoundOp(ps, Math.Truncate);
        }

        /// <summary>
        /// Operand "sqrt" : num sqrt real
        /// </summary>
        public static void sqrt(
            ExecutionContext ps)
        {
            double a = ps.ReadNumber(-1);
            if (a < 0)
                throw new Stop(PostScriptError.rangecheck, "sqrt => negative operand");
            ps.PopOp(1);
            ps.PushOp(new TReal(Math.Sqrt(a)));
        }

        /// <summary>
        /// Operand "atan" : num den atan angle, in degrees from 0 up to 360
        /// </summary>
        public static void atan(
            ExecutionContext ps)
        {
            double num = ps.ReadNumber(-2);
            double den = ps.ReadNumber(-1);
            if (num == 0 && den == 0)
                throw new Stop(PostScriptError.undefinedresult, "atan => both operands are zero");
            ps.PopOp(2);
            double ang = RadToDeg(Math.Atan2(num, den));
            if (ang < 0)
                ang += 360;
            ps.PushOp(new TReal(ang));
        }

        /// <summary>
        /// Operand "cos" : angle cos real, the angle in degrees
        /// </summary>
        public static void cos(
            ExecutionContext ps)
        {
            double a = ps.ReadNumber(-1);
            ps.PopOp(1);
            ps.PushOp(new TReal(Math.Cos(DegToRad(a))));
        }

        /// <summary>
        /// Operand "sin" : angle sin real, the angle in degrees
        /// </summary>
        public static void sin(
            ExecutionContext ps)
        {
            double a = ps.ReadNumber(-1);
            ps.PopOp(1);
            ps.PushOp(new TReal(Math.Sin(DegToRad(a))));
        }

        /// <summary>
        /// Operand "exp" : base exponent exp real. A negative base with a fractional exponent
        /// gives undefinedresult.
        /// </summary>
        public static void exp(
            ExecutionContext ps)
        {
            double b = ps.ReadNumber(-2);
            double e = ps.ReadNumber(-1);
            if (b < 0 && e != Math.Floor(e))
                throw new Stop(PostScriptError.undefinedresult, "exp => negative base with fractional exponent");
            ps.PopOp(2);
            PushReal(ps, Math.Pow(b, e), "exp");
        }

        /// <summary>
        /// Operand "ln" : num ln real (natural logarithm)
        /// </summary>
        public static void ln(
            ExecutionContext ps)
        {
            double a = ps.ReadNumber(-1);
            if (a <= 0)
                throw new Stop(PostScriptError.rangecheck, "ln => operand must be positive");
            ps.PopOp(1);
            ps.PushOp(new TReal(Math.Log(a)));
        }

        /// <summary>
        /// Operand "log" : num log real (base 10 logarithm)
        /// </summary>
        public static void log(
            ExecutionContext ps)
        {
            double a = ps.ReadNumber(-1);
            if (a <= 0)
                throw new Stop(PostScriptError.rangecheck, "log => operand must be positive");
            ps.PopOp(1);
            ps.PushOp(new TReal(Math.Log10(a)));
        }

        /// <summary>
        /// Operand "rand" : pushes the next number of the context's random generator, an integer
        /// from 1 to 2^31-2 (the minimal standard generator, state * 16807 mod 2^31-1).
        /// </summary>
        public static void rand(
            ExecutionContext ps)
        {
            long s = ((long)ps.RandomState * 16807) % 2147483647;
            // A negative or zero seed would stay there, so it is moved into the generator's range.
            if (s <= 0)
                s += 2147483646;
            ps.RandomState = (int)s;
            ps.PushOp(new TInt((int)s));
        }

        /// <summary>
        /// Operand "srand" : int srand - (sets the state of the random generator)
        /// </summary>
        public static void srand(
            ExecutionContext ps)
        {
            int s = ps.ReadInt(-1);
            ps.PopOp(1);
            ps.RandomState = s;
        }

        /// <summary>
        /// Operand "rrand" : pushes the state of the random generator
        /// </summary>
        public static void rrand(
            ExecutionContext ps)
        {
            ps.PushOp(new TInt(ps.RandomState));
        }

        #endregion

        #region Relational, boolean and bitwise

        /// <summary>
        /// Equality as eq tests it: numbers by value (an integer equals the same real), strings by
        /// content and also against names, arrays and dictionaries by identity of their data,
        /// operators by name.
        /// </summary>
        internal static bool IsEqual(TAny a, TAny b)
        {
            if (a is TArray && b is TArray)
                return ((TArray)a).RawArray == ((TArray)b).RawArray
                    && ((TArray)a).Length == ((TArray)b).Length;
            if (a is TDict && b is TDict)
                return ((TDict)a).Hashtable == ((TDict)b).Hashtable;
            if (a is TOperand && b is TOperand)
                return a.CVSString() == b.CVSString();
            return a.Equals(b);
        }

        /// <summary>
        /// Operand "eq" : any1 any2 eq bool
        /// </summary>
        public static void eq(
            ExecutionContext ps)
        {
            TAny a = ps.PeekOp(-2);
            TAny b = ps.PeekOp(-1);
            ps.PopOp(2);
            ps.PushOp(new TBool(IsEqual(a, b)));
        }

        /// <summary>
        /// Operand "ne" : any1 any2 ne bool
        /// </summary>
        public static void ne(
            ExecutionContext ps)
        {
            TAny a = ps.PeekOp(-2);
            TAny b = ps.PeekOp(-1);
            ps.PopOp(2);
            ps.PushOp(new TBool(!IsEqual(a, b)));
        }

        /// <summary>
        /// Compares the two top operands, both numbers or both strings (by character codes), and
        /// returns less than zero, zero or more than zero.
        /// </summary>
        private static int Compare(ExecutionContext ps, string op)
        {
            TAny a = ps.PeekOp(-2);
            TAny b = ps.PeekOp(-1);
            int r;
            if (a is TNumber && b is TNumber)
                r = ((TNumber)a).RealValue.CompareTo(((TNumber)b).RealValue);
            else if (a is TString && b is TString)
                r = string.CompareOrdinal(a.CVSString(), b.CVSString());
            else
                throw new Stop(PostScriptError.typecheck, op + " => two numbers or two strings expected");
            ps.PopOp(2);
            return r;
        }

        public static void ge(
            ExecutionContext ps)
        {
            ps.PushOp(new TBool(Compare(ps, "ge") >= 0));
        }

        public static void gt(
            ExecutionContext ps)
        {
            ps.PushOp(new TBool(Compare(ps, "gt") > 0));
        }

        public static void le(
            ExecutionContext ps)
        {
            ps.PushOp(new TBool(Compare(ps, "le") <= 0));
        }

        public static void lt(
            ExecutionContext ps)
        {
            ps.PushOp(new TBool(Compare(ps, "lt") < 0));
        }

        /// <summary>
        /// Shared part of and, or and xor: two booleans give a boolean, two integers are combined
        /// bit by bit.
        /// </summary>
        private static void Logical(ExecutionContext ps, string op, Func<bool, bool, bool> fb, Func<int, int, int> fi)
        {
            TAny a = ps.PeekOp(-2);
            TAny b = ps.PeekOp(-1);
            if (a is TBool && b is TBool)
            {
                ps.PopOp(2);
                ps.PushOp(new TBool(fb(((TBool)a).Value, ((TBool)b).Value)));
            }
            else if (a is TInt && b is TInt)
            {
                ps.PopOp(2);
                ps.PushOp(new TInt(fi(((TInt)a).IntValue, ((TInt)b).IntValue)));
            }
            else
            {
                throw new Stop(PostScriptError.typecheck, op + " => two booleans or two integers expected");
            }
        }

        public static void and(
            ExecutionContext ps)
        {
            Logical(ps, "and", (x, y) => x && y, (x, y) => x & y);
        }

        public static void or(
            ExecutionContext ps)
        {
            Logical(ps, "or", (x, y) => x || y, (x, y) => x | y);
        }

        public static void xor(
            ExecutionContext ps)
        {
            Logical(ps, "xor", (x, y) => x != y, (x, y) => x ^ y);
        }

        /// <summary>
        /// Operand "not" : bool not bool, or int not int (bitwise complement)
        /// </summary>
        public static void not(
            ExecutionContext ps)
        {
            TAny a = ps.PeekOp(-1);
            if (a is TBool)
            {
                ps.PopOp(1);
                ps.PushOp(new TBool(!((TBool)a).Value));
            }
            else if (a is TInt)
            {
                ps.PopOp(1);
                ps.PushOp(new TInt(~((TInt)a).IntValue));
            }
            else
            {
                throw new Stop(PostScriptError.typecheck, "not => boolean or integer expected");
            }
        }

        /// <summary>
        /// Operand "bitshift" : int1 shift bitshift int2. A positive shift moves left, a negative
        /// one right; the bits shifted in are zero.
        /// </summary>
        public static void bitshift(
            ExecutionContext ps)
        {
            int v = ps.ReadInt(-2);
            int s = ps.ReadInt(-1);
            ps.PopOp(2);
            uint u = (uint)v;
            if (s >= 32 || s <= -32)
                u = 0;
            else if (s > 0)
                u <<= s;
            else
                u >>= -s;
            ps.PushOp(new TInt((int)u));
        }

        #endregion

        #region Register

        internal static void Register(Interpreter i)
        {
            i.RegisterSystemOp("add",      new OperandDelegate(add));
            i.RegisterSystemOp("sub",      new OperandDelegate(sub));
            i.RegisterSystemOp("mul",      new OperandDelegate(mul));
            i.RegisterSystemOp("div",      new OperandDelegate(div));
            i.RegisterSystemOp("idiv",     new OperandDelegate(idiv));
            i.RegisterSystemOp("mod",      new OperandDelegate(mod));
            i.RegisterSystemOp("neg",      new OperandDelegate(neg));
            i.RegisterSystemOp("abs",      new OperandDelegate(abs));
            i.RegisterSystemOp("ceiling",  new OperandDelegate(ceiling));
            i.RegisterSystemOp("floor",    new OperandDelegate(floor));
            i.RegisterSystemOp("round",    new OperandDelegate(round));
            i.RegisterSystemOp("truncate", new OperandDelegate(truncate));
            i.RegisterSystemOp("sqrt",     new OperandDelegate(sqrt));
            i.RegisterSystemOp("atan",     new OperandDelegate(atan));
            i.RegisterSystemOp("cos",      new OperandDelegate(cos));
            i.RegisterSystemOp("sin",      new OperandDelegate(sin));
            i.RegisterSystemOp("exp",      new OperandDelegate(exp));
            i.RegisterSystemOp("ln",       new OperandDelegate(ln));
            i.RegisterSystemOp("log",      new OperandDelegate(log));
            i.RegisterSystemOp("rand",     new OperandDelegate(rand));
            i.RegisterSystemOp("srand",    new OperandDelegate(srand));
            i.RegisterSystemOp("rrand",    new OperandDelegate(rrand));
            i.RegisterSystemOp("eq",       new OperandDelegate(eq));
            i.RegisterSystemOp("ne",       new OperandDelegate(ne));
            i.RegisterSystemOp("ge",       new OperandDelegate(ge));
            i.RegisterSystemOp("gt",       new OperandDelegate(gt));
            i.RegisterSystemOp("le",       new OperandDelegate(le));
            i.RegisterSystemOp("lt",       new OperandDelegate(lt));
            i.RegisterSystemOp("and",      new OperandDelegate(and));
            i.RegisterSystemOp("or",       new OperandDelegate(or));
            i.RegisterSystemOp("xor",      new OperandDelegate(xor));
            i.RegisterSystemOp("not",      new OperandDelegate(not));
            i.RegisterSystemOp("bitshift", new OperandDelegate(bitshift));
        }

        #endregion
    }
}

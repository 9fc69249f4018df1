/*
 * Implements a group of small PostScript operators and registers each under its PostScript name
 * with the interpreter. Each acts on the operand stack of the execution context it is given: bind
 * walks a procedure and replaces names that resolve to operators with the operators themselves,
 * several others push constant values, and the rest only consume or ignore operands.
 */
using System;
using System.Reflection;

namespace PSN
{
    /// <summary>
    /// A place holder implementation for miscellaneous PostScript operators.
    /// This could be 
    /// refactored into other OpMisc files that are specific for the operator
    /// type.
    /// </summary>
    public static class OpMisc
    {
        #region Callbacks

        /// <summary>
        /// Literal arrays are left untouched, so only executable procedures, and executable ones
        /// nested inside them, are rewritten. Each executable name that the dictionary stack
        /// resolves to a TOperand is replaced in place through Put, which raises invalidaccess if
        /// the array is not writeable; names bound to anything else stay as names.
        /// </summary>
        private static void RecursiveBind(ExecutionContext ps, TArray proc)
        {
            if (proc.Literal)
            {
                return;
            }

            for (int i = 0, length = proc.Length; i < length; i++)
            {
                TAny t = proc.Get(i);
                if (t is TArray)
                {
                    RecursiveBind(ps, t as TArray);
                }
                else if ( t is TName )
                {
                    // See if this is an operator
                    TName n = t as TName;
                    if (!n.Literal)
                    {
                        TDict d;
                        TAny p = ps.SearchDictStack(n, out d);
                        if (p is TOperand)
                        {
                            proc.Put(i, p);
                        }
                    }
                }
            }
        }
        internal static void usertime(ExecutionContext ps)
        {
            int ms = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
            ps.PushOp(new TInt(ms));
        }

        internal static void bind(ExecutionContext ps)
        {
            // procs => procs
            TArray proc = TArray.Cast(ps.PeekOp(-1));
            // The procedure is only peeked, so it stays on the operand stack as the result with
            // its operator names now bound; a non-array operand raises typecheck.
            RecursiveBind(ps, proc);
        }

        private static void _null(ExecutionContext ps)
        {
            ps.PushOp(new TNull());
        }

        private static void version(ExecutionContext ps)
        {
            var v = Assembly.GetExecutingAssembly().GetName().Version;
            string vstr = "" + v.Major + "." + v.Minor;

            ps.PushOp(new TString(ps.CurrentMemory, vstr.ToCharArray(), true));
        }

        private static void product(ExecutionContext ps)
        {
            TString s = new TString(ps.CurrentMemory,
                "PSN".ToCharArray(), true);
            // The product string is marked read-only, unlike the version string pushed above.
            s.Access = AccessType.ReadOnly;
            ps.PushOp(s);
        }

        private static void executive(ExecutionContext ps)
        {
        }

        private static void echo(ExecutionContext ps)
        {
            // Cast raises typecheck unless the top operand is a boolean; the value itself is then
            // discarded.
            TBool.Cast(ps.PeekOp(-1));
            ps.PopOp(1);
        }

        private static void prompt(ExecutionContext ps)
        {
        }

        private static void exitserver(ExecutionContext ps)
        {
            ps.PopOp(1);
        }

        #endregion

        #region Register

        public static void Register(Interpreter i)
        {
            i.RegisterSystemOp("bind", new OperandDelegate(bind));
            // null is a C# keyword, so the operator is implemented by the method _null.
            i.RegisterSystemOp("null", new OperandDelegate(_null));
            i.RegisterSystemOp("version", new OperandDelegate(version));
            i.RegisterSystemOp("product", new OperandDelegate(product));
            i.RegisterSystemOp("usertime", new OperandDelegate(usertime));
            i.RegisterSystemOp("executive", new OperandDelegate(executive));
            i.RegisterSystemOp("echo", new OperandDelegate(echo));
            i.RegisterSystemOp("prompt", new OperandDelegate(prompt));
            i.RegisterSystemOp("exitserver", new OperandDelegate(exitserver));
        }

        #endregion
    }
}

/*
 * Wraps a boolean as a PostScript object: executing it pushes a copy onto the operand stack, Cast
 * turns any other operand into a typecheck error, and equality and hashing go by value alone, so
 * two booleans with the same value act as one dictionary key.
 */
namespace PSN
{
    /// <summary>
    /// A PostScript boolean.
    /// </summary>
    public class TBool : TAny
    {
        private bool val;

        public TBool(bool v)
        {
            val = v;
        }

        public bool Value
        {
            get { return val; }
        }

        /// <summary>
        /// setglobal calls this on the peeked operand before popping it, so on a typecheck the
        /// operand is still on the stack.
        /// </summary>
        public static TBool Cast(TAny t)
        {
            TBool res = t as TBool;
            if (res == null)
            {
                throw new Stop(PostScriptError.typecheck, "Boolean expected but got " + t.TypeString);
            }
            return res;
        }

        public override void Exec(ExecutionContext ps)
        {
            ps.PushOpClone(this);
        }

        public override object Clone()
        {
            TBool result = new TBool(val);
            CopyTo(result);
            return result;
        }

        public override string CVSString()
        {
            return val ? "true" : "false";
        }

        public override string TypeString
        {
            get { return "booleantype"; }
        }

        public override string ToString()
        {
            return CVSString();
        }

        public override bool Equals(object obj)
        {
            TBool b = obj as TBool;
            return b != null && b.val == val;
        }

        public override int GetHashCode()
        {
            return val.GetHashCode();
        }
    }
}

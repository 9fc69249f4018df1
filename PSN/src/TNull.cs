/*
 * Null object with a shared Instance. Executing it pushes a copy only when it is literal, and
 * Equals treats any two TNull objects as equal.
 */
namespace PSN
{
    internal class TNull : TAny
    {
        public static TNull Instance = new TNull();

        public override void Exec(ExecutionContext ps)
        {
            if (Literal)
                ps.PushOpClone(this);
        }

        public override object Clone() => new TNull();

        public override string ToString() => "null";

        public override string TypeString => "nulltype";

        public override bool Equals(object obj)
        {
            if (obj is TNull)
                return true;
            return false;
        }

        public override int GetHashCode() => base.GetHashCode();
    }
}

/*
 * Base class for PostScript integers and reals, giving type-checked casting and comparison through
 * RealValue, so an integer and a real of equal value compare equal.
 */
using System;

namespace PSN
{
    public abstract class TNumber : TAny
    {
        protected TNumber() { }

        /////////////////////////////////////////////////////////////////////////

        public abstract double RealValue { get; set; }
        public abstract int IntValue { get; }

        /////////////////////////////////////////////////////////////////////////

        public abstract bool IsReal();

        public static TNumber Cast(TAny t)
        {
            TNumber res = t as TNumber;
            if (res == null)
            {
                throw new Stop(PostScriptError.typecheck, "Number expected but got " + t.TypeString);
            }
            return res;
        }

        public override int GetHashCode()
        {
            // Rounding to six decimals keeps hashes of close values together, so 2 and 2.0000001
            // both hash as 2.0.
            return Math.Round(RealValue, 6).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            TNumber n = obj as TNumber;
            // Values within one millionth compare equal, so 1 and 1.0000005 match while 1 and
            // 1.00001 do not.
            if (n != null && Math.Abs(RealValue - n.RealValue) < 0.000001)
            {
                return true;
            }
            return false;
        }
        /////////////////////////////////////////////////////////////////////////
    }
}

/*
 * Wraps a double as a PostScript real, marked literal: executing it pushes a copy onto the operand
 * stack, and both ToString and CVSString print it in the invariant culture with at most four
 * decimals.
 */
namespace PSN
{
    /// <summary>
    /// Represents a PostScript real number value.
    /// </summary>
    public class TReal : TNumber
    {
        public TReal(double v)
        {
            val = v;
            Literal = true;
        }
        private double val;
        public override double RealValue
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
            }
        }
        public override int IntValue
        {
            get
            {
                // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
                return (int)val;
            }
        }
        public override bool IsReal()
        {
            return true;
        }
        public override void Exec(ExecutionContext ps)
        {
            ps.PushOpClone(this);
        }

        public override string ToString()
        {
            // The 0.#### format rounds to four decimals and drops trailing zeros, so 2.0 prints as
            // 2 and 1.23456 as 1.2346.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.####}", this.val);
        }

        public override object Clone()
        {
            return new TReal(val);
        }

        public override string CVSString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.####}", this.val);
        }

        public override string TypeString
        {
            get { return "realtype"; }
        }
    }
}

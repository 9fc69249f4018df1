/*
 * Integer number object; Exec pushes a clone, so stack copies never share val with this instance.
 */
namespace PSN
{
    public class TInt : TNumber
    {
        private int val;

        public TInt(int v) => val = v;

        public override void Exec(ExecutionContext ps) => ps.PushOpClone(this);

        public override double RealValue
        {
            get => val;
            // Setting RealValue truncates toward zero, so 3.9 stores 3.
            set => val = (int)value;
        }

        public override int IntValue => val;

        public override bool IsReal() => false;

        public override string ToString() => val.ToString();

        public override object Clone() => new TInt(this.val);

        public override string CVSString() => val.ToString();

        public override string TypeString => "integertype";
    }
}

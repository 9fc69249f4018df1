namespace PSN
{
    /// <summary>
    /// A mark on the operand stack, pushed by mark, [ and &lt;&lt;.
    /// </summary>
    public class TMark : TAny
    {
        public TMark() { }

        public override void Exec(ExecutionContext ps)
        {
            ps.PushOp(this);
        }

        public override object Clone()
        {
            TMark result = new TMark();
            CopyTo(result);
            return result;
        }

        public override string TypeString
        {
            get { return "marktype"; }
        }

        public override string ToString()
        {
            return "-mark-";
        }
    }
}

namespace PSN
{
    /// <summary>
    /// Passes characters through from the source and reports end of data once the marker string has
    /// been seen eodcount+1 times in a row.
    /// </summary>
    public class SubFileDecoder : TFile
    {
        private char[] eodstring;
        private int eodleft;
        private int stringcnt;
        private TFile source;
        private bool thiseof;

        public SubFileDecoder(TFile source, char[] eodstring, int eodcount)
        {
            this.eodstring = eodstring;
            this.eodleft = eodcount;
            this.source = source;
            this.stringcnt = 0;
        }

        public override int ReadChar()
        {
            int c = source.ReadChar();
            // Matching uses a running counter that resets on any mismatch, so a partial marker
            // that restarts in the middle of itself can be missed.
            if (c == eodstring[stringcnt])
            {
                stringcnt++;
                if (stringcnt >= eodstring.Length)
                {
                    if (eodleft <= 0)
                    {
                        thiseof = true;
                    }
                    else
                    {
                        eodleft--;
                        stringcnt = 0;
                    }
                }
            }
            else
                stringcnt = 0;
            // The marker's own characters are still returned to the caller.
            return c;
        }

        internal override bool EOF() => thiseof ? true : source.EOF();

        internal override void Close() => source.Close();

        public override void Exec(ExecutionContext ps) => source.Exec(ps);

        public override int PeekChar() => source.PeekChar();
    }
}

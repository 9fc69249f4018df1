using System.Collections.Generic;

namespace PSN
{
    /// <summary>
    /// Passes characters through from the source; the data ends just before the eodcount+1-th
    /// occurrence of the marker string, which is read but is not part of the data. With an empty
    /// marker string eodcount is the number of characters.
    /// </summary>
    public class SubFileDecoder : TFile
    {
        private char[] eodstring;
        private int eodleft;
        private TFile source;
        private bool thiseof;
        private Queue<int> data = new Queue<int>();     // read, and known to be data
        private List<int> held = new List<int>();       // read, and the marker's beginning so far

        public SubFileDecoder(TFile source, char[] eodstring, int eodcount)
        {
            this.eodstring = eodstring;
            this.eodleft = eodcount;
            this.source = source;
        }

        /// <summary>
        /// Reads on until a character is known to be data or the data has ended. Characters that
        /// may begin the marker are held back; when one does not go on with it, the held characters
        /// are data up to where the marker could begin next.
        /// </summary>
        private void Fill()
        {
            while (data.Count == 0 && !thiseof)
            {
                if (eodstring.Length == 0 && eodleft <= 0)
                {
                    thiseof = true;
                    break;
                }
                int c = source.EOF() ? -1 : source.ReadChar();
                if (c < 0)
                {
                    held.ForEach(data.Enqueue);
                    held.Clear();
                    thiseof = true;
                    break;
                }
                if (eodstring.Length == 0)
                {
                    eodleft--;
                    data.Enqueue(c);
                    continue;
                }
                held.Add(c);
                while (held.Count > 0 && !MarkerBegins())
                {
                    data.Enqueue(held[0]);
                    held.RemoveAt(0);
                }
                if (held.Count == eodstring.Length)
                {
                    if (eodleft <= 0)
                        thiseof = true;
                    else
                    {
                        eodleft--;
                        held.ForEach(data.Enqueue);
                    }
                    held.Clear();
                }
            }
        }

        private bool MarkerBegins()
        {
            for (int i = 0; i < held.Count; i++)
            {
                if (held[i] != eodstring[i])
                    return false;
            }
            return true;
        }

        public override int ReadChar()
        {
            Fill();
            return data.Count > 0 ? data.Dequeue() : -1;
        }

        internal override bool EOF()
        {
            Fill();
            return data.Count == 0;
        }

        internal override void Close() => source.Close();

        public override void Exec(ExecutionContext ps) => source.Exec(ps);

        public override int PeekChar()
        {
            Fill();
            return data.Count > 0 ? data.Peek() : -1;
        }
    }
}

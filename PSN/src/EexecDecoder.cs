using System.Collections.Generic;

namespace PSN
{
    /// <summary>
    /// Decrypts the eexec section of a Type 1 font program as the Type 1 font format describes it:
    /// r = 55665, plain = cipher ^ (r >> 8), r = (cipher + r) * 52845 + 22719, and the first four
    /// plain bytes are thrown away. The cipher text is binary, or hexadecimal when its first four
    /// characters are all hex digits. Closing this file (currentfile closefile inside the encrypted
    /// text) ends the decrypted program and leaves the source open after the encrypted part.
    /// </summary>
    public class EexecDecoder : TFile
    {
        private TFile source;
        private ushort r = 55665;
        private bool hex;
        private bool closed;
        private int peeked = -1;
        private Queue<int> pending = new Queue<int>();

        public EexecDecoder(TFile source)
        {
            this.source = source;
            // whitespace between eexec and the cipher text is not part of it
            while (source.PeekChar() == ' ' || source.PeekChar() == '\t' || source.PeekChar() == '\r' || source.PeekChar() == '\n')
            {
                source.ReadChar();
            }
            hex = true;
            for (int i = 0; i < 4; i++)
            {
                int c = source.ReadChar();
                pending.Enqueue(c);
                hex = hex && HexValue(c) >= 0;
            }
            for (int i = 0; i < 4; i++)
            {
                NextPlain();    // the four random leading bytes
            }
        }

        private static int HexValue(int c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            return -1;
        }

        private int RawChar()
        {
            return pending.Count > 0 ? pending.Dequeue() : source.ReadChar();
        }

        /// <summary>
        /// The next cipher byte, -1 at the end of the source. In hex form anything that is not a
        /// hex digit (line breaks) is skipped.
        /// </summary>
        private int NextCipher()
        {
            if (!hex)
            {
                return RawChar();
            }
            int hi, lo, c;
            do
            {
                c = RawChar();
                if (c < 0) return -1;
                hi = HexValue(c);
            } while (hi < 0);
            do
            {
                c = RawChar();
                if (c < 0) return -1;
                lo = HexValue(c);
            } while (lo < 0);
            return (hi << 4) | lo;
        }

        private int NextPlain()
        {
            int cipher = NextCipher();
            if (cipher < 0) return -1;
            int plain = (cipher ^ (r >> 8)) & 0xFF;
            r = (ushort)((cipher + r) * 52845 + 22719);
            return plain;
        }

        public override int PeekChar()
        {
            if (closed) return -1;
            if (peeked < 0)
            {
                peeked = NextPlain();
            }
            return peeked;
        }

        public override int ReadChar()
        {
            int c = PeekChar();
            peeked = -1;
            return c;
        }

        internal override bool EOF()
        {
            return PeekChar() < 0;
        }

        internal override void Close()
        {
            closed = true;
        }
    }
}

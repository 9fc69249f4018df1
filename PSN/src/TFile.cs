/*
 * Holds a PostScript file as a byte array read fully into memory, with a read position, a length
 * and an open flag. Readers such as the tokenizer pull bytes through PeekChar and ReadChar, which
 * report -1 once the position reaches the length or the file is closed. The factories load bytes
 * from a string, a disk file or a stream and open the file; the file and stream loaders also skip
 * any bytes before the first '%'.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace PSN
{
    /// <summary>
    /// Contains a PostScript file.
    /// </summary>
    public class TFile : TAny, ITokenizable
    {
        private int pos;
        private int len;
        private byte[] source;
        private bool open;

        internal TFile()
        {
            Literal = true;
            pos = 0;
            open = false;
        }

        /// <summary>
        /// An executable file is kept on the execution stack while its tokens are executed and
        /// popped afterwards; a literal file is pushed as an operand clone instead.
        /// </summary>
        public override void Exec(ExecutionContext ps)
        {
            if (Literal)
            {
                ps.PushOpClone(this);
            }
            else
            {
                ps.PushExec(this);
                ps.ExecuteTokens(this);
                ps.PopExec();
            }
        }

        /// <summary>
        /// The clone shares the byte array and starts at the same position, length and open state.
        /// </summary>
        public override object Clone()
        {
            TFile tfn = new TFile();
            tfn.pos = pos;
            tfn.len = len;
            tfn.open = open;
            tfn.source = source;
            return tfn;
        }

        public int Length
        {
            get
            {
                return len; 
            }
        }

        public int Position
        {
            get
            {
                return pos;
            }
            set
            {
                pos = value;
            }
        }

        public virtual int PeekChar()
        {
            if (EOF())
            {
                return -1;
            }
            return (int)source[pos];
        }

        public virtual int ReadChar()
        {
            if (EOF())
            {
                return -1;
            }

            return (int)source[pos++];
        }

        /// <summary>
        /// Closing ends input at once: reads then return -1 even when bytes remain before len.
        /// </summary>
        internal virtual bool EOF()
        {
            if (pos >= len || !open)
            {
                return true;
            }
            return false;
        }

        internal bool IsOpen()
        {
            return open;
        }

        internal virtual void Close()
        {
            open = false;
        }

        internal static TFile CreateFromString(string str)
        {
            TFile ret = new TFile();
            // Each character is narrowed to its low byte, so a character such as U+0141 is stored
            // as 0x41.
            ret.source = new byte[str.Length];
            ret.len = ret.source.Length;
            for (int i = 0; i < ret.source.Length; i++)
            {
                ret.source[i] = (byte)str[i];
            }
            ret.open = true;
            return ret;
        }

        public static TFile CreateFromFile(string filename)
        {
            TFile ret = new TFile();
            try
            {
                // Any failure while reading, including a missing file, is reported as the
                // PostScript ioerror together with the file name.
                ret.source = File.ReadAllBytes(filename);
                ret.len = ret.source.Length;
            }
            catch (Exception)
            {
                throw new Stop(PostScriptError.ioerror, "Failed to read file '" + filename + "'");
            }
            ret.open = true;

            // Fast forward to the first %
            while (true)
            {
                // Bytes before the first '%' are consumed, so a preamble ahead of the PostScript
                // header is skipped; if there is no '%', the position ends at the length and the
                // file reads as empty.
                int v = ret.PeekChar();
                if (v < 0)
                    break;
                char c = (char)v;
                if (c == '%')
                    break;
                ret.ReadChar();
            }
            return ret;
        }

        public static TFile CreateFromStream(Stream stream)
        {
            TFile ret = new TFile();
            try
            {
                BinaryReader reader = new BinaryReader(stream);
                // Only the bytes from the stream's current position to its end are read; Length
                // needs a seekable stream, and any failure becomes ioerror.
                ret.len = (int)(stream.Length - stream.Position);
                ret.source = reader.ReadBytes(ret.len);
            }
            catch (Exception)
            {
                throw new Stop(PostScriptError.ioerror, "Failed to read postscript stream");
            }
            ret.open = true;

            // Fast forward to the first %
            while (true)
            {
                int v = ret.PeekChar();
                if (v < 0)
                    break;
                char c = (char)v;
                if (c == '%')
                    break;
                ret.ReadChar();
            }
            return ret;
        }

        internal static TFile Cast(TAny t)
        {
            TFile r = t as TFile;
            if (r == null)
            {
                throw new Stop(PostScriptError.typecheck, "Expected file object");
            }
            return r;
        }

        public override string TypeString
        {
            get { return "filetype"; }
        }

        public override string ToString()
        {
            return "-file-";
        }

        private string DebugRemains
        {
            get
            {
                StringBuilder ss = new StringBuilder();
                int cnt = 0;
                // Shows at most the next 256 unread bytes, then appends an ellipsis, since cnt
                // passes 255 only after the 256th byte has been added.
                for (int i = pos; i < len; i++)
                {
                    ss.Append((char)source[i]);
                    cnt++;
                    if (cnt > 255)
                    {
                        ss.Append(".....");
                        break;
                    }
                }
                return ss.ToString();
            }
        }
    }
}

#region Using directives

using System;
using System.IO;
using System.Text;

#endregion

namespace PSN
{
    /// <summary>
    /// Implements the file operators: currentfile and the reading operators that take inline data
    /// from the program file, file, run, filter (SubFileDecode) and eexec, which runs the encrypted
    /// part of a Type 1 font program.
    /// </summary>
    public static class OpFile
    {
        #region Files

        /// <summary>
        /// The next byte, -1 at the end. A filter tells its end by EOF only.
        /// </summary>
        private static int Next(TFile f)
        {
            return f.EOF() ? -1 : f.ReadChar();
        }

        /// <summary>
        /// The file that a SharedFile reads, for the position and the open state
        /// </summary>
        private static TFile Plain(TFile f)
        {
            return f is SharedFile ? ((SharedFile)f).File : f;
        }

        /// <summary>
        /// The whole file, byte for byte, as a file object open for reading
        /// </summary>
        private static TFile Open(string name, string op)
        {
            byte[] data;
            try
            {
                data = File.ReadAllBytes(name);
            }
            catch (Exception)
            {
                throw new Stop(PostScriptError.undefinedfilename, op + " => cannot open '" + name + "'");
            }
            return TFile.CreateFromString(Encoding.GetEncoding(28591).GetString(data));
        }

        /// <summary>
        /// Operand "currentfile" : - currentfile file. Reading from it reads the file being run,
        /// so what is read is no longer read as program text.
        /// </summary>
        public static void currentfile(
            ExecutionContext ps)
        {
            ps.PushOp(new SharedFile(ps.CurrentFile));
        }

        /// <summary>
        /// Operand "file" : filename access file file. Only reading is supported ("r"); the file is
        /// read as it stands, byte for byte.
        /// </summary>
        public static void file(
            ExecutionContext ps)
        {
            string name = ps.ReadString(-2).ToNetString();
            string access = ps.ReadString(-1).ToNetString();
            if (!access.StartsWith("r"))
                throw new Stop(PostScriptError.invalidfileaccess, "file => only reading files is supported, not '" + access + "'");
            TFile f = Open(name, "file");
            ps.PopOp(2);
            ps.PushOp(new SharedFile(f));
        }

        /// <summary>
        /// Operand "closefile" : file closefile -
        /// </summary>
        public static void closefile(
            ExecutionContext ps)
        {
            TFile f = ps.ReadFile(-1);
            ps.PopOp(1);
            f.Close();
        }

        /// <summary>
        /// Operand "read" : file read int true, or false at the end of the file
        /// </summary>
        public static void read(
            ExecutionContext ps)
        {
            TFile f = ps.ReadFile(-1);
            ps.PopOp(1);
            int c = Next(f);
            if (c >= 0)
                ps.PushOp(new TInt(c));
            ps.PushOp(new TBool(c >= 0));
        }

        /// <summary>
        /// Operand "readstring" : file string readstring substring bool. bool is false when the
        /// file ends before the string is full.
        /// </summary>
        public static void readstring(
            ExecutionContext ps)
        {
            TFile f = ps.ReadFile(-2);
            TString s = ps.ReadString(-1);
            if (!s.IsWriteable())
                throw new Stop(PostScriptError.invalidaccess, "readstring => string is read only");
            ps.PopOp(2);
            int n = 0;
            int c;
            while (n < s.Length && (c = Next(f)) >= 0)
                s.Put(n++, (char)c);
            ps.PushOp(s.SubString(0, n));
            ps.PushOp(new TBool(n == s.Length));
        }

        /// <summary>
        /// Operand "readhexstring" : file string readhexstring substring bool. Characters other
        /// than hex digits are skipped; two digits make one byte.
        /// </summary>
        public static void readhexstring(
            ExecutionContext ps)
        {
            TFile f = ps.ReadFile(-2);
            TString s = ps.ReadString(-1);
            if (!s.IsWriteable())
                throw new Stop(PostScriptError.invalidaccess, "readhexstring => string is read only");
            ps.PopOp(2);
            int n = 0;
            int hi = -1;
            while (n < s.Length)
            {
                int c = Next(f);
                if (c < 0)
                    break;
                int v;
                if (!Utilities.CharNumberValue((char)c, out v) || v >= 16)
                    continue;
                if (hi < 0)
                {
                    hi = v;
                }
                else
                {
                    s.Put(n++, (char)((hi << 4) | v));
                    hi = -1;
                }
            }
            ps.PushOp(s.SubString(0, n));
            ps.PushOp(new TBool(n == s.Length));
        }

        /// <summary>
        /// Operand "readline" : file string readline substring bool. The line ends at LF, CR or
        /// CR LF, which are not stored; bool is false when the file ended instead. A line longer
        /// than the string is a rangecheck.
        /// </summary>
        public static void readline(
            ExecutionContext ps)
        {
            TFile f = ps.ReadFile(-2);
            TString s = ps.ReadString(-1);
            if (!s.IsWriteable())
                throw new Stop(PostScriptError.invalidaccess, "readline => string is read only");
            ps.PopOp(2);
            int n = 0;
            bool eol = false;
            while (true)
            {
                int c = Next(f);
                if (c < 0)
                    break;
                if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && !f.EOF() && f.PeekChar() == '\n')
                        f.ReadChar();
                    eol = true;
                    break;
                }
                if (n >= s.Length)
                    throw new Stop(PostScriptError.rangecheck, "readline => line longer than the string");
                s.Put(n++, (char)c);
            }
            ps.PushOp(s.SubString(0, n));
            ps.PushOp(new TBool(eol));
        }

        /// <summary>
        /// Operand "bytesavailable" : file bytesavailable int, -1 at the end or for a filter
        /// </summary>
        public static void bytesavailable(
            ExecutionContext ps)
        {
            TFile f = Plain(ps.ReadFile(-1));
            ps.PopOp(1);
            if (f.EOF() || f.GetType() != typeof(TFile))
                ps.PushOp(new TInt(-1));
            else
                ps.PushOp(new TInt(f.Length - f.Position));
        }

        /// <summary>
        /// Operand "status" : file status bool (open or not); filename status pages bytes
        /// referenced created true (times in seconds since 1970), or false when there is no such file.
        /// </summary>
        public static void status(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-1);
            if (t is TString)
            {
                string name = ((TString)t).ToNetString();
                ps.PopOp(1);
                if (!File.Exists(name))
                {
                    ps.PushOp(new TBool(false));
                    return;
                }
                FileInfo fi = new FileInfo(name);
                ps.PushOp(new TInt((int)((fi.Length + 1023) / 1024)));
                ps.PushOp(new TInt((int)fi.Length));
                ps.PushOp(new TInt((int)new DateTimeOffset(fi.LastAccessTimeUtc).ToUnixTimeSeconds()));
                ps.PushOp(new TInt((int)new DateTimeOffset(fi.LastWriteTimeUtc).ToUnixTimeSeconds()));
                ps.PushOp(new TBool(true));
                return;
            }
            TFile f = Plain(TFile.Cast(t));
            ps.PopOp(1);
            // a filter is open until it is closed or its data ends
            ps.PushOp(new TBool(f.GetType() == typeof(TFile) ? f.IsOpen() : !f.EOF()));
        }

        /// <summary>
        /// Operand "fileposition" : file fileposition int. A filter has no position (ioerror).
        /// </summary>
        public static void fileposition(
            ExecutionContext ps)
        {
            TFile f = Plain(ps.ReadFile(-1));
            if (f.GetType() != typeof(TFile))
                throw new Stop(PostScriptError.ioerror, "fileposition => a filter has no position");
            ps.PopOp(1);
            ps.PushOp(new TInt(f.Position));
        }

        /// <summary>
        /// Operand "setfileposition" : file int setfileposition -
        /// </summary>
        public static void setfileposition(
            ExecutionContext ps)
        {
            TFile f = Plain(ps.ReadFile(-2));
            int pos = ps.ReadInt(-1);
            if (f.GetType() != typeof(TFile))
                throw new Stop(PostScriptError.ioerror, "setfileposition => a filter has no position");
            if (pos < 0 || pos > f.Length)
                throw new Stop(PostScriptError.rangecheck, "setfileposition => position outside the file");
            ps.PopOp(2);
            f.Position = pos;
        }

        /// <summary>
        /// Operand "run" : filename run -. Runs the file as a program; a %%EOF line in it ends that
        /// file only.
        /// </summary>
        public static void run(
            ExecutionContext ps)
        {
            TFile f = Open(ps.ReadString(-1).ToNetString(), "run");
            ps.PopOp(1);
            f.Literal = false;
            int mark = ps.ExecStack.Count;
            try
            {
                f.Exec(ps);
            }
            catch (Quit q)
            {
                if (q.Message != "EOF")
                    throw;
                ps.ShrinkExecStack(mark);
            }
        }

        #endregion

        #region Filters and eexec

        /// <summary>
        /// Operand "filter" : source EODCount EODString /SubFileDecode filter file, or
        /// source dict /SubFileDecode filter file with the two values in the dictionary. The
        /// SubFileDecode filter is the only one there is.
        /// </summary>
        public static void filter(
            ExecutionContext ps)
        {
            TName name = ps.PeekOp(-1) as TName;
            if (name == null)
                throw new Stop(PostScriptError.typecheck, "filter => filter name expected");
            if (name.NameString != "SubFileDecode")
                throw new Stop(PostScriptError.undefined, "filter => filter " + name.NameString + " is not available");
            int count;
            TString eod;
            int used;
            TDict d = ps.PeekOp(-2) as TDict;
            if (d != null)
            {
                count = TNumber.Cast(d.Get(new TName("EODCount", true))).IntValue;
                eod = TString.Cast(d.Get(new TName("EODString", true)));
                used = 3;
            }
            else
            {
                count = ps.ReadInt(-3);
                eod = ps.ReadString(-2);
                used = 4;
            }
            TFile source = ps.ReadFile(-used);
            if (count < 0)
                throw new Stop(PostScriptError.rangecheck, "filter => SubFileDecode needs a count of 0 or more");
            ps.PopOp(used);
            ps.PushOp(new SharedFile(new SubFileDecoder(source, eod.CVSString().ToCharArray(), count)));
        }

        /// <summary>
        /// Operand "eexec" : file eexec -, or string eexec -. Runs the decrypted program with
        /// systemdict as the current dictionary, which is taken off again at its end.
        /// </summary>
        public static void eexec(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-1);
            TFile source = t is TString ? TFile.CreateFromString(((TString)t).CVSString()) : TFile.Cast(t);
            ps.PopOp(1);
            EexecDecoder d = new EexecDecoder(source);
            d.Literal = false;
            ps.PushOp(ps.Interpreter.SystemDict);
            OpStringDictArray.begin(ps);
            d.Exec(ps);
            if (ps.CurrentDictionary == ps.Interpreter.SystemDict && ps.DictStack.Count > 3)
                OpStringDictArray.end(ps);
        }

        #endregion

        #region Register

        internal static void Register(Interpreter i)
        {
            i.RegisterSystemOp("currentfile",     new OperandDelegate(currentfile));
            i.RegisterSystemOp("file",            new OperandDelegate(file));
            i.RegisterSystemOp("closefile",       new OperandDelegate(closefile));
            i.RegisterSystemOp("read",            new OperandDelegate(read));
            i.RegisterSystemOp("readstring",      new OperandDelegate(readstring));
            i.RegisterSystemOp("readhexstring",   new OperandDelegate(readhexstring));
            i.RegisterSystemOp("readline",        new OperandDelegate(readline));
            i.RegisterSystemOp("bytesavailable",  new OperandDelegate(bytesavailable));
            i.RegisterSystemOp("status",          new OperandDelegate(status));
            i.RegisterSystemOp("fileposition",    new OperandDelegate(fileposition));
            i.RegisterSystemOp("setfileposition", new OperandDelegate(setfileposition));
            i.RegisterSystemOp("run",             new OperandDelegate(run));
            i.RegisterSystemOp("filter",          new OperandDelegate(filter));
            i.RegisterSystemOp("eexec",           new OperandDelegate(eexec));
        }

        #endregion
    }
}

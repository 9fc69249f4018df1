namespace PSN
{
    /// <summary>
    /// A file object as currentfile, file and filter return it. Its copies (dup, index, a name
    /// that holds it) read the one underlying file, so reading through any of them moves that file
    /// on, as PostScript file objects do; a plain TFile copy starts a position of its own.
    /// </summary>
    public class SharedFile : TFile
    {
        private TFile file;

        public SharedFile(TFile file)
        {
            this.file = file is SharedFile ? ((SharedFile)file).file : file;
        }

        /// <summary>
        /// The file that is read
        /// </summary>
        public TFile File
        {
            get
            {
                return file;
            }
        }

        public override int ReadChar() => file.ReadChar();

        public override int PeekChar() => file.PeekChar();

        internal override bool EOF() => file.EOF();

        internal override void Close() => file.Close();

        public override object Clone()
        {
            SharedFile c = new SharedFile(file);
            CopyTo(c);
            return c;
        }
    }
}

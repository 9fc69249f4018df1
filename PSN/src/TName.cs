namespace PSN
{
    /// <summary>
    /// A PostScript name. As a dictionary key a name equals another name or a string with the same
    /// text, whatever its literal flag, and hashes as its text does.
    /// </summary>
    public class TName : TAny
    {
        private string name;

        public TName(string name, bool literal)
        {
            this.name = name;
            Literal = literal;
        }

        public string NameString
        {
            get { return name; }
        }

        /// <summary>
        /// A literal name is pushed. An executable name is looked up on the dictionary stack and
        /// its value is executed, so procedures run and operators are called.
        /// </summary>
        public override void Exec(ExecutionContext ps)
        {
            if (Literal)
            {
                ps.PushOpClone(this);
                return;
            }
            ps.ResolveIdentifier(this).Exec(ps);
        }

        public override object Clone()
        {
            TName result = new TName(name, true);
            CopyTo(result);
            return result;
        }

        public override string CVSString()
        {
            return name;
        }

        public override string TypeString
        {
            get { return "nametype"; }
        }

        public override string ToString()
        {
            return Literal ? "/" + name : name;
        }

        public override bool Equals(object obj)
        {
            TName n = obj as TName;
            if (n != null)
                return n.name == name;
            TString s = obj as TString;
            if (s != null)
                return s.CVSString() == name;
            return false;
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }
    }
}

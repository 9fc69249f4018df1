using System;

namespace PSN
{
    /// <summary>
    /// Base class of al PostScript types.
    /// </summary>
    public abstract class TAny : ICloneable
    {
        /// <summary>
        /// IsReadable and IsWriteable rely on AccessType being ordered so that values at or below
        /// ReadOnly allow reading and only Unlimited allows writing.
        /// </summary>
        private AccessType access;
        /// <summary>
        /// Objects are literal unless a subclass or the tokenizer clears this flag. Executable
        /// objects run when Exec is called instead of being pushed.
        /// </summary>
        private bool literal = true;

        /// <summary>
        /// Create a new TAny of generic type.
        /// </summary>
        protected TAny() { }

        /// <summary>
        /// Determines whether this PostScript value is marked as literal data.
        /// </summary>
        public bool Literal
        {
            get { return literal; }
            set { literal = value; }
        }
        /// <summary>
        /// Returns the type of this PostScript value, in PostScript format.
        /// </summary>
        abstract public string TypeString { get; }
        /// <summary>
        /// Returns the access type of this object.
        /// </summary>
        public AccessType Access
        {
            get { return access; }
            set { access = value; }
        }

        public bool IsReadable()
        {
            return access <= AccessType.ReadOnly;
        }

        public bool IsWriteable()
        {
            return access == AccessType.Unlimited;
        }
        #region ICloneable Members

        /// <summary>
        /// Creates a shallow copy of this object.
        /// </summary>
        /// <returns>A copy of this TAny.</returns>
        abstract public object Clone();

        #endregion

        #region Methods
        /// <summary>
        /// Copies the contents of this TAny to the specified destination.
        /// This does not perform an actual shallow copy but primitive data
        /// is copied.
        /// </summary>
        /// <param name="t">The destination to copy data to.</param>
        virtual public void CopyTo(TAny t)
        {
            // Only the base attributes are copied here. Subclasses copy their own fields after
            // calling this method.
            t.access = access;
            t.literal = literal;
        }
        /// <summary>
        /// Returns the shallow value of the object as a string, according to
        /// the PostScript specification.
        /// </summary>
        /// <returns>A shallow string representation of this object.</returns>
        virtual public string CVSString() { return "--nostringval--"; }
        #endregion

        #region Execution
        /// <summary>
        /// Executes this object within the specified execution context.
        /// </summary>
        /// <param name="ps"></param>
        abstract public void Exec(ExecutionContext ps);
        #endregion        
    }
}

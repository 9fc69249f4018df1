/*
 * Holds a save object that registers itself in the given virtual memory and keeps the list of
 * memory data passed in, with the global and array-packing modes of the moment it was made.
 * Executing it pushes it onto the operand stack, and Clone returns the same instance, so every
 * stack entry refers to one save.
 */
using System.Collections.Generic;

namespace PSN
{
    internal class TSave : TComposite
    {
        public TSave(VirtualMemory where, List<object> vmdata, bool globalmode, bool arraypackmode) : base()
        {
            RegisterCompositeData(where, this);
            this.vmdata = vmdata;
            this.globalmode = globalmode;
            this.arraypackingmode = arraypackmode;
        }

        public static TSave Cast(TAny t)
        {
            TSave ret = t as TSave;
            if (ret == null)
            {
                // Any other object type raises a PostScript typecheck that names the type actually
                // found, instead of returning null.
                throw new Stop(PostScriptError.typecheck, "Save object expected but got " + t.TypeString);
            }
            else
            {
                return ret;
            }
        }

        public bool GlobalMode
        {
            get
            {
                return globalmode;
            }
            set
            {
                this.globalmode = value;
            }
        }
        public bool ArrayPackingMode
        {
            get
            {
                return arraypackingmode;
            }
            set
            {
                arraypackingmode = value;
            }
        }

        public override void Exec(ExecutionContext ps)
        {
            ps.PushOpClone(this);
        }

        /// <summary>
        /// The public field and VMData expose the same list that the constructor received.
        /// </summary>
        public List<object> vmdata;
        public List<object> VMData
        {
            get
            {
                return vmdata;
            }
        }
        private bool globalmode;
        private bool arraypackingmode;

        public override string TypeString
        {
            get { return "savetype"; }
        }

        public override string ToString()
        {
            return "-save-";
        }

        public override object Clone()
        {
            // Returning this means PushOpClone in Exec pushes the very same save object, so save
            // identity is kept across stack copies.
            return this;
        }
    }
}

/*
 * Base for PostScript values whose contents live in a VirtualMemory slot rather than in the object
 * itself, so several wrapper objects can refer to one set of contents.
 */
using System;
using System.Collections.Generic;

namespace PSN
{
    public abstract class TComposite : TAny
    {
        protected VirtualMemory memory = null;
        protected int vmindex = 0;
        protected int savelevel = 0;

        /// <summary>
        /// Records the memory's current save level and its Size before adding, and CompositeData
        /// later reads memory[vmindex]; data that is not ICloneable raises a plain Exception and is
        /// never added to memory.
        /// </summary>
        protected void RegisterCompositeData(VirtualMemory mem, object data)
        {
            savelevel = mem.SaveLevel;
            memory = mem;
            vmindex = mem.Size;
            ICloneable c = data as ICloneable;
            if (c == null)
            {
                throw new Exception("Composite data objects must be cloneable");
            }
            mem.Add(c);
        }

        protected object CompositeData { get { return memory[vmindex]; } }


        public int SaveLevel { get { return savelevel; } }
        public VirtualMemory Memory { get { return memory; } }

        public void CopyTo(TComposite ct)
        {
            base.CopyTo(ct);
            ct.savelevel = savelevel;
            ct.memory = memory;
            ct.vmindex = vmindex;
        }

        /// <summary>
        /// Unlike Clone, the result is registered in a new slot holding a cloned copy of the
        /// contents, so it no longer shares the slot with this object.
        /// </summary>
        public TComposite CompositeClone()
        {
            TComposite t = Clone() as TComposite;
            if (CompositeData is ICloneable)
            {
                t.RegisterCompositeData(memory, (CompositeData as ICloneable).Clone());
            }
            else
            {
                throw new Exception("Composite data must be cloneable");
            }
            return t;
        }
    }
}

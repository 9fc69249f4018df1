#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;

#endregion

namespace PSN
{
    /// <summary>
    /// Implements the virtual memory operators: save and restore of local VM (with the graphics
    /// state, as the SaveLevel protocol of gsave/grestore has it), setglobal, currentglobal,
    /// gcheck and vmstatus.
    /// </summary>
    public static class OpVM
    {
        #region Save and restore

        /// <summary>
        /// Operand "save" : - save save. Records a copy of local VM and the global and packing
        /// modes, and saves the graphics state in an entry that grestore keeps (SaveLevel &gt;= 0).
        /// Objects made after the save get the next save level.
        /// </summary>
        public static void save(
            ExecutionContext ps)
        {
            VirtualMemory mem = ps.LocalMemory;
            int level = mem.SaveLevel;
            GraphicState g = new GraphicState(ps, ps.Interpreter.Device, level);
            ps.GraphicState.CopyTo(g);
            ps.GraphicStateStack.Add(g);
            TSave s = new TSave(mem, null, ps.GlobalMode, ps.ArrayPackingMode);
            s.vmdata = mem.DataCopy();
            mem.SaveLevel = level + 1;
            ps.PushOp(s);
        }

        /// <summary>
        /// Operand "restore" : save restore -. Brings back local VM as it was at the save, which
        /// undoes def, put and the rest on objects in local VM, and the graphics state. A save
        /// that an outer restore already undid, or local objects newer than the save still on the
        /// operand or dictionary stack, give invalidrestore. Fonts newer than the save leave
        /// FontDirectory.
        /// </summary>
        public static void restore(
            ExecutionContext ps)
        {
            TSave s = TSave.Cast(ps.PeekOp(-1));
            VirtualMemory mem = s.Memory;
            int level = s.SaveLevel;
            if (mem != ps.LocalMemory || level >= mem.SaveLevel)
                throw new Stop(PostScriptError.invalidrestore, "restore => save object is no longer valid");
            List<TAny> inuse = new List<TAny>(ps.OpStack);
            inuse.AddRange(ps.DictStack);
            foreach (TAny t in inuse)
            {
                if (IsNewer(t, mem, level))
                    throw new Stop(PostScriptError.invalidrestore, "restore => " + t.TypeString + " made after the save is still in use");
            }
            ps.PopOp(1);
            mem.DataRestore(s.VMData);
            mem.SaveLevel = level;
            ps.GlobalMode = s.GlobalMode;
            ps.ArrayPackingMode = s.ArrayPackingMode;
            for (int i = ps.GraphicStateStack.Count - 1; i >= 0; i--)
            {
                GraphicState g = ps.GraphicStateStack[i];
                ps.GraphicStateStack.RemoveAt(i);
                if (g.SaveLevel == level)
                {
                    g.CopyTo(ps.GraphicState);
                    break;
                }
            }
            List<object> gone = new List<object>();
            foreach (DictionaryEntry de in ps.FontDirectory.Hashtable)
            {
                if (IsNewer(de.Value as TAny, mem, level))
                    gone.Add(de.Key);
            }
            foreach (object key in gone)
                ps.FontDirectory.Hashtable.Remove(key);
        }

        private static bool IsNewer(TAny t, VirtualMemory mem, int level)
        {
            TComposite c = t as TComposite;
            return c != null && c.Memory == mem && c.SaveLevel > level;
        }

        #endregion

        #region Global mode and status

        /// <summary>
        /// Operand "setglobal" : bool setglobal - (new composite objects go to global VM when true)
        /// </summary>
        public static void setglobal(
            ExecutionContext ps)
        {
            bool b = TBool.Cast(ps.PeekOp(-1)).Value;
            ps.PopOp(1);
            ps.GlobalMode = b;
        }

        /// <summary>
        /// Operand "currentglobal" : - currentglobal bool
        /// </summary>
        public static void currentglobal(
            ExecutionContext ps)
        {
            ps.PushOp(new TBool(ps.GlobalMode));
        }

        /// <summary>
        /// Operand "gcheck" : any gcheck bool. True for a composite object in global VM and for
        /// every simple object.
        /// </summary>
        public static void gcheck(
            ExecutionContext ps)
        {
            TComposite c = ps.PeekOp(-1) as TComposite;
            ps.PopOp(1);
            ps.PushOp(new TBool(c == null || c.Memory.Global));
        }

        /// <summary>
        /// Operand "vmstatus" : - vmstatus level used maximum. level is the save nesting depth;
        /// used and maximum count the objects of local and global VM, not bytes.
        /// </summary>
        public static void vmstatus(
            ExecutionContext ps)
        {
            ps.PushOp(new TInt(ps.LocalMemory.SaveLevel - 1));
            ps.PushOp(new TInt(ps.LocalMemory.Size + ps.GlobalMemory.Size));
            ps.PushOp(new TInt(ps.LocalMemory.Capacity + ps.GlobalMemory.Capacity));
        }

        #endregion

        #region Register

        internal static void Register(Interpreter i)
        {
            i.RegisterSystemOp("save",          new OperandDelegate(save));
            i.RegisterSystemOp("restore",       new OperandDelegate(restore));
            i.RegisterSystemOp("setglobal",     new OperandDelegate(setglobal));
            i.RegisterSystemOp("currentglobal", new OperandDelegate(currentglobal));
            i.RegisterSystemOp("gcheck",        new OperandDelegate(gcheck));
            i.RegisterSystemOp("vmstatus",      new OperandDelegate(vmstatus));
        }

        #endregion
    }
}

/*
 * Represents a PostScript array as a window, given by index and length, onto an element array
 * stored in virtual memory through TComposite. Clones and subarrays share that storage, so a Put
 * through one view is visible through every other view over the same slots. Exec either pushes the
 * array as data or runs its elements in order, pushing nested arrays instead of executing them.
 */
using System;

namespace PSN
{
    public class TArray : TComposite, ICloneable
    {
        private int length;
        private int index;


        /// <summary>
        /// New arrays start with every slot set to the shared null instance, so Get never returns a
        /// C# null for an unwritten slot.
        /// </summary>
        public TArray(VirtualMemory where, int len, bool literal)
        {
            TAny[] d = new TAny[len];
            for (int i = 0; i < len; i++)
            {
                d[i] = TNull.Instance;
            }
            RegisterCompositeData(where, d);
            this.index = 0;
            this.length = len;
            Literal = literal;
        }

        private TArray()
        {
            Literal = true;
        }

        /// <summary>
        /// The start is relative to this view: with index 2 and length 5, SubArray(1, 3) yields
        /// index 3 and length 3, and the check passes because 3 + 3 does not exceed 2 + 5. A
        /// negative start or a range past this view's end raises rangecheck.
        /// </summary>
        public TArray SubArray(int start, int sublength)
        {
            TArray ss = Clone() as TArray;

            ss.index = index + start;
            ss.length = sublength;

            if (ss.index < index 
                || ss.index + ss.length > index + length)
            {
                throw new Stop(PostScriptError.rangecheck,
                    "ArrayType.SubArray => index out of bounds");
            }
            return ss;

        }

        public int Length
        {
            get
            {
                return length;
            }
        }

        public void Put(TAny key, TAny obj)
        {
            TInt x = key as TInt;

            if (x == null)
            {
                throw new Stop(PostScriptError.typecheck,
                "TArray.Put => integer index expected but got " + key.TypeString);
            }

            Put(x.IntValue, obj);
        }

        public static TArray Cast(TAny t)
        {
            TArray res = t as TArray;
            if (res == null)
            {
                throw new Stop(PostScriptError.typecheck,
                "Array expected but got " + t.TypeString);
            }
            return res;
        }

        public TAny Get(int idx)
        {
            if (idx >= length
                || idx < 0)
            {
                throw new Stop(PostScriptError.rangecheck,
                    "ArrayType.Get => index out of bounds");
            }
            // idx is relative to the window, so it is offset by index into the shared raw array.
            return RawArray[index + idx];
        }

        public TAny Get(TAny key)
        {
            TInt x = key as TInt;

            if (x == null)
            {
                throw new Stop(PostScriptError.typecheck,
                    "TArray.Get => integer index expected but got " + key.TypeString);
            }

            return Get(x.IntValue);
        }

        public void Put(int idx, TAny obj)
        {
            // Access is checked before the range, so a read-only array reports invalidaccess even
            // for an out-of-range index.
            if (!IsWriteable())
            {
                throw new Stop(PostScriptError.invalidaccess, "ArrayType.Put => array is read only");
            }
            if (idx < 0 || idx >= length)
            {
                throw new Stop(PostScriptError.rangecheck,
                    "ArrayType.Put => index out of bounds");
            }
            RawArray[index + idx] = obj;
        }

        public TAny[] RawArray
        {
            get { return (TAny[])CompositeData; }
        }


        public override void Exec(ExecutionContext ps)
        {
            if (Literal)
            {
                ps.PushOpClone(this);
                return;
            }

            if (length == 0)
            {
                return;
            }

            TAny[] arr = RawArray;
            // The array stays on the execution stack while its elements run and is popped just
            // before the last element executes, so that element runs with this procedure already
            // removed; a one-element array is popped right after being pushed.
            ps.PushExec(this);
            for (int i = 0; i < length; i++)
            {
                TAny o = arr[i+index];
                if (i == length - 1)
                {
                    ps.PopExec();
                }
                // Nested arrays, executable or literal, are pushed as operands rather than run, so
                // an inner procedure becomes data for whatever follows it.
                if (o is TArray)
                {
                    ps.PushOpClone(o);
                }
                else
                {
                    o.Exec(ps);
                }
            }
        }

        public override object Clone()
        {
            // The copy takes this array's access, literal flag and storage slot, so it views the
            // same elements rather than duplicating them.
            TArray a = new TArray();
            CopyTo(a);
            a.length = length;
            a.index = index;
            return a;
        }

        public override string ToString()
        {
            string s;
            if (Literal)
            {
                s = "[";
            }
            else
            {
                s = "{";
            }
            for (int i = 0; i < length; i++)
            {
                TAny obj = RawArray[index + i];
                s += obj.ToString() + ((i == length - 1) ? "" : " ");
            }
            if (Literal)
            {
                s += "]";
            }
            else
            {
                s += "}";
            }
            return s;
        }

        public override string TypeString
        {
            get 
            {
                return "arraytype";
            }
        }
    }
}

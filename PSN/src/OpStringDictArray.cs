#region Using directives

using System;
using System.Collections;

#endregion

namespace PSN
{
    /// <summary>
    /// Implements the operators that work with dictionaries, arrays and strings. get, put, length
    /// and getinterval work on all three.
    /// </summary>
    public static class OpStringDictArray
    {
        /// <summary>
        /// systemdict, globaldict and userdict stay at the bottom of the dictionary stack
        /// </summary>
        private const int BaseDicts = 3;

        #region Dictionaries

        /// <summary>
        /// Operand "dict" : int dict dict
        /// </summary>
        public static void dict(
            ExecutionContext ps)
        {
            int n = ps.ReadInt(-1);
            if (n < 0)
                throw new Stop(PostScriptError.rangecheck, "dict => negative size");
            ps.PopOp(1);
            ps.PushOp(new TDict(ps.CurrentMemory, n));
        }

        /// <summary>
        /// Operand "&gt;&gt;" : mark key1 value1 ... keyn valuen &gt;&gt; dict
        /// </summary>
        public static void enddict(
            ExecutionContext ps)
        {
            int c = OpStack.InternalCountToMark(ps);
            if (c % 2 != 0)
                throw new Stop(PostScriptError.rangecheck, ">> => odd number of keys and values");
            TDict d = new TDict(ps.CurrentMemory, c / 2);
            for (int i = -c; i < 0; i += 2)
            {
                d.Put(ps.PeekOp(i), ps.PeekOp(i + 1));
            }
            // One more than the count is popped so the mark goes too.
            ps.PopOp(c + 1);
            ps.PushOp(d);
        }

        /// <summary>
        /// Operand "maxlength" : dict maxlength int. Dictionaries grow as entries are added, so
        /// the capacity reported is the number of entries they hold.
        /// </summary>
        public static void maxlength(
            ExecutionContext ps)
        {
            TDict d = TDict.Cast(ps.PeekOp(-1));
            ps.PopOp(1);
            ps.PushOp(new TInt(d.Length));
        }

        /// <summary>
        /// Operand "begin" : dict begin - (pushes dict on the dictionary stack)
        /// </summary>
        public static void begin(
            ExecutionContext ps)
        {
            TDict d = TDict.Cast(ps.PeekOp(-1));
            ps.PopOp(1);
            ps.DictStack.Add(d);
        }

        /// <summary>
        /// Operand "end" : pops the current dictionary off the dictionary stack. The three base
        /// dictionaries cannot be popped.
        /// </summary>
        public static void end(
            ExecutionContext ps)
        {
            if (ps.DictStack.Count <= BaseDicts)
                throw new Stop(PostScriptError.dictstackunderflow, "end => no dictionary left to pop");
            ps.DictStack.RemoveAt(ps.DictStack.Count - 1);
        }

        /// <summary>
        /// Operand "cleardictstack" : pops every dictionary above systemdict, globaldict and userdict
        /// </summary>
        public static void cleardictstack(
            ExecutionContext ps)
        {
            while (ps.DictStack.Count > BaseDicts)
                ps.DictStack.RemoveAt(ps.DictStack.Count - 1);
        }

        /// <summary>
        /// Operand "def" : key value def - (defines key in the current dictionary)
        /// </summary>
        public static void def(
            ExecutionContext ps)
        {
            TAny key = ps.PeekOp(-2);
            TAny val = ps.PeekOp(-1);
            ps.CurrentDictionary.Put(key, val);
            ps.PopOp(2);
        }

        /// <summary>
        /// Operand "load" : key load value (searches the dictionary stack)
        /// </summary>
        public static void load(
            ExecutionContext ps)
        {
            TAny v = ps.ResolveIdentifier(ps.PeekOp(-1));
            ps.PopOp(1);
            ps.PushOpClone(v);
        }

        /// <summary>
        /// Operand "store" : key value store - (replaces the topmost definition of key, or
        /// defines it in the current dictionary)
        /// </summary>
        public static void store(
            ExecutionContext ps)
        {
            TAny key = ps.PeekOp(-2);
            TAny val = ps.PeekOp(-1);
            TDict where;
            ps.SearchDictStack(key, out where);
            if (where == null)
                where = ps.CurrentDictionary;
            where.Put(key, val);
            ps.PopOp(2);
        }

        /// <summary>
        /// Operand "undef" : dict key undef -
        /// </summary>
        public static void undef(
            ExecutionContext ps)
        {
            TDict d = TDict.Cast(ps.PeekOp(-2));
            TAny key = ps.PeekOp(-1);
            if (!d.IsWriteable())
                throw new Stop(PostScriptError.invalidaccess, "undef => dictionary is read only");
            d.Hashtable.Remove(key);
            ps.PopOp(2);
        }

        /// <summary>
        /// Operand "known" : dict key known bool
        /// </summary>
        public static void known(
            ExecutionContext ps)
        {
            TDict d = TDict.Cast(ps.PeekOp(-2));
            TAny key = ps.PeekOp(-1);
            ps.PopOp(2);
            ps.PushOp(new TBool(d.Hashtable.ContainsKey(key)));
        }

        /// <summary>
        /// Operand "where" : key where dict true, or false if no dictionary on the stack holds key
        /// </summary>
        public static void where(
            ExecutionContext ps)
        {
            TDict d;
            ps.SearchDictStack(ps.PeekOp(-1), out d);
            ps.PopOp(1);
            if (d != null)
            {
                ps.PushOpClone(d);
                ps.PushOp(new TBool(true));
            }
            else
            {
                ps.PushOp(new TBool(false));
            }
        }

        /// <summary>
        /// Operand "currentdict" : - currentdict dict
        /// </summary>
        public static void currentdict(
            ExecutionContext ps)
        {
            ps.PushOpClone(ps.CurrentDictionary);
        }

        /// <summary>
        /// Operand "countdictstack" : - countdictstack int
        /// </summary>
        public static void countdictstack(
            ExecutionContext ps)
        {
            ps.PushOp(new TInt(ps.DictStack.Count));
        }

        /// <summary>
        /// Operand "dictstack" : array dictstack subarray (stores the dictionary stack, bottom first)
        /// </summary>
        public static void dictstack(
            ExecutionContext ps)
        {
            TArray array = TArray.Cast(ps.PeekOp(-1));
            int realsize = ps.DictStack.Count;
            if (array.Length < realsize)
                throw new Stop(PostScriptError.rangecheck, "dictstack => array is to short");
            for (int i = 0; i < realsize; i++)
            {
                array.Put(i, ps.DictStack[i]);
            }
            ps.PopOp(1);
            ps.PushOp(array.SubArray(0, realsize));
        }

        #endregion

        #region Arrays

        /// <summary>
        /// Operand "array" : int array array (of null objects)
        /// </summary>
        public static void array(
            ExecutionContext ps)
        {
            int n = ps.ReadInt(-1);
            if (n < 0)
                throw new Stop(PostScriptError.rangecheck, "array => negative size");
            ps.PopOp(1);
            ps.PushOp(new TArray(ps.CurrentMemory, n, true));
        }

        /// <summary>
        /// Builds an array of the top n operands, the deepest one first, and pops them
        /// </summary>
        private static TArray ArrayFromStack(ExecutionContext ps, int n, int skip)
        {
            TArray a = new TArray(ps.CurrentMemory, n, true);
            for (int i = 0; i < n; i++)
            {
                a.RawArray[i] = ps.PeekOp(i - n - skip);
            }
            return a;
        }

        /// <summary>
        /// Operand "]" : mark any0 ... anyn-1 ] array
        /// </summary>
        public static void endarray(
            ExecutionContext ps)
        {
            int c = OpStack.InternalCountToMark(ps);
            TArray a = ArrayFromStack(ps, c, 0);
            ps.PopOp(c + 1);
            ps.PushOp(a);
        }

        /// <summary>
        /// Operand "packedarray" : any0 ... anyn-1 n packedarray packedarray (read only)
        /// </summary>
        public static void packedarray(
            ExecutionContext ps)
        {
            int n = ps.ReadInt(-1);
            if (n < 0 || n > ps.OpStack.Count - 1)
                throw new Stop(PostScriptError.rangecheck, "packedarray => count out of range");
            TArray a = ArrayFromStack(ps, n, 1);
            a.Access = AccessType.ReadOnly;
            ps.PopOp(n + 1);
            ps.PushOp(a);
        }

        /// <summary>
        /// Operand "setpacking" : bool setpacking -
        /// </summary>
        public static void setpacking(
            ExecutionContext ps)
        {
            TBool b = TBool.Cast(ps.PeekOp(-1));
            ps.PopOp(1);
            ps.ArrayPackingMode = b.Value;
        }

        /// <summary>
        /// Operand "currentpacking" : - currentpacking bool
        /// </summary>
        public static void currentpacking(
            ExecutionContext ps)
        {
            ps.PushOp(new TBool(ps.ArrayPackingMode));
        }

        /// <summary>
        /// Operand "aload" : array aload any0 ... anyn-1 array
        /// </summary>
        public static void aload(
            ExecutionContext ps)
        {
            TArray a = TArray.Cast(ps.PeekOp(-1));
            ps.PopOp(1);
            for (int i = 0; i < a.Length; i++)
            {
                ps.PushOpClone(a.Get(i));
            }
            ps.PushOp(a);
        }

        /// <summary>
        /// Operand "astore" : any0 ... anyn-1 array astore array (fills all of array)
        /// </summary>
        public static void astore(
            ExecutionContext ps)
        {
            TArray a = TArray.Cast(ps.PeekOp(-1));
            int n = a.Length;
            if (n > ps.OpStack.Count - 1)
                throw new Stop(PostScriptError.stackunderflow, "astore => not enough operands for the array");
            for (int i = 0; i < n; i++)
            {
                a.Put(i, ps.PeekOp(i - n - 1));
            }
            ps.PopOp(n + 1);
            ps.PushOp(a);
        }

        #endregion

        #region Shared by arrays, dictionaries and strings

        /// <summary>
        /// Operand "length" : array, dict, string or name length int
        /// </summary>
        public static void length(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-1);
            int len;
            if (t is TArray)
                len = ((TArray)t).Length;
            else if (t is TString)
                len = ((TString)t).Length;
            else if (t is TDict)
                len = ((TDict)t).Length;
            else if (t is TName)
                len = ((TName)t).NameString.Length;
            else
                throw new Stop(PostScriptError.typecheck, "length => array, dict, string or name expected but got " + t.TypeString);
            ps.PopOp(1);
            ps.PushOp(new TInt(len));
        }

        /// <summary>
        /// Operand "get" : array index get any, dict key get any, string index get int
        /// </summary>
        public static void get(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-2);
            TAny key = ps.PeekOp(-1);
            TAny res;
            if (t is TArray)
                res = (TAny)((TArray)t).Get(key).Clone();
            else if (t is TDict)
                res = (TAny)((TDict)t).Get(key).Clone();
            else if (t is TString)
                res = new TInt(((TString)t).Get(key));
            else
                throw new Stop(PostScriptError.typecheck, "get => array, dict or string expected but got " + t.TypeString);
            ps.PopOp(2);
            ps.PushOp(res);
        }

        /// <summary>
        /// Operand "put" : array index any put -, dict key any put -, string index int put -
        /// </summary>
        public static void put(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-3);
            TAny key = ps.PeekOp(-2);
            TAny val = ps.PeekOp(-1);
            if (t is TArray)
            {
                ((TArray)t).Put(key, val);
            }
            else if (t is TDict)
            {
                ((TDict)t).Put(key, val);
            }
            else if (t is TString)
            {
                int idx = ps.ReadInt(-2);
                int c = ps.ReadInt(-1);
                if (c < 0 || c > 255)
                    throw new Stop(PostScriptError.rangecheck, "put => character code out of range");
                ((TString)t).Put(idx, (char)c);
            }
            else
            {
                throw new Stop(PostScriptError.typecheck, "put => array, dict or string expected but got " + t.TypeString);
            }
            ps.PopOp(3);
        }

        /// <summary>
        /// Operand "getinterval" : array index count getinterval subarray, string index count
        /// getinterval substring. The result shares the elements of the original.
        /// </summary>
        public static void getinterval(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-3);
            int idx = ps.ReadInt(-2);
            int cnt = ps.ReadInt(-1);
            if (cnt < 0)
                throw new Stop(PostScriptError.rangecheck, "getinterval => negative count");
            TAny res;
            if (t is TArray)
                res = ((TArray)t).SubArray(idx, cnt);
            else if (t is TString)
                res = ((TString)t).SubString(idx, cnt);
            else
                throw new Stop(PostScriptError.typecheck, "getinterval => array or string expected but got " + t.TypeString);
            ps.PopOp(3);
            ps.PushOp(res);
        }

        /// <summary>
        /// Operand "putinterval" : array1 index array2 putinterval -, string1 index string2
        /// putinterval - (overwrites the elements from index on with those of the second operand)
        /// </summary>
        public static void putinterval(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-3);
            int idx = ps.ReadInt(-2);
            TAny src = ps.PeekOp(-1);
            if (t is TArray && src is TArray)
            {
                TArray to = (TArray)t;
                TArray from = (TArray)src;
                if (idx < 0 || idx + from.Length > to.Length)
                    throw new Stop(PostScriptError.rangecheck, "putinterval => array too short");
                // The elements are read first, since both arrays may share their data.
                TAny[] tmp = new TAny[from.Length];
                for (int i = 0; i < tmp.Length; i++)
                    tmp[i] = from.Get(i);
                for (int i = 0; i < tmp.Length; i++)
                    to.Put(idx + i, tmp[i]);
            }
            else if (t is TString && src is TString)
            {
                TString to = (TString)t;
                TString from = (TString)src;
                if (idx < 0 || idx + from.Length > to.Length)
                    throw new Stop(PostScriptError.rangecheck, "putinterval => string too short");
                string tmp = from.CVSString();
                for (int i = 0; i < tmp.Length; i++)
                    to.Put(idx + i, tmp[i]);
            }
            else
            {
                throw new Stop(PostScriptError.typecheck, "putinterval => two arrays or two strings expected");
            }
            ps.PopOp(3);
        }

        #endregion

        #region Strings

        /// <summary>
        /// Operand "string" : int string string (of n zero characters)
        /// </summary>
        public static void @string(
            ExecutionContext ps)
        {
            int n = ps.ReadInt(-1);
            if (n < 0)
                throw new Stop(PostScriptError.rangecheck, "string => negative size");
            ps.PopOp(1);
            ps.PushOp(new TString(ps.CurrentMemory, new char[n], true));
        }

        /// <summary>
        /// Operand "search" : string seek search post match pre true, or string false
        /// </summary>
        public static void search(
            ExecutionContext ps)
        {
            TString s = ps.ReadString(-2);
            TString seek = ps.ReadString(-1);
            int pos = s.CVSString().IndexOf(seek.CVSString(), StringComparison.Ordinal);
            ps.PopOp(2);
            if (pos < 0)
            {
                ps.PushOp(s);
                ps.PushOp(new TBool(false));
                return;
            }
            int after = pos + seek.Length;
            ps.PushOp(s.SubString(after, s.Length - after));
            ps.PushOp(s.SubString(pos, seek.Length));
            ps.PushOp(s.SubString(0, pos));
            ps.PushOp(new TBool(true));
        }

        /// <summary>
        /// Operand "anchorsearch" : string seek anchorsearch post match true, or string false
        /// </summary>
        public static void anchorsearch(
            ExecutionContext ps)
        {
            TString s = ps.ReadString(-2);
            TString seek = ps.ReadString(-1);
            ps.PopOp(2);
            if (!s.CVSString().StartsWith(seek.CVSString(), StringComparison.Ordinal))
            {
                ps.PushOp(s);
                ps.PushOp(new TBool(false));
                return;
            }
            ps.PushOp(s.SubString(seek.Length, s.Length - seek.Length));
            ps.PushOp(s.SubString(0, seek.Length));
            ps.PushOp(new TBool(true));
        }

        /// <summary>
        /// Operand "token" : string token post any true, or false; file token any true, or false.
        /// The string is read through a copy, whose window after reading is the rest.
        /// </summary>
        public static void token(
            ExecutionContext ps)
        {
            TAny t = ps.PeekOp(-1);
            ITokenizable src;
            if (t is TString)
                src = (TString)t.Clone();
            else if (t is TFile)
                src = (TFile)t;
            else
                throw new Stop(PostScriptError.typecheck, "token => string or file expected but got " + t.TypeString);
            ps.PopOp(1);
            TAny res = new Tokenizer().ReadObject(ps, src);
            if (res == null)
            {
                ps.PushOp(new TBool(false));
                return;
            }
            if (src is TString)
                ps.PushOp((TString)src);
            ps.PushOp(res);
            ps.PushOp(new TBool(true));
        }

        #endregion

        #region Register

        internal static void Register(Interpreter i)
        {
            i.RegisterSystemOp("dict",           new OperandDelegate(dict));
            i.RegisterSystemOp(">>",             new OperandDelegate(enddict));
            i.RegisterSystemOp("maxlength",      new OperandDelegate(maxlength));
            i.RegisterSystemOp("begin",          new OperandDelegate(begin));
            i.RegisterSystemOp("end",            new OperandDelegate(end));
            i.RegisterSystemOp("cleardictstack", new OperandDelegate(cleardictstack));
            i.RegisterSystemOp("def",            new OperandDelegate(def));
            i.RegisterSystemOp("load",           new OperandDelegate(load));
            i.RegisterSystemOp("store",          new OperandDelegate(store));
            i.RegisterSystemOp("undef",          new OperandDelegate(undef));
            i.RegisterSystemOp("known",          new OperandDelegate(known));
            i.RegisterSystemOp("where",          new OperandDelegate(where));
            i.RegisterSystemOp("currentdict",    new OperandDelegate(currentdict));
            i.RegisterSystemOp("countdictstack", new OperandDelegate(countdictstack));
            i.RegisterSystemOp("dictstack",      new OperandDelegate(dictstack));
            i.RegisterSystemOp("array",          new OperandDelegate(array));
            i.RegisterSystemOp("]",              new OperandDelegate(endarray));
            i.RegisterSystemOp("packedarray",    new OperandDelegate(packedarray));
            i.RegisterSystemOp("setpacking",     new OperandDelegate(setpacking));
            i.RegisterSystemOp("currentpacking", new OperandDelegate(currentpacking));
            i.RegisterSystemOp("aload",          new OperandDelegate(aload));
            i.RegisterSystemOp("astore",         new OperandDelegate(astore));
            i.RegisterSystemOp("length",         new OperandDelegate(length));
            i.RegisterSystemOp("get",            new OperandDelegate(get));
            i.RegisterSystemOp("put",            new OperandDelegate(put));
            i.RegisterSystemOp("getinterval",    new OperandDelegate(getinterval));
            i.RegisterSystemOp("putinterval",    new OperandDelegate(putinterval));
            i.RegisterSystemOp("string",         new OperandDelegate(@string));
            i.RegisterSystemOp("search",         new OperandDelegate(search));
            i.RegisterSystemOp("anchorsearch",   new OperandDelegate(anchorsearch));
            i.RegisterSystemOp("token",          new OperandDelegate(token));
        }

        #endregion
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace PSN
{
    /// <summary>
    /// Stop is used to interrupt PostScript execution whenever an error occurs, 
    /// and throws a PostScript error as C# exception instead.
    /// </summary>
    public class Stop : Exception
    {
        /// <summary>
        /// The message starts with the PostScript error name followed by " : ", for example
        /// "typecheck : ...".
        /// </summary>
        public Stop(PostScriptError err, string message) : base(err.ToString() + " : " + message)
        {

        }
    }

    /// <summary>
    /// The main PostScript interpreter that does all the work
    /// </summary>
    public class ExecutionContext
    {
        /// <summary>
        /// construct a new postscript execution context
        /// Initializes the operand stack and sets a systemdictionary, userdictionary and globaldictionary
        /// </summary>
        public ExecutionContext(Interpreter i)
        {
            interpreter = i;
            // The order matters because lookup scans from the top. It goes systemdict, then
            // globaldict, then userdict, so userdict definitions win.
            dictstack.Add(i.SystemDict);   // push system dictionary
            dictstack.Add(i.GlobalDict);   // push global dictionary
            userdict = new TDict(localmemory, 10);
            dictstack.Add(userdict);       // push user dictionary
            userdict.Put(new TName("userdict", true), userdict); // write circular reference to userdict
            graphicstate = new GraphicState(this, i.Device, localmemory.SaveLevel);
            TName resourcename = new TName("Category", true);
            // The resource table holds one dictionary per category, keyed by name. "Category" is
            // handled by name and maps to this table itself.
            resources = new TDict(LocalMemory, 0);
            DefineResource(resourcename, new TDict(LocalMemory, 0), new TName("Generic", true));
            // Reset clears the dictionary stack (keeping the three base dictionaries) and
            // initialises graphics, so it must run after they are pushed.
            Reset();
        }

        /// <summary>
        /// Defines a PostScript resource
        /// </summary>
        public TAny DefineResource(TName category, TAny instance, TAny key)
        {
            // The comparison ignores case, so category names that differ only in case all address
            // the category table.
            if (category.NameString.ToUpper() == "CATEGORY")
            {
                resources.Put(key, instance);
                return instance;
            }
            // For an unknown category, the as-cast gives null and Put throws a
            // NullReferenceException rather than a PostScript error.
            TDict resourcecategory = resources.Get(category) as TDict;
            resourcecategory.Put(key, instance);
            return instance;
        }

        public TAny FindResource(TName category, TAny key)
        {
            TDict resourcecategory;
            if (category.NameString.ToUpper() == "CATEGORY")
            {
                resourcecategory = resources;
            }
            else
            {
                if (!resources.Hashtable.ContainsKey(category))
                {
                    throw new Stop(PostScriptError.undefinedresource, "Resource category: " + category.NameString + " not found");
                }
                resourcecategory = resources.Get(category) as TDict;
            }
            if (!resourcecategory.Hashtable.ContainsKey(key))
            {
                throw new Stop(PostScriptError.undefinedresource, "Resource category: " + category.NameString + " does not contain resource key:" + key.ToString());
            }
            return resourcecategory.Get(key);
        }

        /// <summary>
        /// The interpreter that owns us
        /// </summary>
        public Interpreter Interpreter
        {
            get
            {
                return interpreter;
            }
        }

        /// <summary>
        /// Determines if new virtual memory is allocated from local or global virtual memory
        /// </summary>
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

        /// <summary>
        /// Determines if the Tokenizer creates packed arrays (true) or raw arrays (false)
        /// </summary>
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
        /// <summary>
        /// The resource table: one dictionary per category, the resources of the category Category
        /// </summary>
        internal TDict Categories
        {
            get
            {
                return resources;
            }
        }
        private TDict resources;
        private bool globalmode;
        private bool arraypackingmode;
        private Interpreter interpreter;
        private GraphicState graphicstate;
        private VirtualMemory localmemory = new VirtualMemory(false);
        private List<TAny> opstack = new List<TAny>();
        private List<TAny> execstack = new List<TAny>();
        private List<TDict> dictstack = new List<TDict>();
        private List<GraphicState> gstatestack = new List<GraphicState>(); // GraphicState.save pushes graphicstate here and restore reads from there
        private TDict userdict;

        /// <summary>
        /// Returns the operandstack (the .net List, not virtual)
        /// </summary>
        public List<TAny> OpStack
        {
            get
            {
                return opstack;
            }
        }
        /// <summary>
        /// Returns the dictionary stack (the .net List not virtual)
        /// </summary>
        public List<TDict> DictStack
        {
            get
            {
                return dictstack;
            }
        }

        /// <summary>
        /// Returns the execution stack (the .net List, not the virtual)
        /// </summary>
        public List<TAny> ExecStack
        {
            get
            {
                return execstack;
            }
        }

        /// <summary>
        /// Returns the graphic-state stack  (the .net List, not the virtual)
        /// </summary>
        public List<GraphicState> GraphicStateStack
        {
            get
            {
                return gstatestack;
            }
        }

        /// <summary>
        /// Gets and sets the current graphicstate
        /// </summary>
        public GraphicState GraphicState
        {
            get
            {
                return graphicstate;
            }
            set
            {
                graphicstate = value;
            }
        }

        /// <summary>
        /// Gets the local virtual memory
        /// 
        /// </summary>
        public VirtualMemory LocalMemory
        {
            get
            {
                return localmemory;
            }
            set
            {
                localmemory = value;
            }
        }

        public VirtualMemory GlobalMemory
        {
            get
            {
                return interpreter.GlobalMemory;
            }
        }

        /// <summary>
        /// Returns the currently active virtual memory (local or global)
        /// depending on the global mode
        /// </summary>
        public VirtualMemory CurrentMemory
        {
            get
            {
                if (globalmode)
                {
                    return interpreter.GlobalMemory;
                }
                else
                {
                    return localmemory;
                }
            }
        }
        /// <summary>
        /// Returns the currently active dictionary (as set by begin, or the interpreter start dictionary)
        /// </summary>
        public TDict CurrentDictionary
        {
            get
            {
                return dictstack[dictstack.Count - 1];
            }
        }

        /// <summary>
        /// Add the specified objec to the operand stack
        /// </summary>
        public void PushOp(TAny op)
        {
            opstack.Add(op);
        }

        public void PushOpClone(TAny op)
        {
            opstack.Add((TAny)op.Clone());
        }
        /// <summary>
        /// Pops the specified number of objects from the operand stack (throws on stack underflow)
        /// </summary>
        public void PopOp(int num)
        {
            // Underflow is checked before the count check, so a negative or zero num on a
            // non-empty stack is a no-op.
            if (num > opstack.Count)
            {
                throw new Stop(PostScriptError.stackunderflow, "PopOp => tried to pop below stack");
            }
            if (num <= 0) return;
            opstack.RemoveRange(opstack.Count - num, num);
        }

        /// <summary>
        /// Pushes a string on the execution stack (file, string, name or array)
        /// </summary>
        internal void PushExec(TAny t)
        {
            execstack.Add(t);
        }

        /// <summary>
        /// Pops one entry from the execution stack
        /// </summary>
        internal void PopExec()
        {
            if (execstack.Count > 0)
                execstack.RemoveAt(execstack.Count - 1);
        }

        /// <summary>
        /// Retrieves the specified operand stack entry without removing it from the stack
        /// </summary>
        /// <param name="idx">index in the stack, negative numbers count from the top, so -1 gets the toplevel element, -2 the second from the top and so on</param>
	    public TAny PeekOp(int idx)
        {
            int index = idx;
            if (idx < 0)
            {
                // A negative idx counts from the top, so with 3 items -1 maps to index 2.
                index = opstack.Count + idx;
            }
            if (index < 0 || index >= opstack.Count)
            {
                throw new Stop(PostScriptError.stackunderflow, "PeekOp => tried to read below stack");
            }

            return opstack[index];
        }

        /// <summary>
        /// Executes a array of tokens (in whatever context we are in at this time)
        /// </summary>
        public void ExecuteTokens(ITokenizable tokens)
        {
            TAny token;
            Tokenizer tz = new Tokenizer();
            TFile f = tokens as TFile;
            do
            {
                // The loop stops on a null token. For a TFile it also stops at EOF, and for other
                // sources only null ends it.
                token = tz.ReadObject(this, tokens);
                if (null == token)
                {
                    break;      // nothing left to execute
                }
                else
                {
                    // and execute or push
                    if (token is TArray)
                    {
                        // A token that is an array is a procedure body, which is pushed without
                        // being executed, as with braces in PostScript.
                        this.PushOp(token); // arrays always get pushed !
                    }
                    else
                    {
                        token.Exec(this);
                    }
                }
            } while (f == null || !f.EOF());
        }

        /// <summary>
        /// Searches the dictionary stack for a key, returns the value and sets "where" to the dictionary where the key was found
        /// </summary>
        public TAny SearchDictStack(TAny key, out TDict where)
        {
            int i, top;
            top = dictstack.Count - 1;

            // Scans from the top down, so the innermost begin shadows outer dictionaries.
            for (i = top; i >= 0; i--)
            {
                Hashtable h = dictstack[i].Hashtable;
                if (h.ContainsKey(key))
                {
                    where = dictstack[i];
                    return h[key] as TAny;
                }
            }
            where = null; return null;
        }

        /// <summary>
        /// Resolves an identifier (for example "update") and returns its value
        /// If the identifier cannot be resolved, {Stop} -> undefined is thrown
        /// </summary>
        public TAny ResolveIdentifier(TAny key)
        {
            TDict dummy;
            TAny ret = SearchDictStack(key, out dummy);
            // A key that is present with a non-TAny value also comes back as null and is reported
            // as undefined.
            if (ret == null)
            {
                throw new Stop(PostScriptError.undefined, "symbol " + key.ToString() + " not found");
            }
            return ret;
        }

        /// <summary>
        /// Gets and sets the current state of the random generator
        /// </summary>
        public int RandomState
        {
            get
            {
                return randomstate;
            }
            set
            {
                randomstate = value;
            }
        }
        private int randomstate = 1;

        /// <summary>
        /// Resets the interpreter to a default state
		/// Clear the operand stack
		/// Clear the execution stack
		/// Clear the dictionary stack (leave system, global, user dictionary in place)
		/// Clear the graphics state stack
		/// Reset the graphics state to its defaults
        /// </summary>
        public void Reset()
        {
            opstack.Clear();
            execstack.Clear();
            OpStringDictArray.cleardictstack(this);
            gstatestack.Clear();
            OpGraphicState.initgraphics(this);
        }

        /// <summary>
        /// Keeps the exec stack with specified size (removes all topmost elements until the stack has the size we need)
        /// </summary>
        /// <param name="newsize"></param>
        internal void ShrinkExecStack(int newsize)
        {
            while (execstack.Count > newsize)
            {
                execstack.RemoveAt(execstack.Count - 1);
            }
        }

        /// <summary>
        /// Executes a PostScript program that is stored in the specified string
        /// </summary>
        public void DoString(string str)
        {
            TFile f = TFile.CreateFromString(str);
            this.PushOp(f);
            OpAttrib.cvx(this);
            try
            {
                OpControl.exec(this);
            }
            catch (Exception e)
            {
                // quit stops execution without an error. Every other exception is rethrown with
                // `throw e`, which resets its stack trace.
                if (!(e is Quit))
                {
                    // just ignore Quit exceptions
                    throw e;
                }
            }
        }

        /// <summary>
        /// Executes the specified file
        /// </summary>
        public void DoFile(string filename)
        {
            TFile f = TFile.CreateFromFile(filename);
            DoTFile(f);
        }

        public void DoStream(System.IO.Stream s)
        {
            TFile f = TFile.CreateFromStream(s);
            DoTFile(f);
        }

        internal void DoTFile(TFile f)
        {
            this.PushOp(f);
            OpAttrib.cvx(this);
            try
            {
                OpControl.exec(this);
            }
            catch (Exception e)
            {
                if (!(e is Quit))
                {
                    // An exit outside any loop reaches here and is turned into invalidexit.
                    if (e is ExitException)
                        throw new Stop(PostScriptError.invalidexit, "unhandled exit");
                    throw e;
                }
            }
        }

        public TDict FontDirectory
        {
            get
            {
                return interpreter.FontDirectory;
            }
        }
        

        /// <summary>
        /// Returns the file that is currently being processed or throws if no file to return
        /// Walks through execstack from top to bottom and returns the first file object it finds 
        /// If the toplevel file in execstack is exhausted (eof) and there are more files below it (for 
        /// exmple run at the end of a file) currentfile may return the next lower file in execstack and 
        /// not the one that is being exhausted "right now"
        /// </summary>
        internal TFile CurrentFile
        {
            get
            {
                // Scans from the top of the exec stack, so the innermost file being run wins.
                for (int i = execstack.Count - 1; i >= 0; i--)
                {
                    TFile f = execstack[i] as TFile;
                    if (f != null)
                    {
                        return f;
                    }
                }
                throw new Exception("currentfile => cannot find a currentfile = corrupted execution context (?)");
            }
        }


        internal double ReadNumber(int idx)
        {
            TNumber t = this.PeekOp(idx) as TNumber;
            if (null == t)
            {
                throw new Stop(PostScriptError.typecheck, "Number operand expected");
            }
            return t.RealValue;
        }

        internal int ReadInt(int idx)
        {
            // Only TInt is accepted, so a real with an integral value still fails the typecheck.
            TInt t = this.PeekOp(idx) as TInt;
            if (null == t)
            {
                throw new Stop(PostScriptError.typecheck, "Integer operand expected");
            }
            return t.IntValue;
        }

        internal TArray ReadArray(int idx)
        {
            TArray t = this.PeekOp(idx) as TArray;
            if (null == t)
            {
                throw new Stop(PostScriptError.typecheck, "Array operand expected");
            }
            return t;
        }

        internal TFile ReadFile(int idx)
        {
            TFile t = this.PeekOp(idx) as TFile;
            if (null == t)
            {
                throw new Stop(PostScriptError.typecheck, "File operand expected");
            }
            return t;
        }

        internal TString ReadString(int idx)
        {
            TString t = this.PeekOp(idx) as TString;
            if (null == t)
            {
                throw new Stop(PostScriptError.typecheck, "String operand expected");
            }
            return t;
        }

        internal TArray ReadProcedure(int idx)
        {
            TArray ret = ReadArray(idx);
            // A procedure is an executable array, and a literal array is rejected.
            if (ret.Literal)
            {
                throw new Stop(PostScriptError.typecheck, "Procedure operand expected");
            }
            return ret;
        }
    }
}

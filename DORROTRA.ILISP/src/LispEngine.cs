/*
 * Evaluates the Lisp data built by Scanner against one global SymbolTable, which holds both global
 * values and the current parameter bindings. Symbols evaluate to their table entry, Conses call a
 * C# delegate or a LispFunction, and any other value evaluates to itself. Builtins receive their
 * operand list unevaluated and consume it through the ref-based Get*Arg helpers, each of which
 * advances the list by one cell. Every error goes through Errors.Error, which first runs any
 * *ERROR* handler and then throws. The same printing code serves ToString, error messages and
 * output.
 */
namespace DORROTRA.ILISP {
    using System;
    using System.Text;
    using System.IO;
    using System.Globalization;
    using System.Collections.Generic;

    public class LispEngine {
        /// <summary>
        /// Keys are expected in upper case: Defun and the Scanner upper-case names, but the indexer
        /// and GetSymbol look keys up exactly as given.
        /// </summary>
        internal Dictionary<string,object> SymbolTable = new Dictionary<string,object> ();
        // Set while the *ERROR* handler runs, so an error inside it is thrown, not handled again.
        internal bool InErrorHandler;
        public LispTextOutDelegate StdOutCallback = null;
        /// <summary>
        /// Parsed once per process in the static constructor and shared, but evaluated again by
        /// every new engine.
        /// </summary>
        static List<object> LispBuiltins;

        static public event LispEngineCreateEventHandler LispEngineCreate;

        public delegate void LispEngineCreateEventHandler (LispEngine L, EventArgs e);

        static LispEngine () {
            Scanner s = new Scanner ();
            LispBuiltins = s.Scan (Res.Builtins); 
        }

        /// <summary>
        /// C# builtins are registered before the Lisp-source builtins are evaluated, so those
        /// definitions can call them; creation handlers run last and see the full environment.
        /// </summary>
        public LispEngine() {
            Builtins.Register (this);
            foreach (object expr in LispBuiltins) 
                Eval (expr);
            if (LispEngine.LispEngineCreate != null) LispEngine.LispEngineCreate (this, new EventArgs());
        }

        /// <summary>
        /// The whole source is parsed before anything runs, so a syntax error means no expression
        /// runs. The value of the last expression is returned, and an ExitException stops early and
        /// returns the last completed value.
        /// </summary>
        public object DoString (string src) {
            Scanner s = new Scanner ();
            List<object> exprs = s.Scan(src);
            object expr, r=null;
            try {
                foreach (object o in exprs) {
                    expr = o;
                    r = Eval (expr);
                }
            } catch (Exception ex) {
                if (ex is ExitException) return r; else throw ex;
            } 
            return r;
        }

        public void Defun (string name, LispSharpDelegate defun) {
            SymbolTable[name.ToUpper()] = defun;
        }

        /// <summary>
        /// Assigning null removes the entry, so a null value and a missing entry both read back as
        /// null (nil).
        /// </summary>
        public object this[string varname] {
            get {
                object o = null;
                SymbolTable.TryGetValue (varname, out o);
                return o;
            }
            set {
                if (value == null) {
                    if (SymbolTable.ContainsKey(varname)) 
                        SymbolTable.Remove(varname);
                } else {
                    SymbolTable[varname] = value; 
                }
            }
        }


        public object GetSymbol (string name) {
            object o = null;
            SymbolTable.TryGetValue (name, out o);
            return o; 
        }

        /// <summary>
        /// Returns false only when the list is exhausted. The list advances through `args.Cdr as
        /// Cons`, so a dotted tail that is not a Cons ends the list as if it were empty.
        /// </summary>
        public bool TryGetArg(ref Cons args, ref object arg, bool eval = true) {
            if (args == null) return false;
            if (eval)
                arg = Eval(args.Car);
            else
                arg = args.Car;
            args = args.Cdr as Cons;
            return true;
        }
        
        /// <summary>
        /// Errors.Error always ends in a throw, so this call either fills arg or leaves by
        /// exception.
        /// </summary>
        public void GetArg (ref Cons args, ref object arg, bool eval = true) {
            if (TryGetArg(ref args, ref arg, eval)) return;
            Errors.TooFewArguments(this);
        }

        /// <summary>
        /// Returns false only for an empty list; an argument that is present but not a Symbol
        /// raises a type error.
        /// </summary>
        public bool TryGetSymbolArg (ref Cons args, ref Symbol sym, bool eval = true) {
            Symbol s = null;
            object arg=null;
            bool res=false;
            
            if (TryGetArg(ref args, ref arg, eval)) {
                s = arg as Symbol;
                if (s==null) Errors.BadArgumentType(this, arg);
                res = true;
            } 

            sym = s;                     
            return res;
        }

        public void GetSymbolArg (ref Cons args, ref Symbol sym, bool eval = true) {
            object arg=null;

            GetArg(ref args, ref arg, eval);

            sym = arg as Symbol;
            if (sym == null) 
                Errors.BadArgumentType(this, arg);
        }

        public bool TryGetStringArg (ref Cons args, ref string str) {
            object arg = null;

            if (!TryGetArg(ref args, ref arg, true)) return false;

            if (null==(str = arg as string)) 
                Errors.BadArgumentType(this, arg); 

            return true;
        }

        public void GetStringArg (ref Cons args, ref string str) {
            object arg = null;

            GetArg (ref args, ref arg, true);

            if (null==(str = arg as string)) 
                Errors.BadArgumentType(this, arg); 

        }

        /// <summary>
        /// Only boxed ints are accepted, so a double such as 2.0 raises a type error.
        /// </summary>
        public bool TryGetIntArg (ref Cons args, ref int i) {
            object arg=null;

            if (!TryGetArg(ref args, ref arg, true)) return false;

            if (!(arg is int)) 
                Errors.BadArgumentType(this, arg); 

            i=(int) arg;
            return true;
        }


        public void GetIntArg (ref Cons args, ref int i) {
            object arg=null;

            if (!TryGetArg(ref args, ref arg, true)) Errors.TooFewArguments(this);;
            
            if (arg is int) {
                i = (int) arg;
            } else 
                Errors.BadArgumentType(this, arg); 
        }

        /// <summary>
        /// Accepts either numeric type and widens ints, e.g. 3 becomes 3.0.
        /// </summary>
        public void GetNumberArg (ref Cons args, ref double r) {
            object arg=null;

            if (!TryGetArg(ref args, ref arg, true)) Errors.TooFewArguments(this);;
            
            if (arg is int) {
                r=(double)(int) arg;
            } else if (arg is double) {
                r=(double) arg;
            } else 
                Errors.BadArgumentType(this, arg); 
        }

        /// <summary>
        /// Uses dynamic binding on the global table: each parameter's current value is saved, the
        /// first RequiredArguments names are bound to the evaluated arguments, the body runs, and
        /// the saved values are written back. For (f 1 2) with parameters X and Y and
        /// RequiredArguments 2, X becomes 1 and Y becomes 2 during the body, then both get their
        /// old values back. Names beyond RequiredArguments are saved and restored but keep their
        /// outer values.
        /// </summary>
        object CallLispFunction (LispFunction lf, Cons args) {
            int i;
            object [] save = null;
            if (lf.ArgNames!=null) {
                i=0;
                save = new object[lf.ArgNames.Length];
                foreach (string argname in lf.ArgNames) {  
                    object arg=null;

                    save[i] = GetSymbol(argname);

                    if (i<lf.RequiredArguments) {
                        if (args==null) {
                            Errors.TooFewArguments(this);
                            return null;
                        }
                        // The argument is evaluated and bound before the next argument is
                        // evaluated, so later argument expressions see the earlier parameters
                        // already bound.
                        GetArg(ref args, ref arg, true);
                        SymbolTable[argname] = arg;
                    }
                    i++;
                } 
            }

            // Arguments left after all required parameters are bound are an error; when ArgNames
            // is null, any argument at all is.
            if (args!=null) {
                Errors.TooManyArguments(this);
                return null;
            }

            Cons code = lf.Code;
            object res=null;

            // Body forms run in order and res keeps the last value, so an empty body returns null.
            try {
                while (TryGetArg(ref code, ref res, true)) ;
            } finally {
                // This restore also runs when the body throws, so an error does not leave the
                // parameters bound to the call's values.
                if (save!=null) {
                    i=0;
                    foreach (string argname in lf.ArgNames) {  
                        SymbolTable[argname] = save[i++];
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Builtins call this after taking their arguments, so surplus operands raise an error.
        /// </summary>
        public void CheckArgSentinel (Cons args) {
            if (args!=null)
                Errors.TooManyArguments(this);
        }

        /// <summary>
        /// The function position is evaluated like any expression, so a function is simply a
        /// symbol's value. Operands are passed unevaluated, and the callee evaluates them. A symbol
        /// with no entry evaluates to null rather than raising an error.
        /// </summary>
        public object Eval (object obj) {
            if (obj is Symbol) {
                return GetSymbol(((Symbol) obj).Name); 
            } else if (obj is Cons) {
                Cons pair = (Cons) obj;

                object function = Eval(pair.Car);
                LispSharpDelegate lispfunc;
                LispFunction lf;

                if ((null != (lispfunc = function as LispSharpDelegate))) {
                    return lispfunc (this, pair.Cdr as Cons);
                } else if ((null != (lf=function as LispFunction))) {
                    return CallLispFunction (lf, pair.Cdr as Cons);
                } else {
                     Errors.NoFunctionDefinition (this, pair.Car);
                     return null;
                }
            } else {
                return obj;
            }
        }

        public static string PrincString (object obj) {
            return ObjectToString (obj, false);
        }

        public static string Prin1String (object obj) {
            return ObjectToString (obj, true);
        }


        /// <summary>
        /// With prin1, strings are quoted and escaped so the Scanner can read them back; princ
        /// prints them raw. Doubles always show at least one decimal place: 2.0 prints as "2.0" and
        /// 3.14159265 as "3.14159".
        /// </summary>
        static string ObjectToString (object obj, bool prin1) {
            if (obj is int) return ((int)obj).ToString();
            if (obj is double) {
                return ((double)obj).ToString("0.0####", CultureInfo.InvariantCulture);
            }
            if (obj==null) return "nil";
            if (obj is Symbol) return ((Symbol) obj).Name;
            if (obj is TypeT) return "T";
            if (obj is string) {
                if (!prin1) 
                    return obj.ToString(); 
                else {
                    string s = obj.ToString();
                    // Backslashes are doubled first, so the backslashes added by the later
                    // replacements are not doubled again.
                    s=s.Replace("\\", "\\\\");
                    s=s.Replace("\"", "\\\"");
                    s=s.Replace("\n", "\\n");
                    s=s.Replace("\t", "\\t");
                    s=s.Replace("\r", "\\r");
                    s=s.Replace("\x1b", "\\e");
                    return "\"" + s + "\"";
                }
            }
            Cons list;
            // Walks the Cdr chain, printing a non-Cons tail after a dot: Cons(1, Cons(2, 3))
            // prints as "(1 2 . 3)", and a cell whose Car is null prints as "(nil)".
            if ((list=obj as Cons) != null) {
                StringBuilder sb = new StringBuilder();
                sb.Append('(');
                sb.Append(ObjectToString(list.Car, prin1));
                while (list.Cdr!=null) {
                    sb.Append(" ");
                    if (list.Cdr is Cons) {
                        list = (Cons) list.Cdr;
                        sb.Append(ObjectToString(list.Car, prin1));
                    } else {
                        sb.Append(". ");
                        sb.Append(ObjectToString(list.Cdr, prin1));
                        break;
                    }
                }
                sb.Append(')');
                return sb.ToString();
            } 
            return TypeString(obj);
        }

        /// <summary>
        /// Serves as the printing fallback for values with no literal form; both kinds of C#
        /// builtin and Lisp functions report "SUBR", and unknown types use their own ToString.
        /// </summary>
        public static string TypeString (object o) {
            if (o is double) return "REAL";
            if (o is int) return "INT";
            if (o is StreamWriter || o is StreamReader) return "FILE";
            if (o is string) return "STR";
            if (o is Cons) return "LIST";
            if (o is LispSharpDelegate) return "SUBR";
            if (o is LispFunction) return "SUBR";
            if (o==null) return "nil";
            return o.ToString();
        }

        /// <summary>
        /// Text is silently dropped when no callback is set.
        /// </summary>
        public void WriteStdOut (string text) {
            if (StdOutCallback != null) {
                StdOutCallback(text);
            }
        }

        public object T {
            get {
                return TypeT.T;
            }
        }

        /// <summary>
        /// Appends value after the tail cell `curent` and moves the tail forward; the first call,
        /// with a null tail, creates the first cell and sets head. Starting with both null and
        /// appending 1 and then 2 gives head = (1 2), with curent on the cell holding 2.
        /// </summary>
        public static void GrowList (ref Cons curent, ref Cons head, object value) {
            if (curent == null) {
                curent = new Cons ();
                curent.Car = value; 
                head= curent;
            } else {
                Cons cur = new Cons();
                curent.Cdr = cur;
                curent = cur;
                curent.Car = value;
            }
        }
    }

    public static class Errors {
        public static void BadArgumentType (LispEngine L, object arg) { 
            Error (L, "Bad argument type: " + LispEngine.Prin1String(arg)); 
        }
        public static void BadArgumentTypeForCompare (LispEngine L, object arg1, object arg2) { 
            Error (L, "Bad argument type for compare: " + LispEngine.Prin1String(arg1) + " " + LispEngine.Prin1String(arg2)); 
        }
        public static void TooFewArguments (LispEngine L) { Error (L, "Too few arguments"); }
        public static void TooManyArguments (LispEngine L) { Error (L, "Too many arguments");}
        public static void NoFunctionDefinition (LispEngine L, object arg) {       
            Error (L, "No function defintion: " + LispEngine.Prin1String(arg)); 
        }
        public static void DivisionByZero (LispEngine L) { Error (L, "Division by zero");}
        public static void BadAssociationList (LispEngine L, object list) { 
            Error (L, "Bad association list: " + LispEngine.Prin1String(list)); 
        }
        public static void SyntaxError (LispEngine L) { Error (L, "Syntax error");}
        public static void IOError (LispEngine L) { Error (L, "IO Error"); }
        /// <summary>
        /// When *ERROR* is bound, it is called with the message string as its only argument, and
        /// the flag stops an error inside the handler from calling it again. The throw happens
        /// whether or not a handler ran, so a handler cannot resume evaluation; if the handler
        /// itself throws, that exception leaves instead.
        /// </summary>
        public static void Error (LispEngine L, string msg) {
            object onError = L[@"*ERROR*"];
            if (onError!=null && !L.InErrorHandler) {
                // onError is already a value, so Eval returns it unchanged as the function, and
                // the message string evaluates to itself.
                Cons lispExpr = new Cons(onError, new Cons(msg));
                L.InErrorHandler = true;
                try {
                    L.Eval(lispExpr);
                } finally {
                    L.InErrorHandler = false;
                }
            }
            throw new Exception (msg);
        }
    }

    /// <summary>
    /// DoString catches this to stop evaluation and return the last value, without an error.
    /// </summary>
    internal class ExitException : Exception {
        public ExitException() : base() {}
    }
}

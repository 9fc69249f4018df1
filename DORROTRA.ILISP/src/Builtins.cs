/*
 * Implements the interpreter's built-in functions and special forms and binds them into a
 * LispEngine by name through Register, together with T and PI. Every handler receives the engine
 * and its still-unevaluated argument forms as a Cons chain and pulls arguments with GetArg or
 * TryGetArg; passing false leaves an argument unevaluated, which is how COND, IF, QUOTE, SETQ,
 * DEFUN, LAMBDA, WHILE and FOREACH control evaluation themselves. CheckArgSentinel follows the
 * last expected argument to reject extras. The arithmetic builtins (+, -, *, /, REM, MAX, MIN,
 * EXPT) return an int when every operand is an int and a double otherwise. CompareHelper and
 * EqualityHelper supply ordering and equality for the comparison and list builtins, while the
 * file, dialog and message builtins wrap .NET streams and WinForms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DORROTRA.ILISP
{
	/// <summary>
	/// Holds only static handlers; each returns a Lisp value in which null stands for nil and L.T
	/// for true.
	/// </summary>
	public static class Builtins
	{

		/// <summary>
		/// Selects the formatter and the line endings that InternalPrint uses.
		/// </summary>
		enum PrintMode
		{
			Princ,
			Prin1,
			Print,
			WriteLine
			}

		#region Builtin Functions

		
		/// <summary>
		/// C runtime strtod parses the longest leading number in the string, or returns 0.0 when
		/// there is none; IntPtr.Zero for the end pointer discards where parsing stopped.
		/// </summary>
		[DllImport("msvcrt.dll")]
		private static extern double strtod(string str, IntPtr remains);

		/// <summary>
		/// Binds every builtin under its Lisp name. Special forms such as IF and SETQ are
		/// registered the same way as functions, because each handler decides itself which
		/// arguments to evaluate. T and PI are bound as ordinary values through the same indexer
		/// that SETQ writes to.
		/// </summary>
		public static void Register(LispEngine L)
		{
			L.Defun("+", DefunAdd);
			L.Defun("-", DefunMinus);
			L.Defun("*", DefunMultiply);
			L.Defun("/", DefunDivide);
			L.Defun("=", DefunEquals);
			L.Defun("/=", DefunNotEquals);
			L.Defun("<", DefunLess);
			L.Defun("<=", DefunLessEquals);
			L.Defun(">", DefunLarger);
			L.Defun(">=", DefunLargerEquals);
			L.Defun("~", DefunOneComplement);
			L.Defun("ALERT", DefunAlert);
			L.Defun("AND", DefunAnd);
			L.Defun("APPEND", DefunAppend);
			L.Defun("ASCII", DefunAscii);
			L.Defun("ATAN", DefunAtan);
			L.Defun("ATAN2", DefunAtan2);
			L.Defun("ATOF", DefunAtof);
			L.Defun("ATOI", DefunAtoi);
			L.Defun("ATOM", DefunAtom);
			L.Defun("ASSOC", DefunAssoc);
			L.Defun("ATOMS-FAMILY", DefunAtomsFamily);
			L.Defun("BOOLE", DefunBoole);
			L.Defun("BOUNDP", DefunBoundp);
			L.Defun("CAR", DefunCar);
			L.Defun("CDR", DefunCdr);
			L.Defun("CHR", DefunChr);
			L.Defun("CLOSE", DefunClose);
			L.Defun("CONS", DefunCons);
			L.Defun("COND", DefunCond);
			L.Defun("COS", DefunCos);
			L.Defun("DEFUN", DefunDefun);
			L.Defun("EQ", DefunEq);
			L.Defun("EQUAL", DefunEqual);
			L.Defun("EVAL", DefunEval);
			L.Defun("EXIT", DefunExit);
			L.Defun("EXP", DefunExp);
			L.Defun("EXPT", DefunExpt);
			L.Defun("FIX", DefunFix);
			L.Defun("FLOAT", DefunFloat);
			L.Defun("FOREACH", DefunForeach);
			L.Defun("GC", DefunGC);
			L.Defun("GCD", DefunGCD);
			L.Defun("GETFILED", DefunGetfiled);
			L.Defun("IF", DefunIf);
			L.Defun("ITOA", DefunITOA);
			L.Defun("LAMBDA", DefunLambda);
			L.Defun("LAST", DefunLast);
			L.Defun("LENGTH", DefunLength);
			L.Defun("LIST", DefunList);
			L.Defun("LISTP", DefunListp);
			L.Defun("LOAD", DefunLoad);
			L.Defun("LOG", DefunLog);
			L.Defun("LOGAND", DefunLogand);
			L.Defun("LOGIOR", DefunLogior);
			L.Defun("LSH", DefunLsh);
			L.Defun("MAPCAR", DefunMapcar);
			L.Defun("MAX", DefunMax);
			L.Defun("MEMBER", DefunMember);
			L.Defun("MIN", DefunMin);
			L.Defun("MINUSP", DefunMinusp);
			L.Defun("NOT", DefunNot);
			L.Defun("NTH", DefunNth);
			L.Defun("NULL", DefunNull);
			L.Defun("NUMBERP", DefunNumberp);
			L.Defun("OPEN", DefunOpen);
			L.Defun("OR", DefunOr);
			L.Defun("PRIN1", DefunPrin1);
			L.Defun("PRINC", DefunPrinc);
			L.Defun("PRINT", DefunPrint);
			L.Defun("PROGN", DefunProgn);
			L.Defun("QUIT", DefunQuit);
			L.Defun("QUOTE", DefunQuote);
			L.Defun("READ", DefunRead);
			L.Defun("READ-CHAR", DefunReadChar);
			L.Defun("READ-LINE", DefunReadLine);
			L.Defun("REM", DefunRem);
			L.Defun("REPEAT", DefunRepeat);
			L.Defun("REVERSE", DefunReverse);
			L.Defun("SET", DefunSet);
			L.Defun("SETQ", DefunSetq);
			L.Defun("STRCAT", DefunStrcat);
			L.Defun("SIN", DefunSin);
			L.Defun("SQRT", DefunSqrt);
			L.Defun("STRCASE", DefunStrcase);
			L.Defun("STRLEN", DefunStrlen);
			L.Defun("SUBST", DefunSubst);
			L.Defun("SUBSTR", DefunSubstr);
			L.Defun("TAN", DefunTan);
			L.Defun("TYPE", DefunType);
			L.Defun("VER", DefunVer);
			L.Defun("WCMATCH", DefunWCMatch);
			L.Defun("WHILE", DefunWhile);
			L.Defun("WRITE-CHAR", DefunWriteChar);
			L.Defun("WRITE-LINE", DefunWriteLine);
			L.Defun("ZEROP", DefunZerop);
			L["T"] = TypeT.T;
			L["PI"] = Math.PI;
		}

		/// <summary>
		/// Sums in an int while every operand so far is an int. The first double switches to double
		/// accumulation, seeding dargs with the int total: (+ 1 2 3.5) gives iargs 3, then dargs
		/// 3.0 + 3.5 = 6.5. No arguments return 0.
		/// </summary>
		internal static object DefunAdd(LispEngine L, Cons args)
		{
			bool isInt = true;

			int iargs = 0;
			double dargs = 0;

			object arg = null;
			while (L.TryGetArg(ref args, ref arg))
			{
				if (arg is int)
				{
					if (isInt)
						iargs += (int)arg;
					else
						dargs += (int)arg;
				}
				else if (arg is double)
				{
					if (isInt)
					{
						isInt = false;
						dargs = iargs;
					}
					dargs += (double)arg;
				}
				else
					Errors.BadArgumentType(L, arg);
			}
			if (isInt)
				return iargs;
			else
				return dargs;
		}

		/// <summary>
		/// (- 10 3 2.5): iargs starts at 10 and 3 takes it to 7, then 2.5 switches to double,
		/// giving 7.0 - 2.5 = 4.5. A single argument is negated, so (- 5) returns -5, and no
		/// arguments return 0.
		/// </summary>
		internal static object DefunMinus(LispEngine L, Cons args)
		{
			bool isInt = true;

			int iargs = 0;
			double dargs = 0;

			object arg = null;

			//1 argument means negative, so special case it

			if (args == null)
				return 0;

			L.GetArg(ref args, ref arg);
			if (arg is int)
				iargs = (int)arg;
			else if (arg is double)
			{
				dargs = (double)arg;
				isInt = false;
			}
			else
				Errors.BadArgumentType(L, arg);
		
			// Only one argument was given, so its negation is the result.
			if (args == null)
			{
				if (isInt)
					return -iargs;
				else
					return -dargs;
			}

			while (L.TryGetArg(ref args, ref arg))
			{
				if (arg is int)
				{
					if (isInt)
						iargs -= (int)arg;
					else
						dargs -= (int)arg;
				}
				else if (arg is double)
				{
					if (isInt)
					{
						isInt = false;
						dargs = iargs;
					}
					dargs -= (double)arg;
				}
				else
					Errors.BadArgumentType(L, arg);
			}
			if (isInt)
				return iargs;
			else
				return dargs;
		}

		/// <summary>
		/// Accumulates the product in dargs whatever the operand types. isInt is set once any
		/// double appears, and it then selects the double result; otherwise the product is
		/// truncated back to int. iargs only counts operands so that the first one seeds dargs. (*
		/// 2 3) returns the int 6, (* 2 1.5) returns 3.0, and no arguments return 0.
		/// </summary>
		internal static object DefunMultiply(LispEngine L, Cons args)
		{
			bool isInt = false;

			int iargs = 0;
			double dargs = 0;

			object arg = null;
			while (L.TryGetArg(ref args, ref arg))
			{
				if (arg is int)
				{
					if (iargs == 0)
						dargs = (int)arg;
					else
						dargs *= (int)arg;
				}
				else if (arg is double)
				{
					isInt = true;
					if (iargs == 0)
						dargs = (double)arg;
					else
						dargs *= (double)arg;
				}
				else
					Errors.BadArgumentType(L, arg);
				
                
                iargs++;
			}
			if (isInt)
				return dargs;
			else
				return (int)dargs;
		}

		/// <summary>
		/// The first operand seeds dargs and each later one divides it, always in double; isInt
		/// marks that a double was seen. With only ints the quotient is truncated toward zero: (/ 7
		/// 2) computes 3.5 and returns 3, while (/ 7 2.0) returns 3.5. A zero divisor goes to
		/// Errors.DivisionByZero before the division; a zero first operand is allowed.
		/// </summary>
		internal static object DefunDivide(LispEngine L, Cons args)
		{
			bool isInt = false;

			int iargs = 0;
			double dargs = 0;

			object arg = null;
			while (L.TryGetArg(ref args, ref arg))
			{
				double d;
				if (arg is int)
				{
					if (iargs == 0)
						dargs = (int)arg;
					else
					{
						d = (int)arg;
						if (d == 0)
							Errors.DivisionByZero(L);
						dargs /= d;
					}
				}
				else if (arg is double)
				{
					isInt = true;
					if (iargs == 0)
						dargs = (double)arg;
					else
					{
						d = (double)arg;
						if (d == 0)
							Errors.DivisionByZero(L);
						dargs /= (double)arg;
					}
				}
				else
					Errors.BadArgumentType(L, arg);
				
                iargs++;
			}
			if (isInt)
				return dargs;
			else
				return (int)dargs;
		}

		//same as C standard strcmp, -1, 0, or 1, nonzero if unequal
		//type of a and b must be checked by caller
		private static int CompareHelper(LispEngine L, object a, object b)
		{
			// nil orders below every non-nil value and two nils compare equal, so (< nil 1) is T.
			if (a == null)
			{
				if (b == null)
					return 0;
				else
					return -1;
			}
			else if (b == null)
			{
				if (a == null)
					return 0;
				else
					return 1;
			}
			else if (a is double)
			{
				// An int and a double compare as doubles in either order.
				if (b is double)
					return ((double)a).CompareTo((double)b);
				else if (b is int)
					return ((double)a).CompareTo((int)b);
			}
			else if (b is double)
			{
				if (a is double)
					return ((double)a).CompareTo((double)b);
				else if (a is int)
					return ((double)(int)a).CompareTo((double)b);
			}
			else if (a is int)
			{
				if (b is int)
					return ((int)a).CompareTo((int)b);
			}
			else if (a is string && b is string)
			{
				// string.CompareTo uses culture-sensitive ordering and may return any sign
				// magnitude; callers test only the sign.
				return ((string)a).CompareTo((string)b);
			}
			
			// Pairs not matched above, such as an int with a string, reach the error report; 0 is
			// returned only if that report returns.
			Errors.BadArgumentTypeForCompare(L, a, b);
			return 0;
		}

		/// <summary>
		/// The test is inclusive, so a difference exactly equal to tol counts as equal and a tol of
		/// 0 means exact equality.
		/// </summary>
		private static bool TolEq(double a, double b, double tol)
		{
			return Math.Abs(a - b) <= tol;
		}

		/// <summary>
		/// Reference-equal objects are equal, which covers the same cons, stream or function.
		/// Numbers compare by value across int and double within tol, strings by content,
		/// symbols by name and lists element by element. Any other pair of distinct objects is
		/// unequal.
		/// </summary>
		private static bool EqualityHelper(LispEngine L, object a, object b, double tol)
		{
			if (a == b)
				return true;

			//all variants are different types
			if (a == null)
			{
				if (b == null)
					return true;
			}
			else if (b == null)
			{
				if (a == null)
					return true;
			}
			else if (a is double)
			{
				if (b is double)
					return TolEq((double)a, (double)b, tol);
				else if (b is int)
					return TolEq((double)a, (int)b, tol);
			}
			else if (b is double)
			{
				if (a is double)
					return TolEq((double)a, (double)b, tol);
				else if (a is int)
					return TolEq((int)a, (double)b, tol);
			}
			else if (a is int)
			{
				if (b is int)
					return TolEq((int)a, (int)b, tol);
			}
			else if (a is string && b is string)
			{
				return ((string)a).Equals((string)b);
			}
			else if (a is Symbol && b is Symbol)
			{
				return ((Symbol)a).Name.Equals(((Symbol)b).Name);
			}
			else if (a is Cons && b is Cons)
			{
				// Recurses on car and then on cdr, so nested and dotted lists compare structurally
				// and the tolerance applies to every number inside them.
				return EqualityHelper(L, ((Cons)a).Car, ((Cons)b).Car, tol) && EqualityHelper(L, ((Cons)a).Cdr, ((Cons)b).Cdr, tol);
			}
			return false;
		}

		/// <summary>
		/// The optional third argument is a numeric tolerance read by GetSingleNumberArg, which
		/// also requires it to be the last argument. (equal 1.0 1.05 0.1) gives a difference of
		/// 0.05, which is at most 0.1, so T; without the tolerance the same call gives nil.
		/// </summary>
		private static object DefunEqual(LispEngine L, Cons args)
		{
			object left = null;
			object right = null;
			double tol = 0;
			L.GetArg(ref args, ref left);
			L.GetArg(ref args, ref right);
			if (args != null)
				tol = GetSingleNumberArg(L, ref args);
			L.CheckArgSentinel(args);

			if (EqualityHelper(L, left, right, tol))
				return L.T;
			else
				return null;

		}

		/// <summary>
		/// Compares each adjacent pair at zero tolerance and returns nil at the first mismatch, so
		/// (= 1 1.0 1) is T. A single argument gives T.
		/// </summary>
		private static object DefunEquals(LispEngine L, Cons args)
		{
			object left = null;
			object right = null;
			L.GetArg(ref args, ref left);
			while (L.TryGetArg(ref args, ref right))
			{
				if (!EqualityHelper(L, left, right, 0))
					return null;
				left = right;
			}
			return L.T;
		}

		/// <summary>
		/// Only adjacent pairs are tested, so (/= 1 2 1) is T because neither 1,2 nor 2,1 is an
		/// equal pair.
		/// </summary>
		private static object DefunNotEquals(LispEngine L, Cons args)
		{
			object left = null;
			object right = null;
			L.GetArg(ref args, ref left);
			while (L.TryGetArg(ref args, ref right))
			{
				if (EqualityHelper(L, left, right, 0))
					return null;
				left = right;
			}
			return L.T;
		}

		/// <summary>
		/// The chain must strictly increase: CompareHelper has to be negative for every adjacent
		/// pair, so (&lt; 1 2 2) is nil.
		/// </summary>
		private static object DefunLess(LispEngine L, Cons args)
		{
			object left = null;
			object right = null;
			L.GetArg(ref args, ref left);
			//left and right types will be checked by CompareHelper
			while (L.TryGetArg(ref args, ref right))
			{
				if (CompareHelper(L, left, right) >= 0)
					return null;
				left = right;
			}
			return L.T;
		}

		/// <summary>
		/// The chain must not decrease, so (&lt;= 1 2 2) is T.
		/// </summary>
		private static object DefunLessEquals(LispEngine L, Cons args)
		{
			object left = null;
			object right = null;
			L.GetArg(ref args, ref left);
			//left and right types will be checked by CompareHelper
			while (L.TryGetArg(ref args, ref right))
			{
				if (CompareHelper(L, left, right) > 0)
					return null;
				left = right;
			}
			return L.T;
		}

		/// <summary>
		/// The chain must strictly decrease, so (&gt; 3 2 2) is nil.
		/// </summary>
		private static object DefunLarger(LispEngine L, Cons args)
		{
			object left = null;
			object right = null;
			L.GetArg(ref args, ref left);
			//left and right types will be checked by CompareHelper
			while (L.TryGetArg(ref args, ref right))
			{
				if (CompareHelper(L, left, right) <= 0)
					return null;
				left = right;
			}
			return L.T;
		}

		/// <summary>
		/// The chain must not increase, so (&gt;= 3 2 2) is T.
		/// </summary>
		private static object DefunLargerEquals(LispEngine L, Cons args)
		{
			object left = null;
			object right = null;
			L.GetArg(ref args, ref left);
			//left and right types will be checked by CompareHelper
			while (L.TryGetArg(ref args, ref right))
			{
				if (CompareHelper(L, left, right) < 0)
					return null;
				left = right;
			}
			return L.T;
		}

		/// <summary>
		/// Bitwise complement of a single int: (~ 5) returns -6.
		/// </summary>
		private static object DefunOneComplement(LispEngine L, Cons args)
		{
			int arg = 0;
			L.GetIntArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			arg = ~arg;
			return arg;
		}

		/// <summary>
		/// Shows the string in a modal message box and returns the same string after the box is
		/// closed.
		/// </summary>
		internal static object DefunAlert(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);
			string S = arg as string;
			if (S == null)
				Errors.BadArgumentType(L, arg);


			System.Windows.Forms.MessageBox.Show(S);

			return S;
		}

		/// <summary>
		/// Arguments are fetched, and so evaluated, one at a time, and the first nil returns nil
		/// without fetching the rest. Otherwise the result is T rather than the last value; no
		/// arguments also give T.
		/// </summary>
		internal static object DefunAnd(LispEngine L, Cons args)
		{
			object arg = null;
			while (L.TryGetArg(ref args, ref arg))
			{
				if (arg == null)
					return null;
			}
			return L.T;
		}

		/// <summary>
		/// Builds a fresh list by copying the elements of every list argument in order, including
		/// the last one, so the result shares no cells with any argument. nil arguments are
		/// skipped, and a dotted tail is dropped because the copy stops at the first non-cons cdr:
		/// (append '(1 2) nil '(3)) gives (1 2 3).
		/// </summary>
		internal static object DefunAppend(LispEngine L, Cons args)
		{
			Cons origList = null;
			Cons lastCons = null;

			Cons cons;
			object arg = null;
			while (L.TryGetArg(ref args, ref arg))
			{
				if (arg == null)
					continue;
				cons = arg as Cons;
				if (cons == null)
					Errors.BadArgumentType(L, arg);

				while (cons != null)
				{
					LispEngine.GrowList(ref lastCons, ref origList, cons.Car);
					cons = cons.Cdr as Cons;
				}
			}
			return origList;
		}

		/// <summary>
		/// Returns the character code of the first character; an empty string gives 0.
		/// </summary>
		internal static object DefunAscii(LispEngine L, Cons args)
		{
			string arg = null;
			L.GetStringArg(ref args, ref arg);
			L.CheckArgSentinel(args);
			if (arg.Length > 0)
				return (int)arg[0];
			else
				return 0;
		}

		internal static object DefunAtan(LispEngine L, Cons args)
		{
			double arg = 0;
			L.GetNumberArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			return Math.Atan(arg);
		}

		/// <summary>
		/// The first argument is y and the second is x, in the order Math.Atan2 takes them; the
		/// result is in radians.
		/// </summary>
		internal static object DefunAtan2(LispEngine L, Cons args)
		{
			double arg1 = 0;
			double arg2 = 0;
			L.GetNumberArg(ref args, ref arg1);
			L.GetNumberArg(ref args, ref arg2);
			L.CheckArgSentinel(args);

			return Math.Atan2(arg1, arg2);
		}

		/// <summary>
		/// strtod converts a numeric prefix and ignores the rest, so a string with no leading
		/// number gives 0.0.
		/// </summary>
		internal static object DefunAtof(LispEngine L, Cons args)
		{
			string str = null;
			L.GetStringArg(ref args, ref str);
			L.CheckArgSentinel(args);

			return strtod(str, IntPtr.Zero);
		}

		/// <summary>
		/// Reuses ATOF and truncates toward zero, so "3.9" gives 3 and "-3.9" gives -3.
		/// </summary>
		internal static object DefunAtoi(LispEngine L, Cons args)
		{
			//I know this is splitting hairs, but it's easier, this
			//way it properly partially interprets the numbers, i.e.
			//'123TEST=>123
			return (int)(double)DefunAtof(L, args);
		}

		/// <summary>
		/// Only a cons is not an atom; nil and every other value count as atoms.
		/// </summary>
		internal static object DefunAtom(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			if (arg != null)
				if (arg is Cons)
					return null;
			return L.T;
		}

		/// <summary>
		/// Returns the whole first pair whose car equals item under zero-tolerance EqualityHelper:
		/// (assoc 2 '((1 . a) (2 . b))) gives (2 . b). nil entries are skipped, any other non-cons
		/// entry is reported as a bad association list, and a nil list gives nil.
		/// </summary>
		internal static object DefunAssoc(LispEngine L, Cons args)
		{
			object item = null;
			object arg = null;
			L.GetArg(ref args, ref item);
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			Cons list = arg as Cons;
			if (list == null && arg != null)
				Errors.BadArgumentType(L, arg);

			//item is (any . any)
			while (list != null)
			{
				if (list.Car != null)
				{
					Cons el = list.Car as Cons;
					if (el == null)
					{
						Errors.BadAssociationList(L, list);
					}
					if (EqualityHelper(L, el.Car, item, 0))
						return list.Car;
				}
				list = list.Cdr as Cons;
			}
			return null;
		}

		/// <summary>
		/// The first int selects the result form: 0 yields symbols and any other value yields name
		/// strings. Without a second argument every key of L.SymbolTable is listed. With a list of
		/// names, each name is upper-cased and looked up, and the result keeps one slot per name:
		/// the name if it is bound to a non-nil value, else nil. (atoms-family 1 '("a" "b")) with
		/// only A bound gives ("A" nil).
		/// </summary>
		internal static object DefunAtomsFamily(LispEngine L, Cons args)
		{
			int i = 0;
			object arg = null;
			Cons cons = null;
			Cons origList = null;
			string name = null;
			L.GetIntArg(ref args, ref i);
			if (L.TryGetArg(ref args, ref arg))
			{
				L.CheckArgSentinel(args);
				Cons list = arg as Cons;
				if (list == null)
					Errors.BadArgumentType(L, arg);
				while (L.TryGetStringArg(ref list, ref name))
				{
					//SYMs aren't really symbols if they aren't currently bound
					name = name.ToUpper();
					object o = L[name.ToUpper()];
					if (o != null)
					{
						if (i == 0)
							LispEngine.GrowList(ref cons, ref origList, new Symbol(name));
						else
							LispEngine.GrowList(ref cons, ref origList, name);
					}
					else
						LispEngine.GrowList(ref cons, ref origList, null);
				}
				return origList;
			}

			foreach (KeyValuePair<string, object> pair in L.SymbolTable)
			{
				if (i == 0)
					LispEngine.GrowList(ref cons, ref origList, new Symbol(pair.Key));
				else
					LispEngine.GrowList(ref cons, ref origList, pair.Key);
			}
			return origList;
		}

		/// <summary>
		/// Applies a two-input truth table bit by bit to the low 31 bits, so bit 31 of the result
		/// is never set. In func, bit 8 gives 1 for input bits 0,0, bit 4 for 0,1, bit 2 for 1,0
		/// and bit 1 for 1,1. With func 6 on 5 (101) and 3 (011), bit 0 has inputs 1,1 and stays
		/// clear while bits 1 and 2 are set, giving 6.
		/// </summary>
		private static int InternalBoole(int func, int i1, int i2)
		{
			int retval = 0;
			int mask = 1;
			
			for (int i = 0; i < 31; i++)
			{
				bool bit1 = (i1 & 1) != 0;
				bool bit2 = (i2 & 1) != 0;
				if (!bit1 && !bit2 && (func & 8) != 0)
					retval |= mask;
				else if (!bit1 && bit2 && (func & 4) != 0)
					retval |= mask;
				else if (bit1 && !bit2 && (func & 2) != 0)
					retval |= mask;
				else if (bit1 && bit2 && (func & 1) != 0)
					retval |= mask;

				i1 = i1 >> 1;
				i2 = i2 >> 1;
				mask = mask * 2; 
			}

			return retval;
		}

		/// <summary>
		/// Folds left, applying the operator to the running result and each further int: (boole 1
		/// 12 10 8) is (12 AND 10) AND 8 = 8. A single int operand is returned unchanged.
		/// </summary>
		internal static object DefunBoole(LispEngine L, Cons args)
		{
			int func = 0;
			int i1 = 0;
			int i2 = 0;
			L.GetIntArg(ref args, ref func);
			L.GetIntArg(ref args, ref i1);
			while (L.TryGetIntArg(ref args, ref i2))
				i1 = InternalBoole(func, i1, i2);

			return i1;
		}

		/// <summary>
		/// The argument is evaluated, so a quoted symbol is expected. Any non-symbol gives nil, and
		/// a symbol whose value is nil also counts as unbound.
		/// </summary>
		internal static object DefunBoundp(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			Symbol symbol = arg as Symbol;
			if (symbol == null)
				return null;
			object bound = L[symbol.Name];
			if (bound == null)
				return null;
			return L.T;
		}

		/// <summary>
		/// The second argument may be any value, so a non-list second argument yields a dotted
		/// pair.
		/// </summary>
		internal static object DefunCons(LispEngine L, Cons args)
		{
			object arg1 = null;
			object arg2 = null;
			L.GetArg(ref args, ref arg1);
			L.GetArg(ref args, ref arg2);
			L.CheckArgSentinel(args);

			return new Cons(arg1, arg2);
		}

		/// <summary>
		/// (car nil) is nil, and any other non-cons is a type error.
		/// </summary>
		private static object DefunCar(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			if (arg == null)
				return null;
			Cons cons = arg as Cons;
			if (cons == null)
				Errors.BadArgumentType(L, arg);
			return cons.Car;
		}

		/// <summary>
		/// Returns the raw cdr, which in a dotted pair is not a list; (cdr nil) is nil.
		/// </summary>
		private static object DefunCdr(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			if (arg == null)
				return null;
			Cons cons = arg as Cons;
			if (cons == null)
				Errors.BadArgumentType(L, arg);
			return cons.Cdr;
		}

		/// <summary>
		/// The int is cast to a 16-bit char, so (chr 65) gives "A" and codes above 65535 keep only
		/// their low 16 bits.
		/// </summary>
		private static object DefunChr(LispEngine L, Cons args)
		{
			int arg = 0;
			L.GetIntArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			string S = new string((char)arg, 1);
			return S;
		}

		/// <summary>
		/// Accepts either stream kind that OPEN returns, closes it and returns nil; any other value
		/// is a type error.
		/// </summary>
		private static object DefunClose(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			StreamWriter SW = arg as StreamWriter;
			if (SW != null)
			{
				SW.Close();
				return null;
			}

			StreamReader SR = arg as StreamReader;
			if (SR != null)
			{
				SR.Close();
				return null;
			}

			Errors.BadArgumentType(L, arg);
			return null;
		}

		/// <summary>
		/// Clauses are fetched unevaluated. In each clause the test is evaluated, and the first
		/// non-nil test ends the search and returns the value of the clause's single result
		/// expression, or the test value itself if the clause has none: (cond ((= 1 2) 'a) ((+ 1
		/// 2))) gives 3. A clause holds at most one result expression, and if no test is true the
		/// result is nil.
		/// </summary>
		internal static object DefunCond(LispEngine L, Cons args)
		{
			object arg = null;
			while (L.TryGetArg(ref args, ref arg, false))
			{//arg can be null
				Cons cons = arg as Cons;
				if (cons == null)
					Errors.SyntaxError(L);
				object test = null;
				L.GetArg(ref cons, ref test);//eval expr

				if (test != null)
				{
					object retVal = null;
					if (L.TryGetArg(ref cons, ref retVal))//eval expr
					{
						L.CheckArgSentinel(cons);
						return retVal;
					}
					return test;
				}
			}
			return null;
		}

		internal static object DefunCos(LispEngine L, Cons args)
		{
			double arg = 0;
			L.GetNumberArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			return Math.Cos(arg);
		}

		/// <summary>
		/// The name is taken unevaluated. The parameter list and body go to DefunLambda, the
		/// resulting function is bound to the name, and the symbol is returned.
		/// </summary>
		internal static object DefunDefun(LispEngine L, Cons args)
		{
			Symbol sym = null;
			L.GetSymbolArg(ref args, ref sym, false);

			L[sym.Name] = DefunLambda(L, args);

			return sym;
		}

		/// <summary>
		/// Shares EqualityHelper with EQUAL at zero tolerance, so two separately built lists with
		/// equal contents are EQ here.
		/// </summary>
		private static object DefunEq(LispEngine L, Cons args)
		{
			object arg1 = null;
			object arg2 = null;
			L.GetArg(ref args, ref arg1);
			L.GetArg(ref args, ref arg2);

			if (!EqualityHelper(L, arg1, arg2, 0))
				return null;
			return L.T;
		}

		/// <summary>
		/// The argument is evaluated once when fetched and its value is evaluated again by L.Eval,
		/// so (eval '(+ 1 2)) gives 3.
		/// </summary>
		private static object DefunEval(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			return L.Eval(arg);
		}

		/// <summary>
		/// Leaves the interpreter by throwing ExitException; QUIT delegates here.
		/// </summary>
		private static object DefunExit(LispEngine L, Cons args)
		{
			throw new ExitException();
		}

		private static object DefunExp(LispEngine L, Cons args)
		{
			double arg = 0;
			L.GetNumberArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			return Math.Exp(arg);
		}

		/// <summary>
		/// Widens an int or a double to double. Any other type is reported, and 0 is returned only
		/// if that report returns.
		/// </summary>
		private static double ObjectToNumber(LispEngine L, object o)
		{
			if (o is double)
				return (double)o;
			if (o is int)
				return (int)o;

			Errors.BadArgumentType(L, o);
			return 0;
		}

		/// <summary>
		/// Two ints keep an int result: Math.Pow is computed in double and then truncated, so (expt
		/// 2 10) is 1024 and (expt 2 -1) is 0. Any double operand gives the double power, so (expt
		/// 2 0.5) is about 1.414.
		/// </summary>
		private static object DefunExpt(LispEngine L, Cons args)
		{
			object arg1 = null;
			object arg2 = null;
			L.GetArg(ref args, ref arg1);
			L.GetArg(ref args, ref arg2);
			L.CheckArgSentinel(args);

			if (arg1 is int && arg2 is int)
			{
				int i1 = (int)arg1;
				int i2 = (int)arg2;
				return (int)Math.Pow(i1, i2);
			}

			double d1 = ObjectToNumber(L, arg1);
			double d2 = ObjectToNumber(L, arg2);

			return Math.Pow(d1, d2);
		}

		/// <summary>
		/// Truncates toward zero, so (fix -2.7) is -2.
		/// </summary>
		private static object DefunFix(LispEngine L, Cons args)
		{
			double d = 0;
			L.GetNumberArg(ref args, ref d);
			L.CheckArgSentinel(args);

			return (int)d;
		}

		private static object DefunFloat(LispEngine L, Cons args)
		{
			double d = 0;
			L.GetNumberArg(ref args, ref d);
			L.CheckArgSentinel(args);
            
			return (double)d;
		}

		/// <summary>
		/// Binds the unevaluated symbol to each element of the evaluated list in turn and evaluates
		/// every body expression for each element. Afterwards it restores the symbol's previous
		/// value, so the loop variable does not outlive the loop. Returns the last body value of
		/// the final pass; a nil list runs nothing and returns nil.
		/// </summary>
		private static object DefunForeach(LispEngine L, Cons args)
		{
			Symbol sym = null;
			L.GetSymbolArg(ref args, ref sym, false);
			object orig = L[sym.Name];

			object arg = null;
			object arglist = null;
			L.GetArg(ref args, ref arglist);
			if (arglist != null)
			{
				Cons list = arglist as Cons;
				if (list == null)
					Errors.BadArgumentType(L, arglist);

				// cons walks the body and is reset to args after each element, so the body runs
				// again from its start.
				Cons cons = args;
				while (list != null)
				{
					L[sym.Name] = list.Car;
					while (L.TryGetArg(ref cons, ref arg))//asignment fxns need the args to be enclosed
					{
					}
					cons = args;
					list = list.Cdr as Cons;
				}
			}
			//more than one arg very unusual
			L[sym.Name] = orig;
			return arg;
		}

		private static int euclid(int a, int b)
		{
			if (b == 0)
				return a;
			else
				return euclid(b, a % b);
		}

		/// <summary>
		/// Forces a .NET garbage collection and takes no arguments.
		/// </summary>
		private static object DefunGC(LispEngine L, Cons args)
		{
			L.CheckArgSentinel(args);
			GC.Collect();
			return null;
		}

		/// <summary>
		/// Both ints must be non-zero, and a zero is reported through DivisionByZero. For 12 and 18
		/// Euclid's loop goes 12%18=12 to (18,12), then 18%12=6 to (12,6), then 12%6=0 to (6,0), so
		/// the result is 6.
		/// </summary>
		private static object DefunGCD(LispEngine L, Cons args)
		{
			int arg1 = 0;
			int arg2 = 0;
			L.GetIntArg(ref args, ref arg1);
			L.GetIntArg(ref args, ref arg2);
			L.CheckArgSentinel(args);

			if (arg1 == 0 || arg2 == 0)
				Errors.DivisionByZero(L);

			while (arg2 != 0)
			{//while b != 0 loop
				int temp = arg1 % arg2;
				arg1 = arg2;
				arg2 = temp;
			}

			return arg1;
		}

		/// <summary>
		/// Builds a WinForms dialog Filter string with the description and pattern separated by
		/// '|': "txt" gives "TXT (*.txt)|*.txt", and a blank extension matches all files.
		/// </summary>
		private static string MakeFilter(string ext)
		{
			if (ext.Trim() == "")
				return "Any file (*.*)|*.*";
			else
				return string.Format("{0} (*.{1})|*.{1}", ext.ToUpper(), ext.ToLower());
		}

		/// <summary>
		/// Arguments are the title, the default path, the extension and flag bits. Bit 1 of the
		/// flags picks a save dialog and otherwise an open dialog is shown. Forward slashes in the
		/// path become backslashes before it is split into directory and file name. Returns the
		/// chosen full path, or nil when the dialog is cancelled.
		/// </summary>
		private static object DefunGetfiled(LispEngine L, Cons args)
		{
			string Title = null;
			string name = null;
			string ext = null;
			int mask = 0;

			L.GetStringArg(ref args, ref Title);
			L.GetStringArg(ref args, ref name);
			L.GetStringArg(ref args, ref ext);
			L.GetIntArg(ref args, ref mask);

			name = name.Replace('/', '\\');//unix vs dos

			if ((mask & 1) != 0)
			{//save file dialog
				SaveFileDialog dlg = new SaveFileDialog();
				dlg.DefaultExt = ext;
				dlg.FileName = Path.GetFileName(name);
				dlg.InitialDirectory = Path.GetDirectoryName(name);
				dlg.Filter = MakeFilter(ext);
				if (Title != "")
					dlg.Title = Title;
				if (dlg.ShowDialog() == DialogResult.OK)
					return dlg.FileName;
				else
					return null;
			}
			else
			{
				OpenFileDialog dlg = new OpenFileDialog();
				dlg.DefaultExt = ext;
				dlg.FileName = Path.GetFileName(name);
				dlg.InitialDirectory = Path.GetDirectoryName(name);
				// The full path replaces the bare name set above, so the open dialog receives
				// directory and name together.
				dlg.FileName = name;
				dlg.Title = Title;
				dlg.Filter = MakeFilter(ext);
				if (Title != "")
					dlg.Title = Title;
				if (dlg.ShowDialog() == DialogResult.OK)
					return dlg.FileName;
				else
					return null;
			}
		}

		/// <summary>
		/// The then-branch is fetched unevaluated and evaluated only when the test is non-nil. The
		/// else-branch is fetched through TryGetArg, which evaluates it, only when the test is nil.
		/// So exactly one branch runs, and a missing else-branch gives nil.
		/// </summary>
		private static object DefunIf(LispEngine L, Cons args)
		{
			object arg1 = null;
			object arg2 = null;
			L.GetArg(ref args, ref arg1);
			L.GetArg(ref args, ref arg2, false);
			if (arg1 != null)
			{
				return L.Eval(arg2);
			}
			else
			{
				object arg3 = null;
				L.TryGetArg(ref args, ref arg3);//either needs to be enclosed
				L.CheckArgSentinel(args);
				return arg3;
			}
		}

		internal static object DefunITOA(LispEngine L, Cons args)
		{
			int arg = 0;
			L.GetIntArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			return arg.ToString();
		}

		/// <summary>
		/// Builds a LispFunction from an unevaluated parameter list and keeps the remaining forms,
		/// also unevaluated, as its body. Names before '/' count as required arguments, while names
		/// after it are still stored in ArgNames but not counted: (lambda (a b / c) ...) gives
		/// ArgNames a, b, c with RequiredArguments 2. A nil parameter list leaves ArgNames null.
		/// </summary>
		internal static object DefunLambda(LispEngine L, Cons args)
		{
			LispFunction fxn = new LispFunction();
			object argList = null;
			L.GetArg(ref args, ref argList, false);//don't evaluate

			if(argList != null)
			{
				Cons cons = argList as Cons;
				if(cons == null)
					Errors.BadArgumentType(L, argList);

				Symbol sym = null;
				List<string> argNames = new List<string>();
				bool addArgs = true;
				while(L.TryGetSymbolArg(ref cons, ref sym, false))
				{
					//'/' char allows for variable number of args
					if(sym.Name == "/")
					{
						addArgs = false;
						// The '/' marker itself is not stored as a name.
						continue;
					}
					if(addArgs)
						fxn.RequiredArguments++;
					argNames.Add(sym.Name);
				}
				fxn.ArgNames = argNames.ToArray();
			}
			else
			{
				fxn.ArgNames = null;
			}

			fxn.Code = args;
			
			return fxn;
		}

		/// <summary>
		/// Follows cdrs while they are conses and returns the car of the final cell, so a dotted
		/// tail is ignored: (last '(1 2 . 3)) gives 2. nil gives nil.
		/// </summary>
		private static object DefunLast(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			if (arg == null)
				return null;
			Cons cons = arg as Cons;
			if (cons == null)
				Errors.BadArgumentType(L, arg);

			L.CheckArgSentinel(args);

			while (cons.Cdr is Cons)
				cons = cons.Cdr as Cons;
			if (cons == null)
				return null;
			return cons.Car;
		}

		/// <summary>
		/// Counts cells along the cdr chain without counting a dotted tail, so (length '(1 2 . 3))
		/// is 2; nil gives 0.
		/// </summary>
		private static object DefunLength(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			if (arg == null)
				return 0;
			L.CheckArgSentinel(args);

			Cons cons = arg as Cons;
			if (cons == null)
				Errors.BadArgumentType(L, arg);

			int retVal = 0;

			while (cons != null)
			{
				cons = cons.Cdr as Cons;
				retVal++;
			}
			return retVal;
		}

		/// <summary>
		/// Appends the value of each argument in order; no arguments give nil.
		/// </summary>
		private static object DefunList(LispEngine L, Cons args)
		{
			Cons origList = null;
			Cons lastCons = null;

			object o = null;
			while (L.TryGetArg(ref args, ref o))//eval args
			{
				LispEngine.GrowList(ref lastCons, ref origList, o);
			}
			return origList;
		}

		/// <summary>
		/// nil is the empty list, so it counts as a list.
		/// </summary>
		private static object DefunListp(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			if (arg is Cons || arg == null)
				return L.T;
			return null;
		}

		/// <summary>
		/// Reads the whole file and runs it through L.DoString, returning the value DoString
		/// yields. The optional second argument is fetched, and so evaluated, up front. If loading
		/// throws any exception, that value is passed to L.Eval and its result returned; without it
		/// the exception is rethrown. A missing file is reported inside the try block, so if that
		/// report throws it is handled the same way.
		/// </summary>
		private static object DefunLoad(LispEngine L, Cons args)
		{
			string filename = null;
			object errexp = null;
			L.GetStringArg(ref args, ref filename);
			bool bError = L.TryGetArg(ref args, ref errexp);
			L.CheckArgSentinel(args);

			try
			{
				if (!File.Exists(filename))
					Errors.IOError(L);
				string text = File.ReadAllText(filename);
				object retval = L.DoString(text);
				return retval;
			}
			catch (Exception e)
			{
				if (bError)
					return L.Eval(errexp);
				else
					throw e;
			}
		}

		/// <summary>
		/// Reads one number and then requires the argument list to end, so callers use it only for
		/// a final argument.
		/// </summary>
		private static double GetSingleNumberArg(LispEngine L, ref Cons args)
		{
			double retval = 0;
			L.GetNumberArg(ref args, ref retval);
			L.CheckArgSentinel(args);
			return retval;
		}

		/// <summary>
		/// Natural logarithm; zero and negative inputs are reported as errors.
		/// </summary>
		private static object DefunLog(LispEngine L, Cons args)
		{
			double arg = GetSingleNumberArg(L, ref args);
			if (arg <= 0)
				Errors.Error(L, "LOG Undefined for " + LispEngine.PrincString(arg));
			return Math.Log(arg);
		}

		/// <summary>
		/// Folds a bitwise AND over one or more ints: (logand 12 10) is 8.
		/// </summary>
		private static object DefunLogand(LispEngine L, Cons args)
		{
			int i1 = 0;
			int i2 = 0;
			L.GetIntArg(ref args, ref i1);
			while (L.TryGetIntArg(ref args, ref i2))
				i1 = i1 & i2;
			return i1;
		}

		/// <summary>
		/// (logior) gives 0, and otherwise all the ints are ORed together: (logior 12 3) is 15.
		/// </summary>
		private static object DefunLogior(LispEngine L, Cons args)
		{
			int i1 = 0;
			int i2 = 0;
			if (args == null) //was 0 args
				return 0;
			L.GetIntArg(ref args, ref i1);
			while (L.TryGetIntArg(ref args, ref i2))
				i1 = i1 | i2;
			return i1;
		}

		/// <summary>
		/// Each further int is a shift count. A positive count shifts left, and zero or negative
		/// shifts right arithmetically by its magnitude, so (lsh 1 4) is 16 and (lsh -8 -1) is -4.
		/// C# uses only the low 5 bits of an int shift count, so (lsh 1 32) is 1.
		/// </summary>
		private static object DefunLsh(LispEngine L, Cons args)
		{
			int i1 = 0;
			int i2 = 0;
			if (args == null) //was 0 args
				return 0;
			L.GetIntArg(ref args, ref i1);
			while (L.TryGetIntArg(ref args, ref i2))
			{
				if (i2 > 0)
					i1 <<= i2;
				else
					i1 >>= -i2;
			}
			return i1;
		}

		/// <summary>
		/// The first argument is the function and each later argument is a list; a nil list makes
		/// the result nil at once. On each pass a call form is built from the function and the next
		/// element of every list, the form is evaluated, and its value is appended. The loop ends
		/// when any list runs out, so lists of 3 and 2 elements produce two calls.
		/// </summary>
		private static object DefunMapcar(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);

			Cons origList = null;
			Cons lastNode = null; //of origList
			Cons curCons = null;
			Cons list = null;
			List<Cons> lps = new List<Cons>();

			object larg = null;
			while (L.TryGetArg(ref args, ref larg))
			{
				if (larg == null)
					return null;
				Cons cons = larg as Cons;
				if (cons == null)
					Errors.BadArgumentType(L, larg);
				lps.Add(cons);
			}

			while (true)
			{
				list = null;
				curCons = null;
				LispEngine.GrowList(ref curCons, ref list, arg);
				for (int i = 0; i < lps.Count; i++)
				{
					if (lps[i] == null)
						return origList;
					// Elements go through L.Eval before they become call arguments.
					LispEngine.GrowList(ref curCons, ref list, L.Eval(lps[i].Car)); //shouldn't get list of a single element unless it actually is one
					lps[i] = lps[i].Cdr as Cons; //bare list
				}
				object retval = L.Eval(list);
				LispEngine.GrowList(ref lastNode, ref origList, retval);
			}
		}

		/// <summary>
		/// Starts from negative infinity and records whether any operand was a double. All-int
		/// operands return an int, so (max 3 7) is 7 while (max 3 7.0) is 7.0. No arguments give 0.
		/// </summary>
		private static object DefunMax(LispEngine L, Cons args)
		{
			bool isInt = true;
			double d = double.NegativeInfinity;

			if (args == null)
				return 0;

			object o = null;
			while (L.TryGetArg(ref args, ref o))
			{
				if (o is double)
					isInt = false;
				double arg = ObjectToNumber(L, o);
				if (arg > d)
					d = arg;
			}
			if (isInt && d <= int.MaxValue)
				return (int)d;
			else
				return d;
		}

		/// <summary>
		/// Returns the tail that starts at the first element equal to arg, so (member 2 '(1 2 3))
		/// gives (2 3). Running off the end leaves cons null, which is returned as nil.
		/// </summary>
		private static object DefunMember(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			object list = null;
			L.GetArg(ref args, ref list);

			if (list == null)
				return null;
			Cons cons = list as Cons;
			if (cons == null)
				Errors.BadArgumentType(L, list);

			while (cons != null)
			{
				if (EqualityHelper(L, arg, cons.Car, 0))
					break;
				cons = cons.Cdr as Cons;
			}
			return cons;
		}

		/// <summary>
		/// Mirrors MAX from positive infinity: (min 3 7) is 3, (min 3.0 7) is 3.0, and no arguments
		/// give 0.
		/// </summary>
		private static object DefunMin(LispEngine L, Cons args)
		{
			bool isInt = true;
			double d = double.PositiveInfinity;

			if (args == null)
				return 0;

			object o = null;
			while (L.TryGetArg(ref args, ref o))
			{
				if (o is double)
					isInt = false;
				double arg = ObjectToNumber(L, o);
				if (arg < d)
					d = arg;
			}
			if (isInt && d >= int.MinValue)
				return (int)d;
			else
				return d;
		}

		private static object DefunMinusp(LispEngine L, Cons args)
		{
			double arg = 0;
			L.GetNumberArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			if (arg < 0)
				return L.T;
			return null;
		}

		private static object DefunNot(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);
			if (arg == null)
				return L.T;
			return null;
		}

		/// <summary>
		/// The index is zero-based, so (nth 1 '(a b c)) gives b. An index past the end gives nil,
		/// and a zero or negative index gives the first element because the loop does not run.
		/// </summary>
		private static object DefunNth(LispEngine L, Cons args)
		{
			if (args == null)
				return null;
			int i = 0;
			L.GetIntArg(ref args, ref i);
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			Cons cons = arg as Cons;
			if (cons == null)
				Errors.BadArgumentType(L, arg);

			for (int curIndex = 0; curIndex < i; curIndex++)
			{
				cons = cons.Cdr as Cons;
				if (cons == null)
					return null;
			}
			return cons.Car;
		}

		private static object DefunNull(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);
			if (arg == null)
				return L.T;
			return null;
		}

		private static object DefunNumberp(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);
			if (arg is int || arg is double)
				return L.T;
			return null;
		}

		/// <summary>
		/// The mode letter is case-insensitive. "r" returns a StreamReader, or nil if the file does
		/// not exist; "w" creates or truncates the file and "a" appends to it, each returning a
		/// StreamWriter. All three use Encoding.Default, and any other mode is reported as an
		/// error. The stream stays open until CLOSE.
		/// </summary>
		private static object DefunOpen(LispEngine L, Cons args)
		{
			string filename = null;
			string flags = null;
			L.GetStringArg(ref args, ref filename);
			L.GetStringArg(ref args, ref flags);
			L.CheckArgSentinel(args);
			flags = flags.ToUpper();

			if (flags == "R")
			{
				if (!File.Exists(filename))
					//(open "nofile" "r") == nil
					return null;
				return new StreamReader(filename, Encoding.Default);
			}
			else if (flags == "W")
			{
				//Can't be null - will create
				return new StreamWriter(filename, false, Encoding.Default);
			}
			else if (flags == "A")
			{
				return new StreamWriter(filename, true, Encoding.Default);
			}

			Errors.Error(L, "Invalid file open mode: " + flags);
			return null;
		}

		/// <summary>
		/// Returns T, not the argument's value, at the first non-nil argument without fetching the
		/// rest; all nil or no arguments give nil.
		/// </summary>
		private static object DefunOr(LispEngine L, Cons args)
		{
			object arg = null;
			while (L.TryGetArg(ref args, ref arg))
			{
				if (arg != null)
					return L.T;
			}
			return null;
		}

		/// <summary>
		/// Shared by PRINC, PRIN1, PRINT and WRITE-LINE. Princ and WriteLine format with
		/// PrincString and the other two with Prin1String; Print then adds a leading newline and a
		/// trailing space, and WriteLine a trailing newline. An optional second argument must be a
		/// StreamWriter and receives the text, otherwise it goes to L.WriteStdOut. Returns the
		/// printed value, and with no arguments nothing is written and nil is returned.
		/// </summary>
		private static object InternalPrint(LispEngine L, Cons args, PrintMode mode)
		{
			object arg = null, stream = null;
			string output;
			if (L.TryGetArg(ref args, ref arg))//these both eval their args
			{
				if (mode == PrintMode.Princ || mode == PrintMode.WriteLine)
					output = LispEngine.PrincString(arg);
				else
					output = LispEngine.Prin1String(arg);
				if (mode == PrintMode.Print)
					output = "\n" + output + " ";
				else if (mode == PrintMode.WriteLine)
					output += "\n";
				if (L.TryGetArg(ref args, ref stream))
				{
					L.CheckArgSentinel(args);
					StreamWriter sw = stream as StreamWriter;
					if (sw == null)
						Errors.BadArgumentType(L, stream);
					sw.Write(output);
				}
				else
				{
					L.WriteStdOut(output);
				}
			}

			return arg;
		}

		internal static object DefunPrin1(LispEngine L, Cons args)
		{
			return InternalPrint(L, args, PrintMode.Prin1);
		}

		internal static object DefunPrinc(LispEngine L, Cons args)
		{
			return InternalPrint(L, args, PrintMode.Princ);
		}

		internal static object DefunPrint(LispEngine L, Cons args)
		{
			return InternalPrint(L, args, PrintMode.Print);
		}

		/// <summary>
		/// Evaluation happens inside TryGetArg, so the empty loop body is enough.
		/// </summary>
		private static object DefunProgn(LispEngine L, Cons args)
		{
			object arg = null;
			while (L.TryGetArg(ref args, ref arg))//eval args
			{
			}
			//return last one that was evaluated or nil
			return arg;
		}

		private static object DefunQuit(LispEngine L, Cons args)
		{
			return DefunExit(L, args);
		}

		/// <summary>
		/// Returns its single argument without evaluating it.
		/// </summary>
		private static object DefunQuote(LispEngine L, Cons args)
		{
			object retval = null;
			L.GetArg(ref args, ref retval, false);//do not evaluate
			L.CheckArgSentinel(args);

			return retval;
		}

		/// <summary>
		/// Parses the string with a new Scanner and returns the parsed object without evaluating
		/// it.
		/// </summary>
		private static object DefunRead(LispEngine L, Cons args)
		{
			string str = null;
			L.GetStringArg(ref args, ref str);
			L.CheckArgSentinel(args);

			Scanner sr = new Scanner();
			object retval = sr.Read(str);
			return retval;
		}

		/// <summary>
		/// Returns the code of the next character, or nil at end of stream, where StreamReader.Read
		/// gives -1. The stream argument is required.
		/// </summary>
		private static object DefunReadChar(LispEngine L, Cons args)
		{
			object streamArg = null;
			L.GetArg(ref args, ref streamArg);//eval args
			L.CheckArgSentinel(args);

			StreamReader reader = streamArg as StreamReader;
			if (reader == null)
				Errors.BadArgumentType(L, streamArg);
			int i = reader.Read();
			if (i < 0)
				return null;
			return i;
		}

		/// <summary>
		/// StreamReader.ReadLine returns null at end of stream, and that null is nil.
		/// </summary>
		private static object DefunReadLine(LispEngine L, Cons args)
		{
			object streamArg = null;
			L.GetArg(ref args, ref streamArg);//eval args
			L.CheckArgSentinel(args);

			StreamReader reader = streamArg as StreamReader;
			if (reader == null)
				Errors.BadArgumentType(L, streamArg);
			return reader.ReadLine();
		}

		/// <summary>
		/// Folds the C# remainder over the operands: (rem 20 7 4) is (20 % 7) % 4 = 6 % 4 = 2. The
		/// result takes the dividend's sign, and any double operand gives a double, so (rem 7.5 2)
		/// is 1.5. No arguments give 0.
		/// </summary>
		private static object DefunRem(LispEngine L, Cons args)
		{
			bool isInt = true;
			double d = 0;

			if (args == null)
				return 0;

			object arg = null;
			L.GetArg(ref args, ref arg);
			if (arg is int)
				d = (int)arg;
			else if (arg is double)
			{
				d = (double)arg;
				isInt = false;
			}

			while (L.TryGetArg(ref args, ref arg))
			{
				double temp = 0;
				if (arg is int)
					temp = (int)arg;
				else if (arg is double)
				{
					temp = (double)arg;
					isInt = false;
				}
				d = d % temp;
			}

			if (isInt)
				return (int)d;
			else
				return d;
		}

		/// <summary>
		/// Runs the body count times, rewalking it from the start through tmp on each pass so args
		/// itself is kept. Returns the last body value; a count of zero or less, or no body, gives
		/// nil.
		/// </summary>
		internal static object DefunRepeat(LispEngine L, Cons args)
		{
			int i = 0;
			object arg = null;

			L.GetIntArg(ref args, ref i);
            
            if (args != null) {
                Cons cons = args;
                while (i-- > 0) {
                    Cons tmp = cons;
                    while (L.TryGetArg(ref tmp, ref arg));
                }
            }
			return arg;
		}

		/// <summary>
		/// Prepends each element to a new list, so the result shares no cells with the input and a
		/// dotted tail is dropped.
		/// </summary>
		private static object DefunReverse(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			Cons origList = null;
			Cons cons = arg as Cons;
			if (cons == null && arg != null)
				Errors.BadArgumentType(L, arg);

			while (cons != null)
			{
				origList = new Cons(cons.Car, origList);//um, car could be null and whatever, but that would be a bad list
				cons = cons.Cdr as Cons;
			}

			return origList;
		}

		/// <summary>
		/// Like SETQ, except that each symbol position is evaluated, so (set 'a 1) binds A. Pairs
		/// can repeat, and the last value is returned.
		/// </summary>
		internal static object DefunSet(LispEngine L, Cons args)
		{
			Symbol symbol = null;
			object arg = null;
			L.GetSymbolArg(ref args, ref symbol);
			L.GetArg(ref args, ref arg);//already evaled
			L[symbol.Name] = arg;
			while (L.TryGetSymbolArg(ref args, ref symbol))
			{
				L.GetArg(ref args, ref arg);//already evaled
				L[symbol.Name] = arg;
			}
			return arg;
		}

		/// <summary>
		/// Symbols are taken unevaluated. Every symbol/value pair is handled, and the last
		/// assigned value is returned.
		/// </summary>
		internal static object DefunSetq(LispEngine L, Cons args)
		{
			Symbol symbol = null;
			object arg = null;
			L.GetSymbolArg(ref args, ref symbol, false);
			L.GetArg(ref args, ref arg);//already evaled
			L[symbol.Name] = arg;
			while (L.TryGetSymbolArg(ref args, ref symbol, false))
			{
				L.GetArg(ref args, ref arg);//already evaled
				L[symbol.Name] = arg;
			}
			return arg;
		}

		internal static object DefunSin(LispEngine L, Cons args)
		{
			double arg = GetSingleNumberArg(L, ref args);

			return Math.Sin(arg);
		}

		/// <summary>
		/// A negative input is reported as an error.
		/// </summary>
		internal static object DefunSqrt(LispEngine L, Cons args)
		{
			double arg = GetSingleNumberArg(L, ref args);

			if (arg < 0)
				Errors.Error(L, "SQRT => negative number");

			return Math.Sqrt(arg);
		}

		/// <summary>
		/// A non-nil second argument selects lower case and otherwise upper case; ToLower and
		/// ToUpper follow the current culture.
		/// </summary>
		internal static object DefunStrcase(LispEngine L, Cons args)
		{
			string str = null;
			object arg = null;
			L.GetStringArg(ref args, ref str);
			L.TryGetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			if (arg != null)
				return str.ToLower();
			return str.ToUpper();
		}

		/// <summary>
		/// Concatenates every string argument, and no arguments give "".
		/// </summary>
		private static object DefunStrcat(LispEngine L, Cons args)
		{
			StringBuilder sb = new StringBuilder();
			string str = null;
			while (L.TryGetStringArg(ref args, ref str))
			{
				sb.Append(str);
			}
			return sb.ToString();
		}

		private static object DefunStrlen(LispEngine L, Cons args)
		{
			string str = null;
			L.GetStringArg(ref args, ref str);
			L.CheckArgSentinel(args);

			return str.Length;
		}

		/// <summary>
		/// Builds a new list in which each top-level element equal to olditem is replaced by
		/// newitem: (subst 'x 'b '(a b c)) gives (a x c). Elements inside nested lists are not
		/// replaced.
		/// </summary>
		private static object DefunSubst(LispEngine L, Cons args)
		{
			object newitem = null;
			object olditem = null;
			object list = null;
			L.GetArg(ref args, ref newitem);
			L.GetArg(ref args, ref olditem);
			L.GetArg(ref args, ref list);
			L.CheckArgSentinel(args);

			Cons cons = list as Cons;
			if (cons == null && list != null)
				Errors.BadArgumentType(L, list);
			Cons origList = null;
			Cons lastNode = null;
			while (cons != null)
			{
				if (EqualityHelper(L, cons.Car, olditem, 0))
					LispEngine.GrowList(ref lastNode, ref origList, newitem);
				else
					LispEngine.GrowList(ref lastNode, ref origList, cons.Car);
				cons = cons.Cdr as Cons;
			}
			return origList;
		}

		/// <summary>
		/// Start is 1-based and converted to 0-based, and a length that would run past the end is
		/// clipped. (substr "HELLO" 2 3) has start 1 and 1+3 &lt; 5, so it gives "ELL". (substr
		/// "HELLO" 4 10) has start 3 with len clipped to 2, so it gives "LO". A start past the end
		/// gives "", and a start below 1 is reported as an error.
		/// </summary>
		private static object DefunSubstr(LispEngine L, Cons args)
		{
			string str = null;
			int start = 0;
			int len = 0;
			L.GetStringArg(ref args, ref str);
			L.GetIntArg(ref args, ref start);
			bool got_len = L.TryGetIntArg(ref args, ref len);
			L.CheckArgSentinel(args);

			//containing know what they want, just adjust to common standards
			start--;

			if (start > str.Length)
				return "";
			if (start + len >= str.Length)
				len = str.Length - start;
			if (start < 0)
				Errors.Error(L, "SUBSTR => invalid start: " + (start + 1).ToString());
			if (len < 0)
				Errors.Error(L, "SUBSTR => invalid length: " + (len).ToString());

			if (got_len)
			{
				return str.Substring(start, len);
			}
			else
			{
				return str.Substring(start);
			}
		}

		private static object DefunTan(LispEngine L, Cons args)
		{
			double arg = GetSingleNumberArg(L, ref args);

			return Math.Tan(arg);
		}

		/// <summary>
		/// Returns the name that LispEngine.TypeString gives for the value's type.
		/// </summary>
		private static object DefunType(LispEngine L, Cons args)
		{
			object arg = null;
			L.GetArg(ref args, ref arg);
			L.CheckArgSentinel(args);

			return LispEngine.TypeString(arg);
		}

		private static object DefunVer(LispEngine L, Cons args)
		{
			return "ILISP 1.0";
		}

		/// <summary>
		/// Replaces every occurrence of old with n except where old is preceded by a backtick.
		/// Escaped occurrences are first swapped for a marker string, the rest are replaced, and
		/// the marker is turned back into the backtick form.
		/// </summary>
		private static string WCMatchReplace(string orig, string old, string n)
		{
			string retval = orig.Replace("`" + old, "¤¤¤£££");
			retval = retval.Replace(old, n);
			return retval.Replace("¤¤¤£££", "`" + old);
		}

		/// <summary>
		/// Converts a wildcard pattern into anchored regular expressions. Commas separate
		/// alternatives, and a backtick-escaped comma is protected by a marker so it survives the
		/// split as a literal comma. The string matches if any alternative matches all of it:
		/// (wcmatch "A12" "B*,A##") tests ^B.*$ and then ^A[\d][\d]$, and gives T. Characters other
		/// than the wildcards reach Regex unchanged.
		/// </summary>
		private static object DefunWCMatch(LispEngine L, Cons args)
		{
			string str = null;
			string pattern = null;
			L.GetStringArg(ref args, ref str);
			L.GetStringArg(ref args, ref pattern);

			pattern = pattern.Replace("`,", "£££###!!!¤¤¤");
			string[] patterns = pattern.Split(',');
			for (int i = 0; i < patterns.Length; i++)
			{
				patterns[i] = patterns[i].Replace("£££###!!!¤¤¤", ",");
				//* and ?
				patterns[i] = WCMatchReplace(patterns[i], "*", ".*");
				// None of these outputs contains a wildcard character handled after it, so no
				// output is replaced again.
				patterns[i] = WCMatchReplace(patterns[i], "?", ".");
				patterns[i] = WCMatchReplace(patterns[i], "#", @"[\d]");
				Regex rx = new Regex("^" + patterns[i] + "$");
				if (rx.IsMatch(str))
					return L.T;
			}
			return null;
		}

		/// <summary>
		/// The test is kept unevaluated and evaluated before every pass, and the body is rewalked
		/// from origArgs each time. Returns the last body value of the final pass, or nil if the
		/// body never ran.
		/// </summary>
		private static object DefunWhile(LispEngine L, Cons args)
		{
			object test = null;
			L.GetArg(ref args, ref test, false);//don't eval, we do that as well

			Cons origArgs = args;
			object arg = null;
			while (L.Eval(test) != null)
			{
				while (L.TryGetArg(ref args, ref arg))
				{
				}
				args = origArgs;
			}
			return arg;
		}

		/// <summary>
		/// Writes the int as one 16-bit char to the given StreamWriter, or to standard output when
		/// none is given, and returns the code.
		/// </summary>
		private static object DefunWriteChar(LispEngine L, Cons args)
		{
			int ch = 0;
			object streamArg = null;
			L.GetIntArg(ref args, ref ch);
			if (L.TryGetArg(ref args, ref streamArg))//TryGet evals
			{
				L.CheckArgSentinel(args);
				StreamWriter sw = streamArg as StreamWriter;
				if (sw == null)
					Errors.BadArgumentType(L, streamArg);
				sw.Write((char)ch);
			}
			else
			{
				string str = new string((char)ch, 1);
				L.WriteStdOut(str);
			}
			return ch;
		}

		private static object DefunWriteLine(LispEngine L, Cons args)
		{
			return InternalPrint(L, args, PrintMode.WriteLine);
		}

		/// <summary>
		/// Any value whose magnitude is below 1e-20 counts as zero, so (zerop 0) and (zerop 1e-21)
		/// are both T.
		/// </summary>
		private static object DefunZerop(LispEngine L, Cons args)
		{
			double i = GetSingleNumberArg(L, ref args);

			if (Math.Abs(i) < 0.00000000000000000001)
				return L.T;
			else
				return null;
		}
		#endregion
	}
}

/*
 * Tests an embedded Lisp engine through its string entry point DoString, which returns the value
 * of the last form read. Each test builds its own LispEngine, so variables and definitions set in
 * one test never reach another. The tests cover arithmetic and list functions, user functions with
 * local variables, host callbacks registered by Defun that walk their argument cursor, variables
 * shared through the engine's indexer, the output callback, file I/O and load, and error reporting
 * with the *error* hook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DORROTRA.ILISP;
using Xunit;

namespace ILISP.Tests
{
    public class LispEngineTests
    {
        /// <summary>
        /// Prints a value in read-back form: symbols come out upper-cased (c read as C) and strings
        /// keep their quotes.
        /// </summary>
        static string Show(object o) => LispEngine.Prin1String(o);

        [Fact]
        public void EvaluatesTextToValues()
        {
            LispEngine L = new LispEngine();
            Assert.Equal(7, L.DoString("(+ 1 (* 2 3))"));
            // Integer operands divide with truncation, 7 / 2 giving 3, while one real operand
            // gives 3.5.
            Assert.Equal(3, L.DoString("(/ 7 2)"));
            Assert.Equal(3.5, L.DoString("(/ 7 2.0)"));
            // False comes back as null; true comes back as the symbol T.
            Assert.Null(L.DoString("(< 2 1)"));
            Assert.Equal("T", Show(L.DoString("(<= 1 1)")));
            Assert.Equal("(2 4 6)", Show(L.DoString("(mapcar '(lambda (x) (* x 2)) '(1 2 3))")));
            Assert.Equal("C", Show(L.DoString("(nth 2 (reverse '(c b a)))")));
            // substr counts from 1, so (substr "hello" 2 3) is "ell", and itoa 42 appends "42".
            Assert.Equal("\"ell42\"", Show(L.DoString("(strcat (substr \"hello\" 2 3) (itoa 42))")));
            Assert.Equal(12.5, L.DoString("(atof \"12.5\")"));
            Assert.Equal(17, L.DoString("(atoi \"17\")"));
            // setq assigns pairs in turn, and DoString yields only the last form's value, the
            // list.
            Assert.Equal("(1 2 3)", Show(L.DoString("(setq a 1 b 2 c 3) (list a b c)")));
            Assert.Equal("(4 5 6)", Show(L.DoString("(set 'a 4 'b 5 'c 6) (list a b c)")));
            // An odd number of setq arguments leaves the last name without a value and throws.
            Assert.Equal("Too few arguments", Assert.Throws<Exception>(() => L.DoString("(setq a 1 b)")).Message);
            // nil is the empty list; a dotted tail ends a list; `, is a literal comma in a pattern
            Assert.Null(L.DoString("(reverse nil)"));
            Assert.Equal(1, L.DoString("(last (cons 1 2))"));
            Assert.Equal("T", Show(L.DoString("(wcmatch \"a,b\" \"a`,b\")")));
            // lists built apart are equal by their elements
            Assert.Equal("(T ((B) 2) ((1 2) 3) (A 0 B))", Show(L.DoString("(list (equal (list 1 \"x\") '(1 \"x\")) (assoc (list 'b) '((a 1) ((b) 2))) (member (list 1 2) '(0 (1 2) 3)) (subst 0 (list 1) '(a (1) b)))")));
        }

        [Fact]
        public void DefinesAndCallsFunctionsWithLocals()
        {
            LispEngine L = new LispEngine();
            L.DoString("(setq y 99)");
            // Names after the slash are locals of sq, so its y shadows the global one; the indexer
            // reaches variables by their upper-cased name.
            Assert.Equal(25, L.DoString("(defun sq (x / y) (setq y (* x x)) y) (sq 5)"));
            // the local y is restored after the call
            Assert.Equal(99, L["Y"]);
            // an error in the body restores the locals too
            Assert.Throws<Exception>(() => L.DoString("(defun bad (x / y) (setq y 1) (/ x 0)) (bad 2)"));
            Assert.Equal(99, L["Y"]);
            Assert.Equal(7, L.DoString("((lambda (a b) (+ a b)) 3 4)"));
            Assert.Equal(6, L.DoString("(defun fact (n) (if (<= n 1) 1 (* n (fact (- n 1))))) (fact 3)"));
        }

        [Fact]
        public void HostFunctionReadsItsArguments()
        {
            LispEngine L = new LispEngine();
            L.Defun("sum-all", (eng, c) =>
            {
                double total = 0;
                object o = null;
                // TryGetArg advances the cursor c and returns false at the end; arguments arrive
                // evaluated, so 1, (+ 2 3) and 0.5 sum to 6.5.
                while (eng.TryGetArg(ref c, ref o))
                    total += Convert.ToDouble(o);
                return total;
            });
            L.Defun("name-of", (eng, c) =>
            {
                Symbol s = null;
                eng.GetSymbolArg(ref c, ref s);
                // Throws if arguments remain after the symbol, which makes the two-argument call
                // fail.
                eng.CheckArgSentinel(c);
                return s.Name;
            });
            Assert.Equal(6.5, L.DoString("(SUM-ALL 1 (+ 2 3) 0.5)"));
            L.DoString("(setq v 'abc)");
            Assert.Equal("ABC", L.DoString("(name-of v)"));
            Assert.Throws<Exception>(() => L.DoString("(name-of v v)"));
        }

        [Fact]
        public void ExchangesVariablesAndOutputWithTheHost()
        {
            LispEngine L = new LispEngine();
            string printed = "";
            // princ hands its text to this callback, strings without quotes, so the pieces join to
            // w=4.
            L.StdOutCallback = s => printed += s;
            L["WIDTH"] = 4;
            Assert.Equal(8, L.DoString("(setq area (* width 2))"));
            Assert.Equal(8, L["AREA"]);
            L.DoString("(princ \"w=\") (princ width)");
            Assert.Equal("w=4", printed);
        }

        [Fact]
        public void ScriptsFiles()
        {
            // A unique temporary folder, removed in finally even when an assert fails.
            string dir = Path.Combine(Path.GetTempPath(), "ilisp" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Forward slashes keep backslashes out of the Lisp string literals the path is
                // pasted into.
                string data = Path.Combine(dir, "data.txt").Replace('\\', '/');
                string script = Path.Combine(dir, "script.lsp");
                LispEngine L = new LispEngine();
                L.DoString("(setq f (open \"" + data + "\" \"w\")) (write-line \"first\" f) (write-line \"second\" f) (close f)");
                Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(data));
                Assert.Equal("\"second\"", Show(L.DoString("(progn (setq f (open \"" + data + "\" \"r\")) (read-line f) (setq s (read-line f)) (close f) s)")));
                // Opening a missing file for reading yields nil instead of throwing.
                Assert.Null(L.DoString("(open \"" + data + ".none\" \"r\")"));
                File.WriteAllText(script, "(defun twice (x) (* 2 x))\n(twice 21)\n");
                Assert.Equal(42, L.DoString("(load \"" + script.Replace('\\', '/') + "\")"));
                // With a second argument, load returns that value when the file is missing.
                Assert.Equal("\"missing\"", Show(L.DoString("(load \"" + dir + "/none.lsp\" \"missing\")")));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void ErrorsRaiseAndCallTheErrorHook()
        {
            LispEngine L = new LispEngine();
            Assert.Contains("FOO", Assert.Throws<Exception>(() => L.DoString("(foo 1)")).Message);
            Assert.Equal("Too few arguments", Assert.Throws<Exception>(() => L.DoString("(car)")).Message);
            Assert.Contains("parenthesis", Assert.Throws<Exception>(() => L.DoString("(+ 1 2")).Message);
            // The hook gets the message, but the original error still reaches the caller.
            L.DoString("(setq *error* (lambda (msg) (setq seen msg)))");
            Assert.Throws<Exception>(() => L.DoString("(/ 1 0)"));
            Assert.Equal("Division by zero", L["SEEN"]);
            // an error inside the hook reaches the caller instead of calling the hook again
            L.DoString("(setq *error* (lambda (msg) (car 1)))");
            // The hook's own failure, from (car 1), replaces the division error in the exception.
            Assert.StartsWith("Bad argument type", Assert.Throws<Exception>(() => L.DoString("(/ 1 0)")).Message);
        }
    }
}

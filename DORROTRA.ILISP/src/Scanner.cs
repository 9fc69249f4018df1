/*
 * Turns source text into Lisp data: ints, doubles, strings, upper-cased Symbols, null for NIL, and
 * Cons lists. Scan reads a sequence of top-level parenthesised lists, while Read reads a single
 * datum of any kind. One instance keeps one cursor (source, readpos, line), which each entry
 * method resets.
 */
namespace DORROTRA.ILISP {
    using System;
    using System.Text;
    using System.Globalization;
    using System.Reflection;
    using System.Collections.Generic;

    public class Scanner {

        private string source;
        private int readpos;
        private int line;

        /// <summary>
        /// Skips whitespace and ';' comments up to the end of the line, counting newlines for error
        /// messages; the newline that ends a comment is counted on the next pass.
        /// </summary>
        private void SkipWhities () {
             while (true) {
                char c = CurrentChar;
                if (c == '\n') line++;
                if (Char.IsWhiteSpace(c)) {
                     readpos++;
                     continue;
                }
                if (c == ';') {
                    while (CurrentChar!= '\n' && CurrentChar!='\0')
                        readpos++;
                } else  break;
             }
        }

        /// <summary>
        /// Reading past the end gives '\0', which every loop treats as end of input, so a literal
        /// NUL in the source also ends it.
        /// </summary>
        private char CurrentChar { get { return source.Length <= readpos ? '\0' : source[readpos];} }

        /// <summary>
        /// Entered with readpos on the opening quote. n, t, r and e are the recognised escapes, and
        /// any other escaped character is kept as it is, so \" and \\ give " and \, matching the
        /// escaping done by prin1.
        /// </summary>
        private string ScanString () {
            readpos++; 
            char c = CurrentChar;
            StringBuilder sb = new StringBuilder();
            while (c != '"') {
                if (c == '\0') throw new Exception ("Unterminated string");
                if (c == '\\') {
                    readpos++;
                    c = CurrentChar;
                    if (c == '\0') throw new Exception ("Unterminated string");
                    switch (c) {
                        case 'n' : c = '\n'; break;
                        case 't' : c = '\t'; break;
                        case 'r' : c = '\r'; break;
                        case 'e' : c = '\x1b'; break; // ESC
                        default :;  break;
                    }
                }
                sb.Append(c); readpos++; c = CurrentChar;
            }                
            readpos++; return sb.ToString();
        }


        private object ScanAtom () {   // upper
            StringBuilder sb = new StringBuilder(); char c = CurrentChar; 
            
            if (c=='"') return ScanString();

            // 'x is read as (QUOTE x).
            if (c=='\'') {
                readpos++;
                Cons cons = new Cons ( new Symbol("QUOTE"), 
                                      new Cons (ScanAtom()));
                return cons;
            }

            if (c=='(') {
                object lst;
                ScanSingleList (out lst);
                return lst;
            }

            // A token runs until whitespace, a parenthesis or end of input, so a quote or ';'
            // inside it becomes part of the token.
            while (!Char.IsWhiteSpace(c) && c!='\0' && c!='(' && c!=')') {
                sb.Append(c); readpos++; c = CurrentChar;
            }

            string str = sb.ToString();
            int ival;
            double rval;

            // Int is tried before double: "42" gives 42, while "4.2", "1e3" and "3000000000" (too
            // big for an int) give doubles.
            if (Int32.TryParse(str, out ival)) 
                return ival;
            if (Double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out rval))
                return rval;
            // Symbols are upper-cased so that foo and FOO are the same symbol, and NIL reads as
            // null.
            string sym = str.ToUpper();
            if (sym == "NIL") 
                return null; 
            else 
                return new Symbol(sym);
        }

        /// <summary>
        /// Returns false only when end of input is reached before another list starts; anything
        /// else at top level must begin with '('. An empty () yields null.
        /// </summary>
        private bool ScanSingleList (out object res) {
    
            SkipWhities();
            char c = CurrentChar;
            if (c=='\0') {
                res = null;
                return false;
            }            
    
            if (c!='(') throw new Exception ("Start parenthesis expected");
            readpos++;

            Cons head = null, cur = null;
            while (true) {
                SkipWhities();
                c = CurrentChar;
                if (c=='(') {
                    object ret; 
                    ScanSingleList(out ret);
                    LispEngine.GrowList(ref cur, ref head, ret);
                    continue;
                }
                if (c==')') {
                    readpos++;
                    res=head; 
                    return true;
                }
                if(c=='\0') throw new Exception ("Missing end parenthesis at line:"+line.ToString());
                LispEngine.GrowList(ref cur, ref head, ScanAtom());
            }
        }

        /// <summary>
        /// Does not reset line, so error line numbers refer to the last Scan.
        /// </summary>
        public object Read (string str) {
            source = str;
            readpos = 0;
            SkipWhities();
            return ScanAtom();
        }

        /// <summary>
        /// For example, "(a) (b 1)" gives two entries, (A) and (B 1).
        /// </summary>
        public List<object> Scan (string source) {
            this.source = source;
            readpos = 0;
            line = 1;
            List<object> r = new List<object>();
            object val;
            while (ScanSingleList(out val)) r.Add(val);
            return r;
        }
    }
}

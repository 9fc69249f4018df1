/*
 * Splits PostScript source, read one character at a time from an ITokenizable, into objects:
 * names, numbers, strings, hex strings, procedures and dictionary brackets. ReadObject resets
 * state and calls Token, which skips whitespace and comments and dispatches on the first character
 * to a specialised reader. Names and numbers gather characters in one shared buffer, which
 * ReadObject and ReadProcedure clear before each token. Procedures are built by calling Token
 * recursively until the matching closing brace, and procbalance counts open braces so a stray one
 * is rejected. End of input yields a null object, and a %%EOF comment throws Quit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PSN
{
    public class Tokenizer
    {
        /// <summary>
        /// Scratch space for the characters of the token being read; ReadName appends to it without
        /// clearing it first.
        /// </summary>
        List<char> buffer = new List<char>();

        /// <summary>
        /// Count of '{' seen without a matching '}' since ReadObject started; a '}' while it is
        /// zero is a syntax error.
        /// </summary>
        int procbalance = 0;
        /// <summary>
        /// Returns one object, or null when the source is already at end of input; any procedure
        /// the token opens is read completely before this returns.
        /// </summary>
        public TAny ReadObject(ExecutionContext ps, ITokenizable src)
        {
            procbalance = 0;
            buffer.Clear();
            TAny t;
            Token(ps, src, out t);
            return t;
        }

        #region Token scanning
        char[] BufferString
        {
            get
            {
                char[] data = new char[buffer.Count];
                buffer.CopyTo(data);
                return data;
            }
        }

        /// <summary>
        /// Called after the first '/' is consumed. A second '/' marks an immediately evaluated
        /// name: //name is replaced now by the result of ps.ResolveIdentifier, while /name yields a
        /// literal name.
        /// </summary>
        TokenizerResult ReadLiteral(ExecutionContext ps, ITokenizable src, out TAny res)
        {
            // Check for immediate evaluation
            int ch = src.PeekChar();
            bool imm = false;
            if (ch == '/')
            {
                imm = true;
                src.ReadChar();
            }

            // Read the subsequent name            
            TokenizerResult type = ReadName(src, out res);
            if (!imm)
            {
                res.Literal = true;
                return type;
            }
            else
            {
                // Evaluate the name as an identifier
                res = ps.ResolveIdentifier(res);
                return TokenizerResult.IMMEDIATE;
            }
        }

        /// <summary>
        /// Collects printable characters from 33 to 126 into the buffer. Delimiters end the name
        /// and are left unread for Token, while one terminating whitespace or NUL character is
        /// consumed, and a ')' here is a syntax error. Any other character also ends the name and
        /// is consumed only if nothing was collected, so the scan still moves forward, leaving an
        /// empty name in that case.
        /// </summary>
        TokenizerResult ReadName(ITokenizable src, out TAny res)
        {
            bool done = false;
            while (!done)
            {
                int p = src.PeekChar();
                switch (p)
                {
                    case -1:
                    case '%':
                    case '[':
                    case ']':
                    case '{':
                    case '}':
                    case '<':
                    case '>':
                    case '/':
                    case '(':
                        done = true;
                        break;
                    case ')':
                        throw new Stop(PostScriptError.syntaxerror, "unexpected end of input or unmatched ) or }");
                    case 0:
                    case 8:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case (char)32:
                        src.ReadChar();
                        done = true;
                        break;
                    default:
                        if (p > (char) 32 && p < 127)
                            buffer.Add((char)src.ReadChar());
                        else
                        {
                            if (buffer.Count == 0)
                                src.ReadChar();
                            done = true;
                        }
                        break;
                }
            }
            res = new TName(new string(BufferString), false);
            return TokenizerResult.NAME;
        }

        /// <summary>
        /// Called after a backslash inside a string. Named escapes become control characters, and
        /// any other character, including a backslash or either parenthesis, is added as itself.
        /// </summary>
        void ReadEscapeSequence(ExecutionContext ps, ITokenizable src)
        {
            int ch = src.ReadChar();
            int val;
            switch (ch)
            {
                case 'n':
                    buffer.Add('\n');
                    break;
                case 't':
                    buffer.Add('\t');
                    break;
                case 'r':
                    buffer.Add('\r');
                    break;
                case 'f':
                    buffer.Add('\f');
                    break;
                case 'b':
                    buffer.Add((char)8);
                    break;
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                    // Read octal numbers
                    val = 0;
                    // Up to three octal digits are read, stopping at the first non-octal one, and
                    // the value is reduced modulo 256: \101 gives 65, and \777 gives 511 % 256 =
                    // 255.
                    val = val * 8 + (ch - '0');
                    ch = src.PeekChar();
                    if (ch >= '0' && ch <= '7')
                    {
                        val = val * 8 + (ch - '0');
                        src.ReadChar();
                        ch = src.PeekChar();
                        if (ch >= '0' && ch <= '7')
                        {
                            val = val * 8 + (ch - '0');
                            src.ReadChar();
                        }
                    }
                    buffer.Add((char)(val % 256));
                    break;
                default:
                    buffer.Add((char)ch);
                    break;
            }
        }

        /// <summary>
        /// Called after '(' is consumed; level counts nested parentheses, so (a(b)c) yields a(b)c,
        /// with the final ')' taking level to -1 and being left out. Carriage returns are dropped,
        /// escapes are decoded, and end of input before the closing ')' is a syntax error.
        /// </summary>
        TokenizerResult ReadString(ExecutionContext ps, ITokenizable src, out TAny res)
        {
            int level = 0;
            buffer.Clear();
            do
            {
                int ch = src.ReadChar();
                if (ch < 0)
                    throw new Stop(PostScriptError.syntaxerror, "unexpected end of input or unmatched ) or }");
                else if (ch == ')')
                    level--;
                else if (ch == '(')
                    level++;
                else if (ch == '\\')
                {
                    ReadEscapeSequence(ps, src);
                    continue;
                }
                else if (ch == '\r')
                    continue;

                if (level >= 0)
                    buffer.Add((char)ch);
            } while (level >= 0);

            char[] data = BufferString;
            res = new TString(ps.CurrentMemory, data, true);
            // One whitespace character after the closing ')' is consumed along with the string.
            int p = src.PeekChar();
            if(p >= 0 && char.IsWhiteSpace((char)p))                
                src.ReadChar();
            return TokenizerResult.STRING;
        }

        /// <summary>
        /// Accepts base#digits with a decimal base from 2 to 36, as in 16#FF; the digits after '#'
        /// are converted by Utilities.StringToIntBase, and a missing base or '#' returns false.
        /// </summary>
        bool ParseRadix(string radstr, out int res)
        {
            string baseintstr = "";
            int radpos = 0;
            int radlen = radstr.Length;
            while (radpos < radlen && char.IsDigit(radstr[radpos]))
            {
                baseintstr += radstr[radpos++];
            }

            if (baseintstr == "" || radpos == radlen || radstr[radpos] != '#')
            {
                res = 0;
                return false;
            }
            radpos++;

            int baseint = int.Parse(baseintstr);
            if (baseint < 2 || baseint > 36)
            {
                res = 0;
                return false;
            }

            string rs = radstr.Substring(radpos);
            if (!Utilities.StringToIntBase(rs, baseint, out res))
                return false;
            return true;
        }
        /// <summary>
        /// Reads the whole token as a name first, then tries an integer, then an invariant-culture
        /// real, then radix form: 42 is an integer, 2147483648 overflows int and becomes a real,
        /// 8#17 uses base 8, and -foo stays a name.
        /// </summary>
        TokenizerResult ReadNumber(ITokenizable src, out TAny res)
        {
            // Read the maximum length possible and then try to parse it
            TokenizerResult tr = ReadName(src, out res);
            TName nm = res as TName;
            int i = 0;
            if (int.TryParse(nm.NameString, out i))
            {
                res = new TInt(i);
                return TokenizerResult.NUMBER;
            }

            double d;
            if (double.TryParse(nm.NameString,
                System.Globalization.NumberStyles.Float, 
                System.Globalization.CultureInfo.InvariantCulture, out d))
            {
                res = new TReal(d);
                return TokenizerResult.NUMBER;
            }

            // Radix numbers must begin with a digit, so a token such as -16#FF is returned as a
            // name.
            if (nm.NameString.Length > 0 &&
                char.IsNumber(nm.NameString[0]) &&
                ParseRadix(nm.NameString, out i))
            {
                res = new TInt(i);
                return TokenizerResult.NUMBER;
            }

            // Parsing as number failed, return as a name
            return tr;
        }

        /// <summary>
        /// Called after the first '%' is consumed. For a %% comment the rest of the line is
        /// collected, including its terminating character, and a text of EOF after trimming and
        /// upper-casing throws Quit; otherwise the line is skipped up to the next newline or
        /// carriage return.
        /// </summary>
        void ReadComment(ITokenizable src)
        {
            int ch = src.ReadChar();
            if (ch == '%')
            {
                StringBuilder comment = new StringBuilder();
                while (ch >= 0 && ch != (int)'\n' && ch != (int)'\r')
                {
                    ch = src.ReadChar();
                    comment.Append((char)ch);
                }
                if (comment.ToString().Trim().ToUpper() == "EOF")
                    throw new Quit("EOF");
            }
            while (ch >= 0 && ch != (int)'\n' && ch != (int)'\r') {
                ch = src.ReadChar();
            }
        }

        /// <summary>
        /// Elements are read by calling Token until it reports PROCEDURE_END, so a nested { ... }
        /// arrives as one executable TArray element. The result is an executable array filled
        /// directly through RawArray; end of input before the closing brace is a syntax error.
        /// </summary>
        TokenizerResult ReadProcedure(ExecutionContext ps, ITokenizable src, out TAny res)
        {
            List<TAny> tmp = new List<TAny>();
            while (true)
            {
                TAny obj;
                // Clearing here keeps characters of a previous name out of the next element, since
                // ReadName only appends.
                buffer.Clear();
                TokenizerResult tr = Token(ps, src, out obj);
                if (tr == TokenizerResult.EOF)
                    throw new Stop(PostScriptError.syntaxerror, "unexpected end of input or unmatched ) or }");
                if (tr == TokenizerResult.PROCEDURE_END)
                    break;

                tmp.Add(obj);
            }
            TArray proc = new TArray(ps.CurrentMemory, tmp.Count, false);
            res = proc;
            TAny[] a = proc.RawArray;
            for (int i = 0; i < tmp.Count; i++)
                a[i] = tmp[i];
            return TokenizerResult.PROCEDURE;
        }

        /// <summary>
        /// Skips whitespace and returns the first other character, or a negative value at end of
        /// input.
        /// </summary>
        int GetNextNonWhite(ITokenizable src) {
            int ch;
            do {
                ch = src.ReadChar();
                if (ch < 0) {
                    return ch;
                }
            } while (char.IsWhiteSpace((char)ch));

            return ch;
        }

        /// <summary>
        /// Called after one '&lt;' is consumed. A second '&lt;' gives the &lt;&lt; name; otherwise
        /// hex digits are read in pairs with whitespace ignored, each pair forming one character
        /// from high and low nibble, and an odd final digit is padded with zero, so &lt;1F3&gt;
        /// yields the codes 0x1F and 0x30.
        /// </summary>
        TokenizerResult ReadDictOrHexString(ExecutionContext ps, ITokenizable src, out TAny res)
        {
            // Check for << token first
            if (src.PeekChar() == '<')
            {
                src.ReadChar();
                if (char.IsWhiteSpace((char)src.PeekChar())) {
                    src.ReadChar();
                }
                res = new TName("<<", false);
                return TokenizerResult.NAME;
            }

            // Read hex string
            List<char> hexstr = new List<char>();
            while (true)
            {
                int ch, ch2;
                
                // Look for terminating character or the first part of a 2-char token
                ch = GetNextNonWhite(src);
                if (ch < 0)
                    throw new Stop(PostScriptError.syntaxerror, "ReadHexString => no > termination found");
                if (ch == '>') {
                    break;
                }

                // A digit value of 16 or more is rejected; '~' gets its own message because <~
                // opens an ASCII base-85 string.
                if (!Utilities.CharNumberValue((char)ch,out ch2) || ch2 >= 16) {
                    if (ch == '~') {
                        throw new Stop(PostScriptError.syntaxerror, "This file seems to contain a Base-85 encoded string which is not currently supported.");
                    }
                    throw new Stop(PostScriptError.syntaxerror, "ReadHexString => invalid hex string");
                }

                // Read the second part of the token
                ch = GetNextNonWhite(src);
                if (ch < 0)
                    throw new Stop(PostScriptError.syntaxerror, "ReadHexString => no > termination found");
                if (ch == '>') {
                    hexstr.Add((char)(ch2 << 4));
                    break;
                }
                int ch3;
                if (!Utilities.CharNumberValue((char)ch,out ch3) || ch3 >= 16) {
                    throw new Stop(PostScriptError.syntaxerror, "ReadHexString => invalid hex string");
                }

                // The 2 char token is valid
                hexstr.Add((char)((ch2 << 4) | ch3));
            }

            res = new TString(ps.CurrentMemory, hexstr.ToArray(), true);
            return TokenizerResult.STRING;
        }

        /// <summary>
        /// Loops only to skip whitespace, control characters, comments and the byte 128; every
        /// other first character returns a token, leaving the source just past it or at the next
        /// delimiter.
        /// </summary>
        TokenizerResult Token(ExecutionContext ps, ITokenizable src, out TAny res)
        {         
            while (true)
            {
                // PEEK FIRST:
                int ch = src.PeekChar();
                if (ch < 0)
                {
                    res = null;
                    return TokenizerResult.EOF;
                }

                switch (ch)
                {
                    case '(':
                        src.ReadChar();
                        return ReadString(ps, src, out res);
                    case '<':
                        src.ReadChar();
                        return ReadDictOrHexString(ps, src, out res);
                    case '>':
                        src.ReadChar();
                        // Only >> is a valid token starting with '>', and one whitespace after it
                        // is consumed, as for <<.
                        if (src.PeekChar() != '>')
                            throw new Stop(PostScriptError.syntaxerror, "> read but not >> in scanner => invalid dictionary end.");
                        src.ReadChar();
                        if (char.IsWhiteSpace((char)src.PeekChar()))
                            src.ReadChar();
                        res = new TName(">>", false);
                        return TokenizerResult.NAME;
                    case '/':
                        src.ReadChar();
                        return ReadLiteral(ps, src, out res);
                    case '{':
                        src.ReadChar();
                        // The count rises before the body is read, so the matching '}' met inside
                        // ReadProcedure is accepted and brings it back down.
                        procbalance++;
                        return ReadProcedure(ps, src, out res);
                    case '}':
                        if (procbalance <= 0)
                        {
                            throw new Stop(PostScriptError.syntaxerror, "unexpected end of input or unmatched ) or }");
                        }
                        src.ReadChar();
                        procbalance--;
                        res = null;
                        return TokenizerResult.PROCEDURE_END;
                    case '[':
                    case ']':
                        // Array brackets are returned as one-character names rather than being
                        // built into arrays here.
                        res = new TName(new string((char)src.ReadChar(), 1), false);
                        return TokenizerResult.NAME;
                    case ')':
                        throw new Stop(PostScriptError.syntaxerror, "unexpected end of input or unmatched ) or }");
                    case '%':
                        src.ReadChar();
                        ReadComment(src);
                        continue;
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case ' ':
                        // Every byte from 0 to 32 is skipped as whitespace here, a wider set than
                        // ReadName consumes as a name terminator.
                        src.ReadChar();
                        continue;
                    case 128:
                        // Not sure what this means but may occur here - chew up 6 bytes
                        // of the stream and build a token from what's left.
                        for (int i = 0; i < 6; i++)
                            src.ReadChar();
                        continue;
                    case '+':
                    case '-':
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        // Tokens starting with a sign, a dot or a digit try number parsing first
                        // and fall back to names, so a lone - or . is a name.
                        return ReadNumber(src, out res);
                    default:
                        return ReadName(src, out res);
                }
            }
        }
        #endregion
    }
}

/*
 * Represents a PostScript string as a window of index and length over a char array stored in
 * virtual memory through TComposite. Clones and substrings share those characters, so Put through
 * one view changes what every view over the same positions sees. The string also serves as a token
 * source: ReadChar consumes characters by moving the window forward, which is why Exec tokenizes a
 * clone rather than the string itself. Equality and hashing use the windowed text, and a string
 * also equals a name with the same text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PSN
{
    public class TString : TComposite, ITokenizable
    {
        private int index;
        private int length;

        /// <summary>
        /// The given array itself becomes the stored contents, so the window initially covers all
        /// of it.
        /// </summary>
        public TString(VirtualMemory where, char[] data, bool literal)
        {
            Literal = literal;
            RegisterCompositeData(where, data);
            this.index = 0;
            this.length = data.Length;
        }

        private TString()
        {
        }
        
        public char[] RawString
        {
            get { return (char[])CompositeData; }
        }

        public override void Exec(ExecutionContext ps)
        {
            if (Literal)
            {
                ps.PushOpClone(this);
                return;
            }
            // An executable string runs by tokenizing a clone, because ReadChar shrinks the window
            // it reads from and would otherwise empty this string.
            TString result = Clone() as TString;            
            ps.ExecuteTokens(result);
        }


        public static TString Cast(TAny t)
        {
            TString res = t as TString;
            if (res == null)
            {
                throw new Stop(PostScriptError.typecheck, "String expected but got " + t.TypeString);
            }
            return res;
        }

        public void Put(int idx, char c)
        {
            if (!IsWriteable())
            {
                throw new Stop(PostScriptError.invalidaccess, "StringType.Put => string is read only");
            }
            // idx is relative to the window and is offset by index before writing into the shared
            // characters; access is checked first, so a read-only string reports invalidaccess
            // even for a bad index.
            if (idx < 0 || idx >= length)
            {
                throw new Stop(PostScriptError.rangecheck, "StringType.Put => index out of bounds");
            }
            RawString[index + idx] = (char)c;
        }
       
        public TString SubString(int start, int sublength)
        {
            TString ss = Clone() as TString;

            // With index 4 and length 10, SubString(2, 5) gives index 6 and length 5, which fits
            // since 6 + 5 does not exceed 4 + 10; a negative start or an end past this window
            // raises rangecheck.
            ss.index = index + start;
            ss.length = sublength;

            if (ss.index < index
                || ss.index + ss.length > index + length)
            {
                throw new Stop(PostScriptError.rangecheck, "StringType.SubString => string limit out of bounds");
            }
            return ss;

        }

        /// <summary>
        /// Produces PostScript source syntax. Printable characters are kept, and everything else is
        /// escaped, as are the backslash and parentheses. Codes with no named escape become
        /// three-digit octal, so 1 becomes "\001".
        /// </summary>
        public override string ToString()
        {
            int ridx = index;
            List<char> r = new List<char>();
            char[] ch = RawString;


            r.Add('(');
            for (int i = 0; i < length; i++)
            {
                char c = (char)ch[ridx++];
                // Printable ASCII from space to tilde passes through, except the three characters
                // that delimit or escape PostScript strings.
                if (c >= 32 && c <= 126 && c != '(' && c != ')' && c != '\\')
                {
                    r.Add(c);
                }
                else
                {
                    r.Add('\\');
                    switch (c)
                    {
                        case '\n':
                            r.Add('n');
                            break;
                        case '\r':
                            r.Add('r');
                            break;
                        case '\t':
                            r.Add('t');
                            break;
                        case (char)8:
                            r.Add('b');
                            break;
                        case '\f':
                            r.Add('f');
                            break;
                        case '\\':
                            r.Add('\\');
                            break;
                        case '(':
                            r.Add('(');
                            break;
                        case ')':
                            r.Add(')');
                            break;
                        default:
                            char[] oct = Utilities.IntToStringRadix((ushort)c, 8);
                            // The base-8 digits are left-padded with zeros to at least three
                            // places, so a two-digit result such as 33 is written as \033.
                            for (int j = Math.Max(0, 3 - oct.Length); j > 0; j--)
                            {
                                r.Add('0');
                            }
                            foreach (char d in oct)
                            {
                                r.Add(d);
                            }
                            break;
                    }
                }
            }
            r.Add(')');
            return new string(r.ToArray());
        }

        public int Length
        {
            get
            {
                return Math.Max(length, 0);
            }
        }
        
        public char Get(int idx)
        {
            if (idx >= length
                || idx < 0)
            {
                throw new Stop(PostScriptError.rangecheck, "StringType.Get => index out of bounds");
            }
            return RawString[index + idx];
        }

        public char Get(TAny key)
        {
            TInt x = key as TInt;

            if (x == null)
            {
                throw new Stop(PostScriptError.typecheck, "TString.Get => integer index expected but got " + key.TypeString);
            }

            return Get(x.IntValue);
        }

        #region ITokenizable implementation

        /// <summary>
        /// The next character sits at the window's start; an empty window reports -1 as end of
        /// input.
        /// </summary>
        public int PeekChar()
        {
            if (length <= 0)
            {
                return -1;
            }
            return RawString[index];
        }

        public int ReadChar()
        {
            if (length <= 0)
            {
                return -1;
            }
            // Reading advances index and shrinks length together, so Length, Get and CVSString
            // afterwards cover only the unread rest.
            int result = RawString[index];
            length--;
            index++;
            return result;
        }

        #endregion

        #region IUnknown Members

        /// <summary>
        /// The clone keeps the same storage slot, window, access and literal flag, so it shares
        /// characters but can be consumed as a token source independently.
        /// </summary>
        public override object Clone()
        {
            TString result = new TString();
            CopyTo(result);
            result.index = index;
            result.length = length;
            return result;
        }

        public override string CVSString()
        {
            return new string(RawString, index, length);
        }

        public override string TypeString
        {
            get { return "stringtype"; }
        }

        public override int GetHashCode()
        {
            return CVSString().GetHashCode();
        }

        /// <summary>
        /// Text equality holds against both strings and names, so (abc) equals the name abc;
        /// GetHashCode uses the same text, so two strings with equal text hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            TName n = obj as TName;
            if (n != null && n.NameString == CVSString())
            {
                return true;
            }
            TString n2 = obj as TString;
            if (n2 != null && n2.CVSString() == CVSString())
            {
                return true;
            }
            return false;
        }
        #endregion


        /// <summary>
        /// Copies only the window's characters into a .NET string, the same text CVSString returns.
        /// </summary>
        public string ToNetString()
        {
            System.Text.StringBuilder ss = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                char c = RawString[index+i];
                ss.Append(c);
            }
            return ss.ToString();
        }
    }
}

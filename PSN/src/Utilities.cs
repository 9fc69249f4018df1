/*
 * String and integer conversions for radix numbers. Digits and letters map to values 0 to 35;
 * strings are parsed left to right, and numbers are printed by repeated division.
 */
using System;
using System.Collections.Generic;

namespace PSN
{
    internal static class Utilities
    {
        #region string - integer mapping

        /// <summary>
        /// Letters ignore case, so 'f' and 'F' both give 15.
        /// </summary>
        internal static bool CharNumberValue(char c, out int res)
        {
            if(c >= '0' && c <= '9')
            {
                res = c - '0';
                return true;
            }
            if(c >= 'a' && c <= 'z')
            {
                res = (c - 'a') + 10;
                return true;
            }
            if(c >= 'A' && c <= 'Z')
            {
                res = (c - 'A') + 10;
                return true;
            }
            // Failure
            res = 0;
            return false;
        }

        /// <summary>
        /// Fails on any character that is not a digit below radix. For example, "ff" in radix 16
        /// gives 255, and an empty string succeeds with 0.
        /// </summary>
        public static bool StringToIntBase(String str, int radix, out int res)
        {
            int pos = 0;
            int slen = str.Length;
            res = 0;
            while(pos < slen)
            {
                int d;
                if(!CharNumberValue(str[pos], out d))
                    return false;
                if(d >= radix)
                    return false;
                res = (res * radix) + d;
                pos++;
            }
            return true;
        }

        private static char DigitToChar(uint digit)
        {
            if(digit < 10)
                return (char)('0' + digit);
            if(digit < (10+27))
                return (char)('A' + (digit - 10));
            return '?';
        }

        /// <summary>
        /// Digits come out least significant first and are then reversed. For example, 255 in radix
        /// 16 yields F, then F, giving "FF", and 0 gives "0".
        /// </summary>
        internal static char[] IntToStringRadix(uint i, uint radix)
        {
            List<char> digits = new List<char>();
            while(i != 0)
            {
                digits.Add(DigitToChar(i%radix));
                i /= radix;
            }
            if(digits.Count == 0)
                digits.Add('0');
            digits.Reverse();
            return digits.ToArray();
        }

        #endregion
    }
}

/*
 * Compares keys ignoring case and leading or trailing whitespace, and hashes that same normalised
 * form so equal keys hash alike.
 */
using System;
using System.Collections.Generic;

namespace NordeLio
{
    class cdatacomparer : IEqualityComparer<string>
    {

        public bool Equals(string x, string y)
        {
            return (x.ToUpper().Trim() == y.ToUpper().Trim());
        }

        public int GetHashCode(string obj)
        {
            return obj.ToUpper().Trim().GetHashCode();
        }



    }
}

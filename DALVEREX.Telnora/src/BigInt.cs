/*
 * Wraps System.Numerics.BigInteger in a value type whose operators, conversions, comparisons,
 * equality and hashing all forward to the wrapped value, so sums, differences and products never
 * overflow. Each operator builds a new BigInt from the result and leaves its operands unchanged.
 */
using System;
using System.Numerics;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Arbitrary-precision integer for Rat64; the arithmetic is done by
    /// System.Numerics.BigInteger.
    /// </summary>
    public struct BigInt : IComparable
    {
        /// <summary>
        /// A default BigInt holds zero, because a default BigInteger is zero.
        /// </summary>
        private BigInteger v;

        private BigInt(BigInteger v)
        {
            this.v = v;
        }

        /// <summary>
        /// -1, 0 or 1.
        /// </summary>
        public int Sign { get { return v.Sign; } }

        public static implicit operator BigInt(int i) { return new BigInt(i); }
        public static implicit operator BigInt(long l) { return new BigInt(l); }
        /// <summary>
        /// Can lose precision, and BigInteger gives infinity for values beyond the double range.
        /// </summary>
        public static explicit operator double(BigInt b) { return (double)b.v; }

        public static BigInt operator +(BigInt a, BigInt b) { return new BigInt(a.v + b.v); }
        public static BigInt operator -(BigInt a, BigInt b) { return new BigInt(a.v - b.v); }
        public static BigInt operator *(BigInt a, BigInt b) { return new BigInt(a.v * b.v); }
        public static BigInt operator -(BigInt a) { return new BigInt(-a.v); }

        public static bool operator ==(BigInt a, BigInt b) { return a.v == b.v; }
        public static bool operator !=(BigInt a, BigInt b) { return a.v != b.v; }
        public static bool operator <(BigInt a, BigInt b) { return a.v < b.v; }
        public static bool operator >(BigInt a, BigInt b) { return a.v > b.v; }

        public int CompareTo(BigInt b)
        {
            return v.CompareTo(b.v);
        }

        /// <summary>
        /// obj must be a boxed BigInt; any other object makes the cast throw instead of returning a
        /// result.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((BigInt)obj);
        }

        public override bool Equals(object obj)
        {
            return obj is BigInt && ((BigInt)obj).v == v;
        }

        /// <summary>
        /// Equal values give equal hashes, because both Equals and the hash use only the wrapped
        /// value.
        /// </summary>
        public override int GetHashCode()
        {
            return v.GetHashCode();
        }

        public override string ToString()
        {
            return v.ToString();
        }
    }
}

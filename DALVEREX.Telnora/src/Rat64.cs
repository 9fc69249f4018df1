using System;
using System.Drawing.Drawing2D;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// A is the numerator and B the denominator. The constructor keeps B non-negative, so the sign
    /// is carried by A alone. Fractions are never reduced, so A and B grow with each operation.
    /// </summary>
    public struct Rat64 : IComparable
    {
        public BigInt A, B;

        public static readonly Rat64 MinusOne = new Rat64((BigInt)(-1), (BigInt)1);
        public static readonly Rat64 One = new Rat64((BigInt)(1), (BigInt)1);
        public static readonly Rat64 Zero = new Rat64((BigInt)(0), (BigInt)1);

        private Rat64(Rat64 R) : this(R.A, R.B) { }
        private Rat64(BigInt A, BigInt B)
        {
            if (B < (BigInt)0)
            {
                this.A = -A;
                this.B = -B;
            }
            else
            {
                this.A = A;
                this.B = B;
            }
        }

        public static implicit operator double(Rat64 R)
        {
            return ((double)R.A) / ((double)R.B);
        }
        public static implicit operator Rat64(double d)
        {
            // useful for input
            return new Rat64((BigInt)((long)Math.Round(d * 10000)), (BigInt)10000);
        }
        public int Sign
        {
            get
            {
                if (this.A == 0)
                    return 0;
                else if (this.A < (BigInt)0)
                    return -1;
                else
                    return 1;
            }
        }

        public static Rat64 operator +(Rat64 R1, Rat64 R2)
        {
            return new Rat64(R1.A * R2.B + R2.A * R1.B, R1.B * R2.B);
        }
        public static Rat64 operator -(Rat64 R1, Rat64 R2)
        {
            return new Rat64(R1.A * R2.B - R2.A * R1.B, R1.B * R2.B);
        }
        public static Rat64 operator *(Rat64 R1, Rat64 R2)
        {
            return new Rat64(R1.A * R2.A, R1.B * R2.B);
        }
        public static Rat64 operator /(Rat64 R1, Rat64 R2)
        {
            // Dividing by zero gives B = 0 with no exception here.
            return new Rat64(R1.A * R2.B, R1.B * R2.A);
        }
        public static Rat64 operator ++(Rat64 R)
        {
            return R + Rat64.One;
        }
        public static Rat64 operator --(Rat64 R)
        {
            return R - Rat64.One;
        }
        public static Rat64 operator -(Rat64 R)
        {
            return R * Rat64.MinusOne;
        }

        public static bool operator ==(Rat64 R1, Rat64 R2)
        {
            // Cross-multiplication compares values without reducing, so 1/2 == 2/4.
            return (R1.A * R2.B == R2.A * R1.B);
        }
        public static bool operator !=(Rat64 R1, Rat64 R2)
        {
            return !(R1 == R2);
        }
        public static bool operator >(Rat64 R1, Rat64 R2)
        {
            return R1.CompareTo(R2) > 0;
        }
        public static bool operator <(Rat64 R1, Rat64 R2)
        {
            return R1.CompareTo(R2) < 0;
        }
        public static bool operator >=(Rat64 R1, Rat64 R2)
        {
            return !(R1 < R2);
        }
        public static bool operator <=(Rat64 R1, Rat64 R2)
        {
            return !(R1 > R2);
        }
        public override bool Equals(object T)
        {
            return ((T is Rat64) && (this == (Rat64)T));
        }
        public override int GetHashCode()
        {
            // The hash uses the truncated double, so equal fractions in different forms give the
            // same hash.
            return (int)(double)this;
        }
        public override string ToString()
        {
            return ((double)this).ToString();
        }
        public int CompareTo(object obj)
        {
            Rat64 R = (Rat64)obj;
            int s1 = this.A.Sign;
            int s2 = R.A.Sign;
            // When exactly one value is zero, or the signs differ, the result follows from the
            // signs alone. When the signs match, cross products are compared, which is valid
            // because both denominators are positive.
            if (s1 == 0)
                return -s2;
            if (s2 == 0)
                return s1;
            if (s1 == s2)
                return (this.A * R.B).CompareTo(this.B * R.A);
            else
                return s1.CompareTo(s2);            
        }
    }
}

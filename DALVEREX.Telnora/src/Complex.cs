/*
 * Holds a complex number as two doubles and combines numbers by the usual formulas; each operator
 * returns a new value. ToString formats both parts through Utilities.FormatReal.
 */
namespace DALVEREX.Telnora
{
    /// <summary>
    /// Complex number, Re + i·Im.
    /// </summary>
    public struct Complex
    {
        /// <summary>
        /// Real part.
        /// </summary>
        public double Re;
        /// <summary>
        /// Imaginary part.
        /// </summary>
        public double Im;

        public Complex(double re, double im)
        {
            Re = re;
            Im = im;
        }

        public static Complex operator +(Complex a, Complex b)
        {
            return new Complex(a.Re + b.Re, a.Im + b.Im);
        }

        public static Complex operator -(Complex a, Complex b)
        {
            return new Complex(a.Re - b.Re, a.Im - b.Im);
        }

        public static Complex operator *(Complex a, Complex b)
        {
            // (a+bi)(c+di) = (ac-bd) + (ad+bc)i; for example (1+2i)(3+4i) = (3-8) + (4+6)i =
            // -5+10i.
            return new Complex(a.Re * b.Re - a.Im * b.Im, a.Re * b.Im + a.Im * b.Re);
        }

        public static Complex operator /(Complex a, Complex b)
        {
            // Multiplies a by the conjugate of b and divides by |b|², so a zero b gives infinite
            // or NaN parts.
            double d = b.Re * b.Re + b.Im * b.Im;
            return new Complex((a.Re * b.Re + a.Im * b.Im) / d, (a.Im * b.Re - a.Re * b.Im) / d);
        }

        /// <summary>
        /// Absolute value.
        /// </summary>
        public double Abs { get { return System.Math.Sqrt(Re * Re + Im * Im); } }

        public override string ToString()
        {
            // The sign goes between the parts and Im is printed as its absolute value, so Im = -2
            // follows " - " instead of showing as "+ -2".
            return Utilities.FormatReal(Re) + (Im < 0 ? " - " : " + ") + Utilities.FormatReal(System.Math.Abs(Im)) + "i";
        }
    }
}

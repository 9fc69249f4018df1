using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Polynomial with real coefficients, for finding all its complex roots.
    /// </summary>
    public class Polynomial
    {
        // Coefficients, highest degree first, with leading zeros removed.
        private double[] coeffs;

        private Polynomial(double[] c)
        {
            coeffs = c;
        }

        /// <summary>
        /// Polynomial from its coefficients, highest degree first. Leading coefficients that
        /// are negligible beside the largest one are dropped, lowering the degree.
        /// </summary>
        public static Polynomial Create(double[] c)
        {
            double max = 0.0;
            foreach (double v in c)
                max = Math.Max(max, Math.Abs(v));
            int first = 0;
            while (first < c.Length && Math.Abs(c[first]) <= max * 1e-12)
                first++;
            double[] rest = new double[c.Length - first];
            Array.Copy(c, first, rest, 0, rest.Length);
            return new Polynomial(rest);
        }

        /// <summary>
        /// Degree (-1 for the zero polynomial).
        /// </summary>
        public int Degree { get { return coeffs.Length - 1; } }

        private Complex Eval(Complex z)
        {
            Complex r = new Complex(0, 0);
            foreach (double c in coeffs)
                r = r * z + new Complex(c, 0);
            return r;
        }

        /// <summary>
        /// All complex roots, as many as the degree, by the Durand-Kerner iteration.
        /// </summary>
        public Complex[] Roots()
        {
            int n = Degree;
            if (n < 1)
                return new Complex[0];
            // Monic form: divide by the leading coefficient.
            double lead = coeffs[0];
            Polynomial monic = new Polynomial(Array.ConvertAll(coeffs, v => v / lead));
            Complex[] z = new Complex[n];
            Complex seed = new Complex(0.4, 0.9);
            // The roots lie within 1 + max |a_i| of the origin (Cauchy bound).
            double bound = 0.0;
            for (int i = 1; i <= n; i++)
                bound = Math.Max(bound, Math.Abs(monic.coeffs[i]));
            bound = 1.0 + bound;
            Complex p = new Complex(1, 0);
            for (int i = 0; i < n; i++)
            {
                z[i] = p * new Complex(bound / 2.0, 0);
                p = p * seed;
            }
            for (int iter = 0; iter < 1000; iter++)
            {
                double change = 0.0;
                for (int i = 0; i < n; i++)
                {
                    Complex den = new Complex(1, 0);
                    for (int j = 0; j < n; j++)
                        if (j != i)
                            den = den * (z[i] - z[j]);
                    if (den.Abs == 0.0)
                        den = new Complex(1e-12, 0);
                    Complex delta = monic.Eval(z[i]) / den;
                    z[i] = z[i] - delta;
                    change = Math.Max(change, delta.Abs);
                }
                if (change <= 1e-15 * bound)
                    break;
            }
            return z;
        }
    }
}

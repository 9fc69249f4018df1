using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Real roots of polynomials up to degree three. Coefficients are given highest degree
    /// first; a leading coefficient within tol of zero lowers the degree.
    /// </summary>
    public static class RealPolynomial
    {
        /// <summary>
        /// Root of a·t + b = 0; empty when a is zero.
        /// </summary>
        public static double[] SolveLinear(double a, double b)
        {
            if (a == 0.0)
                return new double[0];
            return new double[] { -b / a };
        }

        /// <summary>
        /// Real roots of a·t² + b·t + c = 0. A discriminant between -tol and 0 counts as a
        /// double root, reported once.
        /// </summary>
        public static double[] SolveQuadric(double a, double b, double c, double tol)
        {
            if (Math.Abs(a) <= tol || a == 0.0)
                return SolveLinear(b, c);
            double d = b * b - 4.0 * a * c;
            if (d < 0.0)
            {
                if (d < -tol)
                    return new double[0];
                d = 0.0;
            }
            if (d == 0.0)
                return new double[] { -b / (2.0 * a) };
            // q avoids the cancellation of -b ± √d when both are close.
            double q = -0.5 * (b + (b >= 0 ? Math.Sqrt(d) : -Math.Sqrt(d)));
            return new double[] { q / a, c / q };
        }

        /// <summary>
        /// Real roots of a·t³ + b·t² + c·t + d = 0, each polished by a Newton step.
        /// </summary>
        public static double[] SolveCubic(double a, double b, double c, double d, double tol)
        {
            if (Math.Abs(a) <= tol || a == 0.0)
                return SolveQuadric(b, c, d, tol);
            // t = s - b/(3a) gives the depressed cubic s³ + p·s + q = 0.
            double A = b / a, B = c / a, C = d / a;
            double p = B - A * A / 3.0;
            double q = 2.0 * A * A * A / 27.0 - A * B / 3.0 + C;
            double shift = -A / 3.0;
            List<double> res = new List<double>();
            double disc = q * q / 4.0 + p * p * p / 27.0;
            if (Math.Abs(disc) <= tol * tol)
            {
                // A double root and a single one (or one triple root).
                double u = Calc.CubicRoot(-q / 2.0);
                res.Add(2.0 * u + shift);
                if (u != 0.0)
                    res.Add(-u + shift);
            }
            else if (disc > 0.0)
            {
                double sq = Math.Sqrt(disc);
                res.Add(Calc.CubicRoot(-q / 2.0 + sq) + Calc.CubicRoot(-q / 2.0 - sq) + shift);
            }
            else
            {
                // Three real roots, by the trigonometric method.
                double r = Math.Sqrt(-p / 3.0);
                double phi = Math.Acos(Calc.Clamp(-q / (2.0 * r * r * r), -1.0, 1.0));
                for (int k = 0; k < 3; k++)
                    res.Add(2.0 * r * Math.Cos((phi - 2.0 * Math.PI * k) / 3.0) + shift);
            }
            for (int i = 0; i < res.Count; i++)
            {
                double t = res[i];
                double f = ((a * t + b) * t + c) * t + d;
                double df = (3.0 * a * t + 2.0 * b) * t + c;
                if (df != 0.0)
                    res[i] = t - f / df;
            }
            return res.ToArray();
        }
    }
}

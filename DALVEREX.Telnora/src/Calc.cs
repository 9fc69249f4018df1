using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	/// <summary>
	/// A collection of useful definitions and calculation functions.
	/// </summary>
	public static class Calc
	{
		/// <summary>
		/// A small number that represents a reasonable range for floating point tolerance.
		/// </summary>
		public const double Epsilon = 1e-6;

		/// <summary>
		/// Equals epsilon squared.
		/// </summary>
		public const double SquaredEpsilon = 1e-12;

        /// <summary>
        /// Useful for clamping small numbers.
        /// </summary>
        public const double ZeroClamp = 1e-20;

        /// <summary>
		/// PI.
		/// </summary>
		public const double PI = 3.14159265358979323846264338327950288419716939937510582097494459;

        /// <summary>
        /// 2 PI
        /// </summary>
        public const double TwoPI = PI * 2.0;

        /// <summary>
        /// 0.5 PI
        /// </summary>
        public const double HalfPI = 0.5 * PI;

        /// <summary>
        /// 0.25 PI
        /// </summary>
        public const double QuarterPI = 0.25 * PI;

        /// <summary>
        /// 1.5 PI
        /// </summary>
        public const double OneAndAHalfPI = 1.5 * PI;

        /// <summary>
        /// Multiply this number with degrees to obtain radians.
        /// </summary>
		public const double DegToRad = PI / 180.0;

        /// <summary>
        /// Multiply this number with radians to obtain degrees.
        /// </summary>
        public const double RadToDeg = 180.0 / PI;

        /// <summary>
        /// The base of natural logarithms.
        /// </summary>
        public const double E = 2.7182818284590452354;

        /// <summary>
        /// Restricts a passed index to a provided boundary.
        /// </summary>
        /// <param name="idx">Index to be restricted.</param>
        /// <param name="l">maximum length</param>
        /// <returns>Corrected index.</returns>
        public static int Mod(int idx, int l)
        {
            // C# % gives a negative remainder for negative idx; this branch maps it into 0..l-1.
            // Mod(-1, 5) = 4, and Mod(-5, 5) = (5 - 0) % 5 = 0. l must be positive; l = 0 throws
            // DivideByZeroException.
            return idx >= 0 ? idx % l : (l - ((-idx) % l)) % l;
        }

		/// <summary>
		/// Returns true if the values passed do not differ more than the
		/// specified number (tol).
		/// </summary>
		/// <param name="v1">First number to compare.</param>
		/// <param name="v2">Second number to compare.</param>
		/// <param name="tol">Error range.</param>
		/// <returns>True if numbers equal.</returns>
		public static bool Equals(double v1, double v2, double tol)
		{
			double vv = v1 - v2;
			// The bound is inclusive: a difference of exactly tol counts as equal.
			return Math.Abs(vv) <= tol;
		}

		/// <summary>
		/// Returns true if the values passed do not differ more than the
		/// default epsilon.
		/// </summary>
		/// <param name="v1">First number to compare.</param>
		/// <param name="v2">Second number to compare.</param>
		/// <returns>True if numbers equal.</returns>
		public static bool Equals(double v1, double v2)
		{
			return Equals(v1, v2, Epsilon);
		}

		/// <summary>
		/// Returns true if the value passed does not differ more than the
		/// default epsilon from zero.
		/// </summary>
		/// <param name="v">Value to test.</param>
		/// <returns>True if the value passed is almost zero.</returns>
		public static bool IsZero(double v)
		{
			return Equals(v, 0.0, Epsilon);
		}

		/// <summary>
		/// Returns the hypothenuse.
		/// </summary>
		/// <param name="x">Horizontal value.</param>
		/// <param name="y">Vertical value.</param>
		/// <returns>Length of the hypothenuse.</returns>
		/// <remarks>This is mathematically equal to Point2d.Distance(0.0, 0.0, x, y).</remarks>
		public static double Hypot(double x, double y)
		{
			return Math.Sqrt(x * x + y * y);
		}

        /// <summary>
        /// Returns the angular difference between two angles.
        /// </summary>
        /// <param name="ang1">First angle.</param>
        /// <param name="ang2">Second angle.</param>
        /// <param name="dir">Direction in which to measure.</param>
        /// <returns>Angle between both angles.</returns>
        public static double AngularDifferance(double ang1, double ang2, Direction dir)
        {
            double ang1_normalized = NormalizeAngle(ang1);
            double ang2_normalized = NormalizeAngle(ang2);
            // An ang1 past ang2 in the sweep direction is moved one turn back, so the result is
            // the sweep from ang1 to ang2. CCW from 350° to 10°: 350° becomes -10°, giving 20°. CW
            // from 10° to 350° also gives 20°.
            if (dir == Direction.CCW)
            {
                if (ang1_normalized > ang2_normalized) ang1_normalized -= TwoPI;
            }
            else if (dir == Direction.CW)
            {
                if (ang2_normalized > ang1_normalized) ang2_normalized -= TwoPI;
            }
            double angdif = dir == Direction.CCW ? ang2_normalized - ang1_normalized : ang1_normalized - ang2_normalized;
            return angdif;
        }

        /// <summary>
        /// Returns true for even numbers.
        /// </summary>
        public static bool IsEven(int i)
        {
            return (i % 2) == 0;
        }

        /// <summary>
        /// Stage n of the refined trapezoid rule. Stage 1 uses the two ends; each later stage adds
        /// 2^(n-2) midpoints and averages them into res. So res must hold the previous stage's
        /// result, and stages must run as 1, 2, 3 in order. For a = 0, b = 1, stage 2 samples 0.5
        /// and stage 3 samples 0.25 and 0.75.
        /// </summary>
        private static void IntegrateTrapezoid(IntegrationFunction func, double a, double b, int n, ref double res)
        {
            if (n == 1)
            {
                res = 0.5 * (b - a) * (func(a) + func(b));
            }
            else
            {
                int it;
                double tnm;
                int k = 1 << (n - 2);
                tnm = k;
                double del = (b - a) / tnm;
                double x = a + 0.5 * del;
                double sum = 0.0;
                for (it = 1; it <= k; it++, x += del)
                {
                    sum += func(x);
                }
                res = 0.5 * (res + (b - a) * sum / tnm);
            }
        }

        /// <summary>
        /// Integrates a function using the simpson rule.
        /// </summary>
        /// <param name="func">Function to integrate.</param>
        /// <param name="a">Start parameter.</param>
        /// <param name="b">End parameter.</param>
        /// <param name="maxiter">Maximum number of iterations.</param>
        /// <param name="tol">Integration tolerance/error range.</param>
        /// <returns>Result of the integration.</returns>
        public static double IntegrateSimpson(IntegrationFunction func, double a, double b, int maxiter, double tol)
        {
            // s combines two successive trapezoid stages as (4·T(n) - T(n-1))/3, which is
            // Simpson's rule. On the first pass st is still 0, so that s is not a Simpson
            // estimate.
            double s_old = 0;
            double s = 0;
            double st = 0;
            double sp = 0;
            
            for (int n = 1; n <= maxiter; n++)
            {
                IntegrateTrapezoid(func, a, b, n, ref sp);

                s = (4 * sp - st) / 3;
                // Convergence is tested only from stage 6 on, after 33 samples, so early coarse
                // stages cannot agree by chance. The test is relative to |s_old|. The both-zero
                // clause covers an integral of exactly zero, where the relative test can never
                // pass.
                if (n > 5)
                {
                    if (
                        Math.Abs(s - s_old) < tol * Math.Abs(s_old) ||
                        (s == 0.0 && s_old == 0.0)) return s;
                }
                s_old = s;
                st = sp;
            }
            // Reached when maxiter stages pass without convergence, and at once when maxiter <= 0.
            throw new Exception("Numeric integration failed to converge");
        }

        /// <summary>
        /// Normalizes an angle between 0..360°.
        /// </summary>
        /// <param name="ang">Angle in radians.</param>
        /// <returns>Angle between 0..360°.</returns>
        public static double NormalizeAngle(double ang)
        {
            // C# % keeps the dividend's sign, hence the branch. Non-negative input maps to [0,
            // 2π). Negative input lands in (0, 2π]: -π/2 gives 3π/2, and -2π gives 2π rather than
            // 0.
            if (ang >= 0) return ang % TwoPI;
            return TwoPI + (ang % TwoPI);
        }

        /// <summary>
        /// Checks if the queryangle is between the start and end angles. Angles are passed
        /// in radians and the direction is accounted for.
        /// </summary>
        /// <param name="queryangle">Angle to check.</param>
        /// <param name="startangle">Start angle of the range.</param>
        /// <param name="endangle">End angle of the range.</param>
        /// <param name="dir">Direction of the range.</param>
        public static bool IsAngleBetween(double queryangle, double startangle, double endangle, Direction dir)
        {
            //normalize angles to 0 to 360 degrees
            startangle = NormalizeAngle(startangle);
            endangle = NormalizeAngle(endangle);
            queryangle = NormalizeAngle(queryangle);

            //counter clock wise check
            if (dir == Direction.CCW)
            {
                //normalize the start and end angles
                if (startangle > endangle) startangle -= TwoPI;
                // Moving start, and a query past the end, one turn down turns a wrapped range into
                // a plain interval. CCW from 350° to 10° becomes [-10°, 10°]; query 355° becomes
                // -5° and is inside. Both ends count as inside.
                if (queryangle > endangle) queryangle -= TwoPI;

                //check if the queryangle falls in between the two values
                return (queryangle <= endangle) && (queryangle >= startangle);
            }
            else if (dir == Direction.CW)
            {
                //normalize the start and end angles
                if (endangle > startangle) endangle -= TwoPI;
                // Mirror image for CW: end and query move below start, and the interval is [end,
                // start].
                if (queryangle > startangle) queryangle -= TwoPI;

                //check if the queryangle falls in between the two values
                return (queryangle <= startangle) && (queryangle >= endangle);
            }
            else throw new ArgumentException("Invalid direction => must be cw or ccw");
        }

        /// <summary>
        /// Finds zeros of a function.
        /// </summary>
        /// <param name="func">Function to evaluate.</param>
        /// <param name="root">Root to use (changed during computation).</param>
        /// <param name="userdata">User data (passed to function).</param>
        /// <param name="maxiter">Maximum number of iterations.</param>
        /// <param name="epsr">Epsilon radius.</param>
        /// <param name="epsf">Epsilon function.</param>
        /// <param name="epsmr">Epsilon multiple roots.</param>
        /// <param name="mrspr">Ammount to alter a root if multiple are found.</param>
        /// <returns>Number of roots computed (the length of the root array).</returns>
        public static int FindZerosOfFunction(NumericFunctionDelegate func, double[] root, object userdata, long maxiter, double epsr, double epsf, double epsmr, double mrspr)
        {
            // Muller-type root search: one root per entry of root. Each entry is read as the start
            // guess and overwritten with the result. The return value is always root.Length. An
            // entry whose search ran out of iterations still receives the last x, so the count
            // says nothing about convergence.
            int it, k;
            double x0, x1, x2, x;
            double f, df, xx;
            double f0 = 0, f1 = 0, f2 = 0;
            double h, hh, f012, denom, det, q;
            double lambda = 0.0, dx = 0.0;
            int n = root.Length;
            for (int ir = 0; ir < n; ir++)
            {
                // A zero guess has no scale, so the three start points become -1, 1 and 0.
                // Otherwise they sit 10% either side of the guess: guess 5 gives 4.5, 5.5 and 5.
                if (root[ir] == 0.0)
                {
                    x0 = -1.0;
                    x1 = 1.0;
                    x2 = 0.0;
                }
                else
                {
                    x0 = 0.9 * root[ir];
                    x1 = 1.1 * root[ir];
                    x2 = root[ir];
                }
                x = x0;
                it = 0;
                while (it++ < maxiter)
                {
                    f = func(x, userdata);
                    // df is f divided by (x - r) for every root already found. Earlier roots are
                    // deflated out this way, which pushes the search toward a new one.
                    df = f;
                    bool shifted = false;
                    for (k = 0; k < ir; k++)
                    {
                        xx = x - root[k];
                        // Landing within epsmr of a found root would divide by nearly zero.
                        // Instead x is nudged by mrspr, and the pass is not counted as an
                        // iteration.
                        if (Math.Abs(xx) < epsmr)
                        {
                            x += mrspr;
                            it--;
                            shifted = true;
                            break;
                        }
                        df /= xx;
                    }
                    if (shifted) continue;

                    if (Math.Abs(f) < epsf && Math.Abs(df) < epsf)
                    {
                        break;
                    }
                    // Passes 1 and 2 only sample x0 and x1, then move on to x1 and x2. The first
                    // parabolic step happens on pass 3, once all three samples exist.
                    if (it >= 3)
                    {
                        if (it == 3)
                        {
                            f2 = df;
                            // Seeds dx with the last step x2 - x1 and h with the step ratio (x2 -
                            // x1)/(x1 - x0). For guess r these are -0.1r and -0.1r/0.2r = -0.5;
                            // for a zero guess they are -1 and -1/2 = -0.5.
                            dx = root[ir] == 0.0 ? -1.0 : -0.1 * root[ir];
                            h = -0.5;
                        }
                        else
                        {
                            // A deflated value more than ten times the previous one in magnitude
                            // is rejected. The step is halved and taken back instead of rotating
                            // the samples.
                            if (Math.Abs(df) < Math.Abs(f2 * 10.0))
                            {
                                f0 = f1;
                                f1 = f2;
                                f2 = df;
                                h = lambda;
                            }
                            else
                            {
                                lambda *= 0.5;
                                dx *= 0.5;
                                x -= dx;
                                continue;
                            }
                        }
                        hh = 1.0 + h;
                        f012 = f0 * h * h - f1 * hh * hh + f2 * (hh + h);
                        denom = f012 * f012 - 4.0 * f2 * h * hh * (f0 * h - f1 * hh + f2);

                        // A negative discriminant is clamped to zero, so the step stays real.
                        denom = denom <= 0.0 ? 0.0 : Math.Sqrt(denom);
                        det = f012 + denom;
                        q = f012 - denom;
                        // The larger-magnitude of f012 ± root is used as denominator to avoid
                        // cancellation. A zero denominator is then replaced by 1 so lambda stays
                        // finite.
                        denom = (Math.Abs(det) <= Math.Abs(q) ? q : det);
                        if (denom == 0.0) denom = 1.0;
                        lambda = -2.0 * f2 * hh / denom;
                        dx *= lambda;
                        x += dx;
                        if (Math.Abs(dx / x) < epsr)
                        {
                            break;
                        }
                    }
                    else if (it == 1)
                    {
                        x = x1;
                        f0 = df;
                    }
                    else
                    {
                        x = x2;
                        f1 = df;
                    }
                }
                root[ir] = x;
            }
            return n;
        }

        /// <summary>
        /// Solves a quadratic function.
        /// </summary>
        /// <param name="c2">Coefficient c2 of c2*x² + c1*x + c0.</param>
        /// <param name="c1">Coefficient c1 of c2*x² + c1*x + c0.</param>
        /// <param name="c0">Coefficient c0 of c2*x² + c1*x + c0.</param>
        /// <param name="s">Solutions.</param>
        /// <returns>Number of solutions.</returns>
        public static int SolveQuadric(double c2, double c1, double c0, List<double> s)
        {
            // A near-zero c2 drops to the linear case. If c1 is near zero too, 0 is returned even
            // when c0 is 0 and every x solves it.
            if (Math.Abs(c2) < ZeroClamp)
            {
                if (Math.Abs(c1) < ZeroClamp) return 0;
                else
                {
                    s.Add(-c0 / c1);
                    return 1;
                }
            }
            else
            {
                // Dividing by c2 gives x² + 2p·x + q = 0, with roots -p ± √(p² - q). For x² - 3x +
                // 2: p = -1.5, q = 2, D = 0.25, roots 2 and 1.
                double p = c1 / (2 * c2);
                double q = c0 / c2;
                double D = p * p - q;
                // A discriminant within Epsilon counts as a double root and is reported once.
                // Solutions are appended to s; s is never cleared, and the count covers only what
                // was added.
                if (IsZero(D))
                {
                    s.Add(-p);
                    return 1;
                }
                else if (D > 0)
                {
                    double sqrt_D = Math.Sqrt(D);
                    s.Add(sqrt_D - p);
                    s.Add(-sqrt_D - p);
                    return 2;
                }
                else return 0;
            }
        }

        /// <summary>
        /// Cubic root of a number.
        /// </summary>
        /// <param name="v">Value.</param>
        /// <returns>Cubic root of v.</returns>
        public static double CubicRoot(double v)
        {
            // Math.Pow returns NaN for a negative base with a fractional exponent, so the sign is
            // split off: CubicRoot(-8) = -2.
            if (v < 0.0) return -Math.Pow(-v, 1.0 / 3.0);
            else return Math.Pow(v, 1.0 / 3.0);
        }

        /// <summary>
        /// Solves a cubic function.
        /// </summary>
        /// <param name="c3">Coefficient c3 of c3*x³ + c2*x² + c1*x + c0.</param>
        /// <param name="c2">Coefficient c2 of c3*x³ + c2*x² + c1*x + c0.</param>
        /// <param name="c1">Coefficient c1 of c3*x³ + c2*x² + c1*x + c0.</param>
        /// <param name="c0">Coefficient c0 of c3*x³ + c2*x² + c1*x + c0.</param>
        /// <param name="s">Solutions.</param>
        /// <returns>Number of solutions found.</returns>
        public static int SolveCubic(double c3, double c2, double c1, double c0, List<double> s)
        {
            // Only an exact zero leading coefficient falls back to the quadratic, unlike the
            // ZeroClamp test in SolveQuadric.
            if (c3 == 0.0) return SolveQuadric(c2, c1, c0, s);
            else
            {
                double c = c0 / c3;
                double b = c1 / c3;
                double a = c2 / c3;

                // Q3 and R6 are (a² - 3b)/9 and (2a³ - 9ab + 27c)/54 of the monic cubic x³ + ax² +
                // bx + c.
                double Q = a * a - 3 * b;
                double R = 2 * a * a * a - 9 * a * b + 27 * c;
                double Q3 = Q / 9.0;
                double R6 = R / 54.0;
                double Q3_cube = Q3 * Q3 * Q3;
                double R6_sq = R6 * R6;
                // Comparing 729R² with 2916Q³ is R6² against Q3³ with the divisions multiplied
                // out, i.e. R² against 4Q³. The double-root branch is taken only on exact
                // equality.
                double R2 = 729 * R * R;
                double geQ3_3 = 2916 * Q * Q * Q;

                //triple root
                if (R6 == 0 && Q3 == 0)
                {
                    s.Add(-a / 3.0);
                    return 1;
                }

                if (R2 == geQ3_3)
                {
                    //two equal roots
                    double sqrtQuo = Math.Sqrt(Q3);

                    // Double root: each distinct root is listed once. The order depends on the
                    // sign of R6.
                    if (R6 > 0)
                    {
                        s.Add(-2 * sqrtQuo - a / 3.0);
                        s.Add(sqrtQuo - a / 3.0);
                    }
                    else
                    {
                        s.Add(-sqrtQuo - a / 3.0);
                        s.Add(2 * sqrtQuo - a / 3.0);
                    }
                    return 2;
                }
                else if (R2 < geQ3_3)
                {
                    //three unequal roots
                    double sqrtQuo = Math.Sqrt(Q3);
                    double sqrtQuo_cube = sqrtQuo * sqrtQuo * sqrtQuo;
                    // Trigonometric case. For x³ - 6x² + 11x - 6: Q = 3, R = 0, theta = π/2 and
                    // norm ≈ -1.1547, giving roots 1, 3 and 2 in that order.
                    double theta = Math.Acos(R6 / sqrtQuo_cube);
                    double norm = -2 * sqrtQuo;

                    s.Add(norm * Math.Cos(theta / 3.0) - a / 3.0);
                    s.Add(norm * Math.Cos((theta + TwoPI) / 3.0) - a / 3.0);
                    s.Add(norm * Math.Cos((theta - TwoPI) / 3.0) - a / 3.0);
                    return 3;
                }
                else
                {
                    //one root + 1 complex conj
                    double A = R6 >= 0 ? 1 : -1;
                    // One real root by Cardano. A carries R6's sign so that B takes the opposite
                    // sign. B is nonzero here, because R6² > Q3³ rules out R6 = Q3 = 0.
                    double B = -A * Math.Pow(Math.Abs(R6) + Math.Sqrt(R6_sq - Q3_cube), 1.0 / 3.0);
                    double C = Q3 / B;
                    s.Add(B + C - a / 3.0);
                    return 1;
                }

            }
        }

        /// <summary>
        /// Solves a quartic function.
        /// </summary>
        /// <param name="c4">Coefficient c4 of c4*x^4, c3*x³ + c2*x² + c1*x + c0.</param>
        /// <param name="c3">Coefficient c3 of c4*x^4, c3*x³ + c2*x² + c1*x + c0.</param>
        /// <param name="c2">Coefficient c2 of c4*x^4, c3*x³ + c2*x² + c1*x + c0.</param>
        /// <param name="c1">Coefficient c1 of c4*x^4, c3*x³ + c2*x² + c1*x + c0.</param>
        /// <param name="c0">Coefficient c0 of c4*x^4, c3*x³ + c2*x² + c1*x + c0.</param>
        /// <param name="s">Solutions.</param>
        /// <returns>Number of solutions found.</returns>
        public static int SolveQuartic(double c4, double c3, double c2, double c1, double c0, List<double> s)
        {
            // s must be empty on entry: the resolvent root is read from s[0], s is cleared later,
            // and resubstitution shifts the first i entries.
            double[] coeffs = new double[4];
            double z, u, v, sub;
            double A,B,C,D;
            int i = 0, j;

            // A near-zero c4 (within Epsilon) hands over to the cubic.
            if (IsZero(c4)) return SolveCubic(c3, c2, c1, c0, s);
            else
            {
                A = c3 / c4;
                B = c2 / c4;
                C = c1 / c4;
                D = c0 / c4;

                //substitute x = y - A/4 to eliminate cubic term: x^4 + px^2 + qx + r = 0
                double sq_a = A * A;
                // p, q and r come from substituting x = y - A/4 into the monic quartic, which
                // leaves y⁴ + p·y² + q·y + r = 0.
                double p = -0.375 * sq_a + B;
                double q = 0.125 * sq_a * A - 0.5 * A * B + C;
                double r = -(3.0 / 256.0) * sq_a * sq_a + 0.0625 * sq_a * B - 0.25 * A * C + D;

                if (IsZero(r))
                {
                    //no absolute term: y(y^3 + py + q) = 0
                    coeffs[0] = q;
                    coeffs[1] = p;
                    coeffs[2] = 0;
                    coeffs[3] = 1;
                    // With r ≈ 0 the equation factors as y(y³ + p·y + q). The zero root is
                    // appended after the cubic's roots and can repeat one of them.
                    i = SolveCubic(coeffs[3], coeffs[2], coeffs[1], coeffs[0], s);
                    s.Add(0);
                    i++;
                }
                else
                {
                    //solve the resolvent cubic...
                    coeffs[0] = 0.5 * r * p - 0.125 * q * q;
                    // Resolvent cubic z³ - (p/2)z² - r·z + (r·p/2 - q²/8) = 0.
                    coeffs[1] = -r;
                    coeffs[2] = -0.5 * p;
                    coeffs[3] = 1;
                    // SolveCubic appends to s, and only its first root is used below.
                    SolveCubic(coeffs[3], coeffs[2], coeffs[1], coeffs[0], s);

                    //...and take the one real solution...
                    z = s[0];

                    //...to build two quadric equations
                    u = z * z - r;
                    v = 2.0 * z - p;

                    // u = √(z² - r) and v = √(2z - p). If either radicand is negative, this z
                    // gives no real factorisation and 0 is returned.
                    if (IsZero(u))
                    {
                        u = 0;
                    }
                    else if (u > 0)
                    {
                        u = Math.Sqrt(u);
                    }
                    else
                    {
                        return 0;
                    }

                    if (IsZero(v))
                    {
                        v = 0;
                    }
                    else if (v > 0)
                    {
                        v = Math.Sqrt(v);
                    }
                    else
                    {
                        return 0;
                    }

                    coeffs[0] = z - u;
                    // The sign of v follows q, so the two quadratics y² ± v·y + (z ∓ u) multiply
                    // back to the depressed quartic.
                    coeffs[1] = q < 0 ? -v : v;
                    coeffs[2] = 1;
                    // Drops the resolvent roots before the quadratics append the quartic's roots.
                    s.Clear();
                    i = SolveQuadric(coeffs[2], coeffs[1], coeffs[0], s);

                    coeffs[0] = z + u;
                    coeffs[1] = q < 0 ? v : -v;
                    coeffs[2] = 1;

                    i += SolveQuadric(coeffs[2], coeffs[1], coeffs[0], s);
                }
                
                //resubstitute
                sub = 0.25 * A;
                // Undoes x = y - A/4 on the i roots found.
                for (j = 0; j < i; j++) s[j] -= sub;

                return i;
            }
        }


        //
        // shifting function for Brent minimum search function
        //
        private static void shift2(ref double a, ref double b, double c)
        {
            a = b;
            b = c;
        }

        //
        // shifting function for Brent minimum search function
        //
        private static void shift3(ref double a, ref double b, ref double c, double d)
        {
            a = b;
            b = c;
            c = d;
        }

        /// <summary>
        /// Finds the minimum of a one dimensional function using the Brent minimum search
        /// algorithm.
        /// </summary>
        /// <param name="f">Function to evaluate.</param>
        /// <param name="userdata">User data (passed to function).</param>
        /// <param name="tol">Tolerance (passed to brent)</param>
        /// <param name="maxiter">Maximum iterations (passed to brent).</param>
        /// <param name="ax">Lower bound.</param>
        /// <param name="cx">Upper bound.</param>
        /// <param name="xmin">Known minimum.</param>
        /// <returns>Returns the smallest encountered value ?</returns>
        public static double FindMin(NumericFunctionDelegate f, object userdata, double tol, int maxiter, double ax, double cx, out double xmin)
        {
            // Golden-section search on [ax, cx]. The fractions 0.38196601 and 0.61803399 sum to 1,
            // so each step reuses one interior point and its function value. Returns the smallest
            // value found, with its position in xmin.
            int iter = 0;
            double a, b, c, d, e, g;
            double xm = (ax + cx) / 2.0;

            // maxiter ≤ 0 returns 0 without calling f; maxiter = 1 evaluates only the midpoint.
            // Both set xmin to the midpoint.
            if (maxiter <= 0)
            {
                xmin = xm;
                iter = 0;
                return 0;
            }
            else if (maxiter == 1)
            {
                xmin = xm;
                iter = 1;
                return f(xm, userdata);
            }

            c = ax;
            g = cx;

            if (Math.Abs(cx - xm) > Math.Abs(xm - ax))
            {
                d = xm;
                e = xm + 0.38196601 * (cx - xm);
            }
            else
            {
                e = xm;
                d = xm - 0.38196601 * (xm - ax);
            }
            
            a = f(d, userdata);
            b = f(e, userdata);
            iter = 2;
            // The bracket is c..g. The loop stops once its width is no more than tol·(|d| + |e|),
            // a relative test, or after maxiter evaluations counting the two above.
            while (iter < maxiter && Math.Abs(g - c) > tol * (Math.Abs(d) + Math.Abs(e)))
            {
                // f(e) < f(d) places the minimum in [d, g], so c is dropped and a new point goes
                // between e and g. Otherwise g is dropped and a new point goes between c and d.
                if (b < a)
                {
                    shift3(ref c, ref d, ref e, 0.61803399 * e + 0.38196601 * g);
                    shift2(ref a, ref b, f(e, userdata));
                }
                else
                {
                    shift3(ref g, ref e, ref d, 0.61803399 * d + 0.38196601 * c);
                    shift2(ref b, ref a, f(d, userdata));
                }
                ++iter;
            }

            if (a < b)
            {
                xmin = d;
                return a;
            }
            else
            {
                xmin = e;
                return b;
            }
        }

        /// <summary>
        /// Finds the minimum value in the passed list.
        /// </summary>
        /// <param name="par">List of values to search.</param>
        /// <returns>Minimum value found.</returns>
        public static double Min(params double[] par)
        {
            int n = par.Length;
            // Empty input returns 0 rather than throwing.
            if (n == 0) return 0;
            double min = par[0];
            for (int i = 1; i < n; i++) if (par[i] < min) min = par[i];
            return min;
        }

        /// <summary>
        /// Finds the miximum value in the passed list.
        /// </summary>
        /// <param name="par">List of values to search.</param>
        /// <returns>Maximum value found.</returns>
        public static double Max(params double[] par)
        {
            int n = par.Length;
            if (n == 0) return 0;
            double max = par[0];
            for (int i = 1; i < n; i++) if (par[i] > max) max = par[i];
            return max;
        }

        /// <summary>
        /// Returns the area of a triangle.
        /// </summary>
        /// <param name="a">Corner a.</param>
        /// <param name="b">Corner b.</param>
        /// <param name="c">Corner c.</param>
        /// <returns>Area of the triangle.</returns>
        public static double TriangleArea(Point2d a, Point2d b, Point2d c)
        {
            // Half the absolute cross product of the edge vectors from a; collinear corners give
            // 0.
            return Math.Abs(((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y))) / 2.0;
        }

        /// <summary>
        /// Returns the area of a triangle.
        /// </summary>
        /// <param name="a">Corner a.</param>
        /// <param name="b">Corner b.</param>
        /// <param name="c">Corner c.</param>
        /// <returns>Area of the triangle.</returns>
        public static double TriangleArea(double a, double b, double c)
        {
            double u = 0.5 * (a + b + c);
            // Heron's formula with u as half the perimeter: sides 3, 4, 5 give u = 6 and √36 = 6.
            // Lengths that cannot form a triangle make the product negative and the result NaN.
            return Math.Sqrt(u * (u - a) * (u - b) * (u - c));
        }

        /// <summary>
        /// Calculates the X value of a line for the Y value passed.
        /// </summary>
        /// <param name="a">Start point of the line.</param>
        /// <param name="b">End point of the line.</param>
        /// <param name="y">Parameter.</param>
        public static double GetX(Point2d a, Point2d b, double y)
        {
            double dx = b.x - a.x;
            double dy = b.y - a.y;
            // A line within Epsilon of horizontal has no single x for y, so a.x is returned; a
            // vertical line returns a.x too. Otherwise this computes (y - a.y)·dx/dy.
            if (Math.Abs(dy) < Calc.Epsilon) return a.x;
            return dx == 0.0 ? a.x : (y - a.y) / (dy / dx) + a.x;
        }

        /// <summary>
        /// Calculates the Y value of a line for the X value passed.
        /// </summary>
        /// <param name="a">Start point of the line.</param>
        /// <param name="b">End point of the line.</param>
        /// <param name="x">Value of the start point in the X coordinate.</param>
        public static double GetY(Point2d a, Point2d b, double x)
        {
            double dx = b.x - a.x;
            double dy = b.y - a.y;
            // Mirror of GetX: a near-vertical line returns a.y, and a horizontal line returns a.y
            // too.
            if (Math.Abs(dx) < Calc.Epsilon) return a.y;
            return dy == 0.0 ? a.y : (x - a.x) / (dx / dy) + a.y;
        }

        /// <summary>
        /// Finds the middle of the circle centered by tip arc between leg1 and leg2.
        /// </summary>
        /// <param name="tip">Tip of the olive.</param>
        /// <param name="leg1">Start.</param>
        /// <param name="leg2">End.</param>
        public static Point2d Bisect(Point2d tip, Point2d leg1, Point2d leg2)
        {
            double dx1 = tip.Distance(leg1);
            double dx2 = tip.Distance(leg2);
            double ang12 = leg1.Distance(leg2);
            // By the angle bisector theorem, the bisector from tip cuts leg1–leg2 in the ratio of
            // the adjacent sides. The point lies dx1/(dx1 + dx2) of the way from leg1, e.g. 3/4
            // for sides 3 and 1.
            return leg1.Polar(leg1.Angle(leg2), (dx1 * ang12) / (dx1 + dx2));
        }

        /// <summary>
        /// Returns whether the angles are equal (in radians).
        /// </summary>
        /// <param name="angle1">First angle.</param>
        /// <param name="angle2">Second angle.</param>
        public static bool AngleEquals(double angle1, double angle2)
        {
            // Comparing cos(Δ) with 1 ignores whole turns. Since cos Δ ≈ 1 - Δ²/2, Epsilon 1e-6
            // admits Δ up to about 1.4e-3 rad.
            double ret = Math.Cos(angle1 - angle2);
            return Calc.Equals(1.0, ret);
        }

        /// <summary>
        /// Returns the conic type.
        /// </summary>
        public static ConicType GetConicType(double A, double B, double C, double D, double E, double F)
        {
            // Conic Ax² + Bxy + Cy² + Dx + Ey + F = 0. det2 is the discriminant of the quadratic
            // part; det4 is the determinant of the full symmetric 3×3 matrix. det4 = 0 means a
            // degenerate conic, always reported as Other.
            double det2 = A * C - B * B / 4.0;
            double det3 = D * E / 4.0 - B * F / 2.0;
            double det4 = A * C * F + (B * D * E - B * B * F - C * D * D - A * E * E) / 4.0;

            if (det4 == 0.0)
            {
                if (det2 > Calc.SquaredEpsilon) return ConicType.Other;
                else if (det2 < -Calc.SquaredEpsilon)
                {
                    if ((A + C) == 0.0) return ConicType.Other;
                    else return ConicType.Other;
                }
                else
                {
                    if (det3 == 0) return ConicType.Other;
                    else return ConicType.Other;
                }
            }
            else
            {
                if (det2 > Calc.SquaredEpsilon)
                {
                    // det2 > 0 with A·det4 > 0 is an ellipse with no real points. A circle needs
                    // exact A == C and B == 0.
                    if ((A * det4) > 0.0) return ConicType.Other;
                    else
                    {
                        if (A == C && B == 0.0) return ConicType.Circle;
                        else return ConicType.Ellipse;
                    }
                }
                else
                {
                    if (det2 < -Calc.SquaredEpsilon) return ConicType.Hyperbola;
                    else return ConicType.Parabola;
                }
            }

        }

        // evaluate a polynomial
        public static double EvalPoly(List<double> pol, double v)
        {
            // Horner's scheme with pol[0] as the highest-degree coefficient. [1, -3, 2] at v = 2
            // steps 1 → -1 → 0. An empty list throws.
            double r = pol[0];
            for (int i = 1; i < pol.Count; i++)
            {
                r *= v;
                r += pol[i];
            }
            return r;
        }

        /// <summary>
        /// Needs a sign change between minval and maxval, else returns false. An end within Epsilon
        /// of zero (not acc) is returned at once. Also returns true when maxiter runs out; root is
        /// then the last midpoint.
        /// </summary>
        public static bool Bisection(List<double> pol, double minval, double maxval, double acc, int maxiter, out double root)
        {
            root = 0.0;
            double min_eval = Calc.EvalPoly(pol, minval);
            if (IsZero(min_eval)) { root = minval; return true; };
            double max_eval = Calc.EvalPoly(pol, maxval);
            if (IsZero(max_eval)) { root = maxval; return true; };

            if ((min_eval) * (max_eval) > 0) return false;

            for (int i = 0; i < maxiter; i++)
            {
                root = 0.5 * (minval + maxval);
                double eval = Calc.EvalPoly(pol, root);
                if (Calc.Equals(eval, 0.0, acc)) { break; };
                double m = eval * min_eval;
                if (m < 0.0) { maxval = root; max_eval = eval; }
                else if (m > 0.0) { minval = root; min_eval = eval; }
                else break;
            }
            return true;
        }

        public static List<double> GetDerivative(List<double> pol)
        {
            List<double> deriv = new List<double>();
            if (pol.Count > 1)
            {
                // Same ordering: [1, -3, 2] (x² - 3x + 2) gives [2, -3]. A constant gives [0].
                for (int i = 0; i < pol.Count - 1; i++) deriv.Add(pol[i] * (pol.Count - i - 1));
            }
            else deriv.Add(0.0);
            return deriv;
        }

        /// <summary>
        /// Roots of the derivative split [minval, maxval] into pieces on which pol is monotone, and
        /// each piece is bisected. Recursion ends at a linear polynomial. res first receives the
        /// derivative's roots and is then replaced by the roots of pol.
        /// </summary>
        public static bool SolvePoly(List<double> pol, double minval, double maxval, double acc, List<double> res)
        {
            if (pol.Count < 2) return false;
            double max, min;
            if (pol.Count == 2)
            {
                if (Bisection(pol, minval, maxval, acc, 1000, out max))
                {
                    if (res.Count > 0)
                    {
                        res.Clear();
                    }
                    res.Add(max);
                    return true;
                }
                else return false;
            }
            else
            {
                List<double> deriv = GetDerivative(pol);
                Calc.SolvePoly(deriv, minval, maxval, acc, res);
                List<double> sol = new List<double>();
                if (res.Count > 0)
                {
                    if (Bisection(pol, minval, res[0], acc, 1000, out max)) sol.Add(max);

                    for (int i = 0; i <= res.Count - 2; i++)
                    {
                        if (Bisection(pol, res[i], res[i + 1], acc, 1000, out max)) sol.Add(max);
                    }
                    if (Bisection(pol, res[res.Count - 1], maxval, acc, 1000, out max)) sol.Add(max);
                }
                else
                {
                    if (Bisection(pol, minval, maxval, acc, 1000, out max)) sol.Add(max);
                }

                if (sol.Count > 0)
                {
                    res.Clear();
                    res.Add(sol[0]);
                    for (int i = 1; i < sol.Count; i++)
                    {
                        // A root sitting on a critical point is found by both neighbouring pieces,
                        // so a root within Epsilon of the previous one is skipped. Roots come out
                        // ascending because the pieces are scanned left to right.
                        if (!Calc.Equals(sol[i], res[res.Count - 1], Calc.Epsilon)) res.Add(sol[i]);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Returns v if it is between vmin and vmax, if v is > vmax - vmax is returned else
        /// vmin is returned.
        /// </summary>
        /// <param name="v">Value to clamp.</param>
        /// <param name="vmin">Lower value.</param>
        /// <param name="vmax">Upper value.</param>
        /// <returns>Clamped value.</returns>
        public static double Clamp(double v, double vmin, double vmax)
        {
            if (v < vmin) return vmin;
            else if (v > vmax) return vmax;
            else return v;
        }

        /// <summary>
        /// Returns v if it is between vmin and vmax, if v is > vmax - vmax is returned else
        /// vmin is returned.
        /// </summary>
        /// <param name="v">Value to clamp.</param>
        /// <param name="vmin">Lower value.</param>
        /// <param name="vmax">Upper value.</param>
        /// <returns>Clamped value.</returns>
        public static int Clamp(int v, int vmin, int vmax)
        {
            if (v < vmin) return vmin;
            else if (v > vmax) return vmax;
            else return v;
        }


        /// <summary>
        /// Swaps the two values.
        /// </summary>
        /// <typeparam name="T">Type of values swapped.</typeparam>
        /// <param name="a">First value.</param>
        /// <param name="b">Second value.</param>
        public static void Swap<T>(ref T a, ref T b)
        {
            var c = a;
            a = b;
            b = c;
        }

        /// <summary>
        /// Swaps the two values.
        /// </summary>
        /// <param name="a">First value.</param>
        /// <param name="b">Second value.</param>
        public static void Swap(ref double a, ref double b)
        {
            double c = a;
            a = b;
            b = c;
        }


        /// <summary>
        /// Swaps two values of a list.
        /// </summary>
        /// <typeparam name="T">Type of list to swap.</typeparam>
        /// <param name="list">List to swap values in.</param>
        /// <param name="ix1">Index of first value to swap.</param>
        /// <param name="ix2">Index of second value to swap.</param>
        public static void Swap<T>(IList<T> list, int ix1, int ix2)
        {
            var c = list[ix1];
            list[ix1] = list[ix2];
            list[ix2] = c;
        }

        /// <summary>
        /// Shuffles a list.
        /// </summary>
        /// <typeparam name="T">List type.</typeparam>
        /// <param name="lst">List.</param>
        public static void RandomShuffle<T>(List<T> lst)
        {
            var rnd = new Random();


            int n = lst.Count;

            for (int i = 0; i < n - 1; i++)
            {
                // Next's upper bound is exclusive, so slot i draws from i..n-1, itself included.
                // Every order is equally likely (Fisher–Yates).
                int swp = rnd.Next(i, n);
                var tmp = lst[i];
                lst[i] = lst[swp];
                lst[swp] = tmp;
            }
        }

        /// <summary>
        /// Returns the biggest index in the list lst for the element a.
        /// </summary>
        /// <typeparam name="T">List type.</typeparam>
        /// <param name="lst">List.</param>
        /// <param name="a">Value to find in the list.</param>
        /// <returns>The biggest index in the list lst for the element a.</returns>
        public static int LowerBound<T>(List<T> lst, T a) where T : IComparable
        {
            // On an ascending list, returns the first index whose element is not less than a. It
            // returns -1 when the list is empty or a exceeds the last element. For [1, 3, 3, 5], a
            // = 3 gives 1 and a = 4 gives 3.
            int left = 0;
            int right = lst.Count - 1;

            //lst may be empty. In that case return an error
            if (lst.Count <= 0) return -1;

            //if the value is outside the interval of the list - there is not
            //solution
            if (a.CompareTo(lst[0]) < 0) return 0;
            // Past both checks, lst[0] ≤ a ≤ lst[right]. So a < lst[m] implies m ≥ 1, and m <
            // right holds, so lst[m - 1] and lst[m + 1] stay in range.
            if (a.CompareTo(lst[right]) > 0) return -1;

            //We search for an interval around the value. The interval is between
            //left and right. As long as this interval is greater than one element
            //big or we find a corresponding value within the list, we continue the 
            //search.
            while (left < right)
            {
                //we check the middle of the given range 
                int m = (right + left) / 2;

                //if our value is less than the list value, we check the lower interval
                if (a.CompareTo(lst[m]) < 0)
                {
                    //if we’re already one step away from the element we are searching
                    //for, we return that index the the corresponding point in the list
                    if (a.CompareTo(lst[m - 1]) > 0) return m;

                    //otherwise the closest point is further down
                    right = m;
                }
                else
                {
                    //if our search value is greater than the list value, we check
                    //the upper interval
                    if (a.CompareTo(lst[m]) > 0)
                    {
                        //if we’re already one step away from the point we are searching
                        //for, we return that index to the corresponding point in the list
                        if (a.CompareTo(lst[m + 1]) < 0) return m + 1;

                        //we migh be at the border
                        left = m == left ? right : m;
                    }
                    else
                    {
                        //if the value are equal we move a bisection towards the beginning
                        //until we find the first element that is smaller than a

                        //we search until we reach a valid index
                        while ((m = m - 1) >= 0)
                        {
                            //if the value is not greater, we have found a match
                            if (a.CompareTo(lst[m]) > 0) return m + 1;
                        }

                        //if we have reached the beginning of the list(m = -1) all values
                        //are the same, therefore we just take the first one
                        return 0;
                    };
                };
            }

            //we’re done
            return left;
        }


        /// <summary>
        /// Triangulation - splits line until specified tolerance is met.
        /// </summary>
        /// <param name="par1">Start value.</param>
        /// <param name="par2">End value.</param>
        /// <param name="acc">Tolerance.</param>
        /// <param name="res">Results found.</param>
        /// <param name="pos">Node to resume from?</param>
        /// <param name="eval">Evaluation function.</param>
        private static void InternalFlatten(double par1, double par2, double acc, LinkList<Point2d> res, LinkListNode<Point2d> pos, FlattenEvalCallback eval)
        {
            // pos always holds the node for eval(par2), and the left half resumes at the new
            // midpoint node, so points are inserted in parameter order. A span is accepted only if
            // both the midpoint and the quarter point lie within acc of the chord. The midpoint
            // test alone would pass an S-shaped span whose middle crosses the chord.
            double par3 = (par1 + par2) / 2.0;
            var p1 = eval(par1);
            var p2 = eval(par2);
            var p3 = eval(par3);
            Line2d line = new Line2d(p1, p2);

            //check the middle of the curve
            if (line.Distance(p3) <= acc)
                //check the middle of the left of the curve
                if (line.Distance(eval(par1 + (par2 - par1) * 0.25)) <= acc)
                    return;

            //lies not within deviation, so we insert the found
            //middle point and iterate recursively
            var pos2 = res.Insert(pos, p3);
            InternalFlatten(par1, par3, acc, res, pos2, eval);
            InternalFlatten(par3, par2, acc, res, pos, eval);
        }

        /// <summary>
        /// Triangulation.
        /// </summary>
        /// <param name="startparam">Start parameter.</param>
        /// <param name="endparam">End parameter.</param>
        /// <param name="tol">Maximum error.</param>
        /// <param name="eval">Function to evaluate to a point.</param>
        /// <returns>Polyline approximating the evaluated curve.</returns>
        public static Poly2d Flatten(double startparam, double endparam, double tol, FlattenEvalCallback eval)
        {
            var ret = new Poly2d();
            LinkList<Point2d> res = new LinkList<Point2d>();

            //create a result variable and set it with the first points
            res.AddLast(eval(startparam));
            res.AddLast(eval(endparam));

            // res.Last holds eval(endparam), the par2 node the recursion expects.
            InternalFlatten(startparam, endparam, tol, res, res.Last, eval);

            //fill in linklist
            foreach (Point2d v in res) ret.Add(v);
            return ret;
        }

        /// <summary>
        /// Returns the minima alignment box (the smallest box to contain
        /// all passed points).
        /// </summary>
        /// <param name="pnts">List of points.</param>
        /// <returns>Alignment box.</returns>
        public static Poly2d AlignedBox(List<Point2d> pnts)
        {
            Poly2d ret = new Poly2d();
            // An empty list returns an empty polygon.
            if (pnts.Count < 1) return ret;

            // A minimum-area enclosing rectangle always has one side on a convex hull edge, so
            // only hull edges are tried.
            var hull = ConvexHull2d.GrahamScan(pnts);
            var min_area = double.MaxValue;
            int index = -1;
            double minpar = 0;
            double maxpar = 0;
            double maxdist = 0;
            double boxdimx = 0;

            for (int i = 0; i < hull.Count; i++)
            {
                Line2d edge = new Line2d(hull[i], hull[(i + 1) % hull.Count]);
                double d = edge.Length;
                if (d < Calc.SquaredEpsilon) continue; //avoid zero divsion in experession computing minpar
                // Parameters start at 0..1, the edge's own ends, and widen to cover the other hull
                // points' projections. Box length is edge length × (max - min); height is the
                // largest distance from the edge line. A unit square gives 1 × 1, area 1.
                double curminpar = 0;
                double curmaxpar = 1;
                double curmaxdist = 0;

                for (int j = 0; j < hull.Count; j++)
                {
                    if (j == i || j == (i + 1) % hull.Count) continue;
                    Point2d p = hull[j];
                    double t = edge.DistanceInfinite(p);
                    if (t > curmaxdist) curmaxdist = t;
                    t = edge.Param(p);
                    if (t < curminpar) curminpar = t;
                    else if (t > curmaxpar) curmaxpar = t;
                }

                //calculate box dimension
                boxdimx = edge.Length * (curmaxpar - curminpar);

                //calculate area
                double area = boxdimx * curmaxdist;

                //check if it is smaller thab the last one
                if (area < min_area)
                {
                    index = i;
                    minpar = curminpar;
                    maxpar = curmaxpar;
                    maxdist = curmaxdist;
                    min_area = area;
                }
            }

            //create the result
            if (index < 0) index = 0;
            Line2d align = new Line2d(hull[index], hull[(index + 1) % hull.Count]);
            boxdimx = align.Length * (maxpar - minpar);
            double angle = align.Angle;

            //obtain the result
            ret.Add(align.Eval(minpar));
            ret.Add(ret.End.Polar(angle, boxdimx));
            ret.Add(ret.End.Polar(angle + HalfPI, maxdist));
            ret.Add(ret.End.Polar(angle + PI, boxdimx));
            ret.Closed = true;
            return ret;
        }

        /// <summary>
        /// Returns a suggested angle to align a set of points with the plotter X axis.
        /// </summary>
        /// <param name="pnts">List of points.</param>
        /// <returns>Angle to rotate against the world x axis.</returns>
        public static double AlignBox(List<Point2d> pnts)
        {
            var alignp = Calc.AlignedBox(pnts);

            var d1 = alignp[0].Angle(alignp[1]);
            var d2 = alignp[1].Angle(alignp[2]);
            var d3 = alignp[2].Angle(alignp[3]);
            var d4 = alignp[3].Angle(alignp[0]);

            // A side at 2π points the same way as 0, so the points count as already aligned.
            // Otherwise the smallest of the four side angles is returned.
            if (Math.Abs(Calc.TwoPI - d1) < Calc.Epsilon) return 0;
            if (Math.Abs(Calc.TwoPI - d2) < Calc.Epsilon) return 0;
            if (Math.Abs(Calc.TwoPI - d3) < Calc.Epsilon) return 0;
            if (Math.Abs(Calc.TwoPI - d4) < Calc.Epsilon) return 0;

            return Math.Min(Math.Min(d3, d4), Math.Min(d1, d2));
        }

        /// <summary>
        /// Returns the most suitable angle to align the geometry with the world x axis.
        /// </summary>
        /// <param name="pnts">List of points.</param>
        /// <returns>Angle in which to rotate the geometry to align it.</returns>
        public static double AlignHull(List<Point2d> pnts)
        {
            var hull = ConvexHull2d.GrahamScan(pnts);
            double maxdist = 0;
            double angle = 0;
            int index = -1;

            for (int i = 0; i < hull.Count; i++)
            {
                Point2d p1 = hull[i];
                Point2d p2 = hull[(i + 1) % hull.Count];
                // Squared lengths compare like lengths without a square root. Returns the
                // direction of the longest hull edge, or 0 for an empty hull.
                double dist = p1.SquaredDistance(p2);

                if (index < 0 || dist > maxdist)
                {
                    index = i;
                    maxdist = dist;
                    angle = p1.Angle(p2);
                }
            }
            return angle;
        }

        /// <summary>
        /// Returns a random float value between 0 and 1.
        /// </summary>
        /// <param name="rnd">Random object.</param>
        /// <param name="fac">Factor how to alter the random number (0..1).</param>
        /// <returns>Random value between 0 and 1.</returns>
        public static double Rand(Random rnd, double fac)
        {
            // Equals U^(fac/2). fac = 2 is uniform; smaller fac pushes values toward 1 (U = 0.25
            // with fac = 1 gives 0.5); fac = 0 always gives 1.
            return Math.Pow(Math.Sqrt(rnd.NextDouble()), fac);
        }

        /// <summary>
        /// Calculates the best transformation to match the contents of the source
        /// extent to the extent of the destination rectangle with a certain minimum
        /// border around the destination rectangle.
        /// </summary>
        /// <param name="dest">Extents of the destination rectangle.</param>
        /// <param name="border">Minimum border to reserve around the destination rectangle.</param>
        /// <param name="source">Extents of the source rectangle.</param>
        /// <returns>Transformation matrix to match the contents of the source extents to
        /// the destination extent.</returns>
        public static Matrix2d CalcFit(Extents2d dest, int border, Extents2d source)
        {
            // Sizes below 1 are raised to 1, so a point or line source does not divide by zero.
            double w = Math.Max(1, source.Width);
            double h = Math.Max(1, source.Height);
            double dw = (dest.Width - border * 2) / w;
            double dh = (dest.Height - border * 2) / h;
            // The smaller ratio keeps the aspect ratio. With dest 200 × 100, border 10 and source
            // 50 × 50, the ratios are 3.6 and 1.6, so 1.6 is used. Source center moves onto dest
            // center, and scaling is about dest center.
            Matrix2d ret = Matrix2d.CreateTranslation(dest.Center.X - source.Center.X, dest.Center.Y - source.Center.Y) *
                Matrix2d.CreateScaling(Math.Min(dw, dh), dest.Center);

            return ret;
        }

        /// <summary>
        /// Converts an angle in degrees to radians..
        /// </summary>
        public static double ToRadians(double degrees) { return Calc.DegToRad * degrees; }

        /// <summary>
        /// Converts an angle in radians to degrees.
        /// </summary>
        public static double ToDegrees(double radians) { return Calc.RadToDeg * radians; }

        /// <summary>
        /// Performs a matrix based angle transform.
        /// </summary>
        /// <param name="angle">Angle to transform.</param>
        /// <param name="matrix">Matrix to apply to the angle.</param>
        /// <returns>Transformed angle.</returns>
        public static double TransformAngle(double angle,  Matrix2d matrix)
        {
            Vector2d v = Vector2d.CreateFromAngle(angle);
            v.Transform(matrix);
            return v.Angle;
        }


        /// <summary>
        /// Check if the passed value is almost zero (more specific approximately equals zero).
        /// </summary>
        /// <param name="number">Number to check.</param>
        /// <returns>True if the passed number is almost zero.</returns>
        public static bool AlmostZero(double number)
        {
            // Same test as IsZero: |number| ≤ Epsilon, bound included.
            return (Equals(0.0, number));
        }

        /// <summary>
        /// Loose tolerance for merging nodes and treating small bulges as zero; it equals
        /// 10^-LowEpsilonDigits, because Poly2d.Clean rounds to that many digits before merging
        /// within it.
        /// </summary>
        public const double LowEpsilon = 1e-4;

        /// <summary>
        /// Number of decimals that LowEpsilon stands for.
        /// </summary>
        public const int LowEpsilonDigits = 4;

        /// <summary>
        /// Strict tolerance, used to guard divisions.
        /// </summary>
        public const double AccEpsilon = 1e-12;

        /// <summary>
        /// Default distance tolerance of geometric comparisons.
        /// </summary>
        public const double DefaultTolerance = 1e-3;

        /// <summary>
        /// PI.
        /// </summary>
        public const double Pi = PI;

        /// <summary>
        /// Linear interpolation: a at t = 0, b at t = 1.
        /// </summary>
        public static double Interpolate(double a, double b, double t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// Maps v linearly from the range a0..a1 to the range b0..b1.
        /// </summary>
        public static double Map(double v, double a0, double a1, double b0, double b1)
        {
            return b0 + (v - a0) / (a1 - a0) * (b1 - b0);
        }

        /// <summary>
        /// True if the value is neither NaN nor infinite.
        /// </summary>
        public static bool IsFinite(float v)
        {
            return !float.IsNaN(v) && !float.IsInfinity(v);
        }

        /// <summary>
        /// True if |v| is within tol.
        /// </summary>
        public static bool IsZero(double v, double tol)
        {
            return Math.Abs(v) <= tol;
        }

        /// <summary>
        /// Shuffles a list with the given random generator.
        /// </summary>
        public static void RandomShuffle<T>(List<T> lst, Random rnd)
        {
            for (int i = 0; i < lst.Count - 1; i++)
                Swap(lst, i, rnd.Next(i, lst.Count));
        }

        /// <summary>
        /// Clips the segment (x0,y0)-(x1,y1) in place to a rectangle (Liang-Barsky). Returns false
        /// when no part of the segment lies inside.
        /// </summary>
        public static bool ClipLine(ref double x0, ref double y0, ref double x1, ref double y1, double left, double bottom, double right, double top)
        {
            double dx = x1 - x0, dy = y1 - y0;
            double t0 = 0.0, t1 = 1.0;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { x0 - left, right - x0, y0 - bottom, top - y0 };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0.0)
                {
                    if (q[i] < 0.0) return false;
                    continue;
                }
                double t = q[i] / p[i];
                if (p[i] < 0.0) { if (t > t1) return false; if (t > t0) t0 = t; }
                else { if (t < t0) return false; if (t < t1) t1 = t; }
            }
            double sx = x0, sy = y0;
            x0 = sx + t0 * dx;
            y0 = sy + t0 * dy;
            x1 = sx + t1 * dx;
            y1 = sy + t1 * dy;
            return true;
        }

        /// <summary>
        /// Barycentric weights of p in the triangle a, b, c: p = u·a + v·b + w·c, u + v + w = 1.
        /// </summary>
        public static void GetBarycentricWeights(Point2d p, Point2d a, Point2d b, Point2d c, out double u, out double v, out double w)
        {
            double d = (b.y - c.y) * (a.x - c.x) + (c.x - b.x) * (a.y - c.y);
            u = ((b.y - c.y) * (p.x - c.x) + (c.x - b.x) * (p.y - c.y)) / d;
            v = ((c.y - a.y) * (p.x - c.x) + (a.x - c.x) * (p.y - c.y)) / d;
            w = 1.0 - u - v;
        }

        /// <summary>
        /// The minimum-area rectangle around the points, by rotating calipers over the hull
        /// edges (see AlignedBox).
        /// </summary>
        public static Poly2d RotatingCalipers(List<Point2d> pnts)
        {
            return AlignedBox(pnts);
        }
    }
}

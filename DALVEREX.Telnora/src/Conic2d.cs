/*
 * Holds a conic as six public coefficients and derives its geometry on demand. Determinant,
 * DualConic and Type rebuild the symmetric 3x3 matrix [a, b/2, d/2; b/2, c, e/2; d/2, e/2, f] from
 * the fields each time they are read. IsDegenerate applies a threshold to that determinant, and
 * PolarPoint multiplies a line by DualConic, falling back to Center when the conic is degenerate.
 * Center, PolarLine and the ellipse and hyperbola parameter methods solve the gradient equations
 * directly from the fields, and the two parameter methods check Type first. Because the fields are
 * mutable, every derived value reflects the coefficients at the time it is read, and Translate
 * rewrites d, e and f in place.
 */
using System;
using System.Windows.Forms;

        /*
         * 
         * Conic Sections in Projective Geometry
         * 
         * A conic section is defined by an equation of the form:
         *  a*x*x + b*x*y + c*y*y +d*x + e*y + f = 0
         * 
         * With respect to projective geometry, this is defined as the homeogenized version
         * (which means it handles points with w=0, that is, at infinity):
         *  a*x*x + b*x*y + c*y*y + A*x*w + B*y*w + C*w*w = 0
         * */

namespace DALVEREX.Telnora
{
    public class Conic2d
    {
        // The coefficients of the conic, as an equation:
        // a*x*x + b*x*y + c*y*y + d*x + e*y + f = 0
        public double a, b, c, d, e, f;

        /// <summary>
        /// The default is the unit circle.
        /// </summary>
        public Conic2d()
        {
            a = 1.0;
            b = 0.0;
            c = 1.0;
            d = 0.0;
            e = 0.0;
            f = -1.0;
        }

        public Conic2d(double a, double b, double c, double d, double e, double f)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
            this.e = e;
            this.f = f;
        }

        public Conic2d(Conic2d tocopy)
        {
            a = tocopy.a;
            b = tocopy.b;
            c = tocopy.c;
            d = tocopy.d;
            e = tocopy.e;
            f = tocopy.f;
        }

        /// <summary>
        /// l1 to l4 are the lines p1p2, p2p3, p3p4 and p4p5, each the cross product of two points
        /// lifted to w = 1, and p is where l1 meets l4. The long sums combine p, l2, l3, p1 and p5
        /// into the six coefficients, which are then scaled.
        /// </summary>
        public static Conic2d CreateFrom5Points(Point2d p1, Point2d p2, Point2d p3, Point2d p4, Point2d p5)
        {
            Vector3d v1 = new Vector3d(p1.x, p1.y, 1.0);
            Vector3d v2 = new Vector3d(p2.x, p2.y, 1.0);
            Vector3d v3 = new Vector3d(p3.x, p3.y, 1.0);
            Vector3d v4 = new Vector3d(p4.x, p4.y, 1.0);
            Vector3d v5 = new Vector3d(p5.x, p5.y, 1.0);

            Vector3d l1 = v1.Cross(v2);
            Vector3d l2 = v2.Cross(v3);
            Vector3d l3 = v3.Cross(v4);
            Vector3d l4 = v4.Cross(v5);
            Vector3d p = l1.Cross(l4);

            double a1 = p.x, a2 = p.y, a3 = p.z;
            double b1 = l2.x, b2 = l2.y, b3 = l2.z;
            double c1 = l3.x, c2 = l3.y, c3 = l3.z;
            double d1 = v1.x, d2 = v1.y, d3 = v1.z;
            double e1 = v5.x, e2 = v5.y, e3 = v5.z;
            double e2d3 = e2 * d3, e3d2 = e3 * d2, e3d3 = e3 * d3, e2d2 = e2 * d2, e1d3 = e1 * d3, e3d1 = e3 * d1, e1d1 = e1 * d1, e2d1 = e2 * d1, e1d2 = e1 * d2;
            double b1c1 = b1 * c1, b1c2 = b1 * c2, b1c3 = b1 * c3, b2c1 = b2 * c1, b2c2 = b2 * c2, b2c3 = b2 * c3, b3c1 = b3 * c1, b3c2 = b3 * c2, b3c3 = b3 * c3;

            double A = -a1 * b1c1 * e2d3 + a1 * b1c1 * e3d2 - a2 * b2c1 * e2d3 - a2 * b3c1 * e3d3 + a2 * b1c2 * e3d2 + a2 * b1c3 * e3d3 + a3 * b2c1 * e2d2 + a3 * b3c1 * e3d2 - a3 * b1c2 * e2d2 - a3 * b1c3 * e2d3;
            double C = a1 * b3c2 * e3d3 + a1 * b1c2 * e1d3 - a1 * b2c3 * e3d3 - a1 * b2c1 * e3d1 + a2 * b2c2 * e1d3 - a2 * b2c2 * e3d1 + a3 * b2c3 * e1d3 + a3 * b2c1 * e1d1 - a3 * b3c2 * e3d1 - a3 * b1c2 * e1d1;
            double F = a1 * b3c1 * e2d1 + a1 * b3c2 * e2d2 - a1 * b1c3 * e1d2 - a1 * b2c3 * e2d2 - a2 * b3c1 * e1d1 - a2 * b3c2 * e1d2 + a2 * b1c3 * e1d1 + a2 * b2c3 * e2d1 - a3 * b3c3 * e1d2 + a3 * b3c3 * e2d1;
            double B = a1 * b3c1 * e3d3 + a1 * b1c1 * e1d3 - a1 * b1c2 * e2d3 - a1 * b1c3 * e3d3 - a1 * b1c1 * e3d1 + a1 * b2c1 * e3d2 + a2 * b2c1 * e1d3 - a2 * b2c2 * e2d3 - a2 * b3c2 * e3d3 - a2 * b1c2 * e3d1 + a2 * b2c2 * e3d2 + a2 * b2c3 * e3d3 - a3 * b2c3 * e2d3 - a3 * b2c1 * e1d2 - a3 * b2c1 * e2d1 - a3 * b3c1 * e3d1 + a3 * b3c2 * e3d2 + a3 * b1c2 * e1d2 + a3 * b1c2 * e2d1 + a3 * b1c3 * e1d3;
            double D = -a1 * b3c1 * e2d3 + a1 * b1c1 * e2d1 + a1 * b1c2 * e2d2 + a1 * b1c3 * e3d2 - a1 * b1c1 * e1d2 - a1 * b2c1 * e2d2 + a2 * b2c1 * e2d1 + a2 * b3c1 * e3d1 + a2 * b3c1 * e1d3 + a2 * b3c2 * e3d2 - a2 * b1c2 * e1d2 - a2 * b1c3 * e3d1 - a2 * b1c3 * e1d3 - a2 * b2c3 * e2d3 + a3 * b2c3 * e2d2 + a3 * b3c3 * e3d2 - a3 * b3c1 * e1d2 - a3 * b3c2 * e2d2 - a3 * b3c3 * e2d3 + a3 * b1c3 * e2d1;
            double E = -a1 * b3c1 * e3d1 - a1 * b3c2 * e2d3 - a1 * b3c2 * e3d2 - a1 * b1c2 * e1d2 + a1 * b1c3 * e1d3 + a1 * b2c3 * e2d3 + a1 * b2c3 * e3d2 + a1 * b2c1 * e2d1 - a2 * b2c1 * e1d1 - a2 * b2c2 * e1d2 + a2 * b3c2 * e1d3 + a2 * b1c2 * e1d1 + a2 * b2c2 * e2d1 - a2 * b2c3 * e3d1 - a3 * b2c3 * e1d2 + a3 * b3c3 * e1d3 + a3 * b3c1 * e1d1 + a3 * b3c2 * e2d1 - a3 * b3c3 * e3d1 - a3 * b1c3 * e1d1;

            // Scales by the first nonzero of A, B, C, D, E, each compared exactly with zero; e.g.
            // A = 0, B = 4, C = 2 gives B = 1 and C = 0.5. If all five are zero, null is returned
            // even when F is not.
            if (A != 0.0)
            {
                B /= A;
                C /= A;
                D /= A;
                E /= A;
                F /= A;
                A = 1.0;
            }
            else if (B != 0.0)
            {
                C /= B;
                D /= B;
                E /= B;
                F /= B;
                B = 1.0;
            }
            else if (C != 0.0)
            {
                D /= C;
                E /= C;
                F /= C;
                C = 1.0;
            }
            else if (D != 0.0)
            {
                E /= D;
                F /= D;
                D = 1.0;
            }
            else if (E != 0.0)
            {
                F /= E;
                E = 1.0;
            }
            else
            {
                return null;
            }

            return new Conic2d(A, B, C, D, E, F);
        }

        public double A { get { return a; } set { a = value; } }
        public double B { get { return b; } set { b = value; } }
        public double C { get { return c; } set { c = value; } }
        public double D { get { return d; } set { d = value; } }
        public double E { get { return e; } set { e = value; } }
        public double F { get { return f; } set { f = value; } }

        // Finds the polar point of a line (i.e., the pole is the point for which this
        // line is the polar line)

        public Point2d PolarPoint(Line2d l)
        {
            // These are the negated cross product of (Start, 1) and (End, 1), which gives the
            // line's homogeneous coordinates; the sign cancels in the division by z below.
            double x1 = -(l.Start.y - l.End.y);
            double y1 = -(l.End.x - l.Start.x);
            double z1 = -(l.Start.x * l.End.y - l.Start.y * l.End.x);

            // If the conic is not degenerate, use the dual conic
            if (!IsDegenerate)
            {
                Conic2d dc = DualConic;
                // This is the dual matrix times the line, made inhomogeneous by dividing by z; a z
                // of 0 makes both coordinates infinite or NaN.
                double z = x1 * dc.d / 2 + y1 * dc.e / 2 + z1 * dc.f;
                return new Point2d((x1 * dc.a + y1 * dc.b / 2 + z1 * dc.d / 2) / z,
                    (x1 * dc.b / 2 + y1 * dc.c + z1 * dc.e / 2) / z);
            }
            // If it is degenerate, this is a special case:
            else return Center;
        }

        // Finds the center of the conic section, if possible
        public Point2d Center
        {
            get
            {
                // Solves 2a*x + b*y + d = 0 and b*x + 2c*y + e = 0. With a, b and d all zero, the
                // first equation reduces to 0 = 0, which leaves x unconstrained.
                if (a == 0.0 && b == 0.0 && d == 0.0)
                    return null;

                // When the 2x2 part is singular and consistent, the centers form a line and one
                // point on that line is returned. With a zero, b is zero too and d is not, so the
                // equations are inconsistent (a parabola) and the else branch applies.
                if (a != 0.0 && a * c * 4 == b * b && a * e * 2 == b * d)
                {
                    // non-unique solution
                    return new Point2d(-d / (a * 2), 0);
                }
                else
                {
                    // Uses Cramer's rule with det = 4ac - b*b; e.g. x*x + y*y - 2x - 4y = 0 gives
                    // det 4 and centre (1, 2). A det of 0 here gives infinite or NaN coordinates.
                    double det = a * c * 4 - b * b;

                    return new Point2d(
                        (b * e - c * d * 2) / det,
                        (b * d - a * e * 2) / det);
                }
            }
        }

        // Gives the polar line corresponding to the given point if the point is:
        // 1) not coincident with the center and the conic is not a parabola
        // 2) on the outside of the conic
        // 3) any point if the conic is a parabola
        // 4) any point other than the center if the conic is a circle

        public Line2d PolarLine(Point2d p)
        {
            // These are the rows of the symmetric matrix times (p.x, p.y, 1), giving the polar
            // line x1*X + y1*Y = z1. For example, the unit circle and p = (2, 0) give x1 = 2, y1 =
            // 0, z1 = 1, so the vertical branch yields X = 0.5.
            double x1 = p.x * a + p.y * b / 2 + d / 2;
            double y1 = p.x * b / 2 + p.y * c + e / 2;
            double z1 = -(p.x * d / 2 + p.y * e / 2 + f);

            // the desired line...
            Line2d l;

            // Test for degeneracy
            if (Calc.IsZero(x1))
            {
                // This special case can still produce a real finite line
                if (Calc.IsZero(y1))
                    throw new Exception("PolarLine => Line at infinity cannot be created");

                // Produce a horizontal line
                l = new Line2d(-100, z1 / y1, 100, z1 / y1);
            }
            else if (Calc.IsZero(y1))
                l = new Line2d(z1 / x1, -100, z1 / x1, 100);
            else if (Calc.IsZero(z1))
                l = new Line2d(0, 0, y1, -x1);
            else
                l = new Line2d(z1 / x1, 0, 0, z1 / y1);

            // Each branch picks two points on x1*X + y1*Y = z1: x or y fixed at ±100 for
            // axis-parallel lines, (0, 0) and (y1, -x1) for a line through the origin, otherwise
            // the two axis intercepts.
            return l;
        }

        /// <summary>
        /// Returns the matrix's adjugate times -1, packed back with the off-diagonal entries
        /// doubled; the sign leaves the curve unchanged. For a nondegenerate conic this is the
        /// inverse up to scale, which is why PolarPoint can map a line to its pole with it.
        /// </summary>
        public Conic2d DualConic
        {
            get
            {
                double A = a;
                double B = b / 2;
                double C = c;
                double Bp = d / 2;
                double Cp = e / 2;
                double D = f;

                return new Conic2d(
                    Cp * Cp - C * D, 2 * (B * D - Bp * Cp),
                    Bp * Bp - A * D, 2 * (C * Bp - B * Cp),
                    2 * (A * Cp - B * Bp), B * B - A * C);
            }
        }

        // The determinant
        public double Determinant
        {
            get
            {
                double A = a;
                double B = b / 2;
                double C = c;
                double Bp = d / 2;
                double Cp = e / 2;
                double D = f;

                // Cofactor expansion along the first row; the unit circle gives -1.
                return A * (C * D - Cp * Cp) - B * (B * D - Bp * Cp) + Bp * (B * Cp - C * Bp);
            }
        }

        // Reports whether the conic is degenerate or not
        public bool IsDegenerate
        {
            get
            {
                return Math.Abs(Determinant) < 1e-100;
            }
        }

        // Extracts the general conic type
        public ConicType Type
        {
            get
            {
                double A = a;
                double B = b / 2;
                double C = c;
                double Bp = d / 2;
                double Cp = e / 2;
                double D = f;

                // det is the 3x3 determinant, det2 is that of the quadratic part, det3 is the sum
                // of the two 2x2 principal minors containing D, and k is the quadratic part's
                // trace. Every test below compares exactly with zero.
                double det = A * (C * D - Cp * Cp) - B * (B * D - Bp * Cp) + Bp * (B * Cp - C * Bp);
                double det2 = A * C - B * B;
                double det3 = C * D - Cp * Cp + (A * D - Bp * Bp);
                double k = A + C;

                // case 1
                if (det != 0)
                {
                    if (det2 > 0)
                    {
                        // A real ellipse needs det and k of opposite sign: x*x + y*y - 1 gives det
                        // -1 and k 2, a Circle, while x*x + y*y + 1 gives det 1, an
                        // ImaginaryCircle.
                        if (det * k < 0)
                        {
                            if (A == C && B == 0)
                                return ConicType.Circle;
                            else
                                return ConicType.Ellipse;
                        }
                        else
                        {
                            if (A == C && B == 0)
                                return ConicType.ImaginaryCircle;
                            else
                                return ConicType.ImaginaryEllipse;
                        }
                    }
                    else if (det2 < 0)
                        return ConicType.Hyperbola;
                    else
                        return ConicType.Parabola;
                }
                // case 2
                else
                {
                    if (det2 < 0)
                        return ConicType.IntersectingLines;
                    else if (det2 > 0)
                        return ConicType.ComplexIntersectingLines;
                    else
                    {
                        // Without quadratic terms, a linear term counts as IntersectingLines and a
                        // lone nonzero constant counts as CoincidentLines.
                        if (A == 0 && B == 0 && C == 0)
                        {
                            if (Bp != 0 || Cp != 0)
                                return ConicType.IntersectingLines;
                            else if (D != 0)
                                return ConicType.CoincidentLines;
                            else
                                return ConicType.Other;
                        }
                        else if (det3 < 0)
                            return ConicType.ParallelLines;
                        else if (det3 > 0)
                            return ConicType.ComplexParallelLines;
                        else
                            return ConicType.CoincidentLines;
                    }
                }
            }
        }

        // Finds the parameters of a regular ellipse
        public void GetEllipseParameters(out double cx, out double cy, out double phi,
            out double width, out double height)
        {
            if (Type != ConicType.Ellipse && Type != ConicType.Circle)
                throw new Exception("Conic2d.GetEllipseParameters => conic is not an ellipse");

            double B = b / 2;
            double C = d / 2;
            double D = e / 2;
            double det = a * c - B * B;
            // When b is negligible against det, the axes are treated as aligned and each
            // coordinate comes from completing its square, giving -d/(2a) and -e/(2c). Otherwise
            // Cramer's rule gives the same point as Center.
            if (Calc.IsZero(B * B / det))
            {
                cx = -C / a;
                cy = -D / c;
            }
            else
            {
                cx = (B * D - c * C) / det;
                cy = (B * C - a * D) / det;
            }

            // g is the conic's value at the centre; dividing the quadratic part by -g makes the
            // ellipse the level set 1 of the form n, m, o. A g near zero is replaced by 1 so the
            // divisions stay finite.
            double g = a * cx * cx + b * cx * cy + c * cy * cy + d * cx + e * cy + f;
            if (Calc.IsZero(g)) g = 1.0;
            double n = -a / g;
            double m = -B / g;
            double o = -c / g;
            // phi follows the direction where the form is smallest, so width is the larger
            // semi-axis: x*x/4 + y*y - 1 = 0 gives n = 0.25, o = 1, phi = 0, width 2 and height 1.
            // Equal n and o with m near zero is a circle, whose phi is fixed at 0.
            if (Calc.Equals(n, o) && Calc.IsZero(m))
                phi = 0.0;
            else
                phi = Math.Atan2(-2 * m, (o - n)) / 2;

            double cphi = Math.Cos(phi), sphi = Math.Sin(phi);
            width = Math.Sqrt(1.0 / (n * cphi * cphi + 2 * m * cphi * sphi + o * sphi * sphi));
            height = Math.Sqrt(1.0 / (n * sphi * sphi - 2 * m * cphi * sphi + o * cphi * cphi));
        }

        /// <summary>
        /// Uses the same centre and normalisation as the ellipse case; det = a*c - m*m is negative
        /// for a hyperbola, so the centre division is defined.
        /// </summary>
        public void GetHyperbolaParameters(out double cx, out double cy, out double phi,
            out double width, out double height)
        {
            if (Type != ConicType.Hyperbola)
                throw new Exception("Conic2d.GetHyperbolaParameters => conic is not a hyperbola");

            double m = b / 2, C = d / 2, D = e / 2;
            double det = a * c - m * m;
            cx = (m * D - c * C) / det;
            cy = (m * C - a * D) / det;

            double l = a * cx * cx + b * cx * cy + c * cy * cy + d * cx + e * cy + f;
            if (Calc.IsZero(l)) l = 1.0;
            double n = -a / l;
            double mp = -m / l;
            double o = -c / l;

            // test for an axis-aligned hyperbola
            if (Calc.IsZero(mp))
            {
                // phi goes on the axis where the normalised form is positive, the transverse axis,
                // which keeps width's square root real. The general branch's angle likewise picks
                // the direction of the larger eigenvalue.
                if (n > 0)
                    phi = 0.0;
                else
                    phi = Math.PI / 2;
            }
            else
                phi = Math.Atan2(2 * mp, (n - o)) / 2;

            double cphi = Math.Cos(phi), sphi = Math.Sin(phi);
            width = Math.Sqrt(1.0 / (n * cphi * cphi + 2 * mp * cphi * sphi + o * sphi * sphi));
            // Along the perpendicular the form is negative, so height is that semi-axis with a
            // minus sign: x*x - y*y - 1 = 0 gives phi = 0, width 1 and height -1.
            height = -Math.Sqrt(-1.0 / (n * sphi * sphi - 2 * mp * cphi * sphi + o * cphi * cphi));
        }

        public double[] GetEquation()
        {
            return new double[] { a, b, c, d, e, f };
        }

        /// <summary>
        /// Shifts the conic by (x, y) by substituting X - x and Y - y. The order of updates
        /// matters: f uses the updated d, whose extra 2a*x*x is offset by the -a*x*x term, and e
        /// changes last because f needs its old value. The unit circle moved by (1, 0) becomes x*x
        /// + y*y - 2x = 0.
        /// </summary>
        public void Translate(double x, double y)
        {
            x = -x;
            y = -y;
            d += 2 * a * x + b * y;
            f += c * y * y - a * x * x + d * x + e * y;
            e += 2 * c * y + b * x;
        }
    }
}

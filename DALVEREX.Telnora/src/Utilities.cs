/*
 * Formats numbers and 2D or 3D points as text with two decimals; e.g. 3.14159 gives "3.14".
 */
using System;
using System.Windows.Forms;

namespace DALVEREX.Telnora
{
    class Utilities
    {
        public static string FormatReal(double r)
        {
            // Replacing commas keeps a dot decimal under comma-decimal cultures, so the commas in
            // a point separate only its coordinates.
            return String.Format("{0:0.00}", r).Replace(",",".");
        }

        public static string FormatPoint(Point2d p)
        {
            return FormatReal(p.x) + "," + FormatReal(p.y);
        }

        public static string FormatPoint(Point3d p)
        {
            return FormatReal(p.x) + "," + FormatReal(p.y) + "," + FormatReal(p.z);
        }
    }
}

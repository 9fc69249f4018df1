using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Turns text of a TrueType font into outlines.
    /// </summary>
    public static class TrueType2d
    {
        /// <summary>
        /// Units per em of the outlines and metrics returned.
        /// </summary>
        private const float EmSize = 100f;

        /// <summary>
        /// Outlines of the text in the font's family and style, 100 units per em, baseline on
        /// y = 0 with y pointing up and the text starting at x = 0. The curves are flattened
        /// within tol. The whole text is one region of closed polylines. advance is the width of
        /// the text (trailing spaces included), height the font's ascent above the baseline,
        /// both in the same units.
        /// </summary>
        public static List<Region2d> DecodeString(Font font, string text, double tol, out double advance, out double height)
        {
            FontFamily family = font.FontFamily;
            FontStyle style = font.Style;
            height = EmSize * family.GetCellAscent(style) / (double)family.GetEmHeight(style);

            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

            using (Font pixelFont = new Font(family, EmSize, style, GraphicsUnit.Pixel))
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.PageUnit = GraphicsUnit.Pixel;
                advance = g.MeasureString(text, pixelFont, PointF.Empty, format).Width;
            }

            // GDI+ has y pointing down from the top of the line, with the baseline at the ascent;
            // libgdiplus may place it elsewhere, so it is taken from the foot of a flat-based glyph.
            double baseline = height;
            using (GraphicsPath probe = new GraphicsPath())
            {
                probe.AddString("H", family, (int)style, EmSize, PointF.Empty, format);
                if (probe.PointCount > 0)
                    baseline = probe.GetBounds().Bottom;
            }

            Region2d region = new Region2d();
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddString(text, family, (int)style, EmSize, PointF.Empty, format);
                if (path.PointCount > 0)
                {
                    path.Flatten(new Matrix(), (float)Math.Max(tol, 1e-4));
                    PointF[] pts = path.PathPoints;
                    byte[] types = path.PathTypes;
                    Poly2d poly = null;
                    for (int i = 0; i < pts.Length; i++)
                    {
                        Point2d p = new Point2d(pts[i].X, baseline - pts[i].Y);
                        if ((types[i] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Start)
                        {
                            AddOutline(region, poly);
                            poly = new Poly2d();
                        }
                        poly.Add(p);
                        if ((types[i] & (byte)PathPointType.CloseSubpath) != 0)
                        {
                            AddOutline(region, poly);
                            poly = null;
                        }
                    }
                    AddOutline(region, poly);
                }
            }
            return new List<Region2d> { region };
        }

        private static void AddOutline(Region2d region, Poly2d poly)
        {
            if (poly == null || poly.NodeCount < 3)
                return;
            poly.Closed = true;
            region.AddRaw(poly);
        }
    }
}

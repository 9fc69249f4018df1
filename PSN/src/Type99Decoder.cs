/*
 * Draws characters of a font dictionary by outlining them with a system font through TrueType2d
 * and feeding the outlines into the graphic state as move and line segments. The constructor picks
 * face and style from the TrueTypeName entry and turns the FontMatrix entries into a Matrix2d.
 * BuildChar composes that matrix with the CTM while the outline is emitted, then advances the
 * current point by the glyph width; when rendering, BeginGlyph and EndGlyph wrap this in a gsave,
 * fill and grestore. CharWidth repeats the measurement without touching the path.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Telnora;
using System.Drawing;
using System.Threading;

namespace PSN {
    internal class Type99Decoder : FontDecoder {
        
        TArray FontMatrix;
        Matrix2d FontMatrixMatrix;
        bool bold, italic;

        Font font;
        internal Type99Decoder(TDict fntdict) : base(fntdict) {
            // A TrueType font has a TrueTypeName field with the same
            // format as the original Microsoft fields in the
            // Enumerate device.
            string fname;
            TName ttn = fntdict.Get(new TName("TrueTypeName", true)) as TName;
            if (ttn == null)
                fname = "Arial";
            else
                fname = ttn.NameString;

            // The name is split on commas: the first part is the face, later parts "B" and "I"
            // turn on bold and italic, and others are ignored, so "Arial,B,I" gives Arial bold
            // italic.
            string[] sa = fname.Split(',');

            fname = sa[0];
            for (int i = 1; i < sa.Length; i++) {
                if (sa[i] == "B")
                    bold = true;
                else if (sa[i] == "I")
                    italic = true;
            }

            FontStyle fs = FontStyle.Regular;
            if (bold) fs |= FontStyle.Bold;
            if (italic) fs |= FontStyle.Italic;

            // The font is created at size 75 and outlines and advances are scaled by 0.01
            // afterwards; CharWidth applies the same 0.01 so widths match the drawn outlines.
            font = new Font(fname, 75f, fs);

            // extract FontMatrix
            FontMatrix = TArray.Cast(fntdict.Get(new TName("FontMatrix", true)));
            // The first six FontMatrix entries become a Matrix2d, each read through TNumber.Cast.
            FontMatrixMatrix = new Matrix2d(
                TNumber.Cast(FontMatrix.RawArray[0]).RealValue,
                TNumber.Cast(FontMatrix.RawArray[1]).RealValue,
                TNumber.Cast(FontMatrix.RawArray[2]).RealValue,
                TNumber.Cast(FontMatrix.RawArray[3]).RealValue,
                TNumber.Cast(FontMatrix.RawArray[4]).RealValue,
                TNumber.Cast(FontMatrix.RawArray[5]).RealValue);
        }

        /// <summary>
        /// Saves the state, then starts a fresh path holding only a moveto at the current point, so
        /// the fill in EndGlyph paints this glyph alone and not the caller's pending path.
        /// </summary>
        void BeginGlyph(ExecutionContext ps) {
            OpGraphicState.gsave(ps);

            Point2d current = ps.GraphicState.CurrentPoint;
            OpPath.newpath(ps);
            ps.PushOp(new TReal(current.x));
            ps.PushOp(new TReal(current.y));
            OpPath.moveto(ps);
        }

        /// <summary>
        /// The current point, already advanced past the glyph by BuildChar, is captured before fill
        /// and grestore; after grestore brings back the caller's state it is reapplied with moveto
        /// so the next character starts after this one.
        /// </summary>
        void EndGlyph(ExecutionContext ps) {
            Point2d current = ps.GraphicState.CurrentPoint;
            OpPaint.fill(ps);
            OpGraphicState.grestore(ps);
            ps.PushOp(new TReal(current.x)); 
            ps.PushOp(new TReal(current.y));
            OpPath.moveto(ps);
        }

        /// <summary>
        /// Only the first region's polygons are emitted, each as a move to its first edge's start
        /// followed by a line to every edge end, all offset by basept; dx comes back scaled by
        /// 0.01, so a raw advance of 50 becomes 0.5.
        /// </summary>
        void InternalDecodeChar(ExecutionContext ps, Point2d basept, int ch, out double dx) {
            double by;
            List<Region2d> poly = TrueType2d.DecodeString(font, 
                new string((char)ch,1), 0.02, out dx, out by);

            // apply the scale
            foreach (Region2d r in poly) {
                r.Scale(0.01);
            }

            dx = dx * 0.01;
            by *= 0.01;

            if (poly.Count > 0) {
                foreach (Poly2d pol in poly[0].Polys) {
                    int edges = pol.EdgeCount;
                    for (int i = 0; i < edges; i++) {
                        Arc2d ar = pol.Arc(i);
                        if (i == 0) {
                            // move to
                            ps.GraphicState.MoveTo(
                                basept.x + ar.Start.x, basept.y + ar.Start.y);
                        }
                        // line to a point
                        ps.GraphicState.LineTo(
                            basept.x + ar.End.X, basept.y + ar.End.Y);
                    }
                }
            }
        }


        internal override void BuildChar(ExecutionContext ps, int ch, bool render)
        {
            if (render)
                BeginGlyph(ps);

            // The font matrix is composed with the CTM only while the outline and advance are
            // emitted; restoring matold afterwards leaves later path operations in the caller's
            // coordinates.
            Matrix2d matold = ps.GraphicState.ctm;
            ps.GraphicState.ctm = FontMatrixMatrix * ps.GraphicState.ctm;

            Point2d current = ps.GraphicState.CurrentPoint;
            double dwidth;
            InternalDecodeChar(ps, current, ch, out dwidth);
            ps.PushOp(new TReal(current.x + dwidth));
            ps.PushOp(new TReal(current.y));
            OpPath.moveto(ps);


            ps.GraphicState.ctm = matold;

            if (render)
                EndGlyph(ps);
        }

        /// <summary>
        /// Measures the glyph again and maps a horizontal advance vector and a vertical vector
        /// through FontMatrix times CTM, returning their lengths; lengths are never negative, so a
        /// matrix that mirrors x still yields a positive width.
        /// </summary>
        internal override void CharWidth(ExecutionContext ps, int ch, out double x, out double y) {
            double dx;
            double by;
            TrueType2d.DecodeString(font,
                new string((char)ch, 1), 0.02, out dx, out by);
            Matrix2d totalm = FontMatrixMatrix * ps.GraphicState.ctm;
            Vector2d vdx = new Vector2d(dx*0.01, 0);
            Vector2d vby = new Vector2d(0, by*0.01);
            vdx.Transform(totalm);
            vby.Transform(totalm);
            x = vdx.Length;
            y = vby.Length;
        }
    }
}

/*
 * Builds BevelPart objects from Lisp-style text through one static LispEngine that defines the
 * functions BEVELPART, RIBBON, POLY, POINT and CONNECTION. Each function reads its arguments in
 * order and returns the matching object, so nested calls such as (BEVELPART 0.1 (RIBBON (POLY
 * (POINT 0 0 0) ...) (POLY ...) (CONNECTION 0.5 0.5))) assemble the whole part. LoadFromText
 * evaluates the text and casts the result.
 */
using System;
using System.Collections.Generic;
using DORROTRA.ILISP;
using DALVEREX.Telnora;

namespace Beveled
{
    public static class BevelPartLoader
    {
        private static LispEngine engine;

        static BevelPartLoader()
        {
            engine = new LispEngine();

            // Thickness first, then ribbons until the arguments run out; an argument of another
            // type fails the cast.
            engine.Defun("BEVELPART", (eng, c) =>
            {
                double th = ReadDouble(ref c);
                List<Ribbon> ribbons = new List<Ribbon>();
                object o = null;
                while ((o = ReadObject(ref c)) != null)
                    ribbons.Add((Ribbon)o);
                return new BevelPart(th, ribbons);
            });

            // The first outline becomes the top, the second the bottom, and any further arguments
            // are connections.
            engine.Defun("RIBBON", (eng, c) =>
            {
                Poly2d top = (Poly2d)ReadObject(ref c);
                Poly2d bot = (Poly2d)ReadObject(ref c);
                Ribbon ribbon = new Ribbon(top, bot);
                object o = null;
                while ((o = ReadObject(ref c)) != null)
                    ribbon.Connections.Add((Connection)o);
                return ribbon;
            });

            engine.Defun("POLY", (eng, c) =>
            {
                object o = null;
                Poly2d poly = new Poly2d();
                while ((o = ReadObject(ref c)) != null)
                    poly.Add((PolyPoint2d)o);
                // Loaded outlines are always marked closed.
                poly.Closed = true;
                return poly;
            });

            engine.Defun("POINT", (eng, c) =>
            {
                double x = ReadDouble(ref c);
                double y = ReadDouble(ref c);
                // The third number is the segment bulge stored with the vertex.
                double bulge = ReadDouble(ref c);
                eng.CheckArgSentinel(c);
                return new PolyPoint2d(x, y, bulge);
            });

            engine.Defun("CONNECTION", (eng, c) =>
            {
                double th = ReadDouble(ref c);
                double tb = ReadDouble(ref c);
                eng.CheckArgSentinel(c);
                return new Connection(th, tb);
            });
        }
        
        public static double ReadDouble(ref Cons c)
        {
            double val = 0;
            engine.GetNumberArg(ref c, ref val);
            return val;
        }

        /// <summary>
        /// Returns null once no argument is left, which ends the reading loops above.
        /// </summary>
        private static object ReadObject(ref Cons c)
        {
            object val = 0;
            if (engine.TryGetArg(ref c, ref val))
                return val;
            return null;
        }

        public static BevelPart LoadFromText(String text)
        {
            return (BevelPart)engine.DoString(text);
        }
    }
}

/*
 * Finds the nearest pair of points between 3d primitives. SegmentSegment clamps the
 * closest-approach parameters to each segment, or compares endpoint distances when no parameters
 * are available. TriangleSegment gathers candidate pairs from an intersection test, the two
 * segment endpoints and the three triangle edges, and ClosestPair picks the shortest of them.
 */
using System;
namespace DALVEREX.Telnora
{
    public static class ClosestPair3d
    {
        /// <summary>
        /// Returns null when no pairs are given; on equal distances the earliest pair wins, because
        /// only a strictly shorter pair replaces it.
        /// </summary>
        public static Tuple<Point3d,Point3d> ClosestPair(params Tuple<Point3d, Point3d>[] pairs)
        {
            if (pairs.Length == 0)
                return null;
            double mn = pairs[0].Item1.Distance(pairs[0].Item2);
            Tuple<Point3d,Point3d> near = pairs[0];
            for(int i=1;i<pairs.Length;i++)
            {
                double dist = pairs[i].Item1.Distance(pairs[i].Item2);
                if ( dist < mn)
                {
                    near = pairs[i];
                    mn = dist;
                }
            }
            return near;
        }
        private static double DistTest(Tuple<Point3d, Point3d> p)
        {
            return p.Item1.Distance(p.Item2);
        }
        public static Tuple<Point3d,Point3d> TriangleSegment(Triangle3d tri, Line3d seg)
        {

            // case 1, the segment intersects the triangle
            Point3d res;
            if (Intersect3d.TriangleSegment(tri, seg, out res))
            {
                // An intersection returns the same point twice, meaning a distance of zero.
                Tuple<Point3d, Point3d> tp1 = new Tuple<Point3d, Point3d>(res, new Point3d(res));
                return tp1;
            }
            // get closest points to vertices... ( or start/end )
            
        
            res = tri.ClosestPoint(seg.Start);

            // In every candidate, the first item lies on the triangle and the second on the
            // segment.
            Tuple<Point3d, Point3d> vt1 = new Tuple<Point3d, Point3d>(res, seg.Start);

            res = tri.ClosestPoint(seg.End);

            Tuple<Point3d, Point3d> vt2 = new Tuple<Point3d, Point3d>(res, seg.End);

            Tuple<Point3d, Point3d> l1 = SegmentSegment(new Line3d(tri.p1, tri.p2), seg);
            Tuple<Point3d, Point3d> l2 = SegmentSegment(new Line3d(tri.p2, tri.p3), seg);
            Tuple<Point3d, Point3d> l3 = SegmentSegment(new Line3d(tri.p3, tri.p1), seg);

            return ClosestPair(vt1,vt2,l1,l2,l3 );

        }

        /// <summary>
        /// Calc the closest point between two line-segment.
        /// </summary>
        /// <param name="seg1"></param>
        /// <param name="seg2"></param>
        /// <returns></returns>
        public static Tuple<Point3d,Point3d> SegmentSegment(Line3d seg1, Line3d seg2)
        {
            Point3d s1, s2;
            double t1, t2;
            // When ClosestParams reports failure, all four endpoint-to-other-segment distances are
            // compared and the shortest pair is kept.
            if ( !seg1.ClosestParams( seg2, out t1, out t2 ) )
            {
                // No closest parameters; test the endpoints.
                Point3d temp = seg2.ClosestPoint( seg1.Start );
                double closestDist = seg1.Start.Distance( temp );
                
                s1 = new Point3d(seg1.Start);
                s2 = temp;

                temp = seg2.ClosestPoint( seg1.End );
                double temp2 = seg1.End.Distance(temp);
                if (temp2 < closestDist)
                {
                    closestDist = temp2;
                    s1 = new Point3d( seg1.End );
                    s2 = temp;
                }

                temp = seg1.ClosestPoint(seg2.Start);
                temp2 = seg2.Start.Distance( temp );
                if (temp2 < closestDist)
                {
                    closestDist = temp2;
                    s1 = temp;
                    s2 = new Point3d( seg2.Start );
                }
                temp = seg1.ClosestPoint( seg2.End );
                temp2 = seg2.End.Distance( temp );
                if (temp2 < closestDist)
                {
                    closestDist = temp2;
                    s1 = temp; s2 = new Point3d(seg2.End);
                }
                return new Tuple<Point3d, Point3d>(s1, s2);
            }
            
            
            // Only one out-of-range parameter is clamped, checked t1 first and then t2; for
            // example, t1 = 1.3 snaps s1 to seg1.End and projects it onto seg2, whatever t2 was.
            if (t1 > 1.0)
            {
                s1 = new Point3d( seg1.End );
                s2 = seg2.ClosestPoint( s1 );
            } else if (t1 < 0)
            {
                s1 = new Point3d(seg1.Start);
                s2 = seg2.ClosestPoint(s1);
            }else if (t2 > 1.0)
            {
                s2 = new Point3d( seg2.End );
                s1 = seg1.ClosestPoint( s2 );
            } else if (t2 < 0)
            {
                s2 = new Point3d(seg2.Start);
                s1 = seg1.ClosestPoint(s2);
            } else {
              // Both parameters lie within [0, 1], so each point is evaluated directly on its own
              // segment.
              s1 = seg1.Eval(t1);
              s2 = seg2.Eval( t2 );
            }

            return new  Tuple<Point3d,Point3d>( s1, s2 );
        }

    }
}

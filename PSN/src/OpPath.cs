using DALVEREX.Telnora;
using System.Collections.Generic;
using System;
using System.Drawing.Drawing2D;

namespace PSN
{
	internal class OpPath
	{
		// helper for arcto and arc routines
		internal static Point2d ReadPoint(ExecutionContext ps, int xindex)
		{
			// Reads x at xindex and y at xindex+1, narrowed to float.
			Point2d pt = new Point2d ((float)TNumber.Cast(ps.PeekOp(xindex)).RealValue, (float)TNumber.Cast(ps.PeekOp(xindex+1)).RealValue);
			return pt;
		}
		
		// newpath	-	
		internal static void newpath(ExecutionContext ps)
		{
			ps.GraphicState.NewPath();
		}
		
		// currentpoint	x y
		internal static void currentpoint(ExecutionContext ps)
		{
			Point2d p = ps.GraphicState.CurrentPoint;
			ps.PushOp(new TReal(p.X));
			ps.PushOp(new TReal(p.Y));
		}
		
		// moveto	x y
		internal static void moveto(ExecutionContext ps)
		{
			// Operands are only peeked until the graphics state call succeeds, so a typecheck
			// leaves them on the stack.
			double x = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double y = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			ps.GraphicState.MoveTo(x, y);
			ps.PopOp(2);
		}
		
		// lineto	x y
		internal static void lineto(ExecutionContext ps)
		{
			double x = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double y = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			ps.GraphicState.LineTo(x, y);
			ps.PopOp(2);
		}
		
		// rmoveto	dx dy
		internal static void rmoveto(ExecutionContext ps)
		{
			double x = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double y = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			ps.GraphicState.RMoveTo(x, y);
			ps.PopOp(2);
		}
		
		// rlineto	dx dy
		internal static void rlineto(ExecutionContext ps)
		{
			double x = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double y = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			ps.GraphicState.RLineTo(x, y);
			ps.PopOp(2);
		}
		
		/// <summary>
		/// Control-point distance as a fraction of the radius for a segment of half-angle alpha;
		/// this works out to 4/3*tan(alpha/2). For alpha = pi/4 (a 90 degree segment): ct = 0.2929,
		/// tt = 1, ht = 0.7071, giving 0.5523. A negative alpha gives a negative factor, which
		/// mirrors the controls for clockwise arcs.
		/// </summary>
		private static double BezierPointDistanceFactor(double alpha)
		{
			double ct = 1.0 - System.Math.Cos(alpha);
			double tt = System.Math.Tan(alpha);
			double ht = System.Math.Sqrt(1+tt*tt) - 1.0 + ct;
			return 4.0/3.0 * ct * tt / ht;
		}
		
		private static bool ArcToBezierPoints(double ang1, double ang2, double rad, double x, double y, bool ccw, List<Point2d> pts)
		{
			// Normalize the end angle relative to the start angle according to the direction of rotation
			for (; ccw && (ang2<ang1); ang2+=2*System.Math.PI) {}
			// Counterclockwise lifts ang2 by 2pi until it is at least ang1, and clockwise lowers
			// it until it is at most ang1. For example, ccw from 0 to -90 degrees becomes 0 to 270
			// degrees.
			for (; !ccw && (ang2>ang1); ang2-=2*System.Math.PI) {}
			
			// Determine the number of arc segments to create (where each arc is no larger than 90 degrees).
			double angdif = ccw ? ang2-ang1 : ang1-ang2;
			// 270 degrees gives 3 segments of 90 degrees and 100 degrees gives 2 of 50. Equal
			// angles give zero segments, and the method then returns false with no points added.
			int iAngSegs = (int)System.Math.Ceiling(angdif / (System.Math.PI / 2.0));
			if (iAngSegs <= 0)
				return false;
			
			// Adjust the segment angle depending on whether we are moving clockwise or counterclockwise
			double sepang = ccw ? angdif/iAngSegs : -(angdif/iAngSegs);
			double ang = ang1;
			double sina, cosa;
			double cr = BezierPointDistanceFactor(sepang/2);
			// Each segment appends four points (start, control, control, end), so consecutive
			// segments repeat the shared endpoint.
			for (int i=0; i<iAngSegs; i++)
			{
				double n = ang+sepang;
				
				sina = System.Math.Sin(ang);
				cosa = System.Math.Cos(ang);
				pts.Add(new Point2d(cosa* rad + x, sina* rad + y));
				// The controls sit along the tangent at each end, offset by cr*r from the
				// endpoint.
				pts.Add(new Point2d((cosa-cr*sina)* rad + x, (sina+cr*cosa)* rad + y));
				
				sina = System.Math.Sin(n);
				cosa = System.Math.Cos(n);
				pts.Add(new Point2d((cosa+cr*sina)* rad + x, (sina-cr*cosa)* rad + y));
				pts.Add(new Point2d(cosa* rad + x, sina* rad + y));
				ang = n;
			}
			return true;
		}
		
		/// <summary>
		/// Angles are in radians. The path is first brought to the arc's start, by a line if a
		/// current point exists or by a moveto if not.
		/// </summary>
		internal static void InternalArc(ExecutionContext ps, double x, double y, double r, double ang1, double ang2, bool ccw)
		{
			List<Point2d> pts = new List<Point2d>();

			// If there is a current point then we need to add a connecting line.
			if (ps.GraphicState.HasCurrentPoint())
			{
				Point2d cp = ps.GraphicState.CurrentPoint;
				Point2d st = new Point2d(x+System.Math.Cos(ang1)*r, y+System.Math.Sin(ang1)*r);
				
				// Don't add points that are too close together, in the event that
				// there was an existing point it is likely to cause rounding errors,
				// which is no problem presuming that there is a non-zero length arc
				// added as well.
				if (System.Math.Abs(st.X - cp.X) > 0.000001
				||  System.Math.Abs(st.Y - cp.Y) > 0.000001)
					ps.GraphicState.LineTo(st.x, st.y);
			}
			else
			{
				Point2d st = new Point2d(x+System.Math.Cos(ang1)*r, y+System.Math.Sin(ang1)*r);
				ps.GraphicState.MoveTo(st.x, st.y);
			}

			// Add the actual arc using a series of cubic Bezier curves.
			if (ArcToBezierPoints(ang1, ang2, r, x, y, ccw, pts))
			{
				// pts[i] is skipped because it equals the current point already reached by the
				// line, the moveto or the previous segment.
				for (int i=0; i<pts.Count; i+=4)
				{
					ps.GraphicState.CurveTo(pts[i+1].x, pts[i+1].y,
								pts[i+2].x, pts[i+2].y,
								pts[i+3].x, pts[i+3].y);
				}
			}
		}
		

		// arc	x y r angle1 angle2	-
		internal static void arc(ExecutionContext ps)
		{
			double x = TNumber.Cast(ps.PeekOp(-5)).RealValue;
			double y = TNumber.Cast(ps.PeekOp(-4)).RealValue;
			double r = TNumber.Cast(ps.PeekOp(-3)).RealValue;
			double ang1 = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double ang2 = TNumber.Cast(ps.PeekOp(-1)).RealValue;

			// PostScript gives arc angles in degrees, and they are converted here.
			ang1 = OpMath.DegToRad(ang1);
			ang2 = OpMath.DegToRad(ang2);

			InternalArc(ps, x, y, r, ang1, ang2, true);
			ps.PopOp(5);
		}

		// arcn	x y r angle1 angle2	-
		internal static void arcn(ExecutionContext ps)
		{
			double x = TNumber.Cast(ps.PeekOp(-5)).RealValue;
			double y = TNumber.Cast(ps.PeekOp(-4)).RealValue;
			double r = TNumber.Cast(ps.PeekOp(-3)).RealValue;
			double ang1 = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double ang2 = TNumber.Cast(ps.PeekOp(-1)).RealValue;

			ang1 = OpMath.DegToRad(ang1);
			ang2 = OpMath.DegToRad(ang2);

			// Same as arc but clockwise.
			InternalArc(ps, x, y, r, ang1, ang2, false);
			ps.PopOp(5);
		}
		
		// arcto	x1 y1 x2 y2 r xt1 yt1 xt2 yt2
		internal static void arcto(ExecutionContext ps)
		{
			Point2d pt = ps.GraphicState.CurrentPoint;
			double px = pt.x;
			double py = pt.y;
			
			double x1 = TNumber.Cast(ps.PeekOp(-5)).RealValue;
			double y1 = TNumber.Cast(ps.PeekOp(-4)).RealValue;
			double x2 = TNumber.Cast(ps.PeekOp(-3)).RealValue;
			double y2 = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double r = TNumber.Cast(ps.PeekOp(-1)).RealValue;

			// Determine the angle p1 = px,py => x1,y1 => x2,y2, and sense of rotation, then determine
			// the centre of the arc to be constructed.
			double i = (px-x1)*(py-y2) - (py-y1)*(px-x2);
			bool ccw;
			// i is the cross product of the two legs. Its sign gives the turn direction, and a
			// near-zero value means the three points are collinear.
			if (i > 0.000001)
				ccw = true;
			else
			if (i < -0.000001)
				ccw = false;
			else
			{
				// Collinear points cannot hold a tangent arc. A zero-radius arc at (x1,y1) adds
				// only a line to that corner, and both tangent points are that corner.
				InternalArc(ps, x1, y1, 0, 0, 0, true);
				ps.PopOp(5);
				ps.PushOp(new TReal(x1));
				ps.PushOp(new TReal(y1));
				ps.PushOp(new TReal(x1));
				ps.PushOp(new TReal(y1));
				return;
			}

			// Each leg's direction is turned 90 degrees towards the inside of the turn. Offsetting
			// both legs by r along these normals gives two lines whose intersection is the arc
			// centre.
			double a1 = System.Math.Atan2(y1-py, x1-px) + ((ccw) ? Math.PI/2.0 : -Math.PI/2.0);
			double a2 = System.Math.Atan2(y2-y1, x2-x1) + ((ccw) ? Math.PI/2.0 : -Math.PI/2.0);

			double qx = px + System.Math.Cos(a1) * r;
			double qy = py + System.Math.Sin(a1) * r;
			double ux = x1 + System.Math.Cos(a1) * r;
			double uy = y1 + System.Math.Sin(a1) * r;
			double vx = x1 + System.Math.Cos(a2) * r;
			double vy = y1 + System.Math.Sin(a2) * r;
			double wx = x2 + System.Math.Cos(a2) * r;
			double wy = y2 + System.Math.Sin(a2) * r;
			// t is the determinant of the two offset lines, and topt is the parameter of their
			// intersection along q->u.
			double t = qx * (wy-vy) + ux * (vy-wy) + wx * (uy-qy) + vx * (qy-uy);
			double topt = (qx * (wy-vy) + vx * (qy-wy) + wx * (vy-qy)) / t;
			double cx = qx + topt*(ux-qx);
			double cy = qy + topt*(uy-qy);
			double dx = x1-px;
			double dy = y1-py;
			double dist = dx*dx + dy*dy;
			if (dist < 0.000001)
				throw new Stop(PostScriptError.undefinedresult, "arcto => uncreatable arc #1");
			// The centre is projected onto the first leg to get the first tangent point (ddx,ddy).
			// The same is done on the second leg below to get (ddx2,ddy2).
			double topt2 = ((py-cy)*(py-y1) - (px-cx)*(x1-px))/dist;
			double ddx = px + topt2 * dx;
			double ddy = py + topt2 * dy;

			dx = x2-x1;
			dy = y2-y1;
			dist = dx*dx + dy*dy;
			if (dist < 0.000001)
				throw new Stop(PostScriptError.undefinedresult, "arcto => uncreatable arc #2");
			topt2 = ((y1-cy)*(y1-y2) - (x1-cx)*(x2-x1))/dist;
			double ddx2 = x1 + topt2 * dx;
			double ddy2 = y1 + topt2 * dy;
			
			double sa = System.Math.Atan2(ddy-cy, ddx-cx);
			double ea = System.Math.Atan2(ddy2-cy, ddx2-cx);
			// The arc runs from the first tangent point to the second in the turn direction.
			// InternalArc also draws the straight part up to the first tangent point.
			InternalArc(ps, cx, cy, r, sa, ea, ccw);

			// Replaces x1 y1 x2 y2 r with the two tangent points xt1 yt1 xt2 yt2.
			ps.PopOp(5);
			ps.PushOp(new TReal(ddx));
			ps.PushOp(new TReal(ddy));
			ps.PushOp(new TReal(ddx2));
			ps.PushOp(new TReal(ddy2));
		}

		// flattenpath	-	
		internal static void flattenpath(ExecutionContext ps)
		{
			Matrix m = new Matrix();
			m.Dispose();
		}

		// curveto	x1 y1 x2 y2 x3 y3	-
		internal static void curveto(ExecutionContext ps)
		{
			double x1 = ps.ReadNumber(-6);
			double y1 = ps.ReadNumber(-5);
			double x2 = ps.ReadNumber(-4);
			double y2 = ps.ReadNumber(-3);
			double x3 = ps.ReadNumber(-2);
			double y3 = ps.ReadNumber(-1);
			ps.GraphicState.CurveTo(x1, y1, x2, y2, x3, y3);
			ps.PopOp(6);
		}

		// rcurveto	dx1 dy1 dx2 dy2 dx3 dy3	-
		internal static void rcurveto(ExecutionContext ps)
		{
			double dx1 = ps.ReadNumber(-6);
			double dy1 = ps.ReadNumber(-5);
			double dx2 = ps.ReadNumber(-4);
			double dy2 = ps.ReadNumber(-3);
			double dx3 = ps.ReadNumber(-2);
			double dy3 = ps.ReadNumber(-1);
			ps.GraphicState.RCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
			ps.PopOp(6);
		}

		// closepath	-	
		internal static void closepath(ExecutionContext ps)
		{
			ps.GraphicState.ClosePath(true);
		}

		// reversepath	-
		internal static void reversepath(ExecutionContext ps)
		{
			ps.GraphicState.path.Reverse();
		}

		internal static void clippath(ExecutionContext ps)
		{
			Point2d pt1 = new Point2d();
			Point2d pt2 = new Point2d();

			// Retrieve the entire size of the clipping region defined for the output device
			ps.GraphicState.device.DefaultClip(out pt1.x, out pt1.y, out pt2.x, out pt2.y);

			// Create the existing clipping path output
			ps.GraphicState.NewPath();
			// These points go straight into the path, bypassing the graphics state's
			// MoveTo/LineTo, so the device clip corners are stored as given.
			ps.GraphicState.path.MoveTo(new Point2d(pt1.x, pt1.y));
			ps.GraphicState.path.LineTo(new Point2d(pt2.x, pt1.y));
			ps.GraphicState.path.LineTo(new Point2d(pt2.x, pt2.y));
			ps.GraphicState.path.LineTo(new Point2d(pt1.x, pt2.y));
			ps.GraphicState.path.CloseAll();
		}

		// pathbbox	- llx lly urx ury
		internal static void pathbbox(ExecutionContext ps)
		{
			Path p = ps.GraphicState.path;
			List<SubPath> l = p.SubPaths;

			// First obtain the path surrounding the defined area.
			Extents2d ext = new Extents2d();
			// Control points are included, so a curve can make the box larger than the drawn
			// shape.
			for (int isp=0; isp < l.Count; isp++)
			{
				SubPath sp = (SubPath) (l[isp]);
				for (int ip=0; ip<sp.Points.Count; ip++)
					ext.Append((Point2d) (sp.Points[ip]));
			}
			
			if (!ext.Valid)
				throw new Stop(PostScriptError.nocurrentpoint, "pathbbox => no path defined");

			// Apply the inverse matrix to perform the target conversion into current
			// user space, which is what will be returned to the calling process.
			Matrix2d m = ps.GraphicState.ctm.Inverse;
			// All four corners are mapped, since under a rotation any of them can be outermost.
			Point2d p1 = ext.BottomLeft;
			Point2d p2 = ext.TopRight;
			Point2d p3 = ext.TopLeft;
			Point2d p4 = ext.BottomRight;
			((Geometry2d) p1).Transform(m);
			((Geometry2d) p2).Transform(m);
			((Geometry2d) p3).Transform(m);
			((Geometry2d) p4).Transform(m);

			// Push the user-space coordinate points back onto the stack.
			ps.PushOp(new TReal(Calc.Min(p1.x, p2.x, p3.x, p4.x)));
			ps.PushOp(new TReal(Calc.Min(p1.y, p2.y, p3.y, p4.y)));
			ps.PushOp(new TReal(Calc.Max(p1.x, p2.x, p3.x, p4.x)));
			ps.PushOp(new TReal(Calc.Max(p1.y, p2.y, p3.y, p4.y)));
		}
		
		// initclip	-
		internal static void initclip(ExecutionContext ps)
		{
		}

		// clip	-
		internal static void clip(ExecutionContext ps)
		{
		}

		// eoclip	-
		internal static void eoclip(ExecutionContext ps)
		{
		}
		
		// pathforall	procedure procedure procedure procedure	-
		// "move" is procedure that will take two args (x1, y1) when moveto encountered.
		// "line" is procedure that will take two args (x2, y2) when lineto encountered.
		// "curve" is procedure that will take six args (x11, y11, x22, y22, x3, y3) when curveto encountered.
		// "close" is procedure that will take no args when closepath encountered.
		internal static void pathforall(ExecutionContext ps)
		{
			// Remove the procedures from the operand stack
			TArray move =	ps.ReadProcedure(-4);
			TArray line =	ps.ReadProcedure(-3);
			TArray curve =	ps.ReadProcedure(-2);
			TArray close =	ps.ReadProcedure(-1);
			// All four procedures are checked before any operand is popped.
			ps.PopOp(4);

			Path p = ps.GraphicState.path;

			// Retrieve the inverse conversion matrix to perform conversions into user space.
			Matrix2d m = ps.GraphicState.ctm.Inverse;

			for (int isp=0; isp < p.SubPaths.Count; isp++)
			{
				SubPath sp = p.SubPaths[isp];

				int cp = sp.Points.Count;
				if (cp > 0)
				{
					// Start of the subpath, notify the user of the initial co-ordinates.
					PathPoint p1 = new PathPoint(sp.Points[0]);
					((Geometry2d) p1).Transform(m);
					ps.PushOp(new TReal(p1.x));
					ps.PushOp(new TReal(p1.y));
					move.Exec(ps);

					// i walks segment start points. A LineTo start advances by 1 point and a
					// CurveTo start advances by 3, past both controls to the end point.
					for (int i=0; i<cp-1; )
					{
						PathPointType pt = sp.Points[i].Type;
						if (pt == PathPointType.LineTo)
						{
							p1 = new PathPoint(sp.Points[i+1]);
							((Geometry2d) p1).Transform(m);
							ps.PushOp(new TReal(p1.x));
							ps.PushOp(new TReal(p1.y));
							line.Exec(ps);
							i += 1;
						}
						else
						if (pt == PathPointType.CurveTo)
						{
							PathPoint p2 = new PathPoint(sp.Points[i+1]);
							PathPoint p3 = new PathPoint(sp.Points[i+2]);
							PathPoint p4 = new PathPoint(sp.Points[i+3]);
							((Geometry2d) p2).Transform(m);
							((Geometry2d) p3).Transform(m);
							((Geometry2d) p4).Transform(m);
							ps.PushOp(new TReal(p2.x));
							ps.PushOp(new TReal(p2.y));
							ps.PushOp(new TReal(p3.x));
							ps.PushOp(new TReal(p3.y));
							ps.PushOp(new TReal(p4.x));
							ps.PushOp(new TReal(p4.y));
							curve.Exec(ps);
							i += 3;
						}
					}
					
					// close runs once per closed subpath, after all of its segments.
					if (sp.Closed)
						close.Exec(ps);
				}
			}
		}

		// rectclip	x y w h	-	rectangular area given
		// rectclip	numarray	-
		// rectclip	numstring	-
		internal static void rectclip(ExecutionContext ps)
		{
			TAny v = ps.PeekOp(-1);
		
			if (v is TNumber)
			{
				// A number on top means the x y w h form, which takes four operands. An array or
				// string takes one.
				ps.PopOp(4);
			}
			else
			{
				ps.PopOp(1);
			}
		}

		internal static void Register (Interpreter i)
		{
			i.RegisterSystemOp("newpath", new OperandDelegate(newpath));
			i.RegisterSystemOp("currentpoint", new OperandDelegate(currentpoint));
			i.RegisterSystemOp("moveto", new OperandDelegate(moveto));
			i.RegisterSystemOp("lineto", new OperandDelegate(lineto));
			i.RegisterSystemOp("rlineto", new OperandDelegate(rlineto));
			i.RegisterSystemOp("rmoveto", new OperandDelegate(rmoveto));
			i.RegisterSystemOp("arc", new OperandDelegate(arc));
			i.RegisterSystemOp("arcn", new OperandDelegate(arcn));
			i.RegisterSystemOp("arcto", new OperandDelegate(arcto));
			i.RegisterSystemOp("curveto", new OperandDelegate(curveto));
			i.RegisterSystemOp("rcurveto", new OperandDelegate(rcurveto));
			i.RegisterSystemOp("closepath", new OperandDelegate(closepath));
			i.RegisterSystemOp("flattenpath", new OperandDelegate(flattenpath));
			i.RegisterSystemOp("reversepath", new OperandDelegate(reversepath));
			i.RegisterSystemOp("clippath", new OperandDelegate(clippath));
			i.RegisterSystemOp("pathbbox", new OperandDelegate(pathbbox));
			i.RegisterSystemOp("initclip", new OperandDelegate(initclip));
			i.RegisterSystemOp("clip", new OperandDelegate(clip));
			i.RegisterSystemOp("eoclip", new OperandDelegate(eoclip));
			i.RegisterSystemOp("pathforall", new OperandDelegate(pathforall));
			i.RegisterSystemOp("rectclip", new OperandDelegate(rectclip));
		}
	}
}

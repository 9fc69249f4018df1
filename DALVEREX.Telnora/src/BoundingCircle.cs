/*
 * Finds the smallest circle enclosing a point set with an incremental support-set method.
 * Calculate reduces the input to its convex hull, shuffles it, and keeps a circle defined by one,
 * two or three support points. When a point falls outside, UpdateSupport2 or UpdateSupport3 picks
 * the smallest circle through that point and part of the support that still covers the rest, and
 * rewrites the support list in place. A larger circle restarts the scan from the first point.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	public class BoundingCircle
	{
		// Calculate exact bounding circle

		private static bool Contains(List<Point2d> pnts, List<int> idx, Point2d pt)
		{
			// Points within 1e-6 of a support point count as already present, so near-duplicates
			// never trigger an update.
			for (int i = 0; i < idx.Count; i++)
			{
				if (pnts[idx[i]].Distance(pt) <= 0.000001) return true;
			}

			return false;
		}

		private static bool Contains(Point2d p, Circle2d c, ref double fDistDiff)
		{
			Vector2d j = p - c.Center;
			double fLen = j.Length;
			fDistDiff = fLen - c.Radius;
			return fDistDiff <= 0.0;
		}

		private static Circle2d Circle2P(Point2d p1, Point2d p2)
		{
			Line2d l = new Line2d(p1, p2);
			return new Circle2d(l.MidPoint, l.Length / 2);
		}

		private static Circle2d UpdateSupport2(int i, List<Point2d> pnts, List<int> sup)
		{
			Point2d p0 = pnts[sup[0]];
			Point2d p1 = pnts[sup[1]];
			Point2d p2 = pnts[i];
			Circle2d[] mSqrCntr = new Circle2d[2];

			double fSqrRadius = 1.0e12;
			double fDistDiff = 0.0;
			int iReplace = -1;

			// Tries the two circles with the new point and one support point as diameter. Example:
			// with p0=(0,0), p1=(1,0) and p2=(3,0), the p0–p2 circle has radius 1.5 and covers p1,
			// so sup[1] becomes i.
			mSqrCntr[0] = Circle2P(p0, p2);
			if (Contains(p1, mSqrCntr[0], ref fDistDiff))
			{
				fSqrRadius = mSqrCntr[0].Radius;
				iReplace = 0;
			}

			mSqrCntr[1] = Circle2P(p1, p2);
			if (mSqrCntr[1].Radius < fSqrRadius && Contains(p0, mSqrCntr[1], ref fDistDiff))
			{
				fSqrRadius = mSqrCntr[1].Radius;
				iReplace = 1;
			}

			Circle2d kSqrCntr;
			if (iReplace != -1)
			{
				kSqrCntr = mSqrCntr[iReplace];
				sup[1 - iReplace] = i;
			}
			else
			{
				// If neither diameter circle works, all three points are needed and the support
				// grows to three. A throw from CreateFrom3Points falls back to the p0–p2 diameter
				// circle.
				try
				{
					kSqrCntr = Circle2d.CreateFrom3Points(p0, p1, p2);
				}
				catch
				{
					kSqrCntr = Circle2P(p0, p2);
				}
				sup.Add(i);
			}

			return kSqrCntr;
		}

		private static Circle2d UpdateSupport3(int i, List<Point2d> pnts, List<int> sup)
		{
			Point2d[] akV = { pnts[sup[0]], pnts[sup[1]], pnts[sup[2]] };
			Point2d kP = pnts[i];

			// Candidates 0–2 are diameter circles of kP and one support point; aaiPerm lists that
			// point first, then the two it must cover. Candidates 3–5 pass through kP and two
			// support points; aaiIndex lists the point to be covered last.
			int[,] aaiPerm = { {0,1,2}, {1,0,2}, {2,0,1} };
			int[,] aaiIndex = { {0,1,2}, {0,2,1}, {1,2,0} };
			Circle2d[] akSqrCntr = new Circle2d[6];
			double fSqrRadius = 1.0e12;
			int iReplace = -1;
			int i2;
			double fDistDiff = 0.0;

			double fProSqrRadius = 1.0e12;
			int iProReplace = -1;

			i2 = 0;
			for (int j = 0; j < 3; j++, i2++)
			{
				akSqrCntr[i2] = Circle2P(akV[aaiPerm[j, 0]], kP);

				if (akSqrCntr[i2].Radius < fSqrRadius)
				{
					if (Contains(akV[aaiPerm[j, 1]], akSqrCntr[i2], ref fDistDiff) &&
						Contains(akV[aaiPerm[j, 2]], akSqrCntr[i2], ref fDistDiff))
					{
						fSqrRadius = akSqrCntr[i2].Radius;
						iReplace = i2;
					}
					else if (fDistDiff < fProSqrRadius)
					{
						fProSqrRadius = fDistDiff;
						iProReplace = i2;
					}
				}
			}

			for (int j = 0; j < 3; j++, i2++)
			{
				try
				{
					akSqrCntr[i2] = Circle2d.CreateFrom3Points(akV[aaiIndex[j, 0]], akV[aaiIndex[j, 1]], kP);
				}
				catch (Exception)
				{
					// continue still runs j++ and i2++, so the slot numbers stay matched to the
					// switch cases.
					continue;
				}

				if (akSqrCntr[i2].Radius < fSqrRadius)
				{
					if (Contains(akV[aaiIndex[j, 2]], akSqrCntr[i2], ref fDistDiff))
					{
						fSqrRadius = akSqrCntr[i2].Radius;
						iReplace = i2;
					}
					else if (fDistDiff < fProSqrRadius)
					{
						fProSqrRadius = fDistDiff;
						iProReplace = i2;
					}
				}
			}

			if (iReplace == -1)
				iReplace = iProReplace;

			Circle2d kSqrCntr = akSqrCntr[iReplace];

			// Cases 0–2 cut the support to two: the point paired with kP, plus i (case 2 keeps old
			// sup[2]). Cases 3–5 keep three and put i in place of the point that was only covered.
			switch (iReplace)
			{
				case 0:
					sup[1] = i;
					sup.RemoveAt(sup.Count - 1);
					break;
				case 1:
					sup[0] = i;
					sup.RemoveAt(sup.Count - 1);
					break;
				case 2:
					sup[0] = sup[2];
					sup[1] = i;
					sup.RemoveAt(sup.Count - 1);
					break;
				case 3:
					sup[2] = i;
					break;
				case 4:
					sup[1] = i;
					break;
				case 5:
					sup[0] = i;
					break;
			}

			return kSqrCntr;
		}

		public static Circle2d Calculate(List<Point2d> inpnts)
		{
			// Pull convex hull
			List<Point2d> pnts = ConvexHull2d.GrahamScan(inpnts);
			Calc.RandomShuffle<Point2d>(pnts);

			// Local stuff
			double fCurrError = 0.0;

			// Handle point cases
			if (pnts.Count < 1)
				return new Circle2d();
			else if (pnts.Count < 2)
				return new Circle2d(pnts[0], 0.0);
			else if (pnts.Count < 3)
				return Circle2P(pnts[0], pnts[1]);

			// Start with small circle on any point
			List<int> anSupport = new List<int>();
			Circle2d kSqrCntr = new Circle2d(pnts[0], 0);
			anSupport.Add(0);

			// Run through rest of points
			int i0 = 1;
			int i1 = pnts.Count;
			while (i0 < i1)
			{
				if (!Contains(pnts, anSupport, pnts[i0]))
				{
					if (!Contains(pnts[i0], kSqrCntr, ref fCurrError))
					{
						Circle2d kSqrCntr1;

						if (anSupport.Count == 1)
						{
							kSqrCntr1 = Circle2P(pnts[i0], pnts[anSupport[0]]);
							anSupport.Add(i0);
						}
						else if (anSupport.Count == 2)
						{
							kSqrCntr1 = UpdateSupport2(i0, pnts, anSupport);
						}
						else
						{
							kSqrCntr1 = UpdateSupport3(i0, pnts, anSupport);
						}

						// Only a strictly larger circle is taken. Resetting i0 to 0 and skipping
						// the increment makes every point get rechecked against it.
						if (kSqrCntr1.Radius > kSqrCntr.Radius)
						{
							kSqrCntr = kSqrCntr1;
							i0 = 0;
							continue;
						}
					}
				}

				i0++;
			}

			return kSqrCntr;
		}
	}
}

/*
 * Interpolates vectors of values scattered over the plane. Samples pile up through AddSample,
 * which discards the cached mesh. The next query with three or more samples then rebuilds a
 * Delaunay triangulation, a grid index over its triangles and per-channel value ranges. A query
 * picks the triangle that contains or lies nearest the point, blends its three vertex vectors by
 * barycentric weights and clamps each channel to the observed range. With one sample a query
 * returns a copy of its values, and with two it interpolates along the line through them.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	public class SampleInterpolator2d
	{
		/// <summary>
		/// Keeps the values together with their position, so triangle vertices from the
		/// triangulation lead straight back to their sample data.
		/// </summary>
		private class SamplePoint : Point2d
		{
			public double[] SampleData;

			public SamplePoint(double x, double y, double[] sampleData) : base(x, y)
			{
				SampleData = sampleData;
			}
		}

		private List<SamplePoint> sampledPoints = new List<SamplePoint>();

		public void AddSample(double ax, double by, params double[] sampleValue)
		{
			sampledPoints.Add(new SamplePoint(ax, by, sampleValue));
			// Any new sample invalidates the mesh and the ranges; both are rebuilt on the next
			// query that needs them.
			triangleLUT = null;
			triangleList = null;
		}

		public double[] Interpolate(double ax, double by)
		{
			if (sampledPoints.Count == 0)
			{
				throw new Exception("Failed to interpolate => no samples added");
			}

			if (sampledPoints.Count == 1)
			{
				return CopyArray(sampledPoints[0].SampleData);
			}

			if (sampledPoints.Count == 2)
			{
				return Interpolate2Samples(ax, by, sampledPoints[0], sampledPoints[1]);
			}

			// Kdtree LUT (a KDTree) would be better if it operated on finite triangles instead of points

			if (triangleLUT == null)
			{
				RegenerateTriangleLUT();
			}

			Point2d pos = new Point2d(ax, by);

			Triangle2d tri = FindClosestTriangle(pos);

			double u, v, w;
			tri.GetBarycentricWeights(pos, out u, out v, out w);

			SamplePoint mesh1 = tri.P1 as SamplePoint;
			SamplePoint mesh2 = tri.P2 as SamplePoint;
			SamplePoint mesh3 = tri.P3 as SamplePoint;

			double[] first = mesh1.SampleData;
			double[] second = mesh2.SampleData;
			double[] third = mesh3.SampleData;

			// Only channels present in all three vertices are produced, so the result can be
			// shorter than some samples' arrays.
			int amountSamples = Math.Min(first.Length, Math.Min(second.Length, third.Length));
			double[] res = new double[amountSamples];

			for (int i = 0; i < amountSamples; i++)
			{
				res[i] = (first[i] * u + second[i] * v + third[i] * w);
				// When the point lies outside the chosen triangle some weights go negative and the
				// blend extrapolates. Clamping to the min and max seen across all samples keeps
				// each channel in range.
				res[i] = Calc.Clamp(res[i], minSampleValues[i], maxSampleValues[i]);
			}

			return res;
		}


		/// <summary>
		/// Returning a copy keeps callers from changing stored sample data.
		/// </summary>
		public double[] CopyArray(double[] inarr)
		{
			double[] res = new double[inarr.Length];

			Array.Copy(inarr, res, inarr.Length);

			return res;
		}

		private Triangle2d FindClosestTriangle(Point2d fromPoint)
		{
			Set<Triangle2d> closeList = triangleLUT.FindOverlapping(fromPoint);

			// Candidates come from grid overlap, so a single hit is used without a containment
			// test.
			if (closeList.Count == 1)
			{
				// gamble that we found the right one (we did, if sampled points are not colinear)
				return closeList.Any;
			}

			// With no hits, every kept triangle is scanned. Distance with insideIsZero returns 0
			// for a triangle that contains the point and the edge distance otherwise.
			if (closeList.Count == 0)
			{
				// check everything looking for area that is closest
				double minDistSqr = double.MaxValue;
				Triangle2d closest = null;

				for (int i = 0; i < triangleList.Count; i++)
				{
					Triangle2d tri = triangleList[i];
					double distSqr = tri.Distance(fromPoint, true);
					if (distSqr < minDistSqr)
					{
						minDistSqr = distSqr;
						closest = tri;
					}
				}

				return closest;
			}

			// if we get here, there were intersecting triangles due to round off, or something
			// So we find the closest triangle
			double minDistanceSqr = double.MaxValue;
			// With several hits the smallest distance wins, and a containing triangle scores 0.
			Triangle2d c = null;
			foreach (Triangle2d tri in closeList)
			{
				double distSqr = tri.Distance(fromPoint, true);

				if (distSqr < minDistanceSqr)
				{
					minDistanceSqr = distSqr;
					c = tri;
				}
			}

			return c;
		}

		private void RegenerateTriangleLUT()
		{
			DelanuayIndices ind = AlgoDelaunayTriangulation<SamplePoint>.Calculate(sampledPoints);

			Extents2d extents = SampleBounds;

			// The cell size is one twentieth of the larger bound side, giving about 20 cells along
			// the longer axis; for example, bounds of 100 by 40 give cells of 5.
			triangleLUT = new ExtentsGrid2d<Triangle2d>(Math.Max(extents.Width / 20.0, extents.Height / 20.0));
			triangleList = new List<Triangle2d>();

			int skipped = 0;

			// Indices come in triples, one triple per triangle.
			for (int i = 0; i < ind.TriangleIndices.Count; i += 3)
			{
				int i1 = ind.TriangleIndices[i];
				int i2 = ind.TriangleIndices[i + 1];
				int i3 = ind.TriangleIndices[i + 2];

				// Passing false keeps the original SamplePoint objects as vertices, which
				// Interpolate casts back to read their values.
				Triangle2d tri = new Triangle2d(sampledPoints[i1], sampledPoints[i2], sampledPoints[i3], false);

				const double minSkipArea = 0.001;

				// Triangles with area of 0.001 or less go into neither the grid nor the scan list,
				// so near-collinear slivers never supply blend weights.
				if (tri.Area > minSkipArea)
				{
					triangleLUT.Add(tri);
					triangleList.Add(tri);
				}
				else
				{
					skipped++;
				}
			}

			// get min and max all sample datas
			minSampleValues = new List<double>();
			maxSampleValues = new List<double>();

			foreach (SamplePoint samplePoint in sampledPoints)
			{
				// The lists grow to the longest sample array, and each new slot is seeded from the
				// first sample that has that channel. For example, samples [1,5] and [3] give min
				// [1,5] and max [3,5].
				while (minSampleValues.Count < samplePoint.SampleData.Length)
				{
					minSampleValues.Add(samplePoint.SampleData[minSampleValues.Count]);
				}

				while (maxSampleValues.Count < samplePoint.SampleData.Length)
				{
					maxSampleValues.Add(samplePoint.SampleData[maxSampleValues.Count]);
				}

				for (int i = 0; i < samplePoint.SampleData.Length; i++)
				{
					double samp = samplePoint.SampleData[i];
					if (samp < minSampleValues[i])
					{
						minSampleValues[i] = samp;
					}

					if (samp > maxSampleValues[i])
					{
						maxSampleValues[i] = samp;
					}
				}
			}
		}

		private List<double> minSampleValues;
		private List<double> maxSampleValues;
		private ExtentsGrid2d<Triangle2d> triangleLUT;
		private List<Triangle2d> triangleList;

		private Extents2d SampleBounds
		{
			get
			{
				Extents2d extents = new Extents2d();

				foreach (Point2d sample in sampledPoints)
				{
					extents.Append(sample);
				}

				return extents;
			}
		}

		private double[] Interpolate2Samples(double ax, double by, SamplePoint samplePoint1, SamplePoint samplePoint2)
		{
			// param is the query's position along the line from the first sample to the second; at
			// or beyond either end, that end's values are returned unchanged.
			double param = new Line2d(samplePoint1, samplePoint2).Param(new Point2d(ax, by));

			if (param <= 0)
			{
				return CopyArray(sampledPoints[0].SampleData);
			}

			if (param >= 1)
			{
				return CopyArray(sampledPoints[1].SampleData);
			}

			int amountSamples = Math.Min(samplePoint1.SampleData.Length, samplePoint2.SampleData.Length);
			double[] res = new double[amountSamples];

			for (int i = 0; i < amountSamples; i++)
			{
				res[i] = Calc.Interpolate(samplePoint1.SampleData[i], samplePoint2.SampleData[i], param);
			}

			return res;
		}
	}
}

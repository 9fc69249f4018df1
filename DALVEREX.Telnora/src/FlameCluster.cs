/*
 * Classifies points by local density from their nearest neighbours. Calculate first builds each
 * point's K-nearest list from all pairs, then derives densities, then marks supports and outliers.
 * Type is set during the final loop, so a point's outcome depends on the types already given to
 * its neighbours.
 */
namespace DALVEREX.Telnora {
using System;
using System.Collections.Generic;

public class FlameCluster {
	#region fields
	public List<FlamePoint> Points;
	public int K = 20 ;
	#endregion

	#region methods

	public FlameCluster() {
		Points = new List<FlamePoint>();
	}

	public void Add(Point2d pt) {
		Points.Add(new FlamePoint(pt));		
	}
	public void Calculate(int k) {
		K = k;
		PreparePoints();
		DefineSupports(0.2d);
	}

	/// <summary>
	/// Each pair is measured once and offered to both points.
	/// </summary>
	private void PreparePoints() {
		for (int i = 0; i < Points.Count; i++) {
			for (int j = i + 1; j < Points.Count; j++) {
				double dist = Points[i].Pos.Distance(Points[j].Pos);
				Points[i].UpdateNeighbours(dist,Points[j], K);
				Points[j].UpdateNeighbours(dist,Points[i],K);
			}
		}
	}

	private void DefineSupports(double thd) {
		double dmean = 0;
		double dsqMean = 0;
		double denom = (double)Points.Count;

		foreach (FlamePoint flp in Points) {
			FlamePoint fpnt = flp;
			fpnt.Weights.Clear();
			double kk = fpnt.knn.Count;
			// Weights fall linearly and sum to 1; with kk = 3, fraction is 6 and the weights are
			// 3/6, 2/6, 1/6.
			double fraction = 0.5 * kk * (kk + 1.0);
			for (int i = 0; i < kk; i++)
				fpnt.Weights.Add((kk - i) / fraction);
			fraction = 0.0;
			for (int i = 0; i < kk; i++)
				fraction += fpnt.knn[i].Second;
			// Density is the inverse of the summed neighbour distances, and 1e-6 keeps it finite
			// when that sum is zero.
			fpnt.Density = 1 / (1e-6 + fraction);
			dmean += fpnt.Density;
			dsqMean += fpnt.Density * fpnt.Density;
		}
		dmean /= denom;
		dsqMean /= denom;

		// The threshold becomes the mean density plus thd times the population standard deviation.
		thd = dmean + thd * Math.Sqrt(dsqMean - dmean * dmean);

		foreach (FlamePoint fpt in Points) {
			int kk = fpt.knn.Count;
			double maxfi = 0;
			double minfi = fpt.Density / fpt.knn[0].First.Density;
			for (int i = 0; i < kk; i++) {
				double d = fpt.Density / fpt.knn[i].First.Density;
				if (d >  maxfi)
					maxfi = d;
				if (d < minfi) 
					minfi = d;
				// A neighbour that is already Support or Outlier rules this point out as a
				// support.
				if (fpt.knn[i].First.Type != FlameType.Normal)
					minfi = 0.0;
			}
			// A point at least as dense as every neighbour is a support. One no denser than any
			// neighbour and below the threshold is an outlier.
			if (minfi >= 1.0) {
				fpt.Type = FlameType.Support;
			} else if (maxfi <= 1.0 && fpt.Density < thd) {
				fpt.Type = FlameType.Outlier;
			}
			fpt.FMin = minfi;
			fpt.FMax = maxfi;
		}
	}
	#endregion
}
}

/*
 * Holds one point for FlameCluster with its nearest-neighbour list, weights, density and type.
 * UpdateNeighbours keeps up to k nearest neighbours sorted by ascending distance, and maxdist
 * caches the farthest one kept.
 */
namespace DALVEREX.Telnora {
using System;
using System.Collections.Generic;

public class FlamePoint {
	#region fields
	
	public List<Pair<FlamePoint, double>> knn = new List<Pair<FlamePoint,double>>();	// k nearest neighbours (index, distance)
	public List<double> Weights = new List<double>();

	public Point2d Pos;
	public double Density;
	public FlameType Type = FlameType.Normal;

	public double FMin;
	public double FMax;

	double maxdist;
	#endregion

	public FlamePoint(Point2d pt) {
		Pos = pt;
	}

	public void Clear() {
		knn.Clear();
	}
	private static Comparison<Pair<FlamePoint,double>> at;

	private void Sort() {
		knn.Sort(delegate(Pair<FlamePoint,double> a,Pair<FlamePoint,double> b){ return a.Second.CompareTo(b.Second);});
	}

	public void UpdateNeighbours(double dist, FlamePoint pt, int k) {
		if (knn.Count <= 0) {
			knn.Add(new Pair<FlamePoint, double>(pt, dist));
			maxdist = dist;
			return;
		}
		if (knn.Count < k) {
			knn.Add(new Pair<FlamePoint, double>(pt, dist));
			Sort();
			maxdist = knn[knn.Count - 1].Second;
			return;
		}
		// When the list is full, a point no farther than the current farthest replaces it. With k
		// = 2 and kept [3, 5], distance 4 drops 5 and leaves [3, 4], with maxdist 4.
		if (dist <= maxdist) {
			knn.RemoveAt(knn.Count - 1);
			knn.Add(new Pair<FlamePoint, double>(pt, dist));
			Sort();
			maxdist = knn[knn.Count - 1].Second;
			return;
		}
	}
}
}

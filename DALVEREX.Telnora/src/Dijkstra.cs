/*
 * Single-source shortest paths over caller-owned nodes. Q maps each added node to its outgoing
 * (target, cost) list. Add resets a node and registers it, and Connect appends directed edges.
 * FindShortestPath then fills DistanceFromStart and Previous, and a path is rebuilt by following
 * Previous back from the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVEREX.Telnora {
	public class DijkstraNode {
		public double DistanceFromStart = double.MaxValue;
		public DijkstraNode Previous = null;
		public bool Visited = false;
	}

	public class DijkstraEdge {
		public DijkstraEdge(DijkstraNode from, DijkstraNode to, double cost) {
			Cost = cost;
			From = from;
			To = to;
		}
		public double Cost = 0;
		public DijkstraNode From = null;
		public DijkstraNode To = null;
	}
	public class Dijkstra {

		/// <summary>
		/// Every node that can be reached must have been passed to Add. FindShortestPath looks up
		/// Q[u] for each extracted node, which throws KeyNotFoundException for a node that was
		/// never added.
		/// </summary>
		Dictionary<DijkstraNode, List<System.Tuple<DijkstraNode, double>>> Q = 
			new Dictionary<DijkstraNode, List<System.Tuple<DijkstraNode, double>>>();

		/// <summary>
		/// Node state is reset only here. Running another search needs the nodes added again, or
		/// they keep the distances from the previous run.
		/// </summary>
		public DijkstraNode Add(DijkstraNode node) {
			node.DistanceFromStart = double.MaxValue;
			node.Previous = null;
			node.Visited = false;
			Q[node] = new List<System.Tuple<DijkstraNode, double>>();
			return node;
		}
		public void Connect(DijkstraNode source, DijkstraNode target, double cost) {
			if (Q.TryGetValue (source, out var lst) == false) {
				throw new Exception ("Dijkstra.Connect => source node has to be added to graph before connecting it to another node");
			}
			lst.Add (new System.Tuple<DijkstraNode, double> (target, cost));
		}

		public void FindShortestPath(DijkstraNode start, DijkstraNode end) {
			// A node is queued again whenever its distance strictly improves. An expansion with an
			// older, larger priority then finds no edge it can relax.
			start.DistanceFromStart = 0;

			var priorityQueue = new PriorityQueue<DijkstraNode>();
			priorityQueue.Add(start, 0);

			while (priorityQueue.Count > 0) {
				priorityQueue.Extract (out var u, out var priority);
				var neighbours = Q [u];
				foreach(var me in neighbours) {
					var n = me.Item1;
					var newcost = u.DistanceFromStart + me.Item2;
					if (newcost < n.DistanceFromStart) {
						n.DistanceFromStart = newcost;
						n.Previous = u;
						//	in the priority queue, place the node
						//	according to its new distance
						priorityQueue.Add (n, n.DistanceFromStart);
					}
				}
			}
		}

		/// <summary>
		/// Linear scan for the node with the smallest DistanceFromStart, which is removed from Q
		/// along with its edge list. Returns false when Q is empty or every remaining node still
		/// has double.MaxValue.
		/// </summary>
		bool ExtractMinNode(out DijkstraNode u, out List<System.Tuple<DijkstraNode, double>> neighbours) {
			var min = double.MaxValue;
			u = null;
			neighbours = null;
			foreach (var kv in Q) {
				if (kv.Key.DistanceFromStart < min) {
					min = kv.Key.DistanceFromStart;
					u = kv.Key;
					neighbours = kv.Value;
				}
			}
			if (u != null) {
				Q.Remove(u);
				return true;
			}
			return false;
		}

	}
}

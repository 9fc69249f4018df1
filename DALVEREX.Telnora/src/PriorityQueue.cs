using System.Collections.Generic;

namespace DALVEREX.Telnora
{
	/// <summary>
	/// Min-priority queue (binary heap). An item may be added more than once; each entry comes
	/// out on its own.
	/// </summary>
	public class PriorityQueue<T>
	{
		private List<T> items = new List<T>();
		private List<double> prios = new List<double>();

		public int Count { get { return items.Count; } }

		public void Add(T item, double priority)
		{
			items.Add(item);
			prios.Add(priority);
			// sift up
			int i = items.Count - 1;
			while (i > 0)
			{
				int parent = (i - 1) / 2;
				if (prios[parent] <= prios[i])
					break;
				Swap(i, parent);
				i = parent;
			}
		}

		/// <summary>
		/// Removes the entry with the lowest priority.
		/// </summary>
		public void Extract(out T item, out double priority)
		{
			item = items[0];
			priority = prios[0];
			int last = items.Count - 1;
			Swap(0, last);
			items.RemoveAt(last);
			prios.RemoveAt(last);
			// sift down
			int i = 0;
			while (true)
			{
				int l = 2 * i + 1, r = l + 1, min = i;
				if (l < items.Count && prios[l] < prios[min]) min = l;
				if (r < items.Count && prios[r] < prios[min]) min = r;
				if (min == i)
					break;
				Swap(i, min);
				i = min;
			}
		}

		private void Swap(int a, int b)
		{
			T t = items[a]; items[a] = items[b]; items[b] = t;
			double p = prios[a]; prios[a] = prios[b]; prios[b] = p;
		}
	}
}

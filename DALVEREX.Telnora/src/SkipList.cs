using System;
using System.Collections;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Skip list node
    /// </summary>
    /// <typeparam name="T">Type of the contents</typeparam>
    public class SkipListNode<T>
    {
        private T data;
        private int height = 0;
        private SkipListNode<T>[] next = null;
        private SkipListNode<T>[] prev = null;

        /// <summary>
        /// Create a node
        /// </summary>
        /// <param name="v">Node value</param>
        /// <param name="h">Pre-calculated height</param>
        public SkipListNode(T v, int h)
        {
            if (h < 0) h = 1;
            data = v; height = h;
            next = new SkipListNode<T>[height];
            prev = new SkipListNode<T>[height];
        }

        /// <summary>
        /// Height of the node in the skip-list (number of node-string incoming/outgoing links)
        /// </summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Data held at the node
        /// </summary>
        public T Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// Array of nodes following this node
        /// </summary>
        public SkipListNode<T>[] NextArray
        {
            get { return next; }
            set { next = value; }
        }

        /// <summary>
        /// Array of nodes before this node
        /// </summary>
        public SkipListNode<T>[] PrevArray
        {
            get { return prev; }
            set { prev = value; }
        }

        /// <summary>
        /// The next node in the 0-level list
        /// </summary>
        public SkipListNode<T> Next
        {
            get { return next[0]; }
        }

        /// <summary>
        /// The previous node in the 0-level list
        /// </summary>
        public SkipListNode<T> Prev
        {
            get { return prev[0]; }
        }
    }

    /// <summary>
    /// SkipList class, used for fast data access in medium sized lists; O(log n) in search, insert,
    /// remove, unpractical for tiny lists (3d. ex. planesweep) where O(n) outperforms, as well as large lists
    /// where O(log n) on random numbers are risky, as well as purely queueing lists, where O(1) is better
    /// </summary>
    /// <typeparam name="T">Data type in the list</typeparam>
    public class SkipList<T> : IEnumerable
    {
        /// <summary>
        /// Sentinels are allocated with MaxHeight slots, and node heights are capped at it, so
        /// links never overrun.
        /// </summary>
        const int MaxHeight = 128;

        int cnt = 0;

        /// <summary>
        /// Geometric height. With prob 0.5, a height of at least k has chance 0.5^(k-1), and the
        /// mean is 2. With prob &gt;= 1 every node reaches MaxHeight.
        /// </summary>
        int RandomHeight()
        {
            int h = 1;
            while (rnd.NextDouble() < prob && h < MaxHeight) h++;
            return h;
        }

        Random rnd = new Random();
        double prob = 0.5;
        Comparison<T> compare = null;

        /// <summary>
        /// head and tail are sentinels. Their Height is the number of levels in use, not their
        /// array length.
        /// </summary>
        internal SkipListNode<T> head = new SkipListNode<T>(default(T), MaxHeight);
        internal SkipListNode<T> tail = new SkipListNode<T>(default(T), MaxHeight);

        /// <summary>
        /// Create a list. Please note that the type must implement IComparable, as the default compare-method
        /// uses a type-cast. If the type does not implement IComparable, please use the constructor with
        /// an invokable instance
        /// </summary>
        public SkipList()
        {
            // A T that is not IComparable casts to null and throws on the first comparison.
            compare = new Comparison<T>((a, b) => { return (a as IComparable).CompareTo(b); });
            Clear();
        }

        /// <summary>
        /// Create a list with comparer
        /// </summary>
        /// <param name="comp">Comparer instance</param>
        public SkipList(Comparison<T> comp)
        {
            compare = comp;
            Clear();
        }

        /// <summary>
        /// Clear the list
        /// </summary>
        public void Clear()
        {
            cnt = 0;
            // Height 0 marks the list as empty; First, Last and Find rely on it.
            head.Height = 0; tail.Height = 0;
            head.NextArray[0] = tail; tail.PrevArray[0] = head;
            for (int i = 0; i < MaxHeight; i++)
            {
                head.NextArray[i] = tail;
                tail.PrevArray[i] = head;
            }
        }

        /// <summary>
        /// Probability of adding a level to an inserted node
        /// </summary>
        public double Probability
        {
            get { return prob; }
            set { prob = value; }
        }

        /// <summary>
        /// One of the most important functions - Find an item in the list
        /// </summary>
        /// <param name="val">Value to find</param>
        /// <param name="comp">Comparison delegate</param>
        /// <returns>Node, if found, null if not</returns>
        public SkipListNode<T> Find(T val, Comparison<T> comp)
        {
            // An empty list would read level -1 below.
            if (Count <= 0) return null;

            SkipListNode<T> n = head.NextArray[head.Height - 1];
            for (int i = head.Height - 1; i >= 0; i--)
            {
                // Step off the sentinels so comparisons only meet data nodes.
                if (n == head) n = n.NextArray[i];
                if (n == tail) n = n.PrevArray[i + 1];
                while (n != tail)
                {
                    int cmp = comp(val, n.Data);
                    if (cmp == 0) return n;
                    // Move right while the target is larger. On a smaller node, step back once and
                    // drop a level.
                    if (cmp > 0) n = n.NextArray[i];
                    else
                    {
                        n = n.PrevArray[i]; break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// One of the most important functions - Find an item in the list
        /// </summary>
        /// <param name="val">Value to find</param>
        /// <returns>Node, if found, null if not</returns>
        public SkipListNode<T> Find(T val)
        {
            return Find(val, compare);
        }

        /// <summary>
        /// Another important function - Insert an item into the skip-list
        /// </summary>
        /// <param name="val">Value to insert</param>
        /// <returns>The newly inserted node</returns>
        public SkipListNode<T> Add(T val)
        {
            SkipListNode<T> n = new SkipListNode<T>(val, RandomHeight());
            // The used levels grow to the new node's height before the search, so the new top
            // levels (head linked straight to tail) are linked too.
            if (n.Height > head.Height)
            {
                head.Height = n.Height; tail.Height = n.Height;
            }
            SkipListNode<T> n2 = head.NextArray[head.Height - 1];
            for (int i = head.Height - 1; i >= 0; i--)
            {
                if (n2 == head) n2 = n2.NextArray[i];
                while (n2 != tail)
                {
                    // Equal values stop the scan, so a new node goes before existing equals and
                    // duplicates are allowed.
                    int cmp = compare(val, n2.Data);
                    if (cmp > 0) n2 = n2.NextArray[i];
                    else break;
                }
                // Link only on levels the new node occupies. Above those, resume from the
                // predecessor on the next level down.
                if (i < n.Height)
                {
                    // Insert the node
                    n2.PrevArray[i].NextArray[i] = n;
                    n.PrevArray[i] = n2.PrevArray[i];
                    n.NextArray[i] = n2;
                    n2.PrevArray[i] = n;
                    n2 = n.PrevArray[i];
                }
                else n2 = n2.PrevArray[i];
            }
            cnt++;
            return n;
        }

        /// <summary>
        /// Erase an item, given by a value
        /// </summary>
        /// <param name="val">Value to erase</param>
        /// <returns>Next node after the erased node, null if the node was not found</returns>
        public SkipListNode<T> Erase(T val)
        {
            return Erase(Find(val));
        }

        /// <summary>
        /// Erase an item, given by an instance
        /// </summary>
        /// <param name="node">Node to erase</param>
        /// <returns>Next node after the erased node, null if the node was null</returns>
        public SkipListNode<T> Erase(SkipListNode<T> node)
        {
            // Erase(val) passes null when the value is absent.
            if (node == null) return null;
            // The node must belong to this list. Its own link arrays are left untouched, so
            // reading NextArray[0] afterwards is still valid.
            for (int i = 0; i < node.Height; i++)
            {
                node.PrevArray[i].NextArray[i] = node.NextArray[i];
                node.NextArray[i].PrevArray[i] = node.PrevArray[i];
            }
            cnt--;
            // Empty top levels are dropped so searches start at the highest populated level; an
            // emptied list returns to height 0.
            while (head.Height > 0 && head.NextArray[head.Height - 1] == tail)
            {
                head.Height -= 1; tail.Height -= 1;
            }
            // Returns End when the last node was erased.
            return node.NextArray[0];
        }

        /// <summary>
        /// The first node in the 0-level list
        /// </summary>
        public SkipListNode<T> First
        {
            get { if (head.Height <= 0) return End; return head.NextArray[0]; }
        }

        /// <summary>
        /// The last node in the 0-level list
        /// </summary>
        public SkipListNode<T> Last
        {
            get { if (tail.Height <= 0) return End; return tail.PrevArray[0]; }
        }

        /// <summary>
        /// The end point, equivelant to the null node in a regular linked list
        /// </summary>
        public SkipListNode<T> End
        {
            // The tail sentinel; loops compare against End instead of null.
            get { return tail; }
        }

        /// <summary>
        /// Number of elements
        /// </summary>
        public int Count
        {
            get { return cnt; }
        }

        /// <summary>
        /// Height of the list, not equivalent to Log(n) but some thing similar
        /// </summary>
        public int Height
        {
            get { return head.Height; }
        }

        /// <summary>
        /// Get an enumerator for this list
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return new SkipListEnumerator<T>(this);
        }
    }

    /// <summary>
    /// The enumerator starts on the head sentinel, so reading Current before MoveNext throws.
    /// </summary>
    class SkipListEnumerator <T> : IEnumerator
    {
        private SkipListNode<T> pos;
        private SkipList<T> lst;

        public SkipListEnumerator(SkipList<T> list)
        {
            pos = list.head;
            lst = list;
        }

        public void Reset()
        {
            pos = lst.head;
        }

        public object Current
        {
            get
            {
                if (pos == lst.head) throw new InvalidOperationException();
                return pos.Data;
            }
        }

        public bool MoveNext()
        {
            if (pos == lst.head) pos = lst.First; else pos = pos.Next;
            return (pos != lst.End);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Double linked list
    /// </summary>
    /// <typeparam name="T">Data type</typeparam>
    public class LinkList<T> : IEnumerable
    {
        /// <summary>
        /// first and last are both null exactly when the list is empty.
        /// </summary>
        private LinkListNode<T> first;
        private LinkListNode<T> last;
        private int num;
        
        /// <summary>
        /// New list instance
        /// </summary>
        public LinkList()
        {
            Clear();
        }

        /// <summary>
        /// Clear the list
        /// </summary>
        public void Clear()
        {
            first = null; last = null; num = 0;
        }

        /// <summary>
        /// Converts the list to a standard list
        /// </summary>
        /// <returns></returns>
        public List<T> ToList()
        {
            List<T> res = new List<T>();
            foreach (T v in this) res.Add(v);
            return res;
        }

        /// <summary>
        /// Find an item, given by it's value
        /// </summary>
        /// <param name="obj">Object to find</param>
        /// <returns>Node by the given name, null if not found</returns>
        public LinkListNode<T> Find(T obj)
        {
            for (LinkListNode<T> lst = First; lst != null; lst = lst.Next)
            {
                // This uses the stored item's Equals, so a stored null throws.
                if (lst.Data.Equals(obj)) return lst;
            }
            return null;
        }

        /// <summary>
        /// Add an item to the end of the list
        /// </summary>
        /// <param name="obj">Item to add</param>
        /// <returns>The newly added node</returns>
        public LinkListNode<T> AddLast(T obj)
        {
            LinkListNode<T> node = new LinkListNode<T>();
            node.Data = obj;
            if (first == null)
            {
                first = node;
                last = node;
            }
            else
            {
                last.Next = node;
                node.Prev = last;
                last = node;
            }
            num++;
            return node;
        }

        /// <summary>
        /// Add an item to the beginning of the list
        /// </summary>
        /// <param name="obj">Item to add</param>
        /// <returns>The newly added node</returns>
        public LinkListNode<T> AddFirst(T obj)
        {
            LinkListNode<T> node = new LinkListNode<T>();
            node.Data = obj;
            if (first == null)
            {
                first = node;
                last = node;
            }
            else
            {
                first.Prev = node;
                node.Next = first;
                first = node;
            }
            num++;
            return node;
        }

        /// <summary>
        /// Erase last node in the list
        /// </summary>
        public void EraseLast()
        {
            // On an empty list last is null, so Erase throws.
            Erase(last);
        }

        /// <summary>
        /// Erase the first node in the list
        /// </summary>
        public void EraseFirst()
        {
            Erase(first);
        }

        /// <summary>
        /// Erases a node by an instance
        /// </summary>
        /// <param name="nod">Node to erase</param>
        /// <returns>The next node after the erased node</returns>
        public LinkListNode<T> Erase(LinkListNode<T> nod)
        {
            // A null node or an empty list throws. The node is not checked for belonging to this
            // list.
            if (nod == null || num == 0)
                throw new InvalidOperationException();
            // The erased node keeps its own Next and Prev, so an enumerator standing on it can
            // still move on.
            LinkListNode<T> next = nod.Next;
            if (nod.Prev != null) nod.Prev.Next = nod.Next;
            if (nod.Next != null) nod.Next.Prev = nod.Prev;
            if (nod == first) first = nod.Next;
            if (nod == last) last = nod.Prev;
            num--;
            return next;
        }

        /// <summary>
        /// The first node in the list
        /// </summary>
        public LinkListNode<T> First { get { return first; } }

        /// <summary>
        /// The last node in the list
        /// </summary>
        public LinkListNode<T> Last { get { return last; } }

        /// <summary>
        /// Inserks a node in the list before a given node. If your want to add it first, insert it with where = first.
        /// To add as the last, use where = null, or call AddLast
        /// </summary>
        /// <param name="where">Position to insert before</param>
        /// <param name="data">Data to insert</param>
        /// <returns>New node</returns>
        public LinkListNode<T> Insert(LinkListNode<T> where, T data)
        {
            // A null where appends. A non-null where must belong to this list; this is not
            // checked.
            if (where == null) return AddLast(data);
            LinkListNode<T> nod = new LinkListNode<T>();
            nod.Data = data;
            nod.Next = where;
            nod.Prev = where.Prev;
            if (where.Prev != null) where.Prev.Next = nod;
            where.Prev = nod;
            if (where == first) first = nod;
            num++;
            return nod;
        }

        /// <summary>
        /// Reverse the list
        /// </summary>
        public void Reverse()
        {
            // Each node's links are swapped, then the two ends are exchanged.
            if (first == null) return;
            LinkListNode<T> now = first;
            LinkListNode<T> next;
            while (now != null)
            {
                next = now.Next;
                now.Next = now.Prev;
                now.Prev = next;
                now = next;
            }
            now = first;
            first = last;
            last = now;
        }

        /// <summary>
        /// Sort the list using merge sort
        /// </summary>
        public void Sort()
        {
            // T must implement IComparable; otherwise the cast yields null and CompareTo throws.
            Sort((a, b) => {
                var v = a as IComparable;
                var v2 = b as IComparable;
                return v.CompareTo(v2);
            });
        }

        /// <summary>
        /// Sort the list by a comparer function
        /// </summary>
        /// <param name="comparer">Comparer to use while sorting</param>
        public void Sort(Comparison<T> comparer)
        {
            // Bottom-up merge sort that relinks existing nodes without allocating. Ties take from
            // the left run (<= 0), so the sort is stable.
            if (First == null) return;

            LinkListNode<T> l0, l1, l2, t;
            // Run length doubles each pass: 1, 2, 4 and so on. Five items take passes of 1, 2 and
            // 4, with 3, 2 and 1 merges.
            int psize = 1;
            for (; ; )
            {
                l0 = first;
                first = null;
                t = null;
                int nmerges = 0;
                for (; l0 != null; l0 = l1)
                {
                    nmerges++;
                    l1 = l0;
                    int psize0 = 0;
                    // l1 is advanced past the left run to the start of the right run. psize0 is
                    // the left run's real length, which can be short at the list's end.
                    for (int i = 0; i < psize; i++)
                    {
                        psize0++;
                        l1 = l1.Next;
                        if (l1 == null)
                        {
                            break;
                        }
                    }
                    int psize1 = psize;
                    // Merge until the left run is used up and the right run is used up or hits the
                    // end of the list.
                    while (psize0 > 0 || (psize1 > 0 && l1 != null))
                    {
                        if (psize0 == 0)
                        {
                            l2 = l1;
                            l1 = l1.Next;
                            psize1--;
                        }
                        else if (psize1 == 0 || (l1 == null))
                        {
                            l2 = l0;
                            l0 = l0.Next;
                            psize0--;
                        }
                        else if (comparer(l0.Data, l1.Data) <= 0)
                        {
                            l2 = l0;
                            l0 = l0.Next;
                            psize0--;
                        }
                        else
                        {
                            l2 = l1;
                            l1 = l1.Next;
                            psize1--;
                        }

                        // Prev links are rebuilt while merging, so the list is doubly linked again
                        // after each pass.
                        if (t != null) t.Next = l2; else first = l2;
                        l2.Prev = t;
                        t = l2;
                    }
                }
                // t is non-null here because the empty list returned early.
                t.Next = null;
                last = t;
                // A single merge in a pass means the whole list is one sorted run.
                if (nmerges <= 1) break;
                psize *= 2;
            }
        }

        /// <summary>
        /// Number of data items in the list
        /// </summary>
        public int Count { get { return num; } }

        /// <summary>
        /// Cuts a node out from the list and keeps it (doesn't free memory)
        /// </summary>
        /// <param name="nod">Node to cut</param>
        public void CutNode(LinkListNode<T> nod)
        {
            // The node keeps its Prev and Next so PasteNode can put it back in the same place.
            if (nod == null || num == 0)
                throw new InvalidOperationException();
            if (nod.Prev != null) nod.Prev.Next = nod.Next;
            if (nod.Next != null) nod.Next.Prev = nod.Prev;
            if (nod == first) first = nod.Next;
            if (nod == last) last = nod.Prev;
            num--;
        }

        /// <summary>
        /// Pastes a cut out node back into the list where it was cut out
        /// </summary>
        /// <param name="nod">Node to paste</param>
        public void PasteNode(LinkListNode<T> nod)
        {
            // NOTE: THIS ONLY WORKS FOR NODES CUT OUT USING A CUT OPERATION, AS THEY STILL HOLD THEIR
            // POSITIONAL INFORMATION

            if (nod == null)
                throw new InvalidOperationException();
            
            // Check the list consistency
            if (nod.Prev != null && nod.Prev.Next != nod.Next) throw new Exception("LinkList node cannot be pasted because the list symetry is disformed");
            // The neighbours must still point at each other, so nothing may be added or removed
            // between them after the cut. Adjacent cut nodes must be pasted in reverse order of
            // cutting.
            if (nod.Next != null && nod.Next.Prev != nod.Prev) throw new Exception("LinkList node cannot be pasted because the list symetry is disformed");

            // Paste the node
            if (nod.Prev != null) nod.Prev.Next = nod;
            if (nod.Next != null) nod.Next.Prev = nod;
            // No Prev means the node was first, and no Next means it was last.
            if (nod.Prev == null) first = nod;
            if (nod.Next == null) last = nod;
            num++;
        }

        /// <summary>
        /// Get a list enumerator
        /// </summary>
        /// <returns>An enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            return new LinkListEnumerator<T>(this);
        }

    }

    /// <summary>
    /// Links are read live with no version check, so changes made during enumeration are seen.
    /// </summary>
    class LinkListEnumerator<T> : IEnumerator
    {
        private LinkListNode<T> pos;
        private LinkList<T> lst;

        public LinkListEnumerator(LinkList<T> list)
        {
            pos = null;
            lst = list;
        }

        public void Reset()
        {
            pos = null;
        }

        public object Current
        {
            get
            {
                if (pos == null) throw new InvalidOperationException();
                return pos.Data;
            }
        }

        public bool MoveNext()
        {
            // A null pos means "before the first item"; Reset returns there.
            if (pos == null)
            {
                if (lst.First == null) return false; else
                {
                    pos = lst.First; return true;
                }
            }
            else
            {
                pos = pos.Next; return (pos != null);
            }
        }
    }

    /// <summary>
    /// Node for LinkList
    /// </summary>
    /// <typeparam name="T">Data type</typeparam>
    public class LinkListNode<T>
    {
        private LinkListNode<T> next;
        private LinkListNode<T> prev;
        private T data;

        /// <summary>
        /// Next item in the list
        /// </summary>
        public LinkListNode<T> Next { get { return next; } set { next = value; } }

        /// <summary>
        /// Previous item in the list
        /// </summary>
        public LinkListNode<T> Prev { get { return prev; } set { prev = value; } }

        /// <summary>
        /// Data for the let
        /// </summary>
        public T Data { get { return data; } set { data = value; } }

        /// <summary>
        /// Advance used for random access, useful for randomization and arm picking
        /// NOTE: This function can only be used for randomization if the list is static, otherwize it would race condition
        /// </summary>
        /// <param name="n">How many to advance</param>
        /// <returns>The node advanced</returns>
        public LinkListNode<T> Advance(int n)
        {
            // This function will seem weird for a linked list, but is required for some randomization applications
            LinkListNode<T> res = this;
            int i;
            // n = 0 returns this node. A positive n walks Next and a negative n walks Prev.
            // Walking past either end returns null. The cost is O(|n|).
            if (n > 0)
            {
                for (i = 0; i < n; i++)
                {
                    res = res.Next;
                    if (res == null) return null;
                }
            }
            else
            {
                // Math.Abs throws OverflowException for int.MinValue.
                n = Math.Abs(n);
                for (i = 0; i < n; i++)
                {
                    res = res.Prev;
                    if (res == null) return null;
                }
            }
            return res;
        }
    }
}

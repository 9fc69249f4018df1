/*
 * A generic set that stores its members as the keys of a Dictionary, so membership, counting and
 * enumeration all go through those keys and each element is held once. Equality compares counts
 * first and then membership, and the hash sums the element hashes so that it does not depend on
 * order. Intersection can either narrow this set in place or build a new set by scanning the
 * smaller of two sets.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace DALVEREX.Telnora
{
    public class Set<T> : IEnumerable<T>
    {
        /// <summary>
        /// The keys are the members; the bool value is only ever set to true and is never read.
        /// </summary>
        Dictionary<T, bool> m_lookup = new Dictionary<T, bool>();

        public Set()
        {
        }

        public Set(params T[] elems)
        {
            AddRange(elems);
        }

        public Set(IEnumerable<T> source)
        {
            AddRange(source);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            Set<T> other = obj as Set<T>;
            if (other == null)
                return false;
            else if (Count != other.Count)
                return false;
            else
            {
                // Since neither set holds duplicates, equal counts plus every element of other
                // found here means both hold the same members, e.g. {1,2} equals {2,1}.
                foreach (T elem in other)
                {
                    if (!Contains(elem))
                        return false;
                }
                return true;
            }
        }

        public override int GetHashCode()
        {
            // Summing makes the result independent of enumeration order, so sets that are equal
            // under Equals get the same hash; for ints 1 and 2 the sum is 3 either way.
            int value = 0;
            foreach (T elem in this)
            {
                value += elem.GetHashCode();
            }
            return value;
        }

        public void Add(T element)
        {
            // Indexer assignment instead of Dictionary.Add means re-adding an existing element
            // leaves the set unchanged rather than throwing.
            m_lookup[element] = true;
        }

        public void AddRange(IEnumerable<T> range)
        {
            foreach (T elem in range)
                Add(elem);
        }

        public bool Contains(T element)
        {
            return m_lookup.ContainsKey(element);
        }

        public int Count
        {
            get
            {
                return m_lookup.Keys.Count;
            }
        }

        public override string ToString()
        {
            return "Set of " + Count.ToString() + " elements.";
        }

        public void Clear()
        {
            m_lookup.Clear();
        }

        public void Remove(T element)
        {
            // Removing an element that is absent leaves the set unchanged.
            if (m_lookup.ContainsKey(element))
                m_lookup.Remove(element);
        }

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return m_lookup.Keys.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_lookup.Keys.GetEnumerator();
        }

        #endregion

        #region Set Operations

        public T[] ToArray()
        {
            List<T> list = new List<T>(m_lookup.Keys);
            return list.ToArray();
        }

        public void RemoveRange(IEnumerable<T> range)
        {
            foreach (T elem in range)
                Remove(elem);
        }

        public void IntersectWithRange(IEnumerable<T> range)
        {
            // Collects the elements of range that are already here; after Clear, only those
            // remain, and repeats within range count once.
            Set<T> removed = new Set<T>();
            foreach (T elem in range)
            {
                if (Contains(elem))
                    removed.Add(elem);
            }
            Clear();
            AddRange(removed);
        }

        public static Set<T> Intersect(Set<T> set1, Set<T> set2)
        {
            Set<T> source1 = set1;
            Set<T> source2 = set2;

            // Swaps so the loop runs over the smaller set and looks up in the larger; with counts
            // 3 and 10 that is 3 iterations.
            if(source1.Count > source2.Count)
            {
                Set<T> foo = source1;
                source1 = source2;
                source2 = foo;
            }

            Set<T> result = new Set<T>();
            foreach (T item in source1)
            {
                if (source2.Contains(item))
                    result.Add(item);
            }

            return result;
        }

        #endregion

        public T Any
        {
            get
            {
                if (Count == 0)
                    throw new Exception("Any called on empty set");
                // Returns whichever key the dictionary enumerates first, so which element comes
                // back is not fixed.
                foreach (T elem in this)
                {
                    return elem;
                }
                return default(T);
            }
        }

        public bool Empty
        {
            get
            {
                return Count == 0;
            }
        }
    }
}

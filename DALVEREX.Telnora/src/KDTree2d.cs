using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Generic KD-Tree for use in 2d partitioning of points
    /// </summary>
    public class KDTree2d<T> where T : IPosition2d
    {
        /// <summary>
        /// A null root means the tree is empty.
        /// </summary>
        private KDNode2d<T> root = null;
        private int size = 0;

        /// <summary>
        /// Recursive batch object insertion function, used internally only
        /// </summary>
        /// <param name="data">Data to be inserted</param>
        /// <param name="node">Node to do the insertion into</param>
        /// <param name="level">Recursion level (internal)</param>
        /// <returns>New node</returns>
        private KDNode2d<T> RecursiveInsert(ref T data, ref KDNode2d<T> node, int level)
        {
            // node is passed by reference, so assigning it links the new leaf straight into the
            // parent's Left or Right field.
            if (node == null)
            {

                // Insert at leaf
                node = new KDNode2d<T>();
                node.Data = data;
                size++;
                if (root == null) root = node;
            }
            else
            {
                // Even levels split on X and odd levels on Y. Equal keys go right, so duplicates
                // are kept. The tree is never rebalanced, so sorted input gives list-like depth.
                if ((level == 0 && data.X < node.Data.X) || (level == 1 && data.Y < node.Data.Y))
                {
                    // Insert to left
                    node.Left = RecursiveInsert(ref data, ref node.Left, (level == 0) ? 1 : 0);
                }
                else
                {
                    // Insert to right
                    node.Right = RecursiveInsert(ref data, ref node.Right, (level == 0) ? 1 : 0);
                }
            }
            return node;
        }

        /// <summary>
        /// Recursive range getting function, used internally only
        /// </summary>
        /// <param name="x1">Start X location of the range region</param>
        /// <param name="y1">Start Y</param>
        /// <param name="x2">End X</param>
        /// <param name="y2">End Y</param>
        /// <param name="node">Node to check for inclusion in the given range</param>
        /// <param name="res">A vector to add the ranged items to</param>
        /// <param name="level">Recursion level (internal)</param>
        private void RecursiveGetRange(ref double x1, ref double y1, ref double x2, ref double y2, ref KDNode2d<T> node, ref List<T> res, int level)
        {
            if (node != null)
            {
                // The range is inclusive on all four sides.
                if (x1 <= node.Data.X && node.Data.X <= x2 && y1 <= node.Data.Y && node.Data.Y <= y2)
                    res.Add(node.Data);
                // The left subtree holds keys below this node's key, so it is searched only if the
                // range minimum reaches down to the key. The right subtree holds keys at or above
                // it and is searched only if the range maximum reaches up to the key.
                if (((level == 0) ? (x1) : (y1)) <= ((level == 0) ? (node.Data.X) : (node.Data.Y)))
                    RecursiveGetRange(ref x1, ref y1, ref x2, ref y2, ref node.Left, ref res, (level == 0) ? 1 : 0);
                if (((level == 0) ? (x2) : (y2)) >= ((level == 0) ? (node.Data.X) : (node.Data.Y)))
                    RecursiveGetRange(ref x1, ref y1, ref x2, ref y2, ref node.Right, ref res, (level == 0) ? 1 : 0);
            }
        }

        /// <summary>
        /// Gets a list of nodes in a range defined by two points
        /// </summary>
        /// <param name="x1">Start X of the region</param>
        /// <param name="y1">Start Y</param>
        /// <param name="x2">End X</param>
        /// <param name="y2">End Y</param>
        /// <param name="res">Result vector to store the matches in</param>
        /// <returns>Result vector of nodes in the range</returns>
        public void GetRange(double x1, double y1, double x2, double y2, ref List<T> res)
        {
            double swap;
            // The recursion assumes x1 <= x2 and y1 <= y2, so the corners are put in order first.
            if (x1 > x2) { swap = x1; x1 = x2; x2 = swap; }
            if (y1 > y2) { swap = y1; y1 = y2; y2 = swap; }
            RecursiveGetRange(ref x1, ref y1, ref x2, ref y2, ref root, ref res, 0);
        }

        /// <summary>
        /// Gets a list of values that lies in a specific extents
        /// </summary>
        /// <param name="extents">Extents to get objects from</param>
        /// <returns>List of values</returns>
        public List<T> GetRange(Extents2d extents)
        {
            List<T> res = new List<T>();
            GetRange(extents.Left, extents.Bottom, extents.Right, extents.Top, ref res);
            return res;
        }

        /// <summary>
        /// Insert a piece of data into the tree
        /// </summary>
        /// <param name="data">Data to insert</param>
        /// <returns>New node</returns>
        public KDNode2d<T> Insert(T data)
        {
            // This returns the root, which is the new node only when the tree was empty.
            return RecursiveInsert(ref data, ref root, 0);
        }

        /// <summary>
        /// Clears the data from this tree
        /// </summary>
        public void Clear()
        {
            // Dropping the root releases every node without walking them.
            size = 0;
            root = null;
        }

        /// <summary>
        /// Number of objects in the tree
        /// </summary>
        public int Count { get { return size; } }
    }

    /// <summary>
    /// Data's position is the search key; moving a stored item after insertion breaks the split
    /// ordering.
    /// </summary>
    public class KDNode2d<T> where T : IPosition2d
    {
        public T Data;
        public KDNode2d<T> Left;
        public KDNode2d<T> Right;
    }
}

/*
 * Reports candidate pairs of objects from different sets whose 3D bounding boxes may overlap, by
 * sweeping box corners. Add stores each valid box, inflated by extraInflate, as an insert node at
 * its minimum corner and a remove node at its maximum corner, each pointing at the other.
 * FindOverlaps sorts the nodes, keeps open boxes in a linked list and returns true as soon as the
 * callback does.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DALVEREX.Telnora
{
    public class OverScan3d<T> where T : IExtents3d
    {
        class ScanNode : Point3d
        {
            public ScanNode twin;
            /// <summary>
            /// Filled on a remove node when its twin is inserted, so Erase drops that entry
            /// directly; a remove node still holding null is skipped.
            /// </summary>
            public LinkListNode<ScanNode> delObject;
            public T obj;
            public bool insert;
            public int setIndex;

            public ScanNode(Point3d pos, bool insert, T obj, int setIndex) : base(pos)
            {
                this.obj = obj;
                this.insert = insert;
                this.setIndex = setIndex;
            }
        }

        List<ScanNode> allNodes = new List<ScanNode>();

        public void Add(T obj, int setIndex, double extraInflate = 1e-6)
        {
            if (obj == null)
                return;

            Extents3d ext = obj.Extents;
            if (!ext.Valid)
                return;

            if (extraInflate > 0.0)
                ext.Offset(extraInflate);

            ScanNode start = new ScanNode(ext.MinPoint, true, obj, setIndex);
            ScanNode end = new ScanNode(ext.MaxPoint, false, obj, setIndex);
            start.twin = end;
            end.twin = start;
            allNodes.Add(start);
            allNodes.Add(end);
        }

        public bool FindOverlaps(OverScanCallback<T> cb)
        {
            LinkList<ScanNode> scanList = new LinkList<ScanNode>();
            allNodes.Sort();

            foreach (var node in allNodes)
            {
                if (node.insert)
                {
                    var scan = scanList.First;

                    while (scan != null)
                    {
                        if (node.setIndex == scan.Data.setIndex) { scan = scan.Next; continue; }
                        // Only x extents are filtered; y and z overlap is left to the callback.
                        if (node.x > scan.Data.twin.x) { scan = scan.Next; continue; }
                        if (node.twin.x < scan.Data.x) { scan = scan.Next; continue; }

                        // node intersects scan? execute query.
                        if (cb.Invoke(node.obj, scan.Data.obj))
                            return true;

                        scan = scan.Next;
                    }

                    // Testing before appending offers each pair exactly once, newcomer first.
                    node.twin.delObject = scanList.AddLast(node);
                }
                else
                {
                    if (node.delObject == null) { continue; }

                    scanList.Erase(node.delObject);
                }
            }

            return false;
        }
    }
}

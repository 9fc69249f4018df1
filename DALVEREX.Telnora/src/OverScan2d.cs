/*
 * Finds candidate overlapping pairs among objects from different sets by sweeping bounding-box
 * corners. Add records each box, inflated by extraInflate, as an insert node at its bottom-left
 * and a remove node at its top-right, linked as twins. FindOverlaps sorts the nodes and keeps a
 * list of open boxes. It calls the callback per qualifying pair and stops when the callback
 * returns true.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DALVEREX.Telnora
{
    public class OverScan2d<T> where T : IExtents2d
    {
        class ScanNode : Point2d
        {
            public ScanNode twin;
            /// <summary>
            /// Set on a remove node when its twin enters the active list, so erasing needs no
            /// search; still null means there is nothing to remove.
            /// </summary>
            public LinkListNode<ScanNode> delObject;
            public T obj;
            public bool insert;
            public int setIndex;

            public ScanNode(Point2d pos, bool insert, T obj, int setIndex) : base(pos)
            {
                this.obj = obj;
                this.insert = insert;
                this.setIndex = setIndex;
            }
        }

        List<ScanNode> allNodes = new List<ScanNode>();

        public void Add(T obj, int setIndex, double extraInflate = 1e-6)
        {
            // Null objects and invalid extents are ignored and never reach the callback.
            if (obj == null)
                return;

            Extents2d ext = obj.Extents;
            if (!ext.Valid)
                return;

            if (extraInflate > 0.0)
                ext.Offset(extraInflate);

            ScanNode start = new ScanNode(ext.BottomLeft, true, obj, setIndex);
            ScanNode end = new ScanNode(ext.TopRight, false, obj, setIndex);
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
                        // Only x ranges are compared, so the callback must reject pairs disjoint
                        // in y.
                        if (node.x > scan.Data.twin.x) { scan = scan.Next; continue; }
                        if (node.twin.x < scan.Data.x) { scan = scan.Next; continue; }

                        // node intersects scan? execute query.
                        if (cb.Invoke(node.obj, scan.Data.obj))
                            return true;

                        scan = scan.Next;
                    }

                    // A box is tested against the open ones before joining the list, so each pair
                    // is offered once, newcomer first.
                    node.twin.delObject = scanList.AddLast(node);
                }
                else
                {
                    if (node.delObject == null)
                    {
                        continue;
                    }

                    scanList.Erase(node.delObject);
                }
            }

            return false;
        }
    }
}

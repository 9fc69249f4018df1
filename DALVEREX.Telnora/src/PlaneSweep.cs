using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// Planesweep2D class, to eliminate all Theta(n^2) situations
    /// </summary>
    public class PlaneSweep2d
    {
        /// <summary>
        /// nodes holds two events per added object. active_nodes holds the start events of the
        /// boxes the sweep is currently inside.
        /// </summary>
        private LinkList<PlaneSweepEvent> nodes = new LinkList<PlaneSweepEvent>();
        private LinkList<PlaneSweepEvent> active_nodes = new LinkList<PlaneSweepEvent>();
        private double boxfuzz = 1e-6;

        /// <summary>
        /// Adds an object to be planesweep calculated
        /// </summary>
        /// <param name="obj">Object to add</param>
        /// <param name="id">ID of the object for checking which objects were intersected</param>
        public void Add(IExtents2d obj, int id)
        {
            // Create two events, couple them, and assign them to the list of events to sweep through
            PlaneSweepEvent evts = new PlaneSweepEvent();
            PlaneSweepEvent evte = new PlaneSweepEvent();
            // Twins let each event reach the opposite corner of its box.
            evts.twin = evte;
            evte.twin = evts;
            evts.id = id;
            evte.id = id;
            Extents2d bx = obj.Extents;
            // Do not add invalid extents (they will screw up the entire sweep)
            // NOTE: By not adding the extents to the box, the passed ID will be totally obsolete, which means
            // that it is still up to the user to make sure that passed object is smaller than R^2, which is the same
            // as that the AABB extents are currently
            if (bx.Valid == false) return;
            // The start corner is read before the fuzz is applied, so only the end corner takes
            // the offset.
            evts.evtpos = bx.BottomLeft;
            bx.Offset(boxfuzz); // apply the box fuzz offsetting
            evte.evtpos = bx.TopRight;
            // Only the start event carries the object; Sweep tells start from end by a non-null
            // insobj.
            evts.insobj = obj;

            nodes.Insert(null, evts);
            nodes.Insert(null, evte);
        }

        /// <summary>
        /// Box fuzz is a small ammount added to all the objects when doing the planesweep,
        /// to make sure that objects touching each other's boxes gets recognized as 
        /// overlapping (some time got missed otherwize). This should be fine to keep as default
        /// </summary>
        public double BoxFuzz
        {
            get { return boxfuzz; }
            set { boxfuzz = value; }
        }

        /// <summary>
        /// Do the sweep and calculate the objects
        /// </summary>
        /// <param name="callback">Callback function to be called on object intersection</param>
        /// <param name="res">Result list for any found intersections</param>
        /// <returns>True if intersections were found</returns>
        public bool Sweep(PlaneSweepDelegate callback, ref List<PlaneSweepIntersection> res)
        {
            // Events are ordered by Point2d.CompareTo. Each start must sort before its own end, or
            // the end event finds no delobj to erase.
            nodes.Sort();
            bool found_intersections = false;
            PlaneSweepResult result;

            foreach (PlaneSweepEvent evt in nodes)
            {
                if (evt.insobj != null)
                {
                    // Check for intersections
                    foreach (PlaneSweepEvent evt2 in active_nodes)
                    {
                        // Only start events are active, so evt2.twin is an end. Skip the pair when
                        // their x intervals are disjoint.
                        if (evt.evtpos.x > evt2.twin.evtpos.x || evt.twin.evtpos.x < evt2.evtpos.x)
                        {
                            // No intersection of boxes, no need to do Separating Axis test
                            continue;
                        }

                        // The callback does the real shape test and appends any hits to res.
                        result = callback(evt.insobj, evt2.insobj, evt.id, evt2.id, ref res);
                        if ((result & PlaneSweepResult.IntersectionsFound) == PlaneSweepResult.IntersectionsFound)
                        {
                            found_intersections = true;
                        }
                        // StopSweep ends only the scan of active boxes for this event. The outer
                        // sweep goes on, and this box still becomes active.
                        if ((result & PlaneSweepResult.StopSweep) == PlaneSweepResult.StopSweep)
                        {
                            // NOTE: This break does not break the function but rather the callback iterator
                            break;
                        }
                    }
                    // Add as active node
                    evt.twin.delobj = active_nodes.Insert(null, evt);
                }
                else
                {
                    // Erase the node from the active list
                    active_nodes.Erase(evt.delobj);
                }
            }
            return found_intersections;
        }

        /// <summary>
        /// Clears all objects from the sweep
        /// </summary>
        public void Clear()
        {
            // BoxFuzz is kept across Clear.
            active_nodes.Clear();
            nodes.Clear();
        }
    }

    class PlaneSweepEvent : IComparable
    {
        public PlaneSweepEvent twin;
        public Point2d evtpos;
        public IExtents2d insobj;
        public LinkListNode<PlaneSweepEvent> delobj;
        public int id;

        public int CompareTo(object obj)
        {
            return evtpos.CompareTo(((PlaneSweepEvent)obj).evtpos);
        }
    }

    /// <summary>
    /// Intersection type reports when two objects overlaps
    /// </summary>
    public class PlaneSweepIntersection
    {
        public Point2d Point;
        public int ID1;
        public int ID2;

        public PlaneSweepIntersection(Point2d pos, int id1, int id2)
        {
            Point = pos;
            ID1 = id1;
            ID2 = id2;
        }
    }
}

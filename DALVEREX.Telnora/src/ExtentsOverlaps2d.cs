/*
 * Finds overlapping pairs of 2D extents by passing them through a plane sweep and mapping the ID
 * pairs it reports back to the original objects. The map and the sweeper both number the input by
 * position from 0, so ID 2 means the third element in each. The input is enumerated twice and must
 * yield the same elements in the same order both times.
 */
using System.Collections.Generic;

namespace DALVEREX.Telnora {
    public class ExtentsOverlaps2d {
        public static List<Pair<IExtents2d, IExtents2d>> ComputeOverlappingPairs(IEnumerable<IExtents2d> input) {
            Dictionary<int, IExtents2d> map = BuildMap(input);
            PlaneSweep2d sweep = BuildSweeper(input);
            List<PlaneSweepIntersection> list = Sweep(sweep);
            List<Pair<IExtents2d, IExtents2d>> pairs = BuildPairList(map, list);
            return pairs;
        }


        private static List<PlaneSweepIntersection> Sweep(PlaneSweep2d sweep) {
            List<PlaneSweepIntersection> list = new List<PlaneSweepIntersection>();
            // The list is passed by ref so that ThePlaneSweepDelegate can append pairs to it.
            sweep.Sweep(new PlaneSweepDelegate(ThePlaneSweepDelegate), ref list);
            return list;
        }


        private static List<Pair<IExtents2d, IExtents2d>> BuildPairList(Dictionary<int, IExtents2d> map, List<PlaneSweepIntersection> list) {
            List<Pair<IExtents2d, IExtents2d>> pairs = new List<Pair<IExtents2d, IExtents2d>>();

            foreach (var item in list) {
                // The indexer throws if the sweep reports an ID that BuildMap never assigned.
                pairs.Add(new Pair<IExtents2d, IExtents2d>(map[item.ID1], map[item.ID2]));
            }

            return pairs;
        }

        private static PlaneSweepResult ThePlaneSweepDelegate(IExtents2d o1, IExtents2d o2, int id1, int id2, ref List<PlaneSweepIntersection> result) {
            // Equal IDs mean an element paired with itself, so the pair is not recorded.
            if (id1 == id2) return PlaneSweepResult.NoIntersectionsFound;

            result.Add(new PlaneSweepIntersection(null, id1, id2));
            return PlaneSweepResult.IntersectionsFound;
        }


        private static Dictionary<int, IExtents2d> BuildMap(IEnumerable<IExtents2d> input) {
            Dictionary<int, IExtents2d> map = new Dictionary<int, IExtents2d>();

            int n = 0;
            foreach (var e in input) {
                // Keys count up from 0 in enumeration order, matching the IDs that BuildSweeper
                // assigns.
                map[n++] = e;
            }

            return map;
        }


        private static PlaneSweep2d BuildSweeper(IEnumerable<IExtents2d> input) {
            PlaneSweep2d sweeper = new PlaneSweep2d();

            const double FUZZ = .001d;
            sweeper.BoxFuzz = FUZZ;

            int n = 0;

            foreach (var e in input) {
                sweeper.Add(e, n++);
            }
            
            return sweeper;
        }
    }
}

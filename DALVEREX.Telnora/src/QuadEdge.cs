/*
 * Holds the four linked records of one quad-edge and sets them up as a single isolated edge.
 */
namespace DALVEREX.Telnora
{
    public class QuadEdge
    {
        public Edge[] edges = { new Edge(), new Edge(), new Edge(), new Edge() };

        public QuadEdge()
        {
            for (int i = 0; i < 4; ++i)
            {
                edges[i].qedge = this;
                edges[i].idx = i;
            }
            // Records 0 and 2 each form their own ONext ring, while dual records 1 and 3 point at
            // each other.
            edges[0].next = edges[0];
            edges[1].next = edges[3];
            edges[2].next = edges[2];
            edges[3].next = edges[1];
        }
    }
}

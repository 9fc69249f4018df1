/*
 * Holds the parameter positions on a ribbon's top and bottom outlines that one connection joins.
 */
namespace Beveled
{
    public class Connection
    {
        public readonly double TopParam;
        public readonly double BottomParam;

        public Connection(double topParam, double bottomParam)
        {
            TopParam = topParam;
            BottomParam = bottomParam;
        }
    }
}

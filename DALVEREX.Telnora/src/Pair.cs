namespace DALVEREX.Telnora
{
    /// <summary>
    /// Two values held together; a class, so a pair can be null and shared.
    /// </summary>
    public class Pair<A, B>
    {
        public A First;
        public B Second;

        public Pair()
        {
        }

        public Pair(A first, B second)
        {
            First = first;
            Second = second;
        }
    }
}

/*
 * Holds three values of independent types in one mutable object; the constructor sets all three
 * fields, which stay publicly writable afterwards.
 */
namespace DALVEREX.Telnora
{
    /// <summary>
    /// Three values held together.
    /// </summary>
    public class Tripple<A, B, C>
    {
        public A First;
        public B Second;
        public C Third;

        public Tripple(A first, B second, C third)
        {
            First = first;
            Second = second;
            Third = third;
        }
    }
}

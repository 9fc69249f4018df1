/*
 * Cons cells pair a Car with a Cdr and chain through Cdr to form lists. LispFunction holds a user
 * function's parameter names, required count and body, and TypeT's single shared instance serves
 * as true.
 */
namespace DORROTRA.ILISP {
    public class Cons {
        public object Car = null;
        public object Cdr = null;
        public Cons () {}
        public Cons (object _car) { Car = _car; }
        public Cons (object _car, object _cdr) { Car = _car; Cdr = _cdr; }  

        public override string ToString () {
            return LispEngine.PrincString(this);
        }
    }

    class LispFunction : object {
        public string[] ArgNames = null;
        public int RequiredArguments = 0;
        public Cons Code = null;
    }

    class TypeT {
        public static TypeT T = new TypeT();
    }
}

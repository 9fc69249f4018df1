/*
 * Holds an optional item and runs the given draw callback on it only while an item is set.
 */
namespace Beveled
{
    public class Drawer<T>
    {
        public delegate void Draw(T t);

        private T t;

        public void TurnOff()
        {
            t = default(T);
        }

        public void TurnOn(T t)
        {
            this.t = t;
        }

        public void OnPaint(Draw draw)
        {
            if (t == null)
                return;
            draw(t);
        }
    }
}

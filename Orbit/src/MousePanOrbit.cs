/*
 * Turns mouse button, motion and wheel events into pan, orbit and move calls on an IContext,
 * passing pixel deltas between successive pointer positions. A button-down call must come before
 * motion so that prevx and prevy hold a current position. Panning and orbitting are independent
 * flags, so one move can drive both.
 */
using DALVEREX.Telnora;

namespace Orbit {
    public class MousePanOrbit {
        public interface IContext {
            void HorisontalPan(int units);
            void VerticalPan(int units);
            void HorisontalOrbit(int units);
            void VerticalOrbit(int units);
            void Move(int units, Vector3d dir);
            bool OrbitWholePart { get; }
            int ViewportHeight { get; }
            int NoseYSign { get; }
            int HeadYSign { get; }
        }
        private IContext context;
        private int prevx;
        private int prevy;
        private bool panning=false;
        private bool orbitting=false;
        private int horisontalOrbitSign = 1;
        private int headysign=1;
        private int noseysign=-1;
        private bool orbitwholepart=false;

        public MousePanOrbit(IContext context) {
            this.context = context;
        }

        public void MouseButtonPanDown(int x, int y) {
            SetPrev(x, y);
            panning=true;
        }

        private void SetPrev(int x, int y) {
            prevx = x;
            prevy = y;
        }

        public void MouseMoveTo(int x, int y) {
            int dx, dy;
            ComputeDelta(x, y, out dx, out dy);
            if (panning) {
                context.HorisontalPan(dx);
                context.VerticalPan(dy);
            }
            if (orbitting) {
                // The orbit-whole-part setting is sampled only in MouseOrbitDown, so changing it
                // mid-drag takes effect on the next press; when set, the horizontal orbit
                // direction is reversed.
                if (orbitwholepart) dx *= -1;
                context.HorisontalOrbit(dx);
                context.VerticalOrbit(dy);
            }
            // The previous position is updated on every move, even with neither mode active, so
            // deltas stay relative to the last event.
            SetPrev(x, y);
        }

        private void ComputeDelta(int x, int y, out int dx, out int dy) {
            dx = x - prevx;
            dy = y - prevy;
        }

        public void MouseButtonPanUp(int x, int y) {
            // Applies the final motion before panning stops, whereas MouseOrbitUp discards any
            // motion since the last move.
            MouseMoveTo(x, y);
            panning = false;
        }

        public void MouseOrbitDown(int x, int y) {
            horisontalOrbitSign=y<context.ViewportHeight/2?1:-1;
            noseysign=context.NoseYSign;
            headysign=context.HeadYSign;
            orbitwholepart=context.OrbitWholePart;
            SetPrev(x,y);
            orbitting=true;
        }

        public void MouseOrbitUp(int x, int y) {
            orbitting=false;
        }

        public void MouseWheel(int delta, Vector3d dir) {
            context.Move(delta, dir);
        }
    }
}

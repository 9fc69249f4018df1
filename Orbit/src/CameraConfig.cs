/*
 * Shared static tuning values for camera pan, orbit and zoom speeds, plus lower bounds on pan
 * speed; the fields not marked readonly can be changed at run time and affect every reader.
 */
namespace Orbit {
    public class CameraConfig {
        public static readonly double MaxOrigoDistance=10;
        public static double PanHorisontalSpeed=0.0012;
        public static readonly double MinPanHorisontalSpeed=0;
        public static double PanVerticalSpeed=0.0012;
        public static readonly double MinPanVerticalSpeed=0;
        public static double OrbitHorisontalSpeed=0.3;
        public static double OrbitVerticalSpeed=0.3;
        public static readonly double ZoomOutSpeed=0.002;
        public static readonly double ZoomInSpeed=0.003;
    }
}

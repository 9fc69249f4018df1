/*
 * Holds the display settings as static fields: colors as byte arrays, camera angle and clip
 * distances, fog range, and pick, delete and snap sizes.
 */
using DALVEREX.Telnora;

namespace Beveled
{
    public class VisualConfig
    {
        private static readonly byte triAlhpa = 200;

        /// <summary>
        /// Arrays with four entries carry alpha last; the three-entry ones are RGB only.
        /// </summary>
        public static readonly byte[] RGBEdges = new byte[] { 83, 134, 134, 255 };

        /// <summary>
        /// Top triangles get half the shared alpha (100) and bottom triangles the full 200.
        /// </summary>
        public static readonly byte[] RGBTopTriangles = new byte[] { 83, 134, 134, (byte)(triAlhpa / 2) };
        public static readonly byte[] RGBBottomTriangles = new byte[] { 19, 70, 70, (byte)triAlhpa };
        public static readonly byte[] RGBConnection = new byte[] { 200, 0, 0 };
        public static readonly byte[] RGBConnectionBottom = new byte[] { 75, 0, 0 };
        public static readonly byte[] RGBGround = new byte[] { 64, 64, 64 };
        public static readonly byte[] RGBGroundNearHorizon = new byte[] { 150, 160, 150 };
        public static readonly byte[] RGBFoundation = new byte[] { 150, 150, 150 };
        public static readonly byte[] RGBPicking = new byte[] { 0, 255, 0 };
        /// <summary>
        /// The viewport colors and the numeric settings are not read-only, so they can be changed
        /// at run time.
        /// </summary>
        public static byte[] RGBViewportBottom = new byte[] { 255, 255, 255 };
        public static byte[] RGBViewportTop = new byte[] { 70, 200, 255 };

        public static Angle FieldOfViewVertical = Angle.Degrees(40);

        public static double PickPointSize = 10;
        public static double DeleteCrossSize = 15;
        public static double MagnetoRadius = 30;

        public static double FarPlaneDistance = 12;
        public static double NearPlaneDistance = 0.0001;

        public static float FogStart = 4;
        public static float FogEnd = 9;

        public static double CloseUpDistance = 0.8;
    }
}

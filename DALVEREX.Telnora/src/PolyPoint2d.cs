namespace DALVEREX.Telnora {
    /// <summary>
    /// The polyline point class, for arcs added to the polyline.
    /// </summary>
    public class PolyPoint2d : Point2d {
        /// <summary>
        /// The bulge of the edge starting at this point.
        /// </summary>
        protected double bulge; // "vertex bulge", [-1.0 = cw half circle; 0.0 = line; 1.0 = ccw half circle];

        /// <summary>
        /// Create a new polypoint.
        /// </summary>
        public PolyPoint2d() {
            bulge = 0;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="pp">the polypoint to copy.</param>
        public PolyPoint2d(PolyPoint2d pp)
            : base(pp) {
            bulge = pp.bulge;
        }

        /// <summary>
        /// Create a new polypoint from a point.
        /// </summary>
        /// <param name="point">the base point</param>
        public PolyPoint2d(Point2d point)
            : base(point) {
            bulge = 0;
        }

        /// <summary>
        /// Create a polypoint from a point and bulge.
        /// </summary>
        /// <param name="point">the base point</param>
        /// <param name="_bulge">the bulge</param>
        public PolyPoint2d(Point2d point, double _bulge)
            : base(point) {
            bulge = _bulge;
        }

        /// <summary>
        /// Create a polypoint from coordinates.
        /// </summary>
        /// <param name="_x">x coordinate</param>
        /// <param name="_y">y coordinate</param>
        /// <param name="_bulge">bulge</param>
        public PolyPoint2d(double _x, double _y, double _bulge)
            : base(_x, _y) {
            bulge = _bulge;
        }

        /// <summary>
        /// Get/Set the bulge.
        /// </summary>
        public double Bulge {
            get { return bulge; }
            set { bulge = value; }
        }

        /// <summary>
        /// Transforms a polypoint in the x-y plane using a transform matrix.
        /// </summary>
        /// <param name="matrix">The Matrix2d to transform the point with.</param>
        public new void Transform(Matrix2d matrix) {
            base.Transform(matrix);
            // A mirroring transform reverses orientation, so a counter-clockwise arc becomes
            // clockwise; flipping the sign of the bulge keeps the arc bulging to the same side of
            // its chord.
            if (matrix.IsMirroring())
                bulge = -bulge;
        }

        /// <summary>
        /// Mirror a poly point across the line p1-p2.
        /// </summary>
        /// <param name="p1">First point of the mirror line.</param>
        /// <param name="p2">Second point of the mirror line.</param>
        public new void Mirror(Point2d p1, Point2d p2) {
            base.Mirror(p1, p2);
            // A mirror always reverses orientation, so the bulge sign is always flipped, unlike
            // Transform, which flips it only for mirroring matrices.
            bulge = -bulge;
        }

        /// <summary>
        /// Override of ToString.
        /// </summary>
        /// <returns>Stringified object.</returns>
        public override string ToString() {
            // Only one decimal of the bulge is shown, so 0.25 prints as "0.3" and 0 prints as "0".
            return new Point2d(x, y).ToString() + " bulge=" + string.Format("{0:0.#}", bulge);
        }

        /// <summary>
        /// Converts a PolyPoint2d to a point.
        /// </summary>
        /// <returns>the point without bulge.</returns>
        public Point2d ToPoint() {
            return new Point2d(x, y);
        }
    }
}

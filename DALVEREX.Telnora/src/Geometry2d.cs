namespace DALVEREX.Telnora
{
    /// <summary>
	/// Base class for geometry based entities that operate in 2d.
	/// </summary>
	public abstract class Geometry2d : IExtents2d
	{
		#region Fields

		/// <summary>
		/// Sets a tag object to map own data or relate this object.
		/// </summary>
		public object Tag = null;
		#endregion

		/// <summary>
		/// Get the extents of this object.
		/// </summary>
		public abstract Extents2d Extents { get; }

        #region Functions
        /// <summary>
        /// Transform using a matrix.
        /// </summary>
        /// <param name="matrix">Matrix to transform with.</param>
        public abstract void Transform(Matrix2d matrix);

        /// <summary>
        /// Translation.
        /// </summary>
        /// <param name="dx">X difference.</param>
        /// <param name="dy">Y difference.</param>
        public abstract void Translate(double dx, double dy);

        /// <summary>
        /// Translation.
        /// </summary>
        /// <param name="v">Vector.</param>
        public void Translate(Vector2d v)
        {
            // Subclasses implement only Translate(dx, dy); this overload forwards the vector's
            // components to it, so any override of the two-argument form covers both.
            Translate(v.x, v.y);
        }

        /// <summary>
        /// Mirroring.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <remarks>Use point 1 as mirroring axis start point.</remarks>
        public abstract void Mirror(Point2d p1, Point2d p2);
        
        /// <summary>
        /// Scaling with center.
        /// </summary>
        /// <param name="fac">Scale amount.</param>
        public abstract void Scale(double fac);

        /// <summary>
        /// Scaling with definable center.
        /// </summary>
        /// <param name="fac">Scale amount.</param>
        /// <param name="scale_center">Center to scale.</param>
        public abstract void Scale(double fac, Point2d scale_center);

        /// <summary>
        /// Rotation with definable center.
        /// </summary>
        /// <param name="angle">Angle to rotate.</param>
        /// <param name="rot_center">Rotation center in world space.</param>
        public abstract void Rotate(double angle, Point2d rot_center);

        /// <summary>
        /// Rotation. Default center.
        /// </summary>
        /// <param name="angle">Angle to rotate.</param>
        public abstract void Rotate(double angle);

        /// <summary>
        /// Returns the closest distance from the entity to the point passed.
        /// </summary>
        /// <param name="from">Point to check distance from.</param>
        /// <returns>Distance to the passed point.</returns>
        public abstract double Distance(Point2d from);

        /// <summary>
        /// Converts the geometry object into a region node.
        /// </summary>
        /// <param name="tol">Tolerance.</param>
        public abstract Region2d ToRegion(double tol);

        /// <summary>
        /// Converts the geometry object to a poly object.
        /// </summary>
        /// <param name="tol">Tolerance.</param>
        public Poly2d ToPoly(double tol) { return ToRegion(tol)[0]; }
        #endregion

        /// <summary>
        /// Converts the geometry object to a poly object.
        /// </summary>
        public Poly2d ToPoly() { return ToPoly(0.0001); }


        #region Constructors
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public Geometry2d() { }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="g">Geometry.</param>
        public Geometry2d(Geometry2d g)
		{
			// Tag is the only state held at this level, so it is all the base copies. Only the
			// reference is assigned: when Tag holds a reference type, the new object and g share
			// the same tag instance. Changes made through one are seen through the other.
			Tag = g.Tag;
		}
		#endregion
	}
}

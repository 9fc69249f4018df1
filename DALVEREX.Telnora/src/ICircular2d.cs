namespace DALVEREX.Telnora {
	/// <summary>
	/// Interface for the circular 2d object
	/// </summary>
	public interface ICircular2d {
    /// <summary>
    /// Gets or sets radius
    /// </summary>
    double Radius { get; set;}
    /// <summary>
    /// Gets or sets distance to center
    /// </summary>
    Point2d Center { get; set; }
	}
}

namespace DALVEREX.Telnora {
	/// <summary>
	/// Defines the line cap modes
	/// </summary>
	public enum LineCapMode {
		/// <summary>
		/// Butt is the default value (0) for this enum.
		/// </summary>
		Butt,
		Round,
		Square
	}
}

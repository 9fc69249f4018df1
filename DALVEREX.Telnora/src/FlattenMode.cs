namespace DALVEREX.Telnora {
	/// <summary>
	/// Defines the flatten modes
	/// </summary>
	public enum FlattenMode {
		/// <summary>
		/// Outside is the default value (0) for this enum.
		/// </summary>
		Outside,
		Inside,
		Optimal
	}
}

namespace DALVEREX.Telnora {
	/// <summary>
	/// Defines the offset gap types
	/// </summary>
	public enum OffsetGapType {
		/// <summary>
		/// Extend is the default value (0) for this enum.
		/// </summary>
		Extend,
		Round
	}
}

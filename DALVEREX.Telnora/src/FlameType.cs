namespace DALVEREX.Telnora {
	/// <summary>
	/// Defines the types of flames
	/// </summary>
	public enum FlameType {
		/// <summary>
		/// Values are explicit, so each member keeps its number if the order changes.
		/// </summary>
		Normal=0,
		Support=1,
		Outlier=2
	}
}

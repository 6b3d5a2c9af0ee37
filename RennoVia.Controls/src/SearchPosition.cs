namespace RennoVia.Controls {
	/// <summary>
	/// Where a search step ended.
	/// </summary>
	public enum SearchPosition {
		/// <summary>
		/// Stepping up passed the first hit; nothing is selected
		/// </summary>
		Begin	= 0,
		/// <summary>
		/// Stepping down passed the last hit; nothing is selected
		/// </summary>
		End		= 1,
		/// <summary>
		/// A hit is selected and it is the one the cycle started from
		/// </summary>
		Not		= 2,
		/// <summary>
		/// A hit is selected
		/// </summary>
		Inside	= 3,

		/// <summary>
		/// A hit is selected (the search runs up); same as Inside
		/// </summary>
		Up		= Inside,
		/// <summary>
		/// A hit is selected (the search runs down); same as Inside
		/// </summary>
		Down	= Inside
	}
}

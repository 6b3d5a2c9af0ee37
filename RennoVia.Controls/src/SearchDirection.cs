namespace RennoVia.Controls {
	/// <summary>
	/// Direction of a search through a stream. Down is the same as Forward and Up the same as
	/// Backward.
	/// </summary>
	public enum SearchDirection {
		Forward		= 0,
		Backward	= 1,

		Down		= Forward,
		Up			= Backward
	}
}

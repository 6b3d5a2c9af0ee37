namespace RennoVia.Controls {
	/// <summary>
	/// What the Go to dialog asks for.
	/// </summary>
	public enum GoToType {
		/// <summary>
		/// A line number of the text view
		/// </summary>
		Text
	}
}

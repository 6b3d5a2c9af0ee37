namespace RennoVia.Controls {
	/// <summary>
	/// A control that can move its selection to a place the user asks for.
	/// </summary>
	public interface IPositioner {
		/// <summary>
		/// Asks the user for a place and selects it
		/// </summary>
		void GoTo();
	}
}

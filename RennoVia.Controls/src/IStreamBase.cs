using System.IO;

namespace RennoVia.Controls {
	/// <summary>
	/// A control that shows the content of a stream.
	/// </summary>
	public interface IStreamBase {
		/// <summary>
		/// Stream shown by the control
		/// </summary>
		Stream Stream { get; set; }
	}
}

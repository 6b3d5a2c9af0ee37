using System;
using System.ComponentModel;

namespace RennoVia.Controls.WindowContainer {
	/// <summary>
	/// Handler of a panel's Closing event; setting Cancel keeps the panel shown.
	/// </summary>
	public delegate void ClosingEvent(CancelEventArgs e);
}

using System;

namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// Handlers of the bookmark events of Model; the sender is the bookmark's AcqInfo.
	/// </summary>
	public delegate void BookmarkCreatedEventHandler(object sender, EventArgs e);
	public delegate void BookmarkChangedEventHandler(object sender, EventArgs e);
	public delegate void BookmarkDeletedEventHandler(object sender, EventArgs e);
}

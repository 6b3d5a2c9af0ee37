/*
 * Middle of the hierarchy: derives from StreamControlException and is the base of
 * BytesViewException and DrawHexViewException.
 */
using System;

namespace RennoVia.Controls {

	public class StreamHexViewException : StreamControlException {
		public StreamHexViewException (){}
		public StreamHexViewException (string message) : base (message) {}
		public StreamHexViewException (string message, Exception exception) : base (message, exception) {}
	}
}

/*
 * Byte-view exception; as a StreamHexViewException, handlers catching that type or
 * StreamControlException also catch it.
 */
using System;

namespace RennoVia.Controls {

	public class BytesViewException : StreamHexViewException {
		public BytesViewException () {}
		public BytesViewException (string message) : base (message) {}
		public BytesViewException (string message, Exception exception) : base (message, exception) {}
	}
}

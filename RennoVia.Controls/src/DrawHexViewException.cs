/*
 * Hex-view drawing exception; as a StreamHexViewException, handlers for that type or
 * StreamControlException also catch it.
 */
using System;

namespace RennoVia.Controls {

	public class DrawHexViewException : StreamHexViewException {
		public DrawHexViewException () {}
		public DrawHexViewException (string message) : base (message) {}
		public DrawHexViewException (string message, Exception exception) : base (message, exception) {}
	}
}

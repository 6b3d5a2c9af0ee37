/*
 * Root of the stream-control exception hierarchy, deriving directly from Exception, with
 * constructors that only pass arguments on.
 */
using System;

namespace RennoVia.Controls {

	public class StreamControlException : Exception {
		public StreamControlException (){}
		public StreamControlException (string message) : base (message) {}
		public StreamControlException (string message, Exception exception) : base (message, exception) {}
	}
}

/*
 * Exception for text range drawing; the parameterless form supplies a default message.
 */
using System;

namespace RennoVia.Controls.TextRange {

	public class TextRangeDrawException : Exception {
		public TextRangeDrawException() : base("Text range draw error") {}
		public TextRangeDrawException(string m) : base(m) {}
	}
}

/*
 * Lets text written through a TextWriter appear in a Windows Forms text box. Each Write hands its
 * text to the box's UI thread with Invoke, where AppendText appends it, repaints the box and
 * scrolls to the caret.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace RennoVia.Controls.Utils {
	public class TextBoxWriter : TextWriter{
		private TextBoxBase _textBox;

		public TextBoxWriter(TextBoxBase textBox) {
			_textBox = textBox;
		}
		public override Encoding Encoding
		{
			get
			{
				return Encoding.Unicode;
			}
		}
		/// <summary>
		/// Returns the box's whole text, including text not written through this writer.
		/// </summary>
		public override string ToString()
		{
			return _textBox.Text;
		}

		public override void Write(char value) {
			_textBox.Invoke(new AppendTextDelegate(AppendText), new object[]{new string (value, 1)});
		}

		public override void Write(string value) {
			_textBox.Invoke(new AppendTextDelegate(AppendText), new object[]{value});
		}

		/// <summary>
		/// Checks the slice the way TextWriter does, copies it and appends it as one string; any
		/// exception from Invoke is discarded.
		/// </summary>
		public override void Write(char[] buffer, int index, int count)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException();
			}
			if (index < 0 || count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (index > buffer.Length || index + count > buffer.Length)
			{
				throw new ArgumentException();
			}

			char[] tmpBuffer = new char[count];

			Array.Copy(buffer, index, tmpBuffer, 0, count);

			try
			{
				this._textBox.Invoke
					(new AppendTextDelegate(AppendText), new Object[] {new String(tmpBuffer)});

			}
			catch
			{
			}
		}
		/// <summary>
		/// Runs on the UI thread through Invoke; the refresh and scroll keep the newest text
		/// visible.
		/// </summary>
		public void AppendText(string value)
		{
			_textBox.AppendText(value);
			_textBox.Refresh();
			_textBox.ScrollToCaret();
		}
		public delegate void AppendTextDelegate(string value);
	}
}

using System;

namespace RennoVia.Controls {
	/// <summary>
	/// One message of a MessageListBox: its kind, a caption and the text.
	/// </summary>
	public class ParseMessageEventArgs : EventArgs {
		private ParseMessageType type;
		private string caption;
		private string text;

		public ParseMessageEventArgs(ParseMessageType type, string caption, string text) {
			this.type = type;
			this.caption = caption;
			this.text = text;
		}

		public ParseMessageType Type {
			get { return type; }
		}

		public string Caption {
			get { return caption; }
		}

		public string Text {
			get { return text; }
		}
	}
}

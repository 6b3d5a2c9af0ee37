using System;
using System.Collections;
using RennoVia.Controls;

namespace GALRALIX.AcquisitionResult
{
	/// <summary>
	/// One message of an acquisition's result, as the device informs it: the kind, a caption and
	/// the text. It is kept with the device node in its "[internal]AcqResult" property.
	/// </summary>
	[Serializable]
	public class Message
	{
		private ParseMessageType type = ParseMessageType.None;
		private string caption = "";
		private string text = "";

		public ParseMessageType Type
		{
			get { return type; }
			set { type = value; }
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}
	}

	/// <summary>
	/// The messages of an acquisition, in the order they came.
	/// </summary>
	[Serializable]
	public class MessageCollection : CollectionBase
	{
		public Message this[int index]
		{
			get { return (Message)List[index]; }
		}

		public int Add(Message message)
		{
			return List.Add(message);
		}
	}
}

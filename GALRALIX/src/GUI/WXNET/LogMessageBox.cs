/*
 * IMessageBox that writes messages to a log file instead of showing a dialog, and always answers
 * OK.
 */
using System;
using System.IO;
using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.Common;

namespace GALRALIX.GUI.WXNET
{
	public class LogMessageBox : IMessageBox
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public LogMessageBox()
		{
		}

		#region IMessageBox Members

		public DialogResult Show(string message, string caption)
		{
			// Appends to error.log in the current working directory. Each entry is a timestamped
			// header line, then the caption, then the message.
			StreamWriter sw = new StreamWriter("./error.log",true);
			sw.WriteLine(Header);
			sw.WriteLine(caption);
			sw.WriteLine(message);
			sw.Close();

			return DialogResult.OK;
		}

		/// <summary>
		/// The overloads that take buttons, an icon or a default button ignore those arguments and
		/// write the same entry.
		/// </summary>
		DialogResult IMessageBox.Show(string message, string caption, MessageBoxButtons mbb)
		{
			return Show(message,caption);
		}

		DialogResult IMessageBox.Show(string message, string caption, MessageBoxButtons mbb, MessageBoxIcon mbi)
		{
			return Show(message,caption);
		}

		DialogResult IMessageBox.Show(string message, string caption, MessageBoxButtons mbb, MessageBoxIcon mbi, MessageBoxDefaultButton mbdb)
		{
			return Show(message,caption);
		}
		#endregion

		private string Header
		{
			get
			{
				return " ------------ " + System.DateTime.Now.ToString() + " ------------ " ;
			}
		}
	}
}

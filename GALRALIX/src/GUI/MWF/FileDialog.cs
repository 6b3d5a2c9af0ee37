/*
 * Wraps a Windows Forms open or save dialog behind IFileDialog. Each property passes straight
 * through to the wrapped dialog, and ShowDialog converts its result to the common DialogResult.
 */
namespace GALRALIX.GUI.MWF
{
	using System;
	using GALRALIX.GUI.Interfaces;

	/// <summary>
	/// Open or save file dialog over the Windows Forms dialogs; the Type given to the constructor
	/// chooses which one.
	/// </summary>
	public class FileDialog : GALRALIX.GUI.Interfaces.IFileDialog
	{
		public enum Type
		{
			Open,
			Save
		}

		#region Private members
		private System.Windows.Forms.FileDialog dialog;
		#endregion

		#region Class constructors
		public FileDialog(Type type)
		{
			// Every value other than Open, Save included, creates a save dialog.
			if (type == Type.Open)
				dialog = new System.Windows.Forms.OpenFileDialog();
			else
				dialog = new System.Windows.Forms.SaveFileDialog();
		}
		#endregion

		#region Members of GALRALIX.GUI.Interfaces.IFileDialog
		public string Filter
		{
			get { return dialog.Filter; }
			set { dialog.Filter = value; }
		}

		public int FilterIndex
		{
			get { return dialog.FilterIndex; }
			set { dialog.FilterIndex = value; }
		}

		public string InitialDirectory
		{
			get { return dialog.InitialDirectory; }
			set { dialog.InitialDirectory = value; }
		}

		/// <summary>
		/// Read-only here: it holds the path the user picked once ShowDialog has returned.
		/// </summary>
		public string FileName
		{
			get { return dialog.FileName; }
		}

		public bool RestoreDirectory
		{
			get { return dialog.RestoreDirectory; }
			set { dialog.RestoreDirectory = value; }
		}

		public string Title
		{
			get { return dialog.Title; }
			set { dialog.Title = value; }
		}

		/// <summary>
		/// Blocks until the user closes the dialog; FileName is only meaningful when this returns
		/// the OK result.
		/// </summary>
		public GALRALIX.GUI.Common.DialogResult ShowDialog()
		{
			return Translate.DialogResult.ToCommon(dialog.ShowDialog());
		}
		#endregion
	}
}

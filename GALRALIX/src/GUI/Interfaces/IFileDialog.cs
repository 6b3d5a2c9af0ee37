/*
 * File-dialog contract with filter, folder and title settings, returning the GALRALIX
 * DialogResult.
 */
using GALRALIX.GUI.Common;

namespace GALRALIX.GUI.Interfaces
{
	public interface IFileDialog
	{
		string Filter { get; set; }

		int FilterIndex { get; set; }

		string InitialDirectory { get; set; }

		/// <summary>
		/// Get-only, so callers can read the chosen path but cannot preset it.
		/// </summary>
		string FileName { get; }

		bool RestoreDirectory { get; set; }

		string Title { get; set; }

		GALRALIX.GUI.Common.DialogResult ShowDialog();		
	}
}

/*
 * Dialog contract whose ShowDialog returns the GALRALIX DialogResult, not the Windows Forms one.
 */
using GALRALIX.GUI.Common;

namespace GALRALIX.GUI.Interfaces
{
	public interface IDialog
	{
		GALRALIX.GUI.Common.DialogResult ShowDialog();

		void Close();

		bool Visible { get; set; }
	}
}

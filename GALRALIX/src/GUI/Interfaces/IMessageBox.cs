/*
 * Message-box contract with four Show overloads, each adding one setting to the previous one:
 * buttons, then icon, then default button. Every overload returns the GALRALIX DialogResult.
 */
using GALRALIX.GUI.Common;

namespace GALRALIX.GUI.Interfaces
{
	public interface IMessageBox
	{
		GALRALIX.GUI.Common.DialogResult Show(
			string message, 
			string caption);

		GALRALIX.GUI.Common.DialogResult Show(
			string message, 
			string caption, 
			MessageBoxButtons mbb);

		GALRALIX.GUI.Common.DialogResult Show(
			string message, 
			string caption, 
			MessageBoxButtons mbb, 
			MessageBoxIcon mbi);

		GALRALIX.GUI.Common.DialogResult Show(
			string message, 
			string caption, 
			MessageBoxButtons mbb, 
			MessageBoxIcon mbi,
			MessageBoxDefaultButton defButton);
	}
}

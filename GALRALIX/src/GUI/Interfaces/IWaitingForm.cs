/*
 * Waiting-window contract: Show takes the operation text and Close dismisses it; it does not
 * extend IDialog.
 */
namespace GALRALIX.GUI.Interfaces
{
	public interface IWaitingForm
	{
		void Show(string operation);

		void Close();
	}
}

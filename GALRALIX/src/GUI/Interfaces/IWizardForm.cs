namespace GALRALIX.GUI.Interfaces
{
	/// <summary>
	/// The acquisition wizard, shown and closed as any other dialog.
	/// </summary>
	public interface IWizardForm : IDialog
	{
	}
}

namespace RennoVia.Controls.Wizard {
	/// <summary>
	/// Buttons of the wizard's button bar. The bar has no Help button, so requests for Help are
	/// ignored.
	/// </summary>
	public enum WizardButtons {
		Next,
		Back,
		Cancel,
		Finish,
		Help
	}
}

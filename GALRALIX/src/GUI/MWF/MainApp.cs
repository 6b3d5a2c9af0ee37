namespace GALRALIX.GUI.MWF
{
	using System;
	using System.Windows.Forms;
	using GALRALIX.GUI.Interfaces;

	/// <summary>
	/// Windows Forms application. Run creates the main form, makes it the factory's main form and
	/// runs the message loop on it until the form is closed.
	/// </summary>
	public class MainApp : IMainApp
	{
		#region Class constructors
		/// <summary>
		/// Opens no window: the entry point may call Exit without Run.
		/// </summary>
		public MainApp()
		{
		}
		#endregion

		#region Members of GALRALIX.GUI.Interfaces.IMainApp
		/// <summary>
		/// The main form hides itself at its first activation; the loop shows it, and closing the
		/// splash shows it again (PDAConstructor.Manager_MainFormShow).
		/// </summary>
		public void Run()
		{
			MainForm mainForm = new MainForm();

			GUIFactory.Instance.MainForm = mainForm;

			Application.Run(mainForm);
		}

		public void Exit()
		{
			Application.Exit();
		}
		#endregion
	}
}

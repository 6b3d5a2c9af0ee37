namespace GALRALIX.GUI.Interfaces
{
	/// <summary>
	/// MainForm and MessageBox are shared, settable instances; every Create method builds a new
	/// object.
	/// </summary>
	public interface IGUIFactory
	{
		IMainForm MainForm { get; set;}

		IMessageBox MessageBox { get; set; }

		/// <summary>
		/// Each call creates a new application, menu, dialog or form object.
		/// </summary>
		IMainApp CreateMainApp();

		IMenuBar CreateMenuBar();

		IMenu CreateMenu();

		IMenuItem CreateMenuItem();

		IDialog CreateStatusSearchDialog();

		IDialog CreateSearchDialog();

		IFileDialog CreateOpenFileDialog();

		IFileDialog CreateSaveFileDialog();

		IWaitingForm CreateWaitingForm();

		IDialog CreateBookmarkDialog();

		IDialog CreateBookmarkPage();

		ISplashForm CreateSplashForm();

		IWizardForm CreateWizardAcquisition();

		IAboutForm CreateAboutForm();

		IDialog CreateOptionsForm();

		IDialog CreateReportForm();

		IDialog CreateExportForm();

		/// <summary>
		/// The import wizard is a Windows Forms form, shown by its manager over a parent form.
		/// </summary>
		System.Windows.Forms.Form CreateImportForm();

		IStartForm CreateStartForm();
	}
}

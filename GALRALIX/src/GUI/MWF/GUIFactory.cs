namespace GALRALIX.GUI.MWF
{
	using System;
	using GALRALIX.GUI.Interfaces;

	/// <summary>
	/// Factory creating the Windows Forms implementations of the GUI interfaces.
	/// </summary>
	public class GUIFactory : GALRALIX.GUI.BaseClasses.GUIFactory, IGUIFactory
	{
		/// <summary>
		/// Holds the single shared factory; it stays null until Instance is first read.
		/// </summary>
		static private IGUIFactory instance = null;
		
		/// <summary>
		/// Creates the factory on its first read and returns that same object on every later read,
		/// so every caller shares one factory.
		/// </summary>
		static public IGUIFactory Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new GUIFactory();
				}
				return instance;
			}
		}

		#region IGUIFactory Members

		/// <summary>
		/// Each Create method returns a new object on every call; only the factory itself is
		/// shared.
		/// </summary>
		public IMainApp CreateMainApp()
		{
			return new MainApp();
		}


		/// <summary>
		/// Overrides a protected hook of the base factory rather than implementing IGUIFactory, so
		/// outside callers cannot reach it directly.
		/// </summary>
		protected override IMessageBox CreateMessageBox()
		{
			return new MessageBox();
		}

		public IMenuBar CreateMenuBar()
		{
			return new MenuBar();
		}

		public IMenu CreateMenu()
		{
			return new Menu();
		}

		public IMenuItem CreateMenuItem()
		{
			return new MenuItem();
		}

		/// <summary>
		/// The search status dialog and the search dialog are both exposed only as IDialog.
		/// </summary>
		public IDialog CreateStatusSearchDialog()
		{
			return new GALRALIX.GUI.MWF.Search.SearchStatusDialog();
		}

		public IDialog CreateSearchDialog()
		{
			return new GALRALIX.GUI.MWF.Search.SearchDialog();
		}

		/// <summary>
		/// Open and save dialogs are the same FileDialog class; only the FileDialog.Type passed in
		/// differs.
		/// </summary>
		public IFileDialog CreateOpenFileDialog()
		{
			return new FileDialog(FileDialog.Type.Open);
		}

		public IFileDialog CreateSaveFileDialog()
		{
			return new FileDialog(FileDialog.Type.Save);
		}

		public IWaitingForm CreateWaitingForm()
		{
			return new WaitingForm();
		}


		public IDialog CreateBookmarkDialog()
		{
			return new BookmarkDialog();
		}

		/// <summary>
		/// Returns null rather than a dialog, so any caller must check the result before using it.
		/// </summary>
		public IDialog CreateBookmarkPage()
		{
			return null;
		}

		public ISplashForm CreateSplashForm()
		{
			return new SplashForm();
		}

		public GALRALIX.GUI.Interfaces.IWizardForm CreateWizardAcquisition()
		{
			return new GALRALIX.WizardAcquisition.WizardForm();
		}

		public GALRALIX.GUI.Interfaces.IAboutForm CreateAboutForm()
		{
            return new AboutFormCell();
        }

		public GALRALIX.GUI.Interfaces.IDialog CreateOptionsForm()
		{
            return new GALRALIX.OptionsComponents.OptionForm();
        }

		public GALRALIX.GUI.Interfaces.IDialog CreateReportForm()
		{
            return new GALRALIX.WizardReport.ReportsForm();
        }

		public GALRALIX.GUI.Interfaces.IDialog CreateExportForm()
		{
            return new GALRALIX.WizardExport.ExportForm();
        }

		/// <summary>
		/// Returns a concrete Windows Forms Form rather than a GUI interface type.
		/// </summary>
		public System.Windows.Forms.Form CreateImportForm()
		{
			return new GALRALIX.WizardImport.ImportForm();
		}

		public GALRALIX.GUI.Interfaces.IStartForm CreateStartForm()
		{
			return new StartForm();
		}


        #endregion
    }
}

/*
 * Builds the wx.NET-backed implementations of the GUI interfaces, so callers can get menus,
 * dialogs and forms through IGUIFactory without naming concrete classes. A single shared factory
 * is reached through Instance. Most dialogs and forms are handed the MainForm inherited from the
 * base factory when they are built. The other creators, for example the menu parts and the wizard,
 * report, export, options and about forms, take no constructor arguments.
 */
using GALRALIX.GUI.BaseClasses;
using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.WXNET.Search;
using wx;

namespace GALRALIX.GUI.WXNET
{
	public class GUIFactory : BaseClasses.GUIFactory, GALRALIX.GUI.Interfaces.IGUIFactory
	{
		/// <summary>
		/// Builds the factory on the first read and returns that same object afterwards; the
		/// property is typed as the interface, so callers see only IGUIFactory members.
		/// </summary>
		public static IGUIFactory Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GUIFactory();
				}
				return instance;
			}
		}

		public IMainApp CreateMainApp()
		{
			return new MainApp();
		}

		/// <summary>
		/// Overrides the base class's protected creator; unlike the public creators here, it is
		/// reached through the base factory rather than through the interface.
		/// </summary>
		protected override IMessageBox CreateMessageBox()
		{
			return new MessageBox(this.MainForm);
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
		
		public GALRALIX.GUI.Interfaces.IDialog CreateStatusSearchDialog()
		{        
			return new GALRALIX.GUI.WXNET.Search.SearchStatusDialog(this.MainForm);
		}

		public GALRALIX.GUI.Interfaces.IDialog CreateSearchDialog()
		{        
			return new GALRALIX.GUI.WXNET.Search.SearchDialog(this.MainForm);
		}

		/// <summary>
		/// Open and save dialogs are the same FileDialog class; only the second constructor
		/// argument differs, 1L here and 2L in CreateSaveFileDialog.
		/// </summary>
		public GALRALIX.GUI.Interfaces.IFileDialog CreateOpenFileDialog()
		{        
			return new GALRALIX.GUI.WXNET.FileDialog(this.MainForm, 1L);
		}

		public GALRALIX.GUI.Interfaces.IFileDialog CreateSaveFileDialog()
		{
			return new GALRALIX.GUI.WXNET.FileDialog(this.MainForm, 2L); 
		}

		public GALRALIX.GUI.Interfaces.IWaitingForm CreateWaitingForm()
		{        
			return new GALRALIX.GUI.WXNET.WaitingForm(this.MainForm);
		}

		public GALRALIX.GUI.Interfaces.IDialog CreateBookmarkDialog()
		{
			return new GALRALIX.GUI.WXNET.Bookmarks.BookmarkDialog(this.MainForm);
		}

		public GALRALIX.GUI.Interfaces.IDialog CreateBookmarkPage()
		{
			return new GALRALIX.GUI.WXNET.Bookmarks.BookmarkPage(this.MainForm);
		}
		
		public GALRALIX.GUI.Interfaces.ISplashForm CreateSplashForm()
		{
			return new GALRALIX.GUI.WXNET.SplashForm(this.MainForm);
		}

		/// <summary>
		/// From here on, most creators build forms from other namespaces and pass no MainForm.
		/// </summary>
		public GALRALIX.GUI.Interfaces.IWizardForm CreateWizardAcquisition()
		{
			return new GALRALIX.WizardAcquisition.WizardForm();
		}

		public GALRALIX.GUI.Interfaces.IAboutForm CreateAboutForm()
		{
			return new GALRALIX.GUI.MWF.AboutFormCell();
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
		public GALRALIX.GUI.Interfaces.IStartForm CreateStartForm()
		{
			return new GALRALIX.GUI.WXNET.StartForm(this.MainForm);         
		}

		/// <summary>
		/// Shared factory behind Instance; it stays null until Instance is first read.
		/// </summary>
		private static IGUIFactory instance = null;

	}
}

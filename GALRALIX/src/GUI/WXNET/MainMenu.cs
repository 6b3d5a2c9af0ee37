/*
 * Menu bar for the main frame. It builds the File, Edit, Acquisition and Help menus, routes each
 * command to MainManager, and enables or disables items as a database is created, opened or
 * closed. Cmd values serve as wx menu ids, so ConstructMenu and SubscribeToMenuEvents must use the
 * same member for an item to reach its handler. The constructor must build the items before
 * DisableMenuItems sets their state, because until then the fields are null.
 */
using System;
using System.IO;
using GALRALIX.GUI.Common;
using GALRALIX.DatabaseModel.Database;
using DS.Common;
using wx;

namespace GALRALIX.GUI.WXNET
{
	public class MainMenu : wx.MenuBar
	{
		// inner enums
		public enum Cmd
		{
			/// <summary>
			/// The ids run from 0 to 16, one per command. Changing a value changes both the menu
			/// item and the event binding that use it.
			/// </summary>
			CaseCreate = 0,
			CaseOpen = 1,
			CaseSave = 2,
			CaseSaveAs = 3,
			CaseClose = 4,
			RecentCases = 5,
		
			GenerateReport = 6,

			Quit = 7,
			
			Copy = 8,
			Search = 9,
	
			AddBookmark = 10,
			EditBookmark = 11,
			ShowBookmarks = 12,

			Acquire = 13,
			Options = 14,
			
			Help = 15,
			About = 16,
		}

		// members
		private wx.MenuItem menuItemOpen = null;
		private wx.MenuItem menuItemSave = null;
		private wx.MenuItem menuItemSaveAs = null;
		private wx.MenuItem menuItemClose = null;
		private wx.MenuItem menuItemReport = null;
		private wx.MenuItem menuItemQuit = null;
		private wx.MenuItem menuItemCopy = null;
		private wx.MenuItem menuItemFind = null;
		private wx.MenuItem menuItemAcquire = null;
		private wx.MenuItem menuItemBookmark = null;
		private wx.MenuItem menuItemShowBookmarks = null;
		private wx.MenuItem menuItemOptions = null;
		private wx.MenuItem menuItemAbout = null;
		/// <summary>
		/// The frame that receives the menu events. It must be set before SubscribeToMenuEvents
		/// runs, because that method binds on it.
		/// </summary>
		private MainFrame _frame = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public MainMenu(MainFrame frame) : base()
		{
			// save the frame
			_frame = frame;

			// construct the menu
			ConstructMenu();

			// subscribe to menu events
			SubscribeToMenuEvents();

			// Starts in the no-database state. Of the database-dependent items, only Open stays
			// enabled.
			DisableMenuItems();

			// Created and opened events enable the items, and closed disables them again. Other
			// model events, saving included, leave the enabled state as it is.
			Model.DatabaseCreated += new GALRALIX.DatabaseModel.Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
			Model.DatabaseOpened += new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Model.DatabaseClosed += new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
		}

		# region Construct Menu
		// constructs the main menu items
		private void ConstructMenu()
		{
			// create the file menu
			wx.Menu menuFile = new wx.Menu();
			
			// File Items
			menuItemOpen = new wx.MenuItem(menuFile,(int)Cmd.CaseOpen,"&Open\tCtrl-O","Open case");
			// Each item gets its parent menu, its Cmd id, a label, and a status-bar help string.
			// In the label, the text after the tab is the keyboard shortcut that wx shows and
			// binds.
			menuFile.Append(menuItemOpen);

			// Save Item
			menuItemSave = new wx.MenuItem(menuFile,(int)Cmd.CaseSave,"&Save\tCtrl-S","Save");
			menuFile.Append(menuItemSave);

			// Save As Item
			menuItemSaveAs = new wx.MenuItem(menuFile,(int)Cmd.CaseSaveAs,"&Save As","Save As");
			menuFile.Append(menuItemSaveAs);

			// Close Item
			menuItemClose = new wx.MenuItem(menuFile,(int)Cmd.CaseClose,"&Close\t","Close");
			menuFile.Append(menuItemClose);

			// separator
			menuFile.AppendSeparator();

			// Export Report Item
			menuItemReport = new wx.MenuItem(menuFile,(int)Cmd.GenerateReport,"&Generate Report...\t","Generate report");
			menuFile.Append(menuItemReport);

			// separator
			menuFile.AppendSeparator();

			// Quit Item
			menuItemQuit = new wx.MenuItem(menuFile,(int)Cmd.Quit,
				"E&xit\tAlt-X","Exit");
			menuFile.Append(menuItemQuit);

			// add file menu
			base.Append(menuFile,"&File");
		
			// Create the edit menu
			wx.Menu menuEdit = new wx.Menu();

			// copy
			menuItemCopy = new wx.MenuItem(menuEdit,(int)Cmd.Copy,
				"&Copy\tCtrl-C","Copy");
			menuEdit.Append(menuItemCopy);

			menuEdit.AppendSeparator();
			
			// Find item
			menuItemFind = new wx.MenuItem(menuEdit,(int)Cmd.Search,"&Find\tCtrl-F","Find");
			menuEdit.Append(menuItemFind);

			// add edit menu
			base.Append(menuEdit,"&Edit");

			// Create the acquisition Manager menu
			wx.Menu menuAcqManager = new wx.Menu();

			// acquire item
			menuItemAcquire = new wx.MenuItem(menuAcqManager,(int)Cmd.Acquire,"&Acquisition\tCtrl-A",
				"Start acquistion manager");
			menuAcqManager.Append(menuItemAcquire);

			menuAcqManager.AppendSeparator();

			// add bookmark item
			menuItemBookmark = new wx.MenuItem(menuAcqManager,(int)Cmd.AddBookmark,"&Add bookmark",
				"Add bookmark");
			menuAcqManager.Append(menuItemBookmark);
			
			// show bookmarks item
			menuItemShowBookmarks = new wx.MenuItem(menuAcqManager,
				(int)Cmd.ShowBookmarks,"Show &bookmarks","Show bookmarks");
			menuAcqManager.Append(menuItemShowBookmarks);

			menuAcqManager.AppendSeparator();

			// options item
			menuItemOptions = new wx.MenuItem(menuAcqManager,
				(int)Cmd.Options,"&Options","Options");
			menuAcqManager.Append(menuItemOptions);

			// add the acquisition menu
			base.Append(menuAcqManager,"&Acquisition");

			// Create the help menu
			wx.Menu menuHelp = new wx.Menu();

			// About
			menuItemAbout = new wx.MenuItem(menuHelp,(int)Cmd.About,"About...","About");
			menuHelp.Append(menuItemAbout);

			// add the help menu
			base.Append(menuHelp,"&Help");
		}

		/// <summary>
		/// Binds each Cmd id on the frame to its callback. wx delivers menu selections to the frame
		/// that owns the menu bar, so the bindings are made there and not on this bar.
		/// </summary>
		private void SubscribeToMenuEvents()
		{
			// Register menu item callback functions
			
			_frame.EVT_MENU((int)Cmd.CaseCreate, new EventListener(this.CaseCreate));
			_frame.EVT_MENU((int)Cmd.CaseOpen,new EventListener(this.CaseOpen));
			_frame.EVT_MENU((int)Cmd.CaseSave,new EventListener(this.CaseSave));
			_frame.EVT_MENU((int)Cmd.CaseSaveAs,new EventListener(this.CaseSaveAs));
			_frame.EVT_MENU((int)Cmd.CaseClose,new EventListener(this.CaseClose));

			_frame.EVT_MENU((int)Cmd.GenerateReport,new EventListener(this.GenerateReport));

			_frame.EVT_MENU((int)Cmd.Quit,new EventListener(this.Quit));
			
			_frame.EVT_MENU((int)Cmd.Copy,new EventListener(this.Copy));
			_frame.EVT_MENU((int)Cmd.Search,new EventListener(this.Search));

			_frame.EVT_MENU((int)Cmd.Acquire,new EventListener(this.Acquire));

			_frame.EVT_MENU((int)Cmd.AddBookmark,new EventListener(this.AddBookmark));
			_frame.EVT_MENU((int)Cmd.ShowBookmarks,new EventListener(this.ShowBookmarks));

			_frame.EVT_MENU((int)Cmd.Options,new EventListener(this.Options));

			_frame.EVT_MENU((int)Cmd.Help,new EventListener(this.Help));
			_frame.EVT_MENU((int)Cmd.About,new EventListener(this.About));
		}
		#endregion

		#region Callback Members

		/// <summary>
		/// Each callback ignores its sender and event and forwards to the matching
		/// MainManager.Instance method. The command logic itself lives in MainManager, not in this
		/// class.
		/// </summary>
		public void CaseCreate(object sender, wx.Event e)
		{
			MainManager.Instance.OnCreateCase();
		}

		public void CaseOpen(object sender, wx.Event e)
		{
			MainManager.Instance.OnOpenCase();
		}

		public void CaseSave(object sender, wx.Event e)
		{
			MainManager.Instance.OnSaveCase();
		}

		public void CaseSaveAs(object sender, wx.Event e)
		{
			MainManager.Instance.OnSaveCaseAs();
		}

		public void CaseClose(object sender, wx.Event e)
		{
			MainManager.Instance.OnCloseCase();
		}

		public void GenerateReport(object sender, wx.Event e)
		{
			MainManager.Instance.OnGenerateReport();
		}

		/// <summary>
		/// Quit also goes through MainManager instead of closing the frame directly here.
		/// </summary>
		public void Quit(object sender, wx.Event e)
		{
			MainManager.Instance.OnQuit();
		}

		public void Acquire(object sender, wx.Event e)
		{
			MainManager.Instance.OnAcquire();
		}

		public void AddBookmark(object sender, wx.Event e)
		{
			MainManager.Instance.OnAddBookmark();
		}

		public void ShowBookmarks(object sender, wx.Event e)
		{
			MainManager.Instance.OnShowBookmarks();
		}

		public void Options(object sender, wx.Event e)
		{
			MainManager.Instance.OnOptions();
		}

		public void Search(object sender, wx.Event e)
		{
			MainManager.Instance.OnSearch();
		}

		public void Help(object sender, wx.Event e)
		{
			MainManager.Instance.OnHelp();
		}

		public void About(object sender, wx.Event e)
		{
			MainManager.Instance.OnAbout();
		}

		public void Copy(object sender, wx.Event e)
		{
			MainManager.Instance.OnCopy();
		}
		#endregion

		#region Model Updating
		private void Model_DatabaseCreated(object sender, System.EventArgs e)
		{
			EnableMenuItems();
		}

		private void Model_DatabaseOpened(object sender, System.EventArgs e)
		{
			EnableMenuItems();
		}

		private void Model_DatabaseClosed(object sender, System.EventArgs e)
		{
			DisableMenuItems();
		}

		/// <summary>
		/// Quit, Acquire, Options and About are never touched here or in DisableMenuItems, so they
		/// keep whatever state they were created with, whatever the database state.
		/// </summary>
		private void EnableMenuItems()
		{
			menuItemOpen.Enabled = true;
			menuItemSave.Enabled = true;
			menuItemSaveAs.Enabled = true;
			menuItemClose.Enabled = true;
			menuItemReport.Enabled = true;
			menuItemCopy.Enabled = true;
			menuItemFind.Enabled = true;
			menuItemBookmark.Enabled = true;
			menuItemShowBookmarks.Enabled = true;
		}

		/// <summary>
		/// Open is the only item set to true here. It stays the one way forward when no database is
		/// open, while every other item listed needs an open database.
		/// </summary>
		private void DisableMenuItems()
		{
			menuItemOpen.Enabled = true;
			menuItemSave.Enabled = false;
			menuItemSaveAs.Enabled = false;
			menuItemClose.Enabled = false;
			menuItemReport.Enabled = false;
			menuItemCopy.Enabled = false;
			menuItemFind.Enabled = false;
			menuItemBookmark.Enabled = false;
			menuItemShowBookmarks.Enabled = false;
		}
		#endregion
	}
}

/*
 * Builds the main window's menus, toolbar, status bar and docking panels, then keeps their enabled
 * and checked states in step with the application. The constructor subscribes to manager, model
 * and settings events. Build runs later with ParentControl set: it fills the menus and toolbar
 * according to Common.Service, creates the docked tab pages and restores the saved or default
 * layout. Handlers then re-evaluate which commands apply when a database is created, opened,
 * closed or acquired, or the selection or a dock window changes. Clicks mostly forward to
 * Common.MainLogic.FileCommands, Common.Manager or Common.AcquisitionManager, and Close persists
 * layout and configuration.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Collections;
using System.Collections.Specialized;
using System.Resources;
using WeifenLuo.WinFormsUI.Docking;
using MenuBar = GALRALIX.GUI.MWF.MenuBar;

namespace GALRALIX
{
 	/// <summary>
 	/// IDisposable is implemented only to detach the handlers this class attached to Common.Model
 	/// and Common.Manager. Menu items, toolbar buttons and the four viewer pages are created as
 	/// field initializers, while the workspace, sorter, bookmark and properties windows are created
 	/// inside Build.
 	/// </summary>
 	public class PDAConstructor : GuiConstructor, IDisposable
	{
		// main frame
		private MainTreeTabPage workspaceTabPage;
        /// <summary>
        /// The sorter, bookmark and workspace pages are assigned only in Build, so they are null
        /// before it runs; GetContentFromPersistString, DefaultLayout and the window toggles all
        /// rely on Build having created them.
        /// </summary>
        private SorterTabPage sorterTabPage;
		private BookmarkTabPage bookmarkTabPage;
		/// <summary>
		/// Typed views of the base class's StatusBar, CommandBarContainer and ViewContainer
		/// properties, filled by casting at the start of Build.
		/// </summary>
		private StatusBar statusBarControl;
		private ViewContainer viewControl;
        private CommandBarContainer toolBarControl;
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
        /// <summary>
        /// Stays null until Build creates it; InvertDockState and the properties handlers assume
        /// Build has run.
        /// </summary>
        private DockContentProperties dockContentProperties = null;

        //statusBar controls
        private ToolBar toolBar = new ToolBar();
        /// <summary>
        /// Panel 1 springs to fill free space from a 400-pixel start; panel 2 holds every message
        /// set through SetStatusBarMessage and is the one that can be switched to owner drawing.
        /// </summary>
        private StatusBarPanel statusBarPanel1 = new StatusBarPanel();
        private StatusBarPanel statusBarPanel2 = new StatusBarPanel();		
        private Splitter splitter = new System.Windows.Forms.Splitter();        

		// main menu
		private MenuBar mainMenu = new MenuBar();
        private MenuItem menuItemFile = new MenuItem();
        private MenuItem menuItemEdit = new MenuItem();
        private MenuItem menuItemView = new MenuItem();
        private MenuItem menuItemTools = new MenuItem();
        private MenuItem menuItemHelp = new MenuItem();
        private MenuItem menuItemNew = new MenuItem();
        private MenuItem menuItemOpen = new MenuItem();
        private MenuItem menuItemSave = new MenuItem();
        private MenuItem menuItemSaveas = new MenuItem();
        private MenuItem menuItemClose = new MenuItem();
        /// <summary>
        /// The numbered items menuItem11, 12, 13, 7, 2, 4, 5, 15, 18 and 19 get the text "-" in
        /// Build, which WinForms renders as separator lines between groups.
        /// </summary>
        private MenuItem menuItem11 = new MenuItem();
        private MenuItem menuItem12 = new MenuItem();
        private MenuItem menuItem13 = new MenuItem();
        private MenuItem menuItemReport = new MenuItem();
        private MenuItem menuItemOpenWith = new MenuItem();
        private MenuItem menuItemExportAll = new MenuItem();
        private MenuItem menuItemRecentFiles = new MenuItem();
        private MenuItem menuItemExit = new MenuItem();
        private MenuItem menuItemCopy = new MenuItem();
        private MenuItem menuItem7 = new MenuItem();
        private MenuItem menuItemSelectAll = new MenuItem();
        private MenuItem menuItem2 = new MenuItem();
        private MenuItem menuItemFindMain = new MenuItem();
        private MenuItem menuItemGoTo = new MenuItem();
        private MenuItem menuItemToolbar = new MenuItem();
        private MenuItem menuItemStatusbar = new MenuItem();
        private MenuItem menuItem4 = new MenuItem();
        private MenuItem menuItem5 = new MenuItem();
        private MenuItem menuItemWindows = new MenuItem();
        private MenuItem menuItemWorkspace = new MenuItem();
        private MenuItem menuItemBookmarks = new MenuItem();
        private MenuItem menuItemSearch = new MenuItem();
        private MenuItem menuItemSorter = new MenuItem();
        private MenuItem menuItemPalmEmulator = new MenuItem();
        private MenuItem menuItemDockContentProperties = new MenuItem();
        private MenuItem menuItemTextView = new MenuItem();
        private MenuItem menuItemGridView = new MenuItem();
        private MenuItem menuItemHexView = new MenuItem();
        private MenuItem menuItemImageView = new MenuItem();
        private MenuItem menuItemViews = new MenuItem();
        private MenuItem menuItemDefaultLayout = new MenuItem();
        private MenuItem menuItemBookmarksDialog = new MenuItem();
        private MenuItem menuItemAbout = new MenuItem();
        private MenuItem menuItemConverter = new MenuItem();
        private MenuItem menuItemComparer = new MenuItem();
        private MenuItem menuItemExport = new MenuItem();
        private MenuItem menuItemContextHelp = new MenuItem();
        private MenuItem menuItemAcquisitionData = new MenuItem();
        private MenuItem menuItemQuickAcquisitionData = new MenuItem();
        private MenuItem menuItemContinueAcquire = new MenuItem();
        private MenuItem menuItemParseData = new MenuItem();
        private MenuItem menuItem15 = new MenuItem();
        private MenuItem menuItemValidateHashCode = new MenuItem();
        private MenuItem menuItemFillSorter = new MenuItem();
        private MenuItem menuItem18 = new MenuItem();
        private MenuItem menuItem19 = new MenuItem();
        private MenuItem menuItemOptions = new MenuItem();
        private MenuItem menuItemCaseInfo = new MenuItem();
        private MenuItem menuItemLanguage = new MenuItem();
        private MenuItem menuItemEnglish = new MenuItem();
        private MenuItem menuItemRussian = new MenuItem();
        
        
        // toolbar
        private ToolBar toolBarMain = new ToolBar();
        private ToolBarButton toolBarButtonNew = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButtonOpen = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButtonSave = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButtonReport = new System.Windows.Forms.ToolBarButton();
        /// <summary>
        /// toolBarButton1 to toolBarButton4 get the Separator style in Build; they only group the
        /// real buttons and match no case in toolBarMain_ButtonClick.
        /// </summary>
        private ToolBarButton toolBarButton1 = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButtonCopy = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButton2 = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButtonFind = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButtonBookmarks = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButton3 = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButtonAcquisition = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButtonContinueAcquisition = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButtonValidateHashCode = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButton4 = new System.Windows.Forms.ToolBarButton();
        private ToolBarButton toolBarButtonOptions = new System.Windows.Forms.ToolBarButton();
        
		// tab views of input data
		private StreamHexViewTabPage streamHexViewTabPage = new StreamHexViewTabPage();
		/// <summary>
		/// The viewer pages exist from construction, so Build can attach their MenuStatusChanged
		/// events, which add or remove their entries under the Viewers submenu.
		/// </summary>
		private StreamTextViewTabPage streamTextViewTabPage = new StreamTextViewTabPage();
		private GridTabPage  gridTabPage = new GridTabPage();
		private ImageGalleryTabPage imageGalleryTabPage = new ImageGalleryTabPage();
		/// <summary>
		/// A single properties form is reused by Manager_ShowPropertiesDialog for every call.
		/// </summary>
		private GALRALIX.Properties.PropertiesForm properties = new GALRALIX.Properties.PropertiesForm();
		
		//status bar
		private StatusBarUpdater statusBarUpdater = null;
		
		private string openingName = string.Empty;
		/// <summary>
		/// Subscriptions are made here, before Build. The base-class fields commandBarContainer,
		/// statusBar and viewContainer are created here as the concrete types that Build later
		/// casts the base properties to.
		/// </summary>
		public PDAConstructor()
		{
			// Constructor of the GUI for the mobile and PDA device forensics application
			CheckPalmEmulator();
			HookToManager();
			commandBarContainer = new CommandBarContainer();
			statusBar = new StatusBar();
            ((StatusBar)statusBar).DrawItem += new StatusBarDrawItemEventHandler(PDAConstructor_DrawItem);
			viewContainer = new ViewContainer();
			statusBarUpdater = new StatusBarUpdater(this);
			
			HookToModel();

			// Any settings change rebuilds the Recent Files submenu from
			// Common.Settings.RecentFilesList.
			Common.Settings.SettingsChanged += new SettingsChangedEventHandler(Settings_Changed);


		}
		
		public void Load()
		{
			// Forwards the main form's load notification to the manager.
			Common.Manager.OnMainFormLoad();
		}
		
        /// <summary>
        /// deinitialization of object when main form not exist
        /// </summary>
		public void Dispose()
		{
			// Deinitialization
			UnhookFromModel();
			// Removes the model and manager handlers so those shared Common objects stop calling
			// into this instance once the main form is gone.
			UnhookFromManager();
		}
		
        /// <summary>
        /// component that envolved events in model
        /// </summary>
		private void HookToModel()
		{
			// DatabaseOpened reuses the creation handler and then adds acquisition checks;
			// DatabaseAcquired only refreshes Continue Acquire and Parse Data.
			Common.Model.DatabaseOpened+=new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Common.Model.DatabaseClosed+=new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
            Common.Model.DatabaseCreated += new GALRALIX.DatabaseModel.Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
            Common.Model.DatabaseAcquired += new GALRALIX.DatabaseModel.Model.DatabaseAcquiredEventHandler(Model_DatabaseAcquired);

		}
		
		private void UnhookFromModel()
		{
			// Removal with new delegate instances works because delegate equality compares the
			// target object and method, so each line removes the delegate added in HookToModel.
			Common.Model.DatabaseOpened-=new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Common.Model.DatabaseClosed-=new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
			Common.Model.DatabaseCreated-=new GALRALIX.DatabaseModel.Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
		}
		
        /// <summary>
        /// hook to manager events
        /// </summary>
		private void HookToManager()
		{
			// All sources are Common.Manager except MainFormShow, which comes from
			// ManagerProxy.Instance; UnhookFromManager mirrors this list.
			Common.Manager.FileOpen+=new FileOpenEventHandler(Manager_FileOpen);
			Common.Manager.SelectedNodeChanged+=new System.EventHandler(Manager_SelectedNodeChanged);
            Common.Manager.SelectedValueChanged+=new System.EventHandler(Manager_SelectedValueChanged);
           	Common.Manager.GridCellFocusChanged+=new GridCellFocusChangedDelegate(Manager_GridCellFocusChanged);
            Common.Manager.HideBookmarkButtons+=new GuiEventHandler(Manager_HideBookmarkButtons);
            Common.Manager.LoaderInitFail+= new GALRALIX.Manager.LoaderInitFailEventHandler(Manager_LoaderInitFail);
            ManagerProxy.Instance.MainFormShow+= new ManagerProxy.MainFormShowHandler(Manager_MainFormShow);			
		}
		private void UnhookFromManager()
		{
			Common.Manager.FileOpen-=new FileOpenEventHandler(Manager_FileOpen);
			Common.Manager.SelectedNodeChanged -=new System.EventHandler(Manager_SelectedNodeChanged);
            Common.Manager.SelectedValueChanged-=new System.EventHandler(Manager_SelectedValueChanged);
           	Common.Manager.GridCellFocusChanged-=new GridCellFocusChangedDelegate(Manager_GridCellFocusChanged);
            Common.Manager.HideBookmarkButtons-=new GuiEventHandler(Manager_HideBookmarkButtons);
            Common.Manager.LoaderInitFail-=new GALRALIX.Manager.LoaderInitFailEventHandler(Manager_LoaderInitFail);
            ManagerProxy.Instance.MainFormShow-= new ManagerProxy.MainFormShowHandler(Manager_MainFormShow);			
		}
		
		private void CheckAcqDataMenuItemAndToolBar()
		{
			// Full acquisition needs an open database, so both the menu item and the toolbar
			// button follow whether Common.Model.Database is null.
			if (Common.Model.Database == null)
            {
				menuItemAcquisitionData.Enabled = false;
				toolBarButtonAcquisition.Enabled = false;
			}
			else
            {
				menuItemAcquisitionData.Enabled = true;
				toolBarButtonAcquisition.Enabled = true;
			}
		}
		
		private void CheckQuickAcqDataMenuItem()
		{
			// Same rule as full acquisition, but only a menu item is affected because quick
			// acquisition has no toolbar button.
			if (Common.Model.Database == null)
			{
				menuItemQuickAcquisitionData.Enabled = false;
			}
			else
            {
				menuItemQuickAcquisitionData.Enabled = true;
			}
		}
		
		private void CheckConAcqMenuItem()
		{
			// Both start disabled, so the early return for an empty candidate list leaves them
			// off.
			menuItemContinueAcquire.Enabled=false;
			toolBarButtonContinueAcquisition.Enabled=false;
			
			// FilterConAcqNode narrows the root's nodes to the candidates for continuing; only
			// these are examined and retagged below.
			GALRALIX.DatabaseModel.Collections.NodesCollection nodes=Common.AcquisitionManager.FilterConAcqNode(Common.Data.Root.Nodes);
			
            if (nodes.Count==0)
            {
                return;
            }
            bool enabled =false;
			// Every candidate is retagged, not just the first match: a node whose subtree still
			// holds an empty or acquiring state becomes NodeAcquisition, any other node becomes
			// NodeNonAcquisition. There is no break, so each node's type is refreshed.
			foreach (GALRALIX.DatabaseModel.Database.Node _node in nodes)
			{
				if ( CheckStateNode(_node, AcquisitionManager.AcquisitionState.AS_EMPTY) || CheckStateNode(_node,AcquisitionManager.AcquisitionState.AS_ACQUIRING))
				{
					enabled=true;
					_node.NodeType=GALRALIX.DatabaseModel.Database.NodeTypeEnum.NodeAcquisition;
				}
				else
				{
					 _node.NodeType=GALRALIX.DatabaseModel.Database.NodeTypeEnum.NodeNonAcquisition;

				}
			}
			
			// Enabled when at least one candidate matched. E.g. candidates A, ready to parse, and
			// B, with an acquiring grandchild, give true, with A tagged NodeNonAcquisition and B
			// NodeAcquisition.
			menuItemContinueAcquire.Enabled=enabled;
			toolBarButtonContinueAcquisition.Enabled=enabled;
		}
		
		private void CheckDataParsingMenuItem()
		{
			// Uses the same candidates as CheckConAcqMenuItem but changes no node types; it stops
			// at the first node whose subtree contains AS_READYPARSE.
			menuItemParseData.Enabled=false;
			
			GALRALIX.DatabaseModel.Collections.NodesCollection nodes=Common.AcquisitionManager.FilterConAcqNode(Common.Data.Root.Nodes);
			
            if (nodes.Count==0)
            {
                return;
            }
			foreach (GALRALIX.DatabaseModel.Database.Node _node in nodes)
			{
				if (CheckStateNode(_node, AcquisitionManager.AcquisitionState.AS_READYPARSE))
				{
					menuItemParseData.Enabled=true;
					break;					
				}
			}
		}
		
		private void CheckPalmEmulator()
		{
			// Both resource strings are appended straight to the startup path without a separator,
			// so each must carry its own leading one. The item is enabled only when the directory
			// and the executable both exist.
			string emulatorPath = System.Windows.Forms.Application.StartupPath+Common.ResourceManager.GetString("Application.PalmEmulatorDirectory");
			string emulatorFile = System.Windows.Forms.Application.StartupPath+Common.ResourceManager.GetString("Application.PalmEmulatorPath");
			
			if ( Directory.Exists(emulatorPath) && File.Exists(emulatorFile))
			{
				menuItemPalmEmulator.Enabled=true;
			}
			else
			{
				menuItemPalmEmulator.Enabled=false;
			}
		}
		
		private void CheckCopyMenuItem()
		{
			// Copy needs a selected node; the Copy toolbar button follows the same rule in
			// CheckCopyToolbarButton.
			menuItemCopy.Enabled = Common.Manager.SelectedNode!=null;
		}
		private void CheckGoToMenuItem()
		{
			// Go To and Select All act on the hex or text stream views, so they follow whether
			// either page is activated; Select All uses the identical rule.
			menuItemGoTo.Enabled = streamHexViewTabPage.IsActivated || streamTextViewTabPage.IsActivated;
		}
		private void CheckSelectAllMenuItem()
		{
			menuItemSelectAll.Enabled = streamHexViewTabPage.IsActivated || streamTextViewTabPage.IsActivated;	
		}
		private void CheckEditMenuItem()
		{
			// Runs when the Edit menu pops up and when the selected value changes, so Copy, Go To,
			// Select All and the Copy button are refreshed together.
			CheckCopyMenuItem();
			CheckGoToMenuItem();
			CheckSelectAllMenuItem();
			CheckCopyToolbarButton();
		}
		private void CheckCopyToolbarButton()
		{
			toolBarButtonCopy.Enabled=Common.Manager.SelectedNode!=null;
		}

		private bool CheckStateNode(GALRALIX.DatabaseModel.Database.Node checkNode, AcquisitionManager.AcquisitionState stateNode)
		{
		
			// Depth-first search that returns true as soon as the node itself or any descendant at
			// any depth reports the wanted state. E.g. a root in AS_EMPTY whose grandchild is in
			// AS_READYPARSE returns true when asked for AS_READYPARSE; a childless node that
			// differs returns false.
			AcquisitionManager.AcquisitionState stateCurrentNode = Common.AcquisitionManager.GetAcquisitionState(checkNode);
			if ( stateCurrentNode == stateNode)
			{
				return true;
			}
	
			foreach (GALRALIX.DatabaseModel.Database.Node _childNode in checkNode.Nodes)
			{
				if ( CheckStateNode(_childNode,stateNode))
				{
					return true;
				}
			}
			return false;
		}
		
        /// <summary>
        /// save window layout
        /// </summary>
		public void SaveLayout()
		{
			// The dock panel writes its layout as Unicode XML into memory, and the stream's buffer
			// is stored in Common.Settings.GUILayout for LoadLayout to read back.
			MemoryStream outStream =new MemoryStream();
			 		
			 dockPanel.SaveAsXml(outStream,Encoding.Unicode);
			
		    Common.Settings.GUILayout = outStream.GetBuffer();
			
		}
		public void LoadLayout()
		{
			// A null GUILayout falls back to DefaultLayout. Otherwise the XML is replayed, and
			// each stored persist string is mapped back to an existing content object, so Build
			// must create those objects before calling this.
			byte[] buffer = Common.Settings.GUILayout;
       		
			if(buffer != null)
			{
			 	dockPanel.LoadFromXml(new MemoryStream(buffer),new DeserializeDockContent(this.GetContentFromPersistString));			
			}
			else
			{
				DefaultLayout();
			}
		}

		#region DockingComponents serialisation
		private DockContent GetContentFromPersistString(string persistString)
		{
			// Persist strings are compared with full type names; each known type returns the one
			// instance held in its field, and an unknown string returns null.
			if(persistString == typeof(MainTreeTabPage).ToString())
				return workspaceTabPage;
			
			if(persistString == typeof(SorterTabPage).ToString())
				return sorterTabPage;
			
			if(persistString == typeof(BookmarkTabPage).ToString())
				return bookmarkTabPage;
			
			
			if(persistString == typeof(StreamHexViewTabPage).ToString())
				return streamHexViewTabPage;
			
			if(persistString == typeof(StreamTextViewTabPage).ToString())
				return streamTextViewTabPage;
	
			if(persistString == typeof(GridTabPage).ToString())
				return gridTabPage;
			
			if(persistString == typeof(ImageGalleryTabPage).ToString())
				return imageGalleryTabPage;

			if(persistString == typeof(DockContentProperties).ToString())
				return dockContentProperties;
	
			return null;

		}
		#endregion
		#region Show on statusbar
        
		public void SetStatusBarMessage(string message)
		{
			// Sets the text only and leaves the panel style as it is.
			statusBarPanel2.Text=message;
		}

		public void SetStatusBarMessage(string message, System.Drawing.Color color)
		{
			// OwnerDraw hands painting to PDAConstructor_DrawItem, which fills the panel red and
			// writes the text in black. The style is not reset, so later one-argument calls are
			// drawn the same way.
			statusBarPanel2.Style=StatusBarPanelStyle.OwnerDraw;			
			statusBarPanel2.Text=message;
		}
			
		#endregion
		
		#region Manager events
		/// <summary>
		/// Bookmarks need a selection. Open With depends on whether the model can open the selected
		/// node's data, and so does Export To File (set here, as Mono's Ctrl+E raises no menu Popup).
		/// </summary>
		private void Manager_SelectedNodeChanged(object sender, System.EventArgs args)
		{
			toolBarButtonBookmarks.Enabled = Common.Manager.SelectedNode!=null;
			// The menu item mirrors the toolbar button's state; every handler that touches
			// bookmarks keeps the pair in step this way.
			menuItemBookmarksDialog.Enabled = toolBarButtonBookmarks.Enabled;
			menuItemOpenWith.Enabled=Common.Model.CanOpenData(Common.Manager.SelectedNode);
			menuItemExport.Enabled=Common.Model.CanExportData(Common.Manager.SelectedNode);
		}
		
		private void Manager_SelectedValueChanged(object sender, System.EventArgs e)
        {
			toolBarButtonBookmarks.Enabled = Common.Manager.SelectedNode!=null;
			menuItemBookmarksDialog.Enabled = toolBarButtonBookmarks.Enabled;
			// Unlike a node change, a value change also refreshes the Edit commands and the Copy
			// button through CheckEditMenuItem.
			CheckEditMenuItem();
		}
		
        /// <summary>
        /// to hide bookmark menu and toolbatr button.
        /// </summary>
		private void Manager_GridCellFocusChanged(int col, int row)
		{
			// Columns 0 and 1 never allow a bookmark; a later column does only if the grid's
			// CheckEnableBookmark agrees as well. E.g. column 3 with CheckEnableBookmark false
			// leaves the button disabled. The row is not used.
			toolBarButtonBookmarks.Enabled = (col>1);
			if (!gridTabPage.dataGrid.CheckEnableBookmark())
			{
				toolBarButtonBookmarks.Enabled = false;	
			}
			
			menuItemBookmarksDialog.Enabled = toolBarButtonBookmarks.Enabled;
		}
		private void Manager_HideBookmarkButtons()
		{
			// Disables bookmarking on request from the manager, with the menu item following the
			// button.
			toolBarButtonBookmarks.Enabled = false;	
			menuItemBookmarksDialog.Enabled = toolBarButtonBookmarks.Enabled;

        }
        /// <summary>        
        /// to block buttons in toolbar, menu item when window with extracted file and bookmarks will be hidden, and free when will be open
        /// </summary>
        private void CheckViews()
		{
            // Unless both Workspace and Viewers are checked, the Bookmarks window entry, Find and
            // their buttons are disabled and the method stops there.
            if (!(menuItemWorkspace.Checked && menuItemViews.Checked))
            {
                menuItemBookmarks.Enabled = false;
                menuItemFindMain.Enabled = false;
                toolBarButtonBookmarks.Enabled = false;
                toolBarButtonFind.Enabled = false;
                return;
            }

            // With both checked they are re-enabled only when a database is open; with no database
            // their current states are left as they are.
            if (Common.Model.Database !=null)  //existing of extracted file snapshot
            {
	            toolBarButtonBookmarks.Enabled=true;
				toolBarButtonFind.Enabled = true;

                menuItemBookmarks.Enabled = true;
                menuItemFindMain.Enabled = true;
            }
		}
        #endregion

        private void tabView_SelectedIndexChanged(object sender, System.EventArgs args)
		{

		}
        # region TabViewPage 
        private void tabView_Closing(System.ComponentModel.CancelEventArgs args)
		{
			// The View menu loses its check and the CheckViews rule is reapplied.
			menuItemView.Checked = false;	

			CheckViews();
		}
        #endregion
		private System.Windows.Forms.ImageList GetImages()
        {
            // The order of the Add calls fixes each ImageIndex used in Build: 0 New, 1 Open, 2
            // Save, 3 Report, 4 Copy, 5 Find, 6 Bookmark, 7 Acquisition, 8 Continue, 9 Validate,
            // 10 Options. Inserting an image shifts every later index.
            System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();
            imageList.ImageSize = new System.Drawing.Size(16, 16);
			imageList.TransparentColor = System.Drawing.Color.Transparent;
			imageList.Images.Add(Common.ResourceManager.GetImage(@"ToolbarXP.New.ico"));
			imageList.Images.Add(Common.ResourceManager.GetImage(@"ToolbarXP.Open.ico"));
			imageList.Images.Add(Common.ResourceManager.GetImage(@"ToolbarXP.Save.ico"));
			imageList.Images.Add(Common.ResourceManager.GetImage(@"ToolbarXP.Report.ico"));
			imageList.Images.Add(Common.ResourceManager.GetImage(@"ToolbarXP.Copy.ico"));
			imageList.Images.Add(Common.ResourceManager.GetImage(@"ToolbarXP.Find.ico"));
			imageList.Images.Add(Common.ResourceManager.GetImage(@"ToolbarXP.Bookmark.ico"));
			imageList.Images.Add(Common.ResourceManager.GetImage(@"ToolbarXP.Acquisition.ico"));
			imageList.Images.Add(Common.ResourceManager.GetImage(@"ToolbarXP.Continue.ico"));
			imageList.Images.Add(Common.ResourceManager.GetImage(@"Validate.bmp"));
			imageList.Images.Add(Common.ResourceManager.GetImage(@"ToolbarXP.Options.ico"));
		
			return imageList;
		}
		
        /// <summary>        
        /// Neccessary method to build folger tree
        /// </summary>
        /// <param name="parentNode"></param>
        /// <returns></returns>
		private TreeNode GetTreeNode(GALRALIX.DatabaseModel.Database.Node parentNode)
		{  
			// Recursively wraps parentNode and every descendant returned by Common.Data.GetNodes
			// in MainTreeNode objects with the same parent-child shape; a node without children
			// yields a single leaf.
			MainTreeNode _worksNode = new MainTreeNode(parentNode);
			foreach (GALRALIX.DatabaseModel.Database.Node _node in Common.Data.GetNodes(parentNode))
			{
				_worksNode.Nodes.Add(GetTreeNode(_node));
			}
			return _worksNode;		
		}

        internal delegate void SetSplashTextEventHandler(string text);
        
		private void ParentControl_Resize(object sender, System.EventArgs args)
		{
			// Minimizing hides the search dialog through the manager, and restoring or maximizing
			// shows it again, so the dialog follows the main window.
			if (this.ParentControl.WindowState.Equals(FormWindowState.Minimized))
			{
				Common.Manager.OnSearchDialogVisible(false);
			}
			
			if (this.ParentControl.WindowState.Equals(FormWindowState.Normal) || this.ParentControl.WindowState.Equals(FormWindowState.Maximized))
			{
				Common.Manager.OnSearchDialogVisible(true);
				
			}
		}
		
		private void RecentFiles()
		{
            // The submenu is emptied and disabled first, so a null or empty list leaves it
            // disabled with no children.
            ArrayList RecentFileList = Common.Settings.RecentFilesList;
            this.RecentFilesClear();
			menuItemRecentFiles.Enabled = false;
			
			if (RecentFileList!=null && RecentFileList.Count!=0)
			{
                menuItemRecentFiles.Enabled = true;

				// Walks the list backwards so the last entry is listed first: with three entries,
				// index 2 gets "&1 ", index 1 "&2 " and index 0 "&3 ". The ampersand makes the
				// number the access key.
				for (int i=RecentFileList.Count-1; 0<=i; i--)
				{
					string prefix = "&"+(RecentFileList.Count-i)+" " ;
					
					MenuItem _recentFileItem = new MenuItem();
					_recentFileItem.Index = i;
                    // Each entry is cast to Add and its value supplies the path shown after the
                    // prefix; menuItemRecentFile_Click recovers the path by cutting the text at
                    // the first space.
                    _recentFileItem.Text = prefix + Convert.ToString(((Add)RecentFileList[i]).value);

					_recentFileItem.Click += new System.EventHandler(this.menuItemRecentFile_Click);
					
					menuItemRecentFiles.MenuItems.Add(_recentFileItem);
				}
			}			
		}	
			
		private void RecentFilesClear()
		{
             // Handlers are detached before Clear so the discarded items no longer hold a
             // reference to this instance.
             foreach (MenuItem item in menuItemRecentFiles.MenuItems)
             {
                 item.Click -= new System.EventHandler(this.menuItemRecentFile_Click);
              }
            menuItemRecentFiles.MenuItems.Clear();
		}
		
        public void Close()
        {
            // The model is closed and the device manager deinitialized before the dock layout is
            // written into Common.Settings; the configuration is saved last, after the layout has
            // been stored.
            Common.Model.Close();
			Common.DeviceManager.Deinitialize();
			SaveLayout();
			Common.Configuration.SaveConfiguration();
            
         }
        /// <summary>
        /// enable action(saving. report, exporting... if one of item on the form ) 
        /// </summary>
    		private void EnableActions()
		{
			// Switches on the file, report, search and bookmark commands wholesale;
			// Model_DatabaseCreated then turns bookmarking back off until there is a selection.
			toolBarButtonReport.Enabled=true; 
			toolBarButtonBookmarks.Enabled=true;
			toolBarButtonOpen.Enabled=true;
			toolBarButtonFind.Enabled=true;
			toolBarButtonSave.Enabled=true;
			toolBarButtonCopy.Enabled = true;

					menuItemSave.Enabled=true;
					menuItemSaveas.Enabled=true;
					menuItemRecentFiles.Enabled=true;
					menuItemOpen.Enabled=true;
					menuItemClose.Enabled=true;
					menuItemBookmarksDialog.Enabled=true;
					menuItemReport.Enabled=true;
					menuItemExportAll.Enabled=true;
					menuItemOpenWith.Enabled=true;
					menuItemFindMain.Enabled=true;
					menuItemValidateHashCode.Enabled=true;
					menuItemFillSorter.Enabled=true;
					
		}
		
		#region Model Events
		private void Model_DatabaseOpened(object sender, System.EventArgs e)
		{
			// Opening reuses the creation handler, then clears ContinueAcquisitionCurrentPlugin
			// and re-evaluates Continue Acquire and Parse Data against the tree in
			// Common.Data.Root.
			Model_DatabaseCreated(sender,e);
			Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin = false;
			menuItemCaseInfo.Enabled=true;			
			CheckConAcqMenuItem();
			CheckDataParsingMenuItem();
			CheckAcqDataMenuItemAndToolBar();
			CheckQuickAcqDataMenuItem();
		}

		private void Model_DatabaseClosed(object sender, System.EventArgs e)
		{
			// Disables database commands, restores the bare application name as the title and
			// rechecks the acquisition items, which follow whether Common.Model.Database is null.
			DisableActions();
			ParentControl.Text=Common.ResourceManager.GetString("Application.Name.Full");
			
			CheckAcqDataMenuItemAndToolBar();
			CheckQuickAcqDataMenuItem();
		}
		
		private void Manager_FileOpen(string filename)
		{
		}
		
		private void Model_DatabaseAcquired()
		{
			// New acquired data can change node states, so only the continue and parse commands
			// are re-evaluated.
			CheckConAcqMenuItem();
			CheckDataParsingMenuItem();
		}
		
        /// <summary>
        /// Make active controls on form and set appearence of the window to the database.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void Model_DatabaseCreated(object sender, System.EventArgs e)
        {
			EnableActions();
			// The title gets " - " and the database only when Database is non-null; e.g. a
			// database named case1 shows the full application name followed by " - case1".
			ParentControl.Text = Common.ResourceManager.GetString("Application.Name.Full") + ((Common.Model.Database == null) ? "":" - " + Common.Model.Database);
			
			// Bookmarking is turned off again after EnableActions switched it on; a node selection
			// re-enables it.
			toolBarButtonBookmarks.Enabled = false;
			menuItemBookmarksDialog.Enabled = toolBarButtonBookmarks.Enabled;

			menuItemCaseInfo.Enabled=true;
			CheckAcqDataMenuItemAndToolBar();
			CheckQuickAcqDataMenuItem();
		}
		
        /// <summary>
        /// Initiation of dialog "Properties"
        /// </summary>
        /// <param name="grid"></param>
		private void Manager_ShowPropertiesDialog(GALRALIX.DatabaseModel.Database.GridValue grid)
		{
			// A null grid falls back to the selected node's property DataEntity cast to GridValue,
			// which requires a selected node. The dialog opens only when the resulting grid is
			// non-null.
			GALRALIX.DatabaseModel.Database.GridValue _grid = grid==null ? (GALRALIX.DatabaseModel.Database.GridValue)Common.Manager.SelectedNode.Property.DataEntity : grid;
			
			if (_grid!=null)
			{
				properties.ShowDialog(_grid);
			}
        }

        private void Settings_Changed()
        {
            // Settings changes can alter the recent files list, so the submenu is rebuilt.
            this.RecentFiles();
        }
        #endregion
		
		#region Menu item
        
		private void menuItemValidateHashCode_Click(object sender, System.EventArgs args)
		{
			// The message starts as the matching-hashes text. ValidateMD5 fills the collection by
			// reference, and any entry switches to the differing-hashes text followed by each
			// entry on its own line indented by four spaces; e.g. two entries add two such lines.
			string messageValidate = Common.ResourceManager.GetString("Application.ValidateHashCode.Equal");
			StringCollection collection = new StringCollection();
			Common.Data.ValidateMD5(ref collection);
			
			if (collection.Count!=0)
			{
				messageValidate = Common.ResourceManager.GetString("Application.ValidateHashCode.Different");
				for (int i=0;i<collection.Count;i++)
				{
					messageValidate+="\n    "+collection[i];
				}
			}
			MessageBox.Show((IWin32Window)ParentControl, messageValidate, Common.ResourceManager.GetString("Application.Name.Full") + ": " + Common.ResourceManager.GetString("Application.ValidateHashCode"),  MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		
		private void menuItemRecentFile_Click(object sender, System.EventArgs args)
		{
			 
		    try
            {
				// result stays false when nothing is unsaved; otherwise ConditionalSave decides,
				// and only a false result lets the chosen file open.
				bool result = false;
				
             if (Common.Model.IsDirty)
				{
                    result = Common.MainLogic.FileCommands.ConditionalSave();
				}
              if (!result)
				{
				 
					MenuItem recentFileItem = ((MenuItem)sender);
					// Labels have the form "&N path", so the text after the first space is the
					// path; paths with spaces survive because only the space after the number is
					// used. E.g. "&2 my case.db" gives "my case.db".
					int spacePosition = recentFileItem.Text.IndexOf(' ');
					string filename = recentFileItem.Text.Substring(spacePosition + 1);

					FileInfo fi = new FileInfo(filename);
					
					// A missing file shows an error instead of reaching OpenFile.
					if (fi.Exists)
					{
						Common.MainLogic.FileCommands.OpenFile(filename);
					}
					else
					{
						MessageBox.Show(Common.ResourceManager.GetString("Application.FileNotExist"), Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK, MessageBoxIcon.Error);			  
					}
				}
			}
			catch (ApplicationException ex)
			{
				// Only ApplicationException is caught; its message and stack trace appear under
				// the database-open error caption.
				MessageBox.Show(ex.Message+"\n"+ex.StackTrace, Common.ResourceManager.GetString("Application.Name.Full") + ": " + Common.ResourceManager.GetString("Application.DatabaseOpenError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}		
		
		private void menuItemNew_Click(object sender, System.EventArgs args)
		{
			Common.MainLogic.FileCommands.New();
		}

		private void menuItemAcquire_Click(object sender, System.EventArgs args)
		{
			// Shares the acquisition sequence with the toolbar button through StartAcquisition.
			StartAcquisition();
		}

		private void menuItemQuickAcquire_Click(object sender, System.EventArgs args)
		{
			// Quick acquisition, continued acquisition and parsing all open the same wizard,
			// differing only in the AcquisitionTypes value passed.
			Common.AcquisitionManager.StartWizardAcquisition(GALRALIX.WizardAcquisition.AcquisitionTypes.QuickAcquisition);
		}
		private void menuItemContinueAcquire_Click(object sender, System.EventArgs args)
		{
			Common.AcquisitionManager.StartWizardAcquisition(GALRALIX.WizardAcquisition.AcquisitionTypes.ContinueAcquire);
		}

		private void menuItemParseData_Click(object sender, System.EventArgs args)
		{
			Common.AcquisitionManager.StartWizardAcquisition(GALRALIX.WizardAcquisition.AcquisitionTypes.ParseData);
		}

		

		private void menuItemExit_Click(object sender, System.EventArgs args)
		{
			Common.MainLogic.FileCommands.Exit();
		}

		private void menuItemComparer_Click(object sender, System.EventArgs args)
		{
			// The comparer runs as a modal dialog with no effect on the open database.
			GALRALIX.Comparer.MainForm comparerForm = new GALRALIX.Comparer.MainForm();
			comparerForm.ShowDialog();			
		}

		private void menuItemConverter_Click(object sender, System.EventArgs args)
        {
			GALRALIX.Converter.MainForm convertForm = new GALRALIX.Converter.MainForm();
			// The current database path is captured before the modal converter runs, so it can be
			// opened again if the user declines to open the converted file.
			string currentDB = Common.Model.Database;
			convertForm.ShowDialog();
			
			if (GALRALIX.Converter.Common.ConverterManager.ConvertSuccess==true)
			{
		        DialogResult choose =  MessageBox.Show(Common.ResourceManager.GetString("ConvertorManager.Action.Open"), Common.ResourceManager.GetString("ConvertorManager.Caption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
 				
				try
                {
					if ( DialogResult.Yes==choose)
					{
						// The converted file is opened from its own directory and base name but
						// with the extension ServiceToExt returns for the current service; e.g.
						// dir\data.old becomes dir\data plus that extension.
						string dir = System.IO.Path.GetDirectoryName(GALRALIX.Converter.Common.ConverterManager.FileName)+"\\";
						string nameFile = System.IO.Path.GetFileNameWithoutExtension(GALRALIX.Converter.Common.ConverterManager.FileName);
						DatabaseModel.Common.Model.Open(dir+nameFile+DatabaseModel.Model.ServiceToExt(DatabaseModel.Common.Service));
					}
					else if (currentDB!=null)
					{
						// If the user says no, the database captured before conversion is opened
						// again, when there was one.
						DatabaseModel.Common.Model.Open(currentDB);
                    }
				}
				catch (Exception ex)
				{
					// Any failure while opening is traced with its stack, reported as an
					// unsupported file, and the model is marked not dirty.
					Trace.WriteLine(" $Exception: "+ex.Message+System.Environment.NewLine+ex.StackTrace);
					MessageBox.Show(Common.ResourceManager.GetString("Application.FileNotSupported"),Common.ResourceManager.GetString("Application.DatabaseOpenError") , MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Common.Model.IsDirty=false;
				}	
			}
		}

		private void menuItemAbout_Click(object sender, System.EventArgs args)
		{
			Common.MainLogic.FileCommands.About();
		}

		private void menuItemReport_Click(object sender, System.EventArgs args)
		{
			Common.MainLogic.FileCommands.Report();
		}

        private void menuItemExportAll_Click(object sender, System.EventArgs e)
        {
            Common.MainLogic.FileCommands.Export();
        }

		private void menuItemBookmarksDialog_Click(object sender, System.EventArgs args)
		{
			// Clearing Bookmark first makes the dialog start without a bookmark instead of editing
			// the previous one.
			Common.BookmarkManager.Bookmark = null;
			Common.BookmarkManager.OnShowBookmarkDialog();
		}
		
		private void menuItemFindMain_Click(object sender, System.EventArgs args)
		{
			Common.SearchManager.ShowDialog();
		}
		
		private void menuItemExport_Click(object sender, System.EventArgs args)
		{
			Common.Manager.ExportSelectedNode();
		}

        private void menuItemExport_Popup(object sender, System.EventArgs args)
		{
			// Attached to the File menu's Popup, so Export To File is rechecked each time File
			// opens, in addition to the selection handler.
			menuItemExport.Enabled = Common.Model.CanExportData(Common.Manager.SelectedNode);
		}

        private void menuItemGoTo_Click(object sender, System.EventArgs args)
		{
			Common.Manager.OnGoTo();
		}

        private void menuItemSelectAll_Click(object sender, System.EventArgs e)
        {
            Common.Manager.OnSelectAll();
        }

        private void menuItemCopy_Click(object sender, System.EventArgs e)
        {
            Common.Manager.OnCopy();
        }

        private void menuItemClose_Click(object sender, System.EventArgs args)
		{
			Common.MainLogic.FileCommands.Close();
		}

		private void menuItemOpen_Click(object sender, System.EventArgs args)
		{
			Common.MainLogic.FileCommands.Open();
		}
		
		private void menuItemSave_Click(object sender, System.EventArgs args)
		{
			Common.MainLogic.FileCommands.Save();
			// The title is rebuilt after saving and always includes " - " and the database.
			ParentControl.Text=Common.ResourceManager.GetString("Application.Name.Full") +" - "+Common.Model.Database;
        }

		private void menuItemSaveas_Click(object sender, System.EventArgs args)
		{
			Common.MainLogic.FileCommands.SaveAs();
			ParentControl.Text=Common.ResourceManager.GetString("Application.Name.Full") +" - "+Common.Model.Database;
			// Save is re-enabled after Save As, as the database now has a file to save to.
			menuItemSave.Enabled=true;
		}

		private void menuItemCaseInfo_Click(object sender, System.EventArgs args)
		{
			GALRALIX.WizardCaseInfo.CaseInfoForm caseInfo = new GALRALIX.WizardCaseInfo.CaseInfoForm();
			caseInfo.ShowDialog();
		}

		private void menuItemOptions_Click(object sender, System.EventArgs args)
		{
			Common.MainLogic.FileCommands.Options();
		}

		private void menuItemLanguage_Click(object sender, System.EventArgs args)
		{
			// Both language items share this handler, so any click swaps the two check marks
			// rather than selecting the clicked one; the Russian mark then decides the stored
			// language.
			bool buf = menuItemEnglish.Checked;
			menuItemEnglish.Checked = menuItemRussian.Checked;
			menuItemRussian.Checked = buf;
			
			if (menuItemRussian.Checked) 
			{
				Common.Options.Language = Language.Russian;
			}
			else
			{
				Common.Options.Language = Language.English;
			}
			// Options is replaced by a new Options built from the current one after the language
			// is set, and the message then tells the user about the change.
			Common.Options = new GALRALIX.OptionsComponents.Options(Common.Options);
			MessageBox.Show(Common.ResourceManager.GetString("Application.ChangeLanguage"), 
				Common.ResourceManager.GetString("Application.Name.Full"), 
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		
		private void InvertDockState(DockContent dockContent)
		{
			// Hidden content is shown in this dock panel and visible content is hidden; the
			// DockStateChanged handlers then update the matching check mark.
			if ( dockContent.IsHidden ==true)
			{
				dockContent.Show(dockPanel);
			}
			else
			{
				dockContent.Hide();				
			}
		}

		private void menuItemWorkspace_Click(object sender, System.EventArgs args)
		{
			InvertDockState(workspaceTabPage);
		}

		private void menuItemBookmarks_Click(object sender, System.EventArgs args)
		{
			InvertDockState(bookmarkTabPage);
		}

		private void menuItemSorter_Click(object sender, System.EventArgs args)
		{
			InvertDockState(sorterTabPage);
		}

		private void menuItemPalmEmulator_Click(object sender, System.EventArgs args)
		{
			Process startProg=new Process();
			// Starts the executable at the same path CheckPalmEmulator tests; the menu item is
			// enabled only if that file and its directory existed at the last check.
			startProg.StartInfo = new System.Diagnostics.ProcessStartInfo(System.Windows.Forms.Application.StartupPath+Common.ResourceManager.GetString("Application.PalmEmulatorPath"));
			startProg.Start();
		}

		private void menuItemDockContentProperties_Click(object sender, System.EventArgs args)
		{
			InvertDockState(dockContentProperties);
		}

		private void menuItemDefaultLayout_Click(object sender, System.EventArgs args)
		{
			DefaultLayout();
		}

		private void menuItemTextView_Click(object sender, System.EventArgs args)
        {
			InvertDockState(streamTextViewTabPage);
		}

		private void menuItemHexView_Click(object sender, System.EventArgs args)
		{
			InvertDockState(streamHexViewTabPage);
		}

		private void menuItemGridView_Click(object sender, System.EventArgs args)
		{
			InvertDockState(gridTabPage);
		}

		private void menuItemImageView_Click(object sender, System.EventArgs args)
		{
			InvertDockState(imageGalleryTabPage);
		}

		private void menuItemToolbar_Click(object sender, System.EventArgs args)
		{
			// Toggles the command bar container and keeps the menu check equal to its visibility;
			// the status bar toggle below follows the same pattern.
			if ( toolBarControl.Visible==true)
			{
				toolBarControl.Visible = false;
				menuItemToolbar.Checked = false;
			}
			else
			{
				toolBarControl.Visible = true;
				menuItemToolbar.Checked = true;
			}
			
			
		}

		private void menuItemStatusbar_Click(object sender, System.EventArgs args)
		{
			if ( statusBarControl.Visible==true)
			{
				statusBarControl.Visible = false;
				menuItemStatusbar.Checked = false;
			}
			else
			{
				statusBarControl.Visible = true;
				menuItemStatusbar.Checked = true;
			}
		}
		
		private void menuItemView_Popup(object sender, System.EventArgs args)
		{
			
			bool enabled = false;
			// Viewers is enabled only when a viewer page has put at least one item into it through
			// ChangeMenuAppearance.
			if (0 < menuItemViews.MenuItems.Count)
			{
                enabled = true;
			}
            menuItemViews.Enabled = enabled;
		}
		
		private void ChangeMenuAppearance(MenuItem parent, MenuItem child, bool status)
		{
		
			
			// Adding and removing are guarded by Contains, so repeated status events with the same
			// value leave the submenu unchanged and never add a duplicate item.
			if (status){//true
				if ( parent.MenuItems.Contains(child)==false)
				{
					parent.MenuItems.Add(child);
				}
			}
			else // false
			{
				if (parent.MenuItems.Contains(child)==true)
				{
					parent.MenuItems.Remove(child);
				}
			}
		}
		#endregion
		
		#region Event Hendlers
		private void Manager_RepaintBegin(object sender, System.EventArgs args)
		{
			// RepaintBegin and RepaintEnd bracket a batch of updates with SuspendLayout and
			// ResumeLayout on the main form, so layout runs once at the end; each begin needs a
			// matching end.
			ParentControl.SuspendLayout();
		}

		private void Manager_RepaintEnd(object sender, System.EventArgs args)
		{
			ParentControl.ResumeLayout();
		}
		#region DockContent state changed

		private void sorterTabPage_DockStateChanged(object sender, System.EventArgs args)
		{
			// Each DockStateChanged handler copies its content's visibility into its menu check
			// mark, so the checks stay right however the window was shown or hidden.
			menuItemSorter.Checked = !sorterTabPage.IsHidden;	
		}

		private void bookmarkTabPage_DockStateChanged(object sender, System.EventArgs args)
		{
			menuItemBookmarks.Checked = !bookmarkTabPage.IsHidden;
		}

		private void workspaceTabPage_DockStateChanged(object sender, System.EventArgs args)
		{
			menuItemWorkspace.Checked = !workspaceTabPage.IsHidden;
		}

		private void dockContentProperties_DockStateChanged(object sender, System.EventArgs args)
		{
			menuItemDockContentProperties.Checked = !dockContentProperties.IsHidden;
		}

		private void streamHexViewTabPage_MenuStatusChanged(bool status)
		{
			// A viewer page's MenuStatusChanged adds its item to Viewers on true and removes it on
			// false.
			ChangeMenuAppearance(menuItemViews, menuItemHexView, status);
		}

		private void streamHexViewTabPage_DockStateChanged(object sender, System.EventArgs args)
		{
			menuItemHexView.Checked = !streamHexViewTabPage.IsHidden;

		}

		private void streamTextViewTabPage_MenuStatusChanged(bool status)
		{
			ChangeMenuAppearance(menuItemViews, menuItemTextView, status);
		}

		private void streamTextViewTabPage_DockStateChanged(object sender, System.EventArgs args)
		{
			menuItemTextView.Checked = !streamTextViewTabPage.IsHidden;

		}

		private void gridTabPage_MenuStatusChanged(bool status)
		{
			ChangeMenuAppearance(menuItemViews, menuItemGridView, status);
		}

		private void gridTabPage_DockStateChanged(object sender, System.EventArgs args)
		{
			menuItemGridView.Checked = !gridTabPage.IsHidden;

		}

		private void imageGalleryTabPage_MenuStatusChanged(bool status)
		{
			ChangeMenuAppearance(menuItemViews, menuItemImageView, status);
			
		}

		private void imageGalleryTabPage_DockStateChanged(object sender, System.EventArgs args)
		{
			menuItemImageView.Checked = !imageGalleryTabPage.IsHidden;

		}
	
		#endregion
		
		#endregion

		
		#region ToolBar
		 
		private void toolBarMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs args)
		{
			// Buttons are matched with independent checks, and a click matches at most one. Most
			// cases reuse the menu handlers so both paths behave alike, while Copy, Find and
			// Continue Acquisition call the managers directly.
			if (args.Button.Equals(toolBarButtonSave))
			{
				menuItemSave_Click(sender, args);
			}

			if (args.Button.Equals(toolBarButtonNew))
			{
				menuItemNew_Click(sender, args); 
			}
			
			if (args.Button.Equals(toolBarButtonCopy))
			{
                Common.Manager.OnCopy();
			}

			if (args.Button.Equals(toolBarButtonOpen))
			{
				menuItemOpen_Click(sender, args);
			}
			if (args.Button.Equals(toolBarButtonAcquisition))
			{
				StartAcquisition();
			}
			if (args.Button.Equals(toolBarButtonContinueAcquisition))
			{
				Common.AcquisitionManager.StartWizardAcquisition(GALRALIX.WizardAcquisition.AcquisitionTypes.ContinueAcquire);
			}

			if (args.Button.Equals(toolBarButtonBookmarks))
			{
				menuItemBookmarksDialog_Click(sender, args);
			}
			if (args.Button.Equals(toolBarButtonFind))
			{
                Common.SearchManager.ShowDialog();
			}
			if (args.Button.Equals(toolBarButtonOptions))
			{
				menuItemOptions_Click(sender, args);
			}
			if (args.Button.Equals(toolBarButtonValidateHashCode))
			{
				menuItemValidateHashCode_Click(sender, args);
			}
			if (args.Button.Equals(toolBarButtonReport))
			{
				menuItemReport_Click(sender, args);
			}
		}
		
		#endregion
		
		public override void Build()
		{	
			// Build needs ParentControl to be set; the icon depends on Common.Service.
			ParentControl.Icon = Common.ResourceManager.GetIcon(@"App.ico", Common.Service);

			// These casts only succeed because the constructor created the base containers as
			// these concrete types.
			toolBarControl = (CommandBarContainer)this.CommandBarContainer;
			statusBarControl = (StatusBar)this.StatusBar;
			viewControl = (ViewContainer)this.ViewContainer;
            
			// The dock panel fills its parent and starts with no auto-hidden content shown.
			this.dockPanel.Theme = new DockThemes.PlainTheme();
			this.dockPanel.ActiveAutoHideContent  = null;
			// 
			// dockPanel
			// 
			this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dockPanel.Location = new System.Drawing.Point(0, 0);
			this.dockPanel.Size = new System.Drawing.Size(432, 30);
			
			// 
			// commandBarControl
			// 

            toolBarControl.ParentControl = ParentControl;

			toolBarControl.Add(toolBarMain);
			toolBarControl.Add(mainMenu);
			toolBarControl.Dock=DockStyle.Top;
			toolBarControl.Location=new Point(0,0);
			toolBarControl.Name = "commandBarConatainer";
			toolBarControl.Size=new Size(432,30);
			toolBarControl.TabIndex=1;
						
			// mainMenu
			//
			mainMenu.MenuItems.AddRange(new MenuItem[] {menuItemFile, menuItemEdit, menuItemView, menuItemTools, menuItemHelp});
			
			// File menu
			//
			
			menuItemFile.Index = 0;
			menuItemFile.MenuItems.AddRange(new MenuItem[] {menuItemNew, menuItemOpen, 
				menuItemSave, menuItemSaveas, menuItemClose, menuItem11, menuItemExport,
				menuItemExportAll, menuItemReport, menuItemOpenWith,
				menuItem12, menuItemRecentFiles, menuItem13, menuItemExit});
			
			// Opening the File menu rechecks whether Export To File applies to the current
			// selection.
			menuItemFile.Popup += new System.EventHandler(menuItemExport_Popup);
			menuItemFile.Text = Common.ResourceManager.GetString("Menu.File");

			menuItemEdit.Index = 1;
			menuItemEdit.MenuItems.AddRange(new MenuItem[]{menuItemCopy,menuItem7, menuItemSelectAll, menuItem2, menuItemFindMain, menuItemGoTo});
			menuItemEdit.Text = Common.ResourceManager.GetString("Menu.Edit");
			menuItemEdit.Popup+=new EventHandler(menuItemEdit_Popup);		

			menuItemView.Index = 2;
			menuItemView.MenuItems.AddRange(new MenuItem[] {menuItemToolbar,
				menuItemStatusbar, menuItem4, menuItemWindows, menuItemViews, menuItem5, menuItemDefaultLayout});			
			menuItemView.Text = Common.ResourceManager.GetString("Menu.View");
            menuItemView.Popup += new EventHandler(menuItemView_Popup);

            menuItemTools.Index = 3;
			// Tools content depends on Common.Service: CELLULAR has no acquisition items, SIM and
			// MDA offer only full acquisition, and PDA and DEVICE get the whole list including
			// quick and continued acquisition, parsing and the emulator. Any other service leaves
			// Tools empty.
			switch (Common.Service)
			{
				case ServiceEnum.CELLULAR:
					menuItemTools.MenuItems.AddRange(new MenuItem[] {
					menuItemBookmarksDialog, menuItemFillSorter, menuItemOptions, 
					menuItemCaseInfo,menuItemConverter,menuItemComparer});
					break;
				case ServiceEnum.SIM:
					menuItemTools.MenuItems.AddRange(new MenuItem[] {
					menuItemAcquisitionData, menuItemValidateHashCode, menuItem18,
					menuItemBookmarksDialog, menuItemOptions, menuItemCaseInfo});
					break;
				case ServiceEnum.PDA:
					menuItemTools.MenuItems.AddRange(new MenuItem[] {
					menuItemAcquisitionData, menuItemQuickAcquisitionData, menuItemContinueAcquire, 
					menuItemParseData, menuItem15, menuItemValidateHashCode, menuItemFillSorter,
					menuItem18, menuItemComparer, menuItemConverter, menuItemPalmEmulator, menuItem19, menuItemBookmarksDialog,
					menuItemOptions, menuItemCaseInfo});
					break;
				case ServiceEnum.DEVICE:
					menuItemTools.MenuItems.AddRange(new MenuItem[] {
					menuItemAcquisitionData, menuItemQuickAcquisitionData, menuItemContinueAcquire, 
					menuItemParseData, menuItem15, menuItemValidateHashCode, menuItemFillSorter, 
					menuItem18, menuItemComparer, menuItemConverter, menuItemPalmEmulator, menuItem19, menuItemBookmarksDialog, 
					menuItemOptions,  menuItemCaseInfo});
					break;
				case ServiceEnum.MDA:
					menuItemTools.MenuItems.AddRange(new MenuItem[] {
					menuItemAcquisitionData, menuItemValidateHashCode,menuItemFillSorter,
					menuItemBookmarksDialog, menuItemOptions, menuItemCaseInfo,menuItemConverter,menuItemComparer});
					break;
			}
			menuItemTools.Text = Common.ResourceManager.GetString("Menu.Tools");

			menuItemLanguage.Index = 4;
			menuItemLanguage.MenuItems.AddRange(new MenuItem[]
			{menuItemEnglish, menuItemRussian});
			menuItemLanguage.Text = Common.ResourceManager.GetString("Menu.Language");


			menuItemHelp.Index = 4;
			menuItemHelp.MenuItems.AddRange(new MenuItem[] {menuItemAbout, menuItemContextHelp});
			menuItemHelp.Text = Common.ResourceManager.GetString("Menu.Help");

			menuItemNew.Index = 0;
			// The CELLULAR service hides New here and also leaves the New button off the toolbar.
			if (Common.Service == ServiceEnum.CELLULAR)
			{
				menuItemNew.Visible = false;
			}
			menuItemNew.Shortcut = (Shortcut.CtrlN);
			menuItemNew.Text = Common.ResourceManager.GetString("Menu.File.New");
			menuItemNew.Click += new System.EventHandler(menuItemNew_Click);

			menuItemOpen.Index = 1;
			menuItemOpen.Shortcut = (Shortcut.CtrlO);
			menuItemOpen.Text = Common.ResourceManager.GetString("Menu.File.Open");
			menuItemOpen.Click += new System.EventHandler(menuItemOpen_Click);

			menuItemSave.Index = 2;
			menuItemSave.Shortcut = (Shortcut.CtrlS);
			menuItemSave.Text = Common.ResourceManager.GetString("Menu.File.Save");
			// Save, Save As, Close, Export, Open With, Export All and Report start disabled;
			// EnableActions and the selection handlers turn them on once a database and a
			// selection exist.
			menuItemSave.Enabled = false;
			menuItemSave.Click += new System.EventHandler(menuItemSave_Click);

			menuItemSaveas.Index = 3;
			menuItemSaveas.Shortcut = (Shortcut.CtrlShiftS);
			menuItemSaveas.Text = Common.ResourceManager.GetString("Menu.File.SaveAs");
			menuItemSaveas.Enabled = false;
			menuItemSaveas.Click += new System.EventHandler(menuItemSaveas_Click);

			menuItemClose.Index = 4;
			menuItemClose.Shortcut = (Shortcut.CtrlW);
			menuItemClose.Text = Common.ResourceManager.GetString("Menu.File.Close");
			menuItemClose.Click += new System.EventHandler(menuItemClose_Click);
			menuItemClose.Enabled = false;

			menuItem11.Index = 5;
			menuItem11.Text = "-";
			
			
			menuItemExport.Shortcut = (Shortcut.CtrlE);
			menuItemExport.Text = Common.ResourceManager.GetString("Menu.File.ExportToFile");
			menuItemExport.Index = 6;
			menuItemExport.Click+=new EventHandler(menuItemExport_Click);
			menuItemExport.Enabled = false;
			
			menuItemOpenWith.Text = Common.ResourceManager.GetString("Menu.File.OpenWith");
			menuItemOpenWith.Index = 7;
			menuItemOpenWith.Click+=new EventHandler(menuItemOpenWith_Click);
			menuItemOpenWith.Enabled = false;
			
			menuItemExportAll.Text = Common.ResourceManager.GetString("Menu.File.ExportAll");
			menuItemExportAll.Index = 8;
			menuItemExportAll.Click += new EventHandler(menuItemExportAll_Click);
			menuItemExportAll.Enabled = false;
			
			menuItem12.Index = 10;
			menuItem12.Text = "-";
			
			menuItemReport.Index = 9;
			menuItemReport.Shortcut = (Shortcut.CtrlR);
			menuItemReport.Text = Common.ResourceManager.GetString("Menu.File.Report");
			menuItemReport.Enabled = false;
			menuItemReport.Click+=new EventHandler(menuItemReport_Click);

			
			menuItemRecentFiles.Index = 11;
			menuItemRecentFiles.Text = Common.ResourceManager.GetString("Menu.File.RecentFiles");
			
			// The Recent Files submenu is filled now and rebuilt on every settings change.
			RecentFiles();
			
			menuItem13.Index = 12;
			menuItem13.Text = "-";

			menuItemExit.Index = 13;
			menuItemExit.Shortcut = (Shortcut.AltF4);
			menuItemExit.Text = Common.ResourceManager.GetString("Menu.File.Exit");
			menuItemExit.Click += new System.EventHandler(menuItemExit_Click);

			menuItemCopy.Index = 0;
			menuItemCopy.Text = Common.ResourceManager.GetString("Menu.Edit.Copy");
			menuItemCopy.Shortcut = Shortcut.CtrlC;
			menuItemCopy.Click+= new System.EventHandler(this.menuItemCopy_Click);
			menuItemCopy.Enabled = false;

			menuItem7.Index = 1;
			menuItem7.Text = "-";

			menuItemSelectAll.Index = 2;
			menuItemSelectAll.Text = Common.ResourceManager.GetString("Menu.Edit.SelectAll");
			menuItemSelectAll.Click += new System.EventHandler(this.menuItemSelectAll_Click);
			menuItemSelectAll.Shortcut = Shortcut.CtrlA;
			menuItemSelectAll.Enabled = false;
			
			menuItem2.Index = 3;
			menuItem2.Text = "-";

			menuItemFindMain.Index = 4;
			menuItemFindMain.Text = Common.ResourceManager.GetString("Menu.Edit.Find");
			menuItemFindMain.Enabled = false;
			menuItemFindMain.Shortcut = (Shortcut.CtrlF);
			menuItemFindMain.Click += new System.EventHandler(menuItemFindMain_Click);
			
			menuItemGoTo.Index = 5;
			menuItemGoTo.Text = Common.ResourceManager.GetString("Menu.Edit.GoTo");
			menuItemGoTo.Click+=new EventHandler(menuItemGoTo_Click);
			menuItemGoTo.Enabled = false;

			// Both bars start visible, so their menu items start checked.
			menuItemToolbar.Checked = true;
			menuItemToolbar.Index = 0;
			menuItemToolbar.Text = Common.ResourceManager.GetString("Menu.View.Toolbar");
			menuItemToolbar.Click += new System.EventHandler(menuItemToolbar_Click);

			menuItemStatusbar.Checked = true;
			menuItemStatusbar.Index = 1;
			menuItemStatusbar.Text = Common.ResourceManager.GetString("Menu.View.Statusbar");
			menuItemStatusbar.Click += new System.EventHandler(menuItemStatusbar_Click);

			menuItem4.Index = 2;
			menuItem4.Text = "-";

			menuItemWindows.Text = Common.ResourceManager.GetString("Menu.View.Windows");
			menuItemWindows.Index = 3;
			// SIM has no sorter window, so its entry is left out of the Windows submenu and the
			// sorter page is hidden.
			if (Common.Service == ServiceEnum.SIM)
			{
				menuItemWindows.MenuItems.AddRange(new MenuItem[] {menuItemWorkspace, menuItemBookmarks, menuItemDockContentProperties});
			}
			else
			{
				menuItemWindows.MenuItems.AddRange(new MenuItem[] {menuItemWorkspace, menuItemBookmarks, menuItemSorter, menuItemDockContentProperties});
			}
			
			menuItemWorkspace.Index = 0;
			menuItemWorkspace.Text = Common.ResourceManager.GetString("Menu.View.Windows.Workspace");
			menuItemWorkspace.Click += new System.EventHandler(menuItemWorkspace_Click);

			menuItemBookmarks.Index = 1;
			menuItemBookmarks.Text = Common.ResourceManager.GetString("Menu.View.Windows.Bookmarks");
			menuItemBookmarks.Click += new System.EventHandler(menuItemBookmarks_Click);

			menuItemSorter.Index = 2;
			menuItemSorter.Text = Common.ResourceManager.GetString("Menu.View.Windows.Sorter");
			menuItemSorter.Click += new System.EventHandler(menuItemSorter_Click);

			// Properties sits at index 2 under SIM because the sorter entry before it is absent
			// there.
			menuItemDockContentProperties.Index =Common.Service==ServiceEnum.SIM ? 2 : 3;
			menuItemDockContentProperties.Text = Common.ResourceManager.GetString("Menu.View.Windows.Properties");
			menuItemDockContentProperties.Click += new System.EventHandler(menuItemDockContentProperties_Click);

			menuItemViews.Text = Common.ResourceManager.GetString("Menu.View.Viewers");
			menuItemViews.Index = 4;

			menuItem5.Index = 5;
			menuItem5.Text = "-";

			menuItemDefaultLayout.Index = 6;
			menuItemDefaultLayout.Text = Common.ResourceManager.GetString("Menu.View.RestoreLayout");
			menuItemDefaultLayout.Click += new System.EventHandler(menuItemDefaultLayout_Click);

			menuItemTextView.Index = 0;
			menuItemTextView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.Text");
			menuItemTextView.Click += new System.EventHandler(menuItemTextView_Click);
			
			menuItemHexView.Index = 1;
			menuItemHexView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.Hex");
			menuItemHexView.Click += new System.EventHandler(menuItemHexView_Click);
			
			menuItemGridView.Index = 2;
			menuItemGridView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.Grid");
			menuItemGridView.Click += new System.EventHandler(menuItemGridView_Click);
			
			menuItemImageView.Index = 3;
			menuItemImageView.Text = Common.ResourceManager.GetString("Menu.View.Viewers.Image");
			menuItemImageView.Click += new System.EventHandler(menuItemImageView_Click);

			menuItemAbout.Index = 0;
			menuItemAbout.Text = Common.ResourceManager.GetString("Menu.View.Help.About");
			menuItemAbout.Click += new System.EventHandler(menuItemAbout_Click);

			menuItemContextHelp.Index = 1;
			menuItemContextHelp.Text = Common.ResourceManager.GetString("Menu.View.Help.ContextHelp");
			menuItemContextHelp.Shortcut = Shortcut.F1;
			menuItemContextHelp.Click += new System.EventHandler(menuItemContextHelp_Click);

			// Acquisition commands start disabled; the Check methods enable them once a database
			// is open.
			menuItemAcquisitionData.Enabled = false;
			menuItemAcquisitionData.Index = 0;
			menuItemAcquisitionData.Text = Common.ResourceManager.GetString("Menu.View.Tools.Acquisition");
			menuItemAcquisitionData.Click += new System.EventHandler(menuItemAcquire_Click);

			menuItemQuickAcquisitionData.Enabled = false;
			menuItemQuickAcquisitionData.Index = 1;
			menuItemQuickAcquisitionData.Text = Common.ResourceManager.GetString("Menu.View.Tools.QAcquisition");
			menuItemQuickAcquisitionData.Click += new System.EventHandler(menuItemQuickAcquire_Click);
			
			menuItemContinueAcquire.Enabled = false;
			menuItemContinueAcquire.Index = 2;
			menuItemContinueAcquire.Text = Common.ResourceManager.GetString("Menu.View.Tools.ContinueAcquire");
			menuItemContinueAcquire.Click += new System.EventHandler(menuItemContinueAcquire_Click);

			menuItemParseData.Enabled = false;
			menuItemParseData.Index = 3;
			menuItemParseData.Text = Common.ResourceManager.GetString("Menu.View.Tools.ParseData");
			menuItemParseData.Click += new System.EventHandler(menuItemParseData_Click);

			menuItem15.Index = 4;
			menuItem15.Text = "-";

			menuItemValidateHashCode.Index = 5;
			menuItemValidateHashCode.Text = Common.ResourceManager.GetString("Menu.View.Tools.ValidateHashCodes");
			menuItemValidateHashCode.Enabled = false;
			menuItemValidateHashCode.Visible = true;
			menuItemValidateHashCode.Click += new System.EventHandler(menuItemValidateHashCode_Click);

			menuItemFillSorter.Enabled=false;
			menuItemFillSorter.Text = Common.ResourceManager.GetString("Menu.View.Tools.FillSorter");
			menuItemFillSorter.Click += new System.EventHandler(menuItemFillSorter_Click);
			
			// Re-evaluated here so the item's state reflects the emulator files at build time.
			CheckPalmEmulator();
				
			menuItemPalmEmulator.Text = Common.ResourceManager.GetString("Menu.View.Tools.PalmEmulator");
			menuItemPalmEmulator.Click += new System.EventHandler(menuItemPalmEmulator_Click);
			
			menuItem18.Text = "-";
			menuItem19.Text = "-";
			
			menuItemBookmarksDialog.Text = Common.ResourceManager.GetString("Menu.View.Tools.AddBookmark");
			menuItemBookmarksDialog.Shortcut = (Shortcut.Ins);
			menuItemBookmarksDialog.Enabled = false;
			menuItemBookmarksDialog.Click += new System.EventHandler(menuItemBookmarksDialog_Click);

			menuItemOptions.Text = Common.ResourceManager.GetString("Menu.View.Tools.Options");
			menuItemOptions.Click += new System.EventHandler(menuItemOptions_Click);

			menuItemCaseInfo.Enabled=false;
			menuItemCaseInfo.Text = Common.ResourceManager.GetString("Menu.View.Tools.CaseInfo");
			menuItemCaseInfo.Click+=new EventHandler(menuItemCaseInfo_Click);

			menuItemConverter.Text = Common.ResourceManager.GetString("Menu.View.Tools.ConverterFile");
			menuItemConverter.Click+=new EventHandler(menuItemConverter_Click);
			menuItemComparer.Text = Common.ResourceManager.GetString("Menu.View.Tools.CompareFiles");
			menuItemComparer.Click+=new EventHandler(menuItemComparer_Click);
			
			menuItemEnglish.Index = 0;
			// The language checks start from the stored option, so exactly one of them is checked
			// when the option is English or Russian.
			menuItemEnglish.Checked = Common.Options.Language == Language.English;
			menuItemEnglish.RadioCheck = true;
			menuItemEnglish.Text = Common.ResourceManager.GetString("Menu.Language.English");
			menuItemEnglish.Click += new System.EventHandler(menuItemLanguage_Click);

			menuItemRussian.Index = 1;
			menuItemRussian.Checked = Common.Options.Language == Language.Russian;
			menuItemRussian.RadioCheck = true;
			menuItemRussian.Text = Common.ResourceManager.GetString("Menu.Language.Russian");
			menuItemRussian.Click += new System.EventHandler(menuItemLanguage_Click);

            // toolbar 
            ImageList imgs = GetImages();

			// CELLULAR gets a shorter toolbar without New and the acquisition and hash buttons;
			// every other service gets the full set.
			if (Common.Service == ServiceEnum.CELLULAR)
			{
				toolBarMain.Buttons.AddRange(
					new ToolBarButton[]
																			   {toolBarButtonOpen, toolBarButtonSave, toolBarButtonReport,
																				    toolBarButton1, toolBarButtonCopy, toolBarButton2,
																				    toolBarButtonFind, toolBarButtonBookmarks,
																				    toolBarButton3, toolBarButtonOptions			});
			}
			else
			{
				toolBarMain.Buttons.AddRange(
					new ToolBarButton[]
																			   {toolBarButtonNew, toolBarButtonOpen, toolBarButtonSave, toolBarButtonReport,
																				    toolBarButton1, toolBarButtonCopy, toolBarButton2,
																				    toolBarButtonFind, toolBarButtonBookmarks,
																				    toolBarButton3, toolBarButtonAcquisition,
																				    toolBarButtonContinueAcquisition, toolBarButtonValidateHashCode,
																				    toolBarButton4, toolBarButtonOptions		});
			}
			// Each button's ImageIndex below refers to the order set up in GetImages.
			toolBarMain.ImageList = imgs;
			toolBarMain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			toolBarMain.DropDownArrows = true;
			toolBarMain.Location = new System.Drawing.Point(0, 0);
			toolBarMain.Name = "toolBarMain";
			toolBarMain.ShowToolTips = true;
			toolBarMain.Size = new System.Drawing.Size(592, 28);
			toolBarMain.TabIndex = 0;
			toolBarMain.ButtonClick+=new ToolBarButtonClickEventHandler(toolBarMain_ButtonClick);

			toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			
			// toolBarButtonNew

			toolBarButtonNew.ImageIndex = 0;
			toolBarButtonNew.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.New");
			
			// toolBarButtonOpen

			toolBarButtonOpen.ImageIndex = 1;
			toolBarButtonOpen.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Open");
			
			// toolBarButtonSave

			toolBarButtonSave.ImageIndex = 2;
			toolBarButtonSave.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Save");
			toolBarButtonSave.Enabled = false;
			// toolBarButtonCopy
			
			toolBarButtonCopy.ImageIndex = 4;
			toolBarButtonCopy.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Copy");
			toolBarButtonCopy.Enabled = false;

			toolBarButtonReport.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Report");
			toolBarButtonReport.ImageIndex = 3;
			toolBarButtonReport.Enabled = false;

			// toolBarButtonBookmarks
			
			toolBarButtonBookmarks.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.AddBookmark");
			toolBarButtonBookmarks.ImageIndex = 6;
			toolBarButtonBookmarks.Enabled = false;

			// toolBarButtonFind
			
			toolBarButtonFind.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Find");
			toolBarButtonFind.ImageIndex = 5;
			toolBarButtonFind.Enabled = false;

			toolBarButtonValidateHashCode.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.ValidateHashCodes");
			toolBarButtonValidateHashCode.ImageIndex = 9;
			toolBarButtonValidateHashCode.Visible = false;
			
			toolBarButtonOptions.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Options");
			toolBarButtonOptions.ImageIndex = 10;

			toolBarButtonAcquisition.Enabled = false;
			toolBarButtonAcquisition.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.Acquisition");
			toolBarButtonAcquisition.ImageIndex = 7;
			
			toolBarButtonContinueAcquisition.Enabled = false;
			toolBarButtonContinueAcquisition.ToolTipText = Common.ResourceManager.GetString("Toolbar.Tooltips.ContinueAcquisition");
			toolBarButtonContinueAcquisition.ImageIndex = 8;
            // Continue Acquisition stays visible only for DEVICE, although CheckConAcqMenuItem
            // still updates its Enabled state for all services.
            if (Common.Service != ServiceEnum.DEVICE)
            {
                toolBarButtonContinueAcquisition.Visible = false;
            }

			// The splitter lives in the view container, which fills the remaining area.
			viewControl.Controls.Add(splitter);
			viewControl.Dock=DockStyle.Fill;			
			viewControl.Location = new System.Drawing.Point(0, 0);
			viewControl.Name = "viewContainer";
			viewControl.Size = new System.Drawing.Size(432, 30);
			viewControl.TabIndex = 2;


			// The side windows are created here, after the menus, so DefaultLayout, LoadLayout and
			// the DockStateChanged hooks below can use them.
			workspaceTabPage = new MainTreeTabPage();
			workspaceTabPage.Text= Common.ResourceManager.GetString("TabPage.Workspace");
            sorterTabPage = new SorterTabPage();
            if (Common.Service == ServiceEnum.SIM)
            {
                sorterTabPage.Hide();
            }
			sorterTabPage.Text = Common.ResourceManager.GetString("TabPage.Sorter");
			bookmarkTabPage = new BookmarkTabPage();
			bookmarkTabPage.Text= Common.ResourceManager.GetString("TabPage.Bookmarks");
			dockContentProperties = new DockContentProperties();
			dockContentProperties.Text = Common.ResourceManager.GetString("TabPage.Properties");
			//
			// splitter1
			//
			splitter.Location = new Point(300, 0);
			splitter.Name="splitter1";
			splitter.Size=new Size(3,262);
			splitter.TabIndex=1;
			splitter.TabStop=false;

			streamTextViewTabPage.Text= Common.ResourceManager.GetString("TabPage.View.Text");
			
			streamHexViewTabPage.Text=Common.ResourceManager.GetString("TabPage.View.Hex");
			
			gridTabPage.Text = Common.ResourceManager.GetString("TabPage.View.Grid");
			
			imageGalleryTabPage.Text = Common.ResourceManager.GetString("TabPage.View.Images");
			//

			// statusBarControl
			//
            
			statusBarControl.Location=new Point(0,342);
			statusBarControl.Name="statusBar1";
			// Panel 1 comes first and panel 2, which carries the messages, second.
			statusBarControl.Panels.AddRange(new StatusBarPanel[] {statusBarPanel1, statusBarPanel2});
			statusBarControl.ShowPanels=true;
			statusBarControl.Size=new Size(592,24);
			statusBarControl.TabIndex=0;
	
			statusBarPanel1.AutoSize=StatusBarPanelAutoSize.Spring;
			statusBarPanel1.BorderStyle=StatusBarPanelBorderStyle.Sunken;			
			statusBarPanel1.Width=400;
			
			statusBarPanel2.AutoSize = StatusBarPanelAutoSize.Spring;
			statusBarPanel2.BorderStyle=StatusBarPanelBorderStyle.Sunken;
			statusBarPanel2.Width=200;

			//
			// ParentControl
			// 

			ParentControl.Controls.Add(dockPanel);
            // WinForms lays out docked controls from the end of the Controls collection backwards,
            // so adding the Fill dock panel first lets the bars take their edges before it claims
            // the rest.
            ParentControl.Controls.Add(statusBarControl);
			ParentControl.Controls.Add(toolBarControl);

			// Window-state changes drive the search dialog's visibility through
			// ParentControl_Resize.
			ParentControl.Resize += new System.EventHandler(ParentControl_Resize);
			
			// On load, DefaultLayout may replace the layout restored at the end of Build.
			ParentControl.Load +=new EventHandler(PDAConstructor_Load);

            // The manager gets the same dock panel so it can place content into it.
            Common.Manager.DockPanel = dockPanel;

			// These subscriptions keep the Windows and Viewers check marks equal to each window's
			// visibility.
			workspaceTabPage.DockStateChanged += new System.EventHandler(workspaceTabPage_DockStateChanged);
			bookmarkTabPage.DockStateChanged += new System.EventHandler(bookmarkTabPage_DockStateChanged);
            sorterTabPage.DockStateChanged += new System.EventHandler(sorterTabPage_DockStateChanged);
			dockContentProperties.DockStateChanged += new System.EventHandler(dockContentProperties_DockStateChanged);

			streamHexViewTabPage.DockStateChanged += new System.EventHandler(streamHexViewTabPage_DockStateChanged);			
			streamTextViewTabPage.DockStateChanged += new System.EventHandler(streamTextViewTabPage_DockStateChanged);
			gridTabPage.DockStateChanged += new System.EventHandler(gridTabPage_DockStateChanged);
			imageGalleryTabPage.DockStateChanged += new System.EventHandler(imageGalleryTabPage_DockStateChanged);

			
			
			// Viewer pages decide themselves when their entry belongs in the Viewers submenu.
			streamHexViewTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(streamHexViewTabPage_MenuStatusChanged);
			streamTextViewTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(streamTextViewTabPage_MenuStatusChanged);
			imageGalleryTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(imageGalleryTabPage_MenuStatusChanged);
			gridTabPage.MenuStatusChanged += new TabViewPage.MenuStatusChangedHandler(gridTabPage_MenuStatusChanged);
			
			// Layout suspension requested by the manager is applied to the main form.
			Common.Manager.RepaintBegin += new System.EventHandler(Manager_RepaintBegin);
			Common.Manager.RepaintEnd += new System.EventHandler(Manager_RepaintEnd);

			// Runs last, once every content object that GetContentFromPersistString can return has
			// been created.
			LoadLayout();


        }
		private void PDAConstructor_Load(object sender, System.EventArgs args)
		{
			// When the manager reports a default configuration, the layout loaded in Build is
			// replaced by DefaultLayout once the form loads.
			if ( Common.Manager.DefaultConfiguration == true)
			{
				DefaultLayout();
			}
		}
	
		private void HideAllTabPages()
		{
			// Only the four side windows are hidden; the viewer pages keep their state.
			bookmarkTabPage.Hide();
			workspaceTabPage.Hide();
			dockContentProperties.Hide();
			sorterTabPage.Hide();
		}
		
		private void ShowAllBar()
		{
			// Both bars are shown and their menu checks set, so the default layout always includes
			// them.
			statusBarControl.Show();
			menuItemStatusbar.Checked = true;
			toolBarControl.Show();
			menuItemToolbar.Checked = true;
		}
		private void DefaultLayout()
		{
			// Bottom and left dock areas each take a quarter of the panel; e.g. on an
			// 800-pixel-wide panel the left area starts 200 pixels wide.
			this.dockPanel.DockBottomPortion =0.25;
			this.dockPanel.DockLeftPortion=0.25;
			HideAllTabPages();
			
			ShowAllBar();
			// Bookmarks go to the bottom area first so the sorter can join them.
			bookmarkTabPage.Show(this.dockPanel, DockState.DockBottom);
			menuItemBookmarks.Checked = true;
            if (Common.Service != ServiceEnum.SIM)
            {
                // Outside SIM, the sorter is docked at the bottom and then moved into a pane
                // created for the bookmark page, so both share one bottom pane.
                this.sorterTabPage.Show(this.dockPanel, DockState.DockBottom);
                DockPane p = this.dockPanel.Theme.Extender.DockPaneFactory.CreateDockPane(bookmarkTabPage, DockState.DockBottom, true);
                this.sorterTabPage.Pane = p;
            }
			
			menuItemBookmarks.Checked = true;
			// Workspace and properties are both docked left before properties is moved into its
			// own pane.
			workspaceTabPage.Show(this.dockPanel, DockState.DockLeft);
			menuItemWorkspace.Checked = true;
			dockContentProperties.Show(this.dockPanel, DockState.DockLeft);
			menuItemDockContentProperties.Checked = true;
			{
				
                DockPane container;
				container = workspaceTabPage.Pane;
                // Creates a new pane for the properties window below the workspace pane, taking
                // 0.248 of the workspace pane's height, so the left area is split into a large
                // tree above and properties below.
                this.dockPanel.Theme.Extender.DockPaneFactory.CreateDockPane(dockContentProperties, container, DockAlignment.Bottom, 0.248, true);

			}
			

		}
		
        /// <summary>
        /// Does nothing; the form is made visible in Manager_MainFormShow instead.
        /// </summary>
        public override void Show()
		{
		}
		
		private void StartAcquisition()
		{
			 // AcquisitionClick is set around both wizard runs and reset afterwards.
			 Common.AcquisitionManager.AcquisitionClick = true;
			
			Common.AcquisitionManager.StartWizardAcquisition(GALRALIX.WizardAcquisition.AcquisitionTypes.Acquisition);

			// When the first wizard leaves FullAcquisition set, the continued-acquisition wizard
			// runs immediately after it.
			if (Common.AcquisitionManager.FullAcquisition == true)
			{
				Common.AcquisitionManager.StartWizardAcquisition(GALRALIX.WizardAcquisition.AcquisitionTypes.ContinueAcquire);	
			}
			
			Common.AcquisitionManager.AcquisitionClick=false;	
		}
		
		private void menuItemFillSorter_Click(object sender, System.EventArgs e)
		{
			// Fill Sorter delegates to the image gallery manager's CheckAll.
			Common.ImageGalleryManager.CheckAll();
		}

		private void menuItemContextHelp_Click(object sender, System.EventArgs e)
		{
			// Each service opens its own compiled help file under Help in the startup folder; MDA
			// shares the CELLULAR file and any other service throws.
			switch (Common.Service)
			{
				case ServiceEnum.SIM:
					System.Windows.Forms.Help.ShowHelp(ParentControl, 
						System.Windows.Forms.Application.StartupPath+"\\Help\\SimSeizure.chm");
					break;
				case ServiceEnum.MDA:
				case ServiceEnum.CELLULAR:
					System.Windows.Forms.Help.ShowHelp(ParentControl, 
						System.Windows.Forms.Application.StartupPath+"\\Help\\CellSeizure.chm");
					break;
				case ServiceEnum.PDA:
					System.Windows.Forms.Help.ShowHelp(ParentControl, 
						System.Windows.Forms.Application.StartupPath+"\\Help\\PdaSeizure.chm");
					break;
				case ServiceEnum.DEVICE:
					System.Windows.Forms.Help.ShowHelp(ParentControl, 
						System.Windows.Forms.Application.StartupPath+"\\Help\\DeviceSeizure.chm");
					break;
				default:
					throw new Exception("Not selected configuration");
			}
		}

		private void PDAConstructor_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent)
		{
			// Paints the whole panel bounds red and draws panel 2's text in the status bar's font
			// in black inside the same rectangle.
			Graphics g = sbdevent.Graphics;
			StatusBar sb = (StatusBar)sender;
			RectangleF UserDraw = new RectangleF(sbdevent.Bounds.X,sbdevent.Bounds.Y, sbdevent.Bounds.Width, sbdevent.Bounds.Height);
			g.FillRectangle(Brushes.Red, sbdevent.Bounds);
			g.DrawString(this.statusBarPanel2.Text, sb.Font, Brushes.Black, UserDraw);
		}
		public void Manager_MainFormShow()
		{
            // The form is maximized and made visible before the manager is told the main form is
            // done.
            ParentControl.WindowState = FormWindowState.Maximized;
			ParentControl.Visible=true;
			Common.Manager.OnMainFormDone(this, new System.EventArgs());

		}
		private void Manager_LoaderInitFail()
		{
			// With the loader unavailable, every command including New and Open is disabled and
			// the reason is shown in the status bar.
			DisableAllActions();
			SetStatusBarMessage(Common.ResourceManager.GetString("PDAConstructor.ctor.UnableLoadCore"), Color.Red);
            
		}
		private void DisableActions()
		{
			// Leaves Open and Recent Files enabled so another database can still be opened;
			// DisableAllActions turns those off as well, together with New.
			menuItemClose.Enabled=false;
			menuItemReport.Enabled=false;
			menuItemExportAll.Enabled=false;
			menuItemOpenWith.Enabled=false;
			menuItemFindMain.Enabled=false;
			menuItemBookmarksDialog.Enabled=false;
			menuItemContinueAcquire.Enabled=false;
			menuItemParseData.Enabled=false;
			menuItemSave.Enabled= false;
			menuItemSaveas.Enabled = false;
			menuItemOpen.Enabled = true;
			menuItemRecentFiles.Enabled = true;
			menuItemExport.Enabled = false;
			menuItemValidateHashCode.Enabled = false;
			menuItemFillSorter.Enabled = false;
			menuItemCaseInfo.Enabled = false;
			toolBarButtonSave.Enabled = false;
			toolBarButtonCopy.Enabled = false;
			toolBarButtonReport.Enabled = false;
			toolBarButtonFind.Enabled = false;
			toolBarButtonBookmarks.Enabled = false;
			toolBarButtonFind.Enabled = false;
			toolBarButtonContinueAcquisition.Enabled = false;
			 
		}
		
		private void DisableAllActions()
		{
			DisableActions();
			// Adds New and Open, both menu items and toolbar buttons, to what DisableActions turns
			// off.
			menuItemOpen.Enabled = false;
			menuItemNew.Enabled = false;
			toolBarButtonNew.Enabled = false;
			toolBarButtonOpen.Enabled = false;
			
		}

		private void menuItemOpenWith_Click(object sender, EventArgs e)
		{
			// A false result from OpenSelectedNodeFile shows a cannot-open message owned by the
			// main form.
			if (!Common.MainLogic.FileCommands.OpenSelectedNodeFile())
			{
				MessageBox.Show((IWin32Window)ParentControl, Common.ResourceManager.GetString("MainTreeTabPage.CannotOpen"), Common.ResourceManager.GetString("Application.Name.Full"));
			}					

		}
		private void menuItemEdit_Popup(object sender, System.EventArgs e) 
		{
			// Edit commands are re-evaluated each time the menu opens, as their state depends on
			// the active view and selection.
			CheckEditMenuItem();

		}


	}

}

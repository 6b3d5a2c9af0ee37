/*
 * Application frame that builds the menu, toolbar, devices view and bookmark page, sets the window
 * icon, and keeps its title in step with the open database. Showing is driven by the manager.
 * MainFormShow shows the frame and posts an update-UI event. Only when that event is handled does
 * the frame report back through Manager.OnMainFormDone.
 */
using System;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.GUI.Common;
using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.WXNET.Bookmarks;
using wx;
using DS.Common;

namespace GALRALIX.GUI.WXNET
{
	/// <summary>
	/// MainFrame class
	/// </summary>
	public class MainFrame : wx.Frame
	{
		// components
		private MainMenu _menu = null;
		private MainToolBar _toolBar = null;
		private DevicesView _view = null;
		private CommandHandlers ch = new CommandHandlers();
		private BookmarkPage bp = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public MainFrame()
			: base("Cell Investigator", wx.Window.wxDefaultPosition, 
			wx.Window.wxDefaultSize,wx.Frame.wxMAXIMIZE|wx.Frame.wxDEFAULT_FRAME_STYLE)
		{
			// maximize the windows
			this.Maximized = true;

			// Set the icon
			System.IO.Stream s = GALRALIX.Common.ResourceManager.GetResourceStream("Images.CellInvestigator.App.png");
			// The resource stream is read into a buffer sized to its length. wx then decodes it,
			// auto-detecting the format, before it becomes the window icon.
			byte[] bytes = new byte[s.Length];
			s.Read(bytes,0,(int)s.Length);
			Image img = new Image(bytes,BitmapType.wxBITMAP_TYPE_ANY);
			Icon icon = new Icon();
			icon.CopyFromBitmap(new Bitmap(img));
			this.Icon = icon;

			// Each child takes this frame as its parent. MainMenu also binds its menu handlers on
			// this frame.
			_menu = new MainMenu(this);
			this.MenuBar = _menu;

			_toolBar = new MainToolBar(this);
			_view = new DevicesView(this);
			bp = new BookmarkPage(this);

			ManagerProxy.Instance.MainFormShow += new 
				ManagerProxy.MainFormShowHandler(Manager_MainFormShow);
			ManagerProxy.Instance.StartFormClosed += new
				ManagerProxy.StartFormClosedHandler(Instance_StartFormClosed);

			Model.DatabaseSaved += new GALRALIX.DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
			Model.DatabaseSavedAs += new GALRALIX.DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSavedAs);
			Model.DatabaseOpened += new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Model.DatabaseCreated += new GALRALIX.DatabaseModel.Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);

			// The id 5902 must match the UpdateUIEvent posted in Manager_MainFormShow, or
			// OnMainFormDone is never reached.
			this.EVT_UPDATE_UI(5902,new wx.EventListener(this.MainFormShowInvoke));
		}

		public void ShowMessageBox(string msg,string caption)
		{
			MessageDialog md = new wx.MessageDialog(this,msg,caption);
			md.Show();
		}

		private void Manager_MainFormShow()
		{
			this.Show();
			// Posting instead of calling directly defers OnMainFormDone until the event loop
			// handles the pending event, after this handler has returned.
			this.EventHandler.AddPendingEvent(new UpdateUIEvent(5902));
		}

		private void MainFormShowInvoke(object sender, wx.Event e)
		{
			Manager.OnMainFormDone(this,new System.EventArgs());
		}

		private void Instance_SaveCase()
		{
		}

		#region Form Updating
		private void UpdateTitle()
		{
			// The title is the full application name from resources, a dash, then Model.Database
			// as a string. All four database events subscribed in the constructor refresh it.
			this.Title = ResourceManager.GetString("Application.Name.Full") + " - " + Model.Database;
			
		}
		#endregion

		private void Model_DatabaseOpened(object sender, System.EventArgs e)
		{
			UpdateTitle();
		}

		private void Model_DatabaseSaved(object sender, System.EventArgs e)
		{
			UpdateTitle();
		}

		private void Model_DatabaseSavedAs(object sender, System.EventArgs e)
		{
			UpdateTitle();
		}

		private void Model_DatabaseCreated(object sender, System.EventArgs e)
		{
			UpdateTitle();
		}

		private void Instance_StartFormClosed()
		{
			// raise the mainform
			this.Raise();
		}
	}
}

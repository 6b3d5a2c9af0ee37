/*
 * Shows the open database's bookmarks as a four-column list in a dialog and keeps that list in
 * step with the data. The constructor builds the list, sizes the columns evenly, wires the
 * selection and right-click handlers, fills the list, then subscribes to database open, save,
 * create and close events and to the show-bookmarks command. Bookmark add, update and delete
 * notifications are listened to only between a database being opened or created and being closed.
 * Each row carries the index of its bookmark in a side ArrayList, and selection uses that index to
 * tell the bookmark manager which bookmark is current.
 */
using System;

namespace GALRALIX.GUI.WXNET.Bookmarks
{
#region Code
	public class BookmarkPage : wx.Dialog, GALRALIX.GUI.Interfaces.IDialog
	{
		/// <summary>
		/// Command id shared by the context-menu entry and the EVT_MENU binding, so choosing the
		/// entry reaches OnEditBookmark.
		/// </summary>
		private const int MENU_EDIT_BOOKMARK_ID = 11;

		private wx.ListCtrl listViewBookmarks;
		private wx.ListItem columnHeaderFile;
		private wx.ListItem columnHeaderData;
		private wx.ListItem columnHeaderTimestamp;
		private wx.ListItem columnHeaderName;

		/// <summary>
		/// Bookmarks in the order they were added to the list; a row's item data is its index here,
		/// not its row position.
		/// </summary>
		System.Collections.ArrayList bookmarks=new System.Collections.ArrayList();
		public BookmarkPage(wx.Window parent)
			: base(parent, "Bookmarks")
		{
			InitializeComponent();

			// Integer division gives every column an equal share, and any remainder is left
			// unused; a 600-pixel-wide list with four columns gets 150 pixels each.
			int colwidth = listViewBookmarks.ClientSize.Width / listViewBookmarks.ColumnCount;
			for(int i=0; i<listViewBookmarks.ColumnCount; i++)
			{
				listViewBookmarks.SetColumnWidth(i, colwidth);
			}

			this.listViewBookmarks.ItemSelect += new wx.EventListener(listViewBookmarks_ItemSelect);
			this.listViewBookmarks.ItemRightClick += new wx.EventListener(listViewBookmarks_ItemRightClick);
			this.EVT_MENU(MENU_EDIT_BOOKMARK_ID, new wx.EventListener(this.OnEditBookmark));

			Repopulate();
			HookToModel();
			HookToEvents();			
		}

		/// <summary>
		/// Creates the report-style list at the dialog's current client size, then adds the Node,
		/// Name, Selection and Edited columns at indices 0 to 3; the dialog is resized to 600 by
		/// 273 only after the list exists.
		/// </summary>
		private void InitializeComponent()
		{
			this.listViewBookmarks = new wx.ListCtrl(this, new System.Drawing.Point(0,0), 
				this.ClientSize, wx.ListCtrl.wxLC_REPORT | wx.Window.wxSUNKEN_BORDER );
			this.columnHeaderFile = new wx.ListItem();
			this.columnHeaderFile.Text = "Node";
			this.listViewBookmarks.InsertColumn(0, columnHeaderFile);
			this.columnHeaderName = new wx.ListItem();
			this.columnHeaderName.Text = "Name";
			this.listViewBookmarks.InsertColumn(1, columnHeaderName);
			this.columnHeaderData = new wx.ListItem();
			this.columnHeaderData.Text = "Selection";
			this.listViewBookmarks.InsertColumn(2, columnHeaderData);
			this.columnHeaderTimestamp = new wx.ListItem();
			this.columnHeaderTimestamp.Text = "Edited";
						
			this.listViewBookmarks.InsertColumn(3, columnHeaderTimestamp);
			this.ClientSize = new System.Drawing.Size(600, 273);
			this.Name = "BookmarkTabPage";
		}

		private void HookToEvents()
		{
			MainManager.Instance.ShowBookmarks +=new MainManager.CommandHandler(Instance_ShowBookmarks);
		}

		private void HookToModel()
		{
			GALRALIX.Common.Model.DatabaseOpened += new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			GALRALIX.Common.Model.DatabaseSaved += new GALRALIX.DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
			GALRALIX.Common.Model.DatabaseCreated += new GALRALIX.DatabaseModel.Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
			GALRALIX.Common.Model.DatabaseClosed += new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
		}

		/// <summary>
		/// Removing a freshly built delegate works because C# delegate equality compares target and
		/// method, so these lines unsubscribe the handlers that HookToModel added.
		/// </summary>
		private void UnhookFromModel()
		{
			GALRALIX.Common.Model.DatabaseOpened -= new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			GALRALIX.Common.Model.DatabaseSaved -= new GALRALIX.DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
			GALRALIX.Common.Model.DatabaseCreated -= new GALRALIX.DatabaseModel.Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
			GALRALIX.Common.Model.DatabaseClosed -= new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
		}

		/// <summary>
		/// Called on each database open or create; UnhookFromView on close reverses it, so the list
		/// stops reacting to bookmark changes while no database is open.
		/// </summary>
		private void HookToView()
		{
			GALRALIX.Common.View.BookmarkAdded += new GALRALIX.DatabaseModel.View.BookmarkEventHandler(View_BookmarkAdded);
			GALRALIX.Common.View.BookmarkUpdated += new GALRALIX.DatabaseModel.View.BookmarkEventHandler(View_BookmarkUpdated);
			GALRALIX.Common.View.BookmarkDeleted += new GALRALIX.DatabaseModel.View.BookmarkEventHandler(View_BookmarkDeleted);
		}

		private void UnhookFromView()
		{
			GALRALIX.Common.View.BookmarkAdded -= new GALRALIX.DatabaseModel.View.BookmarkEventHandler(View_BookmarkAdded);
			GALRALIX.Common.View.BookmarkUpdated -= new GALRALIX.DatabaseModel.View.BookmarkEventHandler(View_BookmarkUpdated);
			GALRALIX.Common.View.BookmarkDeleted -= new GALRALIX.DatabaseModel.View.BookmarkEventHandler(View_BookmarkDeleted);
		}

		private void BookmarkTabPage_Resize(object sender, System.EventArgs args)
		{
			UpdateLayout();
		}

		private void Model_DatabaseOpened(object sender, System.EventArgs args)
		{
			HookToView();
			Repopulate();
		}

		private void Model_DatabaseSaved(object sender, System.EventArgs args)
		{
		}

		/// <summary>
		/// A created database attaches the view handlers and then rebuilds the list.
		/// </summary>
		private void Model_DatabaseCreated(object sender, System.EventArgs args)
		{
			HookToView();
			Repopulate();
		}

		private void Model_DatabaseClosed(object sender, System.EventArgs args)
		{
			UnhookFromView();
		}

		private void ContextMenu_Popup(object sender, System.EventArgs args)
		{
		}

		private void menuItemDeleteBookmark_Click(object sender, System.EventArgs args)
		{
		}

		private void menuItemEditBookmark_Click(object sender, System.EventArgs args)
		{
		}

		private void menuItemProperties_Click(object sender, System.EventArgs args)
		{
		}

		/// <summary>
		/// An added bookmark is appended without a rebuild, while updates and deletes rebuild the
		/// whole list through Repopulate.
		/// </summary>
		private void View_BookmarkAdded(GALRALIX.DatabaseModel.Database.Bookmark node)
		{
			AddBookmarkToList(node);
		}

		private void View_BookmarkUpdated(GALRALIX.DatabaseModel.Database.Bookmark node)
		{
			Repopulate();
		}

		private void View_BookmarkDeleted(GALRALIX.DatabaseModel.Database.Bookmark node)
		{
			Repopulate();
		}

		/// <summary>
		/// Clears the rows and walks the bookmark tree from the view's root; the root itself gets
		/// no row, only its descendants do.
		/// </summary>
		private void Repopulate()
		{			
			listViewBookmarks.DeleteAllItems();
			Repopulate(GALRALIX.Common.View.Bookmarks);
		}

		/// <summary>
		/// Depth-first and pre-order: each bookmark is added before its children, but because
		/// AddBookmarkToList inserts at row 0, the last bookmark visited ends up in the top row.
		/// </summary>
		private void Repopulate(GALRALIX.DatabaseModel.Database.Bookmark parentNode)
		{
			// Add children to the list recursively
			foreach (GALRALIX.DatabaseModel.Database.Bookmark bookmark in parentNode.Nodes)
			{
				AddBookmarkToList(bookmark);
				Repopulate(bookmark);
			}
		}

		/// <summary>
		/// Inserts at row 0 and then fills that same row, so each new bookmark appears at the top;
		/// the third bookmark added gets item data 2 and pushes the earlier rows down to rows 1 and
		/// 2.
		/// </summary>
		private void AddBookmarkToList(GALRALIX.DatabaseModel.Database.Bookmark bookmark)
		{
			
			BookmarkData data=new BookmarkData();

			// The manager fills data with the strings shown in the four columns.
			GALRALIX.Common.BookmarkManager.GetDataFromBookmark(bookmark, ref data);
			bookmarks.Add(bookmark);
			int number=bookmarks.Count-1;
			listViewBookmarks.InsertItem(0, data.FileName, 0);
			listViewBookmarks.SetItemData(0, number);
			listViewBookmarks.SetItem(0, 1, data.ShortDescription);
			listViewBookmarks.SetItem(0, 2, data.Text);
			listViewBookmarks.SetItem(0, 3, data.EditedTimestamp);
						
		}

		private void UpdateLayout()
		{			
			// Leaves 27 pixels of the client width out before dividing; at 600 wide this gives 573
			// / 4 = 143 per column.
			int width=ClientSize.Width-25-2;
			int colwidth=width/4;
			columnHeaderFile.Width  = colwidth;
			columnHeaderName.Width = colwidth;
			columnHeaderData.Width = colwidth;
			columnHeaderTimestamp.Width = colwidth;
		}
		

		private void listViewBookmarks_Leave(object sender, System.EventArgs e)
		{
		}

		
		/// <summary>
		/// Handles the main manager's show-bookmarks command by showing this dialog without
		/// blocking.
		/// </summary>
		private void Instance_ShowBookmarks()
		{
			Show(true);
		}


		private void listViewBookmarks_ItemSelect(object sender, wx.Event e)
		{

			wx.ListEvent evt=(wx.ListEvent)e;
			
			// evt.Data is the item data set in AddBookmarkToList, an index into bookmarks, so the
			// lookup does not depend on the row's current position.
			GALRALIX.DatabaseModel.Database.Bookmark bookmark=(GALRALIX.DatabaseModel.Database.Bookmark)bookmarks[evt.Data];
			GALRALIX.Common.BookmarkManager.SelectedBookmark=bookmark;

		}

		#region IDialog Members

		/// <summary>
		/// Shows the dialog modelessly and returns an OK result at once instead of waiting for the
		/// user.
		/// </summary>
		public GALRALIX.GUI.Common.DialogResult ShowDialog()
		{
			Show(true);
			return GALRALIX.GUI.WXNET.Translate.DialogResult.ToCommon(wx.Window.wxID_OK);
		}

		public void Close()
		{
			base.Close();
		}

		

		public bool Visible
		{
			get
			{
				return IsShown;
			}
			set
			{
				this.Show(value);
			}
		}

		#endregion

		private void listViewBookmarks_ItemRightClick(object sender, wx.Event e)
		{
			wx.ListEvent evt=(wx.ListEvent)e;
			// Selects the clicked row first, so the row under the cursor is highlighted as the one
			// the menu applies to.
			this.listViewBookmarks.SetItemState(evt.Index, wx.ListCtrl.wxLIST_STATE_SELECTED, wx.ListCtrl.wxLIST_STATE_SELECTED);
			wx.Menu menu=new wx.Menu("");
			
			menu.Append(MENU_EDIT_BOOKMARK_ID, "&Edit bookmark");
			System.Drawing.Point point=evt.Point;
			this.listViewBookmarks.PopupMenu(menu, point);
			// Skip marks the right-click event for further processing by other handlers.
			e.Skip();
		}

		private void OnEditBookmark(Object sender, wx.Event e)
		{
			// No bookmark is passed along; the main manager is told only that an edit was
			// requested.
			MainManager.Instance.OnEditBookmark();
		}

		
	}
	#endregion
}

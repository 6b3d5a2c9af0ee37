/*
 * Shows every bookmark of the open database as a row in a docked list and keeps that list in step
 * with the database. The constructor fills the list once, then subscribes to the model's database
 * events. Opening or creating a database subscribes to the view's bookmark events, and closing
 * unsubscribes and empties the list. An added bookmark is appended as one row, while updates and
 * deletions rebuild the whole list from the bookmark tree. Each row's Tag holds its Bookmark,
 * which the selection, activation and context-menu handlers read back to drive Common.Manager and
 * Common.BookmarkManager.
 */
namespace GALRALIX {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using WeifenLuo.WinFormsUI.Docking;
    using GALRALIX.DatabaseModel;
    using GALRALIX.DatabaseModel.Database;
    using GALRALIX.GUI.Common;
    using View = GALRALIX.DatabaseModel.View;


    /**
     * BookmarkTabPage class
     */
    public class BookmarkTabPage : WeifenLuo.WinFormsUI.Docking.DockContent {

        /// <summary>
        /// Designer-created controls. InitializeComponent adds the ListView columns in the order
        /// icon, File, Name, Data, Timestamp, and the sub-items in AddBookmarkToList must follow
        /// that order.
        /// </summary>
        private System.Windows.Forms.ContextMenu   contextMenu;
        private System.Windows.Forms.MenuItem    menuItemEditBookmark;
        private System.Windows.Forms.MenuItem    menuItemDeleteBookmark;
        private System.Windows.Forms.MenuItem    menuItemSeparator1;
        private System.Windows.Forms.MenuItem    menuItemProperties;
        private System.Windows.Forms.ListView        listViewBookmarks;
        private System.Windows.Forms.ColumnHeader    columnHeaderFile;
        private System.Windows.Forms.ColumnHeader    columnHeaderData;
        private System.Windows.Forms.ColumnHeader    columnHeaderTimestamp;
        private System.Windows.Forms.ColumnHeader columnHeaderIcon;
        private System.Windows.Forms.ColumnHeader columnHeaderName;


        /// <summary>
        /// Exposes the form's Tag, so a value stored here and Tag are the same slot.
        /// </summary>
        public object Value {
            get {
                return Tag;
            }
            set {
                Tag = value;
            }
        }

        /**
         * constructor.
         */
        public BookmarkTabPage() {
            InitializeComponent();
            // Fills the list before any model or view subscription exists. Bookmark add, update
            // and delete events only arrive after a database open or create has called HookToView.
            Repopulate();
            HookToModel();
            HookToEvents();
        }

        /**
         * InitializeComponent.
         */
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BookmarkTabPage));
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemEditBookmark = new System.Windows.Forms.MenuItem();
            this.menuItemDeleteBookmark = new System.Windows.Forms.MenuItem();
            this.menuItemSeparator1 = new System.Windows.Forms.MenuItem();
            this.menuItemProperties = new System.Windows.Forms.MenuItem();
            this.listViewBookmarks = new System.Windows.Forms.ListView();
            this.columnHeaderIcon = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderFile = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderData = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderTimestamp = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                        this.menuItemEditBookmark,
                                                                                        this.menuItemDeleteBookmark,
                                                                                        this.menuItemSeparator1,
                                                                                        this.menuItemProperties});
            this.contextMenu.Popup += new System.EventHandler(this.ContextMenu_Popup);
            // 
            // menuItemEditBookmark
            // 
            this.menuItemEditBookmark.Index = 0;
            this.menuItemEditBookmark.Text = Common.ResourceManager.GetString("Application.Edit");
            this.menuItemEditBookmark.Click += new System.EventHandler(this.menuItemEditBookmark_Click);
            // 
            // menuItemDeleteBookmark
            // 
            this.menuItemDeleteBookmark.Index = 1;
            this.menuItemDeleteBookmark.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.menuItemDeleteBookmark.Text = Common.ResourceManager.GetString("Application.Delete");
            this.menuItemDeleteBookmark.Click += new System.EventHandler(this.menuItemDeleteBookmark_Click);
            // 
            // menuItemSeparator1
            // 
            this.menuItemSeparator1.Index = 2;
            this.menuItemSeparator1.Text = "-";
            // 
            // menuItemProperties
            // 
            this.menuItemProperties.Index = 3;
            this.menuItemProperties.Text = Common.ResourceManager.GetString("Application.Properties");
            this.menuItemProperties.Click += new System.EventHandler(this.menuItemProperties_Click);
            // 
            // listViewBookmarks
            // 
            this.listViewBookmarks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                                 this.columnHeaderIcon,
                                                                                                 this.columnHeaderFile,
                                                                                                 this.columnHeaderName,
                                                                                                 this.columnHeaderData,
                                                                                                 this.columnHeaderTimestamp});
            this.listViewBookmarks.ContextMenu = this.contextMenu;
            this.listViewBookmarks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewBookmarks.FullRowSelect = true;
            this.listViewBookmarks.GridLines = true;
            this.listViewBookmarks.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewBookmarks.HideSelection = false;
            this.listViewBookmarks.Location = new System.Drawing.Point(0, 0);
            this.listViewBookmarks.Name = "listViewBookmarks";
            this.listViewBookmarks.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.listViewBookmarks.Size = new System.Drawing.Size(292, 273);
            this.listViewBookmarks.TabIndex = 0;
            this.listViewBookmarks.View = System.Windows.Forms.View.Details;
            this.listViewBookmarks.ItemActivate += new System.EventHandler(this.listViewBookmarks_ItemActivate);
            this.listViewBookmarks.Leave += new System.EventHandler(this.listViewBookmarks_Leave);
            this.listViewBookmarks.SelectedIndexChanged += new System.EventHandler(this.listViewBookmarks_SelectedIndexChanged);
            // 
            // columnHeaderIcon
            // 
            this.columnHeaderIcon.Text = "";
            this.columnHeaderIcon.Width = 24;
            // 
            // columnHeaderFile
            // 
            this.columnHeaderFile.Text = "Node";
            // 
            // columnHeaderName
            // 
            this.columnHeaderName.Text = "Name";
            // 
            // columnHeaderData
            // 
            this.columnHeaderData.Text = "Selection";
            // 
            // columnHeaderTimestamp
            // 
            this.columnHeaderTimestamp.Text = "Edited";
            // 
            // BookmarkTabPage
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.listViewBookmarks);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) 
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) 
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.HideOnClose = true;
            this.Icon = Common.ResourceManager.GetIcon("ToolbarXP.Bookmark.ico");
            this.Name = "BookmarkTabPage";
            this.AllowEndUserDocking = true;
            this.CloseButton = true;
            this.ResumeLayout(false);

        }

        /**
         * HookToEvents.
         */
        private void HookToEvents() {
            // Column widths follow the pane's width through UpdateLayout on each resize.
            this.Resize += new System.EventHandler(BookmarkTabPage_Resize);
        }

        /**
         * HookToModel.
         */
        private void HookToModel() {
            Common.Model.DatabaseOpened   += new Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseSaved    += new Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
            Common.Model.DatabaseCreated  += new Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
            Common.Model.DatabaseClosed   += new Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
        }

        /**
         * UnhookFromModel.
         */
        private void UnhookFromModel() {
            Common.Model.DatabaseOpened   -= new Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseSaved    -= new Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
            Common.Model.DatabaseCreated  -= new Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
            Common.Model.DatabaseClosed   -= new Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
        }

        /**
         * HookToView.
         */
        private void HookToView() {
            // Called when a database is opened or created; UnhookFromView removes these handlers
            // when it is closed.
            Common.View.BookmarkAdded    += new View.BookmarkEventHandler(this.View_BookmarkAdded);
            Common.View.BookmarkUpdated  += new View.BookmarkEventHandler(this.View_BookmarkUpdated);
            Common.View.BookmarkDeleted  += new View.BookmarkEventHandler(this.View_BookmarkDeleted);
        }

        /**
         * UnhookFromView.
         */
        private void UnhookFromView() {
            Common.View.BookmarkAdded    -= new View.BookmarkEventHandler(this.View_BookmarkAdded);
            Common.View.BookmarkUpdated  -= new View.BookmarkEventHandler(this.View_BookmarkUpdated);
            Common.View.BookmarkDeleted  -= new View.BookmarkEventHandler(this.View_BookmarkDeleted);
        }

        /**
         * BookmarkTabPage_Resize.
         */
        private void BookmarkTabPage_Resize(System.Object sender, System.EventArgs args) {
            UpdateLayout();
        }

        /**
         * listViewBookmarks_ItemActivate.
         */
        private void listViewBookmarks_ItemActivate(System.Object sender, System.EventArgs e) {
            // Activation reads the first selected item, so with several rows selected only that
            // one becomes BookmarkManager's selected bookmark.
            ListViewItem item = listViewBookmarks.SelectedItems[0];
            Common.BookmarkManager.SelectedBookmark = (Bookmark) item.Tag;
        }

        /**
         * Model_DatabaseOpened.
         */
        private void Model_DatabaseOpened(System.Object sender, System.EventArgs args) {
            // Subscribe to bookmark changes of the newly opened database, then rebuild the rows
            // from its bookmark tree.
            HookToView();
            Repopulate();
        }

        /**
         * Model_DatabaseSaved.
         */
        private void Model_DatabaseSaved(System.Object sender, System.EventArgs args) {
        }

        /**
         * Model_DatabaseCreated.
         */
        private void Model_DatabaseCreated(System.Object sender, System.EventArgs args) {
            HookToView();
            // For a new database the rows are only cleared, not read back from the bookmark tree.
            listViewBookmarks.Items.Clear();
        }

        /**
         * Model_DatabaseClosed.
         */
        private void Model_DatabaseClosed(System.Object sender, System.EventArgs args) {
            // Unsubscribing before clearing means no bookmark event from the closed database can
            // add rows afterwards.
            UnhookFromView();
            listViewBookmarks.Items.Clear();
        }

        
        /**
         * ContextMenu_Popup.
         */
        private void ContextMenu_Popup(System.Object sender, System.EventArgs args)
		{
			// Edit and Properties read SelectedItems[0], so they are enabled only when exactly one
			// row is selected. Delete stays enabled because its handler checks for an empty
			// selection and loops over every selected row.
			if (listViewBookmarks.SelectedItems.Count == 1)
			{
				menuItemDeleteBookmark.Enabled    = true;
				menuItemEditBookmark.Enabled    = true;
			    menuItemProperties.Enabled    = true;
			}
			else
			{
				menuItemDeleteBookmark.Enabled    = true;
				menuItemEditBookmark.Enabled    = false;
			    menuItemProperties.Enabled    = false;
			}
        }

        /**
         * menuItemDeleteBookmark_Click.
         */
        private void menuItemDeleteBookmark_Click(System.Object sender, System.EventArgs args) {
            if (listViewBookmarks.SelectedItems.Count != 0) {
                // Asks a Yes/No question with No as the default button; only Yes deletes anything.
                GALRALIX.GUI.Common.DialogResult result = Manager.GUIFactory.MessageBox.Show(
                    Common.ResourceManager.GetString("BookmarkDialog.Deleting.MessageBox.Text"),
                    Common.ResourceManager.GetString("BookmarkDialog.Deleting.MessageBox.Caption"),
                    GALRALIX.GUI.Common.MessageBoxButtons.YesNo,
                    GALRALIX.GUI.Common.MessageBoxIcon.Question,
                    GALRALIX.GUI.Common.MessageBoxDefaultButton.Button2);
                if (result == GALRALIX.GUI.Common.DialogResult.Yes) {
                    // Each selected row's Bookmark is passed to Common.View.DeleteBookmark, and
                    // rows whose Tag is null are skipped.
                    foreach(ListViewItem item in listViewBookmarks.SelectedItems) {
                        DatabaseModel.Database.Bookmark bookmark = (DatabaseModel.Database.Bookmark)item.Tag;
                        if (bookmark != null) {
                            Common.View.DeleteBookmark(bookmark);
                        }
                    }
                }
            }
        }

        /**
         * menuItemEditBookmark_Click.
         */
        private void menuItemEditBookmark_Click(System.Object sender, System.EventArgs args) {
            // Relies on the Popup handler having enabled this item only for a single selection.
            Bookmark bookmark = (Bookmark)(listViewBookmarks.SelectedItems[0].Tag);
            if (bookmark != null) {
                // The bookmark to edit is stored on Common.BookmarkManager first, and only then is
                // OnShowBookmarkDialog called.
                Common.BookmarkManager.Bookmark = bookmark;
                Common.BookmarkManager.OnShowBookmarkDialog();
            }
        }

        /**
         * menuItemProperties_Click.
         */
        private void menuItemProperties_Click(System.Object sender, System.EventArgs args) {
            Bookmark bookmark = (Bookmark)(listViewBookmarks.SelectedItems[0].Tag);
            // Passes the bookmark's GridValue to Common.Manager.OnShowProperties.
            // DockContentProperties handles ShowProperties on the same manager by showing itself
            // and listing that grid.
            Common.Manager.OnShowProperties(bookmark.GridValue);
        }

        /**
         * View_BookmarkAdded.
         */
        private void View_BookmarkAdded(DatabaseModel.Database.Bookmark node) {
            // The new row is appended at the end of the list, not at the bookmark's position in
            // the tree as a full Repopulate would place it.
            AddBookmarkToList(node);
        }

        /**
         * View_BookmarkUpdated.
         */
        private void View_BookmarkUpdated(DatabaseModel.Database.Bookmark node) {
            // Updates rebuild the whole list from the tree, so the changed row's texts and
            // timestamp are read again.
            Repopulate();
        }

        /**
         * View_BookmarkDeleted.
         */
        private void View_BookmarkDeleted(DatabaseModel.Database.Bookmark node) {
            Repopulate();
        }

        /**
         * listViewBookmarks_SelectedIndexChanged.
         */
        private void listViewBookmarks_SelectedIndexChanged(
            Object sender,System.EventArgs e)
        {
            // Common.Manager.SelectedBookmark follows the first selected row, or becomes null when
            // nothing is selected. DockContentProperties subscribes to
            // Common.Manager.SelectedBookmarkChanged.
            if (listViewBookmarks.SelectedItems != null && listViewBookmarks.SelectedItems.Count != 0) {
                Common.Manager.SelectedBookmark = (GALRALIX.DatabaseModel.Database.Bookmark)(listViewBookmarks.SelectedItems[0].Tag);
            } else {
                Common.Manager.SelectedBookmark = null;
            }
        }

        /**
         * Repopulate.
         */
        private void Repopulate() {
            listViewBookmarks.Items.Clear();
            // Starts at the root bookmark, which gets no row of its own; only its descendants are
            // listed.
            Repopulate(Common.View.Bookmarks);
        }

        /**
         * Repopulate.
         */
        private void Repopulate(Bookmark parentNode) {
            // Walks depth-first with each parent before its children. For example, a root with
            // children A (which has child A1) and B yields rows A, A1, B.
            foreach(Bookmark child in parentNode.Nodes) {
                AddBookmarkToList(child);
                Repopulate(child);
            }
        }

        /**
         * AddBookmarkToList.
         */
        private void AddBookmarkToList(Bookmark bookmark) {
            BookmarkData bookmarkData = new BookmarkData();
            // The ref call fills bookmarkData with the texts that the sub-items below read.
            Common.BookmarkManager.GetDataFromBookmark(bookmark, ref bookmarkData);

            // The empty item text fills the icon column. The image index is the bookmark node's
            // NodeType cast to int and is looked up in Common.Manager.StateImageList.
            ListViewItem item = new ListViewItem("", (int) bookmark.Node.NodeType);
            listViewBookmarks.Items.Add(item);
            // The image list is assigned again for every row added.
            listViewBookmarks.SmallImageList = Common.Manager.StateImageList;
            item.Tag  = bookmark;
            // Sub-items follow the column order: FileName under Node, ShortDescription under Name,
            // Text under Selection, EditedTimestamp under Edited.
            item.SubItems.Add(bookmarkData.FileName);	
            item.SubItems.Add(bookmarkData.ShortDescription);
            item.SubItems.Add(bookmarkData.Text);
            item.SubItems.Add(bookmarkData.EditedTimestamp);
        }

        /**
         * UpdateLayout.
         */
        private void UpdateLayout() {
            // The icon column keeps its fixed width of 24 and the rest is split evenly. For
            // example, a 292-wide client gives 292-27=265, and 265/4=66 per column, with the
            // remainder dropped.
            int width = ClientSize.Width-27;
            int w = width / 4;
            columnHeaderFile.Width     = w;
            columnHeaderName.Width     = w;
            columnHeaderData.Width     = w;
            columnHeaderTimestamp.Width  = w;
        }

        /**
         * listViewBookmarks_Leave.
         */
        private void listViewBookmarks_Leave(object sender, System.EventArgs e) {
        }
    }
}

/*
 * Document tab that shows the selected value's bytes in a hex view and serves the manager's
 * search, go-to, select-all and copy commands on them. The page shows itself as a document when
 * the selected value has a binary type, and it hides on any other selection or when the database
 * closes. Repopulate then wraps the value's ByteData in a MemoryStream for the view. Manager
 * commands reach every subscribed pane, so GoTo, SelectAll and Copy act only while this page is
 * activated, and a hidden page answers a hex search without searching. Selections made in the hex
 * view are reported to Common.Manager.SelectionDataChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls;
using GALRALIX.DatabaseModel;
using System.IO;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Collections;

namespace GALRALIX
{
	/// <summary>
	/// Implements a tab page for hex view.
	/// </summary>
	public class StreamHexViewTabPage : TabViewPage
	{
        private RennoVia.Controls.StreamHexView streamHexView = new RennoVia.Controls.StreamHexView();
        private MenuItem menuItemAddBookmark;

        /// <summary>
        /// Stream over the current value's bytes; it is replaced on every Repopulate and is null
        /// when there is no byte data.
        /// </summary>
        private MemoryStream memoryStream = null;

		#region Constructor
		// Main constructor.
		public StreamHexViewTabPage()
		{
            // InitializeComponent replaces the streamHexView created by the field initializer, so
            // the selection handler must be attached after it to reach the control that is
            // actually shown.
            InitializeComponent();

            // Report hex view selection changes to the manager.
            streamHexView.SelectionChanged += new RennoVia.Controls.StreamTextView.SelectionChangedDelegate(Common.Manager.SelectionDataChanged);
		}

        private void InitializeComponent()
        {
            this.menuItemAddBookmark = new System.Windows.Forms.MenuItem();
            this.streamHexView = new RennoVia.Controls.StreamHexView();
            this.SuspendLayout();
            // 
            // menuItemAddBookmark
            // 
            this.menuItemAddBookmark.Index = -1;
            this.menuItemAddBookmark.Text = "Add to Bookmarks";
            this.menuItemAddBookmark.Click += new System.EventHandler(this.menuItemAddBookmark_Click);
            // 
            // streamHexView
            // 
            this.streamHexView.BigSymbols = false;
            this.streamHexView.BytesView = RennoVia.Controls.BytesView.Byte;
            this.streamHexView.CharColor = System.Drawing.SystemColors.WindowText;
            this.streamHexView.Direction = RennoVia.Controls.SearchDirection.Up;
            this.streamHexView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.streamHexView.FirstSelectedByte = -1;
            this.streamHexView.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.streamHexView.HighlightSelectionColor = System.Drawing.Color.Red;
            this.streamHexView.LastSelectedByte = -1;
            this.streamHexView.Location = new System.Drawing.Point(0, 0);
            this.streamHexView.MatchWholeWord = false;
            this.streamHexView.Name = "streamHexView";
            this.streamHexView.PositionBackColor = System.Drawing.Color.White;
            this.streamHexView.PositionCharColor = System.Drawing.Color.DarkGray;
            this.streamHexView.SearchPosition = ((long)(0));
            this.streamHexView.SearchUp = false;
            this.streamHexView.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.streamHexView.SelectionCharColor = System.Drawing.SystemColors.HighlightText;
            this.streamHexView.Size = new System.Drawing.Size(292, 273);
            this.streamHexView.Stream = null;
            this.streamHexView.TabIndex = 0;
            this.streamHexView.TypeSearch = RennoVia.Controls.TypeSearch.Insensitive;
            // 
            // StreamHexViewTabPage
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.streamHexView);
            this.Name = "StreamHexViewTabPage";
            this.streamHexView.ContextMenu.MenuItems.Add(this.menuItemAddBookmark);
            this.ResumeLayout(false);

        }
		#endregion
		#region UI Events
		#region Menu Events
        /// <summary>
        /// Clears BookmarkManager.Bookmark before asking it to show the bookmark dialog, so the
        /// dialog opens with no bookmark set on the manager.
        /// </summary>
        private void menuItemAddBookmark_Click(object sender, EventArgs args)
        {
            Common.BookmarkManager.Bookmark = null;
            Common.BookmarkManager.OnShowBookmarkDialog();
        }

		#endregion
		#endregion
		#region Properties
        /// <summary>
        /// Reference to the hex view.
        /// </summary>
        public RennoVia.Controls.StreamHexView StreamHexView
        {
            get { return streamHexView; }
        }
		#endregion

        #region Model Events
        private void HookToModel()
        {
            Common.Model.DatabaseClosed += new DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);


        }

        private void UnhookFromModel()
        {
            Common.Model.DatabaseClosed -= new DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);

        }

        private void Model_DatabaseClosed(object sender, EventArgs args)
        {
            // Closing the database turns this page's menu status off and hides the tab.
            OnMenuStatusChanged(false);
            Hide();
        }
        #endregion
		#region Manager Events
        private void Manager_SelectedDataChanged(object sender, EventArgs args)
        {
            try
            {
                // Null SelectedData leaves the current selection as it is. Any exception from
                // SelectText is shown with its stack trace in a message box instead of
                // propagating.
                if (null != Common.Manager.SelectedData) // selection changed.
                {
                    streamHexView.SelectText(Common.Manager.SelectedData.Start, Common.Manager.SelectedData.End);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.StackTrace, e.Message);
            }
        }

        private void Manager_NewSearch()
        {
            // Marks the next search in the view as a new one.
            streamHexView.newSearch = true;
        }
        private void Manager_OnSearchText()
        {
            // Acts only for a hex search while a value is selected and the view has a stream.
            if ((null != Common.Manager.SelectedValue) && (TypeData.Hex == Common.Manager.SearchParameters.TypeData) && (null != streamHexView.Stream))
            {
                // A hidden page stores a SearchResult built with false and returns, so the caller
                // gets a result without this view being searched.
                if (IsHidden)
                {
                    Common.Manager.SearchParameters.SearchResult = new RennoVia.Controls.SearchResult(false);
                    return;
                }
                // Searches the bytes with ASCII encoding, records the hex view as the source of
                // the result and brings the tab forward as a document.
                Common.Manager.SearchParameters.SearchResult = streamHexView.SearchFirst(Common.Manager.SearchParameters.SearchBytes, System.Text.Encoding.ASCII);
                Common.Manager.SearchParameters.SearchView = Views.Hex;
                OnMenuStatusChanged(true);
                Show(Common.Manager.DockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Document);
            }
        }

        private void Manager_GoTo()
        {
            try
            {
                // IsActivated keeps commands aimed at other panes from acting on this view.
                if (IsActivated)
                {
                    streamHexView.GoTo();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void Manager_SelectAll()
        {
            try
            {
                if (IsActivated)
                {
                    // Selects from byte 0 to Length - 1; for an empty stream the end passed is -1.
                    streamHexView.SelectText(0, streamHexView.Length - 1);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void Manager_Copy()
        {
            try
            {
                if (IsActivated)
                {
                    streamHexView.CopyToClipboard();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
		#endregion
		#region Hook/Unhook
		/// <summary>
		/// Hook up to manager events.
		/// </summary>
		protected override void HookToManager()
		{
            // Hooks the model's close event, then the manager commands, and last lets the base
            // class add its own subscriptions. UnhookFromManager removes the same set in the same
            // order.
            HookToModel();
			Common.Manager.GoTo += new GuiEventHandler(this.Manager_GoTo);
			Common.Manager.SelectAll += new GuiEventHandler(this.Manager_SelectAll);
			Common.Manager.Copy += new GuiEventHandler(this.Manager_Copy);
			Common.Manager.SearchText += new GuiEventHandler(this.Manager_OnSearchText);
			Common.Manager.SelectedDataChanged += new EventHandler(Manager_SelectedDataChanged);
			Common.Manager.NewSearch += new GuiEventHandler(Manager_NewSearch);
			base.HookToManager();
		}

		/// <summary>
		/// Unhook from manager events.
		/// </summary>
		protected override void UnhookFromManager()
		{
            UnhookFromModel();
			Common.Manager.GoTo -= new GuiEventHandler(this.Manager_GoTo);
			Common.Manager.SelectAll -= new GuiEventHandler(this.Manager_SelectAll);
			Common.Manager.Copy -= new GuiEventHandler(this.Manager_Copy);
			Common.Manager.SearchText -= new GuiEventHandler(this.Manager_OnSearchText);
			Common.Manager.SelectedDataChanged -= new EventHandler(Manager_SelectedDataChanged);
			Common.Manager.NewSearch -= new GuiEventHandler(Manager_NewSearch);
			base.UnhookFromManager();
		}
		#endregion
		#region GUI Events

		/// <summary>
		/// Handle value selection change.
		/// </summary>
		protected override void Manager_SelectedValueChanged(object sender, EventArgs e)
		{
            // A value whose type the model reports as binary shows the tab as a document and
            // reloads its bytes, while a null value or any other type hides the tab. This branch
            // ensures a value is selected before Repopulate runs.
            if (null != Common.Manager.SelectedValue && Common.Model.IsBinaryType(Common.Manager.SelectedValue.Type))
            {
                // Update hex view tab.
                OnMenuStatusChanged(true);
                Show(Common.Manager.DockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Document);

                switch (Common.Manager.SelectedValue.Type)
                {
                    case DataType.binary:
                        break;

                    case DataType.image:
                        break;

                    case DataType.sound:
                        break;

                    case DataType.video:
                        break;
                }

                Repopulate();
            }
            else
            {
                OnMenuStatusChanged(false);
                Hide();
            }
		}

		/// <summary>
		/// refresh the hex view.
		/// </summary>
		public override void Repopulate()
		{
			// The caller must make sure a value is selected. Null byte data clears the stream on
			// display.
			byte[] byteData = Common.Manager.SelectedValue.ByteData;
			if (null != byteData)
			{
				// This MemoryStream constructor wraps byteData without copying and cannot grow, so
				// the view reads the value's own array. A new stream is built on each call.
				memoryStream = new MemoryStream(byteData, 0, byteData.Length);
				StreamHexView.Stream = memoryStream;
			}
			else
			{
				memoryStream = null;
				// No byte data leaves the view with no stream at all.
				StreamHexView.Stream = null;
			}
		}
		#endregion
	}

}

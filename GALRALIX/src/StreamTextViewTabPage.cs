/*
 * Shows the selected value's bytes in a StreamTextView tab. The tab is docked as a document when a
 * binary-typed value is selected, and hidden otherwise or when the database closes. HookToManager
 * attaches handlers for go-to, select-all, copy, text search, selection and new-search events,
 * plus the model's DatabaseClosed; UnhookFromManager removes the same set. Repopulate wraps the
 * value's bytes in a MemoryStream for the view.
 */
using System;
using System.Windows.Forms;
using GALRALIX.DatabaseModel;
using WeifenLuo.WinFormsUI.Docking;
using System.Drawing;
using System.ComponentModel;
using RennoVia.Controls;
using System.Text;
using System.IO;

namespace GALRALIX
{	
	public class StreamTextViewTabPage : TabViewPage
	{
		#region Converting TextBox into StreamTextBox
		/// <summary>
		/// This instance is replaced in InitializeComponent; the second instance is the one added
		/// to Controls.
		/// </summary>
		private StreamTextView streamTextView = new RennoVia.Controls.StreamTextView();
		private System.Windows.Forms.MenuItem menuItemAddBookmark;
		private MemoryStream memoryStream = null;

		public StreamTextViewTabPage():base()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// This must follow InitializeComponent, because that method replaces streamTextView;
			// subscribing earlier would attach to the discarded instance.
			streamTextView.SelectionChanged += new StreamTextView.SelectionChangedDelegate(Common.Manager.SelectionDataChanged);
		}
		/// <summary>
		/// Docking with Fill overrides the Size and Location set here; the bookmark item is
		/// appended to the view's own context menu.
		/// </summary>
		private void InitializeComponent()
		{
			this.menuItemAddBookmark = new System.Windows.Forms.MenuItem();

			this.menuItemAddBookmark.Text = "Add to Bookmarks";
			this.menuItemAddBookmark.Index = 2;
			this.menuItemAddBookmark.Click += new System.EventHandler(this.menuItemAddBookmark_Click);	

			this.streamTextView = new StreamTextView();
			// 
			// streamTextView
			// 
			this.streamTextView.Size = new System.Drawing.Size(900, 200);
			this.streamTextView.Location = new System.Drawing.Point(10, 10);
			this.streamTextView.Dock = DockStyle.Fill;
			this.streamTextView.TabIndex = 0;

			this.streamTextView.ContextMenu.MenuItems.Add(this.menuItemAddBookmark);

			// 
			// TextViewTabPage
			// 
			this.Controls.Add(this.streamTextView);
		}

		public StreamTextView StreamTextView
		{
			get
			{
				return this.streamTextView;
			}
		}

		#endregion

		#region Initialize

		private void HookToModel()
		{
			Common.Model.DatabaseClosed += new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
		}

		private void UnhookFromModel()
		{
			Common.Model.DatabaseClosed -= new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
		}

		private void Model_DatabaseClosed(object sender, EventArgs args)
		{			
			// Closing the database disables this page's menu items and hides the tab.
			this.OnMenuStatusChanged(false);
			this.Hide();
		}
		#endregion
		#region Internal process

		private void menuItemAddBookmark_Click(object sender, System.EventArgs args)
		{
			Common.BookmarkManager.Bookmark = null;
			Common.BookmarkManager.OnShowBookmarkDialog();
		}
		private void Manager_SelectedDataChanged(object sender, EventArgs args)
		{
			// With no selection, both ends are set to -1 and the view repaints to drop the
			// highlight.
			if (Common.Manager.SelectedData != null)
			{
				this.streamTextView.SelectBytes(Common.Manager.SelectedData.Start, Common.Manager.SelectedData.End);
			}
			else
			{
				this.streamTextView.FirstSelectedByte = -1;
				this.streamTextView.LastSelectedByte = -1;
				this.streamTextView.Refresh();
			}
		}

		private void Manager_OnSearchText()
		{
			// The search runs only for a selected value that is not CryHistory, a Text search type
			// and a loaded stream. The search text is encoded as ASCII, so non-ASCII characters
			// become '?' bytes before matching.
			if ((Common.Manager.SelectedValue != null) && (!Common.Manager.SelectedValue.Type.Equals(DatabaseModel.DataType.CryHistory)) && ((int)Common.Manager.SearchParameters.TypeData == (int)TypeData.Text) && this.streamTextView.Stream != null)
			{
                this.streamTextView.SearchUp = Common.Manager.SearchParameters.SearchUP;
                this.streamTextView.MatchCase = Common.Manager.SearchParameters.MatchCase;
                this.streamTextView.TypeSearch = Common.Manager.SearchParameters.TypeSearch;
                this.streamTextView.MatchWholeWord = Common.Manager.SearchParameters.MatchWholeWord;

				Common.Manager.SearchParameters.SearchResult = this.streamTextView.SearchFirst(System.Text.Encoding.ASCII.GetBytes(Common.Manager.SearchParameters.SearchText), System.Text.Encoding.ASCII);
				Common.Manager.SearchParameters.SearchView = Views.Text;
				this.OnMenuStatusChanged(true);
				this.Show(Common.Manager.DockPanel, DockState.Document);
			}
		}

		private void Manager_GoTo()
		{
			try
			{
				// The command acts only on the activated page, and any exception is shown to the
				// user instead of propagating.
				if (this.IsActivated)
				{
					this.streamTextView.GoTo();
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
				if (this.IsActivated)
				{
					// The end index is inclusive: a Length of 10 selects 0 to 9, and an empty
					// stream passes -1 as the end.
					this.streamTextView.SelectText(0, this.streamTextView.Length-1);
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
				if (this.IsActivated)
				{
					this.streamTextView.CopyToClipboard();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		private void Manager_NewSearch()
		{
			this.streamTextView.newSearch = true;
		}
		#endregion
		
		/// <summary>
		/// The model hook is attached together with the manager events, so one call wires
		/// everything that UnhookFromManager later removes.
		/// </summary>
		protected override void HookToManager()
		{
			this.HookToModel();
			
			Common.Manager.GoTo += new GuiEventHandler(Manager_GoTo);
			Common.Manager.SelectAll += new GuiEventHandler(Manager_SelectAll);
			Common.Manager.Copy += new GuiEventHandler(Manager_Copy);					
			Common.Manager.SearchText += new GuiEventHandler(Manager_OnSearchText);
			Common.Manager.SelectedDataChanged += new EventHandler(Manager_SelectedDataChanged);
			Common.Manager.NewSearch += new GuiEventHandler(Manager_NewSearch);
			base.HookToManager();
		}
		
		protected override void UnhookFromManager()
		{
			this.UnhookFromModel();

			Common.Manager.GoTo -= new GuiEventHandler(Manager_GoTo);
			Common.Manager.SelectAll -= new GuiEventHandler(Manager_SelectAll);
			Common.Manager.Copy -= new GuiEventHandler(Manager_Copy);			
			Common.Manager.SearchText -= new GuiEventHandler(Manager_OnSearchText);
			Common.Manager.SelectedDataChanged -= new EventHandler(Manager_SelectedDataChanged);
			Common.Manager.NewSearch -= new GuiEventHandler(Manager_NewSearch);
			base.UnhookFromManager();
		}

		protected override void Manager_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// For binary types the page marks the current file, enables its menu, docks and
			// reloads the bytes; any other value, or none, hides it.
			if(Common.Manager.SelectedValue != null && Common.Model.IsBinaryType(Common.Manager.SelectedValue.Type))
			{
				Common.Manager.CurrentFile = true;
				this.OnMenuStatusChanged(true);
				this.Show(Common.Manager.DockPanel, DockState.Document);
				Repopulate();
			}
			else
			{
				this.OnMenuStatusChanged(false);
				this.Hide();
			}
		}

		/// <summary>
		/// Requires a non-null SelectedValue, which Manager_SelectedValueChanged checks before
		/// calling.
		/// </summary>
		public override void Repopulate()
		{
			// A null ByteData clears the stream in the view.
			byte[] buff = Common.Manager.SelectedValue.ByteData;
			if (buff != null)
			{
				// MemoryStream wraps the existing array without copying it, so the view reads
				// ByteData directly.
				this.memoryStream = new MemoryStream(buff, 0, buff.Length);
				this.StreamTextView.Stream = this.memoryStream;
			}
			else
			{
				this.memoryStream = null;
				this.StreamTextView.Stream = null;
			}
		}

		
	}
}

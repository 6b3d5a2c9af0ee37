/*
 * A wx.NET dialog that adds a new bookmark or edits the one BookmarkManager currently holds. Init
 * picks the mode from BookmarkManager.Bookmark and fills the text boxes. OK copies the boxes into
 * bookmarkData, writes that into an existing or new Bookmark and updates the view. The manager's
 * Bookmark is then cleared, so the next open starts in add mode unless it is set again.
 */
namespace GALRALIX.GUI.WXNET.Bookmarks {
	using System;
	using wx=wx;
	using GALRALIX.GUI.Interfaces;
	using GALRALIX.GUI.Common;

	public class BookmarkDialog : wx.Dialog, GALRALIX.GUI.Interfaces.IDialog {
		private const int MAXLENGTHTEXT = 1024;

		#region private members
		private wx.StaticText labelShortDescription;
		private wx.TextCtrl textBoxShortDescription;
		private wx.Button buttonOK;
		private wx.StaticText labelDetailedDescription;
		private wx.TextCtrl textBoxDetailDescription;
		private wx.Button buttonCancel;
		private wx.StaticText labelFileName;
		private wx.TextCtrl textBoxFile;
		private wx.StaticText labelText;
		private wx.TextCtrl textBoxText;

		/// <summary>
		/// This is filled from the edited bookmark by Init and from the text boxes by OK.
		/// </summary>
		BookmarkData	bookmarkData = new BookmarkData();
		#endregion

		#region Class constructors
		public BookmarkDialog(wx.Window parent) : base(parent, "Add bookmark") {
			InitializeComponent ();
			Init ();
		}
		#endregion

		#region Private methods
		private void Init() {
			if(GALRALIX.Common.BookmarkManager.Bookmark != null) {
				this.Title = "EditBookmark";

				GALRALIX.Common.BookmarkManager.GetDataFromBookmark(GALRALIX.Common.BookmarkManager.Bookmark, ref bookmarkData);

				textBoxFile.Label = bookmarkData.FileName;
				textBoxDetailDescription.Label = bookmarkData.DetailDescription;
				textBoxShortDescription.Label = bookmarkData.ShortDescription;
				textBoxText.Label = bookmarkData.Text;
				
			} else {
				this.Title = "AddBookmark";

				textBoxDetailDescription.Label = "";				
				textBoxShortDescription.Label = "No name";
				
				textBoxFile.Label = GALRALIX.Common.BookmarkManager.BookmarkedNode.Title;


				// The text is pre-filled only for a grid value whose selected value is not of a
				// binary type; otherwise textBoxText is left as it was.
				if(GALRALIX.Common.BookmarkManager.BookmarkedNode.DataEntity != null &&
					GALRALIX.Common.BookmarkManager.BookmarkedNode.DataEntity is GALRALIX.DatabaseModel.Database.GridValue &&
					GALRALIX.Common.Manager.SelectedValue != null &&
					!GALRALIX.Common.Model.IsBinaryType(GALRALIX.Common.Manager.SelectedValue.Type))
				{
					textBoxText.Label = GALRALIX.Common.Manager.SelectedValue.Link;
				}

			}
		}
		#endregion

        #region overriden members

        private void InitializeComponent()
		{
			labelShortDescription = new wx.StaticText(this, "Short description");
			labelShortDescription.Position = new System.Drawing.Point(8, 16);
			labelShortDescription.Size = new System.Drawing.Size(88, 23);
			textBoxShortDescription = new wx.TextCtrl(this, "");
			textBoxShortDescription.Position = new System.Drawing.Point(96, 16);
			textBoxShortDescription.Size = new System.Drawing.Size(320, 20);
			buttonOK = new wx.Button(this, "OK");
			buttonOK.Position = new System.Drawing.Point(424, 16);
			buttonOK.Name = "buttonOK";
			buttonOK.Size = new System.Drawing.Size(64, 23);
			buttonOK.Click += new wx.EventListener(buttonOK_Click);
			labelDetailedDescription = new wx.StaticText(this, "Detailed description");
			labelDetailedDescription.Position = new System.Drawing.Point(8, 72);
			labelDetailedDescription.Name = "labelDetailedDescription";
			labelDetailedDescription.Size = new System.Drawing.Size(192, 24);
			textBoxDetailDescription = new wx.TextCtrl(this, "");
			textBoxDetailDescription.Position = new System.Drawing.Point(8, 96);
			textBoxDetailDescription.Name = "textBoxDetailDescription";
			textBoxDetailDescription.Size = new System.Drawing.Size(480, 72);
			buttonCancel = new wx.Button(this, "Cancel");
			buttonCancel.Position = new System.Drawing.Point(424, 48);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new System.Drawing.Size(64, 23);
			buttonCancel.Click += new wx.EventListener(buttonCancel_Click);
			labelFileName = new wx.StaticText(this, "File name");
			labelFileName.Position = new System.Drawing.Point(8, 176);
			labelFileName.Name = "labelFileName";
			labelFileName.Size = new System.Drawing.Size(62, 23);
			textBoxFile = new wx.TextCtrl(this, "");
			textBoxFile.Position = new System.Drawing.Point(78, 176);
			textBoxFile.Name = "textBoxFile";
			textBoxFile.Size = new System.Drawing.Size(410, 20);
			labelText = new wx.StaticText(this, "Text");
			labelText.Position = new System.Drawing.Point(8, 200);
			labelText.Name = "labelText";
			labelText.Size = new System.Drawing.Size(62, 23);
			textBoxText = new wx.TextCtrl(this, "");
			textBoxText.Position = new System.Drawing.Point(78, 200);
			textBoxText.Name = "textBoxText";
			textBoxText.Size = new System.Drawing.Size(410, 120);
			this.ClientSize = new System.Drawing.Size(496, 325);
			this.Name = "BookmarkDialog";
		}
		#endregion

		#region Event handler methods
		private void buttonOK_Click(object sender, wx.Event e)  {
			// fill BookmarkData
			bookmarkData.FileName = textBoxFile.Label;
			bookmarkData.DetailDescription = textBoxDetailDescription.Label;
			bookmarkData.ShortDescription = textBoxShortDescription.Label;
			bookmarkData.Text = textBoxText.Label;
			bookmarkData.EditedTimestamp = System.DateTime.Now.ToString();

            GALRALIX.DatabaseModel.Database.Bookmark	bm = null;
			
			if(GALRALIX.Common.BookmarkManager.Bookmark != null) {// if bookmark is present - we want to edit it 
				bm = GALRALIX.Common.BookmarkManager.Bookmark;
			} else {		// otherwise - we want to create a new one
				// Only new bookmarks get AddedTimestamp, while both paths stamp EditedTimestamp
				// above.
				bookmarkData.AddedTimestamp = System.DateTime.Now.ToString();
				bm = new GALRALIX.DatabaseModel.Database.Bookmark(bookmarkData.ShortDescription);
			}
			
			// An empty name leaves the dialog open for another try and changes neither the manager
			// nor the view.
			if(bookmarkData.ShortDescription.Equals(String.Empty)) {
				wx.MessageDialog md=new wx.MessageDialog(this, "", "Please enter bookmark name");
				md.ShowModal();
				return;
			}

			GALRALIX.Common.BookmarkManager.PopulateBookmarkWithData(bookmarkData, ref bm);
			
			// The same test as above picks update or create. An edited bookmark is refreshed in
			// the view; a new one is stored on the manager, created, then added to the view.
			if(GALRALIX.Common.BookmarkManager.Bookmark != null) {
				GALRALIX.Common.View.UpdateBookmark(bm);
			} else {
				GALRALIX.Common.BookmarkManager.Bookmark = bm;
				
				GALRALIX.Common.BookmarkManager.CreateBookmark();

				GALRALIX.Common.View.AddBookmark(GALRALIX.Common.BookmarkManager.Bookmark);
			}

			// Clearing this returns the next Init to add mode.
			GALRALIX.Common.BookmarkManager.Bookmark = null;
			
			Close();
		}
		
		private void buttonCancel_Click(object sender, wx.Event e)  {
			Close();
		}
		#endregion

		#region Private methods
			/// <summary>
			/// This re-runs Init so each show reflects the manager's current state, then blocks
			/// until the dialog is closed.
			/// </summary>
			private void Instance_AddBookmark() {
			Init();
			ShowModal();
		}
        #endregion

        #region Members of GALRALIX.GUI.Interfaces.IDialog
        /// <summary>
        /// ShowModal's integer result is mapped to the common DialogResult.
        /// </summary>
        public DialogResult ShowDialog() {
            return GALRALIX.GUI.WXNET.Translate.DialogResult.ToCommon(ShowModal());
        }
    
        new public void Close() {
            base.Close();
        }
        #endregion

        #region Members of GALRALIX.GUI.Interfaces.IDialog

        /// <summary>
        /// The getter reads IsShown. The setter calls Show(value), which shows or hides the dialog
        /// without making it modal.
        /// </summary>
        public bool Visible
        {
            get { return this.IsShown; }
            set
            {
                Show(value);
            }
        }

        #endregion
    }
}

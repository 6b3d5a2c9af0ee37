/*
 * Gathers a bookmark's short and detailed descriptions, file name and text from the user and
 * stores them as a bookmark through the shared BookmarkManager and View. The constructor reads
 * BookmarkManager.Bookmark and BookmarkManager.BookmarkedNode to fill the boxes, so the caller has
 * to set one of them before creating the dialog. OK copies the boxes into bookmarkData, writes it
 * into a bookmark, then either updates it in the view or creates and adds it. Afterwards it clears
 * BookmarkManager.Bookmark, so the next dialog opens in add mode.
 */
namespace GALRALIX.GUI.MWF
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using GALRALIX.GUI.Interfaces;

	/// <summary>
	/// One dialog for both adding and editing. The mode depends on whether BookmarkManager.Bookmark
	/// is set when the dialog is created: a set bookmark is edited, otherwise a new one is added on
	/// BookmarkManager.BookmarkedNode.
	/// </summary>
	public class BookmarkDialog : System.Windows.Forms.Form, GALRALIX.GUI.Interfaces.IDialog
	{
		#region Private members
		private System.Windows.Forms.Label labelShortDescription;
		private System.Windows.Forms.TextBox textBoxShortDescription;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelDetailedDescription;
		private System.Windows.Forms.TextBox textBoxDetailDescription;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelFileName;
		private System.Windows.Forms.TextBox textBoxFile;
		private System.Windows.Forms.Label labelText;
		private System.Windows.Forms.TextBox textBoxText;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Holds the values read from the edited bookmark in edit mode; OK overwrites its fields
		/// from the text boxes before they are written to the bookmark.
		/// </summary>
		private BookmarkData bookmarkData = new BookmarkData();
		#endregion

		#region Class constructors
		public BookmarkDialog()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it writes into the text boxes created there.
			Init();
		}
		#endregion

		#region Private methods
		private void Init()
		{
			if (GALRALIX.Common.BookmarkManager.Bookmark != null)
			{
				this.Text = "Edit bookmark";

				GALRALIX.Common.BookmarkManager.GetDataFromBookmark(GALRALIX.Common.BookmarkManager.Bookmark, ref bookmarkData);

				textBoxFile.Text = bookmarkData.FileName;
				textBoxDetailDescription.Text = bookmarkData.DetailDescription;
				textBoxShortDescription.Text = bookmarkData.ShortDescription;
				textBoxText.Text = bookmarkData.Text;
			}
			else
			{
				this.Text = "Add bookmark";

				textBoxDetailDescription.Text = "";
				textBoxShortDescription.Text = "No name";

				// In add mode BookmarkManager.BookmarkedNode must be set, since its Title is read
				// here without a null check.
				textBoxFile.Text = GALRALIX.Common.BookmarkManager.BookmarkedNode.Title;

				// Text is prefilled with the selected value's Link only for a GridValue entity
				// whose selected value is not a binary type.
				if (GALRALIX.Common.BookmarkManager.BookmarkedNode.DataEntity != null &&
					GALRALIX.Common.BookmarkManager.BookmarkedNode.DataEntity is GALRALIX.DatabaseModel.Database.GridValue &&
					GALRALIX.Common.Manager.SelectedValue != null &&
					!GALRALIX.Common.Model.IsBinaryType(GALRALIX.Common.Manager.SelectedValue.Type))
				{
					textBoxText.Text = GALRALIX.Common.Manager.SelectedValue.Link;
				}
			}
		}
		#endregion

		#region Overriden methods
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelShortDescription = new System.Windows.Forms.Label();
			this.textBoxShortDescription = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelDetailedDescription = new System.Windows.Forms.Label();
			this.textBoxDetailDescription = new System.Windows.Forms.TextBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelFileName = new System.Windows.Forms.Label();
			this.textBoxFile = new System.Windows.Forms.TextBox();
			this.labelText = new System.Windows.Forms.Label();
			this.textBoxText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// labelShortDescription
			// 
			this.labelShortDescription.Location = new System.Drawing.Point(8, 16);
			this.labelShortDescription.Name = "labelShortDescription";
			this.labelShortDescription.Size = new System.Drawing.Size(88, 23);
			this.labelShortDescription.TabIndex = 0;
			this.labelShortDescription.Text = "Short description";
			// 
			// textBoxShortDescription
			// 
			this.textBoxShortDescription.Location = new System.Drawing.Point(96, 16);
			this.textBoxShortDescription.Name = "textBoxShortDescription";
			this.textBoxShortDescription.Size = new System.Drawing.Size(320, 20);
			this.textBoxShortDescription.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(424, 16);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(64, 23);
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// labelDetailedDescription
			// 
			this.labelDetailedDescription.Location = new System.Drawing.Point(8, 72);
			this.labelDetailedDescription.Name = "labelDetailedDescription";
			this.labelDetailedDescription.Size = new System.Drawing.Size(192, 24);
			this.labelDetailedDescription.TabIndex = 2;
			this.labelDetailedDescription.Text = "Detailed description";
			// 
			// textBoxDetailDescription
			// 
			this.textBoxDetailDescription.Location = new System.Drawing.Point(8, 96);
			this.textBoxDetailDescription.Multiline = true;
			this.textBoxDetailDescription.Name = "textBoxDetailDescription";
			this.textBoxDetailDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDetailDescription.Size = new System.Drawing.Size(480, 72);
			this.textBoxDetailDescription.TabIndex = 3;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(424, 48);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(64, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelFileName
			// 
			this.labelFileName.Location = new System.Drawing.Point(8, 176);
			this.labelFileName.Name = "labelFileName";
			this.labelFileName.Size = new System.Drawing.Size(62, 23);
			this.labelFileName.TabIndex = 8;
			this.labelFileName.Text = "File name";
			// 
			// textBoxFile
			// 
			this.textBoxFile.Location = new System.Drawing.Point(78, 176);
			this.textBoxFile.Name = "textBoxFile";
			this.textBoxFile.Size = new System.Drawing.Size(410, 20);
			this.textBoxFile.TabIndex = 4;
			// 
			// labelText
			// 
			this.labelText.Location = new System.Drawing.Point(8, 200);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(62, 23);
			this.labelText.TabIndex = 9;
			this.labelText.Text = "Text";
			// 
			// textBoxText
			// 
			this.textBoxText.Location = new System.Drawing.Point(78, 200);
			this.textBoxText.Multiline = true;
			this.textBoxText.Name = "textBoxText";
			this.textBoxText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxText.Size = new System.Drawing.Size(410, 120);
			this.textBoxText.TabIndex = 5;
			// 
			// BookmarkDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(496, 325);
			this.Controls.Add(this.labelShortDescription);
			this.Controls.Add(this.textBoxShortDescription);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelDetailedDescription);
			this.Controls.Add(this.textBoxDetailDescription);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelFileName);
			this.Controls.Add(this.textBoxFile);
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.textBoxText);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BookmarkDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		#region Event handler methods
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			bookmarkData.FileName = textBoxFile.Text;
			bookmarkData.DetailDescription = textBoxDetailDescription.Text;
			bookmarkData.ShortDescription = textBoxShortDescription.Text;
			bookmarkData.Text = textBoxText.Text;
			bookmarkData.EditedTimestamp = System.DateTime.Now.ToString();

			GALRALIX.DatabaseModel.Database.Bookmark bm = null;

			if (GALRALIX.Common.BookmarkManager.Bookmark != null)
			{
				bm = GALRALIX.Common.BookmarkManager.Bookmark;
			}
			else
			{
				// Only a new bookmark gets an added timestamp; an edited one keeps the value that
				// GetDataFromBookmark read into bookmarkData.
				bookmarkData.AddedTimestamp = System.DateTime.Now.ToString();
				bm = new GALRALIX.DatabaseModel.Database.Bookmark(bookmarkData.ShortDescription);
			}

			// The bookmark object is built before this check, but on an empty name it is dropped
			// and the dialog stays open for another try; a name of only spaces is not empty and
			// passes.
			if (bookmarkData.ShortDescription.Equals(String.Empty))
			{
				System.Windows.Forms.MessageBox.Show(this, "Please enter bookmark name", this.Text);
				return;
			}

			GALRALIX.Common.BookmarkManager.PopulateBookmarkWithData(bookmarkData, ref bm);

			if (GALRALIX.Common.BookmarkManager.Bookmark != null)
			{
				GALRALIX.Common.View.UpdateBookmark(bm);
			}
			else
			{
				GALRALIX.Common.BookmarkManager.Bookmark = bm;

				// Bookmark is set just before CreateBookmark, and the view then adds that same
				// manager-held bookmark.
				GALRALIX.Common.BookmarkManager.CreateBookmark();

				GALRALIX.Common.View.AddBookmark(GALRALIX.Common.BookmarkManager.Bookmark);
			}

			// Cleared in both modes so the next dialog created starts in add mode.
			GALRALIX.Common.BookmarkManager.Bookmark = null;

			// Setting DialogResult makes the modal ShowDialog return OK; Cancel instead returns
			// through the button's Cancel result.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion

		#region Members of GALRALIX.GUI.Interfaces.IDialog
		/// <summary>
		/// Hides Form.ShowDialog so IDialog callers get the result translated to the common
		/// DialogResult.
		/// </summary>
		public new GALRALIX.GUI.Common.DialogResult ShowDialog()
		{
			return Translate.DialogResult.ToCommon(base.ShowDialog());
		}

		void GALRALIX.GUI.Interfaces.IDialog.Close()
		{
			Close();
		}

		bool GALRALIX.GUI.Interfaces.IDialog.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}
		#endregion
	}
}

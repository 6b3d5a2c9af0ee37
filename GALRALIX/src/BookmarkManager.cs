using System;

using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX
{
	/// <summary>
	/// Adds and edits bookmarks through the bookmark dialog. Bookmark is the one being edited (null:
	/// the dialog adds a new one on BookmarkedNode); a bookmark keeps its node, the selected value
	/// and data range, its Title (the short description) and a Name/Value grid with the rest of the
	/// dialog's fields, which the Properties pane shows.
	/// </summary>
	public class BookmarkManager
	{
		#region Grid rows
		// Row order of the bookmark's grid, as GetDataFromBookmark reads it back.
		private const int rowFileName = 0;
		private const int rowShortDescription = 1;
		private const int rowDetailDescription = 2;
		private const int rowText = 3;
		private const int rowAdded = 4;
		private const int rowEdited = 5;
		private const int rowCount = 6;
		#endregion

		#region Variables
		private Bookmark bookmark = null;
		private Bookmark selectedBookmark = null;
		private Node bookmarkedNode = null;
		#endregion

		public BookmarkManager()
		{
		}

		#region Properties
		/// <summary>
		/// The bookmark the dialog edits; null makes the dialog add a new one.
		/// </summary>
		public Bookmark Bookmark
		{
			get { return bookmark; }
			set { bookmark = value; }
		}

		/// <summary>
		/// The node a new bookmark is added on, set by OnShowBookmarkDialog.
		/// </summary>
		public Node BookmarkedNode
		{
			get { return bookmarkedNode; }
		}

		/// <summary>
		/// Going to a bookmark selects its node, then its value and its data range, so the tree and
		/// the viewers show what was bookmarked.
		/// </summary>
		public Bookmark SelectedBookmark
		{
			get { return selectedBookmark; }
			set
			{
				selectedBookmark = value;
				if (selectedBookmark == null)
					return;

				Common.Manager.SelectedNode = selectedBookmark.Node;
				if (selectedBookmark.Value != null)
					Common.Manager.SelectedValue = selectedBookmark.Value;
				if (selectedBookmark.Selection != null)
					Common.Manager.SelectedData = new Selection(selectedBookmark.Selection.Start, selectedBookmark.Selection.End);
			}
		}
		#endregion

		#region Dialog
		/// <summary>
		/// Bookmarks the selected node.
		/// </summary>
		public void OnShowBookmarkDialog()
		{
			OnShowBookmarkDialog(Common.Manager.SelectedNode);
		}

		/// <summary>
		/// Bookmarks the selected node, which the page shows.
		/// </summary>
		public void OnShowBookmarkDialog(TabViewPage page)
		{
			OnShowBookmarkDialog(Common.Manager.SelectedNode);
		}

		/// <summary>
		/// Bookmarks the given node, e.g. an image of the gallery.
		/// </summary>
		public void OnShowBookmarkDialog(Node node)
		{
			bookmarkedNode = node;
			Manager.GUIFactory.CreateBookmarkDialog().ShowDialog();
		}
		#endregion

		#region Bookmark data
		/// <summary>
		/// Fills the new Bookmark with what it marks: the bookmarked node and, when that node is the
		/// selected one, the selected value and data range.
		/// </summary>
		public void CreateBookmark()
		{
			bookmark.Node = bookmarkedNode;
			if (bookmarkedNode == Common.Manager.SelectedNode)
			{
				bookmark.Value = Common.Manager.SelectedValue;
				if (Common.Manager.SelectedData != null)
					bookmark.Selection = new Selection(Common.Manager.SelectedData.Start, Common.Manager.SelectedData.End);
			}
		}

		/// <summary>
		/// Writes the dialog's fields into the bookmark: the short description as its Title, all of
		/// them as its Name/Value grid.
		/// </summary>
		public void PopulateBookmarkWithData(BookmarkData bookmarkData, ref Bookmark bookmark)
		{
			bookmark.Title = bookmarkData.ShortDescription;

			GridValue grid = new GridValue();
			Column colName = grid.AddColumn("Name");
			Column colValue = grid.AddColumn("Value");
			string[] names = new string[rowCount];
			string[] values = new string[rowCount];
			names[rowFileName] = "Node";
			values[rowFileName] = bookmarkData.FileName;
			names[rowShortDescription] = "Name";
			values[rowShortDescription] = bookmarkData.ShortDescription;
			names[rowDetailDescription] = "Description";
			values[rowDetailDescription] = bookmarkData.DetailDescription;
			names[rowText] = "Selection";
			values[rowText] = bookmarkData.Text;
			names[rowAdded] = "Added";
			values[rowAdded] = bookmarkData.AddedTimestamp;
			names[rowEdited] = "Edited";
			values[rowEdited] = bookmarkData.EditedTimestamp;

			for (int i = 0; i < rowCount; i++)
			{
				Row row = grid.AddRow();
				grid.AddValue(colName, row, names[i]);
				grid.AddValue(colValue, row, values[i]);
			}
			bookmark.GridValue = grid;
		}

		/// <summary>
		/// Reads the dialog's fields back from the bookmark's grid.
		/// </summary>
		public void GetDataFromBookmark(Bookmark bookmark, ref BookmarkData bookmarkData)
		{
			GridValue grid = bookmark.GridValue;
			bookmarkData.FileName = grid.GetValue(1, rowFileName).Link;
			bookmarkData.ShortDescription = grid.GetValue(1, rowShortDescription).Link;
			bookmarkData.DetailDescription = grid.GetValue(1, rowDetailDescription).Link;
			bookmarkData.Text = grid.GetValue(1, rowText).Link;
			bookmarkData.AddedTimestamp = grid.GetValue(1, rowAdded).Link;
			bookmarkData.EditedTimestamp = grid.GetValue(1, rowEdited).Link;
		}
		#endregion
	}
}

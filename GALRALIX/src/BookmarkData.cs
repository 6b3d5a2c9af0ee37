namespace GALRALIX
{
	/// <summary>
	/// What the bookmark dialog and the Bookmarks pane show of a bookmark. BookmarkManager moves it
	/// into a bookmark (PopulateBookmarkWithData) and back (GetDataFromBookmark).
	/// </summary>
	public class BookmarkData
	{
		private string fileName = string.Empty;
		private string shortDescription = string.Empty;
		private string detailDescription = string.Empty;
		private string text = string.Empty;
		private string editedTimestamp = string.Empty;
		private string addedTimestamp = string.Empty;

		/// <summary>
		/// Title of the bookmarked node.
		/// </summary>
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		/// <summary>
		/// The bookmark's name; it becomes the bookmark's Title.
		/// </summary>
		public string ShortDescription
		{
			get { return shortDescription; }
			set { shortDescription = value; }
		}

		public string DetailDescription
		{
			get { return detailDescription; }
			set { detailDescription = value; }
		}

		/// <summary>
		/// The bookmarked text, for a grid cell its value.
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public string EditedTimestamp
		{
			get { return editedTimestamp; }
			set { editedTimestamp = value; }
		}

		public string AddedTimestamp
		{
			get { return addedTimestamp; }
			set { addedTimestamp = value; }
		}
	}
}

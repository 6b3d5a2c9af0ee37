/*
 * Holds the options for one text search: the text, the view to search in, the direction, the
 * search type, and flags for case, whole words and a new file. The properties store values without
 * validation.
 */
namespace GALRALIX
{
	using System;
	using RennoVia.Controls;

	/// <summary>
	/// Summary description for SearchTextEventArgs.
	/// </summary>
	public class SearchTextEventArgs
	{
		public SearchTextEventArgs()
		{
		}

		private string searchText = String.Empty;
		private Views searchView = Views.Text;
		/// <summary>
		/// Unless changed, a search runs downward and forward in the text view with every flag off.
		/// </summary>
		private SearchDirection searchDirection = SearchDirection.Down;
		private TypeSearch typeSearch = RennoVia.Controls.TypeSearch.Forward;
		private bool newFile = false;
		private bool searchCase = false;
		private bool searchWholeWord = false;

		public RennoVia.Controls.TypeSearch TypeSearch
		{
			get { return typeSearch; }
			set { typeSearch = value; }
		}
		public string SearchText
		{
			get { return searchText; }
			set { searchText = value; }
		}
		public SearchDirection SearchDirection
		{
			get { return searchDirection; }
			set { searchDirection = value; }
		}
		public Views SearchView
		{
			get { return searchView; }
			set { searchView = value; }
		}

		public bool NewFile
		{
			get { return newFile; }
			set { newFile = value; }
		}
		public bool SearchCase
		{
			get { return searchCase; }
			set { searchCase = value; }
		}
		public bool SearchWholeWord
		{
			get { return searchWholeWord; }
			set { searchWholeWord = value; }
		}
	}
}

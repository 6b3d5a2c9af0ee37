/*
 * Carries the settings of one search as a mutable set of properties: what to look for, as text or
 * as bytes, where to look, in which direction and view, and with which matching options, plus a
 * slot for the result. It does not derive from EventArgs, and each property reads or writes its
 * own field with no checks.
 */
namespace GALRALIX
{
	using System;
	using RennoVia.Controls;

	/// <summary>
	/// Summary description for SearchEventArgs.
	/// </summary>
	public class SearchEventArgs
	{
		/// <summary>
		/// Sets nothing itself, so every option keeps the field default below and callers assign
		/// only what differs.
		/// </summary>
		public SearchEventArgs()
		{
		}

		/// <summary>
		/// Starts null while the string fields start empty, so a search given only as text leaves
		/// SearchBytes null.
		/// </summary>
		private byte[] searchBytes = null;
		private string searchText = String.Empty;
		private string fileName = String.Empty;
		private bool matchCase = false;
		private bool matchWholeWord = false;
		private bool searchUP = false;
		private bool use = false;
		private bool onlyFiles = false;
		private bool inFiles = false;
		private bool changes = false;
		/// <summary>
		/// By default a search is a forward text search over the whole workspace, with case,
		/// whole-word, file and direction flags all off.
		/// </summary>
		private Views searchView = Views.Text;
		private SearchRegion searchRegion = SearchRegion.WholeWorkspace;
		private RennoVia.Controls.TypeSearch searchType = RennoVia.Controls.TypeSearch.Forward;
		private TypeData typeData = TypeData.Text;
		/// <summary>
		/// Stays null until a result is assigned.
		/// </summary>
		private RennoVia.Controls.SearchResult searchResult = null;

		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}
		public string SearchText
		{
			get { return searchText; }
			set { searchText = value; }
		}
		public byte[] SearchBytes
		{
			get { return searchBytes; }
			set { searchBytes = value; }
		}
		public bool MatchCase
		{
			get { return matchCase; }
			set { matchCase = value; }
		}
		public bool MatchWholeWord
		{
			get { return matchWholeWord; }
			set { matchWholeWord = value; }
		}
		public bool SearchUP
		{
			get { return searchUP; }
			set { searchUP = value; }
		}
		public SearchRegion SearchRegion
		{
			get { return searchRegion; }
			set { searchRegion = value; }
		}
		public TypeData TypeData
		{
			get { return typeData; }
			set { typeData = value; }
		}
		public RennoVia.Controls.TypeSearch TypeSearch
		{
			get { return searchType ; }
			set { searchType = value; }
		}

		public Views SearchView
		{
			get { return searchView; }
			set { searchView = value; }
		}
		public bool OnlyFiles
		{
			get { return onlyFiles; }
			set { onlyFiles = value; }
		}
		public bool InFiles
		{
			get { return inFiles; }
			set { inFiles = value; }
		}
		public bool Use
		{
			get { return use; }
			set { use = value; }
		}

		public bool Changes
		{
			get { return changes; }
			set { changes = value; }
		}

		public RennoVia.Controls.SearchResult SearchResult
		{
			get { return searchResult; }
			set { searchResult = value; }
		}
	}
}

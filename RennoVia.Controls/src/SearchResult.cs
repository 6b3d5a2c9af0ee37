namespace RennoVia.Controls {
	/// <summary>
	/// Result of one search step: whether the text exists, where the step ended and, for a hit,
	/// the position of the selection and the length of the stream.
	/// </summary>
	public class SearchResult {
		private bool textExist;
		private SearchPosition searchPosition = SearchPosition.Not;
		private long[] searchParameters = new long[0];

		/// <summary>
		/// A result that only tells whether the text exists
		/// </summary>
		public SearchResult(bool textExist) {
			this.textExist = textExist;
		}

		/// <summary>
		/// The text exists and the step ended at position, with no hit selected
		/// </summary>
		public SearchResult(SearchPosition position) {
			this.textExist = true;
			this.searchPosition = position;
		}

		/// <summary>
		/// The text exists and the step ended at position; parameters are the first selected byte
		/// and the stream length
		/// </summary>
		public SearchResult(SearchPosition position, long[] parameters) {
			this.textExist = true;
			this.searchPosition = position;
			this.searchParameters = parameters;
		}

		public bool TextExist {
			get { return textExist; }
		}

		public SearchPosition SearchPosition {
			get { return searchPosition; }
		}

		public long[] SearchParameters {
			get { return searchParameters; }
		}
	}
}

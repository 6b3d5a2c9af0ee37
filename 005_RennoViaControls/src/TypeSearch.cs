namespace RennoVia.Controls {
	/// <summary>
	/// How the searched text is matched, or which kind of data is searched. The views run the
	/// regular-expression path for Wildcard and RegularExpression and a plain match for the others.
	/// </summary>
	public enum TypeSearch {
		None				= 0,
		/// <summary>
		/// Plain match; the default of the search parameters
		/// </summary>
		Forward				= 1,
		/// <summary>
		/// '*', '?', '@', '[!', '&lt;' and '&gt;' are turned into a regular expression
		/// </summary>
		Wildcard			= 2,
		/// <summary>
		/// The text is a regular expression
		/// </summary>
		RegularExpression	= 3,
		/// <summary>
		/// Search of the bytes entered as hex pairs
		/// </summary>
		Hex					= 4,
		/// <summary>
		/// Search of the bytes of the entered text
		/// </summary>
		ASCII				= 5,
		/// <summary>
		/// Plain match, ignoring case
		/// </summary>
		Insensitive			= 6,
		/// <summary>
		/// Plain match used by the comparer's views
		/// </summary>
		MistakenOneSymbol	= 7,

		/// <summary>
		/// Same as Wildcard
		/// </summary>
		Wildcards			= Wildcard,
		/// <summary>
		/// Same as RegularExpression
		/// </summary>
		Regex				= RegularExpression
	}
}

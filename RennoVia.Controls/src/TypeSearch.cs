namespace RennoVia.Controls {
	/// <summary>
	/// How the searched text is matched. The views take Wildcard and RegularExpression, under any
	/// of their spellings, to the regular-expression path and match the others as plain text.
	/// </summary>
	public enum TypeSearch {
		None				= 0,
		/// <summary>
		/// Default of the search parameters; a plain match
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
		/// Set by the hex view page; a plain match (case follows MatchCase)
		/// </summary>
		Insensitive			= 4,
		/// <summary>
		/// Set by the comparer's views; a plain match
		/// </summary>
		MistakenOneSymbol	= 5,

		/// <summary>
		/// Same as Wildcard
		/// </summary>
		Wildcards			= Wildcard,
		/// <summary>
		/// Same as RegularExpression
		/// </summary>
		Regex				= RegularExpression,
		/// <summary>
		/// The search dialog's "Use" entry 1 (wildcards); same as Wildcard
		/// </summary>
		ASCII				= Wildcard,
		/// <summary>
		/// The search dialog's "Use" entry 0 (regular expressions); same as RegularExpression
		/// </summary>
		Hex					= RegularExpression
	}
}

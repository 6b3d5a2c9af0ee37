namespace TarpanGrid
{
	/// <summary>
	/// How the user may edit a cell. The grid shows read-only data, so a cell is never edited.
	/// </summary>
	public enum EditableMode
	{
		/// <summary>The cell is never edited.</summary>
		None = 0
	}

	/// <summary>
	/// Which context menu a right click shows.
	/// </summary>
	public enum GridContextMenu
	{
		/// <summary>A right click focuses and selects the cell under the mouse, unless it is already
		/// selected, and shows that cell's ContextMenuItems.</summary>
		Auto,
		/// <summary>A right click anywhere in the grid keeps the selection and shows the
		/// ContextMenuItems of the focused cell (of the cell under the mouse when none has the
		/// focus).</summary>
		Grid
	}

	/// <summary>
	/// What a click or a drag selects.
	/// </summary>
	public enum GridSelectionMode
	{
		/// <summary>A click selects one cell; a drag or a Shift+click selects the rectangle of
		/// cells between the focused cell and the mouse.</summary>
		MultipleSelection,
		/// <summary>Whole rows are selected: a click selects the row of the cell, a drag or a
		/// Shift+click every row in between.</summary>
		Row
	}
}

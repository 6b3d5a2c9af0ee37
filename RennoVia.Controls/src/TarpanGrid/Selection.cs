using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace TarpanGrid
{
	/// <summary>
	/// The selected cells of a grid, in reading order (by row, then by column).
	/// </summary>
	public class Selection
	{
		private Grid grid;
		private GridSelectionMode selectionMode = GridSelectionMode.MultipleSelection;
		private HashSet<Cell> cells = new HashSet<Cell>();
		private List<Cell> ordered = null;

		internal Selection(Grid p_Grid)
		{
			grid = p_Grid;
		}

		/// <summary>
		/// Raised after the selected cells change.
		/// </summary>
		public event EventHandler SelectionChange;

		/// <summary>
		/// What a click or a drag selects.
		/// </summary>
		public GridSelectionMode SelectionMode
		{
			get { return selectionMode; }
			set { selectionMode = value; }
		}

		/// <summary>
		/// Number of selected cells.
		/// </summary>
		public int Count
		{
			get { return cells.Count; }
		}

		/// <summary>
		/// The p_Index-th selected cell in reading order, or null past the end.
		/// </summary>
		public Cell this[int p_Index]
		{
			get
			{
				if (ordered == null)
				{
					ordered = new List<Cell>(cells);
					ordered.Sort(CompareByPosition);
				}
				return p_Index >= 0 && p_Index < ordered.Count ? ordered[p_Index] : null;
			}
		}

		/// <summary>
		/// Puts the text of the selected cells on the clipboard: the cells of one row separated by
		/// tabs, one line per row. Nothing is copied when no cell is selected.
		/// </summary>
		public void InvokeClipboardCopy()
		{
			string text = GetText();
			if (text.Length > 0)
				Clipboard.SetDataObject(text, true);
		}

		/// <summary>
		/// Text InvokeClipboardCopy puts on the clipboard.
		/// </summary>
		internal string GetText()
		{
			StringBuilder text = new StringBuilder();
			int lastRow = -1;
			for (int i = 0; i < Count; i++)
			{
				Cell cell = this[i];
				if (i > 0)
					text.Append(cell.Row != lastRow ? "\r\n" : "\t");
				text.Append(cell.DisplayText);
				lastRow = cell.Row;
			}
			return text.ToString();
		}

		internal bool Contains(Cell p_Cell)
		{
			return cells.Contains(p_Cell);
		}

		/// <summary>
		/// Selects p_Cell, or its whole row in Row mode.
		/// </summary>
		internal void AddCell(Cell p_Cell)
		{
			if (selectionMode == GridSelectionMode.Row)
				AddRange(p_Cell.Row, 0, p_Cell.Row, grid.Cols - 1);
			else
				AddRange(p_Cell.Row, p_Cell.Col, p_Cell.Row, p_Cell.Col);
		}

		internal void RemoveCell(Cell p_Cell)
		{
			if (cells.Remove(p_Cell))
				OnChanged();
		}

		/// <summary>
		/// Adds the cells between the two corners (in any order); in Row mode every column of
		/// those rows.
		/// </summary>
		internal void AddRange(int p_Row1, int p_Col1, int p_Row2, int p_Col2)
		{
			int top = Math.Min(p_Row1, p_Row2), bottom = Math.Max(p_Row1, p_Row2);
			int left = Math.Min(p_Col1, p_Col2), right = Math.Max(p_Col1, p_Col2);
			if (selectionMode == GridSelectionMode.Row)
			{
				left = 0;
				right = grid.Cols - 1;
			}
			bool changed = false;
			for (int r = Math.Max(0, top); r <= bottom && r < grid.Rows; r++)
				for (int c = Math.Max(0, left); c <= right && c < grid.Cols; c++)
					if (grid[r, c] != null && cells.Add(grid[r, c]))
						changed = true;
			if (changed)
				OnChanged();
		}

		/// <summary>
		/// Makes the range the whole selection.
		/// </summary>
		internal void SetRange(int p_Row1, int p_Col1, int p_Row2, int p_Col2)
		{
			int count = cells.Count;
			cells.Clear();
			ordered = null;
			AddRange(p_Row1, p_Col1, p_Row2, p_Col2);
			// AddRange raised nothing when the range added no cell.
			if (cells.Count == 0 && count > 0)
				OnChanged();
		}

		internal void Clear()
		{
			if (cells.Count == 0)
				return;
			cells.Clear();
			OnChanged();
		}

		/// <summary>
		/// Forgets cells that left the grid.
		/// </summary>
		internal void RemoveUnbound()
		{
			if (cells.RemoveWhere(delegate(Cell c) { return c.Grid != grid; }) > 0)
				OnChanged();
		}

		/// <summary>
		/// Called after sorting moved the cells to other rows.
		/// </summary>
		internal void Reorder()
		{
			ordered = null;
		}

		private void OnChanged()
		{
			ordered = null;
			grid.OnSelectionChanged();
			if (SelectionChange != null)
				SelectionChange(this, EventArgs.Empty);
		}

		private static int CompareByPosition(Cell a, Cell b)
		{
			return a.Row != b.Row ? a.Row.CompareTo(b.Row) : a.Col.CompareTo(b.Col);
		}
	}
}

using System;
using System.Collections.Generic;
using TarpanGrid;
using Xunit;

namespace GALRALIX.Tests
{
	/// <summary>
	/// TarpanGrid's sorting, as the program's two grids sort: a click on a column header of a grid
	/// with a fixed header row, and a grid whose SortRangeRows keeps row 0 on top and compares cells
	/// with its own CellComparer. Plus the check box rule the row check boxes rest on.
	/// </summary>
	public class TarpanGridTests
	{
		/// <summary>
		/// Row 0 holds ColHeaders; each later row r holds key keys[r - 1] and the text "row" + r.
		/// </summary>
		private static void Fill(Grid grid, object[] keys)
		{
			grid.Redim(keys.Length + 1, 2);
			grid[0, 0] = new ColHeader("Key");
			grid[0, 1] = new ColHeader("Name");
			for (int i = 0; i < keys.Length; i++)
			{
				grid[i + 1, 0] = new Cell(keys[i]);
				grid[i + 1, 1] = new Cell("row" + (i + 1));
			}
		}

		private static string Column(Grid grid, int col)
		{
			List<string> values = new List<string>();
			for (int r = 0; r < grid.Rows; r++)
				values.Add(Convert.ToString(grid[r, col].Value));
			return string.Join(",", values.ToArray());
		}

		[Fact]
		public void HeaderClickSortsRowsBelowTheFixedRowsAscendingThenDescending()
		{
			Grid grid = new Grid();
			grid.FixedRows = 1;
			Fill(grid, new object[] { 10, 2, null, 33 });
			int sorted = 0;
			grid.Sorted += delegate { sorted++; };

			grid[0, 0].InvokeClick();

			// Numbers compare as numbers and a null value comes first; whole rows move.
			Assert.Equal("Key,,2,10,33", Column(grid, 0));
			Assert.Equal("Name,row3,row2,row1,row4", Column(grid, 1));
			Assert.Equal(2, grid[2, 1].Row);
			Assert.Equal(1, sorted);

			grid[0, 0].InvokeClick();

			Assert.Equal("Key,33,10,2,", Column(grid, 0));
			Assert.Equal("Name,row4,row1,row2,row3", Column(grid, 1));
		}

		/// <summary>
		/// Sorts as the program's main grid does: no fixed rows, the start row moved down by one.
		/// </summary>
		private class HeaderOnTopGrid : Grid
		{
			public override void SortRangeRows(int p_StartRow, int p_StartCol, int p_EndRow, int p_EndCol, int p_AbsoluteColKeys, bool p_bAsc, System.Collections.IComparer p_CellComparer)
			{
				base.SortRangeRows(p_StartRow + 1, p_StartCol, p_EndRow, p_EndCol, p_AbsoluteColKeys, p_bAsc, new LengthComparer());
			}
		}

		/// <summary>
		/// Reads the cells' values, as the program's comparer does, and orders them by text length.
		/// </summary>
		private class LengthComparer : CellComparer
		{
			public override int Compare(object x, object y)
			{
				return base.Compare(((Cell)x).Value.ToString().Length, ((Cell)y).Value.ToString().Length);
			}
		}

		[Fact]
		public void SortRangeRowsHandsTheKeyCellsToTheComparerAndKeepsEqualRowsInOrder()
		{
			Grid grid = new HeaderOnTopGrid();
			Fill(grid, new object[] { "ccc", "a", "bb", "d" });

			grid[0, 0].InvokeClick();

			Assert.Equal("Key,a,d,bb,ccc", Column(grid, 0));
			Assert.Equal("Name,row2,row4,row3,row1", Column(grid, 1));

			grid[0, 0].InvokeClick();

			Assert.Equal("Key,ccc,bb,a,d", Column(grid, 0));
		}

		[Fact]
		public void CheckBoxClickTogglesCheckedBeforeClickHandlersRun()
		{
			Grid grid = new Grid();
			grid.Redim(1, 1);
			CellCheckBox box = new CellCheckBox(false);
			grid[0, 0] = box;
			bool seen = false;
			int changes = 0;
			box.Click += delegate { seen = box.Checked; };
			box.ValueChanged += delegate { changes++; };

			box.InvokeClick();

			Assert.True(seen);
			Assert.Equal(1, changes);
			box.InvokeKeyPress(new System.Windows.Forms.KeyPressEventArgs(' '));
			Assert.False(box.Checked);
		}
	}
}

using System;
using System.Collections;

namespace TarpanGrid
{
	/// <summary>
	/// Orders cells for Grid.SortRangeRows, which passes the two cells of the key column. Plain
	/// values may be passed as well.
	/// </summary>
	public class CellComparer : IComparer
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public CellComparer()
		{
		}

		/// <summary>
		/// Nulls sort first. Cells compare by their Value. Two values of the same comparable type
		/// compare directly (numbers as numbers, dates as dates); any other pair compares by text.
		/// </summary>
		public virtual int Compare(object x, object y)
		{
			if (x is Cell)
				x = ((Cell)x).Value;
			if (y is Cell)
				y = ((Cell)y).Value;

			if (x == null && y == null)
				return 0;
			if (x == null)
				return -1;
			if (y == null)
				return 1;

			if (x is IComparable && x.GetType() == y.GetType())
				return ((IComparable)x).CompareTo(y);

			return String.Compare(x.ToString(), y.ToString());
		}
	}
}

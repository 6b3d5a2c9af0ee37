using System;

namespace TarpanGrid
{
	/// <summary>
	/// Handles an event about one cell of a grid.
	/// </summary>
	public delegate void CellEventHandler(object sender, CellEventArgs e);

	/// <summary>
	/// Arguments of an event about one cell.
	/// </summary>
	public class CellEventArgs : EventArgs
	{
		private Cell cell;

		/// <summary>
		/// Constructor
		/// </summary>
		public CellEventArgs(Cell p_Cell)
		{
			cell = p_Cell;
		}

		/// <summary>
		/// The cell the event is about; null when the grid lost its focused cell.
		/// </summary>
		public Cell Cell
		{
			get { return cell; }
		}
	}
}

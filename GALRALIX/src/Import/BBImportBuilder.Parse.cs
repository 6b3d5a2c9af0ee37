using System;
using GALRALIX.DatabaseModel;

namespace GALRALIX.Import
{
	/// <summary>
	/// Reading of a database's internal table, after CanParse has reported one.
	/// </summary>
	public partial class BBImportBuilder
	{
		/// <summary>
		/// Reads the table of the database that CanParse accepted: its column headers, then for
		/// each row the type and text of every cell. The import library addresses a cell by row
		/// number and column header. Arrays are indexed [row, col].
		/// </summary>
		private void Parse(out string[] headers, out DataType[,] cellType, out string[,] cell)
		{
			int colCount = 0;
			int rowCount = 0;
			if (LibWrap.GetTableProperties(ref colCount, ref rowCount) != 0)
				throw new Exception("Error reading source file. Can't read table properties.");

			headers = new string[colCount];
			for (int col = 0; col < colCount; col++)
			{
				headers[col] = string.Empty;
				if (LibWrap.GetTableHeader(col, ref headers[col]) != 0)
					throw new Exception("Error reading source file. Can't read table header.");
			}

			cellType = new DataType[rowCount, colCount];
			cell = new string[rowCount, colCount];
			for (int row = 0; row < rowCount; row++)
			{
				for (int col = 0; col < colCount; col++)
				{
					cellType[row, col] = (DataType)LibWrap.GetTableCellType(row, headers[col]);
					cell[row, col] = string.Empty;
					if (LibWrap.GetTableCell(row, headers[col], ref cell[row, col]) != 0)
						throw new Exception("Error reading source file. Can't read table cell.");
				}
			}
		}
	}
}

/*
 * Backs a wx grid with in-memory rows. Each row is an ArrayList of cells, where null marks an
 * empty cell and filled cells hold a string or a wx.BinaryValue wrapping a database Value. Column
 * labels live in a separate list whose length is the column count. GridViewer fills the table
 * through SetValueAsCustom and SetValue and finds cells again through FindValue.
 */
using System.Collections;
using DS.Common;
using GALRALIX.DatabaseModel.Database;
using wx;
using Value = GALRALIX.DatabaseModel.Database.Value;

namespace GALRALIX.GUI.WXNET
{
	public class GridTable : GridTableBase
	{
		private ArrayList columns = new ArrayList();
		private ArrayList rows = new ArrayList();

		/// <summary>
		/// For example, (2, 3) makes three blank labels and two rows of three null cells.
		/// </summary>
		public GridTable(int numRows, int numCols)
		{
			
			for(int i = 0; i < numCols; i++) 
			{
				this.columns.Add("");
			}
			for(int i = 0; i < numRows; i++) 
			{
				ArrayList row = new ArrayList(numCols);
				
				for( int j=0; j<numCols; j++ ) 
				{
					row.Add(null);
				}
				this.rows.Add(row);
			}
			
		}

	    public override int GetNumberRows() 
		{ 
		   return this.rows.Count; 
	    }
		public override int GetNumberCols() 
		{
		    return this.columns.Count;
		}

	    public override bool IsEmptyCell(int row, int col) 
		{
			return ((ArrayList)this.Rows[row])[col] == null;
		}

		public override string GetColLabelValue(int col)
		{
			return (string)this.Columns[col];
		}

		public override string GetTypeName(int row, int col) 
		{
			
			return "string";
		}

		public override string GetValue(int row, int col) 
		{
			string ret = "";
			object tmp = ((ArrayList)rows[row])[col];
			
			if (tmp is  wx.BinaryValue) 
			{
				ret = ((wx.BinaryValue)tmp).ToString();
				
			}
			else {
				// Any other cell is cast to string, so a null cell yields null rather than the
				// empty string set above.
				ret = (string)tmp;
			}
			
			return ret;
		}


		public override void SetValue(int row, int col, string value) 
		{
			((ArrayList)this.Rows[row])[col] = value;
		}

		public override bool CanGetValueAs(int row, int col, string typeName) 
		{
			return CanSetValueAs(row, col, typeName);
		}

		public override bool CanSetValueAs(int row, int col, string typeName) {
			if (typeName == "string") {
				return true;
			}
			// Column 0 never accepts BinaryValue, so in GridViewer's checkbox layout it holds only
			// the "0" and "1" strings.
			if (typeName == "BinaryValue" && col != 0) {
				return true;
			} 
			else {
				return false;
			}
		}

		
		public override void SetValueAsCustom(int row, int col, string typeName, wx.Object val) {
			
			((ArrayList)this.Rows[row])[col] = val;
			
			base.SetValueAsCustom(row, col, typeName, val);
		}

		public override wx.Object GetValueAsCustom(int row, int col, string typeName) {
				return (wx.Object)((ArrayList)rows[row])[col];
		}

		#region FindValue
		/// <summary>
		/// Scans row by row, left to right, and stops at the first cell whose Value equals val,
		/// leaving row and col on that cell. On a miss, row ends at the row count. Column 0 is
		/// skipped because CanGetValueAs rejects BinaryValue there.
		/// </summary>
		public bool FindValue(Value val, ref int row, ref int col) {
			wx.BinaryValue value;

			row = 0;

			while (row < GetNumberRows()) {
				col = 0;
				while (col < GetNumberCols()) {
					if (CanGetValueAs(row, col, "BinaryValue")) {
						value = (wx.BinaryValue)this.GetValueAsCustom(row, col, "BinaryValue");
						GALRALIX.DatabaseModel.Database.Value tmp = (GALRALIX.DatabaseModel.Database.Value)value.Data;
						if ( tmp.Equals(val)) 
						{	
							return true; 
						}
					}
					col ++;
				}
				row ++;
			}

			return false;
		}
		#endregion

		public override void SetColLabelValue(int col, string val)
		{
			this.Columns[col] = val;
		}

		private ArrayList Rows 
		{
			get 
			{
			   return this.rows;
			}
		}

		private ArrayList Columns 
		{
			get 
			{
			    return this.columns;
			}
		}
	}
}

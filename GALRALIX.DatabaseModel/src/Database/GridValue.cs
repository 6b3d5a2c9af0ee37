/*
 * Holds a table of values as a column collection and a row collection, where each Row keeps its
 * Values in the same order as the grid's columns. AddRow and AddColumn grow the shape, and the
 * AddValue overloads build a Value bound to the grid's Node and append it to a row. Save writes
 * the grid as XML through the node's wrapper. Append and Clone copy content and then restore the
 * model's IsDirty flag to what it was before.
 */
namespace GALRALIX.DatabaseModel.Database
{
	using System;
	using System.IO;
	using System.Xml.Serialization;

	using GALRALIX.DatabaseModel.Collections;

	public class GridValue : DataEntity, ICloneable
	{
		private ColumnsCollection columns = new ColumnsCollection();
		private RowsCollection rows = new RowsCollection();

		private Node node;

		public ColumnsCollection Columns
		{
			get
			{
				return columns;
			}
		}

		public RowsCollection Rows
		{
			get
			{
				return rows;
			}
		}

		/// <summary>
		/// Kept out of the XML so Save does not serialize the owning node; a grid built by the
		/// serializer has no node until one is assigned, and Save needs the node and its wrapper.
		/// </summary>
		[XmlIgnoreAttribute]
		public Node Node
		{
			get
			{
				return node;
			}
			set
			{
				node = value;
			}
		}

		/// <summary>
		/// Get Value for column and row
		/// </summary>
		/// <param name="col">Column</param>
		/// <param name="row">Row</param>
		/// <returns>Value</returns>
		public Value GetValue(Column col, Row row)
		{
			return row[col];
		}
		
		/// <summary>
		/// Looks up the row first, then the value at that position in it; a null row gives null
		/// rather than an exception.
		/// </summary>
		public Value GetValue(int col, int row)
		{
            if (rows[row] == null)
            {
                return null;
            }
            return rows[row][col];
		}

		public GridValue(Node node)
		{
			rows.Inserted += new RennoVia.Controls.Common.CollectionChange(rows_Inserted);
			this.node = node;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public GridValue()
		{
			rows.Inserted += new RennoVia.Controls.Common.CollectionChange(rows_Inserted);
		}

		/// <summary>
		/// Insert value to Grid
		/// </summary>
		public Value AddValue(int col, int row, object data, DataType type)
		{
			return AddValue(col, row, data, type, StorageType.External);
		}

		public Value AddValue(int col, int row, object data, DataType type, StorageType storageType)
		{
			if (this.Columns[col] != null && this.Rows[row] != null)
			{
				// Type and StorageType are set before Data because the Data setter picks encoding
				// and storage from them. The value is appended at the end of the row, so the row's
				// Column indexer finds it only when values are added in column order.
				Value value = new Value(node);
				value.Name = "." + value.id.ToString();
				value.Type = type;
				value.StorageType = storageType;
				value.Data = data;
				value.parent = this.Columns[col];
				this.Rows[row].AddValue(value);
				return value;
			}
			else
			{
				throw new System.ArgumentOutOfRangeException("Out of grid range", "No such column or row in collection");
			}
		}
		/// <summary>
		/// Insert value to Grid
		/// </summary>
		public Value AddValue(Column col, Row row, object data, DataType type)
		{
			return AddValue(col, row, data, type, StorageType.External);
		}

		public Value AddValue(Column col, Row row, object data, DataType type, StorageType storageType)
		{
			if (this.Columns[col.Title] != null)
			{
				Value value = new Value(node);
				value.Name = "." + value.id.ToString();
				value.Type = type;
				value.StorageType = storageType;
				value.Data = data;
				value.parent = col;
				row.AddValue(value);
				return value;
			}
			else
			{
				throw new System.ArgumentOutOfRangeException("Column", "No such column in collection");
			}
		}

		public Value AddValue(Column col, Row row, object data)
		{
			return AddValue(col, row, data, DataType.Text);
		}

		/// <summary>
		/// Insert value to Grid
		/// </summary>
		public Value AddValue(int col, int row, object data)
		{
			return AddValue(col, row, data, DataType.Text);
		}

		/// <summary>
		/// Create new row, insert it in Grid and return it
		/// </summary>
		public Row AddRow()
		{
			Row row = new Row();
			row.parent = this;
			this.Rows.Add(row);
			return row;
		}
		
		/// <summary>
		/// Create column and add it to Grid
		/// </summary>
		public Column AddColumn(string title)
		{
			Column column = new Column(title);
			this.Columns.Add(column);
			return column;
		}

		/// <summary>
		/// Save grid to file
		/// </summary>
		public void Save()
		{
			// XmlSerializer writes the public Columns and Rows; the resulting bytes are saved
			// under the node's physical name with a .grid suffix.
			XmlSerializer serializer = new XmlSerializer(typeof(GridValue));
			MemoryStream str = new MemoryStream();
			str.Seek(0, SeekOrigin.Begin);
			serializer.Serialize(str, this);
			byte[] arr = str.ToArray();
			node.Wrapper.SaveToStream(node.PhisicalName + ".grid", arr);
			str.Close();
		}

		public override string ToString()
		{
			return "GridValue";
		}

		public void Clear()
		{
			this.Columns.Clear();
			this.Rows.Clear();
		}
		
		/// <summary>
		/// Runs for every row put into Rows, including those added by Append and by cloning, so
		/// each row's parent becomes this grid, which Row's Column indexer casts to GridValue.
		/// </summary>
		void rows_Inserted(int index, object row)
		{
			((Row)row).parent = this;
			Database.Common.Data.OnRowCreated((Row)row);
		}

		public void Append(GridValue grid)
		{
			bool b = Database.Common.Model.IsDirty;

			if (grid != null)
			{
				for (int row = 0; row < grid.Rows.Count; row++)
				{
					Row orig_row = grid.Rows[row];
					Row cloned_row = AddRow();

					for (int column = 0; column < grid.Columns.Count; column++)
					{
						Column orig_column = this.Columns[column];
						Value orig_Value = grid.GetValue(column, row);
						// Value.Clone throws for Binary, Image and Sound values. The clone is
						// passed as data of a Text value, so the new cell stores its text form.
						Value cloned_value = (Value)orig_Value.Clone();
						this.AddValue(this.Columns[column], cloned_row, cloned_value, DataType.Text);

					}
				}
			}

			Database.Common.Model.IsDirty = b;
		}
		
		protected void CopyTo(ref GridValue grid)
		{			
			foreach (Column column in columns)
			{
				grid.Columns.Add(column.Clone());
			}

			foreach (Row row in this.rows)
			{
				grid.Rows.Add(row.Clone());
			}

			grid.node = node;
		}

		public override object Clone()
		{
			// Adding rows and values fires Inserted handlers that raise model notifications; the
			// IsDirty flag read here is written back so cloning leaves it unchanged.
			bool b = Database.Common.Model.IsDirty;
			GridValue grid = new GridValue(node);
			DataEntity entity = grid;
			base.CopyTo(ref entity);
			this.CopyTo(ref grid);
			Database.Common.Model.IsDirty = b;
			return grid;
		}
	}
}

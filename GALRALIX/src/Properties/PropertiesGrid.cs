/*
 * Shows one database grid value as a read-only table. Row 0 holds the column titles, and each data
 * row sits one row below. Repopulate clears the table, sizes it, creates the header and value
 * cells, then splits the client width evenly across the columns. Enter and Leave recolor the
 * selected non-header cells, so a selection is highlighted only while the grid has focus. Every
 * value cell shares one Copy menu item that copies the current selection to the clipboard.
 */
namespace GALRALIX.Properties
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using TarpanGrid;
	using GALRALIX.DatabaseModel;
	using Database = GALRALIX.DatabaseModel.Database;
	using Collections = GALRALIX.DatabaseModel.Collections;
	using Common = GALRALIX.Common;


	public class PropertiesGrid : Grid
	{
		// Attributes //
		private MenuItem copy = null;
		private System.ComponentModel.Container components = null;

		public PropertiesGrid()
		{
			this.SuspendLayout();

			AutoSizeMinHeight = 20;
			AutoSizeMinWidth = 20;
			AutoStretchColumnsToFitWidth = true;
			BackColor = Color.Silver;
			CellsContainerCursor = Cursors.Default;
			CellsContainerToolTipText = "";
			Cols = 0;
			CustomScrollArea = new Size(0, 0);
			CustomScrollPosition = new Point(0, 0);
			Dock = DockStyle.Fill;
			EnableMultiSelection = false;
			EnableRowColSpan = true;
			FixedCols = 1;
			FixedRows = 1;
			GridContextMenu = GridContextMenu.Grid;
			GridScrollPosition = new Point(0, 0);
			Location = new Point(0, 0);
			Name = "grid1";
			Redraw = true;
			Rows = 0;
			TabIndex = 0;
			ToolTipActive = true;
			Selection.SelectionMode = GridSelectionMode.Row;

			// This single item is added to every value cell's context menu by CreateCell.
			copy = new MenuItem("Copy", new EventHandler(SelectionCopy));

            Name = "ViewGrid";

			ResumeLayout(false);

			// Event
			Enter += new EventHandler(PropertiesGridEnter);
			Leave += new EventHandler(PropertiesGridLeave);
		}

		private void SelectionCopy(object sender, System.EventArgs e)
		{
			Selection.InvokeClipboardCopy();
		}


		#region Internal routines
		private void StretchColumnsToFitWidth()
		{
			int rawColWidth;
			int i;
			
			if(Cols > 0) 
			{
				// Integer division: a width of 205 over 4 columns gives 51 each, and the leftover
				// pixel stays unused.
				rawColWidth = CustomClientRectangle.Width / Cols;
				for(i = 0; i < Cols; ++i) {
					SetColWidth(i, rawColWidth);
				}
			}
			// Rows are then resized to fit their content, but never below AutoSizeMinHeight (20).
			for(i = 0; i < Rows; ++i)
				AutoSizeRow(i, AutoSizeMinHeight);
		}

		#region Cells & internal routines
		private Cell CreateCell(
			object ObjectArg,
			ICellModel m_CellEditor)
		{
			//create and return a new cell
			Cell cell = new Cell(ObjectArg, m_CellEditor);
			// The tooltip repeats the value's text so that trimmed text can still be read. A null
			// value gives an empty tooltip.
			cell.ToolTipText = (cell.Value != null ? cell.Value.ToString() : "");
			cell.EditableMode = EditableMode.None;
			cell.VisualProperties.StringFormat.Trimming = StringTrimming.EllipsisCharacter;
			cell.VisualProperties.TextAlignment = ContentAlignment.MiddleCenter;
			cell.VisualProperties.WordWrap = false;
			cell.FocusBackColor = Color.FromKnownColor(KnownColor.Highlight);
			cell.FocusForeColor = Color.White;
			cell.ContextMenuItems.Add(copy);
			return cell;
		}
		#endregion

		#region Refresh routines
		private void RefreshHeaders()
		{
			if(Rows > 0)
			{
				AutoSizeRow(0, 0);
				AutoSizeRow(0, 0);
			}
			StretchColumnsToFitWidth();
		}
		#endregion

		#region Focus & Coloring routines
		/// <summary>
		/// Header cells are skipped so they keep their fixed look. Other selected cells take their
		/// normal colors, hiding the selection while focus is elsewhere.
		/// </summary>
		private void PropertiesGridLeave(object sender, System.EventArgs e)
		{
			for(int i = 0; i < Selection.Count; ++i)
			{
				Object o = Selection[i];
				if(o is ColHeader == true ||
					o is CellHeader == true) continue;

				Selection[i].SelectionBackColor = Selection[i].BackColor;
				Selection[i].SelectionForeColor = Selection[i].ForeColor;

				Selection[i].FocusBackColor = Selection[i].BackColor;
				Selection[i].FocusForeColor = Selection[i].ForeColor;
			}
		}

		/// <summary>
		/// Mirrors the Leave handler: selected non-header cells get the system highlight with white
		/// text.
		/// </summary>
		private void PropertiesGridEnter(object sender, System.EventArgs e)
		{
			// the selected cells are colored
			for(int i = 0; i < Selection.Count; ++i)
			{
				Object o = Selection[i];
				if(o is ColHeader == true ||
					o is CellHeader == true) continue;

				Selection[i].SelectionBackColor = Color.FromKnownColor(KnownColor.Highlight);
				Selection[i].SelectionForeColor = Color.White;

				Selection[i].FocusBackColor = Color.FromKnownColor(KnownColor.Highlight);
				Selection[i].FocusForeColor = Color.White;
			}
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Public routines
		public void Repopulate(Database.GridValue grid)
		{
			// Clearing first means a null grid value leaves an empty table rather than stale
			// cells.
			this.Rows = 0;
			this.Cols = 0;
			if(grid == null) return;

			Cell cell = null;
			// cols
			Collections.ColumnsCollection cols = grid.Columns;

			// rows
			Collections.RowsCollection rows = grid.Rows;

			// One extra row holds the headers. For 3 data rows and 2 columns the table is 4 by 2.
			this.Redim(rows.Count + 1, cols.Count);

			Rows = rows.Count + 1;
			Cols = cols.Count;
			// With no columns there is nothing to show, so the header row is dropped too.
			if(Cols == 0)
			{
				this.Rows = 0;
				return;
			}

			// headers //
			for(int c = 0; c < cols.Count; ++c)
			{	
				Database.Column col = cols[c];
				cell = new ColHeader(col.Title);

				cell.EditableMode = EditableMode.None;
				cell.VisualProperties.StringFormat.Trimming = StringTrimming.EllipsisCharacter;
				cell.VisualProperties.WordWrap = false;
				// Selection and focus borders and colors match the normal ones, so headers do not
				// change look when selected.
				cell.SelectionBorder = cell.Border;
				cell.FocusBorder = cell.Border;
				cell.TextAlignment = ContentAlignment.MiddleCenter;

				cell.SelectionBackColor = cell.BackColor;
				cell.SelectionForeColor = cell.ForeColor;
				cell.FocusBackColor = cell.BackColor;

				this[0, c] = cell;
			}

			// values //
			for(int r = 0; r < rows.Count; ++r)
			{
				Collections.ValuesCollection vData = rows[r].Values;
				for(int c = 0; c < cols.Count; ++c)
				{
					// The cell model is chosen from the runtime type of each value's data.
					ICellModel editor = Utility.CreateCellModel(vData[c].Data.GetType(), null);
					cell = CreateCell(vData[c].Data, editor);
					// Tag keeps the source value object, so the cell can be traced back to the
					// model.
					cell.Tag = vData[c];
					// Data row r goes to table row r + 1, below the header.
					this[r + 1, c] = cell;
				}
			}

			StretchColumnsToFitWidth();
		}

		public void Repopulate()
		{
			Database.Node node = Common.Manager.SelectedNode;
			// The selected node's entity must be a grid value. A null entity casts to null and
			// simply clears the table.
			Repopulate((Database.GridValue)node.Property.DataEntity);
		}
		#endregion

		#region Selection routines
		private void SelectionValueChanged(object sender, System.EventArgs e)
		{
			if(Common.Manager.SelectedValue != null)
			{
				// Scans row by row, header row included, and focuses only the first cell whose
				// value equals the selected data.
				for(int r = 0; r < Rows; ++r)
				{
					for(int c = 0; c < Cols; ++c)
					{
						if(this[r, c].Value == Common.Manager.SelectedValue.Data)
						{
							this[r, c].Focus();
							this[r, c].Select = true;
							this.Focus();
							return;
						}
					}
				}
			}
		}
		#endregion
	}
}

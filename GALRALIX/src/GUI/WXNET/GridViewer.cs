/*
 * Displays, in a wx grid backed by a GridTable, the GridValue of whichever node is
 * Manager.SelectedNode at construction. Unless disabled, it adds a leading checkbox column tied to
 * each row's checked state in Data and keeps all other cells read-only. In that mode it also
 * publishes clicked values to Manager.SelectedValue and offers a context menu. Activate restores
 * this grid's node and value as the global selection. Copy puts the selected cells on the
 * clipboard, and Search delegates to a Search.Grid helper whose state is reset on each new search.
 */
using System.Diagnostics;
using System.Drawing;
using DS.Common;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.GUI.WXNET.Search;
using RennoVia.Controls;
using wx;
using Column = GALRALIX.DatabaseModel.Database.Column;
using GridValue = GALRALIX.DatabaseModel.Database.GridValue;

namespace GALRALIX.GUI.WXNET {
	public class GridViewer : wx.Grid, IViewer {
		/// <summary>
		/// When true the grid is read-only, with no checkbox column and no click or edit handlers.
		/// </summary>
		private bool disabled = false;

		public GridViewer(Window parent) : this(parent, false) {}

		public GridViewer(Window parent, bool disabled) : base(parent) {
			this.disabled = disabled;
			// An empty grid exists before Init, so the grid stays valid when Init returns early
			// with no data.
			CreateGrid(0, 0);
			this.Init();
			if (!this.disabled) {
				this.EVT_GRID_CELL_RIGHT_CLICK(new EventListener(OnContextMenu));
				this.EVT_GRID_CELL_LEFT_CLICK(new EventListener(OnSelectCell));
				this.EVT_GRID_CELL_CHANGE(new EventListener(OnCellValueChanged));
			}
			this.gridSearch = new GALRALIX.GUI.WXNET.Search.Grid(this);
			GALRALIX.Common.Manager.NewSearch += new GuiEventHandler(Manager_NewSearch);
		}

		public string GetValue(int row, int col)
		{
			return gridTable.GetValue(row, col);
		}

	    /// <summary>
	    /// Captured from Manager.SelectedNode in Init; later changes to the global selection do not
	    /// change it.
	    /// </summary>
	    private Node node = null;
		public DatabaseModel.Database.Node Node {
			get {
				return node;
			}
		}

		private GridTable gridTable = null;

		#region Manager SelectedValue

		public void Select(int row, int col) {
			if (gridTable.CanGetValueAs(row, col, "BinaryValue")) {
				wx.BinaryValue value = (wx.BinaryValue)gridTable.GetValueAsCustom(row, col, "BinaryValue");
				Manager.SelectedValue = (Value)value.Data;
				this.SelectBlock(row, col, row, col, false);
			}
		}

		public void SelectValue(Value val) {
			int row = 0, col = 0;
			if (gridTable.FindValue(val, ref row, ref col)) {
				this.SelectBlock(row, col, row, col, false);
				GridCellCoords coord = new GridCellCoords(row, col);
				// A zero bottom edge for the cell's rectangle is taken as off screen, and the grid
				// then scrolls by the row index.
				if (this.BlockToDeviceRect(coord, coord).Bottom == 0) {
					this.ScrollLines(row);
				}
			}
		}

		#endregion

		private void OnCellValueChanged(object sender, Event e) {
			GridEvent gridEvent = (GridEvent)e;
			DatabaseModel.Database.Row row = DataGrid.Rows[gridEvent.Row];

			// The new state is computed from Data, not from the cell text, so each change simply
			// flips the row's checked flag.
			bool state = !Data.GetRowChecked(row);
			Data.SetRowsState(row, state);
		}

		private void OnSelectCell(object sender, Event e) {
			GridEvent gridEvent = (GridEvent)e;
			if (gridTable.CanGetValueAs(gridEvent.Row, gridEvent.Col, "BinaryValue")) {
				wx.BinaryValue value = (wx.BinaryValue)this.Table.GetValueAsCustom(gridEvent.Row, gridEvent.Col, "BinaryValue");
				Manager.SelectedValue = (Value)value.Data;
			}
			e.Skip();
		}

		private void OnContextMenu(object sender, Event e) {
			
			// Selecting first makes Manager.SelectedValue match the right-clicked cell before the
			// menu opens.
			OnSelectCell(sender, e);

			GridEvent gridEvent = (GridEvent)e;
			Menu menu = new Menu("");
			MenuItem addBookmark = new MenuItem(menu, 10, "&Add bookmark");
			menu.Append(addBookmark);
			MenuItem copy = new MenuItem(menu, 8, "&Copy");
			menu.Append(copy);

			Point pp = gridEvent.Position;

			this.PopupMenu(menu, pp);

		}

		protected virtual GALRALIX.DatabaseModel.Database.GridValue DataGrid {
			get 
			{
				DatabaseModel.Database.GridValue data = (GridValue) node.DataEntity;
				return data;
			}
		}

		#region Initialization
		protected virtual void Init() 
		{

			this.node = Manager.SelectedNode;

			this.ClearGrid();
			DatabaseModel.Database.GridValue data = this.DataGrid;
            
			if (data == null) {
				return;
			}
			int totalRows = data.Rows.Count;
			int totalColumns = this.disabled ? data.Columns.Count : data.Columns.Count + 1;
            this.gridTable = new GridTable(totalRows, totalColumns);
			
			int columnOffset = this.disabled ? 0 : 1;

			// Column 0 gets a blank label; in disabled mode the loop below overwrites it with the
			// first column's title.
			gridTable.SetColLabelValue(0, "");
            
			// Example: three data columns in a grid that is not disabled give four grid columns.
			// Grid column j shows data column j - 1, and column 0 is the checkbox.
			for (int i = columnOffset; i < totalColumns; i++) {
				DatabaseModel.Database.Column column = data.Columns[i - columnOffset];
				gridTable.SetColLabelValue(i, column.Title);

			}
			
			for (int i = 0; i < totalRows; i++) {
				gridTable.SetRowLabelValue(i, "");

				DatabaseModel.Database.Value value = null;
				for (int j = columnOffset; j < totalColumns; j++) {
					value = data.Rows[i][j - columnOffset];
					string tmp = value.Link;
					wx.Object wxValue = new wx.BinaryValue(tmp, value);
					gridTable.SetValueAsCustom(i, j, "BinaryValue", wxValue);
				}
			}

			// Passing true hands ownership of gridTable to the grid.
			this.SetTable(gridTable, true);

			if (this.disabled) {
				this.Editable = false;
			}
			else {
					for (int i = 0; i < totalRows; i++) {
						// Each row starts at "0" and becomes "1" only when Data reports it
						// checked; the bool renderer and editor draw and toggle that text.
						gridTable.SetValue(i, 0, "0");
						
						this.SetCellRenderer(i, 0, new GridCellBoolRenderer());
						GridCellBoolEditor editor = new GridCellBoolEditor();
						this.SetCellEditor(i, 0, new GridCellBoolEditor());
					
					
						if (Data.GetRowChecked(this.DataGrid.Rows[i])) {
							gridTable.SetValue(i, 0, "1");
						}
						for (int j = 1; j < totalColumns; j++) {
							this.SetReadOnly(i, j, true);
						}

					}
			}
			
			this.AutoSize();
			Show(true);
		}
		#endregion

		public void Deactivate() {
			this.Show(false);
		}

		public void Activate() {
			// Re-publishes this grid's node, then reselects the current global value if it lies in
			// this grid.
			Manager.SelectedNode = node;
			SelectValue(Manager.SelectedValue);
			this.ForceRefresh();
			this.Show(true);
		}

		/// <summary>
		/// Search for a text
		/// </summary>
		/// <param name="text"></param>
		public void Search(string text) {
			Trace.WriteLine("Grid.Manager_SearchText");
			if (Manager.SelectedValue != null && Manager.SelectedNode.DataEntity is GridValue) {
				// Hex searches report a failed result at once without scanning the grid.
				if (Manager.SearchParameters.TypeData == TypeData.Hex) {
					Manager.SearchParameters.SearchResult = new SearchResult(false);
					return;
				}
				gridSearch.MatchCase = Manager.SearchParameters.MatchCase;
				gridSearch.TypeSearch = Manager.SearchParameters.TypeSearch;
				gridSearch.MatchWholeWord = Manager.SearchParameters.MatchWholeWord;
				gridSearch.SearchUp = Manager.SearchParameters.SearchUP;
				Manager.SearchGrid = true;
				Manager.SearchParameters.SearchResult = gridSearch.Search(text);
				SearchResult result = Manager.SearchParameters.SearchResult;
				Trace.WriteLine("SearchResult:\n");
				Trace.WriteLine("parameters ");
				if (result.SearchParameters != null && result.SearchParameters.Length >= 2) {
					Trace.WriteLine(result.SearchParameters[0] + " " + result.SearchParameters[1]);
				}
				Trace.WriteLine("position " + result.SearchPosition);
				Manager.SearchParameters.SearchView = Views.Grid;
			}
		}

		#region Search

		/// <summary>
		/// Convert a selection of cells into a string
		/// </summary>
		private string SelectionToText() {
			
			// Concatenates the selected cells row by row with no separator: a row 0 of "a", "b"
			// and a row 1 of "c", all selected, give "abc".
			string text = string.Empty;
			for (int i = 0; i < this.Rows; i++) {
				for (int k = 0; k < this.Cols; k++) {
					if (this.IsInSelection(i, k)) {
						text += GetValue(i, k);
					}
				}
			}
			return text;
		}

		#endregion

		#region Copy
		/// <summary>
		/// Copy text
		/// </summary>
		public void Copy() {

			// Nothing is copied if the clipboard cannot be opened; when it does open, it is closed
			// again right after the text is added.
			if (CTheClipboard.TheClipboard.Open()) {
				CTheClipboard.TheClipboard.AddData(new TextDataObject(SelectionToText()));
				CTheClipboard.TheClipboard.Close();
			}
		}
		#endregion
		
		private GALRALIX.GUI.WXNET.Search.Grid gridSearch = null;

		private void Manager_NewSearch() {
			this.gridSearch.newSearch = true;
		}
		
	}
}

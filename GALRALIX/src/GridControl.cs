/*
 * Shows a selected GridValue node as a read-only grid: row 0 holds column titles, column 0 row
 * headers, column 1 a check box per row, and each data value sits at column index plus 2.
 * Repopulate builds every cell and stores the source Value in each cell's Tag, which Select, the
 * context-menu checks and the post-sort handler all read back. All cells share one set of context
 * menu items, created in Initialize. The check-box cells write their state back to the data layer
 * and notify the manager with the grid's current node. Sorting skips the header row and uses a
 * comparer that tries dates, then integers, then text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Database;

using TarpanGrid;

using Common = GALRALIX.Common;
using DatabaseModel = GALRALIX.DatabaseModel;

namespace GALRALIX
{	
	public class GridControl : Grid 
	{		
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Fixed width in pixels that StretchColumnsToFitWidth gives column 0 before sharing the
		/// rest among the other columns.
		/// </summary>
		private int firstColumnWidth = 30;
        
        /// <summary>
        /// These menu items are created once and added to every cell's context menu, so enabling or
        /// disabling one affects all cells.
        /// </summary>
        private MenuItem copy         = null;
        private MenuItem to_bookmark  = null;

        private MenuItem devider1     = null;
        private MenuItem devider2     = null;
        
        private MenuItem fit_grid     = null;

        /// <summary>
        /// Set by Repopulate, including to null, and read by ModelCheckBoxCell through CurrentNode
        /// when it reports a check change.
        /// </summary>
        private Node currentNode = null;


		public GridControl() : base()
		{
			// Initialize must run first: it creates the shared menu items that
			// UpdateCellProperties adds to every cell.
			Initialize();
			HookToManager();
		}

		private void Initialize()
		{
			this.SuspendLayout();

			this.AutoSizeMinHeight = 20;
            this.AutoSizeMinWidth = 20;
			this.BackColor = System.Drawing.Color.Silver;
			this.CellsContainerCursor = System.Windows.Forms.Cursors.Default;
			this.CellsContainerToolTipText = "";
			// The grid starts with no rows or columns; Repopulate sizes it for each node.
			this.Cols = 0;
			this.CustomScrollArea = new System.Drawing.Size(0, 0);
			this.CustomScrollPosition = new System.Drawing.Point(0, 0);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.EnableMultiSelection = false;
			this.EnableRowColSpan = true;
			this.FixedCols = 0;
			this.FixedRows = 0;
			this.GridContextMenu = TarpanGrid.GridContextMenu.Auto;
			this.GridScrollPosition = new System.Drawing.Point(0, 0);
			this.Location = new System.Drawing.Point(0, 0);
			this.Redraw = true;        
			this.Rows = 0;
			this.TabIndex = 0;
			this.ToolTipActive = true;
            this.Selection.SelectionMode = GridSelectionMode.MultipleSelection;
            
            copy           = new MenuItem("Copy", new System.EventHandler(this.SelectedCopy));
            devider1       = new MenuItem("-", new System.EventHandler(this.OnDeviderMenuItemClick));
            devider2       = new MenuItem("-", new System.EventHandler(this.OnDeviderMenuItemClick));
            to_bookmark    = new MenuItem("Add to Bookmarks", new System.EventHandler(this.OnToBookmarksMenuItemClick));            
            fit_grid       = new MenuItem("Fit Grid", new System.EventHandler(this.OnFitGridMenuItemClick));
           
			this.ResumeLayout(false);

			this.Enter   += new EventHandler(GridControlEnter);
			this.Leave   += new EventHandler(GridControlLeave);
            this.Sorted  += new Grid.SortedEventHandler(GridControlSorted);
		}

        /// <summary>
        /// Runs after a sort. For each RTF cell it reloads the RichTextBox contents from the Value
        /// kept in the cell's Tag, and it brings every hosted control to the front. This depends on
        /// Repopulate having set Tag on those cells.
        /// </summary>
        private void GridControlSorted()
        {
            for (int r = 0; r < this.Rows; r++)
            {
                for (int c = 0; c < this.Cols; c++)
                {
                    if (this[r, c] is CellControl)
                    {
                        CellControl cell = this[r, c] as CellControl;                        
                        if (cell.InnerControl is RichTextBox && cell.Tag is Value)
                        {
                            (cell.InnerControl as RichTextBox).Rtf = (cell.Tag as Value).Data as string;
                        }
                        cell.BringToFront();
                    }
                    
                }
            }            
        }        
    
        private void SelectedCopy(object sender, System.EventArgs e)
        {
            Selection.InvokeClipboardCopy();
        }



        #region ContextMenu

        private void OnToBookmarksMenuItemClick(object sender, System.EventArgs e)
        {
            // Clears any pending bookmark before opening the dialog, so the dialog starts without
            // a preset entry.
            Common.BookmarkManager.Bookmark = null;
            Common.BookmarkManager.OnShowBookmarkDialog();
        }
        
        /// <summary>
        /// Shared by both separator items, which need a handler when they are constructed.
        /// </summary>
        private void OnDeviderMenuItemClick(object sender, System.EventArgs e)
        {
            
        }

        private void OnFitGridMenuItemClick(object sender, System.EventArgs e)
        {
            this.StretchColumnsToFitWidth();
        }

        #endregion
        
        /// <summary>
        /// The cell is held as a base Cell so that it can go to UpdateCellProperties by ref, and is
        /// then cast back to its real type.
        /// </summary>
        private TarpanGrid.CellLink CreateCellLink(object ObjectArg, TarpanGrid.ICellModel m_CellEditor)
		{           
			TarpanGrid.Cell cell = new TarpanGrid.CellLink (ObjectArg);
            this.UpdateCellProperties(ref cell);
            return (TarpanGrid.CellLink)cell;
		}

		private TarpanGrid.Cell CreateCell(object ObjectArg, TarpanGrid.ICellModel m_CellEditor)
		{			
			TarpanGrid.Cell cell = new TarpanGrid.Cell (ObjectArg);
			this.UpdateCellProperties(ref cell);            
            return cell;
		}

        /// <summary>
        /// Measures the box's plain text with a 12-point font, or a 24-point font when the RTF
        /// contains an embedded object group. RTF cells use the result as their minimum width and
        /// height.
        /// </summary>
        private Size GetSize(RichTextBox rtfbuf)
        {
            string strText = rtfbuf.Text;

            int size = 12;
            if((null != rtfbuf) && rtfbuf.Rtf != null && rtfbuf.Rtf.IndexOf("{\\object") != -1)
                size *= 2;

            using (System.Drawing.Graphics g = this.CreateGraphics())
            using (Font fnt = new Font("Arial CYR", size))
            {
                return g.MeasureString(strText, fnt).ToSize();
            }
        }

        /// <summary>
        /// Builds a borderless, read-only RichTextBox with no scroll bars, then wraps it in a
        /// CellControl with the common cell settings and menu. The caller sets the RTF text and Tag
        /// afterwards.
        /// </summary>
        private CellControl CreateRTFCell()
        {
            RichTextBox rtfbuf = new RichTextBox();
            rtfbuf.BorderStyle = System.Windows.Forms.BorderStyle.None;
            rtfbuf.Cursor = Cursors.Arrow;            
            rtfbuf.ReadOnly = true;
            rtfbuf.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;            
                      
			TarpanGrid.Cell cell = new TarpanGrid.CellControl(rtfbuf);
			this.UpdateCellProperties(ref cell);
            ((CellControl)cell).SetMenu();
            rtfbuf.Invalidate();
            
            return  (CellControl)cell;
        }
        
        private void UpdateCellProperties(ref TarpanGrid.Cell cell)
        {
            // The tooltip shows the value's text, or an empty string when the value is null.
            cell.ToolTipText = cell.Value != null ? cell.Value.ToString() : "";
			
			cell.EditableMode = TarpanGrid.EditableMode.None;
            cell.VisualProperties.StringFormat.Trimming = StringTrimming.None;
            cell.VisualProperties.TextAlignment = ContentAlignment.BottomRight;
            cell.VisualProperties.WordWrap = true;            
            cell.FocusBackColor = Color.FromKnownColor(KnownColor.Highlight);
            cell.FocusForeColor = Color.White;            
            // Every cell's value change is forwarded to the public CellChanged event.
            cell.ValueChanged += new System.EventHandler(this.GridControlValueChanged);

            cell.ContextMenuItems.Add(copy);
            cell.ContextMenuItems.Add(devider1);
            cell.ContextMenuItems.Add(to_bookmark);
            cell.ContextMenuItems.Add(devider2);
            cell.ContextMenuItems.Add(fit_grid);

            // Item states are set each time the menu opens, because the items are shared between
            // cells.
            cell.ContextMenuPopUp += new EventHandler(cell_ContextMenuPopUp);
                
        }

        #region ContecxtMenu
        /// <summary>
        /// Проверяет возможность добавить текущий текст в Bookmarks
        /// </summary>
        public bool CheckEnableBookmark()
        {
            // Returns true unless the first selected cell holds a Value of type Mask or Link. A
            // cell without a Value tag, or no cell at all, also gives true.
            bool enabled = true;

            Cell cell = this.Selection[0];

            if (cell != null && cell.Tag != null && cell.Tag is Value)
            {
                Value value = (Value)cell.Tag;
                enabled = false;
                if (DataType.Mask   != value.Type && DataType.Link != value.Type)
                {
                    enabled = true;
                }
            }

            return enabled;

        }

        /// <summary>
        /// Uses the first selected cell rather than the sender. For a non-link Value cell, every
        /// item is enabled unless its type is Mask. For a link cell, only "Fit Grid" stays enabled;
        /// it is matched by its text, so renaming the item in Initialize would break this. Cells
        /// without a Value tag leave the items as they were.
        /// </summary>
        private void cell_ContextMenuPopUp(object sender, EventArgs args)
        {
            Cell cell = this.Selection[0];

            if (cell != null && cell.Tag != null && cell.Tag is Value)
            {
                bool enabled = false;
                if (!(cell is CellLink))
                {
                    Value value = (Value)cell.Tag;

                    if (DataType.Mask != value.Type)
                    {
                        enabled = true;
                    }

                    foreach (MenuItem item in cell.ContextMenuItems)
                    {
                        item.Enabled = enabled;
                    }
                }
                else
                {
                    foreach (MenuItem item in cell.ContextMenuItems)
                    {
                        item.Enabled = false;
                        if (item.Text == "Fit Grid")
                        {
                            item.Enabled = true;
                        }
                    }
                }
            }
        }
        #endregion
        
        private void GridControlValueChanged(object sender, System.EventArgs e)
		{
			OnCellChanged(sender as Cell);
		}
       
		/// <summary>
		/// Example: with a client width of 630 and 6 columns, column 0 gets 30 and each of the
		/// other 5 gets (630 - 30) / 5 = 120. Rows and then columns are auto-sized afterwards with
		/// minimums of 20, which can change these widths again.
		/// </summary>
		private void StretchColumnsToFitWidth()
		{
            if (this.Cols > 0)
            {
                SetColWidth(0, this.firstColumnWidth);            
                                
                // Set the new widths
                int newColWidth = (this.CustomClientRectangle.Width - this.firstColumnWidth) / (this.Cols - 1);
                for(int col = 1; col < this.Cols; col++)
                    SetColWidth(col, newColWidth);
            }
            for(int row = 0; row < this.Rows; row++)
                AutoSizeRow(row, this.AutoSizeMinHeight);
			for(int col = 0; col < this.Cols; col++)
				AutoSizeColumn(col, this.AutoSizeMinWidth);
		}
        
		/// <summary>
		/// When the grid loses focus, selected cells take their normal colors so that they no
		/// longer look highlighted. Header cells keep their own styling.
		/// </summary>
		private void GridControlLeave(object sender, System.EventArgs e)
		{			
			for (int i=0; i<this.Selection.Count; i++)
			{
                if (!(this.Selection[i] is ColHeader) && !(this.Selection[i] is CellHeader)) 
				{
					this.Selection[i].SelectionBackColor = this.Selection[i].BackColor;
					this.Selection[i].SelectionForeColor = this.Selection[i].ForeColor;			
					this.Selection[i].FocusBackColor     = this.Selection[i].BackColor;
					this.Selection[i].FocusForeColor     = this.Selection[i].ForeColor;
				}				
			}
		}

		/// <summary>
		/// Restores the highlight colors when focus returns, undoing GridControlLeave.
		/// </summary>
		private void GridControlEnter(object sender, System.EventArgs e)
		{			
			for (int i=0; i<this.Selection.Count; i++)
			{
                if (!(this.Selection[i] is ColHeader) && !(this.Selection[i] is CellHeader))
				{
					this.Selection[i].SelectionBackColor = Color.FromKnownColor(KnownColor.Highlight);
					this.Selection[i].SelectionForeColor = Color.White; 
					this.Selection[i].FocusBackColor     = Color.FromKnownColor(KnownColor.Highlight);
					this.Selection[i].FocusForeColor     = Color.White; 
				}				
			}
		}

        #region *** Manager ***

        private void UnhookFromManager()
		{	
			// A new delegate with the same target and method equals the one that was added, so
			// this removal works.
			Common.Manager.NodeCheckChanged -= new  GALRALIX.CheckChangedDelegate(NodeCheckChanged);

		}

		private void HookToManager()
		{           
            Common.Manager.NodeCheckChanged += new GALRALIX.CheckChangedDelegate(NodeCheckChanged);		
        }

        /// <summary>
        /// Rebuilds only when the selected node holds a GridValue; other node types leave the grid
        /// unchanged.
        /// </summary>
        private void NodeCheckChanged()
        {
            if (Common.Manager.SelectedNode != null)        
                if (Common.Manager.SelectedNode.DataEntity is GridValue)                
                    this.Repopulate();
                
        }

        private void model_DatabaseCleared()
		{			
		}

        #endregion

        protected override void Dispose( bool disposing )
		{
			// The grid unsubscribes even when disposing is false, so the manager no longer calls
			// back into a finalized grid.
			UnhookFromManager();
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// node.DataEntity must be a GridValue, or the casts below throw. A null node empties the
        /// grid. Example: 3 rows and 4 columns give a grid of 4 rows by 6 columns: row 0 is
        /// headers, column 0 row headers, column 1 check boxes and columns 2 to 5 data.
        /// </summary>
        public void Repopulate(Node node)
		{
            currentNode = node;
            int psizes = this.Rows - 1;

            if (node == null)
            {
                if (psizes > 0)        
                {
                    RemoveRow(0, psizes - 1);
                    this.Invalidate();
                }

                this.Rows = 0;            
                this.Cols = 0;

                return;
            }

            // Both counts are reset before Redim so that no cells from the previous node remain.
            this.Rows = 0;            
			this.Cols = 0;
			
			TarpanGrid.Cell cell = null;

            ColumnsCollection columns = ((GALRALIX.DatabaseModel.Database.GridValue)node.DataEntity).Columns;
			RowsCollection rows = ((GALRALIX.DatabaseModel.Database.GridValue)node.DataEntity).Rows;

			// Redim the dataset to the same size
			this.Redim(rows.Count + 1, columns.Count);
			this.Rows = rows.Count + 1;			
			this.Cols = columns.Count;

            // A GridValue with no columns gives an empty grid, although currentNode is still set.
            if (this.Cols == 0)
            {
                this.Rows = 0;
                return;
            }

            // Adds the row-header and check-box columns to the left of the data columns.
            this.Cols = this.Cols + 2;
			
			// Panel
			cell = new Cell("");
			cell.EditableMode = EditableMode.None;
			cell.VisualProperties.StringFormat.Trimming = System.Drawing.StringTrimming.EllipsisWord;
			cell.VisualProperties.WordWrap = false;
			cell.SelectionBorder = cell.Border;
			cell.FocusBorder = cell.Border;
			cell.TextAlignment = ContentAlignment.MiddleCenter;
			cell.BackColor              = Color.Gray;
			cell.SelectionBackColor     = cell.BackColor;
            cell.SelectionForeColor     = cell.ForeColor;
			cell.FocusBackColor         = cell.BackColor;
			this[0, 0] = cell;

            cell = new ColHeader("");
            cell.EditableMode = TarpanGrid.EditableMode.None;
            cell.VisualProperties.StringFormat.Trimming = StringTrimming.EllipsisWord;
            cell.VisualProperties.WordWrap = false;
            cell.SelectionBorder = cell.Border;
            cell.FocusBorder = cell.Border;
            cell.TextAlignment = ContentAlignment.MiddleCenter;
            cell.SelectionBackColor = cell.BackColor;
            cell.SelectionForeColor = cell.ForeColor;
            cell.FocusBackColor = cell.BackColor;
            // A blank header sits above the check-box column.
            this[0, 1] = cell;
			
			// Полоса с названием колонок
			for (int i=0; i<columns.Count; i++)
			{
				DatabaseModel.Database.Column col = columns[i];
				
				cell = new ColHeader(col.Title);                
				cell.EditableMode = TarpanGrid.EditableMode.None;
				cell.VisualProperties.StringFormat.Trimming = StringTrimming.EllipsisWord;
				cell.VisualProperties.WordWrap = false;
				cell.SelectionBorder = cell.Border;
				cell.FocusBorder = cell.Border;
				cell.TextAlignment = ContentAlignment.MiddleCenter;
                cell.SelectionBackColor = cell.BackColor;
                cell.SelectionForeColor = cell.ForeColor;
                cell.FocusBackColor = cell.BackColor;
				this[0, i + 2] = cell;

			}

            
            
			for (int i=0; i<rows.Count; i++)
			{
                // Each check box starts from the row's stored checked state and writes changes
                // back through ModelCheckBoxCell.
                cell = new ModelCheckBoxCell(rows[i]);
                cell.EditableMode = EditableMode.None;
                cell.VisualProperties.StringFormat.Trimming = StringTrimming.EllipsisWord;
                cell.VisualProperties.WordWrap = false;
                cell.SelectionBorder = cell.Border;
                cell.FocusBorder = cell.Border;
                cell.TextAlignment = ContentAlignment.MiddleCenter;
                cell.SelectionBackColor = cell.BackColor;
                cell.SelectionForeColor = cell.ForeColor;
                cell.FocusBackColor = SystemColors.Highlight;                
                ((ModelCheckBoxCell)cell).ImageAlignment = ContentAlignment.TopCenter;                
                this[i + 1, 1] = cell;

                cell = new CellHeader();
                cell.EditableMode = TarpanGrid.EditableMode.None;
                cell.VisualProperties.StringFormat.Trimming = StringTrimming.EllipsisWord;
                cell.VisualProperties.WordWrap = false;
                cell.SelectionBorder = cell.Border;
                cell.FocusBorder = cell.Border;
                cell.TextAlignment = ContentAlignment.MiddleCenter;
                cell.SelectionBackColor = cell.BackColor;
                cell.SelectionForeColor = cell.ForeColor;
                cell.FocusBackColor = cell.BackColor;
                this[i + 1, 0] = cell;

				ValuesCollection vals = rows[i].Values;

                for (int j = 0; j < columns.Count; j++)
                {
                    // Any exception while building a value's cell, for example a null Data making
                    // GetType throw, is replaced by a plain "Incorrect data" cell.
                    try
                    {
                        Value val = vals[j];
                        // The Value is told which node it belongs to before its cell is built.
                        val.Node = node;
                        object v = val.Data;
                        Type tp = v.GetType();
                        ICellModel cell_model = Utility.CreateCellModel(tp, null);
                        if (val.Type == DataType.Link)
                        {
                            // Link values show a fixed label instead of their data; clicking
                            // raises CellLinkClicked.
                            cell = CreateCellLink("Data >>", cell_model);
                            cell.Click += new EventHandler(CellLink_Click);
                            this[i + 1, j + 2] = cell;
                        }
                        else if (val.Type == DataType.RTF)
                        {
                            CellControl cell_cntrl = CreateRTFCell();
                            this[i + 1, j + 2] = cell_cntrl;
                            cell = cell_cntrl;
                            (cell_cntrl.InnerControl as RichTextBox).Rtf = val.Data as string;
                            Size size = GetSize(cell_cntrl.InnerControl as RichTextBox);
                            cell_cntrl.MinHeight = size.Height;
                            cell_cntrl.MinWidth = size.Width;                       
                            cell_cntrl.Tag = val;  
                            cell_cntrl.BringToFront();
                        }
                        else
                        {
                            cell = CreateCell(val.Data, cell_model);
                            this[i + 1, j + 2] = cell;
                        }
                    }
                    catch (Exception)
                    {
                        string str = "Incorrect data";
                        ICellModel cell_model = Utility.CreateCellModel(str.GetType(), null);
                        cell = CreateCell(str, cell_model);
                        this[i + 1, j + 2] = cell;
                    }
                    // Every data cell keeps its source Value in Tag, including the fallback cell,
                    // which Select, the menu checks and GridControlSorted rely on.
                    cell.Tag = vals[j];                    
                    cell.TextAlignment = ContentAlignment.TopLeft;
                }
			}
            
            this.StretchColumnsToFitWidth();
        }
        
        /// <summary>
        /// Shows whatever node the manager has selected; a null selection empties the grid.
        /// </summary>
        public void Repopulate() 
        {
            Node node = Common.Manager.SelectedNode;
            this.Repopulate(node);
        }

        public Node CurrentNode 
        { 
            get{return currentNode;}
        }
		
        /// <summary>
        /// Binary types are skipped. The search runs row by row and stops at the first match. A
        /// cell matches when its Tag equals the value and it is not already selected, or when it is
        /// an RTF cell whose visible text equals the value's string data. The match is focused and
        /// selected, and then the grid is focused.
        /// </summary>
        public void Select(Value val)
        {            
            if (val != null && !Common.Model.IsBinaryType(val.Type))
            {
                for (int r = 0; r < this.Rows; r++)
                {
                    for (int c = 0; c < this.Cols; c++)
                    {
                        if (val.Equals((Value)this[r, c].Tag) && !this[r, c].Select)
                        {
                            this[r, c].Focus();
                            this[r, c].Select = true;
                            this.Focus();
                            return;
                        }
                        if (this[r, c] is CellControl && val.Data is string)
                        {
                            CellControl cell = this[r, c] as CellControl;
                            if (cell.InnerControl is RichTextBox && cell.Tag is Value && cell.InnerControl.Text == (val.Data as string))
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
        }

        #region *** CellChanged event ***

        public event CellChangedEvent CellChanged;

        /// <summary>
        /// Each cell's ValueChanged is routed here; the sender is cast with "as", so a sender that
        /// is not a Cell is passed on as null.
        /// </summary>
        protected virtual void OnCellChanged(Cell cell)
        {
            if (CellChanged != null)
                CellChanged(cell);
        }

        #endregion

        public event CellLinkClickedEventHandler CellLinkClicked;

        private void OnCellLinkClicked(CellLink cell)
        {
            if (CellLinkClicked != null)
                CellLinkClicked(cell);
        }

        private void CellLink_Click(object sender, System.EventArgs e)
        {
            OnCellLinkClicked((CellLink)sender);
        }

        /// <summary>
        /// With no comparer given, GridControlCellComparer is used. The start row is moved down by
        /// one, so a sort that starts at row 0 leaves header row 0 in place.
        /// </summary>
        public override void SortRangeRows(int p_StartRow, int p_StartCol, int p_EndRow, int p_EndCol, int p_AbsoluteColKeys, bool p_bAsc, System.Collections.IComparer p_CellComparer) 
        {
            if (p_CellComparer == null)
            {
                p_CellComparer = new GridControlCellComparer();
            }

            base.SortRangeRows(p_StartRow + 1, p_StartCol, p_EndRow, p_EndCol, p_AbsoluteColKeys, p_bAsc, p_CellComparer);
        }

    }

    public class GridControlCellComparer : CellComparer
    {
        public GridControlCellComparer()
            : base()
        {
        }
        
        /// <summary>
        /// Nulls come before non-null values. If either argument is IComparable it decides the
        /// order, with the sign reversed when only y is. Otherwise both are treated as cells and
        /// their values are tried as dates, then integers, then text, each step falling through
        /// when parsing fails. Example: "2" and "10" fail as dates but parse as integers, so the
        /// base comparer gets 2 and 10 rather than the strings.
        /// </summary>
        public override int Compare(object x, object y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            if (x is IComparable)
            {
                return ((IComparable)x).CompareTo(y);
            }
            if (y is IComparable)
            {
                return -1 * ((IComparable)y).CompareTo(x);
            }

            object xval = ((Cell)x).Value;
            object yval = ((Cell)y).Value;

            if (xval == null && yval == null)
            {
                return 0;
            }
            if (xval == null)
            {
                return -1;
            }
            if (yval == null)
            {
                return 1;
            }

            try
            {
                DateTime date1 = Convert.ToDateTime(xval.ToString());
                DateTime date2 = Convert.ToDateTime(yval.ToString());

                // Only the sign of the tick difference is returned, so results are always -1, 0 or
                // 1.
                long diff = date1.Ticks - date2.Ticks;

                return Math.Sign(diff);
            }
            catch
            {
                try
                {
                    int i1 = Convert.ToInt32(xval.ToString());
                    int i2 = Convert.ToInt32(yval.ToString());
                    return base.Compare(i1, i2);
                }
                catch
                {
                    try
                    {
                        string s1 = xval.ToString();
                        string s2 = yval.ToString();
                        return base.Compare(s1, s2);
                    }
                    catch
                    {
                        return base.Compare(x, y);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Check-box cell bound to one model row. It must sit in a GridControl, because both handlers
    /// cast Grid to that type to get CurrentNode.
    /// </summary>
    public class ModelCheckBoxCell : CellCheckBox
    {
        private Row row;

        public ModelCheckBoxCell(Row row) : base(Common.Data.GetRowChecked(row))
        {
            this.row = row;
        }

        public override void InvokeClick()
        {
            // The base handler runs first, so Checked already holds the state after the click when
            // it is written back and reported.
            base.InvokeClick();
            Common.Data.SetRowsState(row, this.Checked);
            Common.Manager.ModelRowCheckChanged(((GridControl)this.Grid).CurrentNode);
        }
        
        public override void InvokeKeyPress(KeyPressEventArgs e) 
        {
            base.InvokeKeyPress(e);
            Common.Data.SetRowsState(row, this.Checked);
            Common.Manager.ModelRowCheckChanged(((GridControl)this.Grid).CurrentNode);
        }                               
    }
}

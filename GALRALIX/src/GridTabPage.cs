/*
 * Hosts a grid in a dockable document page and shows the GridValue attached to the node selected
 * in Common.Manager. Manager events drive the page. A node change shows or hides it and refills
 * the grid. A value change moves the grid selection. A search request runs the grid search and
 * stores the result in the shared SearchParameters. A copy request copies the grid selection.
 * Selections the user makes in the grid flow the other way, into Common.Manager.SelectedValue.
 * HookToManager also hooks the model, and UnhookFromManager mirrors it, so the two sets of
 * subscriptions are always attached and detached together.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Database;
using TarpanGrid;

namespace GALRALIX
{
	public class GridTabPage : TabViewPage
	{
		private MenuItem menuItemAddBookmark;
		/// <summary>
		/// Starts with zero rows and columns; its content only appears once Repopulate is called.
		/// </summary>
		public GridControl dataGrid = new GridControl ();
		/// <summary>
		/// ParameterConstructor
		/// </summary>
		public GridTabPage()
		{
			Initialization();
		}
		/// <summary>
		/// Application Initialization
		/// </summary>
		private void Initialization()
		{
			this.menuItemAddBookmark = new MenuItem();

			this.menuItemAddBookmark.Text = "Add to Bookmark";
			this.menuItemAddBookmark.Index = 2;
			this.menuItemAddBookmark.Click += new System.EventHandler(this.menuItemAddBookmark_Click);

			// 
			// dataGrid
			// 
			this.dataGrid.AutoSizeMinHeight = 20;
			this.dataGrid.AutoSizeMinWidth = 20;
			this.dataGrid.BackColor = System.Drawing.SystemColors.Control;
			this.dataGrid.CellsContainerCursor = System.Windows.Forms.Cursors.Default;
			this.dataGrid.CellsContainerToolTipText = "";
			this.dataGrid.Cols = 0;
			this.dataGrid.CustomScrollArea = new System.Drawing.Size(0, 0);
			this.dataGrid.CustomScrollPosition = new System.Drawing.Point(0, 0);
			this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid.FixedCols = 0;
			this.dataGrid.FixedRows = 0;
			this.dataGrid.GridScrollPosition = new System.Drawing.Point(0, 0);
			this.dataGrid.Name = "grid";
			this.dataGrid.Rows = 0;
			this.dataGrid.Size = new System.Drawing.Size(592, 491);
			this.dataGrid.TabIndex = 0;
			this.dataGrid.ToolTipActive = true;
			// The grid's selection and link clicks are the only routes by which the user's choices
			// in the grid reach the manager.
			this.dataGrid.Selection.SelectionChange += new System.EventHandler(this.SelectionChanged);
			this.dataGrid.CellLinkClicked += new CellLinkClickedEventHandler(dataGrid_CellLinkClicked);
			this.Controls.Add(this.dataGrid);		
		}
		/// <summary>
		/// Hook To Form Model Events
		/// </summary>
		private void HookToModel()
		{
			Common.Model.DatabaseClosed += new DatabaseModel.Model.DatabaseClosedEventHandler(this.Model_DatabaseClosed);
		}
		/// <summary>
		/// Unhook From Form Model Events
		/// </summary>
		private void UnhookFromModel()
		{
			Common.Model.DatabaseClosed -= new DatabaseModel.Model.DatabaseClosedEventHandler(this.Model_DatabaseClosed);

   		}
		/// <summary>
		/// DatabaseClosed EventHandler
		/// </summary>
		private void Model_DatabaseClosed(object sender, System.EventArgs args)
		{
			// When the database closes, the page disables its menu state and hides, because the
			// data it shows no longer exists.
			OnMenuStatusChanged(false);
			this.Hide();
		}
		/// <summary>
		/// Menu menyBookmarks_Click EventHandler
		/// </summary>
		private void menuItemAddBookmark_Click(object sender, System.EventArgs args)
		{
		}

		private void Manager_NewSearch()
		{
			// Runs on the manager's NewSearch event and does nothing but set the grid's newSearch
			// flag ahead of later Search calls.
			this.dataGrid.newSearch = true;
		}
		/// <summary>
		/// Manager SearchGrid EventHandler
		/// </summary>
		private void Manager_OnSearchText()
		{
			// Searches only when a value is selected and the selected node carries a GridValue;
			// otherwise the request is ignored and SearchResult is left untouched.
			if (Common.Manager.SelectedValue != null && Common.Manager.SelectedNode.DataEntity is GridValue)
			{
				// Hex searches are answered at once with a SearchResult built from false, and the
				// page is not shown.
				if (Common.Manager.SearchParameters.TypeData == TypeData.Hex)
				{
					Common.Manager.SearchParameters.SearchResult = new RennoVia.Controls.SearchResult (false);
					return;
				}
				// The manager's search options are copied onto the grid before each search, so the
				// grid always searches with the current settings.
				this.dataGrid.MatchCase				= Common.Manager.SearchParameters.MatchCase;
				this.dataGrid.TypeSearch			= Common.Manager.SearchParameters.TypeSearch;
				this.dataGrid.MatchWholeWord		= Common.Manager.SearchParameters.MatchWholeWord;
				this.dataGrid.SearchUp				= Common.Manager.SearchParameters.SearchUP;

				// Marks in the shared state that the grid ran this search and records its result
				// and view before the page is brought forward.
				Common.Manager.SearchGrid			= true;
				Common.Manager.SearchParameters.SearchResult = this.dataGrid.Search (Common.Manager.SearchParameters.SearchText);
				Common.Manager.SearchParameters.SearchView = Views.Grid;

				OnMenuStatusChanged (true);
				this.Show (Common.Manager.DockPanel, DockState.Document);
			}
		}
		/// <summary>
		/// Manager Hookup
		/// </summary>
		protected override void HookToManager()
		{
			// Model hooks are attached from here, so a single HookToManager call attaches every
			// subscription this page owns.
			HookToModel ();

            Common.Manager.Copy += new GuiEventHandler(Manager_Copy);
			Common.Manager.FileClose += new GuiEventHandler(Manager_FileClose);

			Common.Manager.SelectedDataChanged += new EventHandler(this.Manager_SelectedDataChanged);
			Common.Manager.SearchText += new GuiEventHandler(Manager_OnSearchText);
			Common.Manager.NewSearch += new GuiEventHandler(Manager_NewSearch);

			this.dataGrid.CellFocusChange += new TarpanGrid.CellEventHandler(this.dataGrid_CellFocusChange);
			base.HookToManager ();
		}
		/// <summary>
		/// Manager Unhook
		/// </summary>
		protected override void UnhookFromManager()
		{
			UnhookFromModel ();

            Common.Manager.Copy -= new GuiEventHandler(Manager_Copy);
            Common.Manager.NewSearch -= new GuiEventHandler(Manager_NewSearch);
			Common.Manager.FileClose -= new GuiEventHandler(Manager_FileClose);
			
			Common.Manager.SelectedDataChanged -= new EventHandler(this.Manager_SelectedDataChanged);
			Common.Manager.SearchText -= new GuiEventHandler(Manager_OnSearchText);
			
			this.dataGrid.CellFocusChange -= new TarpanGrid.CellEventHandler(this.dataGrid_CellFocusChange);
			base.UnhookFromManager ();
		}
		/// <summary>
		/// Copy
		/// </summary>
		private void Manager_Copy()
		{
			try
			{
				// Every grid page receives the same Copy event, so only the activated page copies;
				// a failing clipboard copy is reported in a message box and not rethrown.
				if (this.IsActivated)
				{
					this.dataGrid.Selection.InvokeClipboardCopy ();
				}
		    }
			catch (Exception ex)
			{
                MessageBox.Show(ex.Message);
            }
	    }
		/// <summary>
		/// Manager SelectedData Changed EventHandler
		/// </summary>
		private void Manager_SelectedDataChanged(object sender, System.EventArgs args)
		{
		}
		/// <summary>
		/// Manager SelectedNode Changed EventHandler
		/// </summary>
		protected override void Manager_SelectedNodeChanged(object sender, System.EventArgs args)
		{
			// The page shows only for nodes whose DataEntity is a GridValue. CurrentFile is set
			// and the grid is refilled on every such selection, including reselection of the same
			// node.
			if (Common.Manager.SelectedNode != null	&& Common.Manager.SelectedNode.DataEntity != null && Common.Manager.SelectedNode.DataEntity is GridValue)
			{
				Common.Manager.CurrentFile = true; 
				OnMenuStatusChanged(true);
				this.Show (Common.Manager.DockPanel, DockState.Document);
				Repopulate();
				return;
			}
			// Any other selection, including none, disables the menu state and hides the page.
			OnMenuStatusChanged(false);
			this.Hide();
		}
		/// <summary>
		/// Manager SelectedValueChanged EventHandler
		/// </summary>
		protected override void Manager_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// A hidden page does not move its grid selection.
			if (!base.IsHidden)
			{
				this.dataGrid.Select (Common.Manager.SelectedValue);
			}
		}

		/// <summary>
		/// dataGrid Repopulate
		/// </summary>
		public override void Repopulate()
		{
			this.dataGrid.Repopulate ();
		}
		/// <summary>
		/// dataGrid Selection Change EventHandler
		/// </summary>
		private void SelectionChanged(object sender, System.EventArgs e)
		{
			// Link cells are skipped here because dataGrid_CellLinkClicked handles them.
			if (this.dataGrid.Selection.Count > 0 && !(this.dataGrid.Selection [0] is CellLink))
			{
				// Manager events are detached while SelectedValue is written and attached again
				// afterwards, so this page's own handlers are not subscribed during the write.
				UnhookFromManager ();

				Value data = this.dataGrid.Selection [0].Tag as Value;
				// ByteCode values are never published as the selected value.
				if (data != null && data.Type != DataType.ByteCode)
				{
					// RTF data is turned into plain text by loading it into a RichTextBox and
					// reading Text. The new Text-typed Value keeps the original node.
					if (data.Type == DataType.RTF)
					{
						RichTextBox temp = new RichTextBox();
						temp.Rtf = (data.Data as string);
						Value textValue = new Value (temp.Text, DataType.Text, data.Node);
						Common.Manager.SelectedValue = textValue; 
					}
					else
					{
						Common.Manager.SelectedValue = data;
					}
				}
				HookToManager ();
			}
		}

		private void dataGrid_CellLinkClicked(TarpanGrid.CellLink cell)
		{
			// Tag must hold a Value; any other object makes the cast throw InvalidCastException.
			Common.Manager.SelectedValue = (DatabaseModel.Database.Value) cell.Tag;
		}

		private void dataGrid_CellFocusChange(object sender, CellEventArgs e)
		{
			if (this.dataGrid.FocusCell != null)
			{
				// Column 0 never keeps focus; focus moves to column 1 of the same row, and the
				// manager is not told about the column 0 focus.
				if (this.dataGrid.FocusCell.Col < 1)
				{
					this.dataGrid [this.dataGrid.FocusCell.Row, 1].Focus ();
					return;
				}
				Common.Manager.OnGridCellFocusChanged (this.dataGrid.FocusCell.Col, this.dataGrid.FocusCell.Row);
			}
		}
	}
}

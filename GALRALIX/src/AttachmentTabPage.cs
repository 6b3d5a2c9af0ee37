/*
 * Shows the open database's attachments in a dockable panel: a grid bound to a DataTable, plus a
 * context menu whose actions call AttachmentsManager. Repopulate reads
 * AttachmentsManager.GetAttachments and fills two parallel collections: table rows with icon, file
 * name and description, and a list of Attachment objects in the same order. To map a grid row back
 * to its Attachment, the code finds the row's position in the table. The selection's first
 * attachment is published to Manager.SelectedAttachment. Database open and create events hook the
 * View's attachment events and enable the menu, and closing unhooks them, clears the grid and
 * disables the menu.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Elegant.Grid;
using WeifenLuo.WinFormsUI;

using Common;


namespace GALRALIX
{
	/// <summary>
	/// Form for attachments.
	/// </summary>
	public class AttachmentTabPage : WeifenLuo.WinFormsUI.DockContent
	{
		/// <summary>
		/// Row i of this table corresponds to attachments[i]; both are filled together in
		/// Repopulate and emptied together in Clear.
		/// </summary>
		private System.Data.DataTable attachmentsDataTable = new System.Data.DataTable();
		/// <summary>
		/// Attachment objects in the same order as attachmentsDataTable rows, so a row's position
		/// indexes straight into this list.
		/// </summary>
		private System.Collections.ArrayList attachments = new System.Collections.ArrayList();

		/// <summary>
		/// Passes through to the form's Tag property with no other processing.
		/// </summary>
		public object Value
		{
			set
			{
				Tag = value;
			}
			get
			{
				return Tag;
			}
		}
		private System.Windows.Forms.ContextMenu contextMenu;
		private Elegant.Grid.ImageCellStyle imageCellStyle;
		private Elegant.Grid.TextCellStyle textCellStyle1;
		private Elegant.Grid.BoundGridControl attachmentGrid;
		private Elegant.Grid.Column ImageColumn;
		private Elegant.Grid.Column attachmentNameColumn;
		private Elegant.Grid.Column columnDescription;
		private System.Windows.Forms.MenuItem menuItemAdd;
		private System.Windows.Forms.MenuItem menuItemDelete;
		private Elegant.Grid.TextCellStyle textCellStyle2;
		private System.Windows.Forms.MenuItem menuItemExport;
		private System.Windows.Forms.MenuItem menuItemProperties;
		private System.Windows.Forms.MenuItem menuItemCeparator;
		private System.Windows.Forms.MenuItem menuItemEditDesrciption;
		private System.Windows.Forms.MenuItem menuItemOpen;		

		#region Initialization.
		public AttachmentTabPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must follow InitializeComponent, because Init configures the grid columns and menu
			// items created there.
			Init();			
		}

		private void InitializeComponent()
		{
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menuItemAdd = new System.Windows.Forms.MenuItem();
			this.menuItemDelete = new System.Windows.Forms.MenuItem();
			this.menuItemExport = new System.Windows.Forms.MenuItem();
			this.menuItemCeparator = new System.Windows.Forms.MenuItem();
			this.menuItemProperties = new System.Windows.Forms.MenuItem();
			this.attachmentGrid = new Elegant.Grid.BoundGridControl();
			this.ImageColumn = new Elegant.Grid.Column();
			this.imageCellStyle = new Elegant.Grid.ImageCellStyle();
			this.attachmentNameColumn = new Elegant.Grid.Column();
			this.textCellStyle1 = new Elegant.Grid.TextCellStyle();
			this.columnDescription = new Elegant.Grid.Column();
			this.textCellStyle2 = new Elegant.Grid.TextCellStyle();
			this.menuItemOpen = new System.Windows.Forms.MenuItem();
			this.menuItemEditDesrciption = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.attachmentGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuItemAdd,
																						this.menuItemEditDesrciption,
																						this.menuItemDelete,
																						this.menuItemOpen,
																						this.menuItemExport,
																						this.menuItemCeparator,
																						this.menuItemProperties});
			this.contextMenu.Popup += new System.EventHandler(this.ContextMenu_Popup);
			// 
			// menuItemAdd
			// 
			this.menuItemAdd.Index = 0;
			this.menuItemAdd.Text = "Attach File...";
			this.menuItemAdd.Click += new System.EventHandler(this.menuItemAddAttachment_Click);
			// 
			// menuItemDelete
			// 
			this.menuItemDelete.Index = 2;
			this.menuItemDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.menuItemDelete.Text = "Delete";
			this.menuItemDelete.Click += new System.EventHandler(this.menuItemDeleteAttachment_Click);
			// 
			// menuItemExport
			// 
			this.menuItemExport.Index = 4;
			this.menuItemExport.Text = "Export To ...";
			this.menuItemExport.Click += new System.EventHandler(this.menuItemExport_Click);
			// 
			// menuItemCeparator
			// 
			this.menuItemCeparator.Index = 5;
			this.menuItemCeparator.Text = "-";
			// 
			// menuItemProperties
			// 
			this.menuItemProperties.Index = 6;
			this.menuItemProperties.Text = "Properties";
			this.menuItemProperties.Click += new System.EventHandler(this.menuItemProperties_Click);
			// 
			// attachmentGrid
			// 
			this.attachmentGrid.Columns.AddRange(new Elegant.Grid.Column[] {
																			   this.ImageColumn,
																			   this.attachmentNameColumn,
																			   this.columnDescription});
			this.attachmentGrid.ColumnsAutoSizeMode = Elegant.Grid.ColumnAutoSizeMode.FillViewFitExistingContent;
			this.attachmentGrid.ContextMenu = this.contextMenu;
			this.attachmentGrid.DataMember = null;
			this.attachmentGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.attachmentGrid.DockRepositionExpected = false;
			this.attachmentGrid.FocusedCell = null;
			this.attachmentGrid.FullRowFocus = true;
			this.attachmentGrid.GroupByBoxInfoTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.attachmentGrid.HeaderLeftHoveredCustomGlyphName = null;
			this.attachmentGrid.HeaderLeftNormalCustomGlyphName = null;
			this.attachmentGrid.HeaderRightHoveredCustomGlyphName = null;
			this.attachmentGrid.HeaderRightNormalCustomGlyphName = null;
			this.attachmentGrid.HorizontalScrollBarEnabled = false;
			this.attachmentGrid.HorizontalScrollBarHeight = -1;
			this.attachmentGrid.HorizontalScrollBarLargeChange = 288;
			this.attachmentGrid.HorizontalScrollBarMaximum = 288;
			this.attachmentGrid.HorizontalScrollBarSmallChange = 1;
			this.attachmentGrid.HorizontalScrollBarValue = 0;
			this.attachmentGrid.HorizontalScrollBarVisible = false;
			this.attachmentGrid.Location = new System.Drawing.Point(0, 0);
			this.attachmentGrid.Name = "attachmentGrid";
			this.attachmentGrid.ShowFocusRectangle = false;
			this.attachmentGrid.ShowHorizontalScrollBarButtons = true;
			this.attachmentGrid.ShowSelectionAlways = true;
			this.attachmentGrid.ShowVerticalScrollBarButtons = true;
			this.attachmentGrid.Size = new System.Drawing.Size(292, 273);
			this.attachmentGrid.TabIndex = 0;
			this.attachmentGrid.VerticalScrollBarEnabled = false;
			this.attachmentGrid.VerticalScrollBarLargeChange = 1;
			this.attachmentGrid.VerticalScrollBarMaximum = 0;
			this.attachmentGrid.VerticalScrollBarSmallChange = 1;
			this.attachmentGrid.VerticalScrollBarValue = 0;
			this.attachmentGrid.VerticalScrollBarVisible = false;
			this.attachmentGrid.VerticalScrollBarWidth = -1;
			// 
			// ImageColumn
			// 
			this.ImageColumn.AllowResizing = false;
			this.ImageColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
																				  this.imageCellStyle});
			this.ImageColumn.CellType = typeof(Elegant.Grid.ImageCell);
			this.ImageColumn.DataPropertyName = "Image";
			this.ImageColumn.FillWeight = 2.48915F;
			this.ImageColumn.HeaderText = null;
			this.ImageColumn.MappingDisplayDataMember = null;
			this.ImageColumn.MappingValueDataMember = null;
			this.ImageColumn.MinimumWidth = 5;
			this.ImageColumn.Width = 5;
			// 
			// imageCellStyle
			// 
			this.imageCellStyle.AllowEdit = false;
			// 
			// attachmentNameColumn
			// 
			this.attachmentNameColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
																						   this.textCellStyle1});
			this.attachmentNameColumn.DataPropertyName = "File";
			this.attachmentNameColumn.FillWeight = 142.952F;
			this.attachmentNameColumn.HeaderText = "File name";
			this.attachmentNameColumn.MappingDisplayDataMember = null;
			this.attachmentNameColumn.MappingValueDataMember = null;
			this.attachmentNameColumn.Width = 165;
			// 
			// textCellStyle1
			// 
			this.textCellStyle1.AllowEdit = false;
			this.textCellStyle1.TextColor = System.Drawing.SystemColors.WindowText;
			// 
			// columnDescription
			// 
			this.columnDescription.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
																						this.textCellStyle2});
			this.columnDescription.DataPropertyName = "Description";
			this.columnDescription.HeaderText = "Description";
			this.columnDescription.MappingDisplayDataMember = null;
			this.columnDescription.MappingValueDataMember = null;
			this.columnDescription.Width = 118;
			// 
			// textCellStyle2
			// 
			this.textCellStyle2.AllowEdit = false;
			this.textCellStyle2.TextColor = System.Drawing.SystemColors.WindowText;
			// 
			// menuItemOpen
			// 
			this.menuItemOpen.Index = 3;
			this.menuItemOpen.Text = "Open";
			this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
			// 
			// menuItemEditDesrciption
			// 
			this.menuItemEditDesrciption.Index = 1;
			this.menuItemEditDesrciption.Text = "Edit Description";
			this.menuItemEditDesrciption.Click += new System.EventHandler(this.menuItemEditDescription_Click);
			// 
			// AttachmentTabPage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.attachmentGrid);
			this.DockableAreas = ((WeifenLuo.WinFormsUI.DockAreas)((((WeifenLuo.WinFormsUI.DockAreas.DockLeft | WeifenLuo.WinFormsUI.DockAreas.DockRight) 
				| WeifenLuo.WinFormsUI.DockAreas.DockTop) 
				| WeifenLuo.WinFormsUI.DockAreas.DockBottom)));
			this.HideOnClose = true;
			this.Name = "AttachmentTabPage";
			((System.ComponentModel.ISupportInitialize)(this.attachmentGrid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion



		#region Initialization.
		private void Init()
		{
			//  Grid Initialization.
			ImageColumn.HeaderText = " ";

			// These names must match the grid columns' DataPropertyName values ("Image", "File",
			// "Description"), or the bound grid shows empty columns.
			attachmentsDataTable.Columns.Add("Image", typeof(Icon));
			attachmentsDataTable.Columns.Add("File", typeof(string));
			attachmentsDataTable.Columns.Add("Description", typeof(string));

			this.Icon = ResourceManager.GetIcon("Attachment.ico");

			ImageColumn.Width = 6;
			ImageColumn.MinimumWidth = 6;
			Repopulate();

			HookToModel();
			HookToEvents();

			// The menu stays disabled until Model_DatabaseOpened or Model_DatabaseCreated enables
			// it.
			SetPopupEnabled(false);

			// Mouse event handler needed to when right button is pressed select item under cursor.
			attachmentGrid.MouseDown += new MouseEventHandler(AttachmentTabPage_MouseDown);
			attachmentGrid.SelectionChanged += new EventHandler(attachmentGrid_SelectionChanged);

			// Opening attachment on double click
			attachmentGrid.DoubleClick += new EventHandler(attachmentGrid_DoubleClick);
		}



		private void HookToEvents()
		{
		}


		private void HookToModel()
		{
			Common.Model.DatabaseOpened += new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Common.Model.DatabaseSaved += new GALRALIX.DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
			Common.Model.DatabaseCreated += new GALRALIX.DatabaseModel.Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
			Common.Model.DatabaseClosing += new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosing);
		}


		private void UnhookFromModel()
		{
			Common.Model.DatabaseOpened -= new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Common.Model.DatabaseSaved -= new GALRALIX.DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
			Common.Model.DatabaseCreated -= new GALRALIX.DatabaseModel.Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
			Common.Model.DatabaseClosing -= new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosing);
		}


		/// <summary>
		/// Subscribed on database open or create and removed on closing, so attachment changes
		/// refresh the grid only while a database is in use.
		/// </summary>
		private void HookToView()
		{
			Common.View.AttachmentAdded += new DatabaseModel.View.AttachmentEventHandler(View_AttachmentAdded);
			Common.View.AttachmentDeleted += new DatabaseModel.View.AttachmentEventHandler(View_AttachmentDeleted);
		}


		private void UnhookFromView()
		{
			Common.View.AttachmentAdded -= new DatabaseModel.View.AttachmentEventHandler(View_AttachmentAdded);
			Common.View.AttachmentDeleted -= new DatabaseModel.View.AttachmentEventHandler(View_AttachmentDeleted);
		}
		#endregion

		#region Model events.
		/// <summary>
		/// Subscribes to attachment events, loads the opened database's attachments and enables the
		/// menu.
		/// </summary>
		private void Model_DatabaseOpened(object sender, EventArgs args)
		{
			HookToView();
			Repopulate();
			SetPopupEnabled(true);
		}


		private void Model_DatabaseSaved(object sender, EventArgs args)
		{
		}



		/// <summary>
		/// A new database starts with no attachments, so the grid is only cleared, not reloaded.
		/// </summary>
		private void Model_DatabaseCreated(object sender, EventArgs args)
		{
			HookToView();
			Clear();
			SetPopupEnabled(true);
		}



		private void Model_DatabaseClosing(object sender, EventArgs args)
		{
			UnhookFromView();
			Clear();
			SetPopupEnabled(false);
		}
		#endregion

		#region Event handlers.
		// called before showing of the menu
		private void ContextMenu_Popup(object sender, EventArgs args)
		{
			// Selection-dependent items follow whether anything is selected; Add keeps its current
			// state, which the database events set.
			if (attachmentGrid.SelectedDataSourceItems.Length == 0)
			{
				SetPopupEnabled(false, menuItemAdd.Enabled);
			}
			else
			{
				SetPopupEnabled(true, menuItemAdd.Enabled);
			}
		}


		private void menuItemAddAttachment_Click(object sender, EventArgs args)
		{
			// Passes true where Edit Description passes false for the same dialog.
			AttachmentsManager.ShowAttachmentDialog((Form)Manager.GUIFactory.MainForm, true);
		}


		private void menuItemDeleteAttachment_Click(object sender, EventArgs args)
		{
			if(attachmentGrid.SelectedDataSourceItems.Length > 0)
			{
				// Button2 makes No the default, so pressing Enter does not delete.
				DialogResult result = MessageBox.Show(this, Common.ResourceManager.GetString("AttachmentDialog.Deleting.MessageBox.Text"),
					Common.ResourceManager.GetString("AttachmentDialog.Deleting.MessageBox.Caption"),
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question, 
					MessageBoxDefaultButton.Button2);

				if (result == DialogResult.Yes)
				{
					// Rows with no matching Attachment are skipped; the others are deleted through
					// AttachmentsManager and removed from both parallel collections at once.
					foreach(DataRowView rowView in attachmentGrid.SelectedDataSourceItems)
					{
						DatabaseModel.Database.Attachment attachment = GetAttachmentFromRowView(rowView);
						if (attachment == null)
							continue;
						AttachmentsManager.DeleteAttachment(attachment);
						attachments.Remove(attachment);
						attachmentsDataTable.Rows.Remove(rowView.Row);
					}
					// Rebuilds from AttachmentsManager.GetAttachments, so the grid ends up
					// matching the manager's list rather than the local removals.
					Repopulate();
				}
			}
		}


		private void menuItemExport_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Title = "Export To...";
			// Relies on Manager.SelectedAttachment, set in attachmentGrid_SelectionChanged;
			// ExportFile receives only the chosen target path.
			saveFileDialog.FileName = Manager.SelectedAttachment.FileName;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				AttachmentsManager.ExportFile(saveFileDialog.FileName);
			}
		}

		private void menuItemProperties_Click(object sender, System.EventArgs e)
		{
			AttachmentsManager.ShowAttachmentProperties();
		}

		private void menuItemEditDescription_Click(object sender, System.EventArgs e)
		{
			AttachmentsManager.ShowAttachmentDialog(this, false);
			// Reloads so an edited description appears in the grid.
			Repopulate();
		}

		private void menuItemOpen_Click(object sender, System.EventArgs e)
		{
			AttachmentsManager.OpenFile();
		}

		private void attachmentGrid_DoubleClick(object sender, EventArgs e)
		{
			AttachmentsManager.OpenFile();		
		}

		private void attachmentGrid_SelectionChanged(object sender, System.EventArgs e)
		{
			if(attachmentGrid.SelectedDataSourceItems.Length > 0)
			{
				// Only the first selected row is published; with several rows selected,
				// Manager.SelectedAttachment holds just that one.
				DataRowView rowView = attachmentGrid.SelectedDataSourceItems[0] as DataRowView;
				Manager.SelectedAttachment = GetAttachmentFromRowView(rowView);
			}
			else
			{
				Manager.SelectedAttachment = null;
			}
		}

		private void View_AttachmentAdded(GALRALIX.DatabaseModel.Database.Attachment att)
		{
			// Any addition causes a full rebuild rather than appending one row.
			Repopulate();
		}


		/// <summary>
		/// Deletions made from this panel already rebuild the grid in
		/// menuItemDeleteAttachment_Click.
		/// </summary>
		private void View_AttachmentDeleted(GALRALIX.DatabaseModel.Database.Attachment att)
		{
		}


		private void AttachmentTabPage_MouseDown(object sender, MouseEventArgs e)
		{
			// A right-click on empty space disables the selection items but keeps Add. On a cell
			// that is already part of a multi-row selection, the selection is kept so Delete
			// applies to all of it. Otherwise the selection moves to the clicked row.
			if(MouseButtons.Right == e.Button)
			{
				Cell cell = attachmentGrid.GetRenderableFromPoint(new Point(e.X, e.Y)) as Cell;
				if (cell == null)
				{
					SetPopupEnabled(false, menuItemAdd.Enabled);
					return;
				}

				if (cell.Selected)
				{
					if (attachmentGrid.SelectedDataSourceItems.Length > 1)
					{
						return;
					}
				}

				cell.Focus();
				attachmentGrid.ResetSelectionToFocus();
				attachmentGrid.Refresh();
			}
		}
		#endregion

		#region Private methods.
		//clears all datatable, adds attachments into datatable and binds it to grid
		private void Repopulate()
		{
			// Emptying both collections first keeps table rows and list entries at matching
			// positions.
			Clear();
			Repopulate(AttachmentsManager.GetAttachments());
		}

		private void Repopulate(ArrayList attachments)
		{
			foreach(DatabaseModel.Database.Attachment attachment in attachments)
			{
				DataRow dataRow = attachmentsDataTable.NewRow();
				dataRow["Image"] = AttachmentsManager.GetImage(attachment);
				dataRow["File"] = attachment.FileName;
				dataRow["Description"] = attachment.Description;
				attachmentsDataTable.Rows.Add(dataRow);
				this.attachments.Add(attachment);
			}
			// Rebinding after the rows are added makes the grid show the refilled table.
			attachmentGrid.SetDataBinding(attachmentsDataTable, "");
		}

		private DatabaseModel.Database.Attachment GetAttachmentFromRowView(DataRowView rowView)
		{
			int index = 0;
			foreach(DataRow row in attachmentsDataTable.Rows)
			{
				// Compares by reference. For example, a view over the third row gives index 2 and
				// returns attachments[2]; a row not in the table yields null.
				if ((object)row == (object)rowView.Row)
				{
					return (DatabaseModel.Database.Attachment)attachments[index];
				}
				index++;
			}
			return null;
		}

		private void SetPopupEnabled(bool enabled)
		{
			foreach(MenuItem menuItem in contextMenu.MenuItems)
			{
				menuItem.Enabled = enabled;
			}
		}

		/// <summary>
		/// Sets every item, then overrides Add alone with attachEnable.
		/// </summary>
		private void SetPopupEnabled(bool enabled, bool attachEnable)
		{
			SetPopupEnabled(enabled);
			menuItemAdd.Enabled = attachEnable;		
		}


		/// <summary>
		/// Binding an empty table and then clearing bindings leaves the grid detached from
		/// attachmentsDataTable with no rows shown.
		/// </summary>
		private void Clear()
		{
			// Clearing databinding of grid.
			attachmentGrid.DataBindings.Clear();
			
			// clearing attachments array of rowviews
			attachmentsDataTable.Rows.Clear();
			attachments.Clear();

			// Clearing data binding.
			System.Data.DataTable dataTable = new DataTable();
			attachmentGrid.SetDataBinding(dataTable, "");

			// Unbinding grid control.
			attachmentGrid.DataBindings.Clear();
		}
		#endregion
	}
}

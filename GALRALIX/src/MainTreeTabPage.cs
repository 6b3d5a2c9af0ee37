/*
 * Docked pane holding the database tree, with a context menu whose items follow the database state
 * and the current selection. The constructor builds the controls and then subscribes, through
 * Common, to the manager's FileClose and Copy events and to the model's open and close events.
 * Opening a database enables Open, Delete and Properties, and closing one disables them. Each time
 * the menu pops up, all items are recomputed from Common.Manager.SelectedNode, so the popup
 * handler has the final say. The menu handlers act on that shared selected node through
 * Common.Data, Common.Model and Common.Manager, not on the tree's own SelectedNode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Data;
using System.Text;
using System.Xml.Schema;
using WeifenLuo.WinFormsUI.Docking;
using RennoVia.Controls;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Database;
using Database = GALRALIX.DatabaseModel.Database;

namespace GALRALIX
{
	/// <summary>
	/// Implements tab page for main tree view.
	/// </summary>
    public class MainTreeTabPage : DockContent
	{
		#region Privates
        private ImageList imageListIcon = new ImageList();

        /// <summary>
        /// Check-box tree that fills the page and carries the context menu below.
        /// </summary>
        private MainTree treeView;
		/// <summary>
		/// The Index values set in InitializeComponent reorder the menu to Export, Open, Delete,
		/// the separator, Properties and Continue Acquiring, so the AddRange order is not the
		/// displayed order.
		/// </summary>
		private MenuItem ctxItemRemove;
		private MenuItem ctxItemOpen;
        private MenuItem ctxItemExport;
        private MenuItem ctxItemProperties;
        /// <summary>
        /// Hidden by default; when clicked it passes the checked nodes to the acquisition manager.
        /// </summary>
        private MenuItem menuItemContinueAcquiring;
        /// <summary>
        /// Separator item (text "-"), hidden by default.
        /// </summary>
        private MenuItem menuItem5;
        private ContextMenu treeViewCtxMenu;
		#endregion
		#region Constructor/Destructor/Init

		// Main constructor.
		public MainTreeTabPage()
		{
			// Main part of initialization.
	        InitializeComponent();
	        // Hook up to the manager.
	        HookToManager();
        }

		// Initialize the component.
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GALRALIX.MainTreeTabPage));
            this.treeView = new GALRALIX.MainTree();
            this.treeViewCtxMenu = new System.Windows.Forms.ContextMenu();
            this.ctxItemRemove = new System.Windows.Forms.MenuItem();
            this.ctxItemOpen = new System.Windows.Forms.MenuItem();
            this.ctxItemExport = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.ctxItemProperties = new System.Windows.Forms.MenuItem();
            this.menuItemContinueAcquiring = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.BackColor = System.Drawing.SystemColors.Window;
            this.treeView.CheckBoxes = true;
            this.treeView.ContextMenu = this.treeViewCtxMenu;
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.Indent = 0;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(292, 273);
            this.treeView.TabIndex = 0;
            // 
            // treeViewCtxMenu
            // 
            this.treeViewCtxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ctxItemRemove,
            this.ctxItemOpen,
            this.ctxItemExport,
            this.menuItem5,
            this.ctxItemProperties,
            this.menuItemContinueAcquiring});
            this.treeViewCtxMenu.Popup += new System.EventHandler(this.TreeviewMenuPopup);
            // 
            // ctxItemExport
            // 
            this.ctxItemExport.Enabled = false;
            this.ctxItemExport.Index = 0;
            this.ctxItemExport.Text = "Export To...";
            this.ctxItemExport.Click += new System.EventHandler(this.OnExportClick);
            // 
            // ctxItemOpen
            // 
            this.ctxItemOpen.Enabled = false;
            this.ctxItemOpen.Index = 1;
            this.ctxItemOpen.Text = "Open With...";
            this.ctxItemOpen.Click += new System.EventHandler(this.OnOpenClick);
            // 
            // ctxItemRemove
            // 
            this.ctxItemRemove.Enabled = false;
            this.ctxItemRemove.Index = 2;
            this.ctxItemRemove.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.ctxItemRemove.Text = "Delete";
            this.ctxItemRemove.Click += new System.EventHandler(this.OnRemoveClick);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 3;
            this.menuItem5.Text = "-";
            this.menuItem5.Visible = false;
            // 
            // ctxItemProperties
            // 
            this.ctxItemProperties.Enabled = false;
            this.ctxItemProperties.Index = 4;
            this.ctxItemProperties.Text = "Properties";
            this.ctxItemProperties.Click += new System.EventHandler(this.OnPropertiesClick);
            this.ctxItemProperties.Visible = false;
            // 
            // menuItemContinueAcquiring
            // 
            this.menuItemContinueAcquiring.Index = 5;
            this.menuItemContinueAcquiring.Text = "Continue Acquiring";
            this.menuItemContinueAcquiring.Visible = false;
            this.menuItemContinueAcquiring.Click += new System.EventHandler(this.menuItemContinueAcquiring_Click);
            // 
            // MainTreeTabPage
            // 
            this.AllowEndUserDocking = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.CloseButton = true;
            this.Controls.Add(this.treeView);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
            this.HideOnClose = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainTreeTabPage";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockLeft;
            this.ResumeLayout(false);
        }
		#endregion
		#region Event handlers.

        /// <summary>
        /// Export is left as it was because whether it applies depends on the node, which
        /// TreeviewMenuPopup decides.
        /// </summary>
        private void Model_DatabaseOpened(object sender, EventArgs args)
        {
            ctxItemProperties.Enabled = true;
            ctxItemRemove.Enabled = true;
            ctxItemOpen.Enabled = true;
        }

        /// <summary>
        /// The next popup recomputes these three items from the selected node anyway.
        /// </summary>
        private void Model_DatabaseClosed(object sender, EventArgs args)
        {
            ctxItemProperties.Enabled = false;
            ctxItemRemove.Enabled = false;
            ctxItemOpen.Enabled = false;
        }

        /// <summary>
        /// hook up to own model events handler.
        /// </summary>
        private void HookToModel()
        {
            // Delegates compare equal by target and method, so the -= calls in UnhookFromModel
            // remove these even though they build new delegate instances.
            Common.Model.DatabaseOpened += new DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseClosed += new DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
        }

        /// <summary>
        /// remove own model events handler.
        /// </summary>
        private void UnhookFromModel()
        {
            Common.Model.DatabaseOpened -= new DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseClosed -= new DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
        }

		// Hook up to the manager.
		private void HookToManager()
		{
			// The manager events are hooked first and the model events second; UnhookFromManager
			// undoes both in the same order.
			Common.Manager.FileClose += new GuiEventHandler(this.Manager_FileClose);
			Common.Manager.Copy += new GuiEventHandler(this.Manager_Copy);
            HookToModel();
		}
		// Unhook from the manager.
		private void UnhookFromManager()
		{
			Common.Manager.FileClose -= new GuiEventHandler(this.Manager_FileClose);
			Common.Manager.Copy -= new GuiEventHandler(this.Manager_Copy);
            UnhookFromModel();
		}
		#endregion
		#region Properties

		/// <summary>
		/// Custom value.
		/// </summary>
		public object Value
		{
			// Backed by the form's Tag, so anything else that sets Tag changes Value too.
			get { return this.Tag; }
			set { this.Tag = value; }
		}

		/// <summary>
		/// Reference to the tree view.
		/// </summary>
		public TreeView TreeView
		{
			// Exposed as the base TreeView type, so callers reach the MainTree instance without
			// its own members.
			get { return this.treeView; }
		}

		#endregion
		#region Event handlers.
		private void Manager_FileClose()
		{
			// Closing the file drops every tree node; nothing is rebuilt here.
			treeView.Nodes.Clear();
		}

		/// <summary>
		/// Set menu item properties according to the selected tree node.
		/// </summary>
		private void TreeviewMenuPopup(object sender, EventArgs args)
		{
			// With no selected node every item, hidden ones included, is disabled. Otherwise
			// Delete is enabled, and Open and Export ask the model about the node. Properties
			// needs a property grid with at least one row, so a null grid or a grid with 0 rows
			// leaves it disabled.
			if (Common.Manager.SelectedNode == null)
			{
				foreach (MenuItem item in treeViewCtxMenu.MenuItems)
					item.Enabled = false;
			}
			else
			{
				ctxItemRemove.Enabled = true;
                ctxItemOpen.Enabled = Common.Model.CanOpenData(Common.Manager.SelectedNode);
                ctxItemExport.Enabled = Common.Model.CanExportData(Common.Manager.SelectedNode);

                Database.GridValue propertyGrid = Common.Data.GetPropertyGrid(Common.Manager.SelectedNode);
                if (propertyGrid != null)
                {
                    int gridCount = propertyGrid.Rows.Count;
                    ctxItemProperties.Enabled = gridCount != 0;
                }
                else
                {
                    ctxItemProperties.Enabled = false;
                }
			}
		}

		/// <summary>
		/// Handle "Open" menu item click event.
		/// </summary>
		private void OnOpenClick(object sender, System.EventArgs args)
		{
			// Open selected file
			if (!Common.MainLogic.FileCommands.OpenSelectedNodeFile())
			{
                // Shown when OpenSelectedNodeFile returns false; the text and the caption both
                // come from the resource manager.
                MessageBox.Show(this, Common.ResourceManager.GetString("MainTreeTabPage.CannotOpen"), Common.ResourceManager.GetString("Application.Name.Full"));
			}
		}

		/// <summary>
		/// Handle "Export..." menu item click event.
		/// </summary>
		private void OnExportClick(object sender, System.EventArgs args)
		{
			// Export file
			Common.Manager.ExportSelectedNode();
		}

		/// <summary>
		/// Handle "Remove" menu item click event.
		/// </summary>
		private void OnRemoveClick(object sender, System.EventArgs args)
		{
		    if (Common.Manager.SelectedNode != null)
		    {
		        // Both sides are cast to object, so this is a reference comparison. A node
		        // directly under Common.Data.Root is worded as a device, and any deeper node as a
		        // node.
		        string strType = ((object)Common.Manager.SelectedNode.parent == (object)Common.Data.Root) ? "device" : "node";

		        // Button2 makes No the default button, so pressing Enter does not delete.
		        if (MessageBox.Show("Do you really want to delete the " + strType + "?", "Delete " + strType,
		            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
		        {
		            Common.Data.RemoveNode(Common.Manager.SelectedNode);
		            // Repaints this page and its tree after the node has been removed from the
		            // data.
		            Refresh();
		        }
		    }
		}

		/// <summary>
		/// Handle "Properties" menu item click event.
		/// </summary>
		private void OnPropertiesClick(object sender, System.EventArgs args)
		{
			// Looks up the property grid of the manager's selected node and hands it to the
			// manager to display.
			Database.GridValue grid = Common.Data.GetPropertyGrid(Common.Manager.SelectedNode);
            Common.Manager.OnShowProperties(grid);
		}

        private void menuItemContinueAcquiring_Click(object sender, EventArgs e)
        {
            // GetCheckedNodes fills list through the out parameter, and Acquire receives it by ref
            // and so may replace it. The tree is repainted afterwards.
            NodesCollection list = null;
            Common.Data.GetCheckedNodes(out list);
            Common.AcquisitionManager.Acquire(ref list);
            treeView.Refresh();
        }

		/// <summary>
		/// True while the focus is in this pane; see TabViewPage.IsActivated.
		/// </summary>
		public new bool IsActivated
		{
			// Hides the base property with new and also counts the page as active while any child
			// control, such as the tree, has focus. Calls made through a DockContent reference
			// still reach the base version.
			get { return base.IsActivated || ContainsFocus; }
		}

		/// <summary>
		/// copy to clipboard the selected node title.
		/// </summary>
		private void Manager_Copy()
		{
			// Copy is raised to every subscriber, StreamHexViewTabPage included, so this pane
			// copies the selected node's Title only while it is active and a node is selected.
			if (IsActivated && (Common.Manager.SelectedNode != null)) 
				Clipboard.SetDataObject(Common.Manager.SelectedNode.Title);
		}
		#endregion
        
	}
}

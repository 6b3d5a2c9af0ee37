using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Resources;
using System.Xml.Schema;
using WeifenLuo.WinFormsUI.Docking;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel;
using Database = GALRALIX.DatabaseModel.Database;

namespace GALRALIX
{
	/// <summary>
	/// Implements the sorter tree view tab page.
	/// </summary>
	public class SorterTabPage : DockContent
	{
		#region Privates
		private TreeView treeView;
		#endregion
		#region Constructor and Destructor

		// Main part of initialization.
		public SorterTabPage()
		{
            this.InitializeComponent();

            // For the TDS service the sorter never subscribes, so it stays empty and never reacts
            // to model or manager events.
            if (Common.Service != ServiceEnum.TDS)
            {
                HookToModel();
                HookToManager();
            }
		}

		// Component initialization.
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GALRALIX.SorterTabPage));
			this.treeView = new TreeView();
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.BackColor = System.Drawing.SystemColors.Window;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.ImageIndex = -1;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.Name = "treeView";
			this.treeView.SelectedImageIndex = -1;
			this.treeView.Size = new System.Drawing.Size(292, 273);
			this.treeView.TabIndex = 0;
			this.treeView.HideSelection = false;
			// 
			// SorterTabPage
			// 
            this.treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.treeView);
			this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
			this.HideOnClose = true;
			this.Icon = Common.ResourceManager.GetIcon("GUIXP.Sorter.ico");
			this.Name = "SorterTabPage";
			this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottom;
            this.AllowEndUserDocking = true;
            this.CloseButton = true;
			this.ResumeLayout(false);
		}
		#endregion
		#region Event handlers
		// Repopulate the tree view.
		private void Repopulate()
		{
			// Repopulate runs only when a database name is set and is not empty.
			if ((Common.Model.Database != null) && (string.Empty != Common.Model.Database))
			{
                EventHandler handler = new EventHandler(this.RepopulateInvoke);
				// Invoke marshals the rebuild onto the control's UI thread and blocks until it
				// finishes. Events may be raised from another thread.
				this.Invoke(handler, new object[]{this, new EventArgs()});
			}
		}

        private void RepopulateInvoke(object sender, EventArgs args)
        {
            // The tree is rebuilt from scratch each time, then collapsed, so any expansion state
            // is lost.
            treeView.Nodes.Clear();

            Repopulate(treeView.Nodes, Common.View.Images);

            treeView.CollapseAll();
        }

        /// <summary>
        /// populate the tree view.
        /// </summary>
        /// <param name="treeNodes">the view.</param>
        /// <param name="parentNode">the parent node.</param>
        /// <returns></returns>
        private bool Repopulate(TreeNodeCollection treeNodes, Database.Node parentNode)
        {
            // Returns true when the subtree should be shown: it is a leaf, or it has at least one
            // child that is not deleted. A node whose children are all deleted returns false, and
            // its parent then drops it.
            bool insert = false;

            // process leaf - return.
            if (parentNode.Nodes.Count == 0)
            {
                insert = true; // insert one leaf at least.
            }
            else // walk the nodes hierarchy.
            {
                // scan all the nodes.
                foreach (Database.Node node in parentNode.Nodes)
                {
                    if (!node.Deleted)
                    {
                        insert = true;
                        // insert the node
                        ImageGalleryTreeNode treeNode = new ImageGalleryTreeNode(node);
                        // recursivly process the node.
                        if (Repopulate(treeNode.Nodes, node))
                        {
                            // A node is added only after its children have been filled, so each
                            // subtree is complete before it appears in the view.
                            treeNodes.Add(treeNode);
                            // get the matching image gallery node.
                            int sorterId = treeNode.Node.Property.id;
                            // Marks the matching data node as sorted, looked up by the sorter
                            // node's property id. If no node matches, nothing is marked.
                            Database.Node item = Common.Data.FindNode(sorterId);
                            if (null != item)
                            {
                                item.Sorted = true;
                            }
                        }
                    }
                }
            }

            return insert;
        }
		#endregion
		#region Model Events
		private void Model_DatabaseOpened(object sender, EventArgs args)
		{
            // Change handlers are attached only while a database is open and are removed again on
            // close. This keeps them from being subscribed twice across open/close cycles.
            HookToModelChanges();
            Repopulate();
		}
		private void Model_DatabaseSaved(object sender, EventArgs args)
		{
		}

		private void Model_DatabaseCreated(object sender, EventArgs args)
		{
            HookToModelChanges();
            treeView.Nodes.Clear();
		}
		private void Model_DatabaseClosed(object sender, EventArgs args)
		{
            UnhookFromModelChanges();
			treeView.Nodes.Clear();
		}
		#endregion
		#region Hook and Unhook methods
		/// hook up to own model events handler.
		private void HookToModel()
		{
			Common.Model.DatabaseOpened += new DatabaseModel.Model.DatabaseOpenedEventHandler(this.Model_DatabaseOpened);
			Common.Model.DatabaseCreated += new DatabaseModel.Model.DatabaseCreatedEventHandler(this.Model_DatabaseCreated);
			Common.Model.DatabaseClosed += new DatabaseModel.Model.DatabaseClosedEventHandler(this.Model_DatabaseClosed);
		}
        /// hook up to model changes handlers.
        private void HookToModelChanges()
        {
            // Each deletion triggers a full repopulate.
            Common.Data.NodeDeleted += new Database.NodeDeletedEventHandler(Data_NodeDeleted);
            Common.Model.DatabaseSaved += new DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
        }
		/// remove own model changes handler.
		private void UnhookFromModelChanges()
		{
            Common.Data.NodeDeleted -= new Database.NodeDeletedEventHandler(Data_NodeDeleted);
			Common.Model.DatabaseSaved -= new DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
		}
		/// remove own model events handler.
		private void UnhookFromModel()
		{
			Common.Model.DatabaseOpened -= new DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Common.Model.DatabaseCreated -= new DatabaseModel.Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
			Common.Model.DatabaseClosed -= new DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
		}
		/// Hook up to view events handler.
		private void HookToManager()
		{
            Common.Manager.FillSorter += new GuiEventHandler(Manager_FillSorter);
        }
		/// Unhook from view events handler.
		private void UnhookFromManager()
		{
            Common.Manager.FillSorter -= new GuiEventHandler(Manager_FillSorter);
		}
		#endregion
		#region Data Events
		/// called when a node has been deleted.
		private void Data_NodeDeleted(DatabaseModel.Database.Node node)
		{
			// Deleted nodes are skipped during the rebuild, so the tree drops them.
			Repopulate();
		}
		#endregion
		#region UI Events
        private void OnSelectImageNode()
        {
            ImageGalleryTreeNode imageGalleryNode = treeView.SelectedNode as ImageGalleryTreeNode;

            if (imageGalleryNode == null)
                return;
            int id = imageGalleryNode.Node.Property.id;

            // A root node is a device. It selects the device node and flags that the selection
            // came from the sorter.
            if (imageGalleryNode.Parent == null)
            {
                Common.Manager.DeviceInSorter = true;
                Common.Manager.SelectedNode = Common.Data.FindNode(id);
                return;
            }

            switch (imageGalleryNode.Node.NodeType)
            {
                case NodeTypeEnum.DataGridSorter:
                    Common.Manager.SelectedNode = Common.Data.FindNode(id);
                    // A data-grid sorter node also selects its value only when its parent is a
                    // list-view sorter node. The value is stored both as the selected value and as
                    // the sorter's own value.
                    if (((Database.Node)imageGalleryNode.Node.parent).NodeType.Equals(NodeTypeEnum.ListViewSorter))
                    {
                        Common.Manager.SelectedValue = (Database.Value)imageGalleryNode.Node.DataEntity;
                        Common.Manager.SorterSelectedValue = Common.Manager.SelectedValue;

                    }
                    break;

                case NodeTypeEnum.ListViewSorter:
                    Common.Manager.SelectedNode = Common.Data.FindNode(id);
                    break;

                default:
                    break;
            }
        }

		/// <summary>
		/// Focus is taken back after selection, because selection handlers elsewhere may move it
		/// away.
		/// </summary>
		private void treeView_AfterSelect(object sender, TreeViewEventArgs args)
		{
		    OnSelectImageNode();

			treeView.Focus();
		}
		#endregion
		#region Properties
		/// <summary>
		/// Custom value.
		/// </summary>
		public object Value
		{
			get { return this.Tag; }
			set { this.Tag = value; }
		}

		#endregion

		#region Manager events
		private void Manager_FillSorter()
		{
			this.Repopulate();
		}
		#endregion
	}

}

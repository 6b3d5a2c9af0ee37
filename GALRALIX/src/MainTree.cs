/*
 * Shows the node hierarchy from Common.Data as a checkbox tree and keeps its selection and check
 * states in step with Common.Manager and Common.Data. The tree rebuilds itself when the database
 * is opened or acquired, empties itself when the database is cleared, and removes nodes when they
 * are deleted. Handlers for model events go through Invoke, so the tree is changed on the
 * control's own thread. Each MainTreeNode wraps one Node and shows its title with item counts.
 * Checking a node pushes its state down to its children and grid rows, then TopSetup recomputes
 * every ancestor from the states of its children. Every check state that changes is written back
 * through Common.Data.SetNodeState.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Collections;
using RennoVia.Controls.TalnelorTreeView;

namespace GALRALIX
{
	public class MainTree : TalnelorTreeView
	{
		delegate void SetNodeTextHandler (MainTreeNode node, string text);

		public delegate void PopulateEvent (Node node, MainTreeNode parent);

		/// <summary>
		/// The same list is given to Common.Manager, so other views can use the same node images.
		/// </summary>
		private ImageList stateImageList;
		/// <summary>
		/// Records whether OnExpand last expanded or collapsed the tree; Repopulate resets it to
		/// false, so the next toggle expands.
		/// </summary>
		private bool bExpanded = false;

		private System.ComponentModel.IContainer components;

		public MainTree()
		{
			this.InitializeComponent ();

			Common.Manager.StateImageList = this.stateImageList;
			// Keeps the selected node highlighted while the tree does not have focus.
			base.HideSelection = false;

			// Subscriptions start in the constructor, so the tree reacts to model and manager
			// events from the moment it is created.
			this.HookToModel ();
			this.HookToManager ();
		}

		private void InitializeComponent ()
		{
            this.components = new System.ComponentModel.Container ();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager (typeof (MainTree));
            // The order of the Add calls below fixes each image's index in its list.
            this.imageListPlusMinus = GetImagesPlusMinus ();
			this.imageListCheckBox = GetImagesCheckBox ();
			this.stateImageList = GetImagesList ();
			// 
			// this
			// 
			this.CheckBoxes = true;
			this.ImageIndex = 0;
			this.ImageList = this.stateImageList;
			this.Indent = 0;
			this.SelectedImageIndex = 0;
		}
		private static ImageList GetImagesPlusMinus ()
		{
			ImageList imageLists = new ImageList ();
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Minus.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Plus.ico"));
			return imageLists;
		}
		private static ImageList GetImagesCheckBox ()
		{
			ImageList imageLists = new ImageList ();
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Uncheck.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Check.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.CheckBackground.ico"));
			return imageLists;
		}
		public static ImageList GetImagesList ()
		{
			ImageList imageLists = new ImageList ();

            imageLists.ImageSize = new Size (16, 16);
            imageLists.TransparentColor = Color.Transparent;

            // An image's position in this list is its index. The trailing numbers mark positions
            // 0, 10 and 14.
            imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Phone.ico"));		//0
            imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Phonebook.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.SMS.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.CallsHistory.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Calendar.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Binary.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Image.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Tone.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Java.bmp"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Profile.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Folder.ico"));		//10
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Todo.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.GPRS.bmp"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Wap.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Locked.ico"));		//14
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Phone.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Phone.ico"));
			imageLists.Images.Add (Common.ResourceManager.GetImage ("TreeViewXP.Phone.ico"));
			return imageLists;
		}

		private void UnhookFromModel ()
		{
			Common.Model.DatabaseAcquired -= new DatabaseModel.Model.DatabaseAcquiredEventHandler(this.Model_DatabaseAcquired);
			Common.Model.DatabaseOpened -= new DatabaseModel.Model.DatabaseOpenedEventHandler(this.DatabaseOpened);
			Common.Model.DatabaseClearing -= new DatabaseModel.Model.DatabaseClearedEventHandler(this.DatabaseClearing);

			Common.Data.NodeCreated -= new DatabaseModel.Database.NodeCreatedEventHandler(this.NodeCreated);
			Common.Data.NodeDeleted -= new DatabaseModel.Database.NodeDeletedEventHandler(this.NodeDeleted);
		}

		private void HookToModel ()
		{
			Common.Model.DatabaseAcquired += new DatabaseModel.Model.DatabaseAcquiredEventHandler(this.Model_DatabaseAcquired);
			Common.Model.DatabaseOpened += new DatabaseModel.Model.DatabaseOpenedEventHandler(this.DatabaseOpened);
			Common.Model.DatabaseClearing += new DatabaseModel.Model.DatabaseClearedEventHandler(this.DatabaseClearing);

			Common.Data.NodeCreated += new DatabaseModel.Database.NodeCreatedEventHandler(this.NodeCreated);
			Common.Data.NodeDeleted += new DatabaseModel.Database.NodeDeletedEventHandler(this.NodeDeleted);
		}

		/// <summary>
		/// Builds the tree depth first. Top-level nodes go into this.Nodes with a repaint, and
		/// children come from Common.Data.GetNodes(node). A null node adds nothing.
		/// </summary>
		private void PopulateNode (Node node, MainTreeNode parent)
		{
			if (node == null)
			{
				return;
			}
			MainTreeNode myNode = new MainTreeNode (node);

			if (parent == null)
			{
				this.Nodes.Add (myNode);
				this.Refresh ();
			}
			else
			{
				parent.Nodes.Add (myNode);
			}
			foreach (Node child in Common.Data.GetNodes (node))
			{
				PopulateNode (child, myNode);
			}
		}

		/// <summary>
		/// Searches every top-level subtree in order and returns the first node whose wrapped Node
		/// equals the argument, or null if none matches. The cost grows with the size of the whole
		/// tree.
		/// </summary>
		private MainTreeNode FindNode (Node node)
		{
			if (node == null)
			{
				return null;
			}
			foreach (MainTreeNode childNode in this.Nodes)
			{
				MainTreeNode nd = FindNode (node, childNode);
				if (nd != null)
				{
					return nd;
				}
			}
			return null;
		}

		/// <summary>
		/// Pre-order search below pos, which must not be null; pos itself is checked before its
		/// children.
		/// </summary>
		private MainTreeNode FindNode (Node node, MainTreeNode pos)
		{
			if (pos.Node.Equals (node))
			{
				return pos;
			}
			foreach (MainTreeNode childNode in pos.Nodes)
			{
				MainTreeNode nd = FindNode (node, childNode);
				if (nd != null)
				{
					return nd;
				}
			}
			return null;
		}

		/// <summary>
		/// Model Database Opened EventHandler
		/// </summary>
		private void DatabaseOpened(object sender, System.EventArgs e)
		{
			Trace.Indent();
			Trace.WriteLine("DatabaseOpened event handler", this.ToString());
			// Invoke blocks until DatabaseOpenedInvoke has finished on the control's thread, and
			// only then does the trace indent unwind.
			this.Invoke(new System.EventHandler(this.DatabaseOpenedInvoke), new object[] {this, new System.EventArgs()});	
			Trace.Unindent();
		}

		/// <summary>
		/// Model Database Saved EventHandler
		/// </summary>
		private void Model_DatabaseSaved(object sender, System.EventArgs args)
		{
			this.Invoke(new System.EventHandler(DatabaseSavedInvoke), new object[] {this, new System.EventArgs()});	
		}
		/// <summary>
		/// DatabaseOpened WorkThread Synchronization
		/// </summary>
		private void DatabaseOpenedInvoke(object sender, System.EventArgs args)
		{
			Trace.Indent();
			Trace.WriteLine("DatabaseOpenedInvoke event handler", this.ToString());
			// Removes any child controls, rebuilds the node tree from Common.Data and repaints.
			this.Controls.Clear ();
			Repopulate ();
			this.Refresh ();
			Trace.Unindent();
		}
		/// <summary>
		/// DatabaseSaved WorkThread Synchronization
		/// </summary>
		private void DatabaseSavedInvoke(object sender, System.EventArgs args)
		{
			this.Controls.Clear ();
			Repopulate ();
			this.Refresh ();
		}		
		/// <summary>
		/// RepopulateInvoke WorkThread Synchronization
		/// </summary>
		private void RepopulateInvoke(object sender, System.EventArgs args)
		{
			Repopulate ();
		}

		private void DatabaseClearing ()
		{
			// When called from another thread, this method calls itself again through Invoke and
			// returns, so the clearing below only ever runs on the control's thread.
			if (this.InvokeRequired)
			{
				this.Invoke (new MethodInvoker (this.DatabaseClearing));
				return;
			}
			this.Controls.Clear ();
			this.Nodes.Clear ();
			this.Refresh ();
		}

		private void NodeDeleted (Node node)
		{
			// Removing a child makes the parent's check state recompute from its remaining
			// children and carry on up through TopSetup. A top-level node is simply removed.
			MainTreeNode keyValuePair = FindNode (node);
			if (keyValuePair != null)
			{
				if (keyValuePair.Parent != null)
				{
					MainTreeNode parent = (MainTreeNode) keyValuePair.Parent;
					parent.Nodes.Remove (keyValuePair);
					parent.TopSetup (parent.State);
				}
				else
				{
					this.Nodes.Remove (keyValuePair);
				}
			}
			this.Refresh ();
		}

		private void NodeCreated (Node node)
		{
		}

		private void OnSelectedNodeChanged (object sender, System.EventArgs e)
		{
			// Does nothing when the tree already shows the manager's node; otherwise it selects
			// the matching node, or clears the selection when the node is not in the tree.
			if (this.SelectedNode != null && (this.SelectedNode as MainTreeNode).Node == Common.Manager.SelectedNode)
			{
				return;
			}
			MainTreeNode myNode = FindNode (Common.Manager.SelectedNode);
			if (myNode != null)
			{
				this.SelectedNode = myNode;
			}
			else
			{
				this.SelectedNode = null;
			}
		}

		private void OnExpand (object sender, System.EventArgs e)
		{
			// Each call switches between ExpandAll and CollapseAll.
			this.bExpanded = !this.bExpanded;
			if (this.bExpanded)
			{
				this.ExpandAll ();
			}
			else
			{
				this.CollapseAll ();
			}
		}

		private void SetNodeText (MainTreeNode node, string text)
		{
			node.Text = text;
		}

		/// <summary>
		/// Post-order pass that appends counts to each node's current text and returns the node's
		/// ItemCount plus that of all its descendants. Example: a node with ItemCount 5 and two
		/// leaf children with 3 each; each child gets " ( 3 )" and returns 3, so the node gets " (
		/// 5/6 ) " and returns 11.
		/// </summary>
		private int SetChildNodeItemCountProcess (MainTreeNode node)
		{
			string text = node.Text;
			int	items = 0;
			foreach (MainTreeNode child in node.Nodes)
			{
				items = items + SetChildNodeItemCountProcess (child);
			}
			if (items == 0)
			{
				text = text + " ( " + node.ItemCount + " )";
			}
			else
			{
				text = text + " ( " + node.ItemCount + "/" + items + " ) ";
			}
			items = items + node.ItemCount;
	
			SetNodeText (node, text);
			return items;
		}

		/// <summary>
		/// With a root node, appends one plain total (its ItemCount plus all descendants) to the
		/// root's text. With null, runs the child pass on each top-level node.
		/// </summary>
		private void SetNodeItemCountProcess (MainTreeNode rootNode)
		{
			if (rootNode != null)
			{
				string	text = rootNode.Text;
				int		items = 0;

				foreach (MainTreeNode child in rootNode.Nodes)
				{
					items = items + SetChildNodeItemCountProcess (child);
				}
				items = items + rootNode.ItemCount;
				text = text + " " + items;
				SetNodeText (rootNode, text);
			}
			else
			{
				foreach (MainTreeNode child in this.Nodes)
				{
					SetChildNodeItemCountProcess (child);
				}			
			}
		}

		private void RefreshNode (object sender, System.EventArgs e)
		{
			Node	node = sender as Node;
			
			if (node != null)
			{
				foreach (MainTreeNode child in this.Nodes)
				{
					if (child.Node == node)
					{
						break;
					}
				}
			}
		}

		protected override void OnAfterSelect (TreeViewEventArgs e)
		{
			// When the manager already holds this node, the method returns early and
			// base.OnAfterSelect is skipped. This guard ends any round trip through
			// Manager_SelectedNodeChanged, which selects the same node again.
			if ((this.SelectedNode as MainTreeNode).Node == Common.Manager.SelectedNode)
			{
				return;
			}
			Common.Manager.SelectedNode = (this.SelectedNode as MainTreeNode).Node;
			this.Focus ();
			base.OnAfterSelect (e);
		}
		protected override void OnMouseDown (MouseEventArgs e)
		{
			// Select the node at the point of a right-click
			if (MouseButtons.Right == e.Button)
			{
				// A right click selects the node under the pointer before base handling runs, so
				// anything the base does with the click sees that node as the selected one.
				TreeNode node = this.GetNodeAt (e.X, e.Y);
				if (node != null && this.SelectedNode != node)
				{
					this.SelectedNode = node;
				}
			}
			base.OnMouseDown (e);
		}

		protected override void OnKeyDown (KeyEventArgs e)
		{
			// The Right arrow on a leaf asks the manager to move focus to the view container; the
			// key is still passed on to the base afterwards.
			if ((e.KeyData == Keys.Right) && this.SelectedNode != null && this.SelectedNode.Nodes.Count == 0)
			{
				Common.Manager.OnFocusViewContainer (null, null);
			}
			base.OnKeyDown (e);
		}

		public void Repopulate ()
		{
			Trace.WriteLine("Repopulate", "MainTree");
			this.Nodes.Clear ();
			bExpanded = false;
			// Nodes are only added when the data root has children. Selecting the first node
			// raises AfterSelect, which publishes that node to the manager.
			if (Common.Data.Root.Nodes.Count > 0)
			{
				foreach (Node node in Common.Data.GetNodes())
				{
					PopulateNode (node, null);
				}  
				this.RefreshNode (null, System.EventArgs.Empty);
				if (this.Nodes != null && this.Nodes[0] != null)
				{
					this.SelectedNode = this.Nodes [0];
				}
			}
		}

		private void CountSubItems ()
		{
			foreach (MainTreeNode node in this.Nodes)
			{
				node.CountSubItems ();
			}
		}

		public void HookToManager ()
		{
			Common.Manager.SelectedNodeChanged += new System.EventHandler(this.Manager_SelectedNodeChanged);
			Common.Manager.RowCheckChanged += new RowCheckChangedDelegate (this.Manager_RowCheckChanged);
		}

		public void UnhookFromManager ()
		{
			Common.Manager.SelectedNodeChanged -= new System.EventHandler(this.Manager_SelectedNodeChanged);
			Common.Manager.RowCheckChanged -= new RowCheckChangedDelegate (this.Manager_RowCheckChanged);
		}

		/// <summary>
		/// Manager SelectedNode Changed EventHandler
		/// </summary>
		public void Manager_SelectedNodeChanged(object sender, System.EventArgs args)
		{
			// When the manager's node is not in the tree, FindNode returns null and the selection
			// is cleared.
			this.SelectedNode = FindNode (Common.Manager.SelectedNode);
		}

		/// <summary>
		/// Model Database Acquired EventHandler
		/// </summary>
		private void Model_DatabaseAcquired()
		{
			// Rebuilds through Invoke on the control's thread; unlike the opened handler, this
			// path does not clear Controls or force a repaint.
			this.Invoke(new System.EventHandler(RepopulateInvoke), new object[] {this, System.EventArgs.Empty});		
		}
		/// <summary>
		/// Manager RowCheck Changed EventHandler
		/// </summary>
		private void Manager_RowCheckChanged (Node node)
		{
			// The node must be in the tree and must carry a GridValue, because the result of
			// FindNode and the DataEntity cast in ResetChecks are used without checks.
			MainTreeNode myNode = FindNode (node);
			myNode.ResetChecks();
			this.Refresh ();
		}
	}

	public class MainTreeNode : TalnelorTreeNode
	{
		private Node node = null;
		/// <summary>
		/// A value of -1 means ItemCount has not been worked out yet.
		/// </summary>
		private int itemCount = -1;
		private int subItemsCount = 0;

		/// <summary>
		/// Computed on first read and cached: the row count of a GridValue, otherwise 1. A node
		/// whose grid has 12 rows keeps reporting 12 even if the rows change later.
		/// </summary>
		public int ItemCount
		{
			get
			{
				if (itemCount == -1)
				{
					if (node.DataEntity != null && node.DataEntity is GridValue)
					{
						itemCount = ((GridValue)node.DataEntity).Rows.Count; 
					}
					else
					{
						itemCount = 1;
					}
				}
				return itemCount;
			}
		}

		/// <summary>
		/// NodeType is passed to the base as a number, and that number indexes the images from
		/// GetImagesList. The starting check state is read from Common.Data.
		/// </summary>
		public MainTreeNode (Node node) : base (node.Title, (int) node.NodeType, (int) node.NodeType)
		{
			this.node = node;
			this.CheckStatus = Common.Data.GetNodeState (node);
			subItemsCount = this.node.SubItemsCount;
			SetSubItemsCount ();
		}

		/// <summary>
		/// Sets each node's count to its own ItemCount plus the counts of all its descendants,
		/// refreshes the text of each node in the subtree and returns the total.
		/// </summary>
		public int CountSubItems ()
		{
			subItemsCount = 0;
			foreach (MainTreeNode child in this.Nodes)
			{
				subItemsCount = subItemsCount + child.CountSubItems ();
			}
			subItemsCount = subItemsCount + this.ItemCount;
			SetSubItemsCount ();
			return subItemsCount;
		}

		private void SetSubItemsCount ()
		{
			// Under ServiceEnum.Adaptive the count shown is the cached ItemCount; under any other
			// service it is the Node's own ItemCount.
			int itemCount = (Common.Service == ServiceEnum.Adaptive) ? this.ItemCount : node.ItemCount;
			// The text is rebuilt from the title each time, so repeated calls do not stack counts.
			this.Text = node.Title;
			// A single count is shown for non-folders or when the sub-item count equals the node's
			// ItemCount. Otherwise both are shown: a folder with ItemCount 4 and 10 sub-items gets
			// "Title ( 4/10 ) " outside Adaptive.
			if ((subItemsCount == node.ItemCount) || !node.IsFolder ())
			{
				this.Text = this.Text + " ( " + itemCount + " )";
			}
			else
			{
				this.Text = this.Text + " ( " + itemCount + "/" + subItemsCount + " ) ";
			}
		}

		public Node Node
		{
			get
			{
				return node;
			}
		}

		public virtual System.Windows.Forms.CheckState State
		{
			get
			{
				return this.CheckStatus;
			}
			// The setter stores the state in Common.Data as well as on the tree node.
			set
			{
				this.CheckStatus = value;
				Common.Data.SetNodeState (node, value);
			}
		}

		protected override void OnCheck ()
		{
			base.OnCheck ();
			// A check never leaves a node indeterminate; that state becomes Unchecked before it is
			// stored and pushed down.
			if (CheckState.Indeterminate == this.CheckStatus)
			{
				this.CheckStatus = CheckState.Unchecked;
			}
			Common.Data.SetNodeState (node, this.CheckStatus);
			// Descendants are updated first, then ancestors are recomputed through the parent's
			// TopSetup, and the tree repaints last.
			SetSubNodesState (this.CheckStatus);
			if (this.Parent != null)
			{
				((MainTreeNode) this.Parent).TopSetup (this.CheckStatus);
			}
			this.TreeView.Refresh ();
		}

		/// <summary>
		/// Recursively gives every descendant the same state, and marks every row of any GridValue
		/// in the subtree through SetRowsState. ModelNodeCheckChanged is raised once for each node
		/// visited.
		/// </summary>
		protected virtual void SetSubNodesState (CheckState state)
		{
			foreach (MainTreeNode child in this.Nodes)
			{
				Common.Data.SetNodeState (child.node, state);
				child.State = state;
				child.SetSubNodesState (state);
			}

			if (this.node.DataEntity is GridValue)
			{
				RowsCollection rows = ((GridValue)this.node.DataEntity).Rows;
				foreach (Row row in rows)
				{
					Common.Data.SetRowsState (row, state);
				}
			}
			Common.Manager.ModelNodeCheckChanged ();
		}

		public virtual void ResetChecks ()
		{
			// The node's check state is derived only from its rows; a DataEntity that is not a
			// GridValue makes the cast throw.
			RowsCollection rows = (((GridValue)this.node.DataEntity)).Rows;
			this.CheckStatus = RowsChecks (rows);

			Common.Data.SetNodeState (node, this.CheckStatus);
			if (this.Parent != null)
			{
				((MainTreeNode) this.Parent).TopSetup (this.CheckStatus);
			}
		}

		/// <summary>
		/// Any indeterminate child, or a mix of checked and unchecked children, makes this node
		/// Indeterminate. Otherwise any checked child makes it Checked, and no children or all
		/// unchecked makes it Unchecked. Example: Checked, Checked, Unchecked gives Indeterminate.
		/// The recomputation repeats at each parent up to the root.
		/// </summary>
		public virtual void TopSetup (CheckState state)
		{
			int	nChecked = 0, nUnchecked = 0, nIndeterminate = 0, nCount = 0;
			foreach (MainTreeNode child in this.Nodes)
			{
				if (child.CheckStatus == CheckState.Checked)
				{
					nChecked++;
				}
				if (child.CheckStatus == CheckState.Unchecked)
				{
					nUnchecked++;
				}
				if (child.CheckStatus == CheckState.Indeterminate)
				{
					nIndeterminate++;
				}
				if (!child.Node.Deleted)
				{
					nCount++;
				}
			}
			if (nIndeterminate > 0
				|| ((nChecked > 0) && (nUnchecked > 0)))
			{
				this.State = CheckState.Indeterminate;
			}
			else if (nChecked > 0)
			{
				this.CheckStatus = CheckState.Checked;
			}
			else
			{
				this.CheckStatus = CheckState.Unchecked;
			}
			Common.Data.SetNodeState (node, this.CheckStatus);

			if (this.Parent != null)
			{
				((MainTreeNode) this.Parent).TopSetup (this.State);
			}
		}

		/// <summary>
		/// An empty collection leaves both flags true and returns Checked. Rows read as checked,
		/// unchecked, checked give Indeterminate.
		/// </summary>
		protected virtual CheckState RowsChecks (RowsCollection rc)  
		{
			bool	allChecked = true;
			bool	allUnchecked = true;

			foreach (Row row in rc)
			{
				if (Common.Data.GetRowChecked (row) == true)
				{
					allUnchecked = false;
				}
				else
				{
					allChecked = false;
				}
			}
			if (allChecked)
			{
				return CheckState.Checked;
			}
			if (allUnchecked)
			{
				return CheckState.Unchecked;
			}
			return CheckState.Indeterminate;
		}
	}
}

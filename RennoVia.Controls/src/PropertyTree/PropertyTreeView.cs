/*
 * Shows property pages and folders as a TreeView and keeps the page of the selected node visible.
 * Selecting a page node shows it and records its position in its parent folder. Selecting a folder
 * expands it and shows the child page last recorded there. Mouse clicks and ChangePropertyPage
 * both lead through treeView's BeforeSelect into the SelectedPropertyPage setter. The setter hides
 * the old page, shows the new one, raises ChangePage and collapses the sibling nodes. Image
 * indices 0 and 1 mark folders and 2 and 3 mark pages, matching what PropertyTreeControl assigns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.PropertyTree
{
	/// <summary>
	/// Summary description for PropertyPageCollectionVIew.
	/// </summary>
	public class PropertyTreeView : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.ImageList imageList;
		
		/// <summary>
		/// True until the first OnPaint has run.
		/// </summary>
		private bool FirstPaint = true;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public PropertyTreeView()
		{			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			Init();
		}

		/// <summary>
		/// Node whose page is currently shown; null before any selection or after an empty folder
		/// is chosen.
		/// </summary>
		TreeNode selectedPropertyPage;

		/// <summary>
		/// Hides lines, plus/minus buttons and root lines, so folders open and close only through
		/// the selection and click handlers below.
		/// </summary>
		private void Init()
		{
			treeView.ShowLines = false;
			treeView.ShowPlusMinus = false;
			treeView.ShowRootLines = false;
			treeView.CheckBoxes = false;
			this.treeView.ImageList = this.imageList;

		}

		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertyTreeView));
			this.treeView = new System.Windows.Forms.TreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.ImageIndex = -1;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.Name = "treeView";
			this.treeView.SelectedImageIndex = -1;
			this.treeView.Size = new System.Drawing.Size(176, 344);
			this.treeView.TabIndex = 0;			
			this.treeView.MouseDown +=new MouseEventHandler(propertyTreeView_MouseDown);
			this.treeView.BeforeSelect +=new TreeViewCancelEventHandler(propertyTreeView_BeforeSelect);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// propertyTreeView
			// 
			this.Controls.Add(this.treeView);
			this.Name = "PropertyTreeView";
			this.Size = new System.Drawing.Size(176, 344);
			this.ResumeLayout(false);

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

		protected override void OnPaint(PaintEventArgs e)
		{
			if (FirstPaint) 
			{					
				// On the first paint only, adds and immediately removes a node whose text is a
				// long run of spaces, then clears the flag so later paints skip this.
				TreeNode node = new TreeNode("                                                                                          ");
				Nodes.Add(node);
				Nodes.Remove(node);
				FirstPaint = false;
			}	
			base.OnPaint (e);
		}
		
		/// <summary>
		/// Свойство, которое позволяет добавлять конейнер PropertyPageCollection
		/// </summary>
		public TreeNodeCollection Nodes 
		{
			get
			{
				return treeView.Nodes;
			}
		}
		/// <summary>
		/// Текущая выбраная страница
		/// </summary>
		public TreeNode SelectedPropertyPage 
		{
			// The old page gets OnLeavePage and is hidden before the new one is shown; then
			// ChangePage is raised and the new page gets OnEnterPage. A node whose Tag is not a
			// PropertyPage, such as a folder, is neither hidden nor shown, but its siblings are
			// still collapsed. Setting null hides the old page and shows nothing.
			set 
			{
				PropertyPage pageCurrent = new PropertyPage();
				if (selectedPropertyPage != null)
				{					
					pageCurrent = selectedPropertyPage.Tag as PropertyPage;
					if (pageCurrent != null)
					{
						pageCurrent.OnLeavePage();
						pageCurrent.Visible = false;
						selectedPropertyPage.ImageIndex = 2;
					}
				}

				selectedPropertyPage = value;			
			
				if (selectedPropertyPage != null) 
				{				
					pageCurrent = selectedPropertyPage.Tag as PropertyPage;	
					if (pageCurrent != null)
					{
						pageCurrent.Visible = true;
						OnChangePage(pageCurrent);
						pageCurrent.OnEnterPage();
						selectedPropertyPage.ImageIndex = 3;
					}
					CollapseNearNodes(selectedPropertyPage);
				}
			
			}
			get 
			{
				return selectedPropertyPage;
			}
		}

		/// <summary>
		/// Событие щелчка по иконке папка - события.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void propertyTreeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs args)
		{
			// Handles a click on the node that is already selected by toggling a folder itself.
			// Collapsing resets both image indices to 0, and expanding sets the selected image to
			// 1.
			TreeNode currentNode = treeView.GetNodeAt(args.X, args.Y);
			if ((treeView.SelectedNode != null) && (currentNode != null))
			{	
				if (currentNode.Equals(treeView.SelectedNode))
				{					
					PropertyFolder propFolder = currentNode.Tag as PropertyFolder;

					if (propFolder != null)
					{
						if (treeView.SelectedNode.IsExpanded)
						{
							treeView.SelectedNode.Collapse();
							treeView.SelectedNode.SelectedImageIndex = 0;
							treeView.SelectedNode.ImageIndex = 0;
						}
						else 
						{
							treeView.SelectedNode.Expand();
							treeView.SelectedNode.SelectedImageIndex = 1;
						}
					}
				}
			}
		}
		/// <summary>
		/// Событие перед выбором узла
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void propertyTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs args)
		{
			if (args.Node != null)
			{
				// The previously selected node is collapsed before the new one takes over.
				if (treeView.SelectedNode != null) treeView.SelectedNode.Collapse();
				PropertyPage page = args.Node.Tag as PropertyPage;
				if(page != null)
				{					
					SelectedPropertyPage = args.Node;						
					this.OpenParentNodes(args.Node);
					SaveIndexOfSelectedPage(args.Node);
				}				
				else
				{
					// Folder branch: expands the folder and selects the child at the index the
					// folder stored, which defaults to 0. For example, a folder whose second page
					// was viewed last reopens on index 1. An empty folder leaves no page shown.
					args.Node.Expand();
					args.Node.SelectedImageIndex = 1;				
					this.OpenParentNodes(args.Node);						
					if (args.Node.Nodes.Count != 0) 						
						SelectedPropertyPage = args.Node.Nodes[LoadIndexOfSelectedPage(args.Node)];
					else
						SelectedPropertyPage = null;										
				}
				CollapseNearNodes(args.Node);
			}
		}		

		private void OpenParentNodes(TreeNode treeNode)
		{			
			if (treeNode.Parent != null) 			
			{				
				treeNode.Parent.ImageIndex = 1;
			}
		}

		/// <summary>
		/// Precondition: the node's Tag must be a PropertyFolder, since the direct cast throws
		/// otherwise, and the stored index must lie within the node's child count.
		/// </summary>
		int LoadIndexOfSelectedPage(TreeNode treeNode) 
		{
			PropertyFolder propertyFolder = (PropertyFolder)treeNode.Tag;
			return propertyFolder.SelectedPropertyPage;
		}

		/// <summary>
		/// Stores the node's position among its siblings in the parent folder, so that selecting
		/// the folder again reopens this page; root nodes store nothing.
		/// </summary>
		void SaveIndexOfSelectedPage(TreeNode treeNode) 
		{
			int indexPage = -1;
			if (treeNode.Parent != null) 
			{
				indexPage = treeNode.Parent.Nodes.IndexOf(treeNode);
				PropertyFolder propertyFolder = (PropertyFolder)treeNode.Parent.Tag;
				if (propertyFolder != null) 
				{					
					propertyFolder.SelectedPropertyPage = indexPage;
					treeNode.Parent.Tag = propertyFolder;
				}
			}			
		}

		/// <summary>
		/// Collapses every sibling at the node's level (the root list when the node has no parent)
		/// and leaves the node itself as it was.
		/// </summary>
		private void CollapseNearNodes(TreeNode treeNode)
		{
			int index = -1;
			if (treeNode.Parent == null) 
			{
				index = treeView.Nodes.IndexOf(treeNode);
				for (int i=0; i < treeView.Nodes.Count; i++) 
				{
					if (!i.Equals(index)) 
					{
						treeView.Nodes[i].Collapse();
					}
				}
			}
			else 
			{
				index = treeNode.Parent.Nodes.IndexOf(treeNode);
				for (int i=0; i < treeNode.Parent.Nodes.Count; i++) 
				{
					if (!i.Equals(index)) 
					{
						treeNode.Parent.Nodes[i].Collapse();
					}
				}
			}

		}


		/// <summary>
		/// Depth-first search from the roots that returns the first node whose Tag equals page, or
		/// null if there is none.
		/// </summary>
		private TreeNode FindNode(PropertyPage page)
		{
			foreach(TreeNode node in treeView.Nodes)
			{
				if (node.Tag.Equals(page)) 
				{
					return node;
				}
				TreeNode tempNode = this.FindNode(node, page);
				if (tempNode != null) return tempNode;

			}
			return null;
		}


		private TreeNode FindNode(TreeNode nodeParent, PropertyPage page)
		{
			foreach(TreeNode node in nodeParent.Nodes)
			{
				if (node.Tag.Equals(page)) 
				{
					return node;			
				}
				TreeNode tempNode = this.FindNode(node, page);
				if (tempNode != null) return tempNode;				
			}

			return null;
		}

		/// <summary>
		/// A root page is selected through treeView.SelectedNode, which runs BeforeSelect. For a
		/// page inside a folder, the index is saved first so that selecting the folder reopens on
		/// this page. If the folder is already selected, the page is set directly instead of
		/// selecting the folder again.
		/// </summary>
		public void ChangePropertyPage(PropertyPage page)
		{
			TreeNode node = FindNode(page);
			if (node != null) 
			{
				if (node.Parent == null) 
				{	
					treeView.SelectedNode = node;
				}
				else 
				{
					SaveIndexOfSelectedPage(node);				
					if (treeView.SelectedNode == node.Parent)
						SelectedPropertyPage = node;
					else
						treeView.SelectedNode = node.Parent;
				}					
			}
			// Focus returns to the tree whether or not the page was found.
			treeView.Focus();


		}
		
		private event EventHandler _ChangePage;

		/// <summary>
		/// Событе изменения страницы.
		/// </summary>
		public event EventHandler ChangePage
		{
			add
			{
				_ChangePage += value;
			}
			remove
			{
				_ChangePage -= value;
			}
		}

		/// <summary>
		/// The page argument is not passed on: subscribers receive this view as sender and empty
		/// EventArgs.
		/// </summary>
		public virtual void OnChangePage(PropertyPage PropertyPage)
		{
			if (_ChangePage != null)
					_ChangePage(this, new EventArgs());
		}
	}
}

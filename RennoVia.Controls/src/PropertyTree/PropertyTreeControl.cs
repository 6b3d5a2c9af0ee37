/*
 * Builds a settings dialog: a PropertyTreeView docked on the left, a page panel filling the rest,
 * and a bottom strip with OK, Cancel and Apply buttons, with a two-pixel separator drawn above the
 * strip. AddPropertyPage puts each page or folder into the tree under the folder path it names and
 * parks the page, hidden, in the page panel. After that, the tree view decides which page is
 * visible. Button clicks reach the page of the selected node first and this control's own
 * subscribers second. Page changes in the tree are raised again as this control's ChangePage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace RennoVia.Controls.PropertyTree
{
	/// <summary>
	/// Summary description for PropertyPageCollection.
	/// </summary>
	public class PropertyTreeControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Bottom strip that holds the three buttons.
		/// </summary>
		private System.Windows.Forms.Panel panelControl;
		/// <summary>
		/// Its SelectedPropertyPage node decides which page is shown and which page receives the
		/// button clicks.
		/// </summary>
		private PropertyTreeView propertyTreeView;
		private System.Windows.Forms.Panel panelLine;
		private System.Windows.Forms.Panel panelPage;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Button buttonOk;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PropertyTreeControl()
		{			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Backing delegates for the public events below: the explicit add and remove accessors
		/// only forward to them, and the On... methods invoke them.
		/// </summary>
		private event EventHandler ok_Click;
		private event EventHandler cancel_Click;
		private event EventHandler apply_Click;
		private event EventHandler _ChangePage;

		/// <summary>
		/// Событие нажатия кнопки OK.
		/// </summary>
		public event EventHandler OKClick
		{
			add
			{
				ok_Click += value;
			}
			remove
			{
				ok_Click -= value;
			}
		}

		/// <summary>
		/// Событие нажатия кнопки Cancel.
		/// </summary>
		public event EventHandler CancelClick
		{
			add
			{
				cancel_Click += value;
			}
			remove
			{
				cancel_Click -= value;
			}
		}

		/// <summary>
		/// Событие нажатия кнопки Apply.
		/// </summary>
		public event EventHandler ApplyClick
		{
			add
			{
				apply_Click += value;
			}
			remove
			{
				apply_Click -= value;
			}
		}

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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelControl = new System.Windows.Forms.Panel();
			this.buttonApply = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.propertyTreeView = new PropertyTreeView();
			this.panelLine = new System.Windows.Forms.Panel();
			this.panelPage = new System.Windows.Forms.Panel();
			this.panelControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelControl
			// 
			this.panelControl.Controls.Add(this.buttonApply);
			this.panelControl.Controls.Add(this.buttonCancel);
			this.panelControl.Controls.Add(this.buttonOk);
			this.panelControl.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelControl.Location = new System.Drawing.Point(0, 316);
			this.panelControl.Name = "panelControl";
			this.panelControl.Size = new System.Drawing.Size(576, 45);
			this.panelControl.TabIndex = 0;
			// 
			// buttonApply
			// 
			this.buttonApply.Location = new System.Drawing.Point(384, 8);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.TabIndex = 1;
			this.buttonApply.Text = "Apply";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(464, 8);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 0;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.Location = new System.Drawing.Point(304, 8);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Text = "OK";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);			
			// 
			// propertyTreeView
			// 
			this.propertyTreeView.Dock = System.Windows.Forms.DockStyle.Left;
			this.propertyTreeView.Location = new System.Drawing.Point(0, 0);
			this.propertyTreeView.Name = "propertyTreeView";
			this.propertyTreeView.SelectedPropertyPage = null;
			this.propertyTreeView.Size = new System.Drawing.Size(150, 316);
			this.propertyTreeView.TabIndex = 1;
			this.propertyTreeView.ChangePage += new System.EventHandler(propertyTreeView_ChangePage);
			// 
			// panelLine
			// 
			this.panelLine.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelLine.Location = new System.Drawing.Point(150, 314);
			this.panelLine.Name = "panelLine";
			this.panelLine.Size = new System.Drawing.Size(426, 2);
			this.panelLine.TabIndex = 2;
			this.panelLine.Paint += new System.Windows.Forms.PaintEventHandler(this.panelLine_Paint);
			// 
			// panelPage
			// 
			this.panelPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelPage.Location = new System.Drawing.Point(150, 0);
			this.panelPage.Name = "panelPage";
			this.panelPage.Size = new System.Drawing.Size(426, 314);
			this.panelPage.TabIndex = 3;
						
			this.Controls.Add(this.panelPage);
			this.Controls.Add(this.panelLine);
			this.Controls.Add(this.propertyTreeView);
			this.Controls.Add(this.panelControl);
			this.Name = "PropertyTreeControl";
			this.Size = new System.Drawing.Size(576, 361);
			this.Paint += new PaintEventHandler(PropertyTreeControl_Paint);
			this.panelControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Registers a page or folder. Parents must be added before their children, because the
		/// ParentPath lookup only finds folders already in the tree.
		/// </summary>
		public void AddPropertyPage(PropertyPageBase propertyPage)
		{
			bool isFolderPage = true;
			if (!(propertyPage is PropertyFolder)) 
				isFolderPage = false;
						
			TreeNode node = new TreeNode(propertyPage.PageName);
			node.Tag = propertyPage;
			
			// Starts hidden; PropertyTreeView.SelectedPropertyPage makes it visible when its node
			// is selected.
			propertyPage.Visible = false;
			propertyPage.Dock = DockStyle.Left;
			
			
			propertyPage.PropertyTreeControl = this;
			
			// Folders use image 0 normally and 1 when selected, and pages use 2 and 3.
			// PropertyTreeView reuses the same numbers when it opens folders and switches pages.
			if (isFolderPage)
			{
				node.ImageIndex = 0;
				node.SelectedImageIndex = 1;
			}
			else
			{
				node.ImageIndex = 2;
				node.SelectedImageIndex = 3;
			}

			// An empty ParentPath places the node at the root of the tree.
			if (propertyPage.ParentPath.Equals(string.Empty))
			{
				propertyTreeView.Nodes.Add(node);
			}
			else 
			{
				// The path is split on backslashes, so "General\Display" becomes ["General",
				// "Display"] and the node goes into the child "Display" of the root folder
				// "General". A missing segment throws PathToFolderExits and nothing is added.
				string[] folders = propertyPage.ParentPath.Split(new char [] {'\\'});
				TreeNode nodeParent = this.FindNode(folders);
				nodeParent.Nodes.Add(node);
			}

			panelPage.Controls.Add(propertyPage);
		}

		/// <summary>
		/// Walks the path from the root one segment at a time, each time searching only the
		/// children of the node found for the previous segment. It returns the node for the last
		/// segment and throws PathToFolderExits naming the first segment that is not found.
		/// </summary>
		private TreeNode FindNode(string[] names)
		{
			int pos = 0;

			TreeNode nodeCurrent = new TreeNode();
			TreeNode nodeParent = new TreeNode();
			if (names.Length == 1) 
			{
				pos = this.FindIndexNode(propertyTreeView.Nodes, names[0]);
				if (pos == -1) 
				{
					throw new PathToFolderExits("Folder  \"" + names[0] + " \" does not exists ");
				}
				nodeCurrent = propertyTreeView.Nodes[pos];
			}
			else 
			{
				
				pos = this.FindIndexNode(propertyTreeView.Nodes, names[0]);
				if (pos == -1) 
				{
					throw new PathToFolderExits("Folder  \"" + names[0] + " \" does not exists ");
				}
				nodeParent = propertyTreeView.Nodes[pos];

				for (int i=1; i < names.Length; i++) 
				{	
					pos = FindIndexNode(nodeParent.Nodes, names[i]);
					if (pos == -1) 
					{
						throw new PathToFolderExits("Folder  \"" + names[i] + " \" does not exists ");
					}
					nodeCurrent = nodeParent.Nodes[pos];
					nodeParent = nodeCurrent;
				}
			}
			return nodeCurrent;
		}

		/// <summary>
		/// Returns the index of the first node whose text equals name exactly (a case-sensitive
		/// string.Equals), or -1 if there is none; with duplicate names the first one wins.
		/// </summary>
		private int FindIndexNode(TreeNodeCollection collection, string name) 
		{
			int index = -1;
			foreach (TreeNode node in collection) 
			{
				if (node.Text.Equals(name)) 
				{
					index = collection.IndexOf(node);
					return index;
				}
			}
			return index;
		}

		/// <summary>
		/// The tree view finds the node holding this page and selects it.
		/// </summary>
		public void ChangePropertyPage(PropertyPage propertyPage)
		{
			propertyTreeView.ChangePropertyPage(propertyPage);
		}

		private void panelLine_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Draws two one-pixel lines, dark at y 0 and light at y 1, each inset 10 pixels from
			// both ends; with the panel 426 wide they run from x 10 to x 416.
			g.DrawLine(new Pen(SystemColors.ControlDark), 10, 0, panelLine.Size.Width - 10, 0);
			g.DrawLine(new Pen(SystemColors.ActiveCaptionText), 10, 1, panelLine.Size.Width - 10, 1);
		}

		//event OKClick
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			OnOKClick();
		}
		//event CancelClick
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			OnCancelClick();
		}
		//event Apply
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			OnApplyClick();
		}

		/// <summary>
		/// Raises the tree view's ChangePage again with this control, not the view, as sender.
		/// </summary>
		private void propertyTreeView_ChangePage(object sender, EventArgs e)
		{			
			if (_ChangePage != null)
					_ChangePage(this, new EventArgs());
		}

		/// <summary>
		/// Focus moves to the tree when this control paints, unless a control on the page has focus.
		/// </summary>
		private void PropertyTreeControl_Paint(object sender, PaintEventArgs e)
		{
			if (!this.panelPage.ContainsFocus)
				this.propertyTreeView.Focus();
		}
			

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		/// <summary>
		/// The selected node's page gets OnOKClick before this control's OKClick subscribers run. A
		/// selected folder, or no selection, skips the page step because the as-cast yields null.
		/// </summary>
		public virtual void OnOKClick()
		{
			PropertyPage propertyPage = propertyTreeView.SelectedPropertyPage != null ? propertyTreeView.SelectedPropertyPage.Tag as PropertyPage : null;
			if (propertyPage != null) 
			{
				propertyPage.OnOKClick();	
			}
			if (ok_Click != null)
				ok_Click(this, new EventArgs());
		}
		/// <summary>
		/// Same order as OnOKClick: first the selected page's cancel handlers, then this control's.
		/// </summary>
		public virtual void OnCancelClick()
		{
			PropertyPage propertyPage = propertyTreeView.SelectedPropertyPage != null ? propertyTreeView.SelectedPropertyPage.Tag as PropertyPage : null;
			if (propertyPage != null) 
			{
				propertyPage.OnCancelClick();	
			}
			if (cancel_Click != null)
				cancel_Click(this, new EventArgs());
		}
		/// <summary>
		/// Same order for Apply: first the selected page, then this control's subscribers.
		/// </summary>
		public virtual void OnApplyClick()
		{
			PropertyPage propertyPage = propertyTreeView.SelectedPropertyPage != null ? propertyTreeView.SelectedPropertyPage.Tag as PropertyPage : null;
			if (propertyPage != null) 
			{
				propertyPage.OnApplyClick();	
			}
			if (apply_Click != null)
				apply_Click(this, new EventArgs());
		}
		/// <summary>
		/// Raises ChangePage on request, without the tree having changed page.
		/// </summary>
		public virtual void OnChangePage()
		{
			if (_ChangePage != null)
				_ChangePage(this, new EventArgs());
		}

		/// <summary>
		/// Доступность кнопки Cancel.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool CancelEnable
		{
			// Reads and writes the button's Enabled state directly. The attributes keep it out of
			// designer serialization and the property grid, and OkEnable and ApplyEnable work the
			// same way.
			get
			{
				return this.buttonCancel.Enabled;
			}
			set
			{
				this.buttonCancel.Enabled = value;
			}
		}
		/// <summary>
		/// Доступность кнопки Ok.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool OkEnable
		{
			get
			{
				return this.buttonOk.Enabled;
			}
			set
			{
				this.buttonOk.Enabled = value;
			}
		}
		/// <summary>
		/// Доступность кнопки Apply.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool ApplyEnable
		{
			get
			{
				return this.buttonApply.Enabled;
			}
			set
			{
				this.buttonApply.Enabled = value;
			}
		}
	}


	/// <summary>
	/// Thrown by FindNode when a ParentPath segment names no existing folder; each constructor only
	/// passes its arguments to Exception.
	/// </summary>
	public class PathToFolderExits : Exception 
	{
		public PathToFolderExits():base()
		{}
		public PathToFolderExits(string message):base(message)
		{}
		public PathToFolderExits(string message, Exception innerException): base(message, innerException)
		{}
		public PathToFolderExits(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context): base(info, context)
		{}
	}
}

using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace RennoVia.Controls.TalnelorTreeView
{
	/// <summary>
	/// The TalnelorTreeView class.
	/// </summary>
	public class TalnelorTreeView : System.Windows.Forms.TreeView
	{

		private const int WM_HSCROLL		= 0x0114; 

		private const int WM_VSCROLL		= 0x0115; 

		private System.ComponentModel.IContainer components;
	
		public System.Windows.Forms.ImageList imageListPlusMinus;
		public System.Windows.Forms.ImageList imageListCheckBox;


		public Point[] regions;
		public Point[] regions_with_pictures;
		public Point[] regions_without_pictures;

		/// <summary>
		/// Offsets from a node's Bounds.X, one per NodeRegion value: left of the text come the
		/// picture, the check box and the +/- box, 19 pixels (a 16-pixel icon and a gap) each.
		/// </summary>
		public TalnelorTreeView()
		{
			this.regions_with_pictures = new Point[] { new Point(-57, 0), new Point(-38, 0), new Point(-19, 0), new Point(0, 0) };
			this.regions_without_pictures = new Point[] { new Point(-38, 0), new Point(-19, 0), new Point(0, 0), new Point(0, 0) };
			this.regions = this.regions_without_pictures;
		}

		/// <summary>
		/// InitializeComponent.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TalnelorTreeView));
			this.imageListCheckBox = new System.Windows.Forms.ImageList(components);
			this.imageListPlusMinus = new System.Windows.Forms.ImageList(components);

			this.imageListCheckBox.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListCheckBox.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListCheckBox.ImageStream")));
			this.imageListCheckBox.TransparentColor = System.Drawing.Color.Transparent;

			this.imageListPlusMinus.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListPlusMinus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPlusMinus.ImageStream")));
			this.imageListPlusMinus.TransparentColor = System.Drawing.Color.Transparent;

			this.BackColor = System.Drawing.SystemColors.Window;

		}

		/// <summary>
		/// OnBeforeExpand method.
		/// </summary>
		/// <param name="e">TreeViewCancelEventArgs.</param>
		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			// Redraw is held from here until OnAfterExpand calls EndUpdate (or released here if the
			// expand is cancelled), so adding or removing
			// child nodes does not repaint the owner-drawn tree at every step.
			this.BeginUpdate();
			base.OnBeforeExpand (e);
			if (e.Cancel) this.EndUpdate();
		}

		/// <summary>
		/// OnAfterExpand method.
		/// </summary>
		/// <param name="e">TreeViewEventArgs.</param>
		protected override void OnAfterExpand(TreeViewEventArgs e)
		{
			this.EndUpdate();
			base.OnAfterExpand(e);
		}
	
		/// <summary>
		/// OnBeforeCollapse method.
		/// </summary>
		/// <param name="e">TreeViewCancelEventArgs.</param>
		protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
		{
			// Paired with the EndUpdate in OnAfterCollapse, as for expanding.
			this.BeginUpdate();
			base.OnBeforeCollapse (e);
			if (e.Cancel) this.EndUpdate();
		}

		/// <summary>
		/// OnAfterCollapse method.
		/// </summary>
		/// <param name="e">TreeViewEventArgs.</param>
		protected override void OnAfterCollapse(TreeViewEventArgs e)
		{
			this.EndUpdate();
			base.OnAfterCollapse (e);
		}

		/// <summary>
		/// OnPaint method.
		/// </summary>
		/// <param name="e">PaintEventArgs.</param>
		protected override void OnPaint(PaintEventArgs e)
		{

			// Nodes look up column offsets in regions by NodeRegion index. Both arrays must hold
			// one Point per NodeRegion value, in that order.
			if (this.ImageList == null)
			{
				this.regions = regions_without_pictures;
			}
			else
			{
				this.regions = regions_with_pictures;
			}
			
			// Only root nodes are visited here, because each node repaints its own children. Every
			// node must be a TalnelorTreeNode, or this cast throws.
			foreach(TalnelorTreeNode to in this.Nodes)
			{
				to.Repaint(e.Graphics);
			}
		}

		/// <summary>
		/// OnMouseDown method.
		/// </summary>
		/// <param name="e">MouseEventArgs.</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// GetNodeAt returns null when the click lands below the last node. A click that expanded
			// or collapsed the node (Mono's box lies under the check box) is not a click on its parts.
			TalnelorTreeNode to = (TalnelorTreeNode) this.GetNodeAt(e.X, e.Y);
			bool expanded = (to != null) && to.IsExpanded;
			base.OnMouseDown (e);
			if (to != null && to.IsExpanded == expanded) to.OnMouseDown(e);
		}

		/// <summary>
		/// OnKeyDown method.
		/// </summary>
		/// <param name="e">KeyEventArgs.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				// The empty BeginUpdate/EndUpdate pair forces a full redraw, so the self-drawn
				// lines and boxes are repainted after a page jump.
				case Keys.PageUp:
				case Keys.PageDown:
					this.BeginUpdate();
					this.EndUpdate();
					break;
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// WndProc method.
		/// </summary>
		/// <param name="m">Message.</param>
		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				// Scrolling gets the same forced redraw. The message still reaches base.WndProc
				// afterwards.
				case WM_VSCROLL:
				{
					this.BeginUpdate();
					this.EndUpdate();
					break;	
				}

				case WM_HSCROLL:
				{
					this.BeginUpdate();
					this.EndUpdate();
					break;
				}

			}
			base.WndProc(ref m);
		}
	}
}

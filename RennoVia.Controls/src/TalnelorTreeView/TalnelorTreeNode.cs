/*
 * Draws a tree node by hand and holds a three-state check mark for it. During painting the owning
 * TalnelorTreeView calls Repaint on each root. Each node draws its connector lines, +/- box,
 * check-box image, icon and text at offsets from the view's regions array, then repaints its
 * children. For a click, OnMouseDown finds the region under the cursor; on the check box it cycles
 * the state and refreshes the view. Each node must sit in a TalnelorTreeView and have
 * TalnelorTreeNode children, as the casts require.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace RennoVia.Controls.TalnelorTreeView
{
	/// <summary>
	/// The TalnelorTreeNode class.
	/// </summary>
	public class TalnelorTreeNode : TreeNode
	{
		
		/// <summary>
		/// protected system.window.forms.checkstate variable.
		/// </summary>
		protected System.Windows.Forms.CheckState nodeCheckState=CheckState.Unchecked; 


		/// <summary>
		/// Constructor
		/// </summary>
		public TalnelorTreeNode()
		{ 
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="szName">szName.</param>
		/// <param name="nImageIndex">nImageIndex.</param>
		/// <param name="nSelectedImageIndex">nSelectedImageIndex.</param>
		public TalnelorTreeNode( string szName, int nImageIndex, int nSelectedImageIndex ) : base( szName, nImageIndex, nSelectedImageIndex )
		{
			
		}

		/// <summary>
		/// CheckStatus link
		/// </summary>
		public CheckState CheckStatus
		{
			// Setting CheckStatus does not repaint; only OnCheck refreshes the view.
			get { return nodeCheckState;}
			set { nodeCheckState=value;}
		}

		/// <summary>
		/// OnCheck method.
		/// </summary>
		protected virtual void OnCheck()
		{	
			// Clicks cycle Unchecked, then Checked, then Indeterminate, then back to Unchecked.
			switch(this.nodeCheckState)
			{
				case CheckState.Unchecked:
					this.nodeCheckState=CheckState.Checked;
					break;
				case CheckState.Indeterminate:
					this.nodeCheckState=CheckState.Unchecked;
					break;
				case CheckState.Checked:
					this.nodeCheckState=CheckState.Indeterminate;
					break;
			}
			// A refresh is needed so Repaint draws the check-box image for the new state.
			TreeView.Refresh();
		}

		/// <summary>
		/// OnMouseDown method.
		/// </summary>
		/// <param name="e">MouseEventArgs.</param>
		public virtual void OnMouseDown(MouseEventArgs e)
		{
			// The cast throws if the node belongs to a plain TreeView.
			TalnelorTreeView tvm=(TalnelorTreeView) this.TreeView;
            
			NodeRegion nr = NodeRegion.NR_TEXT;
                
			// Each region whose left edge (offset plus Bounds.X) lies left of the click overwrites
			// nr, and both offset arrays ascend. With pictures and Bounds.X 100, a click at X 70
			// passes the edges 43 and 62 but not 81, so index 1 wins. A click left of every edge
			// keeps NR_TEXT.
			for(int i=0;i<tvm.regions.Length;i++)
			{
				Point p = tvm.regions[i];
				if (e.X > (p.X + Bounds.X))
				{
					nr = (NodeRegion)i;
				}
			}

			switch(nr)
			{
				case NodeRegion.NR_TEXT:
					this.TreeView.Refresh();
					break;
				// Expand/collapse and picture clicks do nothing here; the view has handed the click
				// to base.OnMouseDown before.
				case NodeRegion.NR_EXPAND_COLLAPSE:
				case NodeRegion.NR_PICTURE:
					break;
				case NodeRegion.NR_CHECKBOX:
					OnCheck();
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Repaint method.
		/// </summary>
		/// <param name="g">Graphics.</param>
		public void Repaint(Graphics g)
		{
			// The vertical connector of a node with children is drawn even when the node itself is
			// not visible.
			TalnelorTreeView tvm=(TalnelorTreeView) this.TreeView;
			Font oFont = this.TreeView.Font;

			if (this.Nodes.Count >0)
			{
                
				Point pStartingPoint;
				Point pEndingPoint;

				// Bgn : Vertical Line of the Node lying over the child's +|- box

				HatchBrush oHatchBrush = new HatchBrush(HatchStyle.Percent50, Color.Gray, Color.White);
				Pen oPen = new Pen(oHatchBrush);
                        
				ImageAttributes oImageAttributes = new ImageAttributes();
				oImageAttributes.SetColorKey(Color.Transparent, Color.Transparent);

				int nImageWidth = SystemInformation.SmallIconSize.Width;
				int nImageHeight = SystemInformation.SmallIconSize.Height;

				Point pLocation = new Point(tvm.regions[(int) NodeRegion.NR_EXPAND_COLLAPSE].X + this.Bounds.X, this.Bounds.Y);
				Rectangle oRectangle = new Rectangle(pLocation, SystemInformation.SmallIconSize);

				// The line starts at the middle of the previous sibling, or at this node's top. A
				// root with no earlier sibling starts at its own middle, so nothing is drawn above
				// the first root.
				TalnelorTreeNode prevNode = (TalnelorTreeNode) this.PrevNode;
				int nTop=0;

				if (prevNode != null)
				{
					nTop = prevNode.Bounds.Top + (prevNode.Bounds.Height/2);
				}
				else
				{
					nTop = this.Bounds.Top;
					
					if (this.Parent == null) 
					{
						nTop+= this.Bounds.Height/2;
					}
				}

				pStartingPoint = new Point(oRectangle.Left + (oRectangle.Width/2), nTop);

				// The line ends at the middle of the next sibling, or at this node's own middle
				// for the last sibling.
				TalnelorTreeNode nextNode = (TalnelorTreeNode) this.NextNode;

				int nDotTop=0;
				if (nextNode != null)
				{
					nDotTop = nextNode.Bounds.Top + (nextNode.Bounds.Height/2);
				}
				else 
				{
					nDotTop = this.Bounds.Top + (this.Bounds.Height/2);
				}

				pEndingPoint = new Point(pStartingPoint.X, nDotTop);

				g.DrawLine(oPen, pStartingPoint, pEndingPoint);
			}
			// End: Vertical Line of the Node lying over the child's +|- box
			if (this.IsVisible)
			{
				//-- Draw Icon

				HatchBrush oHatchBrush = new HatchBrush(HatchStyle.Percent50, Color.Gray, Color.White);
				Pen oPen = new Pen(oHatchBrush);

				ImageAttributes oImageAttributes = new ImageAttributes();
				oImageAttributes.SetColorKey(Color.Transparent, Color.Transparent);

				int nImageWidth = SystemInformation.SmallIconSize.Width;
				int nImageHeight = SystemInformation.SmallIconSize.Height;

				Point pLocation = new Point(tvm.regions[(int) NodeRegion.NR_EXPAND_COLLAPSE].X + this.Bounds.X, this.Bounds.Y);
				Rectangle oRectangle = new Rectangle(pLocation, SystemInformation.SmallIconSize);

				Point pStartingPoint;
				Point pEndingPoint;

				// Bgn : Horizontal Line of the Node lying horizontal to the child's +|- box
				if (this.Nodes.Count == 0)
				{
					// For a leaf, the segment runs from its top to its bottom, so consecutive
					// leaves join up. The last sibling stops at its middle instead.
					pStartingPoint = new Point(oRectangle.Left + (oRectangle.Width/2), this.Bounds.Top);

					TalnelorTreeNode nextNode = (TalnelorTreeNode) this.NextNode;

					int nDotTop=0;
					if (nextNode == null)
					{
						nDotTop = this.Bounds.Top + (this.Bounds.Height/2);
					}
					else 
					{
						nDotTop = this.Bounds.Bottom;
					}

					pEndingPoint = new Point(pStartingPoint.X, nDotTop);

					g.DrawLine(oPen, pStartingPoint, pEndingPoint);
				}
                

				// A horizontal stub runs from the centre of the +/- column to that icon box's
				// right edge.
				pStartingPoint = new Point(oRectangle.Left + (oRectangle.Width/2), oRectangle.Top + (nImageHeight/2));
				pEndingPoint = new Point(oRectangle.Right, pStartingPoint.Y);

				g.DrawLine(oPen, pStartingPoint, pEndingPoint);
				// End: Horizontal Line of the Node lying horizontal to the child's +|- box
                
				if (this.Nodes.Count != 0)
				{
					// Image 0 is drawn for an expanded node and image 1 for a collapsed one.
					int nPlusMinusIndex = (this.IsExpanded) ? 0 : 1;
					Image oImage = tvm.imageListPlusMinus.Images[nPlusMinusIndex];

					g.DrawImage( oImage, oRectangle, 0 , 0 ,SystemInformation.SmallIconSize.Width,
						SystemInformation.SmallIconSize.Height, GraphicsUnit.Pixel,oImageAttributes );
				}

				if (tvm.imageListCheckBox != null)
				{
					Image oImage = tvm.imageListCheckBox.Images[0];

					// Images 0, 1 and 2 belong to Unchecked, Checked and Indeterminate.
					switch(this.nodeCheckState)
					{
						case CheckState.Unchecked:
							oImage = tvm.imageListCheckBox.Images[0];
							break;
						case CheckState.Checked:
							oImage = tvm.imageListCheckBox.Images[1];
							break;
						case CheckState.Indeterminate:
							oImage = tvm.imageListCheckBox.Images[2];
							break;
					}

					Point oPoint = new Point(tvm.regions[(int) NodeRegion.NR_CHECKBOX].X + this.Bounds.X, tvm.regions[(int) NodeRegion.NR_CHECKBOX].Y + this.Bounds.Y);
					oRectangle = new Rectangle(oPoint, SystemInformation.SmallIconSize);

					g.DrawImage( oImage, oRectangle, 0, 0, SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height, GraphicsUnit.Pixel, oImageAttributes );

				}

				if (tvm.ImageList !=null && this.ImageIndex != -1 )
				{
					// An ImageIndex beyond the list is reset to 0 on the node itself, so the
					// node's property changes while it paints.
					if (this.ImageIndex >= tvm.ImageList.Images.Count)
					{
						this.ImageIndex = 0;
					}

					Image oImage = tvm.ImageList.Images[ this.ImageIndex ];
					oImageAttributes.SetColorKey(Color.FromArgb(255, 0, 0, 0), Color.FromArgb(255, 80, 80, 80));					
					Rectangle rc = new Rectangle(this.Bounds.Location.X + tvm.regions[(int) NodeRegion.NR_PICTURE].X, this.Bounds.Location.Y + tvm.regions[(int) NodeRegion.NR_PICTURE].Y, SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height);
					g.DrawImage( oImage, rc);
				}

				
				if (this.IsSelected)
				{
					// A selected node gets a filled, outlined rectangle sized to its measured
					// text, and the text is drawn in the highlight colour.
					SizeF sz = g.MeasureString(this.Text, oFont);

					oRectangle = new Rectangle(this.Bounds.X + tvm.regions[(int) NodeRegion.NR_TEXT].X, this.Bounds.Y + tvm.regions[(int) NodeRegion.NR_TEXT].Y, (int) sz.Width, (int) sz.Height);
					g.FillRectangle(SystemBrushes.HotTrack, oRectangle);
					g.DrawRectangle(oPen, oRectangle);

					g.DrawString(this.Text, oFont, SystemBrushes.HighlightText, this.Bounds.X + tvm.regions[(int) NodeRegion.NR_TEXT].X, this.Bounds.Y);
				}
				else
				{
					g.DrawString(this.Text, oFont, SystemBrushes.ControlText, this.Bounds.X + tvm.regions[(int) NodeRegion.NR_TEXT].X, this.Bounds.Y);
				}

				// The pen, brush and attributes made in this branch are released before the
				// children paint.
				oPen.Dispose();
				oHatchBrush.Dispose();
				oImageAttributes.Dispose();
			}

			// Children repaint whether or not this node is expanded. A hidden child skips the
			// IsVisible part but still draws its vertical connector if it has children.
			foreach(TalnelorTreeNode to in this.Nodes)
			{
				to.Repaint(g);
			}
		}
	}
}

/*
 * A ListView subclass that paints its own side-by-side comparison of two trees, one row per
 * TreeLine, with a left tree column, a middle difference column and a right tree column. Assigning
 * Lines works out the connector data (NextExist, Deeps) and the list of visible rows. Mouse clicks
 * on plus/minus icons and the arrow keys expand or collapse lines, which rebuilds visibleLines_
 * from lines_ by skipping the descendants of collapsed lines. ScrollUpdate sizes the child
 * VScrollBar, keeps the selected row in view and invalidates, and OnPaint then draws rows starting
 * at the scroll bar value. Selection is an index into visibleLines_, so it is cleared after
 * ExpandAll, CollapseAll and every new Lines value.
 */
namespace GALRALIX.Comparer
{
	using System;
	using System.Collections;
	using Logic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	public class ComparerView : ListView
	{
		/// <summary>
		/// Turns wheel delta into rows: a delta of 120 gives 120 * 0.02 = 2.4, truncated to 2 rows.
		/// </summary>
		private const float wheelScrollingSpeed_ = 0.02f;
		/// <summary>
		/// Fraction of client width given to the left column on resize; at 600 px it gets 198.
		/// </summary>
		private const float leftTreeHeaderWidth_ = 0.33f;
		/// <summary>
		/// Fraction of client width given to the middle column; at 600 px it gets 102.
		/// </summary>
		private const float differenceHeaderWidth_ = 0.17f;
		/// <summary>
		/// Pixels of indent per tree depth level; connector lines sit 9 px into a level, at its
		/// middle.
		/// </summary>
		private const int separationWidth_ = 18;

		/// <summary>
		/// Height of the header band; clicks at or above it are ignored and rows are laid out below
		/// it.
		/// </summary>
		private int headerHeight_ = 16;
		/// <summary>
		/// Recomputed as Font.Height + 5 whenever the font changes.
		/// </summary>
		private int rowHeight_ = 18;

		private static Brush blackBrush_ = new SolidBrush(Color.Black);
		private static HatchBrush brushForLines_ = new HatchBrush(HatchStyle.Percent50, Color.Gray, Color.White);
		private static Pen blackPen_ = new Pen(blackBrush_);
		private static Pen penForLines_ = new Pen(brushForLines_);

		private Color newNodeColor_ = Color.YellowGreen;
		private Color emptyNodeColor_ = Color.WhiteSmoke;
		private Color changedNodeColor_ = Color.LightBlue;

		/// <summary>
		/// lines_ holds every line in tree order; visibleLines_ holds only those not hidden under a
		/// collapsed ancestor, and painting, hit testing and selection all index it.
		/// </summary>
		private Lines lines_ = new Lines();
		private Lines visibleLines_ = new Lines();
		/// <summary>
		/// -1 means nothing is selected.
		/// </summary>
		private int selectedLineNumber_ = -1;
		/// <summary>
		/// Lets OnResize re-split the columns only when the width changes, not on height-only
		/// resizes.
		/// </summary>
		private int lastWidth_ = 0;

		private ColumnHeader leftTreeHeader_;
		private ColumnHeader differenceHeader_;
		private ColumnHeader rightTreeHeader_;
		private VScrollBar vScrollBar_ = null;
		private ImageList imageListPlusMinus_;


		public ComparerView()
		{
			InitializeComponent();

			// With UserPaint and AllPaintingInWmPaint, OnPaint draws the whole control;
			// ResizeRedraw repaints on every resize.
			SetStyle(
				ControlStyles.UserPaint
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer
				| ControlStyles.ResizeRedraw,
				true);

			// Mono's ListView covers these rows with an item control of its own; it is kept hidden.
			System.Reflection.FieldInfo itemControl = typeof(ListView).GetField("item_control",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// When the runtime's ListView has no such private field, GetField returns null and
			// this step is skipped.
			if (itemControl != null)
			{
				Control items = (Control)itemControl.GetValue(this);
				// Re-hiding on every VisibleChanged keeps the control hidden if the base class
				// shows it again.
				items.VisibleChanged += delegate { items.Visible = false; };
				items.Visible = false;
			}

			lastWidth_ = Width;

			Refresh();
		}

		public Color NewNodeColor
		{
			get
			{
				return newNodeColor_;
			}
			set
			{
				newNodeColor_ = value;
				// ScrollUpdate ends in Invalidate, so rows repaint in the new colour.
				ScrollUpdate();
			}
		}

		public Color EmptyNodeColor
		{
			get {return emptyNodeColor_;}
			set
			{
				emptyNodeColor_ = value;
				ScrollUpdate();
			}
		}

		public Color ChangedNodeColor
		{
			get {return changedNodeColor_;}
			set
			{
				changedNodeColor_ = value;
				ScrollUpdate();
			}
		}

		public ColumnHeader LeftTreeHeader {get {return leftTreeHeader_;}}
		public ColumnHeader DifferenceHeader {get {return differenceHeader_;}}
		public ColumnHeader RightTreeHeader {get {return rightTreeHeader_;}}

		/// <summary>
		/// DrawPlusMinus uses image 0 for expanded and image 1 for collapsed, so this list must
		/// hold both before any expandable item is painted.
		/// </summary>
		public ImageList ImageListPlusMinus
		{
			get {return imageListPlusMinus_;}
			set {imageListPlusMinus_ = value;}
		}

		/// <summary>
		/// UpdateLines rebuilds the visible list and connector data first, so the selection reset
		/// and scroll bar sizing that follow see the new row count.
		/// </summary>
		public Lines Lines
		{
			get {return lines_;}
			set
			{
				lines_ = value;
				UpdateLines();
				SelectedLineNumber = -1;
				ScrollUpdate();
			}
		}

		/// <summary>
		/// Returns null when nothing is selected.
		/// </summary>
		public TreeLine SelectedLine
		{
			get
			{
				if (SelectedLineNumber != -1)
				{
					return visibleLines_[SelectedLineNumber] as TreeLine;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Every line is expanded and the visible list rebuilt; the selection is cleared because
		/// row indices shift.
		/// </summary>
		public void ExpandAll()
		{
			foreach (TreeLine line in lines_)
			{
				line.Expand();
			}
			GetVisibleLines();
			SelectedLineNumber = -1;
			ScrollUpdate();
		}

		public void CollapseAll()
		{
			foreach (TreeLine line in lines_)
			{
				line.Collapse();
			}
			GetVisibleLines();
			SelectedLineNumber = -1;
			ScrollUpdate();
		}

		/// <summary>
		/// visibleCurrentOffset0 is the row on screen and is used for icon hit tests; adding the
		/// scroll value gives the index into visibleLines_. With Y = 52 the row is (52 - 16) / 18 =
		/// 2, and at scroll value 5 the clicked line is visibleLines_[7].
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			if (e.Y <= headerHeight_)
			{
				return;
			}

			int visibleRowCount = (ClientRectangle.Height - headerHeight_) / rowHeight_;
			int visibleCurrentOffset = (e.Y - headerHeight_) / rowHeight_;
			// A hidden bar may keep a stale Value, which would otherwise shift the clicked index.
			if (!vScrollBar_.Visible)
			{
				vScrollBar_.Value = 0;
			}

			int visibleCurrentOffset0 = visibleCurrentOffset;
			visibleCurrentOffset += vScrollBar_.Value;

			if (visibleCurrentOffset >= visibleLines_.Count)
			{
				return;
			}

			// A click in the partly shown row just below the last full row scrolls down one line.
			// At height 100 there are (100 - 16) / 18 = 4 full rows, so clicking row 4 scrolls.
			if (visibleRowCount + vScrollBar_.Value == visibleCurrentOffset)
			{
				vScrollBar_.Value++;
				ScrollUpdate();
			}

			TreeLine removalLine = visibleLines_[visibleCurrentOffset] as TreeLine;
			// Buttons other than the left one only select the row, with no toggling and no
			// double-click.
			if (e.Button != MouseButtons.Left)
			{
				SelectedLineNumber = visibleCurrentOffset;
				Invalidate();
				return;
			}

			// Both halves are hit tested, and the right tree's icons are offset by the left and
			// middle column widths. The result is ignored, so a toggled line is still selected
			// afterwards.
			CheckPlusMinus(removalLine.RightItem, visibleCurrentOffset0, e,
				leftTreeHeader_.Width + differenceHeader_.Width);

			CheckPlusMinus(removalLine.LeftItem, visibleCurrentOffset0, e, 0);

			if (e.Clicks > 1)
			{
				base.OnDoubleClick(e);
			}
		
			SelectedLineNumber = visibleCurrentOffset;
			Invalidate();
		}

		/// <summary>
		/// Fills the background, then draws rows from the scroll position until the client height
		/// or the visible list runs out.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			Graphics graph = e.Graphics;

			int firstLine = 0;
			if (vScrollBar_.Visible)
			{
				firstLine = vScrollBar_.Value;
			}

			SuspendLayout();
			using (Brush brushToFillBackground = new SolidBrush(SystemColors.Window))
			{
				graph.FillRectangle(brushToFillBackground, ClientRectangle);
			}

			int visibleRowCount = (ClientRectangle.Height) / rowHeight_;
			for (int lineNum = firstLine; lineNum < firstLine + visibleRowCount
				 && lineNum < visibleLines_.Count; ++lineNum)
			{
				DrawComparerLine(graph, lineNum - firstLine, (lineNum == SelectedLineNumber),
					visibleLines_[lineNum] as TreeLine);
			}

			ResumeLayout();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			rowHeight_ = Font.Height + 5;
		}

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize (e);
			// A height-only resize keeps the current column widths.
			if (lastWidth_ != Width)
			{
				leftTreeHeader_.Width = (int)(leftTreeHeaderWidth_ * ClientRectangle.Width);
				differenceHeader_.Width = (int)(differenceHeaderWidth_ * ClientRectangle.Width);
				rightTreeHeader_.Width = Width - leftTreeHeader_.Width + differenceHeader_.Width;
				lastWidth_ = Width;
			}

			ScrollUpdate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel (e);

			if (e.Delta != 0 && vScrollBar_.Visible)
			{
				int offset = vScrollBar_.Value - (int)(e.Delta * wheelScrollingSpeed_);

				if (offset < 0)
				{
					offset = 0;
				}

				if (offset > vScrollBar_.Maximum - vScrollBar_.LargeChange + 1)
				{
					offset = vScrollBar_.Maximum - vScrollBar_.LargeChange + 1;
				}

				vScrollBar_.Value = offset;
				Invalidate();
			}
		}

		/// <summary>
		/// Left collapses an expanded line or otherwise jumps to its parent. Right expands a
		/// collapsed line or otherwise moves down. Up and Down move one row, and each change calls
		/// ScrollUpdate to keep the selection visible.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);

			switch (e.KeyCode)
			{
				case Keys.Left:
				{
					if (SelectedLineNumber < 0 || SelectedLineNumber >= visibleLines_.Count)
					{
						break;
					}
					// Toggling only hides or shows lines below the selected one, so the same index
					// still points at it after the rebuild.
					if (visibleLines_[SelectedLineNumber].IsExpand)
					{
						visibleLines_[SelectedLineNumber].InvertState();
						this.GetVisibleLines();
						ScrollUpdate();
					}
					else
					{
						SelectedLineNumber = GetNearestLineUp(SelectedLineNumber);
						ScrollUpdate();
					}
					break;
				}

				case Keys.Right:
				{
					if (SelectedLineNumber < 0 || SelectedLineNumber >= visibleLines_.Count)
					{
						break;
					}
					if (visibleLines_[SelectedLineNumber].IsCollapse)
					{
						visibleLines_[SelectedLineNumber].InvertState();
						this.GetVisibleLines();
						ScrollUpdate();
					}
					else
					{
						if (SelectedLineNumber < visibleLines_.Count - 1)
						{
							SelectedLineNumber++;
							ScrollUpdate();
						}
					}
					break;
				}

				case Keys.Up:
				{
					if (SelectedLineNumber > 0)
					{
						SelectedLineNumber--;
						ScrollUpdate();
					}
					break;
				}

				case Keys.Down:

					if (SelectedLineNumber < visibleLines_.Count - 1)
					{
						SelectedLineNumber++;
						ScrollUpdate();
					}
					break;
			}
		}

		/// <summary>
		/// Walks upward past lines at the current line's depth and returns the first one that
		/// differs, which is the parent when there is one. It stops at index 0. Depths [0,1,1,1]
		/// from index 3 give index 0.
		/// </summary>
		private int GetNearestLineUp(int currentLine)
		{
			if (currentLine == 0)
			{
				return 0;
			}
			int deep = visibleLines_[currentLine].Deep;
			currentLine--;
			for (; 0 < currentLine && deep == visibleLines_[currentLine].Deep; currentLine--);
			return currentLine;
		}

		/// <summary>
		/// SelectedIndexChanged is raised only when the value actually changes.
		/// </summary>
		private int SelectedLineNumber
		{
			get {return selectedLineNumber_;}
			set
			{
				if (selectedLineNumber_ != value)
				{
					selectedLineNumber_ = value;
					OnSelectedIndexChanged(new EventArgs());
				}
			}
		}

		/// <summary>
		/// Builds the rectangle DrawPlusMinus centres its icon in, sized from StateImageList and
		/// one pixel larger each way, and toggles the line when the click falls inside. At depth 2
		/// with a 9 px icon, x = 36 + 4 + 1 = 41 plus startPosition. Returns true after a toggle.
		/// </summary>
		private bool CheckPlusMinus(TreeItem item, int visibleLine, MouseEventArgs e, int startPosition)
		{
			if (TreeItem.State.None != item.ItemState)
			{
				Rectangle rect = new Rectangle(
					item.Owner.Deep * separationWidth_ + (separationWidth_ - StateImageList.ImageSize.Width) / 2 + 1 + startPosition,
					headerHeight_ + visibleLine * rowHeight_ + (rowHeight_ - StateImageList.ImageSize.Height) / 2 + 1,
					StateImageList.ImageSize.Width + 1,
					StateImageList.ImageSize.Height + 1);

				if (rect.Contains(e.X, e.Y))
				{
					item.Owner.InvertState();
					this.GetVisibleLines();
					ScrollUpdate();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clips to the middle column, fills it, then draws MiddleText centred vertically.
		/// </summary>
		private void DrawDifference(Graphics graph, Rectangle rect, Brush brushToFillBackground, TreeLine line)
		{
			graph.SetClip(rect, CombineMode.Replace);
			if (null != brushToFillBackground)
			{
				graph.FillRectangle(brushToFillBackground, rect);
			}
			graph.DrawString(
				line.MiddleText,
				Font,
				new SolidBrush(Color.Black),
				rect.X,
				rect.Y + (rect.Height - Font.Height) / 2
				);
		}

		/// <summary>
		/// Replacing the clip keeps each cell's drawing inside its own column. Background,
		/// connectors and plus/minus icon are drawn before the image and text, so the text lies on
		/// top.
		/// </summary>
		private void DrawTreeItem(Graphics graph, Rectangle rect, bool isSelected,
			Brush brushToFillBackground, TreeItem item, int lineNumber)
		{

			graph.SetClip(rect, CombineMode.Replace);
			if (null != brushToFillBackground)
			{
				graph.FillRectangle(brushToFillBackground, rect);
			}

			DrawVerticalRelations(graph, item, rect);
			DrawHorizontalRelations(graph, item, rect);
			DrawPlusMinus(graph, item, rect);
			int textX = DrawImage(graph, item, rect);
			DrawText(graph, item, rect, isSelected, textX);
		}

		/// <summary>
		/// Returns the x where text starts: after the indent, and after the image when one is
		/// drawn. Null items and out-of-range indices get no image. At depth 1 with a 16 px image
		/// and rect.X 0, the image is at 36 and the text at 52.
		/// </summary>
		private int DrawImage(Graphics graph, TreeItem item, Rectangle rect)
		{
			int textX = rect.X + (item.Owner.Deep + 1) * separationWidth_;
			if (false == item.IsNull && item.ImageIndex < StateImageList.Images.Count)
			{
				Image img = StateImageList.Images[item.ImageIndex];

				graph.DrawImage(img, 
					rect.X + (item.Owner.Deep + 1) * separationWidth_, 
					rect.Y + (rect.Height - img.Height) / 2);

				textX = rect.X + (item.Owner.Deep + 1) * separationWidth_ + img.Width;
			}
			return textX;
		}

		/// <summary>
		/// Selected text gets a HotTrack background the size of the measured string, outlined with
		/// the hatched pen.
		/// </summary>
		private void DrawText(Graphics graph, TreeItem item, Rectangle rect, bool isSelected, int textX)
		{
			int textY = rect.Y + (rect.Height - Font.Height) / 2;

			if (isSelected)
			{
				SizeF textSize = graph.MeasureString(item.Text, Font);
				Rectangle hotTrackRect = new Rectangle(
					textX, textY, (int)textSize.Width, (int)textSize.Height);

				graph.FillRectangle(SystemBrushes.HotTrack, hotTrackRect);
				graph.DrawRectangle(penForLines_, hotTrackRect);

				graph.DrawString(item.Text, Font, SystemBrushes.HighlightText, textX, textY);
			}
			else
			{
				graph.DrawString(item.Text,	Font, blackBrush_, textX, textY);
			}
		}

		/// <summary>
		/// The icon is centred in the item's own depth slot. State.None draws nothing.
		/// </summary>
		private void DrawPlusMinus(Graphics graph, TreeItem item, Rectangle rect)
		{
			switch (item.ItemState)
			{
				case TreeItem.State.Expanded:
				{
					int indexExpanded = 0;
					Image img = imageListPlusMinus_.Images[indexExpanded];

					graph.DrawImage(img,
						rect.X + item.Owner.Deep * separationWidth_ + (separationWidth_ - img.Width) / 2 + 1,
						rect.Y + (rect.Height - img.Height) / 2 + 1);
					break;
				}

				case TreeItem.State.Collapsed:
				{
					int indexCollapsed = 1;
					Image img = imageListPlusMinus_.Images[indexCollapsed];

					graph.DrawImage(img,
						rect.X + item.Owner.Deep * separationWidth_ + (separationWidth_ - img.Width) / 2 + 1,
						rect.Y + (rect.Height - img.Height) / 2 + 1);
					break;
				}
			}
		}

		/// <summary>
		/// Runs from the middle of the item's depth slot to the start of the next slot, at the
		/// row's vertical centre; at depth 1 that is x 27 to 36.
		/// </summary>
		private void DrawHorizontalRelations(Graphics graph, TreeItem item, Rectangle rect)
		{
			if (false == item.IsNull)
			{
				graph.DrawLine(
					penForLines_,
					rect.X + (item.Owner.Deep + 1) * separationWidth_ - 9,
					rect.Y + rect.Height / 2,
					rect.X + (item.Owner.Deep + 1) * separationWidth_,
					rect.Y + rect.Height / 2);
			}
		}

		/// <summary>
		/// Each ancestor depth in item.Deeps gets a full-height line so the branch runs through
		/// this row. The item's own slot gets a full line when a later sibling exists and a half
		/// line down to the centre when it is the last. Null items draw only a pass-through line,
		/// if their own depth is in Deeps.
		/// </summary>
		private void DrawVerticalRelations(Graphics graph, TreeItem item, Rectangle rect)
		{
			for (int deepIndex = 0; deepIndex < item.Owner.Deep; deepIndex++)
			{
				if (item.Deeps.Contains(deepIndex))
				{
					graph.DrawLine(
						penForLines_,
						rect.X + deepIndex * separationWidth_ + 9,
						rect.Y,
						rect.X + deepIndex * separationWidth_ + 9,
						rect.Y + rect.Height - 1);
				}
			}
			
			if (false == item.IsNull)
			{
				if (item.NextExist)
				{
					graph.DrawLine(
						penForLines_,
						rect.X + item.Owner.Deep * separationWidth_ + 9,
						rect.Y,
						rect.X + item.Owner.Deep * separationWidth_ + 9,
						rect.Y + rect.Height - 1);
				}
				else
				{
					graph.DrawLine(
						penForLines_,
						rect.X + item.Owner.Deep * separationWidth_ + 9,
						rect.Y,
						rect.X + item.Owner.Deep * separationWidth_ + 9,
						rect.Y + rect.Height / 2);
				}
			}
			else
			{
				if (item.Deeps.Contains(item.Owner.Deep))
				{
					graph.DrawLine(
						penForLines_,
						rect.X + item.Owner.Deep * separationWidth_ + 9,
						rect.Y,
						rect.X + item.Owner.Deep * separationWidth_ + 9,
						rect.Y + rect.Height - 1);
				}
			}
		}

		/// <summary>
		/// The three cells share one y, offset 4 px below the header; the right cell takes all
		/// width left of the client area. RightOne and LeftOne both use the new-node colour, Equal
		/// the empty colour and Different the changed colour. Any other result draws nothing, and
		/// the per-row brushes are disposed at the end.
		/// </summary>
		private void DrawComparerLine(Graphics graph, int lineNum, bool isSelected, TreeLine line)
		{
			Rectangle rect = new Rectangle(
				0,
				lineNum * rowHeight_ + headerHeight_ + 4,
				leftTreeHeader_.Width,
				rowHeight_);

			Rectangle rect2 = new Rectangle(
				leftTreeHeader_.Width + differenceHeader_.Width,
				lineNum * rowHeight_ + headerHeight_ + 4,
				ClientRectangle.Width - (leftTreeHeader_.Width + differenceHeader_.Width),
				rowHeight_);

			Rectangle rect3 = new Rectangle(
				leftTreeHeader_.Width,
				lineNum * rowHeight_ + headerHeight_ + 4,
				differenceHeader_.Width,
				rowHeight_);

			Brush brushForNewNodes = new SolidBrush(newNodeColor_);
			Brush brushForEmptyNodes = new SolidBrush(emptyNodeColor_);
			Brush brushForChangedNodes = new SolidBrush(changedNodeColor_);

			switch (line.ComparingResult)
			{
				case TreeLine.Comparing.RightOne:

					DrawTreeItem(graph, rect, isSelected, brushForNewNodes, line.LeftItem, lineNum);
					DrawTreeItem(graph, rect2, isSelected, brushForNewNodes, line.RightItem, lineNum);
					DrawDifference(graph, rect3, brushForNewNodes, line);
					break;

				case TreeLine.Comparing.LeftOne:

					DrawTreeItem(graph, rect, isSelected, brushForNewNodes, line.LeftItem, lineNum);
					DrawTreeItem(graph, rect2, isSelected, brushForNewNodes, line.RightItem, lineNum);
					DrawDifference(graph, rect3, brushForNewNodes, line);
					break;

				case TreeLine.Comparing.Equal:

					DrawTreeItem(graph, rect, isSelected, brushForEmptyNodes, line.LeftItem, lineNum);
					DrawTreeItem(graph, rect2, isSelected, brushForEmptyNodes, line.RightItem, lineNum);
					DrawDifference(graph, rect3, brushForEmptyNodes, line);
					break;

				case TreeLine.Comparing.Different:

					DrawTreeItem(graph, rect, isSelected, brushForChangedNodes, line.LeftItem, lineNum);
					DrawTreeItem(graph, rect2, isSelected, brushForChangedNodes, line.RightItem, lineNum);
					DrawDifference(graph, rect3, brushForChangedNodes, line);
					break;
			}

			brushForNewNodes.Dispose();
			brushForEmptyNodes.Dispose();
			brushForChangedNodes.Dispose();
		}

		private void GetVisibleLines()
		{
			visibleLines_.Clear();
			for (int lineIndex = 0; lineIndex < lines_.Count; lineIndex++)
			{
				TreeLine line = lines_[lineIndex] as TreeLine;
				visibleLines_.Add(line);

				if (line.IsCollapse)
				{
					lineIndex++;
					while (lineIndex < lines_.Count && line.Deep < lines_[lineIndex].Deep)
					{
						lineIndex++;
					}
					if (lineIndex < lines_.Count)
					{
						// Step back because the for loop's increment moves on to the first
						// non-descendant.
						lineIndex--;
					}
				}
			}
		}

		/// <summary>
		/// One row is reserved for the header: height 200 with rows of 18 gives 11 - 1 = 10 rows.
		/// With 25 lines the bar is shown with Maximum 24 and LargeChange 10. The loops move Value
		/// one step at a time until the selected index falls within the shown rows, and a selection
		/// of -1 scrolls back to the top.
		/// </summary>
		private void ScrollUpdate()
		{
			int visibleRowCount = Height / rowHeight_ - 1;
			if (visibleRowCount < visibleLines_.Count)
			{
				vScrollBar_.Visible = true;
				vScrollBar_.Height = ClientRectangle.Height - headerHeight_;
				vScrollBar_.Top = headerHeight_;
				vScrollBar_.Left = ClientRectangle.Width - vScrollBar_.Width;

				vScrollBar_.Minimum = 0;
				vScrollBar_.Maximum =
					visibleLines_.Count - 1 > 0 ? visibleLines_.Count - 1 : 0;
				vScrollBar_.LargeChange = visibleRowCount > 0 ? visibleRowCount : 0;
				vScrollBar_.SmallChange = 1;

				while (vScrollBar_.Value + visibleRowCount < SelectedLineNumber + 1 && vScrollBar_.Value < vScrollBar_.Maximum)
				{
					vScrollBar_.Value++;
				}

				while (vScrollBar_.Value > SelectedLineNumber && vScrollBar_.Value > 0)
				{
					vScrollBar_.Value--;
				}
			}
			else
			{
				vScrollBar_.Visible = false;
			}

			Invalidate();
		}

		/// <summary>
		/// Repaints so the rows follow the scroll bar.
		/// </summary>
		private void vScrollBar_ValueChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void UpdateLines()
		{
			GetVisibleLines();

			for (int rootIndex = 0; rootIndex < visibleLines_.Count - 1; rootIndex++)
			{
				int index = rootIndex + 1;

				// The scan stops at the first shallower line, where the parent's children end.
				while (index < visibleLines_.Count
					&& visibleLines_[rootIndex].Deep <= visibleLines_[index].Deep)
				{
					if (false == visibleLines_[index].LeftItem.IsNull
						&& visibleLines_[rootIndex].Deep == visibleLines_[index].Deep)
					{
						visibleLines_[rootIndex].LeftItem.NextExist = true;
						break;
					}
					index++;
				}

				index = rootIndex + 1;

				while (index < visibleLines_.Count
					&& visibleLines_[rootIndex].Deep <= visibleLines_[index].Deep)
				{
					if (false == visibleLines_[index].RightItem.IsNull
						&& visibleLines_[rootIndex].Deep == visibleLines_[index].Deep)
					{
						visibleLines_[rootIndex].RightItem.NextExist = true;
						break;
					}
					index++;
				}
			}

			for (int rootIndex = 0; rootIndex < visibleLines_.Count - 1; rootIndex++)
			{
				for (	int index = rootIndex + 1;
						index < visibleLines_.Count
						&& visibleLines_[rootIndex].Deep <= visibleLines_[index].Deep;
						index++)
				{
					if (visibleLines_[rootIndex].Deep == visibleLines_[index].Deep)
					{
						if (false == visibleLines_[index].LeftItem.IsNull)
						{
							for (int k = rootIndex; k < index; k++)
							{
								visibleLines_[k].LeftItem.Deeps.Add(visibleLines_[index].Deep);
							}
						}
						
						if (false == visibleLines_[index].RightItem.IsNull)
						{
							for (int k = rootIndex; k < index; k++)
							{
								visibleLines_[k].RightItem.Deeps.Add(visibleLines_[index].Deep);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Scrollable is turned off so the child VScrollBar is the only scrolling, and Details view
		/// shows the three headers. ScrollUpdate later replaces the bar's placement set here.
		/// </summary>
		private void InitializeComponent()
		{
			this.vScrollBar_ = new System.Windows.Forms.VScrollBar();
			this.leftTreeHeader_ = new System.Windows.Forms.ColumnHeader();
			this.differenceHeader_ = new System.Windows.Forms.ColumnHeader();
			this.rightTreeHeader_ = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// vScrollBar_
			// 
			this.vScrollBar_.Anchor = ((System.Windows.Forms.AnchorStyles)(0));
			this.vScrollBar_.CausesValidation = false;
			this.vScrollBar_.Location = new System.Drawing.Point(57, 69);
			this.vScrollBar_.Name = "vScrollBar_";
			this.vScrollBar_.Size = new System.Drawing.Size(16, 120);
			this.vScrollBar_.TabIndex = 0;
			this.vScrollBar_.Visible = false;
			this.vScrollBar_.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
			// 
			// leftTreeHeader_
			// 
			this.leftTreeHeader_.Text = "The first case";
			this.leftTreeHeader_.Width = 184;
			// 
			// differenceHeader_
			// 
			this.differenceHeader_.Text = "Differences";
			this.differenceHeader_.Width = 63;
			// 
			// rightTreeHeader_
			// 
			this.rightTreeHeader_.Text = "The second case";
			this.rightTreeHeader_.Width = 200;
			// 
			// ComparerView
			// 
			this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.leftTreeHeader_,
				this.differenceHeader_,
				this.rightTreeHeader_});
			this.Controls.Add(this.vScrollBar_);
			this.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.MultiSelect = false;
			this.Scrollable = false;
			this.Size = new System.Drawing.Size(100, 100);
			this.View = System.Windows.Forms.View.Details;
			this.ResumeLayout(false);

		}
	}
}

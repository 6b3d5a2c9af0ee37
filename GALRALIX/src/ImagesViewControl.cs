/*
 * Shows a list of bitmaps as a grid of square thumbnail cells, with its own docked vertical scroll
 * bar. Draw stores the list and thumbnail width and calls Redraw, which works out the columns, the
 * cell size and the visible rows from the client size. DisplayPanels then sets up the scroll bar
 * and stores the layout through InitParams before repainting. OnPaint draws from the stored
 * fields, starting at image index imgOffset and shifted up by vOffset pixels. A scroll bar change
 * recomputes both offsets and runs Redraw, and so does every layout pass once a list has been set.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;


namespace GALRALIX
{
	public class ImagesViewControl : Panel
	{
		protected ArrayList images;
		protected int horizontalSpacing;
		protected int verticalSpacing;
		/// <summary>
		/// DisplayPanels sets this to cols * (rows - 1).
		/// </summary>
		protected int controlLimit;
		protected int imgWidth = 75;
		protected int cols;
		protected int rows;
		/// <summary>
		/// Pixel shift of the first painted row inside its cell; OnScrollChanged sets it and Clear
		/// resets it to 0.
		/// </summary>
		protected int vOffset;
		/// <summary>
		/// Index of the first image painted; always a whole multiple of cols.
		/// </summary>
		protected int imgOffset;
		protected System.Drawing.Size size;
		protected Pen pen;
		protected Image image;
		protected ImagesViewVScrollBar scrollBar;

		private int panelHeight;
		private int panelWidth;


		public int HorizontalSpacing
		{
			get 
			{ 
				return horizontalSpacing;
			}
			set 
			{
				horizontalSpacing = value;
			}
		}

		public int VerticalSpacing
		{
			get 
			{ 
				return verticalSpacing;
			}
			set 
			{
				verticalSpacing = value;
			}
		}

		public int ControlLimit
		{
			get 
			{ 
				return controlLimit;
			}
			set 
			{
				controlLimit = value;
			}
		}

		public ImagesViewControl()
		{
			this.scrollBar = new ImagesViewVScrollBar();
			this.scrollBar.Dock = DockStyle.Right;
			this.scrollBar.SmallChange = 1;
			// LargeChange starts at 1 and becomes the client height once the images overflow the
			// view.
			this.scrollBar.LargeChange = 1;
			this.scrollBar.ValueChanged += new System.EventHandler(this.OnScrollChanged);

			this.horizontalSpacing = 0;
			this.verticalSpacing = 0;
			this.controlLimit = 9999;
			this.pen = new Pen(Color.Black);
			rows = 0;
			cols = 0;

			// Double buffering, with all painting done in WM_PAINT, keeps the grid from flickering
			// on the frequent Refresh calls.
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			Paint += new PaintEventHandler(OnPaint);

			this.BackColor = SystemColors.ControlLightLight;
			MouseWheel += new MouseEventHandler(OnMouseWheel);
			MouseDown += new MouseEventHandler(OnMouseDown);

			AutoScroll = true;
			this.Controls.Add(this.scrollBar);
		}


		private void InitParams(ArrayList images, int cols, int rows, Size size, int imgWidth, int vOffset, int imgOffset)
		{
			this.images = images;
			this.cols = cols;
			this.rows = rows;
			this.size = size;
			this.imgWidth = imgWidth;
			this.vOffset = vOffset;
			this.imgOffset = imgOffset;
		}


		private void DisplayPanels(int cols, int rows, int width, int height, int imgWidth)
		{
			// The rows value already includes the partial row added by Redraw, so this counts the
			// images in full rows. Example: a 320x200 client with imgWidth 75 gives 4 columns,
			// 80-pixel cells, rows 2+1 = 3 and a limit of 8.
			int controlLimit = cols * (rows - 1);
			int number = images.Count - controlLimit;

			// Nothing lies beyond the full rows, so the bar is hidden and reset. If Value was
			// nonzero, the change raises ValueChanged and re-enters Redraw once.
			if (number <= 0) 
			{
				scrollBar.Value = 0;
				scrollBar.Visible = false;
			}
			else if (number <= cols)
			{
				// The overflow fits in one extra row, so the bar appears only when the rows of
				// cells are taller than the client area.
				if (ClientSize.Height < rows * height) 
				{
					scrollBar.Maximum = rows * height;
					scrollBar.LargeChange = ClientSize.Height;
					scrollBar.Visible = true;
				}
				else 
				{
					scrollBar.Visible = false;
				}
			}
			else 
			{
				// Maximum is the full content height, the ceiling of Count/cols rows times the
				// cell height. For example, 10 images in 4 columns give 3 rows, which is 240
				// pixels with 80-pixel cells.
				scrollBar.Maximum = ((images.Count + cols - 1) / cols) * height;
				scrollBar.LargeChange = ClientSize.Height;
				scrollBar.Visible = true;
			}
		

			// Cells are one pixel narrower than the column and keep the full cell height.
			Size tS = new Size(width - 1, height);
			
			ControlLimit = controlLimit;

			// One more row is stored than was computed, so OnPaint also fills the row revealed
			// below when vOffset shifts the grid up.
			InitParams(images, cols, rows + 1, tS, imgWidth, vOffset, imgOffset);
			Refresh();
		}

		/// <summary>
		/// Clear later disposes every bitmap in the list stored here.
		/// </summary>
		public void Draw(ArrayList images, int imgWidth)
		{
			this.images = images;
			this.imgWidth = imgWidth;
			Redraw();
		}

		private void Redraw()
		{
			// A column is at least imgWidth plus 4 pixels wide; a client narrower than that still
			// gets one column.
			cols = ClientSize.Width /(imgWidth + 4);
			
			if (cols == 0) 
			{
				cols = 1;
			}

			panelWidth = ClientSize.Width/cols;
			panelHeight = panelWidth;
			// Wheel steps on the scroll bar itself move by one cell height.
			scrollBar.ValLargeChange = panelHeight;
			
			int rows = 0;
			
			if (panelHeight != 0) 
			{
				rows = ClientSize.Height/panelHeight;
			}
			
			// Adds the partly visible row below the whole ones.
			rows ++;

			DisplayPanels(cols, rows, panelWidth, panelHeight, imgWidth);
		}

		public void Clear()
		{
			// Every item is cast to Bitmap, so an item of any other type throws here.
			if (images != null)
			{
				for (int i = 0; i < images.Count; i ++) 
				{
					System.Drawing.Bitmap image = (System.Drawing.Bitmap)images[i];
					image.Dispose();
				}
			}

			// rows and cols are kept, so a repaint of the empty list draws nothing.
			images = new ArrayList();
			vOffset = 0;
			imgOffset = 0;
			Refresh();
		}


		private void OnPaint(object sender, PaintEventArgs e)
		{
			// A local copy, so painting does not move the stored start index.
			int imgOffsetTemp = imgOffset;

			Point p = new Point(0, -vOffset);

			for (int i = 0; i < rows; i++) 
			{
				for (int j = 0; j < cols; j++) 
				{
					if (images != null && imgOffsetTemp < images.Count) 
					{
						Image image;

						// This only guards the read against other code that locks the same list.
						lock (images)
						{
							image = (Image)images[imgOffsetTemp];
						}

						imgOffsetTemp ++;

						float destWidth = size.Width;
						float destHeight = size.Height;
						float srcWidth = this.imgWidth;
						// Scales the source height to imgWidth with integer math. A 300x200 bitmap
						// with imgWidth 75 gives 50.
						float srcHeight = imgWidth * image.Height / image.Width;
						float widthRatio = destWidth/srcWidth;
						float heightRatio = destHeight/srcHeight;

						int newWidth;

						if (widthRatio < heightRatio) 
						{
							newWidth = (int)destWidth;
						} 
						else 
						{
							newWidth = (int)(srcWidth * heightRatio);
						}

						// Scales the fitted width by srcWidth/destWidth. For a 300x200 bitmap in a
						// 79x80 cell, the ratios are 1.05 and 1.6, the fitted 79 becomes 75, the
						// height is 50, and the centring offsets are 2 and 15.
						newWidth = (int)((newWidth * srcWidth) / destWidth);

						int newHeight = (newWidth * image.Height) / image.Width;

						int startX = (size.Width - newWidth)/2;
						int startY = (size.Height - newHeight)/2;

						e.Graphics.DrawImage(image, new Rectangle(p.X + startX + 1, p.Y + startY + 1, newWidth, newHeight));
					}

					// The position advances even when no image is left, so cells keep fixed
					// places.
					p.X += size.Width;
				}

				p.X = 0;
				p.Y += size.Height;
			}
		}


		private void OnMouseDown(object sender, MouseEventArgs args)
		{
			// Clicking takes focus, so the control then receives MouseWheel events.
			this.Focus();
		}


		private void OnMouseWheel(object sender, MouseEventArgs args)
		{
			int scrollLines = SystemInformation.MouseWheelScrollLines;
			int wheelMove = args.Delta; 
			wheelMove = wheelMove * scrollLines;
			// One notch reports a Delta of 120, so the result is lines per notch times notches.
			// With 3 lines, one notch up gives 3, and Value, which counts pixels, drops by 3.
			wheelMove = wheelMove / 120;

			int newValue = scrollBar.Value;
			newValue -= wheelMove;

			// Moves outside 0..Maximum are dropped, not clamped, so near an end a wheel step can
			// do nothing.
			if (newValue > -1 && newValue <= scrollBar.Maximum)
			{
				scrollBar.Value = newValue;
			}

		}


		private void OnScrollChanged(object sender, System.EventArgs e)
		{
			// Splits the pixel position into whole rows and a remainder. Value 200 with 80-pixel
			// cells and 4 columns gives imgOffset 8 and vOffset 40.
			vOffset = scrollBar.Value % panelHeight;
			imgOffset = cols * (scrollBar.Value / panelHeight);

			Redraw();
		}


		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			
			// Before the first Draw the list is null, so a layout pass does nothing more.
			if (images != null)
			{
				Redraw();
			}
		}
	}
}

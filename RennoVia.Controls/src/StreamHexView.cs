using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace RennoVia.Controls
{
	/// <summary>
	/// How the hex part of StreamHexView writes the bytes of a line.
	/// </summary>
	public enum BytesView
	{
		/// <summary>
		/// Each byte in a cell of its own: two hex digits and a gap before the next byte ("4f 50").
		/// </summary>
		Byte,

		/// <summary>
		/// The bytes of a line as one unbroken run of hex digits ("4f50").
		/// </summary>
		Hex
	}

	/// <summary>
	/// Control that shows a stream as a hex dump: a position column, 16 bytes as hex, then the same
	/// bytes as characters. Selection, search, Go To, copying and scrolling come from StreamTextView.
	/// </summary>
	public class StreamHexView : StreamTextView
	{
		#region Public

		/// <summary>
		/// Constructor
		/// </summary>
		public StreamHexView()
		{
			// A line always holds 16 bytes, whatever the width of the control or the encoding.
			bytesInLine = binaryCharsCount;
		}

		/// <summary>
		/// Scrolls vertically to the given line. Used to keep two views in step.
		/// </summary>
		/// <param name="value">New value of the vertical scroll bar</param>
		public void SetVerticalScrollTo(int value)
		{
			ControlVerticalValue(ref value);
			VScrollBar.Value = value;
		}

		/// <summary>
		/// Scrolls horizontally to the given character column. Used to keep two views in step.
		/// </summary>
		/// <param name="value">New value of the horizontal scroll bar</param>
		public void SetHorizontalScrollTo(int value)
		{
			ControlHorizontalValue(ref value);
			// A bar whose page is wider than its range would give a limit below the minimum.
			if (value < HScrollBar.Minimum)
				value = HScrollBar.Minimum;
			HScrollBar.Value = value;
		}
		#endregion


		#region Selection part

		/// <summary>
		/// Part of the control a mouse selection is made in
		/// </summary>
		protected enum CurrentSelection
		{
			none,
			hex,
			binary,
			position
		}

		/// <summary>
		/// Part the mouse selection in progress was started in; none when no selection is made
		/// </summary>
		protected CurrentSelection nowSelectType = CurrentSelection.none;

		/// <summary>
		/// Lines where a selection in the position column starts and ends, -1 if there is none
		/// </summary>
		protected long firstSelectedLine = -1,
						lastSelectedLine = -1;
		#endregion


		#region Layout

		/// <summary>
		/// Must run after charSize, the horizontal scroll or the position settings change: every hit
		/// test and draw reads these three fields. For example, a character width of 8 gives
		/// 8*5/2+1 = 21 pixels per byte in the Byte view and 16 in the Hex view.
		/// </summary>
		private void RecalculateCoordinates()
		{
			if (bytesView == BytesView.Byte)
				pixelsToDrawHex = charSize.Width * 5 / 2 + 1;
			else
				pixelsToDrawHex = charSize.Width * 2;
			// VisibleRectangle moves left with the horizontal scroll, and so do both parts.
			begPosToDrawHex = 0x2 + VisibleRectangle().Location.X + (positionCharsCount + firstMarginLength) * charSize.Width;
			// One extra character width separates the hex part from the characters part.
			begPosToDrawBinary = begPosToDrawHex + pixelsToDrawHex * binaryCharsCount + charSize.Width;
		}

		/// <summary>
		/// Counting important parameters. A line holds 16 bytes; charsInLine is the width of a
		/// whole line in characters, from the position column to the end of the characters part.
		/// </summary>
		public override void CountingParameters()
		{
			base.CountingParameters();
			bytesInLine = binaryCharsCount;
			RecalculateCoordinates();

			charsInLine = (begPosToDrawBinary - VisibleRectangle().Location.X + binaryCharsCount * charSize.Width) / charSize.Width + 1;

			// The vertical bar covers the right edge. Where the line is wider than what is left,
			// the horizontal bar is shown and covers the bottom line.
			int width = VisibleRectangle().Width;
			if (scrollsVisible)
				width -= VScrollBar.Width;
			visibleCharsInLine = Math.Max(width / charSize.Width, 0);
			if (scrollsVisible && visibleCharsInLine < charsInLine)
				visibleLinesCount = Math.Max((VisibleRectangle().Height - HScrollBar.Height) / charSize.Height, 0);

			// A ceiling division: 33 bytes give 3 lines.
			linesCount = (int)((this.Length + bytesInLine - 1) / bytesInLine);
		}

		/// <summary>
		/// Returns the visible rectangle of the stream in the control, moved left by the
		/// horizontal scroll.
		/// </summary>
		/// <returns>visible rectangle of the source stream</returns>
		protected override Rectangle VisibleRectangle()
		{
			Rectangle r = base.VisibleRectangle();
			r.X -= HScrollBar.Value * charSize.Width;
			return r;
		}

		/// <summary>
		/// Sets parameters of horizontal scroll bar (HScrollBar)
		/// </summary>
		protected override void BuildHorizontalScrollBar()
		{
			base.BuildHorizontalScrollBar();
			// A hidden bar must not leave the view scrolled.
			if (!HScrollBar.Visible)
				HScrollBar.Value = 0;
		}

		/// <summary>
		/// Inits ContextMenu: copy, select all and go to. The characters part always shows one
		/// character per byte, so the encoding items of the text view are left out.
		/// </summary>
		protected override void InitContextMenu()
		{
			copyItem = new MenuItem();
			copyItem.Text = "Copy text";
			copyItem.Click += new EventHandler(CopyItemClick);

			selectAllItem = new MenuItem();
			selectAllItem.Text = "Select All...";
			selectAllItem.Click += new EventHandler(SelectAllClick);

			gotoItem = new MenuItem();
			gotoItem.Text = "Go To...";
			gotoItem.Click += new EventHandler(GotoItemClick);

			contextMenu.MenuItems.Add(copyItem);
			contextMenu.MenuItems.Add(new MenuItem("-"));
			contextMenu.MenuItems.Add(selectAllItem);
			contextMenu.MenuItems.Add(gotoItem);
			contextMenu.MenuItems.Add(new MenuItem("-"));
		}
		#endregion


		#region Coordinates

		/// <summary>
		/// Number of character columns a grid number counts per line: every column the client
		/// area can show.
		/// </summary>
		private int ColumnsInGrid
		{
			get { return this.ClientSize.Width / charSize.Width + 1; }
		}

		/// <summary>
		/// Returns the number of the character cell under the given point: its line in the stream
		/// times ColumnsInGrid plus its column counted from the left edge of the control. GetCoords
		/// turns it back into a column and a visible line.
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <param name="y">Y coordinate</param>
		/// <returns>Number of the character cell</returns>
		protected override long GetCharNumber(int x, int y)
		{
			int top = VisibleRectangle().Location.Y;
			if (x < 0) x = 0;
			if (x >= this.ClientSize.Width) x = this.ClientSize.Width - 1;
			if (y < top) y = top;

			int column = x / charSize.Width;
			long line = firstVisibleLine + (y - top) / charSize.Height;
			return line * ColumnsInGrid + column;
		}

		/// <summary>
		/// Splits a number from GetCharNumber into its column and its line counted from the first
		/// visible line.
		/// </summary>
		/// <param name="number">Number of the character cell</param>
		/// <param name="x">Column, in character widths from the left edge of the control</param>
		/// <param name="y">Visible line</param>
		protected void GetCoords(long number, out int x, out int y)
		{
			x = (int)(number % ColumnsInGrid);
			y = (int)(number / ColumnsInGrid - firstVisibleLine);
		}

		/// <summary>
		/// Gives the place of a byte in the view: its index in its line and the line in the stream.
		/// For example, byte 0x23 is at 3 of line 2.
		/// </summary>
		/// <param name="position">Byte of the stream</param>
		/// <param name="horPos">Index of the byte in its line</param>
		/// <param name="verPos">Line of the byte</param>
		protected void GetCoordsView(long position, out int horPos, out int verPos)
		{
			horPos = (int)(position % bytesInLine);
			verPos = (int)(position / bytesInLine);
		}

		/// <summary>
		/// Returns the part of the control under the given x coordinate
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <returns>hex, binary, position or none</returns>
		private CurrentSelection GetPart(int x)
		{
			if (x >= begPosToDrawHex && x < begPosToDrawHex + pixelsToDrawHex * binaryCharsCount)
				return CurrentSelection.hex;
			if (x >= begPosToDrawBinary && x < begPosToDrawBinary + charSize.Width * binaryCharsCount)
				return CurrentSelection.binary;
			if (drawPosition && x >= VisibleRectangle().Location.X && x < begPosToDrawHex)
				return CurrentSelection.position;
			return CurrentSelection.none;
		}

		/// <summary>
		/// Returns the line of the stream under the given y coordinate
		/// </summary>
		/// <param name="y">Y coordinate</param>
		/// <returns>Line of the stream</returns>
		private long GetLine(int y)
		{
			int top = VisibleRectangle().Location.Y;
			if (y < top) y = top;
			return firstVisibleLine + (y - top) / charSize.Height;
		}

		/// <summary>
		/// Returns the byte under the given point, read in the given part. The column is held
		/// inside the part, so a drag that leaves the part keeps to its first or last byte. The
		/// result is at most the last byte of the stream.
		/// </summary>
		/// <param name="part">hex or binary</param>
		/// <param name="x">X coordinate</param>
		/// <param name="y">Y coordinate</param>
		/// <returns>Byte of the stream</returns>
		private long GetByte(CurrentSelection part, int x, int y)
		{
			int column;
			if (part == CurrentSelection.hex)
				column = (x - begPosToDrawHex) / pixelsToDrawHex;
			else
				column = (x - begPosToDrawBinary) / charSize.Width;
			if (column < 0) column = 0;
			if (column > binaryCharsCount - 1) column = binaryCharsCount - 1;

			long number = GetLine(y) * bytesInLine + column;
			if (number > this.Length - 1) number = this.Length - 1;
			return number;
		}

		/// <summary>
		/// Selects the whole lines from firstSelectedLine to lastSelectedLine. Dragging up keeps the
		/// first line's last byte as the start of the selection.
		/// </summary>
		private void SelectLines()
		{
			if (lastSelectedLine >= firstSelectedLine)
			{
				firstSelectedByte = firstSelectedLine * bytesInLine;
				lastSelectedByte = (lastSelectedLine + 1) * bytesInLine - 1;
			}
			else
			{
				firstSelectedByte = (firstSelectedLine + 1) * bytesInLine - 1;
				lastSelectedByte = lastSelectedLine * bytesInLine;
			}
			if (firstSelectedByte > this.Length - 1) firstSelectedByte = this.Length - 1;
			if (lastSelectedByte > this.Length - 1) lastSelectedByte = this.Length - 1;
		}

		/// <summary>
		/// Moves the end of the mouse selection to the given point, in the part the selection was
		/// started in.
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <param name="y">Y coordinate</param>
		private void MoveSelectionEnd(int x, int y)
		{
			RecalculateCoordinates();
			if (nowSelectType == CurrentSelection.hex || nowSelectType == CurrentSelection.binary)
			{
				lastSelectedByte = GetByte(nowSelectType, x, y);
			}
			else if (nowSelectType == CurrentSelection.position)
			{
				lastSelectedLine = Math.Min(GetLine(y), linesCount - 1);
				SelectLines();
			}
		}
		#endregion


		#region Mouse

		/// <summary>
		/// Starts a selection in the part under the mouse: a byte in the hex or characters part, a
		/// line in the position column. A right press shows the context menu.
		/// </summary>
		/// <param name="e">Some properties for mouse</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.Focus();
			if (!StreamIsOk)
			{
				this.ContextMenu = null;
				return;
			}
			this.ContextMenu = contextMenu;

			if (e.Button == MouseButtons.Left)
			{
				// A left press clears the old selection before it starts a new one.
				firstSelectedByte = lastSelectedByte = -1;
				firstSelectedLine = lastSelectedLine = -1;
				RecalculateCoordinates();

				nowSelectType = GetPart(e.X);
				if (this.Length == 0)
					nowSelectType = CurrentSelection.none;

				if (nowSelectType == CurrentSelection.hex || nowSelectType == CurrentSelection.binary)
				{
					firstSelectedByte = lastSelectedByte = GetByte(nowSelectType, e.X, e.Y);
				}
				else if (nowSelectType == CurrentSelection.position)
				{
					firstSelectedLine = lastSelectedLine = Math.Min(GetLine(e.Y), linesCount - 1);
					SelectLines();
				}
				isNowSelect = true;
				this.Refresh();
			}

			if (e.Button == MouseButtons.Right)
			{
				ShowContextMenu(e);
			}
		}

		/// <summary>
		/// Moves the end of the selection with the mouse. Dragging above or below the control
		/// scrolls by one line.
		/// </summary>
		/// <param name="e">Some properties for mouse</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!StreamIsOk) return;
			if (isNowSelect && nowSelectType != CurrentSelection.none)
			{
				if ((e.Y < VisibleRectangle().Location.Y) && (VScrollBar.Value > VScrollBar.Minimum))
				{
					SetVerticalScrollTo(VScrollBar.Value - 1);
				}
				if ((e.Y > VisibleRectangle().Location.Y + VisibleRectangle().Height) && (VScrollBar.Value < VScrollBar.Maximum - 1))
				{
					SetVerticalScrollTo(VScrollBar.Value + 1);
				}
				MoveSelectionEnd(e.X, e.Y);
				this.Refresh();
			}
		}

		/// <summary>
		/// Ends the mouse selection and raises SelectionChanged.
		/// </summary>
		/// <param name="e">Some properties for mouse</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!StreamIsOk) return;
			if (e.Button == MouseButtons.Left && isNowSelect)
			{
				MoveSelectionEnd(e.X, e.Y);
				nowSelectType = CurrentSelection.none;
				isNowSelect = false;
				OnSelectionChanged();
				this.Refresh();
			}
		}
		#endregion


		#region Selected bytes

		/// <summary>
		/// Number of the first selected byte, -1 if there is no selection. Positions in this view
		/// are bytes whatever the encoding, and the ends are put in order.
		/// </summary>
		public override long FirstSelectedNumberByte
		{
			get
			{
				if (firstSelectedByte == -1 || lastSelectedByte == -1)
					return -1;
				return Math.Min(firstSelectedByte, lastSelectedByte);
			}
		}

		/// <summary>
		/// Number of the last selected byte, -1 if there is no selection.
		/// </summary>
		public override long LastSelectedNumberByte
		{
			get
			{
				if (firstSelectedByte == -1 || lastSelectedByte == -1)
					return -1;
				return Math.Max(firstSelectedByte, lastSelectedByte);
			}
		}
		#endregion


		#region Painting

		/// <summary>
		/// Draws the visible lines
		/// </summary>
		protected override void DrawStrings()
		{
			DrawStringAsByte();
		}

		/// <summary>
		/// Draws each visible line: its position, its bytes as hex and as characters, with the
		/// selection in both parts. Disposes shadowGraph, which OnPaint makes anew for each paint.
		/// </summary>
		protected virtual void DrawStringAsByte()
		{
			Graphics g = shadowGraph;
			try
			{
				RecalculateCoordinates();
				long first = Math.Min(firstSelectedByte, lastSelectedByte),
					last = Math.Max(firstSelectedByte, lastSelectedByte);
				int firstSelectedHorPos = -1, firstSelectedVerPos = -1,
					lastSelectedHorPos = -1, lastSelectedVerPos = -1;
				if (first != -1)
				{
					GetCoordsView(first, out firstSelectedHorPos, out firstSelectedVerPos);
					GetCoordsView(last, out lastSelectedHorPos, out lastSelectedVerPos);
				}
				// The hex text is centred in its cell.
				int hexShift = (pixelsToDrawHex - 2 * charSize.Width) / 2;

				for (int i = 0; i < visibleLinesCount; i++)
				{
					long line = firstVisibleLine + i;
					long off = line * bytesInLine;
					if (off >= this.Length) break;

					byte[] data = new byte[Math.Min(bytesInLine, this.Length - off)];
					Array.Copy(buffer, this[off], data, 0, data.Length);
					string hexString = GetHexString(data).Replace(" ", "");
					string binaryString = GetBinaryString(data);

					int y = VisibleRectangle().Location.Y + i * charSize.Height;

					if (drawPosition)
					{
						Brush backPositionBrush;
						Brush charPositionBrush;
						GetPositionBrushes(line, out backPositionBrush, out charPositionBrush);
						g.FillRectangle(backPositionBrush, VisibleRectangle().Location.X, y, positionCharsCount * charSize.Width, charSize.Height);
						g.DrawString(off.ToString("X8"), this.Font, charPositionBrush, VisibleRectangle().Location.X + 0x2, y);
					}

					// Selected bytes of this line: begH..lenH-1. Lines between the first and the last
					// selected line are selected across the whole width.
					int begH = -1, lenH = -1;
					if (first != -1 && firstSelectedVerPos <= line && lastSelectedVerPos >= line)
					{
						begH = (line == firstSelectedVerPos) ? firstSelectedHorPos : 0;
						lenH = (line == lastSelectedVerPos) ? lastSelectedHorPos + 1 : data.Length;
						g.FillRectangle(selectionBackBrush, begPosToDrawHex + begH * pixelsToDrawHex + hexShift, y,
							(lenH - begH - 1) * pixelsToDrawHex + 2 * charSize.Width, charSize.Height);
						g.FillRectangle(selectionBackBrush, begPosToDrawBinary + begH * charSize.Width, y,
							(lenH - begH) * charSize.Width, charSize.Height);
					}

					for (int j = 0; j < data.Length; j++)
					{
						Brush brush = (j >= begH && j < lenH) ? selectionCharBrush : charBrush;
						g.DrawString(hexString.Substring(j * 2, 2), this.Font, brush, begPosToDrawHex + j * pixelsToDrawHex + hexShift, y);
						g.DrawString(binaryString.Substring(j, 1), this.Font, brush, begPosToDrawBinary + j * charSize.Width, y);
					}
				}
			}
			catch (Exception e)
			{
				throw new DrawHexViewException("Error during drawing of control", e);
			}
			g.Dispose();
		}

		/// <summary>
		/// Returns the bytes as hex digits: with a space after each byte in the Byte view, without
		/// in the Hex view. Capital letters when BigSymbols is set.
		/// </summary>
		/// <param name="data">Bytes</param>
		/// <returns>Hex digits of the bytes</returns>
		protected string GetHexString(byte[] data)
		{
			string format = bigSymbols ? "X2" : "x2";
			StringBuilder s = new StringBuilder(data.Length * 3);
			for (int i = 0; i < data.Length; i++)
			{
				s.Append(data[i].ToString(format));
				if (bytesView == BytesView.Byte)
					s.Append(' ');
			}
			return s.ToString();
		}

		/// <summary>
		/// Returns the bytes as characters, one for each byte, '.' for those that can't be shown.
		/// </summary>
		/// <param name="data">Bytes</param>
		/// <returns>Characters of the bytes</returns>
		protected string GetBinaryString(byte[] data)
		{
			return ConvertBinaryString(data, 0, data.Length);
		}

		/// <summary>
		/// Returns the brushes the position of a line is drawn with. The position of a line that
		/// holds selected bytes is written in HighlightSelectionColor.
		/// </summary>
		/// <param name="line">Line of the stream</param>
		/// <param name="back">Back brush</param>
		/// <param name="chr">Character brush</param>
		protected void GetPositionBrushes(long line, out Brush back, out Brush chr)
		{
			back = positionBackBrush;
			chr = positionCharBrush;
			long first = Math.Min(firstSelectedByte, lastSelectedByte),
				last = Math.Max(firstSelectedByte, lastSelectedByte);
			if (first != -1 && line >= first / bytesInLine && line <= last / bytesInLine)
				chr = highlightSelectionBrush;
		}
		#endregion


		#region Search

		/// <summary>
		/// Finds the bytes themselves. The text form the base class searches turns every byte below
		/// 32 or above 127 into '.', so that "de ad be ef" would also match "03 0a 11 18".
		/// </summary>
		/// <param name="val">Bytes to find</param>
		public override void ReadDataText(byte[] val)
		{
			table.Clear();
			// Blocks overlap by one byte less than the bytes sought, so a hit across the end of a
			// block is whole in the next one.
			int blockSize = Math.Max(1000, val.Length * 2);
			byte[] data = new byte[blockSize];
			long position = 0;
			while (true)
			{
				stream.Seek(position, SeekOrigin.Begin);
				int count = stream.Read(data, 0, blockSize);
				for (int i = 0; i + val.Length <= count; i++)
				{
					int j = 0;
					while (j < val.Length && data[i + j] == val[j])
						j++;
					if (j == val.Length)
						table[(int)(position + i)] = val.Length;
				}
				if (count < blockSize)
					break;
				position += blockSize - val.Length + 1;
			}
		}
		#endregion


		#region Properties

		/// <summary>
		/// If true, the position column is shown on the left
		/// </summary>
		public bool DrawPosition
		{
			get { return drawPosition; }
			set
			{
				drawPosition = value;
				if (value)
				{
					positionCharsCount = 12;
					firstMarginLength = 2;
				}
				else
				{
					// Hiding the position column moves the hex and characters parts left.
					positionCharsCount = 0;
					firstMarginLength = 0;
				}
				this.OnResize(EventArgs.Empty);
			}
		}

		/// <summary>
		/// If true, hex digits are written as capital letters
		/// </summary>
		public bool BigSymbols
		{
			get { return bigSymbols; }
			set
			{
				bigSymbols = value;
				Refresh();
			}
		}

		/// <summary>
		/// How the hex part writes the bytes
		/// </summary>
		public BytesView BytesView
		{
			get { return bytesView; }
			set
			{
				if (!Enum.IsDefined(typeof(BytesView), value))
					throw new BytesViewException("Wrong BytesView format");
				bytesView = value;
				// The width of a byte in the hex part depends on the view.
				this.OnResize(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the color of the positions
		/// </summary>
		public Color PositionCharColor
		{
			get { return positionCharColor; }
			set
			{
				if (positionCharColor != value)
				{
					positionCharColor = value;
					positionCharBrush = new SolidBrush(value);
					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets the back color of the position column
		/// </summary>
		public Color PositionBackColor
		{
			get { return positionBackColor; }
			set
			{
				if (positionBackColor != value)
				{
					positionBackColor = value;
					positionBackBrush = new SolidBrush(value);
					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the positions of the lines that hold the selection
		/// </summary>
		public Color HighlightSelectionColor
		{
			get { return highlightSelectionColor; }
			set
			{
				if (highlightSelectionColor != value)
				{
					highlightSelectionColor = value;
					highlightSelectionBrush = new SolidBrush(value);
					Refresh();
				}
			}
		}
		#endregion


		#region Fields

		private int positionCharsCount = 12;	// count of chars in the position column
		private int firstMarginLength = 2;		// size of the margin between the position column and the hex part
		private int binaryCharsCount = 16;		// count of bytes in a line
		private int pixelsToDrawHex = 0;		// count of pixels of one byte in the hex part
		private int begPosToDrawHex = 0;		// x pixel position of the begin of the hex part
		private int begPosToDrawBinary = 0;		// x pixel position of the begin of the characters part

		private bool drawPosition = true;
		private bool bigSymbols = false;
		private BytesView bytesView = BytesView.Byte;

		private Color positionCharColor = Color.DarkGray,
					positionBackColor = Color.White,
					highlightSelectionColor = Color.Red;

		private Brush positionCharBrush = new SolidBrush(Color.DarkGray),
					positionBackBrush = new SolidBrush(Color.White),
					highlightSelectionBrush = new SolidBrush(Color.Red);
		#endregion
	}
}

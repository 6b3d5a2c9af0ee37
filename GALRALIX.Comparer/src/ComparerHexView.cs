/*
 * Renders a stream as rows of two-digit hex cells beside a second per-byte column built by
 * GetBinaryString, tints every byte whose absolute position is in differences, and lets the mouse
 * select bytes in either column. RecalculateCoordinates derives the pixel layout from the
 * character width and the address width. CountingParameters, drawing and hit testing all depend on
 * that layout, so it is recomputed after a font change and before each drawn line.
 * ChangeDrawWindow clamps the scroll value, sets the visible line and byte range, and has
 * BuildBuffer read just those bytes, which DrawStringAsByte then indexes. A drag starts in
 * OnMouseDown, which picks the column and the anchor, continues in OnMouseMove, which extends the
 * end and scrolls past the edges, and finishes in OnMouseUp, which fixes the end and raises the
 * selection event.
 */
#region using

using System;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls;
using GALRALIX.Comparer.Logic;

#endregion

namespace GALRALIX.Comparer
{
	/// <summary>
	/// Class: ComparerHexView
	/// </summary>
	/// 
	public class ComparerHexView : StreamHexView
	{
		#region Constructor of ComparerHexView

		/// <summary>
		/// Drops the inherited context menu's last item when it is a separator, since "-" is the
		/// WinForms separator text; indexing Count - 1 assumes the menu has at least one item.
		/// </summary>
		public ComparerHexView()
		{
			if (contextMenu.MenuItems[contextMenu.MenuItems.Count - 1].Text == "-") 
			{
				contextMenu.MenuItems.RemoveAt(contextMenu.MenuItems.Count - 1);
			}
		}
		#endregion

		#region Additional methods

		/// <summary>
		/// Takes x as a character column, not pixels, and tests its pixel position against the hex
		/// area starting at begPosToDrawHex. y is ignored, and the layout fields must already be
		/// set by RecalculateCoordinates.
		/// </summary>
		bool IsHexNew(int x, int y)
		{		
			x *= charSize.Width;
			return x >= begPosToDrawHex && x < begPosToDrawHex + hexCharsCount * binaryCharsCount;
		}

		/// <summary>
		/// True when the column's pixel x lies within binaryCharsCount character widths from
		/// begPosToDrawBinary.
		/// </summary>
		bool IsBinaryNew(int x, int y) 
		{		
			x *= charSize.Width;
			return x >= begPosToDrawBinary && x < begPosToDrawBinary + charSize.Width * binaryCharsCount;
		}

		protected bool IsPositionNew(int x, int y)
		{
			return false;
		}

		/// <summary>
		/// Maps a character column and visible row to a byte offset from the first visible byte, or
		/// -1 outside both areas. Binary is tested first, so a column inside both ranges counts as
		/// binary. With char width 8, the address shown and no scroll offset, binary starts at 458,
		/// so column 60 (480 px) on row 3 gives 3*16 + 22/8 = 50; in hex, column 20 (160 px) gives
		/// (160-114)/21 = 2.
		/// </summary>
		protected int NumInBinaryNew(int x, int y)
		{
			if (IsBinaryNew(x, y))
			{
				return y * binaryCharsCount + (x * charSize.Width - begPosToDrawBinary) / charSize.Width;
			}
			else if (IsHexNew(x, y))
			{
				return y * binaryCharsCount + (x * charSize.Width - begPosToDrawHex) / pixelsToDrawHex;
			}
			else 
			{
				return -1;
			}
		}

		/// <summary>
		/// Each hex cell is 2.5 chars plus 1 pixel wide. The hex area starts after a 2-pixel gap,
		/// the address and the margin, and the per-byte column starts one char after the last cell.
		/// With width 8: cell 8*5/2+1 = 21, hex start 2 + (12+2)*8 = 114, binary start 114 + 21*16
		/// + 8 = 458.
		/// </summary>
		protected void RecalculateCoordinates()
		{
			pixelsToDrawHex = charSize.Width * 5/2 + 1;
			begPosToDrawHex = 0x2 + VisibleRectangle().Location.X + (positionCharsCount + firstMarginLength) * charSize.Width;
			begPosToDrawBinary = begPosToDrawHex + pixelsToDrawHex * binaryCharsCount + charSize.Width;
		}

		#endregion

		#region Change Control state methods
		/// <summary>
		/// Sets the line width in chars to the end of the per-byte column plus 2 (586/8 + 2 = 75 in
		/// the width-8 example). It counts only whole lines that fit, leaving out the horizontal
		/// scroll bar's height when the bar shows.
		/// </summary>
		public override void CountingParameters()
		{
			base.CountingParameters();
			RecalculateCoordinates();
			charsInLine = ((begPosToDrawBinary + binaryCharsCount * charSize.Width) / charSize.Width) + 2;

			if (!HScrollBar.Visible) {
				visibleLinesCount = VisibleRectangle().Height / charSize.Height;
			}
			else {
				visibleLinesCount = (VisibleRectangle().Height - HScrollBar.Height) / charSize.Height;
			}
		}

		/// <summary>
		/// The line and byte window follow the clamped scroll value, and lastVisibleByte is capped
		/// at Length - 1 before BuildBuffer reads it.
		/// </summary>
		protected override void ChangeDrawWindow()
		{
			int newValue = VScrollBar.Value;
			ControlVerticalValue(ref newValue);
			
			VScrollBar.Value = newValue;

			lastVisibleLine = Math.Min(VScrollBar.Value + visibleLinesCount, linesCount);
			firstVisibleLine = VScrollBar.Value;

			if (firstVisibleLine < 0) 
				firstVisibleLine = 0;
			
			firstVisibleByte = bytesInLine * firstVisibleLine;
			lastVisibleByte = Math.Min(firstVisibleByte + visibleLinesCount * bytesInLine, Length - 1); 
			BuildBuffer();

		}


		/// <summary>
		/// Does nothing when StreamIsOk is false. If lastVisibleByte is before firstVisibleByte, as
		/// with an empty stream where it is -1, a one-byte buffer is used so that later code still
		/// has an array.
		/// </summary>
		protected override void BuildBuffer()
		{
			if (StreamIsOk) 
			{
				int bufferLength = (int) (lastVisibleByte - firstVisibleByte + 1);

				bufferLength = bufferLength > 0 ? bufferLength : 0;

				if (bufferLength > 0) 
				{
					stream.Seek(firstVisibleByte, System.IO.SeekOrigin.Begin);
					buffer = new byte[bufferLength];
					stream.Read(buffer, 0, bufferLength);
				}
				else
				{
					buffer = new byte[1];
				}
			}
		}

		
		#endregion

		#region Virtual methods

		/// <summary>
		/// Any failure while drawing is rethrown as DrawHexViewException; the Graphics is disposed
		/// only after a successful pass.
		/// </summary>
		protected override void DrawStringAsByte() 
		{			
			Graphics g = shadowGraph;
			try 
			{					
				// The selection ends may be stored in either order, so they are sorted before
				// being turned into view row and column.
				long firstB = Math.Min(firstSelectedByte, lastSelectedByte);
				long lastB = Math.Max(firstSelectedByte, lastSelectedByte);
				int firstSelectedHorPos = -1;
				int firstSelectedVerPos = -1;
				int lastSelectedHorPos = -1;
				int lastSelectedVerPos = -1;

				if (firstB != -1) 
				{
					GetCoordsView(firstB, out firstSelectedHorPos, out firstSelectedVerPos);
				}
				if (lastB != -1) 
				{
					GetCoordsView(lastB, out lastSelectedHorPos, out lastSelectedVerPos);
				}
				
				long addLength = 0; 
				byte[] tmpBuffer = new byte[binaryCharsCount];

				for(int i = 0; i < visibleLinesCount; i++) 
				{
					long firstPosInLine = firstVisibleByte + i*binaryCharsCount;
					long tmpPos = firstPosInLine;

					// A full line copies binaryCharsCount bytes from the buffer offset returned by
					// the base indexer. The last, short line shrinks tmpBuffer to the remaining
					// bytes, and lines wholly past the end are skipped.
					if (Length - firstPosInLine >= binaryCharsCount) 
					{
						Array.Copy(buffer, base[firstPosInLine], tmpBuffer, 0, binaryCharsCount);
					}
					else 
					{						
						addLength = Length - firstPosInLine;
						if (addLength < 0) continue;
						tmpBuffer = new byte[addLength];
						Array.Copy(buffer, base[firstPosInLine], tmpBuffer, 0, addLength);						
					}
					
					// With the spaces removed, byte j is always the two characters at j*2.
					string tmpHexString = GetHexString(tmpBuffer).Replace(" ", "");				
					if (bigHexLetters) 
					{
						tmpHexString = tmpHexString.Replace("a","A").Replace("b","B").Replace("c","C").Replace("d","D").Replace("e","E").Replace("f","F");
					}
					string tmpBinaryString = GetBinaryString(tmpBuffer);

					Brush backPositionBrush;
					Brush charPositionBrush;

					GetPositionBrushes(firstVisibleLine + i, out backPositionBrush, out charPositionBrush);
				
					// On the first selected row the highlight starts at the selection's column,
					// and on the last row it ends after the selection's column; rows in between
					// use the full width.
					int begH = (firstVisibleLine + i == firstSelectedVerPos) ? firstSelectedHorPos : 0;
					int lenH = (firstVisibleLine + i == lastSelectedVerPos) ? lastSelectedHorPos + 1 : binaryCharsCount;

					Brush charBrushTmp = charBrush;

					RecalculateCoordinates();

					int y = i*charSize.Height + VisibleRectangle().Location.Y; 

					if (firstSelectedVerPos != -1 && firstSelectedVerPos <= firstVisibleLine + i && lastSelectedVerPos >= firstVisibleLine + i )
					{
						// (pixelsToDrawHex - 2*char width)/2 centres the two digits in their cell,
						// which is 2 pixels in the width-8 example. The same offset is used for
						// the tint and the text.
						g.FillRectangle(selectionBackBrush, begPosToDrawHex + begH*pixelsToDrawHex + (pixelsToDrawHex - 2*charSize.Width) / 2, y,
							(lenH-begH)*pixelsToDrawHex, charSize.Height);

						g.FillRectangle(selectionBackBrush, begPosToDrawBinary + begH*charSize.Width + charSize.Width / 4, y,
							(lenH-begH)*charSize.Width + charSize.Width / 4, charSize.Height);
					}

					// The 2*j + 1 test stops at the bytes actually present on a short last line.
					for(int j = 0; j < binaryCharsCount && (2*j + 1 <= tmpHexString.Length); j++) 
					{					
						Brush currentTextBrush = charBrushTmp;
						
						// condition for change char color
						if (firstSelectedVerPos != -1 && firstSelectedVerPos <= firstVisibleLine + i && lastSelectedVerPos >= firstVisibleLine + i 
							&& j >= begH && j < lenH)
						{
							currentTextBrush = this.selectionCharBrush;
						}
						
						// differences holds absolute positions, so the column is added to the
						// line's start. The difference brush overrides the selection colour.
						if (differences.Has(j + tmpPos))
						{
							
							g.FillRectangle(this.differentBackBrush, begPosToDrawHex + j*pixelsToDrawHex + (pixelsToDrawHex - 2*charSize.Width) / 2, y,
								pixelsToDrawHex, charSize.Height);
							g.FillRectangle(this.differentBackBrush, begPosToDrawBinary + charSize.Width*j + charSize.Width / 4, y,
								charSize.Width, charSize.Height);
							
							currentTextBrush = this.differentTextBrush;
						}

						g.DrawString(tmpHexString.Substring(j*2, 2), this.Font, currentTextBrush, begPosToDrawHex + j*pixelsToDrawHex + (pixelsToDrawHex - 2*charSize.Width) / 2, y);
						g.DrawString(tmpBinaryString.Substring(j, 1), this.Font, currentTextBrush, begPosToDrawBinary + charSize.Width*j, y);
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
		/// When isForceLinesCount is set, forceLinesCount replaces the line count, so the scroll
		/// range no longer depends on this stream's length.
		/// </summary>
		protected override void BuildVerticalScrollBar()
		{
			base.BuildVerticalScrollBar();
			VScrollBar.Maximum = linesCount;

			if (isForceLinesCount) 
			{
				VScrollBar.Maximum = forceLinesCount;
			}
		}

		/// <summary>
		/// During a drag, the end moves only while the pointer stays in the column where the drag
		/// began, and the resulting position is clamped to Length - 1.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) 
		{
			if (!StreamIsOk) return; 

			if (nowSelectType != CurrentSelection.none) 
			{
				long clickNumInByteArray = GetCharNumber(e.X, e.Y);
				int X;
				int Y;
				
				GetCoords(clickNumInByteArray, out X, out Y );
				long tmpNum = NumInBinaryNew(X, Y) + firstVisibleByte;
				
				if (tmpNum >= Length) 
				{
					tmpNum = Length - 1;
				}
				if (tmpNum == -1) 
				{
					tmpNum = lastSelectedByte;
				}

				if (nowSelectType == CurrentSelection.hex && IsHexNew(X, Y))
				{
					lastSelectedByte = tmpNum;
					Refresh();
				}
				if (nowSelectType == CurrentSelection.binary && IsBinaryNew(X, Y)) 
				{
					lastSelectedByte = tmpNum;
					Refresh();
				}
				if (nowSelectType == CurrentSelection.position) 
				{
					lastSelectedLine = Y + firstVisibleLine;
					if (lastSelectedLine >= firstSelectedLine) 
					{
						firstSelectedByte = firstSelectedLine * binaryCharsCount;
						lastSelectedByte = (lastSelectedLine+1) * binaryCharsCount-1;
					}
					else 
					{
						firstSelectedByte = (firstSelectedLine+1) * binaryCharsCount-1;
						lastSelectedByte = lastSelectedLine * binaryCharsCount;
					}
					Refresh();
				}
				// Above the view, the control scrolls up one line and moves the end to the start
				// of the previous line. For example, with 16 bytes per line, 50 becomes 50-2-16 =
				// 32; the result is clamped at 0.
				if (e.Y < VisibleRectangle().Location.Y && VScrollBar.Value > VScrollBar.Minimum) 
				{
					lastVisibleByte = firstVisibleLine * binaryCharsCount;

					int newValue = VScrollBar.Value;
					--newValue;
					ControlVerticalValue(ref newValue);

					lastSelectedByte = lastSelectedByte - lastSelectedByte % bytesInLine - bytesInLine;
					
					if (lastSelectedByte < 0) 
						lastSelectedByte = 0;

					VScrollBar.Value = newValue;
				}
				// Below the view, the control scrolls down one line and moves the end to the start
				// of the next line, so 50 becomes 64; the result is capped at Length - 1.
				if (e.Y > VisibleRectangle().Location.Y + VisibleRectangle().Height && VScrollBar.Value < VScrollBar.Maximum - 1) 
				{
					lastSelectedByte = lastSelectedByte - lastSelectedByte % bytesInLine + bytesInLine;
					if (lastSelectedByte >= Length) lastSelectedByte = Length - 1;
					int newValue = VScrollBar.Value;
					++newValue;
					ControlVerticalValue(ref newValue);

					VScrollBar.Value = newValue;
				}
			}
		}

		/// <summary>
		/// For any button, the drag ends, the selection change is raised and the control repaints.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!StreamIsOk) 
				return;			

			if (e.Button == MouseButtons.Left) 
			{
				long clickNumInByteArray = GetCharNumber(e.X, e.Y);
				int X;
				int Y;

				GetCoords(clickNumInByteArray, out X, out Y );
				long tmpNum = NumInBinaryNew(X, Y) + firstVisibleByte;

				if (tmpNum >= Length) 
					tmpNum = Length - 1;

				if (lastSelectedByte >= Length) 
					lastSelectedByte = Length - 1;

				if (nowSelectType == CurrentSelection.hex && IsHexNew(X, Y))
					lastSelectedByte = tmpNum;

				if (nowSelectType == CurrentSelection.binary && IsBinaryNew(X, Y))
					lastSelectedByte = tmpNum;

				if (nowSelectType == CurrentSelection.position) 
				{
					lastSelectedLine = Y + firstVisibleLine;

					if (lastSelectedLine >= firstSelectedLine) 
					{
						firstSelectedByte = firstSelectedLine * binaryCharsCount;
						lastSelectedByte = ((lastSelectedLine + 1) * binaryCharsCount) - 1;
					}
					else 
					{
						firstSelectedByte = ((firstSelectedLine + 1) * binaryCharsCount) - 1;
						lastSelectedByte = lastSelectedLine * binaryCharsCount;
					}
				}
			}

			nowSelectType = CurrentSelection.none;
			isNowSelect = false;
			OnSelectionChanged();
			Refresh();
		}

		/// <summary>
		/// A left click clears the old selection and repaints, then anchors a new selection in the
		/// column hit; binary is tested after hex, so it wins when both match. isNowSelect is set
		/// for any button.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!StreamIsOk)
				return;

			Focus();
			if (e.Button == MouseButtons.Left) 
			{
				firstSelectedByte = -1;
				lastSelectedByte = -1;
				firstSelectedLine = -1;
				lastSelectedLine = -1;

				Refresh();
				
				long clickNumInByteArray = GetCharNumber(e.X, e.Y);
				int X;
				int Y;

				GetCoords(clickNumInByteArray, out X, out Y );

				long tmpNum = NumInBinaryNew(X, Y) + firstVisibleByte;

				if (tmpNum >= Length) 
					tmpNum = Length - 1;

				if (nowSelectType == CurrentSelection.none)
				{
					if (IsHexNew(X, Y))
					{
						firstSelectedByte = tmpNum;
						lastSelectedByte = tmpNum;
						nowSelectType = CurrentSelection.hex;
					}

					if (IsBinaryNew(X, Y)) 
					{
						firstSelectedByte = tmpNum;
						lastSelectedByte = tmpNum;
						nowSelectType = CurrentSelection.binary;
					}

					if (IsPositionNew(X, Y)) 
					{
						firstSelectedLine = Y + firstVisibleLine;
						firstSelectedByte = firstSelectedLine * binaryCharsCount;
						lastSelectedLine = Y + firstVisibleLine;
						lastSelectedByte = ((Y+1+firstVisibleLine)*binaryCharsCount-1);
						nowSelectType = CurrentSelection.position;
					}
				}

				if (nowSelectType == CurrentSelection.hex && IsHexNew(X, Y))
					lastSelectedByte = tmpNum;

				if (nowSelectType == CurrentSelection.binary && IsBinaryNew(X, Y)) 
					lastSelectedByte = tmpNum;

				if (nowSelectType == CurrentSelection.position) 
				{
					lastSelectedLine = Y + firstVisibleLine;
					lastSelectedByte = (lastSelectedLine+1)*binaryCharsCount;
				}
			}

			isNowSelect = true;

			if (e.Button == MouseButtons.Right) 
			{
				ShowContextMenu(e);
			}
		}

		protected override void OnFontChanged( EventArgs e ) 
		{
			base.OnFontChanged (e);
			
			// The character size must be measured first, because RecalculateCoordinates works in
			// character widths.
			CountingCharSize();
			RecalculateCoordinates();
			OnResize(e);
			OnResize(e);
			Invalidate();
		}
		#endregion

		#region Properties
		
		/// <summary>
		/// Property: DrawPosition
		/// </summary>
		public bool DrawPosition
		{
			// Uses 12 address chars and a 2-char margin, or none. The change takes effect only
			// when RecalculateCoordinates next runs.
			set
			{
				drawPosition = value;

				if (!value) 
				{
					positionCharsCount = 0;
					firstMarginLength = 0;
				}
				else
				{
					positionCharsCount = 12;
					firstMarginLength = 2;
				}
			}
			get
			{
				return drawPosition;
			}
		}
		#endregion


		public void SetVerticalScrollTo(int value) 
		{
			// ScrollBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, and no
			// clamping is done here.
			VScrollBar.Value = value;
		}

		public void SetHorizontalScrollTo(int value) 
		{
			HScrollBar.Value = value;
		}


		#region DECLARE AND ALLOC FILED

		private int positionCharsCount  = 12;				// count of chars in displaying position on control
		private int firstMarginLength  = 2;					// size of margin between position and hexview data
		private int hexCharsCount  = 41;						// count of chars in one line of hexview data
		/// <summary>
		/// Bytes per line, used by drawing, hit testing and line selection.
		/// </summary>
		private int binaryCharsCount  = 16;				// count of binary chars in view data
		/// <summary>
		/// These three pixel values are written by RecalculateCoordinates and stay 0 until it first
		/// runs.
		/// </summary>
		private int pixelsToDrawHex  = 0;						// count of pixels in view of one hex representation of byte
		private int begPosToDrawHex = 0;						// x pixels position of begin of hex  view
		private int begPosToDrawBinary = 0;				// x pixels position of begin of byte view

		public bool drawPosition = true;
		public bool bigHexLetters = true;

		public bool isForceLinesCount = false;
		public int forceLinesCount = 0;

		public Brush differentBackBrush  = new SolidBrush(Color.LightGreen); // background of different bytes 
		public Brush differentTextBrush  = new SolidBrush(Color.Black);			// text for different symbols

		/// <summary>
		/// Absolute byte positions drawn with differentBackBrush and differentTextBrush.
		/// </summary>
		public GALRALIX.Comparer.Logic.DifferenceCollection differences = new GALRALIX.Comparer.Logic.DifferenceCollection();

		#endregion
	}
}

/*
 * These tests check the hex view's drawing and its mouse selection over a 256-byte stream in which
 * byte i holds value i. The view is sized 800 by 400 so the first lines show without scrolling. A
 * nested subclass calls the protected mouse and paint handlers and works out the pixel centre of a
 * byte's hex or character cell from the character size. The tests click those centres and read the
 * Selection that SelectionChanged passes into a one-element array.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RennoVia.Controls;
using Xunit;

namespace GALRALIX.Tests
{
	/// <summary>
	/// The hex view's layout: a position column 12 characters wide and a 2-character margin, 16
	/// bytes of hex in cells of 2.5 characters, a 1-character gap, then the 16 characters.
	/// </summary>
	[Collection("Controls")]
	public class StreamHexViewTests
	{
		/// <summary>
		/// Gives the tests the view's mouse, paint and character size.
		/// </summary>
		private class HexView : StreamHexView
		{
			public Size CharSize { get { return charSize; } }

			public void Mouse(string what, Point p)
			{
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
				if (what == "down") OnMouseDown(e);
				if (what == "move") OnMouseMove(e);
				if (what == "up") OnMouseUp(e);
			}

			public Bitmap Render()
			{
				Bitmap bitmap = new Bitmap(Width, Height);
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					OnPaint(new PaintEventArgs(g, ClientRectangle));
				}
				return bitmap;
			}

			/// <summary>
			/// Centre of the hex cell of a byte in the first lines (no scrolling).
			/// </summary>
			public Point Hex(long position)
			{
				// The cell is 2.5 characters plus one pixel, in integer pixels: with a character
				// width of 8, it is 8 * 5 / 2 + 1 = 21.
				int cell = CharSize.Width * 5 / 2 + 1;
				// The x position is a 2-pixel inset, then 14 characters for the position column
				// and margin, then whole cells up to the byte's column, then half a cell. For byte
				// 0x23 at width 8, column 3 gives 2 + 112 + 63 + 10 = 187, and row 2 gives y = 2 *
				// height + height / 2.
				int x = 2 + 14 * CharSize.Width + (int)(position % 16) * cell + cell / 2;
				return new Point(x, (int)(position / 16) * CharSize.Height + CharSize.Height / 2);
			}

			/// <summary>
			/// Centre of the character cell of a byte in the first lines.
			/// </summary>
			public Point Char(long position)
			{
				int cell = CharSize.Width * 5 / 2 + 1;
				// The character part begins after 16 hex cells and a one-character gap. At width 8
				// with 21-pixel cells, that is 2 + 112 + 336 + 8, then 8 pixels per column plus 4
				// to reach the middle.
				int x = 2 + 14 * CharSize.Width + 16 * cell + CharSize.Width + (int)(position % 16) * CharSize.Width + CharSize.Width / 2;
				return new Point(x, (int)(position / 16) * CharSize.Height + CharSize.Height / 2);
			}
		}

		private static HexView Create(Selection[] last)
		{
			HexView view = new HexView();
			view.Size = new Size(800, 400);
			byte[] data = new byte[256];
			for (int i = 0; i < data.Length; i++)
				data[i] = (byte)i;
			view.Stream = new MemoryStream(data);
			// The delegate writes into the array the caller holds, so the test can read the latest
			// selection after each gesture.
			view.SelectionChanged += delegate(Selection s) { last[0] = s; };
			return view;
		}

		[Fact]
		public void ByteIsDrawnInItsHexAndCharCellAndAClickThereSelectsIt()
		{
			Selection[] last = new Selection[1];
			using (HexView view = Create(last))
			{
				// Both selection colours are Lime, so a cell-centre pixel reads exactly Lime only
				// where a selected byte was painted.
				view.SelectionBackColor = view.SelectionCharColor = Color.Lime;
				view.SelectText(0x23, 0x23);
				using (Bitmap bitmap = view.Render())
				{
					int lime = Color.Lime.ToArgb();
					Assert.Equal(lime, bitmap.GetPixel(view.Hex(0x23).X, view.Hex(0x23).Y).ToArgb());
					Assert.Equal(lime, bitmap.GetPixel(view.Char(0x23).X, view.Char(0x23).Y).ToArgb());
					// The bytes next to 0x23 must not be Lime, which shows the highlight covers
					// the one selected byte in both parts.
					Assert.NotEqual(lime, bitmap.GetPixel(view.Hex(0x24).X, view.Hex(0x24).Y).ToArgb());
					Assert.NotEqual(lime, bitmap.GetPixel(view.Char(0x22).X, view.Char(0x22).Y).ToArgb());
				}

				// A down and an up at the same point make a click, so Start and End are both the
				// clicked byte, first in the hex part and then in the character part.
				view.Mouse("down", view.Hex(0x47));
				view.Mouse("up", view.Hex(0x47));
				Assert.Equal(0x47, last[0].Start);
				Assert.Equal(0x47, last[0].End);

				view.Mouse("down", view.Char(0x5e));
				view.Mouse("up", view.Char(0x5e));
				Assert.Equal(0x5e, last[0].Start);
				Assert.Equal(0x5e, last[0].End);
			}
		}

		[Fact]
		public void DragBackInHexPartSelectsInOrder()
		{
			Selection[] last = new Selection[1];
			using (HexView view = Create(last))
			{
				// The drag runs backwards from 0x45 to 0x12, yet Start comes out as the lower byte
				// and End as the higher.
				view.Mouse("down", view.Hex(0x45));
				view.Mouse("move", view.Hex(0x30));
				view.Mouse("up", view.Hex(0x12));
				Assert.Equal(0x12, last[0].Start);
				Assert.Equal(0x45, last[0].End);
				Assert.Equal(0x12, view.FirstSelectedByte);
				Assert.Equal(0x45, view.LastSelectedByte);
			}
		}

		[Fact]
		public void ClickInPositionColumnSelectsTheLine()
		{
			Selection[] last = new Selection[1];
			using (HexView view = Create(last))
			{
				Point p = new Point(3 * view.CharSize.Width, view.Hex(0x30).Y);
				view.Mouse("down", p);
				view.Mouse("up", p);
				Assert.Equal(0x30, last[0].Start);
				Assert.Equal(0x3f, last[0].End);
			}
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace TarpanGrid
{
	/// <summary>
	/// A cell holding a check box. Its Value is the bool Checked; a click or the space bar
	/// toggles it.
	/// </summary>
	public class CellCheckBox : Cell
	{
		private const int BoxSize = 13;
		private ContentAlignment imageAlignment = ContentAlignment.MiddleCenter;

		/// <summary>
		/// Constructor
		/// </summary>
		public CellCheckBox(bool p_Checked) : base(p_Checked)
		{
		}

		/// <summary>
		/// State of the check box; setting it raises ValueChanged.
		/// </summary>
		public bool Checked
		{
			get { return Value is bool && (bool)Value; }
			set { Value = value; }
		}

		/// <summary>
		/// Place of the box inside the cell.
		/// </summary>
		public ContentAlignment ImageAlignment
		{
			get { return imageAlignment; }
			set { imageAlignment = value; Invalidate(); }
		}

		/// <summary>
		/// Toggles Checked, then raises Click, so Click handlers see the new state.
		/// </summary>
		public override void InvokeClick()
		{
			Checked = !Checked;
			base.InvokeClick();
		}

		/// <summary>
		/// The space bar toggles Checked.
		/// </summary>
		public override void InvokeKeyPress(KeyPressEventArgs e)
		{
			base.InvokeKeyPress(e);
			if (e.KeyChar == ' ')
				Checked = !Checked;
		}

		/// <summary>
		/// The box has no text to show, copy or search.
		/// </summary>
		internal override string DisplayText
		{
			get { return ""; }
		}

		internal override void DrawContent(Graphics g, Font p_Font, Rectangle p_Rect, Color p_ForeColor)
		{
			Rectangle inner = Rectangle.Inflate(p_Rect, -Padding, -Padding);
			int a = (int)imageAlignment;
			int x = (a & 0x111) != 0 ? inner.Left : (a & 0x222) != 0 ? inner.Left + (inner.Width - BoxSize) / 2 : inner.Right - BoxSize;
			int y = (a & 0x007) != 0 ? inner.Top : (a & 0x070) != 0 ? inner.Top + (inner.Height - BoxSize) / 2 : inner.Bottom - BoxSize;
			ControlPaint.DrawCheckBox(g, x, y, BoxSize, BoxSize, Checked ? ButtonState.Checked | ButtonState.Flat : ButtonState.Normal | ButtonState.Flat);
		}

		internal override Size GetRequiredSize(Graphics g, Font p_Font, int p_Width)
		{
			return new Size(BoxSize + 2 * Padding + 1, BoxSize + 2 * Padding + 1);
		}
	}
}

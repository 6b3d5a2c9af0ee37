using System;
using System.Drawing;
using System.Windows.Forms;

namespace TarpanGrid
{
	/// <summary>
	/// A column header. A click sorts the grid's rows below the fixed rows by this column,
	/// ascending first and then alternating; an arrow shows the order of the last sort.
	/// </summary>
	public class ColHeader : Cell
	{
		private const int ArrowSize = 8;

		/// <summary>
		/// Constructor
		/// </summary>
		public ColHeader(string p_Caption) : base(p_Caption)
		{
			BackColor = SystemColors.Control;
			ForeColor = SystemColors.ControlText;
			SelectionBackColor = SystemColors.Control;
			SelectionForeColor = SystemColors.ControlText;
		}

		/// <summary>
		/// Sorts the grid by this column, then raises Click.
		/// </summary>
		public override void InvokeClick()
		{
			if (Grid != null)
				Grid.SortByHeader(this);
			base.InvokeClick();
		}

		internal override void Draw(Graphics g, Font p_Font, Rectangle p_Rect, bool p_Selected, bool p_Focused)
		{
			base.Draw(g, p_Font, p_Rect, p_Selected, p_Focused);
			ControlPaint.DrawBorder3D(g, p_Rect, Border3DStyle.RaisedInner);
			if (Grid == null || Grid.SortHeader != this || p_Rect.Width < 3 * ArrowSize)
				return;
			// A triangle at the right edge: point up for ascending, down for descending.
			int x = p_Rect.Right - ArrowSize - 4;
			int y = p_Rect.Top + (p_Rect.Height - ArrowSize / 2) / 2;
			Point[] arrow = Grid.SortAscending
				? new Point[] { new Point(x, y + ArrowSize / 2), new Point(x + ArrowSize, y + ArrowSize / 2), new Point(x + ArrowSize / 2, y) }
				: new Point[] { new Point(x, y), new Point(x + ArrowSize, y), new Point(x + ArrowSize / 2, y + ArrowSize / 2) };
			g.FillPolygon(SystemBrushes.ControlDark, arrow);
		}

		internal override Size GetRequiredSize(Graphics g, Font p_Font, int p_Width)
		{
			Size size = base.GetRequiredSize(g, p_Font, p_Width);
			return new Size(size.Width + ArrowSize + 8, size.Height);
		}
	}
}

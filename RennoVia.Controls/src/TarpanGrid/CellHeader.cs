using System;
using System.Drawing;
using System.Windows.Forms;

namespace TarpanGrid
{
	/// <summary>
	/// A row header: a raised blank cell at the start of a row. Pressing it selects its row.
	/// </summary>
	public class CellHeader : Cell
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public CellHeader() : base(null)
		{
			BackColor = SystemColors.Control;
			ForeColor = SystemColors.ControlText;
			SelectionBackColor = SystemColors.Control;
			SelectionForeColor = SystemColors.ControlText;
		}

		internal override void Draw(Graphics g, Font p_Font, Rectangle p_Rect, bool p_Selected, bool p_Focused)
		{
			base.Draw(g, p_Font, p_Rect, p_Selected, p_Focused);
			ControlPaint.DrawBorder3D(g, p_Rect, Border3DStyle.RaisedInner);
		}
	}
}

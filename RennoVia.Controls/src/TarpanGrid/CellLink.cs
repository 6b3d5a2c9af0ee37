using System;
using System.Drawing;
using System.Windows.Forms;

namespace TarpanGrid
{
	/// <summary>
	/// A cell drawn as a hyperlink: underlined text, a hand cursor, and Click raised when the user
	/// clicks it or presses Enter on it.
	/// </summary>
	public class CellLink : Cell
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public CellLink(object p_Value) : base(p_Value)
		{
			ForeColor = Color.Blue;
		}

		/// <summary>
		/// Enter clicks the link.
		/// </summary>
		public override void InvokeKeyPress(KeyPressEventArgs e)
		{
			base.InvokeKeyPress(e);
			if (e.KeyChar == '\r')
				InvokeClick();
		}

		internal override void DrawContent(Graphics g, Font p_Font, Rectangle p_Rect, Color p_ForeColor)
		{
			using (Font font = new Font(p_Font, p_Font.Style | FontStyle.Underline))
				DrawText(g, font, p_Rect, p_ForeColor, DisplayText);
		}
	}
}

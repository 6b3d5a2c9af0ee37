using System;
using System.Drawing;
using System.Windows.Forms;

namespace TarpanGrid
{
	/// <summary>
	/// A cell hosting a control (such as a read-only RichTextBox) that the grid keeps over the
	/// cell's area while it scrolls and sorts. Its Value is the control's text.
	/// </summary>
	public class CellControl : Cell
	{
		private Control innerControl;
		private int minHeight = 0;
		private int minWidth = 0;

		/// <summary>
		/// Constructor
		/// </summary>
		public CellControl(Control p_Control) : base(null)
		{
			innerControl = p_Control;
			// Pressing the control acts as pressing the cell, so it is focused and selected
			// before a click or a context menu acts on the selection.
			innerControl.MouseDown += new MouseEventHandler(InnerControlMouseDown);
		}

		/// <summary>
		/// The hosted control.
		/// </summary>
		public Control InnerControl
		{
			get { return innerControl; }
		}

		/// <summary>
		/// Smallest height AutoSizeRow gives the cell's row.
		/// </summary>
		public int MinHeight
		{
			get { return minHeight; }
			set { minHeight = value; }
		}

		/// <summary>
		/// Smallest width AutoSizeColumn gives the cell's column.
		/// </summary>
		public int MinWidth
		{
			get { return minWidth; }
			set { minWidth = value; }
		}

		/// <summary>
		/// The control's text.
		/// </summary>
		public override object Value
		{
			get { return innerControl.Text; }
		}

		/// <summary>
		/// Gives the hosted control the cell's context menu: on each popup it holds the cell's
		/// ContextMenuItems and ContextMenuPopUp is raised.
		/// </summary>
		public void SetMenu()
		{
			ContextMenu menu = new ContextMenu();
			menu.Popup += new EventHandler(MenuPopup);
			innerControl.ContextMenu = menu;
		}

		/// <summary>
		/// Puts the hosted control above the grid's other controls.
		/// </summary>
		public void BringToFront()
		{
			innerControl.BringToFront();
		}

		private void MenuPopup(object sender, EventArgs e)
		{
			FillContextMenu((Menu)sender);
		}

		private void InnerControlMouseDown(object sender, MouseEventArgs e)
		{
			if (Grid != null)
				Grid.CellMouseDown(this, e.Button);
		}

		/// <summary>
		/// Moves the hosted control into the grid's cell area, or out of it when p_Grid is null.
		/// </summary>
		internal override void Bind(Grid p_Grid, int p_Row, int p_Col)
		{
			if (Grid != p_Grid)
			{
				if (Grid != null)
					Grid.RemoveCellControl(this);
				if (p_Grid != null)
					p_Grid.AddCellControl(this);
			}
			base.Bind(p_Grid, p_Row, p_Col);
		}

		internal override void DrawContent(Graphics g, Font p_Font, Rectangle p_Rect, Color p_ForeColor)
		{
			// The hosted control draws itself over the cell.
		}

		internal override Size GetRequiredSize(Graphics g, Font p_Font, int p_Width)
		{
			return new Size(minWidth + 2 * Padding + 1, minHeight + 2 * Padding + 1);
		}
	}
}

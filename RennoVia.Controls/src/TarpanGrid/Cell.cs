using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TarpanGrid
{
	/// <summary>
	/// Line drawn along the right and bottom edges of a cell.
	/// </summary>
	public struct CellBorder
	{
		private Color color;
		private int width;

		/// <summary>
		/// Constructor
		/// </summary>
		public CellBorder(Color p_Color, int p_Width)
		{
			color = p_Color;
			width = p_Width;
		}

		/// <summary>
		/// Line colour.
		/// </summary>
		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		/// <summary>
		/// Line width in pixels; 0 draws no line.
		/// </summary>
		public int Width
		{
			get { return width; }
			set { width = value; }
		}
	}

	/// <summary>
	/// How a cell lays out its text. Every cell has its own instance.
	/// </summary>
	public class CellVisualProperties
	{
		private StringFormat stringFormat = new StringFormat();
		private ContentAlignment textAlignment = ContentAlignment.MiddleLeft;
		private bool wordWrap = false;

		/// <summary>
		/// Format of the text (trimming and flags); its alignment is taken from TextAlignment and
		/// its wrapping from WordWrap when the text is drawn.
		/// </summary>
		public StringFormat StringFormat
		{
			get { return stringFormat; }
			set { stringFormat = value; }
		}

		/// <summary>
		/// Place of the text inside the cell.
		/// </summary>
		public ContentAlignment TextAlignment
		{
			get { return textAlignment; }
			set { textAlignment = value; }
		}

		/// <summary>
		/// Whether long text breaks into lines at the cell's width.
		/// </summary>
		public bool WordWrap
		{
			get { return wordWrap; }
			set { wordWrap = value; }
		}

		/// <summary>
		/// A copy of StringFormat aligned and wrapped as these properties say.
		/// </summary>
		internal StringFormat CreateFormat()
		{
			StringFormat format = (StringFormat)stringFormat.Clone();
			int a = (int)textAlignment;
			// ContentAlignment is one bit per place: 0x007 top row, 0x070 middle, 0x700 bottom,
			// and within each group 1 = left, 2 = center, 4 = right.
			format.LineAlignment = (a & 0x007) != 0 ? StringAlignment.Near : (a & 0x070) != 0 ? StringAlignment.Center : StringAlignment.Far;
			format.Alignment = (a & 0x111) != 0 ? StringAlignment.Near : (a & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
			if (wordWrap)
				format.FormatFlags &= ~StringFormatFlags.NoWrap;
			else
				format.FormatFlags |= StringFormatFlags.NoWrap;
			return format;
		}
	}

	/// <summary>
	/// A text cell of a Grid. A cell belongs to one grid, at the row and column it was stored at
	/// with grid[row, col]; sorting moves it to another row.
	/// </summary>
	public class Cell
	{
		/// <summary>Space between the cell's edges and its text.</summary>
		internal const int Padding = 2;

		#region Members
		private Grid grid;
		private int row = -1;
		private int col = -1;
		private object cellValue;
		private ICellModel model;
		private object tag;
		private string toolTipText = "";
		private EditableMode editableMode = EditableMode.None;
		private CellVisualProperties visualProperties = new CellVisualProperties();
		private Color backColor = SystemColors.Window;
		private Color foreColor = SystemColors.WindowText;
		private Color selectionBackColor = SystemColors.Highlight;
		private Color selectionForeColor = SystemColors.HighlightText;
		private Color focusBackColor = SystemColors.Highlight;
		private Color focusForeColor = SystemColors.HighlightText;
		private CellBorder border = new CellBorder(SystemColors.ControlDark, 1);
		private CellBorder selectionBorder = new CellBorder(SystemColors.ControlDark, 1);
		private CellBorder focusBorder = new CellBorder(SystemColors.ControlText, 1);
		private List<MenuItem> contextMenuItems = new List<MenuItem>();
		#endregion

		#region Constructors
		/// <summary>
		/// Cell showing p_Value as text.
		/// </summary>
		public Cell(object p_Value) : this(p_Value, null)
		{
		}

		/// <summary>
		/// Cell showing p_Value as p_Model writes it.
		/// </summary>
		public Cell(object p_Value, ICellModel p_Model)
		{
			cellValue = p_Value;
			model = p_Model;
		}
		#endregion

		#region Events
		/// <summary>
		/// Raised after Value changes; the sender is the cell.
		/// </summary>
		public event EventHandler ValueChanged;

		/// <summary>
		/// Raised when the user clicks the cell (InvokeClick); the sender is the cell.
		/// </summary>
		public event EventHandler Click;

		/// <summary>
		/// Raised just before the cell's context menu opens, so its items can be enabled or
		/// disabled; the sender is the cell.
		/// </summary>
		public event EventHandler ContextMenuPopUp;
		#endregion

		#region Position
		/// <summary>
		/// The grid holding the cell; null until it is stored in one.
		/// </summary>
		public Grid Grid
		{
			get { return grid; }
		}

		/// <summary>
		/// Row of the cell in its grid.
		/// </summary>
		public int Row
		{
			get { return row; }
		}

		/// <summary>
		/// Column of the cell in its grid.
		/// </summary>
		public int Col
		{
			get { return col; }
		}

		/// <summary>
		/// Called by the grid when the cell is stored, moved or taken out (p_Grid null).
		/// </summary>
		internal virtual void Bind(Grid p_Grid, int p_Row, int p_Col)
		{
			grid = p_Grid;
			row = p_Row;
			col = p_Col;
		}
		#endregion

		#region Value
		/// <summary>
		/// Value of the cell; setting it raises ValueChanged and redraws the cell.
		/// </summary>
		public virtual object Value
		{
			get { return cellValue; }
			set
			{
				cellValue = value;
				OnValueChanged();
			}
		}

		/// <summary>
		/// Text the cell shows, copies and is searched by.
		/// </summary>
		internal virtual string DisplayText
		{
			get
			{
				if (model != null)
					return model.ValueToString(Value);
				return Value != null ? Value.ToString() : "";
			}
		}

		/// <summary>
		/// Raises ValueChanged and redraws the cell.
		/// </summary>
		protected virtual void OnValueChanged()
		{
			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
			Invalidate();
		}

		/// <summary>
		/// Any object the caller keeps with the cell.
		/// </summary>
		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		/// <summary>
		/// Text of the tool tip shown while the mouse rests on the cell.
		/// </summary>
		public string ToolTipText
		{
			get { return toolTipText; }
			set { toolTipText = value; }
		}

		/// <summary>
		/// How the user may edit the cell.
		/// </summary>
		public EditableMode EditableMode
		{
			get { return editableMode; }
			set { editableMode = value; }
		}
		#endregion

		#region Look
		/// <summary>
		/// Text layout of the cell.
		/// </summary>
		public CellVisualProperties VisualProperties
		{
			get { return visualProperties; }
		}

		/// <summary>
		/// Place of the text inside the cell (the same as VisualProperties.TextAlignment).
		/// </summary>
		public ContentAlignment TextAlignment
		{
			get { return visualProperties.TextAlignment; }
			set { visualProperties.TextAlignment = value; Invalidate(); }
		}

		/// <summary>Background of the cell when it is neither selected nor focused.</summary>
		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; Invalidate(); }
		}

		/// <summary>Text colour of the cell when it is neither selected nor focused.</summary>
		public Color ForeColor
		{
			get { return foreColor; }
			set { foreColor = value; Invalidate(); }
		}

		/// <summary>Background of the cell while it is selected.</summary>
		public Color SelectionBackColor
		{
			get { return selectionBackColor; }
			set { selectionBackColor = value; Invalidate(); }
		}

		/// <summary>Text colour of the cell while it is selected.</summary>
		public Color SelectionForeColor
		{
			get { return selectionForeColor; }
			set { selectionForeColor = value; Invalidate(); }
		}

		/// <summary>Background of the cell while it has the focus.</summary>
		public Color FocusBackColor
		{
			get { return focusBackColor; }
			set { focusBackColor = value; Invalidate(); }
		}

		/// <summary>Text colour of the cell while it has the focus.</summary>
		public Color FocusForeColor
		{
			get { return focusForeColor; }
			set { focusForeColor = value; Invalidate(); }
		}

		/// <summary>Border of the cell when it is neither selected nor focused.</summary>
		public CellBorder Border
		{
			get { return border; }
			set { border = value; Invalidate(); }
		}

		/// <summary>Border of the cell while it is selected.</summary>
		public CellBorder SelectionBorder
		{
			get { return selectionBorder; }
			set { selectionBorder = value; Invalidate(); }
		}

		/// <summary>Border of the cell while it has the focus.</summary>
		public CellBorder FocusBorder
		{
			get { return focusBorder; }
			set { focusBorder = value; Invalidate(); }
		}

		/// <summary>
		/// Redraws the cell if it is in a grid.
		/// </summary>
		protected void Invalidate()
		{
			if (grid != null)
				grid.InvalidateCells();
		}
		#endregion

		#region Selection & focus
		/// <summary>
		/// Whether the cell is in its grid's selection; setting it adds the cell to the selection
		/// (its whole row in Row mode) or takes it out.
		/// </summary>
		public bool Select
		{
			get { return grid != null && grid.Selection.Contains(this); }
			set
			{
				if (grid == null)
					return;
				if (value)
					grid.Selection.AddCell(this);
				else
					grid.Selection.RemoveCell(this);
			}
		}

		/// <summary>
		/// Moves the grid's focus to this cell, makes it the only selected cell (its row in Row
		/// mode) and scrolls it into view.
		/// </summary>
		public void Focus()
		{
			if (grid != null)
				grid.SetFocusCell(this, true);
		}
		#endregion

		#region Context menu
		/// <summary>
		/// Items of the menu a right click on the cell shows. One item may be shared by many
		/// cells: it is moved into the menu each time the menu opens.
		/// </summary>
		public List<MenuItem> ContextMenuItems
		{
			get { return contextMenuItems; }
		}

		/// <summary>
		/// Fills p_Menu with the cell's items and raises ContextMenuPopUp.
		/// </summary>
		internal void FillContextMenu(Menu p_Menu)
		{
			p_Menu.MenuItems.Clear();
			foreach (MenuItem item in contextMenuItems)
				p_Menu.MenuItems.Add(item);
			if (ContextMenuPopUp != null)
				ContextMenuPopUp(this, EventArgs.Empty);
		}
		#endregion

		#region User input
		/// <summary>
		/// Called when the user clicks the cell; raises Click.
		/// </summary>
		public virtual void InvokeClick()
		{
			if (Click != null)
				Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// Called with each character typed while the cell has the focus. A plain cell is not
		/// edited (EditableMode.None), so it ignores typing.
		/// </summary>
		public virtual void InvokeKeyPress(KeyPressEventArgs e)
		{
		}
		#endregion

		#region Drawing
		/// <summary>
		/// Draws the cell in p_Rect: background, content, then border, in the colours of its
		/// state.
		/// </summary>
		internal virtual void Draw(Graphics g, Font p_Font, Rectangle p_Rect, bool p_Selected, bool p_Focused)
		{
			Color back = p_Focused ? focusBackColor : p_Selected ? selectionBackColor : backColor;
			Color fore = p_Focused ? focusForeColor : p_Selected ? selectionForeColor : foreColor;
			using (SolidBrush brush = new SolidBrush(back))
				g.FillRectangle(brush, p_Rect);
			DrawContent(g, p_Font, p_Rect, fore);
			DrawBorder(g, p_Rect, p_Focused ? focusBorder : p_Selected ? selectionBorder : border);
		}

		/// <summary>
		/// Draws the text of the cell.
		/// </summary>
		internal virtual void DrawContent(Graphics g, Font p_Font, Rectangle p_Rect, Color p_ForeColor)
		{
			DrawText(g, p_Font, p_Rect, p_ForeColor, DisplayText);
		}

		internal void DrawText(Graphics g, Font p_Font, Rectangle p_Rect, Color p_ForeColor, string p_Text)
		{
			if (p_Text.Length == 0)
				return;
			Rectangle inner = Rectangle.Inflate(p_Rect, -Padding, -Padding);
			using (StringFormat format = visualProperties.CreateFormat())
			using (SolidBrush brush = new SolidBrush(p_ForeColor))
				g.DrawString(p_Text, p_Font, brush, inner, format);
		}

		internal static void DrawBorder(Graphics g, Rectangle p_Rect, CellBorder p_Border)
		{
			if (p_Border.Width <= 0)
				return;
			using (Pen pen = new Pen(p_Border.Color, p_Border.Width))
			{
				// The pen is centered on the line, so a wide line is moved inside the cell.
				int inset = (p_Border.Width + 1) / 2;
				g.DrawLine(pen, p_Rect.Right - inset, p_Rect.Top, p_Rect.Right - inset, p_Rect.Bottom - 1);
				g.DrawLine(pen, p_Rect.Left, p_Rect.Bottom - inset, p_Rect.Right - 1, p_Rect.Bottom - inset);
			}
		}

		/// <summary>
		/// Size the content needs; p_Width &gt; 0 is the width a wrapped text must fit in.
		/// </summary>
		internal virtual Size GetRequiredSize(Graphics g, Font p_Font, int p_Width)
		{
			string text = DisplayText;
			if (text.Length == 0)
				text = " ";
			SizeF size;
			using (StringFormat format = visualProperties.CreateFormat())
			{
				if (p_Width > 0 && visualProperties.WordWrap)
					size = g.MeasureString(text, p_Font, Math.Max(1, p_Width - 2 * Padding), format);
				else
					size = g.MeasureString(text, p_Font, new PointF(0, 0), format);
			}
			return new Size((int)Math.Ceiling(size.Width) + 2 * Padding + 1, (int)Math.Ceiling(size.Height) + 2 * Padding + 1);
		}
		#endregion
	}
}

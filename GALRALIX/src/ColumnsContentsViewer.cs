/*
 * Draws and measures grid cells whose DataValue holds a Value object, through three
 * ICellContentViewer implementations. Measure returns the size the grid should reserve for a cell,
 * and Paint draws into the cell's content rectangle. The image viewer centres an image and shrinks
 * it proportionally to fit; for other values it draws the Value's Link text. The link viewer shows
 * a fixed label whenever a link is present. The text viewer draws strings and numbers in colours
 * set by selection and focus, highlights values listed in the grid's Tag, and draws images the
 * same way as the image viewer.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using Elegant.Grid;

using Common;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX
{
	public class CellImageContentViewer : ICellContentViewer
	{
		#region ICellContentViewer Members

		/// <summary>
		/// Width grows to fit the image but never shrinks, and height becomes the image height. For
		/// a 20x16 content area and a 32x10 image, the result is 32x10.
		/// </summary>
		public Size Measure(Cell cell, Graphics g)
		{
			if (cell == null)
			{
				return new Size(0, 0);
			}

			int width = cell.ContentRectangle.Width;
			int height = cell.ContentRectangle.Height;

			Value value = cell.DataValue as Value;
			if (value.Type != DataType.Image)
			{
				return new Size(width, height);
			}
			
			Image image = value.Image;

			if (width < image.Width )
			{
				width = image.Width;
			}
			height = image.Height;
			return new Size(width, height);

		}

		public void Paint(Cell cell, Graphics g)
		{
			if (cell == null)
			{
				return;
			}
		
			// Values that are not images fall through to drawing their Link string.
			if (DataType.Image == (cell.DataValue as Value).Type)
			{
				Image image = (cell.DataValue as Value).Image;
				Size imageSize = image.Size;
				Rectangle cellRectangle = cell.ContentRectangle;

//				Resize image if it doesn't fit into cell
				if (imageSize.Width > cellRectangle.Width || imageSize.Height > cellRectangle.Height)
				{
					// Scales to the cell width or height, whichever keeps the image's proportions.
					// For a 40x20 cell and an 80x10 image, the width becomes 40 and the height 5.
					if (imageSize.Width * cellRectangle.Height > imageSize.Height * cellRectangle.Width)
					{
						imageSize.Height = imageSize.Height * cellRectangle.Width / imageSize.Width;
						imageSize.Width = cellRectangle.Width;
					}
					else
					{
						imageSize.Width = imageSize.Width * cellRectangle.Height / imageSize.Height;
						imageSize.Height = cellRectangle.Height;
					}
				}
				

				// Centres the image; with content at x=10, width 40 and an image 30 wide, x = 10 +
				// 20 - 15 = 15.
				int x = cellRectangle.Location.X + cellRectangle.Width/2 - imageSize.Width/2;
				int y = cellRectangle.Location.Y + cellRectangle.Height/2 - imageSize.Height/2;
				Point point = new Point(x, y);
				Rectangle drawingRectangle = new Rectangle(point, imageSize);

				g.DrawImage(image, drawingRectangle);
				return;
			}
			Font font = new Font(cell.GridControl.Font, FontStyle.Regular);
			SolidBrush brush = new SolidBrush(Color.Black);

			try
			{
				g.DrawString((cell.DataValue as Value).Link, font, brush, cell.ContentRectangle);
			}
			finally
			{
				if  (brush != null) brush.Dispose();
			}
		}
		#endregion

	}

	public class CellLinkContentViewer : ICellContentViewer
	{
		/// <summary>
		/// This fixed label is drawn instead of the link's own text.
		/// </summary>
		private string linkText = "Data>>";
		#region ICellContentViewer Members

		/// <summary>
		/// The size depends only on linkText, so every non-null cell reserves the same space.
		/// </summary>
		public Size Measure(Cell cell, Graphics g)
		{
			if (cell == null)
			{
				return new Size(0, 0);
			}
			if (cell.DisplayValue == null)
			{
				return new Size(0, 0);
			}
			TextCellStyle textCellStyle = (TextCellStyle)cell.GetInheritedStyleClone();
			return new Size(Convert.ToInt32(Math.Ceiling(g.MeasureString(linkText, textCellStyle.TextFont).Width)), Convert.ToInt32(Math.Ceiling(g.MeasureString(linkText, textCellStyle.TextFont).Height)));
		}

		public void Paint(Cell cell, Graphics g)
		{
			if (cell == null)
			{
				return;
			}

			TextCellStyle textCellStyle = (TextCellStyle)cell.GetInheritedStyleClone();
			string displayText = string.Empty;

			// With an empty link, displayText stays empty and nothing visible is drawn.
			if ((cell.DataValue as Value).Link != string.Empty)
			{
				displayText = linkText;
			}

			Color textColor = textCellStyle.TextColor;

			if(cell.Hovered)
			{
				textColor = textCellStyle.HoveredTextColor;
			}

			Size textSize = new Size(Convert.ToInt32(Math.Ceiling((double)g.MeasureString(displayText, textCellStyle.TextFont).Width)), 
				Convert.ToInt32(Math.Ceiling((double)g.MeasureString(displayText, textCellStyle.TextFont).Height)));

			Rectangle rect = cell.ContentRectangle;
			Rectangle textRect;

			//set text to center of the cell
			if (textSize.Width < rect.Width)
			{
				int x = rect.Location.X + rect.Width/2 - textSize.Width/2;
				int y = rect.Location.Y + rect.Height/2 - textSize.Height/2;
				Point point = new Point(x, y); 
			
				textRect = new Rectangle(point, textSize);
			}
			else
			{
				textRect = rect;
			}

			SolidBrush brush = new SolidBrush(textColor);
			try
			{
				g.DrawString(displayText, textCellStyle.TextFont, brush, textRect);
			}
			finally
			{
				if(brush != null) brush.Dispose();
			}
		}

		#endregion
	}

	public class CellTextContentViewer : ICellContentViewer
	{	

		#region ICellContentViewer Members

		public Size Measure(Cell cell, Graphics g)
		{
			if (cell == null)
			{
				return Size.Empty;
			}
			if (cell.DisplayValue == null)
			{
				return Size.Empty;
			}

			TextCellStyle textCellStyle = (TextCellStyle)cell.GetInheritedStyleClone();
			
			SizeF textSizeF = SizeF.Empty;
			
			// With NoAutoSize, text is measured on one unbounded line. Otherwise it wraps at the
			// content width, so long text makes the row taller.
			if (cell.GridControl.ColumnsAutoSizeMode == ColumnAutoSizeMode.NoAutoSize)
			{
				textSizeF = g.MeasureString(cell.DisplayValue.ToString(), textCellStyle.TextFont);
			}
			else
			{
				//if some text's width is larger than col's width, than text measurer adds requared space for this row
				textSizeF = g.MeasureString(cell.DisplayValue.ToString(), textCellStyle.TextFont, cell.ContentRectangle.Width); 
			}

			// Adds 2 pixels of padding; a measured 37.2 x 13.1 becomes 38+2 by 14+2, that is
			// 40x16.
			return new Size(Convert.ToInt32(Math.Ceiling(textSizeF.Width) + 2), Convert.ToInt32(Math.Ceiling(textSizeF.Height) + 2 ));
		}

		

		public void Paint(Cell cell, Graphics g)
		{
			if (cell == null)
			{
				return;
			}

			Value val = cell.DataValue as Value;

			// Only String and Number values are drawn as text, and Image values in the branch
			// below; other types draw nothing.
			if (DataType.String == val.Type || DataType.Number == val.Type)
			{
				TextCellStyle textCellStyle = (TextCellStyle)cell.GetInheritedStyleClone();
				
				string s = string.Empty ;
				if (DataType.Number == val.Type)
				{
					s = (cell.DisplayValue as Value).Number.ToString();
				}
				else
				{
					s = cell.DisplayValue.ToString();
				}

				// Later checks override earlier ones. A focused, selected cell in an unfocused
				// grid ends with InactiveSelectedTextColor, because the last check wins.
				Color textColor = textCellStyle.InactiveSelectedTextColor;
				if(cell.Selected)
				{
					textColor  = textCellStyle.SelectedTextColor;
				}

				if(cell.Focused)
				{
					textColor = textCellStyle.TextColor;
				}

				if(cell.Selected && !cell.GridControl.Focused)
				{
					textColor = textCellStyle.InactiveSelectedTextColor;
				}

				// The grid's Tag is read as a list of Values. The first entry equal to this cell's
				// value fills the background MistyRose before the text is drawn, and break stops
				// after that match.
				if(cell.GridControl.Tag != null)
				{
					foreach(object val2 in cell.GridControl.Tag as System.Collections.ArrayList)
					{
						if(val.EqualsValue(val2 as Value))
						{
							SolidBrush brush4 = new SolidBrush(Color.MistyRose);

							try
							{
								g.FillRectangle(brush4, cell.ContentRectangle);
								break;
							}
							finally
							{
								if(brush4 != null) brush4.Dispose();
							}
						}
					}
				}

				SolidBrush brush = new SolidBrush(textColor);
				try
				{
					g.DrawString(s, textCellStyle.TextFont, brush, cell.ContentRectangle);
				}
				finally
				{
					if(brush != null) brush.Dispose();
				}
			}
			else if(val.Type == DataType.Image)
			{
				Image image	= val.Image;
				Size imageSize = image.Size;
				Rectangle cellRectangle = cell.ContentRectangle;
				
				//Resize image if it doesn't fit into cell
				if (imageSize.Width > cellRectangle.Width || imageSize.Height > cellRectangle.Height)
				{
					// For a 30x30 cell and a 60x90 image, 1800 is not greater than 2700, so the
					// height becomes 30 and the width 60*30/90 = 20.
					if (imageSize.Width * cellRectangle.Height > imageSize.Height * cellRectangle.Width)
					{
						imageSize.Height = imageSize.Height * cellRectangle.Width / imageSize.Width;
						imageSize.Width = cellRectangle.Width;
					}
					else
					{
						imageSize.Width = imageSize.Width * cellRectangle.Height / imageSize.Height;
						imageSize.Height = cellRectangle.Height;
					}
				}
				

				// Centres the possibly scaled image in the content rectangle.
				int x = cellRectangle.Location.X + cellRectangle.Width/2 - imageSize.Width/2;
				int y = cellRectangle.Location.Y + cellRectangle.Height/2 - imageSize.Height/2;
				Point point = new Point(x, y);
				Rectangle drawingRectangle = new Rectangle(point, imageSize);

				g.DrawImage(image, drawingRectangle);
				return;
			}

		}

		#endregion
	}
}

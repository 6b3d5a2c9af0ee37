using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls {
	/// <summary>
	/// Scrollable list of messages. Each row shows the icon of its ParseMessageType (none for
	/// None), the caption in bold and the text wrapped below it. A click selects a row.
	/// </summary>
	public class MessageListBox : System.Windows.Forms.UserControl {
		#region ItemCollection
		/// <summary>
		/// Messages of the list; every change lays the rows out again.
		/// </summary>
		public class ItemCollection : CollectionBase {
			private MessageListBox owner;

			internal ItemCollection(MessageListBox owner) {
				this.owner = owner;
			}

			public ParseMessageEventArgs this[int index] {
				get { return (ParseMessageEventArgs)List[index]; }
			}

			public int Add(ParseMessageEventArgs message) {
				return List.Add(message);
			}

			public void Remove(ParseMessageEventArgs message) {
				List.Remove(message);
			}

			public int IndexOf(ParseMessageEventArgs message) {
				return List.IndexOf(message);
			}

			protected override void OnInsertComplete(int index, object value) {
				owner.ItemsChanged();
			}

			protected override void OnRemoveComplete(int index, object value) {
				owner.ItemsChanged();
			}

			protected override void OnClearComplete() {
				owner.ItemsChanged();
			}
		}
		#endregion

		/// <summary>
		/// Left margin of the icon, and the column where caption and text start
		/// </summary>
		private const int iconLeft = 4;
		private const int textLeft = 24;
		private const int rowPadding = 4;

		private ItemCollection items;
		private int selectedIndex = -1;

		/// <summary>
		/// Top of each row and, at the end, the total height
		/// </summary>
		private int[] rowTops = new int[] { 0 };

		public MessageListBox() {
			items = new ItemCollection(this);
			this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
		}

		#region Properties
		public ItemCollection Items {
			get { return items; }
		}

		/// <summary>
		/// Index of the selected row, -1 for none
		/// </summary>
		public int SelectedIndex {
			get { return selectedIndex; }
			set {
				if (value < -1 || value >= items.Count)
					value = -1;
				selectedIndex = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Selected message, null for none
		/// </summary>
		public ParseMessageEventArgs SelectedItem {
			get { return selectedIndex == -1 ? null : items[selectedIndex]; }
			set { SelectedIndex = (value == null) ? -1 : items.IndexOf(value); }
		}
		#endregion

		#region Layout and drawing
		/// <summary>
		/// Items may be filled from a worker thread; the layout is then done on the control's
		/// thread.
		/// </summary>
		private void ItemsChanged() {
			if (selectedIndex >= items.Count)
				selectedIndex = -1;
			if (IsHandleCreated && InvokeRequired)
				BeginInvoke(new MethodInvoker(LayoutRows));
			else
				LayoutRows();
		}

		private int TextWidth {
			get { return Math.Max(Math.Max(AutoScrollMinSize.Width, ClientSize.Width) - textLeft - rowPadding, 1); }
		}

		private void LayoutRows() {
			// The base constructor may resize the control before the items exist.
			if (items == null)
				return;
			int[] tops = new int[items.Count + 1];
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Font bold = new Font(Font, FontStyle.Bold)) {
				int y = 0;
				for (int i = 0; i < items.Count; i++) {
					tops[i] = y;
					y += RowHeight(g, bold, items[i]);
				}
				tops[items.Count] = y;
			}
			rowTops = tops;
			AutoScrollMinSize = new Size(AutoScrollMinSize.Width, rowTops[items.Count]);
			Invalidate();
		}

		private int RowHeight(Graphics g, Font bold, ParseMessageEventArgs message) {
			int height = (int)Math.Ceiling(g.MeasureString(message.Caption + "", bold, TextWidth).Height);
			if (message.Text != null && message.Text.Length > 0)
				height += (int)Math.Ceiling(g.MeasureString(message.Text, Font, TextWidth).Height);
			return Math.Max(height, SystemInformation.SmallIconSize.Height) + rowPadding;
		}

		private static Icon IconOf(ParseMessageType type) {
			switch (type) {
				case ParseMessageType.Info:
					return SystemIcons.Information;
				case ParseMessageType.Warning:
					return SystemIcons.Warning;
				case ParseMessageType.Error:
					return SystemIcons.Error;
				case ParseMessageType.Question:
					return SystemIcons.Question;
			}
			return null;
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Graphics g = e.Graphics;
			int dx = AutoScrollPosition.X;
			int dy = AutoScrollPosition.Y;
			int width = Math.Max(AutoScrollMinSize.Width, ClientSize.Width);
			using (Font bold = new Font(Font, FontStyle.Bold))
			using (Brush textBrush = new SolidBrush(ForeColor)) {
				for (int i = 0; i < items.Count && i + 1 < rowTops.Length; i++) {
					ParseMessageEventArgs message = items[i];
					Rectangle row = new Rectangle(dx, rowTops[i] + dy, width, rowTops[i + 1] - rowTops[i]);
					if (!row.IntersectsWith(e.ClipRectangle))
						continue;
					Brush brush = textBrush;
					if (i == selectedIndex) {
						g.FillRectangle(SystemBrushes.Highlight, row);
						brush = SystemBrushes.HighlightText;
					}
					Icon icon = IconOf(message.Type);
					if (icon != null)
						g.DrawIcon(icon, new Rectangle(row.X + iconLeft, row.Y + rowPadding / 2, SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height));
					RectangleF text = new RectangleF(row.X + textLeft, row.Y + rowPadding / 2, TextWidth, row.Height);
					SizeF caption = g.MeasureString(message.Caption + "", bold, TextWidth);
					g.DrawString(message.Caption + "", bold, brush, text);
					text.Y += (float)Math.Ceiling(caption.Height);
					g.DrawString(message.Text + "", Font, brush, text);
				}
			}
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			LayoutRows();
		}

		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			LayoutRows();
		}

		/// <summary>
		/// Selects the row under the pointer; a click below the last row clears the selection.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			Focus();
			int y = e.Y - AutoScrollPosition.Y;
			int index = -1;
			for (int i = 0; i < items.Count && i + 1 < rowTops.Length; i++) {
				if (y >= rowTops[i] && y < rowTops[i + 1]) {
					index = i;
					break;
				}
			}
			SelectedIndex = index;
		}
		#endregion
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard {
	/// <summary>
	/// Picture band of a completion page: Image is laid out by ImageSizeMode, and Symbol, when
	/// set, is drawn over it, centred near the top.
	/// </summary>
	public class Watermark : System.Windows.Forms.PictureBox {
		private Image symbol;

		/// <summary>
		/// Distance of the symbol from the top edge
		/// </summary>
		private const int symbolTop = 16;

		public Watermark() {
			this.TabStop = false;
		}

		public Image Symbol {
			set {
				symbol = value;
				Invalidate();
			}
			get { return symbol; }
		}

		public PictureBoxSizeMode ImageSizeMode {
			set { SizeMode = value; }
			get { return SizeMode; }
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if (symbol != null) {
				int x = (ClientSize.Width - symbol.Width) / 2;
				e.Graphics.DrawImage(symbol, x, symbolTop, symbol.Width, symbol.Height);
			}
		}
	}
}

/*
 * Describes one run of text: how many characters it covers and its foreground and background
 * colors, all settable; TextInfo sums these lengths to locate characters.
 */
using System.Drawing;

namespace RennoVia.Controls.TextRange {
	public class TextInfoBlock {

		private Color foreColor;
		private Color backColor;
		private int length;

		public TextInfoBlock (int length, Color fC, Color bC) {
			this.length = length;
			foreColor = fC;
			backColor = bC;
		}

		public Color ForeColor {
			get {
				return foreColor;
			}
			set {
				 foreColor = value;
			}
		}

		public Color BackgroundColor {
			get {
				return backColor;
			}
			set {
				 backColor = value;
			}
		}

		public int Length {
			get {
				return length;
			}
			set {
				 length = value;
			}
		}
	}
}

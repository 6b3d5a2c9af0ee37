/*
 * Holds a list of colored runs that together cover a text and maps a character index to the run
 * that contains it. A run covers index k when the running sum of run lengths first exceeds k. For
 * indexes past the last run, getCharBlock falls back to black on white, while getCharBlockNumber
 * and getTailInBlock throw ArgumentOutOfRangeException.
 */
using System;
using System.Drawing;
using System.Collections;

namespace RennoVia.Controls.TextRange {

	public class TextInfo {

		private ArrayList blocks;
		private TextInfoBlock defaultBlock = new TextInfoBlock (0, Color.Black, Color.White);

		public TextInfo () {
			blocks = new ArrayList ();
		}

		private TextInfoBlock DefaultBlock {
			get {
				return defaultBlock;
			}
			set {
				defaultBlock = value;
			}
		}

		public void addItem (int l, Color fC, Color bC) {
			TextInfoBlock tIb = new TextInfoBlock (l, fC, bC);
			blocks.Add (tIb);
		}

		/// <summary>
		/// Stores a copy, so later changes to bl do not affect the list.
		/// </summary>
		public void addItem (TextInfoBlock bl) {
			TextInfoBlock tIb = new TextInfoBlock (bl.Length, bl.ForeColor, bl.BackgroundColor);
			blocks.Add (tIb);
		}

		/// <summary>
		/// With runs of lengths 3 and 5, indexes 0 to 2 give the first run, 3 to 7 give the second,
		/// and 8 or more give the default block.
		/// </summary>
		public TextInfoBlock getCharBlock (int k) {
			int globalIndex = 0;
			TextInfoBlock block = new TextInfoBlock (0, Color.Blue, Color.Blue);
			bool found = false;

			for (int i = 0; i < blocks.Count; i++) {
				globalIndex += ((TextInfoBlock)blocks [i]).Length;
				if (globalIndex > k) {
					block = (TextInfoBlock) blocks [i];
					found = true;
					break;
				}
			}

			if (!found) {
				block = defaultBlock;
			}

			return block;
		}

		/// <summary>
		/// Uses the same running-sum rule as getCharBlock but returns the run's position in the
		/// list.
		/// </summary>
		public int getCharBlockNumber (int k) {
			int globalIndex = 0;
			int number = 0;
			bool found = false;

			for (int i = 0; i < blocks.Count; i++) {
				globalIndex += ((TextInfoBlock)blocks [i]).Length;
				if (globalIndex > k) {
					number = i;
					found = true;
					break;
				}
			}

			if (!found) {
				throw new ArgumentOutOfRangeException ("No Information for this char");
			}

			return number;
		}

		/// <summary>
		/// Counts the characters from k to the end of its run, k included: with runs of 3 and 5, k
		/// = 4 gives 8 - 4 = 4, covering indexes 4 to 7.
		/// </summary>
		public int getTailInBlock (int k) {
			int globalIndex = 0;
			int tail = 0;
			bool found = false;

			for (int i = 0; i < blocks.Count; i++) {
				globalIndex += ((TextInfoBlock)blocks [i]).Length;
				if (globalIndex > k) {
					tail = globalIndex - k;
					found = true;
					break;
				}
			}

			if (!found) {
				throw new ArgumentOutOfRangeException ("No Information for this char");
			}

			return tail;
		}

		public Color getCharForeColor (int k) {
			return getCharBlock (k).ForeColor;
		}

		public Color getCharBackColor (int k) {
			return getCharBlock (k).BackgroundColor;
		}

		public void clear () {
			blocks.Clear ();
		}

		public int Count {
			get {
				return blocks.Count;
			}
		}

		/// <summary>
		/// Returns the stored block itself, so changing it alters the list.
		/// </summary>
		public TextInfoBlock this[int index]  {
			get {
				return (TextInfoBlock)blocks[index];
			}
		}
	}
}

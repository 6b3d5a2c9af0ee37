/*
 * Shows two streams side by side in hex panes and marks the byte ranges where they differ. The
 * constructor puts an empty MemoryStream in place of a null input and pads the shorter pane's line
 * count to match the longer one. It then reads both streams in step from offset 0 to build one
 * DifferenceCollection, which both panes share. The event handlers mirror scrolling and selection
 * from each pane onto the other, Escape closes the form, and resizing splits the client area into
 * two equal columns.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using RennoVia.Controls;
using GALRALIX.Comparer.Logic;
using System.IO;

namespace GALRALIX.Comparer
{
	public class FilesComparer : System.Windows.Forms.Form
	{
		ComparerHexView rightHexView;
		ComparerHexView leftHexView;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// firstData goes to the right pane and secondData to the left; either may be null.
		/// </summary>
		public FilesComparer(Stream firstData, Stream secondData)
		{
			InitializeComponent();
			if (firstData == null)
			{
				rightHexView.Stream = new MemoryStream();
			}
			else
			{
				rightHexView.Stream = firstData;
			}
			rightHexView.DrawPosition = false;
			rightHexView.BytesView = BytesView.Hex;
			if (secondData == null)
			{
				leftHexView.Stream = new MemoryStream();
			}
			else
			{
				leftHexView.Stream = secondData;
			}
			leftHexView.BytesView = BytesView.Hex;
			leftHexView.DrawPosition = false;
			if (rightHexView.Stream.Length > leftHexView.Stream.Length)
			{
				leftHexView.isForceLinesCount = true;
				// The length is rounded up to whole 16-byte lines: a 33-byte stream gives (33 +
				// 15) / 16 = 3 lines.
				leftHexView.forceLinesCount = (int) ((rightHexView.Stream.Length + 15) / 16);
			}
			if (leftHexView.Stream.Length > rightHexView.Stream.Length)
			{
				rightHexView.isForceLinesCount = true;
				rightHexView.forceLinesCount = (int) ((leftHexView.Stream.Length + 15) / 16);
			}
			if (firstData != null || secondData != null)
			{
				long maxLength = 0;
				// minLength stays 0 when one stream is null, so the loop is skipped and the whole
				// non-null stream becomes a single difference.
				long minLength = 0;
				if (firstData == null)
				{
					maxLength = secondData.Length;
				}
				else 
					if (secondData == null)
				{
					maxLength = firstData.Length;
				}
				else
				{
					maxLength = Math.Max(firstData.Length, secondData.Length);
					minLength = Math.Min(firstData.Length, secondData.Length);
				}
				
				DifferenceCollection differences = new DifferenceCollection();
				// Both streams are rewound because the comparison reads from offset 0 and every
				// ReadByte advances them.
				if (firstData != null)
					firstData.Position = 0;
				if (secondData != null)
					secondData.Position = 0;
				for(long i = 0; i < minLength; i ++)
				{
					int rightByte = firstData.ReadByte();
					int leftByte = secondData.ReadByte();
					if (rightByte != leftByte)
					{
						// ReadByte has already moved past the differing byte, so one is subtracted
						// to get its offset.
						long firstPosition = firstData.Position - 1;
						// Reads pairs in step until they match again, with i counting each pair so
						// the outer loop resumes after the run. For example, if offsets 4 and 5
						// differ and 6 matches, i goes 4, 5, 6 and the range is 4 to 5.
						while(rightByte != leftByte && i <= minLength)
						{
							rightByte = firstData.ReadByte();
							leftByte = secondData.ReadByte();
							++i;
						}
						// The range ends before i, the first match or one past the last offset.
						long lastPosition = i - 1;
						differences.Add(new Difference(firstPosition, lastPosition));
					}
				}
				if (minLength != maxLength)
				{
					// The tail that exists only in the longer stream is recorded as one range,
					// from minLength to maxLength.
					differences.Add(new Difference(minLength, maxLength));
				}
				rightHexView.differences = differences;
				leftHexView.differences = differences;
			}
			// Lays out the panes once before the form is shown.
			FilesComparerWindowResized(this, null);
		}

		#region WINDOWS FORM DESIGNER GENERATED CODE
		private void InitializeComponent()
		{
			this.rightHexView = new ComparerHexView();
			this.leftHexView = new ComparerHexView();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FilesComparer));
			this.SuspendLayout();
			// 
			// rightHexView
			// 
			this.rightHexView.BigSymbols = false;
			this.rightHexView.BytesView = RennoVia.Controls.BytesView.Hex;
			this.rightHexView.CharColor = System.Drawing.SystemColors.WindowText;
			this.rightHexView.Direction = RennoVia.Controls.SearchDirection.Down;
			this.rightHexView.DrawPosition = true;
			this.rightHexView.FirstSelectedByte = -1;
			this.rightHexView.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.rightHexView.HighlightSelectionColor = System.Drawing.Color.Red;
			this.rightHexView.LastSelectedByte = -1;
			this.rightHexView.Location = new System.Drawing.Point(16, 16);
			this.rightHexView.MatchWholeWord = false;
			this.rightHexView.Name = "rightHexView";
			this.rightHexView.PositionBackColor = System.Drawing.Color.White;
			this.rightHexView.PositionCharColor = System.Drawing.Color.DarkGray;
			this.rightHexView.SearchPosition = 0;
			this.rightHexView.SearchUp = false;
			this.rightHexView.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			this.rightHexView.SelectionCharColor = System.Drawing.SystemColors.HighlightText;
			this.rightHexView.Size = new System.Drawing.Size(296, 312);
			this.rightHexView.Stream = null;
			this.rightHexView.TabIndex = 0;
			this.rightHexView.Text = "rightHexView";
			this.rightHexView.TypeSearch = RennoVia.Controls.TypeSearch.MistakenOneSymbol;
			this.rightHexView.VScrollBarChanged += new RennoVia.Controls.StreamTextView.ScrollBarValueChangedDelegate(this.rightHexViewVScrollBarChanged);
			this.rightHexView.HScrollBarChanged += new RennoVia.Controls.StreamTextView.ScrollBarValueChangedDelegate(this.rightHexViewHScrollBarChanged);
			this.rightHexView.SelectionChanged += new RennoVia.Controls.StreamTextView.SelectionChangedDelegate(this.rightHexView_SelectionChanged);
			this.rightHexView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilesComparer_KeyDown);
			// 
			// leftHexView
			// 
			this.leftHexView.BigSymbols = false;
			this.leftHexView.BytesView = RennoVia.Controls.BytesView.Hex;
			this.leftHexView.CharColor = System.Drawing.SystemColors.WindowText;
			this.leftHexView.Direction = RennoVia.Controls.SearchDirection.Down;
			this.leftHexView.DrawPosition = true;
			this.leftHexView.FirstSelectedByte = -1;
			this.leftHexView.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.leftHexView.HighlightSelectionColor = System.Drawing.Color.Red;
			this.leftHexView.LastSelectedByte = -1;
			this.leftHexView.Location = new System.Drawing.Point(440, 24);
			this.leftHexView.MatchWholeWord = false;
			this.leftHexView.Name = "leftHexView";
			this.leftHexView.PositionBackColor = System.Drawing.Color.White;
			this.leftHexView.PositionCharColor = System.Drawing.Color.DarkGray;
			this.leftHexView.SearchPosition = 0;
			this.leftHexView.SearchUp = false;
			this.leftHexView.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			this.leftHexView.SelectionCharColor = System.Drawing.SystemColors.HighlightText;
			this.leftHexView.Size = new System.Drawing.Size(272, 280);
			this.leftHexView.Stream = null;
			this.leftHexView.TabIndex = 1;
			this.leftHexView.Text = "leftHexView";
			this.leftHexView.TypeSearch = RennoVia.Controls.TypeSearch.MistakenOneSymbol;
			this.leftHexView.VScrollBarChanged += new RennoVia.Controls.StreamTextView.ScrollBarValueChangedDelegate(this.leftHexViewVScrollBarChanged);
			this.leftHexView.HScrollBarChanged += new RennoVia.Controls.StreamTextView.ScrollBarValueChangedDelegate(this.leftHexViewHScrollBarChanged);
			this.leftHexView.SelectionChanged += new RennoVia.Controls.StreamTextView.SelectionChangedDelegate(this.leftHexView_SelectionChanged);
			this.leftHexView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilesComparer_KeyDown);
			// 
			// FilesComparer
			// 
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(880, 369);
			this.Controls.Add(this.leftHexView);
			this.Controls.Add(this.rightHexView);
			this.MinimizeBox = false;
			this.Name = "FilesComparer";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilesComparer_KeyDown);
			this.SizeChanged += new System.EventHandler(this.FilesComparerWindowResized);
			// Mono scales the form and its panes to its font on loading; the panes are laid out again.
			this.Load += new System.EventHandler(this.FilesComparerWindowResized);
			this.ResumeLayout(false);
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null)) 
				components.Dispose();
			base.Dispose(disposing);
		}

		private void FilesComparerWindowResized(object sender, System.EventArgs e)
		{
			int clientHeight = 0;
			rightHexView.Top = 5;
			leftHexView.Top = 5;
			rightHexView.Left = 5;
			// The 5-pixel top margin is subtracted, and the size is clamped to at least 1.
			clientHeight = this.ClientRectangle.Height - 5;
			clientHeight = (clientHeight > 0 ? clientHeight : 1);
			rightHexView.Height = clientHeight;
			leftHexView.Height = clientHeight;
			// The same variable now holds the width. For a client width of 880, (880 - 15) / 2 =
			// 432, which puts the right pane at 5 and the left pane at 442.
			clientHeight = (this.ClientRectangle.Width - 15) / 2;
			clientHeight = (clientHeight > 0 ? clientHeight : 1);
			rightHexView.Width = clientHeight;
			leftHexView.Width = clientHeight;
			leftHexView.Left = rightHexView.Width + 10;
		}

		private void rightHexViewVScrollBarChanged(int newValue)
		{
			// Each scroll handler forwards the new position to the other pane so both show the
			// same offsets.
			leftHexView.SetVerticalScrollTo(newValue);
		}

		private void leftHexViewVScrollBarChanged(int newValue)
		{
			rightHexView.SetVerticalScrollTo(newValue);
		}

		private void rightHexViewHScrollBarChanged(int newValue)
		{
			leftHexView.SetHorizontalScrollTo(newValue);
		}

		private void leftHexViewHScrollBarChanged(int newValue)
		{
			rightHexView.SetHorizontalScrollTo(newValue);
		}

		private void FilesComparer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Both panes also route KeyDown here, so Escape works whichever control has focus.
			if (e.KeyData == System.Windows.Forms.Keys.Escape)
			{
				this.Close();
				return;
			}
		}

		private void leftHexView_SelectionChanged(Selection selection)
		{
			// The other pane's handler is unhooked around SelectText, so a SelectionChanged it
			// raises is not mirrored back to the first pane.
			rightHexView.SelectionChanged -= new StreamTextView.SelectionChangedDelegate(rightHexView_SelectionChanged);
			rightHexView.SelectText(leftHexView.FirstSelectedByte, leftHexView.LastSelectedByte);
			rightHexView.SelectionChanged += new StreamTextView.SelectionChangedDelegate(rightHexView_SelectionChanged);
		}

		private void rightHexView_SelectionChanged(Selection selection)
		{
			leftHexView.SelectionChanged -= new StreamTextView.SelectionChangedDelegate(leftHexView_SelectionChanged);
			leftHexView.SelectText(rightHexView.FirstSelectedByte, rightHexView.LastSelectedByte);
			leftHexView.SelectionChanged += new StreamTextView.SelectionChangedDelegate(leftHexView_SelectionChanged);
		}

	}
}

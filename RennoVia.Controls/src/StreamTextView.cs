using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace RennoVia.Controls {
	/// <summary>
	/// Control that shows a stream as text.
	/// </summary>
	public class StreamTextView: Control, IStreamBase, IPositioner {
		#region Delegates

        /// <summary>
        /// Type of delegate for StreamChanged event
        /// </summary>
        /// <param name="st">New Stream</param>
        public delegate void StreamChangedDelegate(Stream st);

        /// <summary>
        /// Type of delegate for ScrollBarChanged events
        /// </summary>
        /// <param name="newValue">New value of ScrollBar</param>
        public delegate void ScrollBarValueChangedDelegate(int newValue);

        /// <summary>
        /// Type of the delegate for SearchProcess event
        /// </summary>
        /// <param name="sender">Object - sender of the event</param>
        /// <param name="percent">Percent of stream, that have been processed</param>
        /// <param name="Continue">If true - search will be continued</param>
        public delegate void SearchProcessDelegate(object sender, int percent, ref bool Continue);

        /// <summary>
        /// Type of the delegate for SearchFinished event
        /// </summary>
        /// <param name="Position">-1, if there is no such symbol, its byte number else</param>
        public delegate void SearchFinishedDelegate(long Position);

        /// <summary>
        /// Type of the delegate for SelectionChanged event
        /// </summary>
        /// <param name="selection">New selection</param>
        public delegate void SelectionChangedDelegate(Selection selection);
		#endregion

		#region Public

		/// <summary>
        /// Constructor
        /// </summary>
        public StreamTextView() {
			this.SetStyle(ControlStyles.DoubleBuffer, true);

            VScrollBar = new VScrollBar();
            VScrollBar.Dock = DockStyle.Right;
            VScrollBar.Maximum = 0;
            VScrollBar.Minimum = 0;
            VScrollBar.Visible = false;
            VScrollBar.ValueChanged += new EventHandler(VScrollBarValueChanged);

            HScrollBar = new HScrollBar();
            HScrollBar.Dock = DockStyle.Bottom;
            HScrollBar.Maximum = 0;
            HScrollBar.Minimum = 0;
            HScrollBar.Visible = false;
            HScrollBar.ValueChanged += new EventHandler(HScrollBarValueChanged);

            // The vertical bar is shortened by the height of the horizontal bar so the two do not
            // overlap in the corner.
            VScrollBar.Height -= HScrollBar.Height;

            this.Controls.Add(HScrollBar);
            this.Controls.Add(VScrollBar);

            this.Disposed += new EventHandler(StreamTextView_Disposed);

            searchBuffer = new byte[searchbufferlength];

            this.Font = new Font(FontFamily.GenericMonospace, this.Font.Size);

			contextMenu = new ContextMenu();
			InitContextMenu();
			this.ContextMenu = contextMenu;

            // A placeholder thread keeps searchThread non-null. Each search replaces it with a new
            // thread before starting.
            searchThread = new Thread(new ThreadStart(Search));
            searchThread.IsBackground = true;
            searchThread.Priority = ThreadPriority.BelowNormal;
		}
		#endregion


		#region Scrolling

        /// <summary>
        /// Occurs when vertical ScrollBar has been changed its value
        /// </summary>
        public event ScrollBarValueChangedDelegate VScrollBarChanged;

        /// <summary>
        /// Occurs when horizontal ScrollBar has been changed its value
        /// </summary>
        public event ScrollBarValueChangedDelegate HScrollBarChanged;


        /// <summary>
        /// Occurs when Vertical ScrollBar has been changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        protected virtual void VScrollBarValueChanged(object sender, EventArgs e) {
            int k = VScrollBar.Value;
            // The value is clamped before the window is rebuilt, so a value set directly past the
            // last page is pulled back.
            ControlVerticalValue(ref k);
            VScrollBar.Value = k;
            ChangeDrawWindow();

            if (VScrollBarChanged!=null) VScrollBarChanged(VScrollBar.Value);

            this.Refresh();
        }

        /// <summary>
        /// Occurs when Horizontal ScrollBar has been changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        protected virtual void HScrollBarValueChanged(object sender, EventArgs e) {
            if (HScrollBarChanged!=null) HScrollBarChanged(HScrollBar.Value);
            this.Refresh();
        }
		#endregion


        #region Protected

        private void StreamTextView_Disposed(object sender, EventArgs e) {
            // The stream reference is dropped, not closed. Its owner keeps that responsibility.
            stream = null;
            VScrollBar.Dispose();
            HScrollBar.Dispose();
        }

        /// <summary>
        /// Goto item click
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Arguments</param>
        protected void GotoItemClick(object sender, EventArgs args) {
            this.GoTo();
        }

        private void UncheckAllEncodingMenuItems() {
            unicodeMenuItem.Checked = false;
            UTF8MenuItem.Checked = false;
            ASCIIMenuItem.Checked = false;
            defaultMenuItem.Checked = false;
            binaryMenuItem.Checked = false;
        }

        private void ResetParameters() {
            // After an encoding change the cached hit table is stale. newSearch forces a rebuild,
            // and the selection is cleared and announced.
            newSearch = true;

            searchPosition = 0;
            firstSelectedByte = -1;
            lastSelectedByte = -1;

            OnSelectionChanged();
        }

        private void BinaryItemClick(object sender, EventArgs args) {
            UncheckAllEncodingMenuItems();
            binaryMenuItem.Checked = true;
            CurrentEncoding = null;
            ResetParameters();

            // Column width in bytes depends on the encoding, so the layout and buffer are rebuilt
            // after a switch.
            this.OnResize(null);
        }

        private void UnicodeItemClick(object sender, EventArgs args) {
            UncheckAllEncodingMenuItems();
            unicodeMenuItem.Checked = true;
            CurrentEncoding = Encoding.Unicode;
            ResetParameters();

            this.OnResize(null);
        }

        private void UTF8ItemClick(object sender, EventArgs args) {
            UncheckAllEncodingMenuItems();
            UTF8MenuItem.Checked = true;
            CurrentEncoding = Encoding.UTF8;
            ResetParameters();

            this.OnResize(null);
        }

        private void ASCIIItemClick(object sender, EventArgs args) {
            UncheckAllEncodingMenuItems();
            ASCIIMenuItem.Checked = true;
            CurrentEncoding = Encoding.ASCII;
            ResetParameters();

            this.OnResize(null);
        }

        private void DefaultItemClick(object sender, EventArgs args) {
            UncheckAllEncodingMenuItems();
            defaultMenuItem.Checked = true;
            CurrentEncoding = Encoding.Default;
            ResetParameters();

            this.OnResize(null);
        }

        protected void CopyItemClick(object sender, EventArgs e) {
            this.CopyToClipboard();
        }

        protected void SelectAllClick(object sender, EventArgs e) {
            SelectAll();
        }
		#endregion


		#region Painting

        /// <summary>
        /// Protected member of the Color class
        /// </summary>
        protected Color charColor = Color.FromKnownColor(KnownColor.WindowText),
                        backColor = Color.FromKnownColor(KnownColor.Window),
                        selectionCharColor = Color.FromKnownColor(KnownColor.HighlightText),
                        selectionBackColor = Color.FromKnownColor(KnownColor.Highlight);

        /// <summary>
        /// Protected member of the Brush class
        /// </summary>
        protected Brush charBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText)),
                        backBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window)),
                        selectionCharBrush = new SolidBrush(Color.FromKnownColor(KnownColor.HighlightText)),
                        selectionBackBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Highlight));

        /// <summary>
        /// Bitmap the control is drawn on before it is shown
        /// </summary>
        protected Bitmap drawBitmap;

        /// <summary>
        /// Graphics of drawBitmap
        /// </summary>
        protected Graphics shadowGraph;

        /// <summary>
        /// Overrites OnPaint method of the base Control class
        /// </summary>
        /// <param name="e">Some properties for drawing</param>
        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            if (StreamIsOk) {

                // A new bitmap is made for each paint, sized to the visible area plus the margins,
                // and disposed after it is blitted.
                drawBitmap = new Bitmap(visibleSize.Width + (leftMargin + rightMargin), visibleSize.Height + (topMargin + bottomMargin));
                shadowGraph = Graphics.FromImage(drawBitmap);
                Rectangle R = new Rectangle(0, 0, drawBitmap.Width, drawBitmap.Height);

                shadowGraph.FillRectangle(backBrush, R);
                DrawStrings();

                g.DrawImage(drawBitmap, 0, 0);

                drawBitmap.Dispose();
            }
            else {
                g.FillRectangle(backBrush, this.ClientRectangle);
            }
        }

        /// <summary>
        /// Overrites OnResize method of the base Control class
        /// </summary>
        /// <param name="e">Event</param>
        protected override void OnResize(EventArgs e) {
            // A zero-size control would give zero characters per line. Layout is skipped until the
            // control has an area.
            if (StreamIsOk && (Width != 0) && (Height != 0)) {
                CountingParameters();
                BuildScrolls();
                ChangeDrawWindow();
            }

            this.Refresh();
            base.OnResize(e);
        }
		#endregion        


		#region Mouse

        /// <summary>
        /// Overrites OnMouseDown method of the base Control class
        /// </summary>
        /// <param name="e">Some properties for mouse</param>
        protected override void OnMouseDown(MouseEventArgs e) {
            this.Focus();
            if (!StreamIsOk) {
                this.ContextMenu = null;
            }
            else {
                this.ContextMenu = contextMenu;

                if (e.Button == MouseButtons.Left) {
                    // A left press clears any old selection and repaints it. The start is taken
                    // only when no drag is in progress.
                    firstSelectedByte = lastSelectedByte = -1;    // Start mouse selection
                    this.Refresh();
                    long i = GetCharNumber(e.X, e.Y);
                    if (!isNowSelect) {
                        firstSelectedByte = i;
                    }
                    lastSelectedByte = i;
                    CheckSelectionIndexes();
                    isNowSelect = true;
                }

                if (e.Button == MouseButtons.Right) {
                    isNowSelect = false;
                    ShowContextMenu(e);
                }
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// Overrites OnMouseMove method of the base Control class
        /// </summary>
        /// <param name="e">Some properties for mouse</param>
        protected override void OnMouseMove(MouseEventArgs e) {
            if (!StreamIsOk) return;
            if (isNowSelect) {  // If we are in selection mode
                long i = GetCharNumber(e.X, e.Y);
                long last = lastSelectedByte;
                lastSelectedByte = i;
                // If the previous end was -1, the move is treated as the start of the drag. A
                // repaint happens only once an end exists.
                if (last == -1)
                    last = lastSelectedByte;

                if (lastSelectedByte == -1)
                    lastSelectedByte = last;

                if (last != -1)
                    this.Refresh();

                // If we are out of visible rectangle - ScrollBar.Value+=-=1
                if ((e.Y < this.VisibleRectangle().Location.Y) && (VScrollBar.Value > VScrollBar.Minimum)) {
                    int k = VScrollBar.Value;
                    k--;
                    ControlVerticalValue(ref k);
                    VScrollBar.Value = k;
                }

                if ((e.Y > this.VisibleRectangle().Location.Y + this.VisibleRectangle().Height) && (VScrollBar.Value < VScrollBar.Maximum - 1)) {
                    int k = VScrollBar.Value;
                    k++;
                    ControlVerticalValue(ref k);
                    VScrollBar.Value = k;
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Overrites OnMouseUp method of the base Control class
        /// </summary>
        /// <param name="e">Some properties for mouse</param>
        protected override void OnMouseUp(MouseEventArgs e) {
            if (!StreamIsOk) return;
            if (e.Button == MouseButtons.Left) {
                if (isNowSelect) {
                    long i = GetCharNumber(e.X, e.Y);
                    lastSelectedByte = i;
                    // The ends are ordered on release so that start <= end before the selection
                    // event is raised.
                    CheckFirstAndLastSelection();
                    OnSelectionChanged();
                }

                isNowSelect = false;    // Stop mouse selection

                this.Refresh();

            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Exchange LastSelectedByte and FirstSelectedByte, if LastSelectedByte&lt;FitstSelectedByte
        /// </summary>
        protected void CheckFirstAndLastSelection() {
            if (lastSelectedByte < firstSelectedByte) {
                // The swap goes through an int, so offsets above int.MaxValue are truncated here.
                int i = (int)lastSelectedByte;
                lastSelectedByte = firstSelectedByte;
                firstSelectedByte = i;
            }
        }

        /// <summary>
        /// Overrites OnMouseWheel method of the base Control class. 
        /// </summary>
        /// <param name="e">Some properties for mouse</param>
        protected override void OnMouseWheel(MouseEventArgs e) {
            // A standard wheel notch of 120 divided by 50 gives 2 lines. A positive delta (wheel
            // up) scrolls toward the start.
            int k = VScrollBar.Value - e.Delta / mouseWheelStepDivider;
            ControlVerticalValue(ref k);
            VScrollBar.Value = k;
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Returns number of the character under the given point
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <returns>Number of the character</returns>
        protected virtual long GetCharNumber(int x, int y) {
            int left = VisibleRectangle().Location.X;
            int top = VisibleRectangle().Location.Y;
            if (x < left) x = left;
            if (y < top) y = top;

            // The origin moves left by one pixel for every 35 pixels of distance from the left
            // edge before the column is computed. For example, x = 350 with left = 0 gives left =
            // -10, and the column is 360 / charSize.Width.
            left -= (x - left) / 35;
            // The column is clamped to the last byte of the line, so clicks past the end of the
            // text pick the final byte.
            int column = Math.Min((x - left) / charSize.Width, bytesInLine - 1);
            int row = (y - top) / charSize.Height;

            // This is a byte index in the stream: the visible row is offset by firstVisibleLine,
            // and then the column is added. It is clamped so that a click below the text selects
            // lastVisibleByte.
            long number = (row + firstVisibleLine) * bytesInLine + column;
            if (number > lastVisibleByte) number = lastVisibleByte;
            return number;
        }
		#endregion
		

        #region Keys

        /// <summary>
        /// Overrites OnKeyDown method of the base Control class
        /// </summary>
        /// <param name="e">Some properties for keys</param>
        protected override void OnKeyDown(KeyEventArgs e) {
            if (!StreamIsOk) return;
            string str = e.KeyCode.ToString();  // String representetion of the pushed key

            switch (e.KeyCode) {
                case Keys.C:
                    if (e.Modifiers == Keys.Control) {
                        CopyToClipboard();
                    }
                    break;

                case Keys.PageDown:
                    {
                        int i = VScrollBar.Value;
                        i += visibleLinesCount;
                        // Page Down is capped at Maximum - 1. ValueChanged then clamps again
                        // through ControlVerticalValue.
                        VScrollBar.Value = Math.Min(i, VScrollBar.Maximum - 1);
                        break;
                    }
                case Keys.PageUp:
                    {
                        int i = VScrollBar.Value;
                        i -= visibleLinesCount;
                        VScrollBar.Value = Math.Max(i, VScrollBar.Minimum);
                        break;
                    }

                case Keys.Home:
                    VScrollBar.Value = 0;
                    break;


                case Keys.End:
                    // End scrolls to the last full page of lines (the top when all fit).
                    VScrollBar.Value = Math.Max(0, linesCount - visibleLinesCount);
                    break;

                case Keys.Clear:
                    if (e.Modifiers == Keys.Control) {
                        SelectAll();
                    }
                    break;

                case Keys.Insert:
                    if (e.Modifiers == Keys.Control) {
                        CopyToClipboard();
                    }
                    break;

                case Keys.A:
                    if (e.Modifiers == Keys.Control) {
                        SelectAll();
                    }
                    break;

                case Keys.NumPad5:
                    if (e.Modifiers == Keys.Control) {
                        SelectAll();
                    }
                    break;
            }

            base.OnKeyDown(e);
        }
        #endregion


		#region SelectionChanged event, Selection struct

        /// <summary>
        /// Occurs when selection has been changed
        /// </summary>
        public event SelectionChangedDelegate SelectionChanged;


        /// <summary>
        /// Invokes selection changed method of the delegate
        /// </summary>
        protected void OnSelectionChanged() {
            if (this.SelectionChanged != null) {
                Selection sel = new Selection();
                // The selection event carries byte positions cast to int.
                sel.Start = (int)this.FirstSelectedNumberByte;
                sel.End = (int)this.LastSelectedNumberByte;
                this.SelectionChanged(sel);
            }
        }
		#endregion


        #region FindAndGoto

        /// <summary>
        /// Occurs during the search process
        /// </summary>
        public event SearchProcessDelegate SearchProcess;

        /// <summary>
        /// Occurs when search has been finished
        /// </summary>
        public event SearchFinishedDelegate SearchFinished;

		/// <summary>
		/// Selects first found text
		/// </summary>
		/// <param name="whatSearch">Input data</param>
		/// <param name="encoding">Encoding</param>
		/// <returns>Result of the search</returns>
		public SearchResult SearchFirst(byte[] whatSearch, Encoding encoding) {
			if (whatSearch == null || whatSearch.Length == 0)
				return new SearchResult(false);
			this.encoding = encoding;
			return CommonSearchFirst(whatSearch, encoding);
		}

		/// <summary>
		/// Selects next found text
		/// </summary>
		/// <returns>Result of the search</returns>
		public SearchResult SearchNext() {
			if (searchText == null || searchText.Length == 0)
				return new SearchResult(false);
			return CommonSearchNext();
		}

		/// <summary>
		/// Moves selection to given line
		/// </summary>
		public virtual void GoTo() {
			GoToDialog gotoform = new GoToDialog();
			gotoform.Type = GoToType.Text;
			gotoform.Caption = "Input line (1 - " + linesCount.ToString() + "):";
			gotoform.ShowDialog();
			if (gotoform.ClickOk) {
				int line = 0;
				try {
					line = Convert.ToInt32(gotoform.Result);
				}
				catch {
					MessageBox.Show("Number of line is incorrect");
					return;
				}
				// Lines are numbered from 1. Input that does not parse or is outside 1..linesCount
				// is rejected with a message.
				if ((line < 1) || (line > linesCount)) {
					MessageBox.Show("Number of line is incorrect");
					return;
				}
				// A line is bytesInLine bytes long. For example, line 3 at 80 bytes per line
				// selects 160..239.
				SelectText((line - 1) * bytesInLine, line * bytesInLine - 1);
				OnSelectionChanged();
			}
			
		}

		private String ConvertWildcardsToRegex(String srchCond) {
			// '*' is replaced before '?' and '@', and the dots it inserts are not touched again.
			// Both '<' and '>' become a regex word boundary.
			if (srchCond.IndexOf('*') > -1) srchCond = srchCond.Replace("*", ".*");
			if (srchCond.IndexOf('?') > -1) srchCond = srchCond.Replace("?", ".?");
			if (srchCond.IndexOf('@') > -1) srchCond = srchCond.Replace("@", ".?");
			if (srchCond.IndexOf("[!") > -1) srchCond = srchCond.Replace("[!", "[^");
			if (srchCond.IndexOf('>') > -1) srchCond = srchCond.Replace(">", "\\b");
			if (srchCond.IndexOf('<') > -1) srchCond = srchCond.Replace("<", "\\b");
			return srchCond;
		}

		/// <summary>
		/// Select next finded text
		/// </summary>
		public SearchResult CommonSearchNext() {
			if (SearchUp)
				searchIndex--;
			else
				searchIndex++;

			// searchIndex uses two sentinel values. -1 means "before the first hit" and
			// indexs.Length means "after the last hit". Stepping past a sentinel wraps around. For
			// example, with 3 hits, stepping up from the -1 sentinel gives -2, which wraps to 2.
			if (searchIndex == -2) {
				searchIndex = indexs.Length - 1;
			}

			// Stepping forward from the Length sentinel gives Length + 1, which wraps to the first
			// hit. With 3 hits, 4 becomes 0.
			if (searchIndex == indexs.Length + 1) {
				this.searchIndex = 0;
			}
			// Reaching -1 reports that the start was reached. The index is parked on the Length
			// sentinel so that the next upward step lands on the last hit.
			if (searchIndex == -1) {
				searchIndex = indexs.Length;
				return new SearchResult(RennoVia.Controls.SearchPosition.Begin);
			}
			// Reaching Length reports that the end was reached. The index is parked on -1 so that
			// the next forward step lands on hit 0.
			if (searchIndex == indexs.Length) {
				this.searchIndex = -1;
				return new SearchResult(RennoVia.Controls.SearchPosition.End);
			}
			int begin = indexs[searchIndex];
			// The table maps each hit's start offset to its match length in characters. The
			// selection covers begin .. begin + length - 1 inclusive.
			int length = (int)table[indexs[searchIndex]];				
			this.SelectText(begin, begin + length - 1);
			// Coming back to the hit where the cycle started is reported as Not rather than
			// Inside, so callers can tell that every hit has been visited.
			if (searchIndex == beginSearchIndex) {
				return new SearchResult(RennoVia.Controls.SearchPosition.Not, new long[] { this.firstSelectedByte, this.Stream.Length });
			}

			// Only the first hit shown after a new search is recorded as the cycle start. SearchUp
			// may later move this mark.
			if (firstSearch) {
				this.beginSearchIndex = this.searchIndex;
				firstSearch = false;
			}
			return new SearchResult(RennoVia.Controls.SearchPosition.Inside, new long[] { this.firstSelectedByte, this.Stream.Length });
		}

		/// <summary>
		///  Select first finded text
		/// </summary>
		/// <param name="whatSearch">Input data</param>
		/// <param name="encoding">Encoding</param>
		/// <returns></returns>
		public SearchResult CommonSearchFirst(byte[] whatSearch, Encoding encoding) {
			SelectText(-1, -1);
			// DataToString with a byte array always uses the binary conversion, which gives one
			// char per byte. This keeps string indexes equal to byte offsets in the table.
			string searchData = this.DataToString(whatSearch, 0, whatSearch.Length);
			// The table is rebuilt only when the search text changes or newSearch is set.
			// newSearch is set by a stream change or an encoding change. Otherwise SearchFirst
			// just advances through the cached hits.
			if (!searchText.Equals(searchData) || this.newSearch) {
				searchText = searchData;
				beginSearchIndex = -1;
				searchIndex = -1;
				oldStream = this.stream;
				newSearch = false;
				if (this.TypeSearch.Equals(RennoVia.Controls.TypeSearch.Wildcard) ||
					this.TypeSearch.Equals(RennoVia.Controls.TypeSearch.RegularExpression)) {
					ReadDataRegularExpression(searchData, encoding);
				}
				else {
					this.ReadDataText(whatSearch);
				}
				// When there are no hits, searchText is cleared. SearchNext then returns a failed
				// result instead of indexing an empty array.
				if (table.Count == 0) {
					this.searchText = string.Empty;
					return new SearchResult(false);
				}
				firstSearch = true;
				// Hashtable keys come out unordered. They are copied out and sorted so that
				// stepping walks the hits in stream order.
				this.indexs = new int[this.table.Keys.Count];
				this.table.Keys.CopyTo(this.indexs, 0);
				Array.Sort(this.indexs);
			}
			return CommonSearchNext();			
		}

		public void ReadDataRegularExpression(string searchText, Encoding encoding) {			
			int bufferOfBytes = 500;
			int overlapping = 100;
			int position = 0;

			if (this.TypeSearch.Equals(RennoVia.Controls.TypeSearch.Wildcard)) {
				searchText = ConvertWildcardsToRegex(searchText);
			}

			Regex searchRegEx;
			if (this.MatchCase) {
				// The regex is built from user text and can throw ArgumentException for an invalid
				// pattern.
				searchRegEx = new Regex(searchText);
			}
			else {
				searchRegEx = new Regex(searchText, RegexOptions.IgnoreCase);
			}
			this.table.Clear();

			byte[] data = new byte[bufferOfBytes];

			this.stream.Seek(position, SeekOrigin.Begin);
			int countRead = this.stream.Read(data, 0, bufferOfBytes);
			while (countRead != 0) {
				bool Continue = true;
				// Progress is reported before each window, as the share of bytes already passed.
				// Setting Continue to false leaves the table partly filled.
				OnSearchProcess(this, Convert.ToInt32(position * 100d / this.stream.Length), ref Continue);
				if (!Continue) return;

				string d = DataToString(data, 0, countRead);

				MatchCollection mRegEx = searchRegEx.Matches(d);
				foreach (Match m in mRegEx) {
					if (CheckWholeWord(d, m.Value, m.Index))
						table[position + m.Index] = m.Value.Length;
				}

				// Each step advances by bufferOfBytes - overlapping, which is 400 bytes.
				// Consecutive 500-byte windows therefore share 100 bytes, and a match of up to 100
				// characters that crosses a window edge is still seen whole. A match found twice
				// in the overlap maps to the same key, so the table keeps one entry.
				position = position + (bufferOfBytes - overlapping);
				this.stream.Seek(position, SeekOrigin.Begin);
				countRead = this.stream.Read(data, 0, bufferOfBytes);
			}
			return;
		}

		public virtual void ReadDataText(byte[] val) {
			int bufferOfBytes = 1000;
			int overlapping = 100;
			int position = 0;
			
			string v =this.DataToString(val, 0, val.Length);									

			table.Clear();

			byte[] data = new byte[bufferOfBytes];
			
            this.stream.Seek(position, SeekOrigin.Begin);
			int countRead = this.stream.Read(data, 0, bufferOfBytes);
			while (countRead != 0) {
				string dataText = string.Empty;				
					dataText = this.DataToString(data, 0, countRead);

				this.CheckText(dataText, v, position);
				position = position + (bufferOfBytes - overlapping);
                this.stream.Seek(position, SeekOrigin.Begin);
				countRead = this.stream.Read(data, 0, bufferOfBytes);
			}
			return;
		}

		private void CheckText(String searchText, String searchVal, int firstByte) {
			int begin = 0;
			// Case-insensitive matching lowercases both sides on every chunk. The pattern and the
			// text are therefore compared in the same case.
			if (!this.MatchCase) {
				searchText = searchText.ToLower();
				searchVal = searchVal.ToLower();
			}
			int indexFind = searchText.IndexOf(searchVal, begin, searchText.Length);
			while (indexFind != -1) {
				if (CheckWholeWord(searchText, searchVal, indexFind))
					this.table[firstByte + indexFind] = searchVal.Length;
				// The scan resumes after the whole match, so overlapping occurrences are not
				// recorded. For example, "aa" in "aaa" is found only at 0.
				begin = indexFind + searchVal.Length;
				indexFind = searchText.IndexOf(searchVal, begin, searchText.Length - begin);
			}
		}

		private bool CheckWholeWord(string sourceText, string searchText, int index) {
			if (this.matchWholeWord) {
				// A hit counts as a whole word only if the characters just before and just after
				// it are not letters or digits. Chunk edges count as boundaries.
				if (index > 0) {
					if (Char.IsLetter(sourceText[index-1]) || (Char.IsNumber(sourceText[index-1])))
						return false;
				}
				index = index + searchText.Length;
				if (index < sourceText.Length) {
					if (Char.IsLetter(sourceText[index]) || (Char.IsNumber(sourceText[index])))
						return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Starts search
        /// </summary>
        /// <param name="whatSearch">Byte array to search</param>
        /// <param name="encoding">Encoding of the array</param>
        /// <returns>Position of first byte of founded string, -1 if not founded</returns>
        public long SearchFirstAsByte(byte[] whatSearch, Encoding encoding) {
            if (!this.StreamIsOk) { // If no stream
                searchResult = -1;
                if (this.SearchFinished != null) this.SearchFinished(searchResult);
                return searchResult;
            }
            if (this.SearchInSelection) {  // If we have to find something only in selection, but there isn't a selection
                if ((firstSelectedByte == -1) || (lastSelectedByte == -1)) {
                    searchResult = -1;
                    if (this.SearchFinished != null) this.SearchFinished(searchResult);
                    return searchResult;
                }
            }
            if (whatSearch.Length > this.Length) {  // If size of the string we searching for is bigger then size of stream
                searchResult = -1;
                if (this.SearchFinished != null) this.SearchFinished(searchResult);
                return searchResult;
            }
            if (whatSearch.Length > this.searchbufferlength) {    // If size of the string we searching for is bigger then size of search buffer
                searchbufferlength = whatSearch.Length;
                searchBuffer = new byte[searchbufferlength];
            }

            this.encoding = encoding;    // We need Encoding to convert string to array of bytes
            StringBuilder s = new StringBuilder(whatSearch.Length);
            s.Append(this.encoding.GetChars(whatSearch));

            searchString = s.ToString();
            searchBytesLength = whatSearch.Length;

            // Any previous search still running is aborted before the shared search state is
            // overwritten.
            if (searchThread.IsAlive) searchThread.Abort();

            if (this.SearchInSelection) {
                if (this.Direction == SearchDirection.Forward) {
                    searchPosition = firstSelectedByte;
                }
                else {
                    searchPosition = lastSelectedByte;
                }
                searchThread = new Thread(new ThreadStart(SearchInSel));
            }
            else {
                searchThread = new Thread(new ThreadStart(Search));
            }

            searchThread.Start();
            // Join blocks the caller until the search ends, so the search runs synchronously
            // despite using a thread.
            searchThread.Join();    // We want to wait the end of the searching

            if (this.SearchFinished != null) {
                this.SearchFinished(searchResult);
            }

            // With whole-word matching, a successful result is moved one position forward before
            // it is returned. The SearchFinished event is raised before this adjustment.
            if (searchResult != -1 && matchWholeWord)
                searchResult++;

            return searchResult;
        }

        /// <summary>
        /// Continues search after we called SearchFirstAsBytes
        /// </summary>
        /// <returns>Position of first byte of founded string, -1 if not founded</returns>
        public long SearchNextAsByte() {
            if (searchThread.IsAlive) searchThread.Abort();

            if (this.SearchInSelection) {
                searchThread = new Thread(new ThreadStart(SearchInSel));
            }
            else {
                searchThread = new Thread(new ThreadStart(Search));
            }

            searchThread.Start();
            searchThread.Join();    // We want to wait the end of searching

            if (this.SearchFinished != null) {
                this.SearchFinished(searchResult);
            }
            return searchResult;
        }

        /// <summary>
        /// Invokes SearchProcess event
        /// </summary>
        /// <param name="sender">Object, that invokes this method</param>
        /// <param name="percent">Percent of stream, that has been processes</param>
        /// <param name="Continue">Flag to continue search</param>
        public void OnSearchProcess(object sender, int percent, ref bool Continue) {
            if (this.SearchProcess != null) {
                this.SearchProcess(sender, percent, ref Continue);
            }
        }
        #endregion


        #region ContextMenu

        private MenuItem unicodeMenuItem;
        private MenuItem UTF8MenuItem;
        private MenuItem ASCIIMenuItem;
        private MenuItem defaultMenuItem;
        private MenuItem binaryMenuItem;

        /// <summary>
        /// "Copy text" menu item
        /// </summary>
        protected MenuItem copyItem;

        /// <summary>
        /// "Go To..." menu item
        /// </summary>
        protected MenuItem gotoItem;

        /// <summary>
        /// "Select All..." menu item
        /// </summary>
        protected MenuItem selectAllItem;

        /// <summary>
        /// Context menu of the control
        /// </summary>
        protected ContextMenu contextMenu;

        /// <summary>
        /// Inits ContextMenu
        /// </summary>
        protected virtual void InitContextMenu() {
            unicodeMenuItem = new MenuItem();
            unicodeMenuItem.Text = "Unicode";
            unicodeMenuItem.Index = 0;
            unicodeMenuItem.Click += new EventHandler(UnicodeItemClick);

            UTF8MenuItem = new MenuItem();
            UTF8MenuItem.Text = "UTF8";
            UTF8MenuItem.Index = 1;
            UTF8MenuItem.Click += new EventHandler(UTF8ItemClick);

            ASCIIMenuItem = new MenuItem();
            ASCIIMenuItem.Text = "ASCII";
            ASCIIMenuItem.Index = 2;
            ASCIIMenuItem.Click += new EventHandler(ASCIIItemClick);

            defaultMenuItem = new MenuItem();
            defaultMenuItem.Text = "Default";
            defaultMenuItem.Index = 3;
            defaultMenuItem.Click += new EventHandler(DefaultItemClick);

            binaryMenuItem = new MenuItem();
            binaryMenuItem.Text = "Binary";
            binaryMenuItem.Index = 4;
            binaryMenuItem.Click += new EventHandler(BinaryItemClick);

            copyItem = new MenuItem();
            copyItem.Text = "Copy text";
            copyItem.Index = 6;
            copyItem.Click += new EventHandler(CopyItemClick);

            selectAllItem = new MenuItem();
            selectAllItem.Text = "Select All...";
            selectAllItem.Index = 8;
            selectAllItem.Click += new EventHandler(SelectAllClick);

            gotoItem = new MenuItem();
            gotoItem.Text = "Go To...";
            gotoItem.Index = 9;
            gotoItem.Click += new EventHandler(GotoItemClick);

            contextMenu.MenuItems.Add(unicodeMenuItem);
            contextMenu.MenuItems.Add(UTF8MenuItem);
            contextMenu.MenuItems.Add(ASCIIMenuItem);
            contextMenu.MenuItems.Add(defaultMenuItem);
            contextMenu.MenuItems.Add(binaryMenuItem);
            contextMenu.MenuItems.Add(new MenuItem("-"));
            contextMenu.MenuItems.Add(copyItem);
            contextMenu.MenuItems.Add(new MenuItem("-"));
            contextMenu.MenuItems.Add(selectAllItem);
            contextMenu.MenuItems.Add(gotoItem);
            contextMenu.MenuItems.Add(new MenuItem("-"));


        }


		/// <summary>
		/// Copies selected text to clipboard
		/// </summary>
		public virtual void CopyToClipboard() {

            try {

                if (!this.StreamIsOk)
                    return;
                // Selection direction independence
                long first = Math.Min(firstSelectedByte, lastSelectedByte),
                     last = Math.Min(Math.Max(firstSelectedByte, lastSelectedByte), this.Length);
                if ((first != -1) && (last != -1)) {
                    // A selection longer than an array can hold raises OverflowException or
                    // OutOfMemoryException. Both are reported in a message box.
                    byte[] res = new byte[last - first + 1];
                    this.stream.Seek(first, SeekOrigin.Begin);
                    this.stream.Read(res, 0, (int)(last - first + 1));
                    for (int i = 0; i < res.Length; i++) {
                        // Only printable ASCII from 32 to 127 is copied. Everything else becomes
                        // '.', so the clipboard text matches the binary view.
                        if (res[i] > 127 || res[i] < 32)
                            res[i] = (byte)'.';
                    }
                    Encoding enc = new ASCIIEncoding();
                    string s = enc.GetString(res, 0, res.Length);
                    Clipboard.SetDataObject(s);

                }
            }
            catch (OutOfMemoryException) {
                MessageBox.Show(this, "Sorry, selection is too large. Can't copy to clipboard.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (System.OverflowException) {
                MessageBox.Show(this, "Sorry, selection is too large. Can't copy to clipboard.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
		}

        /// <summary>
        /// Select all in the control
        /// </summary>
        protected void SelectAll() {
            // Select All does nothing when everything is already selected, which avoids a
            // redundant redraw and event.
            if (firstSelectedByte == 0)
                if (lastSelectedByte == this.Length - 1)
                    return;

            SelectText(0, this.Length - 1);
            OnSelectionChanged();
            this.Refresh();
        }

        /// <summary>
        /// Shows ContextMenu
        /// </summary>
        /// <param name="e">Some properties for mouse</param>
        protected virtual void ShowContextMenu(MouseEventArgs e) {
            if (isContextMenuActive) {
                Point p = new Point(e.X, e.Y);
                // Copy is disabled when there is no selection.
                if ((-1 == firstSelectedByte) || (-1 == lastSelectedByte) || ((-1 == Length))) {
                    copyItem.Enabled = false;
                }
                else {
                    copyItem.Enabled = true;
                }
                contextMenu.Show(this, p);
            }
        }

        #endregion


        #region Static

        /// <summary>
        /// Current encoding
        /// </summary>
        private static Encoding currentEncoding;

        /// <summary>
        /// Gets or sets static field "currentEncoding"
        /// </summary>
        public static Encoding CurrentEncoding {
            get { return currentEncoding; }
            set { currentEncoding = value; }
        }

        /// <summary>
        /// Converts array of bytes to string with symbols ' ' and '.'
        /// </summary>
        /// <param name="source">Array of input bytes for convertation</param> 
        /// <param name="index">Index of first input element for convertation</param>
        /// <param name="length">Number of input bytes for convertation</param>        
        public static string ConvertBinaryString(byte[] source, int index, int length) {
            StringBuilder s = new StringBuilder(length);
            for (int i = 0; i < length; i++) {
                // Bytes below 32 or above 127 are shown as '.', so each byte yields exactly one
                // character. Byte 127 is kept.
                if (source[i + index] < 32 || source[i + index] > 127) {
                    s.Append('.');
                }
                else {
                    s.Append((char)source[i + index]);
                }
            }
            return s.ToString();
        }

        /// <summary>
        /// Converts array of bytes to string 
        /// </summary>
        /// <param name="source">Array of input bytes for convertation</param> 
        /// <param name="index">Index of first input element for convertation</param>
        /// <param name="length">Number of input bytes for convertation</param>
        public static string ConvertANSIString(byte[] source, int index, int length, bool truncate) {
            // A negative index is raised to 0, and the length is capped at the array size. The two
            // limits are not checked against each other.
            if (index < 0)
                index = 0;
            if (length > source.Length)
                length = source.Length;
            if (CurrentEncoding == null) {
                return ConvertBinaryString(source, index, length);
            }
            string s = CurrentEncoding.GetString(source, index, length);
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                // When truncating, CR and LF become '.' so that a line of text never wraps. Other
                // characters pass through unchanged.
                if (s[i] == '\r' || s[i] == '\n') {
                    if (truncate) {
                        result.Append(".");
                        continue;
                    }
                }
                result.Append(s[i]);
            }

            return result.ToString();
        }
        #endregion


        #region Protected

        /// <summary>
        /// Converts part of the buffer to string
        /// </summary>
        /// <returns>String representetion of source array, converted with Encoding property</returns>
        /// <param name="index">Index of first element of source array for convertation</param>
        /// <param name="length">Length of convertation</param>
        public string DataToString(int index, int length) {
            return ConvertANSIString(buffer, index, length, true);
        }

        /// <summary>
        /// Converts buffer to string representation for drawing Text View panel, 
        /// using all symbols from the data passed.
        /// </summary>
        /// <param name="source">Source array</param>
        /// <param name="index">Index of first element in source to convert</param>
        /// <param name="length">Length to convert</param>
        /// <returns>Representetion of passed data</returns>
        protected string DataToString(byte[] source, int index, int length) {
            return ConvertBinaryString(source, index, length);
        }

        /// <summary>
        /// Draws Text View strings (for each line)
        /// </summary>
        protected virtual void DrawStrings() {
            try {
                long first = Math.Min(firstSelectedByte, lastSelectedByte),
                    last = Math.Max(firstSelectedByte, lastSelectedByte);

                Graphics shadow = shadowGraph;
                bm = new Bitmap(this.visibleSize.Width, this.visibleSize.Height);
                gr = Graphics.FromImage(bm);

                Rectangle r, r1;
                SizeF size,
                      prefSize,
                      sizeS;

                const int shiftX = 0;

                for (int i = 0; i < this.visibleLinesCount; i++) {
                    long off = firstVisibleByte + i * bytesInLine;
                    if (off < Length) {

                        long endOfLine = Math.Min(off + bytesInLine, lastVisibleByte + 1);
                        // The text uses CurrentEncoding with truncate on, so CR and LF show as '.'
                        // and each byte row stays on one drawn line.
                        this.s = DataToString(this[off], (int)(endOfLine - off));

                        r = new Rectangle(VisibleRectangle().X + shiftX,
                            VisibleRectangle().Y + i * charSize.Height,
                            charSize.Width * bytesInLine,
                            charSize.Height);

                        shadow.DrawString(s, this.Font, charBrush, r);

                        // selection
                        long selFirstPos = -1;  // FirstByte of selected text in line
                        long selLastPos = -1;   // LastByte of selected text in line

                        // If we have to reselect line
                        if (first != -1 && last != -1) {
                            // So choose the start and the end of text to draw
                            if (first <= off && last + 1 > off) {
                                // The three tests cover, in order, a selection that started on an
                                // earlier line, one that ends on a later line, and one that lies
                                // within this line. The last matching test wins, and the bounds
                                // are then clamped to [off, endOfLine).
                                selFirstPos = off;
                                selLastPos = last + 1;
                            }
                            if (first < endOfLine && last + 1 >= endOfLine) {
                                selFirstPos = first;
                                selLastPos = endOfLine;
                            }
                            if (first >= off && last + 1 <= endOfLine) {
                                selFirstPos = first;
                                selLastPos = last + 1;
                            }

                            if (selFirstPos != -1 && selLastPos != -1) {
                                if (selFirstPos < off) selFirstPos = off;
                                if (selLastPos > endOfLine) selLastPos = endOfLine;
                            }

                            if (selFirstPos != -1 && selLastPos != -1) {
                                // Spaces are swapped for '_' before measuring. MeasureString
                                // excludes trailing spaces by default, and a prefix that ends in
                                // blanks would otherwise come out short.
                                this.srepl = s.Replace(' ', '_');
                                size = shadow.MeasureString(srepl, this.Font);

                                // A fully selected line is highlighted in place. The rectangle is
                                // one character wider than the measured text.
                                if (selFirstPos == off && selLastPos == endOfLine) {
                                    r1 = new Rectangle(r.X, r.Y, (int)size.Width + charSize.Width, r.Height);

                                    shadow.FillRectangle(selectionBackBrush, r1);
                                    shadow.DrawString(s, this.Font, selectionCharBrush, r1);
                                }
                                else { // sel start in the middle
                                    // For a partial selection, the whole line is drawn highlighted
                                    // into the scratch bitmap. Only the slice between the measured
                                    // prefix and the selection end is then copied onto the line.
                                    r1 = new Rectangle(0, 0, r.Width, r.Height);
                                    gr.FillRectangle(selectionBackBrush, r1);
                                    gr.DrawString(s, this.Font, selectionCharBrush, r1);

                                    if (selFirstPos - off < srepl.Length)
                                        this.ss = srepl.Substring(0, (int)(selFirstPos - off));
                                    else this.ss = "";
                                    prefSize = shadow.MeasureString(ss, this.Font);
                                    if (selLastPos - selFirstPos + (selFirstPos - off) < srepl.Length)
                                        s = srepl.Substring((int)(selFirstPos - off), (int)(selLastPos - selFirstPos));
                                    else s = "";
                                    sizeS = shadow.MeasureString(s, this.Font);

                                    int r1width = (int)sizeS.Width;
                                    const int correctRect = 0;
                                    int shiftRect = 0;
                                    // When the selection runs to the line end, the slice width is
                                    // the full line width minus the prefix width, plus one
                                    // character. Otherwise it is the width of the selected
                                    // substring.
                                    if (selLastPos == endOfLine) {
                                        r1width = (int)size.Width - (int)prefSize.Width + charSize.Width;
                                    }
                                    else if (selFirstPos != off) {
                                        shiftRect = -1;
                                        r1width = r1width - 3;
                                    }
                                    r1 = new Rectangle((int)prefSize.Width + shiftRect, 0, r1width + correctRect, r.Height);

                                    // The slice is copied at the prefix width. The highlighted
                                    // characters therefore line up with the unselected text drawn
                                    // underneath.
                                    shadow.DrawImage(bm, r.X + (int)prefSize.Width + shiftRect, r.Y, r1, GraphicsUnit.Pixel);
                                }
                            }
                        }
                    }
                }
                // DrawStrings disposes shadowGraph, which is recreated on each OnPaint.
                shadow.Dispose();
                bm.Dispose();
                gr.Dispose();
            }
            catch (Exception e) {
                // Any drawing failure is rethrown wrapped in DrawHexViewException, with the
                // original exception kept as the inner exception.
                throw new DrawHexViewException("Error during drawing of control", e);
            }
        }

        /// <summary>
        /// Exchange LastSelectedByte and FirstSelectedByte, if LastSelectedByte&lt;FitstSelectedByte
        /// </summary>
        protected void CheckSelectionIndexes() {
            if (firstSelectedByte > lastSelectedByte) {
                long k = firstSelectedByte;
                firstSelectedByte = lastSelectedByte;
                lastSelectedByte = k;
            }
        }

        /// <summary>
        /// Controls vertical value of ScrollBar
        /// </summary>
        /// <param name="k">Initial value of ScrollBar</param>
        protected void ControlVerticalValue(ref int k) {
            if (k < VScrollBar.Minimum) {
                k = VScrollBar.Minimum;
            }
            // The largest allowed value is Maximum - visibleLinesCount, never below 0. The last
            // page therefore stays filled with lines.
            if (k > VScrollBar.Maximum - visibleLinesCount) {
                k = Math.Max(VScrollBar.Maximum - visibleLinesCount, 0);
            }

        }

        /// <summary>
        /// Controls horizontal value of ScrollBar
        /// </summary>
        /// <param name="k">Initial value of ScrollBar</param>
        protected void ControlHorizontalValue(ref int k) {
            if (k < HScrollBar.Minimum) {
                k = HScrollBar.Minimum;
            }

            // A WinForms scrollbar can only reach Maximum - LargeChange + 1 through user
            // interaction. Values are clamped to that same limit.
            if (k > HScrollBar.Maximum - HScrollBar.LargeChange + 1)
            {
                k = HScrollBar.Maximum - HScrollBar.LargeChange + 1;
            }
        }
		#endregion


		#region Inited in OnResize

        /// <summary>
        /// Counting important parameters
        /// </summary>
        /// <see cref="charSize"/> 
        /// <see cref="visibleSize"/> 
        /// <see cref="visibleCharsInLine"/> 
        /// <see cref="charsInLine"/> 
        /// <see cref="bytesInLine"/> 
        /// <see cref="visibleLinesCount"/> 
        /// <see cref="linesCount"/>
        public virtual void CountingParameters() {
            CountingCharSize();
            SetVisibleSize();

            visibleCharsInLine = this.VisibleRectangle().Width / charSize.Width;
            charsInLine = visibleCharsInLine;

            bytesInLine = charsInLine;
            // In the Unicode view each visible character takes two bytes, so a line covers twice
            // as many bytes as it shows characters.
            if (CurrentEncoding is UnicodeEncoding) bytesInLine *= 2;

            visibleLinesCount = this.VisibleRectangle().Height / charSize.Height;


            // bytesInLine can be 0 when the control is narrower than one character. linesCount is
            // then left as it was, to avoid dividing by zero.
            if (bytesInLine > 0) {
                // This is a ceiling division. For example, Length 1050 with 100 bytes per line
                // gives 10 full lines plus 1 partial line, so 11.
                linesCount = (int)(this.Length / bytesInLine);
                if ((this.Length % bytesInLine) != 0) {
                    linesCount++;
                }
            }
        }

        /// <summary>
        /// Counting charSize
        /// </summary>
        /// <see cref="charSize"/>
        protected virtual void CountingCharSize() {
            Graphics gr = Graphics.FromHwnd(this.Handle);
            String s = "iopas";
            SizeF sz = gr.MeasureString(s, this.Font);
            charSize.Height = (int)sz.Height;
            // The width is averaged over five measured characters. The constructor sets a
            // monospace font, so every character has this width.
            charSize.Width = (int)sz.Width / 5;
        }

        /// <summary>
        /// Returns the visible rectangle of the source stream (visible for user) in the control
        /// </summary>
        /// <returns>visible rectangle of the source stream</returns>
        protected virtual Rectangle VisibleRectangle() {
            Point p = new Point(leftMargin, topMargin);
            Rectangle r = new Rectangle(p, visibleSize);


            return r;
        }

        /// <summary>
        /// Counting visibleSize
        /// </summary>
        /// <see cref="visibleSize"/>
        protected virtual void SetVisibleSize() {
            visibleSize = new Size();
            visibleSize.Height = this.ClientSize.Height - (topMargin+bottomMargin);
            visibleSize.Width = this.ClientSize.Width - (leftMargin+rightMargin);
        }

        /// <summary>
        /// Change window of files for drawing. Used when case of drawing part of the line. <seealso cref="bytesInLine"/>
        /// </summary>
        protected virtual void ChangeDrawWindow() {
            int k = VScrollBar.Value;
            ControlVerticalValue(ref k);
            VScrollBar.Value = k;

            // The last visible line is capped at linesCount, and the first is taken back from it.
            // Near the end the window stays full instead of showing empty rows. For example, 11
            // lines, 5 visible and a scroll value of 8 give lines 6..11.
            lastVisibleLine = Math.Min(VScrollBar.Value + visibleLinesCount, linesCount);
            firstVisibleLine = lastVisibleLine - visibleLinesCount;
            if (firstVisibleLine < 0) firstVisibleLine = 0;

            firstVisibleByte = bytesInLine * firstVisibleLine;


            // lastVisibleByte is an inclusive index. It is capped at Length - 1 so that
            // BuildBuffer never reads past the stream.
            lastVisibleByte = Math.Min(firstVisibleByte + visibleLinesCount * bytesInLine, this.Length - 1);

            // The buffer must be reloaded after every window change. The indexer and
            // DataToString(int,int) address it relative to firstVisibleByte.
            BuildBuffer();
        }

        /// <summary>
        /// Sets scroll bars parameters
        /// </summary>
        protected virtual void BuildScrolls() {
            BuildVerticalScrollBar();
            BuildHorizontalScrollBar();
        }

        /// <summary>
        /// Sets parameters of verical scroll bar (VScrollBar)
        /// </summary>
        protected virtual void BuildVerticalScrollBar() {
            VScrollBar.Maximum = linesCount;
            VScrollBar.SmallChange = 1;
            VScrollBar.LargeChange = visibleLinesCount;
            VScrollBar.Minimum = 0;
            VScrollBar.Visible = scrollsVisible;
        }

        /// <summary>
        /// Sets parameters of horizontal scroll bar (HScrollBar)
        /// </summary>
        protected virtual void BuildHorizontalScrollBar() {
            int _value = visibleCharsInLine;
            if (_value > 0)
                HScrollBar.Maximum = charsInLine;
            else
                HScrollBar.Maximum = 0;
            HScrollBar.SmallChange = 1;

            if (visibleCharsInLine < -1) visibleCharsInLine = -1;
            HScrollBar.LargeChange = visibleCharsInLine;
            HScrollBar.Minimum = 0;

            if (visibleCharsInLine >= charsInLine) {
                HScrollBar.Visible = false;
                return;
            }

            HScrollBar.Visible = scrollsVisible;

            _value = HScrollBar.Value;
            ControlHorizontalValue(ref _value);
            HScrollBar.Value = _value;

        }

        /// <summary>
        /// Builds buffer accorded to current position
        /// </summary>
        protected virtual void BuildBuffer() {
            if (StreamIsOk) {
                // The buffer holds the inclusive range firstVisibleByte..lastVisibleByte. Its
                // length is cast to int for Read.
                long l = lastVisibleByte - firstVisibleByte + 1;
                this.stream.Seek(firstVisibleByte, SeekOrigin.Begin);
                buffer = new byte[l];
                this.stream.Read(buffer, 0, (int)l);
            }
        }
		#endregion


		#region Searching

        /// <summary>
        /// Searches substring of the stream
        /// </summary>
        protected void Search() {
            try {
                searchResult = -1;
                bool stop = false;    // Flag, that have benn searching process been broken

                if (!StreamIsOk) {
                    searchResult = -1;
                    return;
                }
                // An empty pattern is treated as found at the current position, without reading
                // the stream.
                if ((searchString.Length == 0) || (searchBytesLength == 0)) { // Nothing to search
                    searchResult = searchPosition;
                    return;
                }

                long res = -1;

                if (searchDirection == SearchDirection.Forward) {
                    bool b = true;
                    while (b) {
                        // The loop stops once the position passes the last byte. res then stays
                        // -1.
                        if (searchPosition > this.Length - 1) break;

                        long i = searchPosition;
                        long j = i + searchbufferlength;
                        if (j > this.Length) {
                            j = this.Length;
                            b = false;
                        }
                        this.stream.Seek(i, SeekOrigin.Begin);
                        this.stream.Read(searchBuffer, 0, (int)(j - i));

                        StringBuilder s = new StringBuilder((int)(j - i));
                        s.Append(encoding.GetChars(searchBuffer, 0, (int)(j - i)));

                        string ss = s.ToString();
                        if (MatchCase) {
                            res = ss.IndexOf(searchString);
                        }
                        else {
                            res = ss.ToLower().IndexOf(searchString.ToLower());
                        }

                        if (res != -1) {
                            // Turns the character index of the match into a byte offset. The ratio
                            // uses integer division of bytes per searched character. For example,
                            // "ab" in Unicode is 4 bytes and 2 chars, so the ratio is 2 and char
                            // index 7 maps to byte i + 14. With a one-byte encoding the ratio is 1
                            // and the index is used as is.
                            res = i + res * (searchBytesLength / searchString.Length);
                            break;
                        }


                        // A match can straddle the end of this chunk, so a second read covers
                        // searchBytesLength bytes on each side of the boundary. With the default
                        // 10000-byte buffer and a 6-byte pattern, the chunk 0..9999 is followed by
                        // a read of bytes 9994..10005.
                        if (j < this.Length) {    // Due to large buffer part of string can be in 2 buffers
                            long i1 = j - searchBytesLength;
                            long j1 = j + searchBytesLength;
                            if (j1 > this.Length)
                                j1 = this.Length;

                            byte[] searchBuffer1 = new byte[j1 - i1];
                            this.stream.Seek(i1, SeekOrigin.Begin);
                            this.stream.Read(searchBuffer1, 0, (int)(j1 - i1));

                            s = new StringBuilder((int)(j1 - i1));
                            s.Append(encoding.GetChars(searchBuffer1, 0, (int)(j1 - i1)));
                            ss = s.ToString();

                            if (MatchCase) {
                                res = ss.IndexOf(searchString);
                            }
                            else {
                                res = ss.ToLower().IndexOf(searchString.ToLower());
                            }

                            if (res != -1) {
                                // The offset is based on i1, the start of the boundary window, not
                                // on i. That way the found index maps back to the real stream
                                // position.
                                res = i1 + res * (searchBytesLength / searchString.Length);
                                break;
                            }
                        }
                        // The position moves a full buffer each step. Straddling matches are
                        // handled by the boundary reread above.
                        searchPosition += searchbufferlength;
                    }
                }
                else if (searchDirection == SearchDirection.Backward) {
                    bool b = true;
                    while (b) {
                        if (searchPosition < 0) {
                            break;
                        }

                        long i = searchPosition;
                        long j = i - searchbufferlength;
                        if (j < 0) {
                            j = 0;
                            b = false;
                        }
                        this.stream.Seek(j, SeekOrigin.Begin);
                        // The read length is capped at the buffer size. Near the start of the
                        // stream, i - j + 1 can be shorter, for example 301 bytes when
                        // searchPosition is 300.
                        long k = Math.Min(i - j + 1, searchbufferlength);
                        this.stream.Read(searchBuffer, 0, (int)k);

                        StringBuilder s = new StringBuilder((int)k);
                        s.Append(encoding.GetChars(searchBuffer, 0, (int)k));
                        string ss = s.ToString();
                        if (MatchCase) {
                            res = ss.LastIndexOf(searchString);
                        }
                        else {
                            res = ss.ToLower().LastIndexOf(searchString.ToLower());
                        }

                        if (res != -1) {
                            // In the backward branch the chunk starts at j, the lower bound. So
                            // the match offset is added to j rather than to searchPosition.
                            res = j + res * (searchBytesLength / searchString.Length);
                            break;
                        }

                        // This rereads the region around the lower boundary j, so a pattern split
                        // between this chunk and the previous one is still found.
                        if (j > 0) {    // Due to large buffer part of string can be in 2 buffers
                            long i1 = j - searchBytesLength;
                            long j1 = j + searchBytesLength;
                            if (i1 < 0) i1 = 0;

                            byte[] searchBuffer1 = new byte[j1 - i1];
                            this.stream.Seek(i1, SeekOrigin.Begin);
                            this.stream.Read(searchBuffer1, 0, (int)(j1 - i1));

                            s = new StringBuilder((int)(j1 - i1));
                            s.Append(encoding.GetChars(searchBuffer1, 0, (int)(j1 - i1)));
                            ss = s.ToString();

                            if (MatchCase) {
                                res = ss.LastIndexOf(searchString);
                            }
                            else {
                                res = ss.ToLower().LastIndexOf(searchString.ToLower());
                            }

                            if (res != -1) {
                                res = i1 + res * (searchBytesLength / searchString.Length);
                                break;
                            }
                        }
                        searchPosition -= searchbufferlength;
                    }
                }

                if (!stop) {
                    if (res == -1) {
                        if (searchDirection == SearchDirection.Forward) {
                            // With no hit, the position is parked at the stream end (forward) or
                            // the start (backward). A repeated search then finds nothing further.
                            searchPosition = Length;
                        }
                        else {
                            searchPosition = 0;
                        }
                    }
                    else {
                        if (searchDirection == SearchDirection.Forward) {
                            // After a hit, the position moves past the match (forward) or before
                            // it, with a floor of 0 (backward), so the next search does not find
                            // the same hit again.
                            searchPosition = res + searchBytesLength;
                        }
                        else {
                            searchPosition = res - searchBytesLength;
                            if (searchPosition < 0) {
                                searchPosition = 0;
                            }
                        }
                    }
                }
                searchResult = res;
            }
            catch (ThreadAbortException e) {
                e.ToString();
            }
            finally {
                // A final progress event is always raised, even after an abort. Its Continue value
                // is false and is not read afterwards.
                if (this.SearchProcess != null) {
                    bool Continue = false;
                    float proc = ((float)searchPosition) / ((float)this.Length);
                    if (searchDirection == SearchDirection.Backward) proc = ((float)(Length - searchPosition)) / ((float)this.Length);
                    this.SearchProcess(this, Convert.ToInt32(proc * 100), ref Continue);
                }
            }
        }

        /// <summary>
        /// Searches substring of the stream
        /// </summary>
        protected void SearchInSel() {
            try {
                searchResult = -1;
                bool stop = false;
                if (!StreamIsOk) {
                    searchResult = -1;
                    return;
                }
                if ((searchString.Length == 0) || (searchBytesLength == 0)) { // Nothing to search
                    searchResult = searchPosition;
                    return;
                }

                long res = -1;

                if (searchDirection == SearchDirection.Forward) {
                    // A forward search in the selection never starts before the selection. A
                    // backward search never starts after the end of the selection.
                    if (searchPosition < firstSelectedByte) {
                        searchPosition = firstSelectedByte;
                    }

                    bool b = true;
                    while (b) {
                        if (searchPosition > lastSelectedByte + 1) break;

                        if (this.SearchProcess != null) {
                            bool Continue = true;
                            // Progress is measured within the selection. For example, a selection
                            // of 100..199 with the position at 150 reports 50 percent.
                            this.SearchProcess(this, Convert.ToInt32((((float)(searchPosition - firstSelectedByte)) / ((float)(lastSelectedByte + 1 - firstSelectedByte))) * 100), ref Continue);
                            // A handler that sets Continue to false stops the search. The position
                            // is then left as it was.
                            if (!Continue) {
                                stop = true;
                                break;
                            }
                        }

                        long i = searchPosition;
                        long j = i + searchbufferlength;
                        // The window is clipped to the end of the selection, which ends the loop
                        // after this read.
                        if (j > lastSelectedByte + 1) {
                            j = lastSelectedByte + 1;
                            b = false;
                        }
                        this.stream.Seek(i, SeekOrigin.Begin);
                        this.stream.Read(searchBuffer, 0, (int)(j - i));

                        StringBuilder s = new StringBuilder((int)(j - i));
                        s.Append(encoding.GetChars(searchBuffer, 0, (int)(j - i)));

                        string ss = s.ToString();
                        if (MatchCase) {
                            res = ss.IndexOf(searchString);
                        }
                        else {
                            res = ss.ToLower().IndexOf(searchString.ToLower());
                        }

                        if (res != -1) {
                            res = i + res * (searchBytesLength / searchString.Length);
                            break;
                        }


                        if (j < lastSelectedByte + 1) {	// Due to large buffer part of string can be in 2 buffers
                            long i1 = j - searchBytesLength;
                            long j1 = j + searchBytesLength;
                            if (j1 > lastSelectedByte + 1)
                                j1 = lastSelectedByte + 1;

                            byte[] searchBuffer1 = new byte[j1 - i1];
                            this.stream.Seek(i1, SeekOrigin.Begin);
                            this.stream.Read(searchBuffer1, 0, (int)(j1 - i1));

                            s = new StringBuilder((int)(j1 - i1));
                            s.Append(encoding.GetChars(searchBuffer1, 0, (int)(j1 - i1)));
                            ss = s.ToString();

                            if (MatchCase) {
                                res = ss.IndexOf(searchString);
                            }
                            else {
                                res = ss.ToLower().IndexOf(searchString.ToLower());
                            }

                            if (res != -1) {
                                res = i1 + res * (searchBytesLength / searchString.Length);
                                break;
                            }
                        }
                        searchPosition += searchbufferlength;
                    }
                }
                else if (searchDirection == SearchDirection.Backward) {
                    if (searchPosition > lastSelectedByte + 1) {
                        searchPosition = lastSelectedByte + 1;
                    }

                    bool b = true;
                    while (b) {
                        if (searchPosition < firstSelectedByte) {
                            break;
                        }

                        if (this.SearchProcess != null) {
                            bool Continue = true;
                            this.SearchProcess(this, Convert.ToInt32((((float)(lastSelectedByte + 1 - searchPosition)) / ((float)(lastSelectedByte + 1 - firstSelectedByte))) * 100), ref Continue);
                            if (!Continue) {
                                stop = true;
                                break;
                            }
                        }

                        long i = searchPosition;
                        long j = i - searchbufferlength;
                        if (j < firstSelectedByte) {
                            j = firstSelectedByte;
                            b = false;
                        }
                        this.stream.Seek(j, SeekOrigin.Begin);
                        long k = Math.Min(i - j + 1, searchbufferlength);
                        this.stream.Read(searchBuffer, 0, (int)k);

                        StringBuilder s = new StringBuilder((int)k);
                        s.Append(encoding.GetChars(searchBuffer, 0, (int)k));
                        string ss = s.ToString();
                        if (MatchCase) {
                            res = ss.LastIndexOf(searchString);
                        }
                        else {
                            res = ss.ToLower().LastIndexOf(searchString.ToLower());
                        }

                        if (res != -1) {
                            res = j + res * (searchBytesLength / searchString.Length);
                            break;
                        }

                        if (j > 0) {    // Due to large buffer part of string can be in 2 buffers
                            long i1 = j - searchBytesLength;
                            long j1 = j + searchBytesLength;
                            if (i1 < firstSelectedByte) i1 = firstSelectedByte;

                            byte[] searchBuffer1 = new byte[j1 - i1];
                            this.stream.Seek(i1, SeekOrigin.Begin);
                            this.stream.Read(searchBuffer1, 0, (int)(j1 - i1));

                            s = new StringBuilder((int)(j1 - i1));
                            s.Append(encoding.GetChars(searchBuffer1, 0, (int)(j1 - i1)));
                            ss = s.ToString();

                            if (MatchCase) {
                                res = ss.LastIndexOf(searchString);
                            }
                            else {
                                res = ss.ToLower().LastIndexOf(searchString.ToLower());
                            }

                            if (res != -1) {
                                res = i1 + res * (searchBytesLength / searchString.Length);
                                break;
                            }
                        }
                        searchPosition -= searchbufferlength;
                    }
                }
                if (!stop) {
                    if (res == -1) {
                        if (searchDirection == SearchDirection.Forward) {
                            // With no hit in the selection, the position is parked at the
                            // selection edge in the search direction.
                            searchPosition = lastSelectedByte + 1;
                        }
                        else {
                            searchPosition = firstSelectedByte;
                        }
                    }
                    else {
                        if (searchDirection == SearchDirection.Forward) {
                            searchPosition = res + searchBytesLength;
                        }
                        else {
                            searchPosition = res - searchBytesLength;
                            if (searchPosition < 0) {
                                searchPosition = 0;
                            }
                        }
                    }
                }
                searchResult = res;
            }
            catch (ThreadAbortException e) {
                e.ToString();
            }
            finally {
                if (this.SearchProcess != null) {
                    bool Continue = false;
                    float proc = (((float)(searchPosition - firstSelectedByte)) / ((float)(lastSelectedByte + 1 - firstSelectedByte)));
                    if (searchDirection == SearchDirection.Backward) proc = (((float)(lastSelectedByte + 1 - searchPosition)) / ((float)(lastSelectedByte + 1 - firstSelectedByte)));
                    this.SearchProcess(this, Convert.ToInt32(proc * 100), ref Continue);
                }
            }
        }

        #endregion


        #region Public Selection

        /// <summary>
        /// Selects text and moves it to visible.
        /// If size of text selected in a large stream big, algoritm maybe slow, because of call of ChangeDrawWindow.
        /// </summary>
        /// <param name="first">First byte of selection</param>
        /// <param name="last">Last byte of selection</param>
        public void SelectText(long first, long last) {
            // The view scrolls only when the first selected line lies strictly between 0 and
            // linesCount. Otherwise the scroll position is kept.
            if (first / this.bytesInLine < this.linesCount && first / this.bytesInLine > 0)
                VScrollBar.Value = (int)(first / this.bytesInLine);

            firstSelectedByte = first;
            lastSelectedByte = last;


            ChangeDrawWindow();
            this.Refresh();
        }

        /// <summary>
        /// Move search position to the begin of the stream
        /// </summary> 
        public void MoveSearchPositionToBegin() {
            if (StreamIsOk) searchPosition = 0;
        }

        /// <summary>
        /// Move search position to the end of the stream
        /// </summary> 
        public void MoveSearchPositionToEnd() {
            if (StreamIsOk) this.searchPosition = this.Length - 1;
        }
        #endregion


        #region Properties

        /// <summary>
        /// Vertical ScrollBar in the control
        /// </summary>
        protected VScrollBar VScrollBar;

        /// <summary>
        /// Horizontal ScrollBar in the control
        /// </summary>
        protected HScrollBar HScrollBar;


        /// <summary>
        /// Maximum number of bytes that can be searched in one search process
        /// </summary>
        protected const int maxBufferSize = 11000;

        /// <summary>
        /// Divider of the mouse wheel delta
        /// </summary>
        private const int mouseWheelStepDivider = 50;

        /// <summary>
        /// Length of the search buffer. Large chunks are read faster,
        /// so the bigger buffer the less searching time.
        /// <seealso cref="maxBufferSize"/>
        /// </summary>
        protected int searchbufferlength = 10000;

        /// <summary>
        /// Direction of current searching process
        /// </summary>
        protected SearchDirection searchDirection = SearchDirection.Forward; // current search direction
        
        /// <summary>
        /// Whether search is case sensitive or not
        /// </summary>
        public bool MatchCase = false; // Whether search is case sensitive or not

        /// <summary>
        /// Position of current searching process
        /// </summary>
        protected long searchPosition = 0; // Position in the text (index of byte) of the searching process
        
        /// <summary>
        /// String to search
        /// </summary>
        protected string searchString = ""; // String converted from searching array of bytes
        
        /// <summary>
        /// If true - we find only that text, that is in selection
        /// </summary>
        public bool SearchInSelection = false; // If true - we find only that text, that is in selection

		/// <summary>
		/// Find words, not fragment of all words "5432S44m5" where "m"
		/// </summary>
		public bool matchWholeWord = false;

        /// <summary>
        /// First selected symbol, -1 if there is no selection
        /// </summary>
        protected long firstSelectedByte = -1;
        
        /// <summary>
        /// Last selected symbol, -1 if there is no selection
        /// </summary>
        protected long lastSelectedByte = -1;
        
        /// <summary>
        /// Flag that mouse selection is in progress.
        /// </summary>
        protected bool isNowSelect = false;
        
        /// <summary>
        /// Flag to detest that context menu is active (true)
        /// </summary>
        protected bool isContextMenuActive = true;
        
        /// <summary>
        /// Flag to mark that scrolls are visible (true)
        /// </summary>
        protected bool scrollsVisible = true;

        /// <summary>
        /// Size of one character drawn on the control
        /// </summary>
        protected Size charSize,
						visibleSize;

        /// <summary>
        /// Length of byte sequence to be searched (2 for Unicode)
        /// </summary>
        protected int searchBytesLength; // Length of byte sequence to be searched (2 for Unicode)
        
        /// <summary>
        /// Encoding currently in use
        /// </summary>
        protected Encoding encoding;			// Encoding currently in use
        
        /// <summary>
        /// Buffer for searching
        /// </summary>
        protected byte[] searchBuffer;       // Buffer for searching
        
        /// <summary>
        /// Margins
        /// </summary>
        protected int leftMargin = 0,
                    rightMargin = 0,
                    topMargin = 0,
                    bottomMargin = 0;
        
        /// <summary>
        /// String drawn on the PaintEventArgs.Graphics
        /// </summary>
        private string s;
        
        /// <summary>
        /// String for "Drawing selected text"
        /// </summary>
        private string ss;
        
        /// <summary>
        /// Replaced string for converting spaces to '_'
        /// </summary>
        private string srepl;

        /// <summary>
        /// Graphics for drawing of selected text
        /// </summary>
        private Graphics gr;

        /// <summary>
        /// Bitmap for drawing of selected text
        /// </summary>
        private Bitmap bm;

        /// <summary>
        /// Number of lines visible on control
        /// </summary>
        protected int visibleLinesCount;
        
        /// <summary>
        /// Number of lines
        /// </summary>
        protected int linesCount;
        
        /// <summary>
        /// Number of bytes per line
        /// </summary>
        protected int bytesInLine;
        
        /// <summary>
        /// Number of chars per line
        /// </summary>
        protected int charsInLine;
        
        /// <summary>
        /// Number of chars, visible at line
        /// </summary>
        protected int visibleCharsInLine;

        /// <summary>
        /// Number of first visible byte of text
        /// </summary>
        protected long firstVisibleByte;
        
        /// <summary>
        /// Number of last visible byte of text
        /// </summary>
        protected long lastVisibleByte;
        
        /// <summary>
        /// Number of first visible line
        /// </summary>
        protected long firstVisibleLine;
        
        /// <summary>
        /// Number of last visible line
        /// </summary>
        protected long lastVisibleLine;
        
        /// <summary>
        /// Result of latest search
        /// </summary>
        protected long searchResult;
		
		private String searchText=String.Empty;
		private int searchIndex=-1;
		
		/// <summary>
		/// Contains the indexes found.
		/// </summary>
		protected Hashtable table = new Hashtable();

		/// <summary>
		/// If true, serch is in up direction.
		/// </summary>
		private bool searchUp=false;
		private bool firstSearch=true;
		private int beginSearchIndex = -1;
		/// <summary>
		/// Contains array with index of found text
		/// </summary>
		private int[] indexs;

		/// <summary>
		/// Type of the search
		/// </summary>
		private TypeSearch typeSearch = TypeSearch.None;

		/// <summary>
		/// Contains last Stream for find
		/// </summary>
		private Stream oldStream;

		/// <summary>
		/// If newSearch is true, the next search rebuilds the cached hits
		/// </summary>
		public bool newSearch = false;

        /// <summary>
        /// What search thread should do
        /// </summary>
        protected Thread searchThread;


        /// <summary>
        /// Contains search up value.
        /// If changed we need it to find next or previouse word.
        /// </summary>
		public bool SearchUp {
			set {
				// When the direction flips, the current hit becomes the new cycle start. Otherwise
				// the wrap detection would compare against a hit from the other direction.
				if (!searchUp.Equals(value))
					this.beginSearchIndex = this.searchIndex;
				searchUp = value;
			}
			get {
				return searchUp;
			}
		}

		/// <summary>
		/// Set/Get TypeSerch property
		/// </summary>
		/// <see cref="TypeSearch"/>
		public TypeSearch TypeSearch {
			set { typeSearch = value; }
			get { return typeSearch; }
		}

		/// <summary>
		/// Set/Get matchWholeWord property
		/// </summary>
		public bool MatchWholeWord {
			set { matchWholeWord = value; }
			get { return matchWholeWord; }
		}

        /// <summary>
        /// Direction of current search process
        /// </summary>
        public SearchDirection Direction {
            get { return searchDirection; }
            set {
                if (searchDirection != value) {
                    searchDirection = value;
                    if (searchDirection == SearchDirection.Backward) {
                        // A direction change shifts the search position 2 bytes back or forward,
                        // clamped to 0..Length.
                        searchPosition -= 2;
                        if (searchPosition < 0) searchPosition = 0;
                    }
                    else {
                        searchPosition += 2;
                        if (searchPosition > Length) searchPosition = Length;
                    }
                }
            }
        }
        
        /// <summary>
        /// Position of current searching process
        /// </summary>
        public long SearchPosition {
            get { return searchPosition; }
            set {
                if (!StreamIsOk) {
                    searchPosition = 0;
                    return;
                }
                // The value is cast to int before being clamped to 0..Length - 1.
                searchPosition = (int)value;
                if (searchPosition < 0) searchPosition = 0;
                if (searchPosition > Length - 1) searchPosition = Length - 1;
            }
        }

        /// <summary>
        /// Result of the latest search
        /// </summary>
        public long SearchResult {
            get { return searchResult; }
        }

        /// <summary>
        /// Stream for searching
        /// </summary>
		public virtual Stream Stream {
			set {
				// The stream is cleared first so that StreamIsOk is false if the new value is
				// rejected. Null clears the view. A non-null stream that cannot read or seek
				// throws.
				stream = null;	// To prevent using of "old" stream
				if ((value != null) && value.CanRead && value.CanSeek) { 
					if(binaryMenuItem!=null) {
						UncheckAllEncodingMenuItems();
						binaryMenuItem.Checked = true;
					}
					// A new stream always opens in the binary view, with the menu state matched to
					// it.
					CurrentEncoding = null;

					stream = value;	// Get new stream
					this.newSearch = true;
					searchPosition = 0;
					firstSelectedByte = lastSelectedByte = -1;
					// The scroll position is reset before OnResize recomputes the layout, so the
					// window starts at the first line.
					VScrollBar.Value = 0;

					this.OnResize(null);
				}
				else {
					if (value!=null) {
						throw new StreamControlException();
					}
				}
			}
			get {
				return stream;
			}
		}

		/// <summary>
        /// True if stream exists
        /// </summary>
        public bool StreamIsOk
        {
            get{ return ((stream != null) && stream.CanRead &&  stream.CanSeek); }
        }

		/// <summary>
		/// Selects text and moves it to visible.
		/// If size of text selected in a large stream big, algoritm maybe slow, because of call of ChangeDrawWindow.
		/// </summary>
		/// <param name="first">First byte of selection</param>
		/// <param name="last">Last byte of selection</param>
		public void SelectBytes(int first,int last) {
			SelectText(ConvertNByteTONSymbol(first), ConvertNByteTONSymbol(last));
		}


		private long ByteCountInChar {
			get {
				long charCount = 1;
				if(currentEncoding!=null) {
					// This is the average bytes per character over the visible buffer. For
					// example, 200 bytes decoding to 100 chars gives 2. In the binary view it is
					// always 1.
					int count = currentEncoding.GetCharCount(this.buffer);
					if(count > 0) {
						charCount = this.buffer.Length/count;
					}
				}
				return charCount;
			}
		}

		/// <summary>
		/// Covert NSymbol to NByte.
		/// </summary>
		/// <remarks>When the buffer is empty, the function returns 0.</remarks>
		/// <param name="NSymbol">Point Symbol</param>
		/// <returns>An index of start symbol byte</returns>
		private long ConvertNSymbolTONByte(long NSymbol) {
			if (buffer.Length == 0)
				return 0;
			// An empty buffer yields 0 rather than calling into the encoding.
			return (NSymbol * ByteCountInChar);
		}

		/// <summary>
		/// Convert NByte to NSymbol
		/// </summary>
		/// <remarks>When the buffer is empty, the function returns 0.</remarks>
		/// <param name="NByte">Point Byte</param>
		/// <returns>An index of symbol where place the byte point</returns>
		private long ConvertNByteTONSymbol(long NByte) {
			if (buffer.Length == 0)
				return 0;
			return (NByte / ByteCountInChar);
		}

        /// <summary>
        /// Number of the first selected byte, -1 if there is no selection.
        /// </summary>
		public virtual long FirstSelectedNumberByte {
			get {
				if (firstSelectedByte == -1)
					return firstSelectedByte;
				return ConvertNSymbolTONByte(firstSelectedByte);
			}
		}


        /// <summary>
        /// Number of the last selected byte, -1 if there is no selection.
        /// </summary>
		public virtual long LastSelectedNumberByte {
			get { 
				if (lastSelectedByte == -1)
					return lastSelectedByte;
				// The last byte is the end of the last selected symbol. For example, symbol 10 at
				// 2 bytes per char is byte 20, so the last byte is 21.
				return ConvertNSymbolTONByte(lastSelectedByte)+ByteCountInChar-1;
			}
		}

		/// <summary>
		/// First selected byte.
		/// It is normalized, so Math.Min(FirstSelectedByte,LastSelectedByte) = FirstSelectedByte ALWAYS!
		/// </summary>
		public virtual long FirstSelectedByte {
			get {
				if (firstSelectedByte > lastSelectedByte)
				{
					long k = firstSelectedByte;
					firstSelectedByte = lastSelectedByte;
					lastSelectedByte = k;
				}
				return firstSelectedByte;
			}
			set { firstSelectedByte = value; }
		}


		/// <summary>
		/// Last selected byte.
		/// It is normalized, so Math.Min(FirstSelectedByte,LastSelectedByte) = FirstSelectedByte ALWAYS!
		/// </summary>
		public virtual long LastSelectedByte {
			get { 
				if (firstSelectedByte > lastSelectedByte)
				{
					long k = firstSelectedByte;
					firstSelectedByte = lastSelectedByte;
					lastSelectedByte = k;
				}
				return lastSelectedByte; }
			set { lastSelectedByte = value;	}
		}

		#region Protected
        /// <summary>
        /// Length of stream
        /// </summary>
        public long Length				// Length of stream
        {
            get{ return stream.Length; }
        }
        
        /// <summary>
        /// Stream
        /// </summary>
        protected Stream stream;

        /// <summary>
        /// Buffer
        /// </summary>
        protected byte[] buffer;		// Buffer with characters, converted from input "Stream"
		
		/// <summary>
		/// Array index operator.
		/// </summary>
		/// <param name="i">Index</param>
		/// <returns>Index of i-th byte in 'buffer'</returns>
		public int this[long i]
		{
			// This maps a stream offset to an index in buffer. It is only valid for offsets inside
			// the visible window.
			get { return (int)(i - firstVisibleByte); }
		}

		#endregion
		#endregion


		#region Properties.Color
		/// <summary>
		/// Get or set the color of the characters.
		/// </summary>
		public Color CharColor 
		{
			get { return charColor; }
			set
			{
				if (charColor != value)
				{
					charColor = value;
					// A new brush is made on each change. The old one is replaced, not disposed.
					charBrush = new SolidBrush(value);
					Refresh();
				}
			}
		}

        /// <summary>
        /// Get or set the back color of the control.
        /// </summary>
        public Color BackColor 
		{
			get { return backColor; }
			set 
			{
				if (backColor != value)
				{
					backColor = value;
					backBrush = new SolidBrush(value);
					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets selection character color
		/// </summary>
		public Color SelectionCharColor 
		{
			get { return selectionCharColor; }
			set 
			{
				if (selectionCharColor != value)
				{
					selectionCharColor = value;
					selectionCharBrush = new SolidBrush(value);
					Refresh();
				}
			}
		}


		/// <summary>
		/// Gets or sets selection back color
		/// </summary>
		public Color SelectionBackColor 
		{
			get { return selectionBackColor; }
			set 
			{
				if (selectionBackColor != value)
				{
					selectionBackColor = value;
					selectionBackBrush = new SolidBrush(value);
					Refresh();
				}
			}
		}
		#endregion
    }
}

/*
 * Shows a byte stream as HTML in a hosted browser control and searches it. Setting Stream reads
 * the whole stream into buffer; WriteToBrowser decodes it with the current encoding into content
 * and writes it into a blank page, and changing CurrentEncoding renders the same bytes again.
 * SearchFirst and SearchNext call FindForward or FindBackward, which highlight the hit on the page
 * through an MSHTML text range while a regex over the raw content works out the character offset
 * that is returned. searchPosition, prevsearch, the bookmark and searchResult carry state between
 * calls, so SearchFirst must come before SearchNext.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace RennoVia.Controls
{
	public class WebBrowser : System.Windows.Forms.UserControl, IStreamBase, ISearchable, IPositioner {

		private AxSHDocVw.AxWebBrowser axwb;
		private System.ComponentModel.Container components = null;
		private bool canmove;
		private string content = "";
		private mshtml.HTMLDocumentClass doc;
		private mshtml.IHTMLDocument2 doc2;
		private mshtml.IHTMLBodyElement body;
		private StringBuilder sb;
		private mshtml.IHTMLTxtRange tr;
		private mshtml.IHTMLTxtRange trmain;
		private string bm;
		private Regex r;
		private Regex r2;
		private Match m;
		private Match m2;
		private string prevsearch = "";
		private int searchPosition = 0;
		private Encoding encoding;
		private SearchDirection searchDirection = SearchDirection.Forward;
		private byte[] buffer;
		private Stream stream;
		private int searchResult;
		/// <summary>
		/// Chooses both the regex case option and the findText flag in the Find methods.
		/// </summary>
		public bool MatchCase = false;

		public WebBrowser() {
			InitializeComponent();
			// Bytes are decoded with code page 1251 until CurrentEncoding is set.
			encoding = Encoding.GetEncoding(1251);
			// Navigate waits until this handler sees a status-text change before it returns.
			AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler h =
				new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(this.OnStatusTextChange);
			this.axwb.StatusTextChange += h;
			// Clear loads about:blank and waits, so a document and its body exist for the casts
			// below.
			Clear();
			doc = (mshtml.HTMLDocumentClass)axwb.Document;
			doc2 = (mshtml.IHTMLDocument2) axwb.Document;
			body = (mshtml.IHTMLBodyElement) doc.body;
		}

		/// <summary>
		/// Pumps messages with DoEvents until StatusTextChange sets canmove, so the event can
		/// arrive while the call waits. If navigation throws, the wait flag is released and false
		/// is returned; a successful load resets the search offset to the start.
		/// </summary>
		public bool Navigate (string s) {
			try {
				object Empty = null;
				canmove = false;
				axwb.Navigate(s, ref Empty, ref Empty, ref Empty, ref Empty);
				
				while (!canmove)
					Application.DoEvents();

				searchPosition = 0;
				
			}
			catch (Exception) {
				canmove = true;
				return false;
			}
			return true;
		}

		private void OnStatusTextChange (object sender, AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent e) {
			canmove = true;
		}

		public void Clear () {
			content = "";
			Navigate("about:blank");
		}

		/// <summary>
		/// Clear blanks the page, then the decoded text is written in as markup through doc2. Null
		/// or one-byte input leaves the page blank and content empty.
		/// </summary>
		protected void WriteToBrowser (byte[] bar) {
			Clear();
			content = "";

			if ((bar != null) && (bar.Length > 1)) {
				sb = new StringBuilder(bar.Length);
				sb.Append(encoding.GetChars(bar));
				content = sb.ToString();
				doc2.write(content); 
			}
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WebBrowser));
            this.axwb = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.axwb)).BeginInit();
            this.SuspendLayout();
            // 
            // axwb
            // 
            this.axwb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axwb.Enabled = true;
            this.axwb.Location = new System.Drawing.Point(0, 0);
            this.axwb.Size = new System.Drawing.Size(312, 208);
            this.axwb.TabIndex = 0;
            // 
            // WebBrowser
            // 
            this.Controls.Add(this.axwb);
            this.Name = "WebBrowser";
            this.Size = new System.Drawing.Size(312, 208);
            ((System.ComponentModel.ISupportInitialize)(this.axwb)).EndInit();
            this.ResumeLayout(false);

		}

		public string Content {
			get {
				return content;
			}
		}
		
		/// <summary>
		/// Returns the offset in content of the next occurrence of s that lies outside tag markup,
		/// or -1; empty content or a blank term also give -1.
		/// </summary>
		protected int FindForward (string s) {
			if ((content.Length == 0) || (s.Trim().Length == 0))
				return -1;
			
			// Fetched again on every search so they refer to the page that is loaded now.
			doc = (mshtml.HTMLDocumentClass)axwb.Document;
			doc2 = (mshtml.IHTMLDocument2) axwb.Document;
			body = (mshtml.IHTMLBodyElement) doc.body;
			
			RegexOptions ro = MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
			int searchFlags = MatchCase ? 4 : 0;

			// r finds the target together with the text around it up to the nearest angle
			// brackets, and r2 tests whether that match is a whole tag. For content "<a title=x>x"
			// and s "x", the first r match is "<a title=x>", which r2 matches, so it is skipped;
			// the next is "x" at 11, which is returned and leaves searchPosition at 12.
			r = new Regex("[<>]?[^<>]*(?<target>" + Regex.Escape(s) + ")[^<>]*[<>]?",  ro | RegexOptions.IgnorePatternWhitespace);
			r2 = new Regex("<[^<>]*(?<target>" + Regex.Escape(s) + ")[^<>]*>", ro | RegexOptions.IgnorePatternWhitespace);
			
			// After a failed search the scan starts again from the beginning.
			if (searchResult == -1) searchPosition = 0;
			if (body != null) {
				trmain = body.createTextRange();

				// A new term, or a position of 0, starts a fresh search over the whole body;
				// prevsearch is set to s only once the browser finds the term.
				if ((searchPosition == 0) || (prevsearch != s)) {
					tr = body.createTextRange();
					prevsearch = "";
					searchPosition = 0;
					if ((tr != null) && (tr.findText(s, content.Length, searchFlags))) {
						// The bookmark marks this hit so the next call can resume right after it.
						bm = tr.getBookmark();
						tr.scrollIntoView(true);
						try {
							// A COM exception from selecting is ignored, so the offset is still
							// worked out.
							tr.select();
						} catch (System.Runtime.InteropServices.COMException e) {
							e.ToString();
						}
		
						prevsearch = s;
						// The highlight and the offset are found separately: the regex scans from
						// searchPosition, and each accepted hit moves searchPosition one past its
						// start.
						m = r.Match(content, searchPosition);
						while (m.Success) {
							m2 = r2.Match(m.Groups[0].Value);
							if (! m2.Success) {
								searchPosition = m.Groups["target"].Index+1;
								return (m.Groups["target"].Index);
							}
							m = m.NextMatch();
						}
						
					}
				}
				else {
					// Reaching the end resets the position and reports no further match.
					if (searchPosition >= content.Length-1) {
						searchPosition = 0;
						return -1;
					}
					
					// Moves the range start one term length past the last hit and stretches its
					// end to the end of the body, so findText sees only the rest of the page.
					tr.moveToBookmark(bm);
					tr.moveStart("character", s.Length);		
					tr.setEndPoint("EndToEnd", trmain);
					if ((tr != null) && (tr.findText(s, content.Length, searchFlags))) {
						bm = tr.getBookmark();
						tr.scrollIntoView(true);
						try {
							tr.select();
						} catch (System.Runtime.InteropServices.COMException e) {
							e.ToString();
						}
						m = r.Match(content, searchPosition);
						while (m.Success) {
							m2 = r2.Match(m.Groups[0].Value);
							if (! m2.Success) {
								searchPosition = m.Groups["target"].Index+1;
								return (m.Groups["target"].Index);
							}
							m = m.NextMatch();
						}
					}
				}
			}
			// Every path that finds nothing resets the position and returns -1.
			searchPosition = 0;
			return -1;
		
		}

		/// <summary>
		/// Mirrors FindForward from the end: the regex runs right to left over the first
		/// searchPosition characters, findText gets 0x1 added to its flags, and each hit leaves
		/// searchPosition one before its start. A fresh search begins when the term changes or the
		/// position sits at the last index.
		/// </summary>
		protected int FindBackward (string s) {
			if ((content.Length == 0) || (s.Trim().Length == 0))
				return -1;
			
			doc = (mshtml.HTMLDocumentClass)axwb.Document;
			doc2 = (mshtml.IHTMLDocument2) axwb.Document;
			body = (mshtml.IHTMLBodyElement) doc.body;
			
			RegexOptions ro = MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
			int searchFlags = (MatchCase ? 4 : 0);
			
			r = new Regex("[<>]?[^<>]*(?<target>" + Regex.Escape(s) + ")[^<>]*[<>]?",  
				ro | RegexOptions.IgnorePatternWhitespace | RegexOptions.RightToLeft);
			r2 = new Regex("<[^<>]*(?<target>" + Regex.Escape(s) + ")[^<>]*>", ro | RegexOptions.IgnorePatternWhitespace);
			
			if (searchResult == -1) searchPosition = content.Length-1; 
			if (body != null) {
				trmain = body.createTextRange();

				if ((searchPosition == (content.Length-1)) || (prevsearch != s)) {
					tr = body.createTextRange();
					prevsearch = "";
					searchPosition = content.Length-1;
					if ((tr != null) && (tr.findText(s, content.Length, 0x1 | searchFlags))) {
						bm = tr.getBookmark();
						tr.scrollIntoView(true);
						try {
							tr.select();
						} catch (System.Runtime.InteropServices.COMException e) {
							e.ToString();
						}
						prevsearch = s;
						m = r.Match(content, 0, searchPosition);
						while (m.Success) {
							m2 = r2.Match(m.Groups[0].Value);
							if (! m2.Success) {
								searchPosition = m.Groups["target"].Index-1;
								return (m.Groups["target"].Index);
							}
							m = m.NextMatch();
						}
						
					}
				}
				else {
					if (searchPosition <= 0) {
						searchPosition = content.Length-1;
						return -1;
					}
					
					tr.moveToBookmark(bm);
					// Pulls the end back by the term length to the start of the last hit and
					// stretches the start to the body start, so the reverse find covers only
					// earlier text.
					tr.moveEnd("character", -s.Length);		
					tr.setEndPoint("StartToStart", trmain);
					if ((tr != null) && (tr.findText(s, content.Length, 0x1 | searchFlags))) {
						bm = tr.getBookmark();
						tr.scrollIntoView(true);
						try {
							tr.select();
						} catch (System.Runtime.InteropServices.COMException e) {
							e.ToString();
						}
						
						m = r.Match(content, 0, searchPosition);
						while (m.Success) {
							m2 = r2.Match(m.Groups[0].Value);
							if (! m2.Success) {
								searchPosition = m.Groups["target"].Index-1;
								return (m.Groups["target"].Index);
							}
							m = m.NextMatch();
						}
					}
				}
			}
			// A failed backward search also leaves the position at 0, but since searchResult
			// becomes -1, the next call starts again from the end.
			searchPosition = 0;
			return -1;
		
		}

		/// <summary>
		/// Decodes the term with the control's current encoding and clears prevsearch so the Find
		/// method treats it as a new term; the result is kept in searchResult, which the Find
		/// methods check to restart after a failure.
		/// </summary>
		public int SearchFirst(byte[] whatSearch, Encoding encoding) {
			prevsearch = "";
			string s = this.encoding.GetString(whatSearch);
			if (searchDirection == SearchDirection.Forward) {
				searchResult = FindForward(s);
				
			}
			else {
				searchResult = FindBackward(s);
			}

			return searchResult;
		}

		/// <summary>
		/// Repeats the last term found, in the current direction; prevsearch stays empty until a
		/// search succeeds.
		/// </summary>
		public int SearchNext() {
			if (searchDirection == SearchDirection.Forward) {
				searchResult = FindForward(prevsearch);
			}
			else {
				searchResult = FindBackward(prevsearch);
			}

			return searchResult;
		}
		public void GoTo () {
	
		}
		#region Properties
		/// <summary>
		/// A different encoding renders the loaded bytes again, or blanks the page if none are
		/// loaded.
		/// </summary>
		public Encoding CurrentEncoding {
			set {
				if (encoding != value) {
					encoding = value;
					if (buffer != null)
						WriteToBrowser(buffer);
					else Clear();
				} 
			}
			get {
				return encoding;
			}
		}
	
		/// <summary>
		/// Closes the previous stream, then reads the whole new stream from its start into buffer
		/// and renders it; a null, unreadable or unseekable stream leaves nothing loaded and blanks
		/// the page. The length is cast to int for the read.
		/// </summary>
		public Stream Stream {
			set {
				if (stream != null) stream.Close();
				stream = value;
				if ((value != null) && value.CanRead && value.CanSeek) {
					searchPosition = 0;
					buffer = new byte[stream.Length];
					stream.Seek(0, SeekOrigin.Begin);
					stream.Read(buffer, 0, (int)stream.Length);
					WriteToBrowser(buffer);
				} else {
					stream = null;					
					buffer = null;
					Clear();
				}
			}
			get {
				return stream;
			}
		}

		/// <summary>
		/// Forward hits leave searchPosition one past the hit and backward hits leave it one
		/// before, so a switch shifts it by 2: a forward hit at 10 leaves 11, and switching to
		/// Backward gives 9, as a backward hit at 10 would.
		/// </summary>
		public SearchDirection Direction {
			set {
				if (searchDirection != value) {
					searchDirection = value;
					if (searchDirection == SearchDirection.Backward) {
						searchPosition-=2;
					}
					else searchPosition += 2;
				}
			}
			get {
				return searchDirection;
			}
		}
	
		/// <summary>
		/// Setting truncates the value to int.
		/// </summary>
		public long SearchPosition {
			set {
				searchPosition = (int)value;
			}
			get {
				return searchPosition;
			}
		}
		
		public long SearchResult {
			get {
				return searchResult;
			}
		}
	#endregion
	}
}

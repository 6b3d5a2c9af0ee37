/*
 * Drives a find feature over the workspace node tree, reacting to search events that
 * Common.Manager raises from the search dialog. A new or changed search shows a status dialog
 * while a worker thread walks the tree and collects matching nodes into findFiles. Once that
 * dialog closes, the UI thread joins the worker and steps through the list. Each step selects a
 * node, raises OnSearchText and reads the resulting SearchResult, moving on to further nodes until
 * a result positioned Up or Down is reported or a not-found message ends it. The list cursor,
 * start point and cancel flag are fields shared by the event handlers and the worker thread.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using RennoVia.Controls;
using GALRALIX;
using GALRALIX.GUI.Interfaces;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Database;

using System.Threading;

namespace GALRALIX
{
	public class SearchManager	
	{
        /// <summary>
        /// Nodes that matched during the last collecting pass, in tree-walk order; SearchNext steps
        /// through them.
        /// </summary>
        private NodesCollection findFiles;
		private string fileName = string.Empty;
        /// <summary>
        /// Cursor into findFiles, -1 before the first step, so the first downward step lands on 0
        /// and the first upward step wraps to the last entry.
        /// </summary>
        private int indexFindFile = -1;
        private IDialog searchDialog;
        private IDialog statusDialog;
        /// <summary>
        /// Set while the search dialog is open so ShowDialog does not create a second one;
        /// Manager_SearchClose clears it.
        /// </summary>
        private bool IsSearch = false;
        /// <summary>
        /// True when the region is the current file and the selected value is not a folder;
        /// SearchNext then stays on the selected node instead of stepping through findFiles.
        /// </summary>
        private bool currentFile = false;
        /// <summary>
        /// When true, the next SearchNext call moves to another node; it is cleared after a node's
        /// text is searched and set again when that node gives no Up or Down result.
        /// </summary>
        private bool newFile = true;
        /// <summary>
        /// Forces the next Search call to reset and recollect even when the parameters did not
        /// change.
        /// </summary>
        private bool newSearch = false;
        /// <summary>
        /// Polled by the worker methods between nodes, bytes, blocks and cells so that a cancel
        /// stops the walk early.
        /// </summary>
        private bool cancelSearch = false;
        /// <summary>
        /// Id of the first node visited, or -1; meeting it again while stepping means the search
        /// has wrapped around.
        /// </summary>
        private int fileStart = -1;
        /// <summary>
        /// Search result recorded at the first text search, compared with later results to detect a
        /// full wrap.
        /// </summary>
        private SearchResult pointStart;
        /// <summary>
        /// Worker running GlobalSearch; Search joins it after the status dialog closes.
        /// </summary>
        private Thread thread;
		
		public SearchManager()
		{
			HookToManager();
		}

        /// <summary>
        /// Start find Dialog
        /// </summary>
        public void ShowDialog()
        {            
            // Both dialogs are created fresh for each opening; the status dialog has to exist
            // before any search, because Search shows it.
            if (!IsSearch)
            {
                statusDialog = Manager.GUIFactory.CreateStatusSearchDialog();                
                searchDialog = Manager.GUIFactory.CreateSearchDialog();
                IsSearch = true;
                searchDialog.ShowDialog();
            }			
        }

        /// <summary>
        /// Start the search in a separate thread
        /// </summary>
        public void StatusDialogActivated()
        {
            // The collecting pass runs on its own thread while the modal status dialog is shown;
            // Search joins this thread after that dialog closes, so it must have been started by
            // then.
            thread = new Thread(new ThreadStart(GlobalSearch));
            thread.Start();
        }

        #region EventHandlers
        private void HookToManager()
        {  
			Common.Manager.SearchUpChange += new GuiEventHandler(Manager_SearchUpChange);
			Common.Manager.Search += new GuiEventHandler(Manager_Search); 
            Common.Manager.SearchFinish += new GuiEventHandler(Manager_SearchFinish);                    
			Common.Manager.SearchClose += new GuiEventHandler(Manager_SearchClose);
			Common.Manager.SearchDialogVisible += new VisibleEventHandler(Manager_SearchDialogVisible);
			Common.Manager.SearchCancel += new GuiEventHandler(Manager_SearchCancel);
        }

        /// <summary>
        /// Removal works because delegates built from the same instance method on the same object
        /// compare equal, so these new delegates match the ones added in HookToManager.
        /// </summary>
        private void UnhookFromManager()
        {
			Common.Manager.SearchUpChange -= new GuiEventHandler(Manager_SearchUpChange);
			Common.Manager.Search -= new GuiEventHandler(Manager_Search);
            Common.Manager.SearchFinish -= new GuiEventHandler(Manager_SearchFinish);                    
			Common.Manager.SearchClose -= new GuiEventHandler(Manager_SearchClose);
			Common.Manager.SearchDialogVisible -= new VisibleEventHandler(Manager_SearchDialogVisible);
			Common.Manager.SearchCancel -= new GuiEventHandler(Manager_SearchCancel);
        }

		private void Manager_SearchCancel()
		{
			// newSearch makes the next Search start over; cancelSearch is polled by the worker
			// methods, which then return without finishing.
			newSearch = true;
			cancelSearch = true;
		}

        private void Manager_SearchFinish()
        {            
			// Closing the status dialog lets statusDialog.ShowDialog in Search return, after which
			// Search joins the worker.
			statusDialog.Close();
        }

		private void Manager_Search()
		{
			// Patterns are validated before any work, so a bad wildcard or regex produces a
			// message rather than an exception on the worker thread.
			if (!CheckRegex())
			{
				MessageBox.Show(Common.ResourceManager.GetString("SearchManager.Messages.InputTextIncorrect"));
				return;
			}
			Search();
		}

		private void Manager_SearchUpChange()
		{			
			if (Common.Manager.SelectedNode != null)
			{				
				// After the direction changes, the current node and result become the new start
				// point, so a wrap is measured from where the direction turned.
				fileStart = Common.Manager.SelectedNode.id;
				pointStart = Common.Manager.SearchParameters.SearchResult;
			}
		}

		private void Manager_SearchDialogVisible(bool visible)
		{
			// Ignored when no dialog was created or the dialog has already been closed.
			if (searchDialog != null && IsSearch)
			{
				searchDialog.Visible = visible;
			}
		}

		private void Manager_SearchClose()
		{
			// Lets ShowDialog open a new pair of dialogs.
			IsSearch = false;
		}
        #endregion EventHandlers

        /// <summary>
        /// Search main function
        /// </summary>
        private void Search()
		{						
			// A full reset and recollect happens only when the parameters changed or a reset was
			// requested; otherwise the call just steps to the next match.
			if (Common.Manager.SearchParameters.Changes || newSearch)			
			{
				Common.Manager.OnNewSearch();
				indexFindFile = -1;		
				fileStart = -1;
				pointStart = null;
				newFile = true;
				newSearch = false;
				cancelSearch = false;
				currentFile = false;
				findFiles = new NodesCollection();
                // Blocks until the status dialog closes; on a normal finish that happens through
                // OnSearchFinish and Manager_SearchFinish.
                statusDialog.ShowDialog();                                
				// Waits for the worker so findFiles and currentFile are complete before they are
				// read below.
				thread.Join();		
		
				if (Common.Manager.SelectedNode == null)
				{
					MessageBox.Show(Common.ResourceManager.GetString("SearchManager.Messages.FileNotSelected"));				
					return;
				}

				if (cancelSearch)
				{
					// A cancelled pass leaves findFiles partial, so the next Search must collect
					// again.
					newSearch = true;
					return;
				}

				// In current-file mode the selected node is searched directly, so an empty
				// findFiles is not a failure there.
				if (!currentFile && findFiles.Count == 0)				
				{
					if (Common.Manager.SearchParameters.OnlyFiles)
					{
						MessageBox.Show(Common.ResourceManager.GetString("SearchManager.Messages.FileNotFound"));
					}
					else
					{
						MessageBox.Show(Common.ResourceManager.GetString("SearchManager.Messages.TextNotFound"));                    
					}
					// Without this, the next call would step through the empty list instead of
					// collecting again.
					newSearch = true;                    
					return;
				}              
			}            
			SearchNext();                
        }

        /// <summary>
        /// Next search 
        /// </summary>
        private int SearchNext()
        {   
            // Another node is chosen only when the last one is finished and the region is not the
            // current file; otherwise the same node is searched again for its next occurrence.
            if (newFile && !currentFile)
            {
                if (Common.Manager.SearchParameters.SearchUP)
                {
                    indexFindFile --;
                }
                else
                {
                    indexFindFile ++;
                }

                // Wraparound, e.g. with three entries: stepping down from 2 gives 3, which becomes
                // 0; stepping up from 0 gives -1, which becomes 2.
                if (indexFindFile < 0)
                {
                    indexFindFile = findFiles.Count - 1;
                }

                if (indexFindFile >= findFiles.Count)                    
                {
                    indexFindFile = 0;
                }

                // Reached only when findFiles is empty, since both wraps then leave the index
                // outside the list.
                if (indexFindFile >= findFiles.Count || indexFindFile < 0)
                {   					
                    return -1;
                }
				
                Common.Manager.SelectedNode = findFiles[indexFindFile];				

                // In file-name mode there is no text position to compare, so coming back to the
                // first node is the wrap signal; the node is still selected.
                if (Common.Manager.SearchParameters.OnlyFiles && Common.Manager.SelectedNode.id.Equals(fileStart))
                {                     
                    MessageBox.Show(Common.ResourceManager.GetString("SearchManager.Messages.ReachedStartPoint"));                    
                }

                // The first node visited becomes the start point for wrap detection.
                if (fileStart == -1)
                {
                    fileStart = Common.Manager.SelectedNode.id;		
                }
			}	

            // In file-name mode selecting the node is the whole result; otherwise its text is
            // searched and the next call stays in this node.
            if (!Common.Manager.SearchParameters.OnlyFiles)
			{
                SelectSearchText();
                if (newFile)
                {
                         newFile = false;
                }
            }
            return indexFindFile;
        }

        #region service methods
        /// <summary>
        /// Convert wildcards to regulars expressions 
        /// </summary>
        private string ConvertWildcardsToRegex(string srchCond)
        {            
            // No replacement inserts a character that a later step replaces, so each wildcard is
            // converted once; e.g. "a?c*" becomes "a.?c.*" and "<cat>" becomes "\bcat\b".
            if (srchCond.IndexOf("*") > -1)
            {
                srchCond = srchCond.Replace("*", ".*");
            }

            if (srchCond.IndexOf("?") > -1)
            {            
                srchCond = srchCond.Replace("?", ".?");
            }

            if (srchCond.IndexOf("@") > -1)
            {
                srchCond = srchCond.Replace("@", ".?");
            }

            if (srchCond.IndexOf("[!") > -1)
            {
                srchCond = srchCond.Replace("[!", "[^");
            }

            if (srchCond.IndexOf(">") > -1)
            {
                srchCond = srchCond.Replace(">", "\\b");
            }

            if (srchCond.IndexOf("<") > -1)
            {
                srchCond = srchCond.Replace("<", "\\b");
            }

            if (srchCond.IndexOf("$") > -1)
            {
                // Escaped so a dollar sign in the search text matches literally instead of
                // anchoring the end.
                srchCond = srchCond.Replace("$", "\\$");
            }

            return srchCond;
        }
        #endregion service methods

        #region Select

		private void SelectSearchText()
		{
			// The manager's OnSearchText is raised first; both checks then read
			// SearchParameters.SearchResult.
			Common.Manager.OnSearchText();			
			CheckStartingPoint();			
			CheckTextResult();
		}	

		private void CheckStartingPoint()
		{
			SearchResult currentPoint = Common.Manager.SearchParameters.SearchResult; 
			if (pointStart != null)
			{				
				// Results positioned Up or Down are not checked for a wrap.
				if (currentPoint.SearchPosition.Equals(SearchPosition.Up) || currentPoint.SearchPosition.Equals(SearchPosition.Down))
				{
					return;
				}
                
				// In current-file mode, equal entries 0 and 1 alone mean the start was reached;
				// otherwise the node must also be the start node, as checked next.
				if (currentFile && currentPoint.SearchParameters.Length > 0 
					&& currentPoint.SearchParameters[0].Equals(pointStart.SearchParameters[0])					
					&& currentPoint.SearchParameters[1].Equals(pointStart.SearchParameters[1]))
				{					
					MessageBox.Show(Common.ResourceManager.GetString("SearchManager.Messages.ReachedStartPoint"));
					return;
				}

				if (currentPoint.SearchParameters.Length > 0 
					&& Common.Manager.SelectedNode.id.Equals(fileStart) 
					&& currentPoint.SearchParameters[0].Equals(pointStart.SearchParameters[0])
					&& currentPoint.SearchParameters[1].Equals(pointStart.SearchParameters[1]))
				{
					MessageBox.Show(Common.ResourceManager.GetString("SearchManager.Messages.ReachedStartPoint"));                    					
					return;
				}
			}
			else
			{
				// The first result seen becomes the start point.
				pointStart = currentPoint;
			}
		}
		
		private bool CheckRegex()
		{
			string pattern = string.Empty;
			// Regex objects are built only to see whether construction throws; any exception
			// rejects the input.
			try
			{
				if (Common.Manager.SearchParameters.InFiles)
				{
					new Regex(ConvertWildcardsToRegex(Common.Manager.SearchParameters.FileName), RegexOptions.IgnoreCase);
				}
				if (!Common.Manager.SearchParameters.OnlyFiles)
				{
					// Plain text search has no pattern, so only Wildcards and Regex text is
					// compiled.
					switch (Common.Manager.SearchParameters.TypeSearch)
					{
						case TypeSearch.Wildcards:
							pattern = ConvertWildcardsToRegex(Common.Manager.SearchParameters.SearchText);
							new Regex(pattern);
							break;
						case TypeSearch.Regex:
							new Regex(Common.Manager.SearchParameters.SearchText);
							break;			
					}

				}
			}
			catch
			{                
				return false;
			}			
			return true;
		}

		private void CheckTextResult()
		{
			if (Common.Manager.SearchParameters.SearchResult == null)
			{
				return;
			}
			// In current-file mode there is no other node to move to, so a miss ends here with a
			// message.
			if(currentFile && !Common.Manager.SearchParameters.SearchResult.TextExist)
			{
				MessageBox.Show(Common.ResourceManager.GetString("SearchManager.Messages.TextNotFound"));				
				return;
			}
			if (Common.Manager.SearchParameters.SearchResult.SearchPosition.Equals(SearchPosition.Down)
				|| Common.Manager.SearchParameters.SearchResult.SearchPosition.Equals(SearchPosition.Up))
			{			
				// An Up or Down result ends the chain and shows entries 0 and 1 in the status bar
				// as "first/second".
				Common.Manager.OnStatusBarMessage(Common.Manager.SearchParameters.SearchResult.SearchParameters[0].ToString() 
					+ "/" + Common.Manager.SearchParameters.SearchResult.SearchParameters[1].ToString());
				return;
			}
			// Other regions move on to the next node; the current-file region searches the same
			// node again.
			if (!Common.Manager.SearchParameters.SearchRegion.Equals(SearchRegion.CurrentFile))
			{
				newFile = true;
			}
			// Re-enters Search, which with unchanged parameters calls SearchNext; this recursion
			// repeats until an Up or Down result or a message ends it.
			Search();
		}
        #endregion Select

        #region Search

		/// <summary>
		/// Find in tree all need nodes
		/// </summary>
		private void GlobalSearch()
		{
			// Runs on the worker thread and only fills findFiles and currentFile; the UI thread
			// reads them after Join.
			switch (Common.Manager.SearchParameters.SearchRegion)
			{
				case SearchRegion.CurrentFile:
					if (Common.Manager.SelectedValue != null)
					{
						if (Common.Manager.SelectedValue != null && !Common.Manager.SelectedValue.Type.Equals(GALRALIX.DatabaseModel.DataType.Folder))
						{
							currentFile = true;
						}
						// Only the selected node is checked, not its children.
						CheckNode(Common.Manager.SelectedNode);
					}
					break;
				case SearchRegion.CurrentDevice:
					if (Common.Manager.SelectedNode != null)
					{
						// The device is the selected node's ancestor directly under Root;
						// CheckTree checks its descendants, not the device itself.
						Node node = GetCurrentDevice(Common.Manager.SelectedNode);
						CheckTree(node);
					}
					break;				
				case SearchRegion.WholeWorkspace:		
					NodesCollection nodes = Common.Data.GetNodes();
					// Each top-level node is checked, then its whole subtree.
					foreach (Node root in nodes)
					{                     
						CheckNode(root);
						CheckTree(root);
					}
					break;
			}
			// On cancel OnSearchFinish is not raised, so the status dialog is not closed from
			// here.
			if (!cancelSearch)
			{
				Common.Manager.OnSearchFinish();
			}
		}


		/// <summary>
		/// Recursive function for tree bypass
		/// </summary>
		private void CheckTree(Node node)
		{			
			// Depth-first pre-order: each node is checked before its children, so parents come
			// before their descendants in findFiles.
			foreach(Node n in node.Nodes)
			{				
				CheckNode(n);
				CheckTree(n);
			}
		}

		private void CheckNode(Node node)
		{
			// Nodes directly under Root are never searched.
			if (node.parent.Equals(Common.Data.Root))
			{
				return;
			}

			if (cancelSearch)
			{
				return;
			}

			// Progress shows the node title in quotes and resets the percentage before content is
			// scanned.
			Common.Manager.OnSearchFileChange("\"" + node.Title + "\"");
			Common.Manager.OnSearchStatusChange("0%");
			// The file-name pattern is compiled only when InFiles is on.
            
			if (Common.Manager.SearchParameters.InFiles)
			{                    
				Regex regex = new Regex(ConvertWildcardsToRegex(Common.Manager.SearchParameters.FileName), RegexOptions.IgnoreCase);
				// Match is not anchored, so the pattern may match anywhere in the title; e.g.
				// "txt" matches "notes.txt.bak".
				Match match = regex.Match(node.Title);
				if (!match.Success)
				{
					return;
				}

				if (Common.Manager.SearchParameters.OnlyFiles)
				{
					// In file-name mode a name match is enough and the content is never read.
					findFiles.Add(node);
					return;
				}    
			}			
			
			DataEntity dataEntity = Common.Data.GetDataEntity(node);
			switch (Common.Manager.SearchParameters.TypeData)
			{
				case TypeData.Hex:
					Value hexVal = dataEntity as Value;
					if (hexVal != null && SearchInHex(hexVal))
					{
						findFiles.Add(node);
						return;
					}
					break;
				case TypeData.Text:	
					Value textVal = dataEntity as Value;
					// A matching Value is added, but the grid check below still runs.
					if (textVal != null && SearchInText(textVal))
					{
						findFiles.Add(node);						
					}					
					
					GridValue gridValue = dataEntity as GridValue;
					if (gridValue != null && SearchInGrid(gridValue))
					{
						findFiles.Add(node);						
						return;
					} 
					break;
				case TypeData.Grid:						
					GridValue gridVal = dataEntity as GridValue;
					if (gridVal != null)
					{
						// A grid with a single non-string cell is skipped, since CheckCell would
						// reject that cell anyway.
						if (gridVal.Rows.Count == 1 
							&& gridVal.Columns.Count == 1 
							&& !gridVal.GetValue(0,0).Type.Equals(GALRALIX.DatabaseModel.DataType.String))
						{
							return;
						}
						if (SearchInGrid(gridVal))
						{
							findFiles.Add(node);						
						}
					}
					break;
			}
		}

		/// <summary>
		/// Search sequence of bytes		
		/// </summary>
		private bool SearchInHex(Value Val)
		{			
			byte[] nodeValue = Val.ByteData;
			byte[] searchValue = Common.Manager.SearchParameters.SearchBytes;
			try
			{
				// Compares the pattern at every start offset i and returns true on the first full
				// match.
				if (nodeValue != null && nodeValue.Length > 0)
				{
					for (int i = 0; i < nodeValue.Length; i++)
					{
						// E.g. at i = 50 of 200 bytes: 1.0 * 50 / 200 * 100 = 25, shown as "25 %".
						Common.Manager.OnSearchStatusChange(((int)(1.0 * i / nodeValue.Length * 100)) + " %");

						if (cancelSearch) 
						{
							return false;
						}
						bool find = true;
						// An empty pattern matches at offset 0.
						for (int j = 0; j < searchValue.Length; j++)
						{
							if (searchValue[j] != nodeValue[j + i])
							{
								find = false;
								break;
							} 					
						}
						if (find)
						{
							return true;
						}
					}
				}
			}
			catch{}
			// Any exception in the scan, such as an index past the end of nodeValue, is swallowed
			// and reported as no match.
			return false;
		}
			
		/// <summary>
		/// Search text in Value node.
		/// </summary>  
		private bool SearchInText(Value val)
		{
			// The pattern is prepared once per call: already converted for Wildcards and already
			// lowercased for a plain search that ignores case.
			string text = ConvertSearchText();			
			string convertBinary = string.Empty;

			// the data is scanned in overlapping blocks of at most BytesPerBlock bytes
			byte[] b = val.ByteData;
			int count = b.Length;
			int BytesPerBlock = 1000;
			// Blocks start every 950 bytes and are 1000 long, so neighbours share 50 bytes and a
			// match of up to 50 bytes across a boundary still lies in one block; e.g. 2500 bytes
			// give blocks at 0 (1000), 950 (1000) and 1900 (600).
			int overlap = BytesPerBlock - 50;			            
			int total = 0;

			if (val.Type.Equals(GALRALIX.DatabaseModel.DataType.String))
			{			
				// String values are scanned as the ASCII encoding of Data rather than as ByteData.
				b = System.Text.Encoding.ASCII.GetBytes((val.Data as string));
				count = b.Length;
			}
			else
			{
				// For other types, bytes outside 32..127 are overwritten in place in b before
				// decoding.
				ConvertByte(b);
			}

			// scan the blocks one after another
			while (total < count) 
			{	
				if (cancelSearch) return false;            
				Common.Manager.OnSearchStatusChange(((int)(1.0 * total / count * 100)).ToString() + " %");
				if (total + BytesPerBlock > count)
				{
					// The last block is cut to the bytes that remain; empty data skips the loop
					// and returns false.
					BytesPerBlock = count - total;
				} 

				convertBinary = System.Text.Encoding.ASCII.GetString(b, total, BytesPerBlock);
				// total advances by the step of 950, not by the block length.
				total += overlap;

				if (Common.Manager.SearchParameters.TypeSearch.Equals(TypeSearch.Wildcards) 
					|| Common.Manager.SearchParameters.TypeSearch.Equals(TypeSearch.Regex))
				{
					if(RegularExpressionSearch(convertBinary, text))
					{
						return true;
					}
				}
				else
				{
					if(CommonSearch(convertBinary, text))
					{
						return true;
					}					
				}
			}
			return false;
		}

		private bool SearchInGrid(GridValue gridVal)
		{
			int total = gridVal.Rows.Count * gridVal.Columns.Count;
			for (int i = 0; i < gridVal.Rows.Count; i ++)
			{
				for (int j = 0; j < gridVal.Columns.Count; j++)
				{
					if (cancelSearch) return false;
					// Progress counts cells row by row; e.g. with 2 rows by 3 columns, cell (1,0)
					// is cell 4 of 6, shown as "66 %".
					Common.Manager.OnSearchStatusChange(((int)(1.0 * (i * gridVal.Columns.Count + j + 1) / total * 100)) + " %");
					if (CheckCell(gridVal.Columns[j], gridVal.Rows[i], gridVal))
					{
						return true;
					}
				}
			}
			return false;
		}

		private Node GetCurrentDevice(Node node)
		{
			Node virtualNode = node;
			Node parentNode = (Node)virtualNode.parent;
			// Climbs until the parent is Root and returns the node just below it; a node already
			// directly under Root is returned as is.
			while (!Common.Data.Root.Equals(parentNode))
			{
				virtualNode = parentNode;
				parentNode = (Node)virtualNode.parent;
			}
			return virtualNode;
		}  

		private bool CheckWholeWord(string sourceText, string searchText, int index)
		{		
			if (Common.Manager.SearchParameters.MatchWholeWord)
			{
				// Neither the character before the match nor the one after its end may be a letter
				// or digit, and the text edges count as boundaries; e.g. "cat" at index 3 of
				// "concat" fails because of the 'n'.
				if (index > 0)
				{
					if ((char.IsLetter(sourceText[index - 1]) || char.IsNumber(sourceText[index - 1])))
					{
						return false;
					}
				}
				index += searchText.Length;
				if (index < sourceText.Length)
				{
					if ((char.IsLetter(sourceText[index]) || char.IsNumber(sourceText[index])))
					{
						return false;
					}
				}
			}
			return true;
		}

		private bool CheckCell(Column column, Row row, GridValue gridValue)
		{
			Value val = gridValue.GetValue(column, row);
            
			if (val == null)
			{
				return false;
			}

			// Only string cells are searched, using the same block scan as Value nodes.
			if (!val.Type.Equals(GALRALIX.DatabaseModel.DataType.String))
			{
				return false;
			}
			return SearchInText(val);
		}

		private bool RegularExpressionSearch(string text, string searchText)
		{
			Regex regex;			
			// A new Regex is built for each block; MatchCase decides whether IgnoreCase is set.
			if (Common.Manager.SearchParameters.MatchCase)
			{
				regex = new Regex(searchText);
			}
			else
			{
				regex = new Regex(searchText, RegexOptions.IgnoreCase);
			}

			MatchCollection mcs = regex.Matches(text);
			foreach(Match mc in mcs)
			{
				// For regex searches the whole-word end is computed from the match length.
				if (CheckWholeWord(text, mc.Value, mc.Index))
				{
					return true;
				}
			}			
			return false;
		}

		private bool CommonSearch(string text, string searchText)
		{			
			if (!Common.Manager.SearchParameters.MatchCase)
			{
				// Only the text is lowered here; ConvertSearchText lowered the search text under
				// the same condition.
				text = text.ToLower();                
			}
			// Each occurrence is tried in turn, so a whole word is still found after the text
			// occurred inside a longer word.
			int index = text.IndexOf(searchText);
			while (index != -1 && !CheckWholeWord(text, searchText, index))
			{
				// Restarting at index + 1 also finds overlapping occurrences.
				index = text.IndexOf(searchText, index + 1);
			}
			return index != -1;
		}

		private void ConvertByte(byte[] source)
		{
			for (int i = 0; i < source.Length; i ++)
			{
				// Bytes below 32 or above 127 are overwritten with 46 in the caller's array.
				if (((source[i] < 32) || (source[i] > 127))) source[i] = 46; 
			}
		}

		private string ConvertSearchText()
		{
			// Wildcards gives a converted pattern and Regex the raw text; a plain search gives the
			// text lowered when MatchCase is off and unchanged otherwise.
			if (Common.Manager.SearchParameters.TypeSearch.Equals(TypeSearch.Wildcards) 
				|| Common.Manager.SearchParameters.TypeSearch.Equals(TypeSearch.Regex))
			{
				if (Common.Manager.SearchParameters.TypeSearch.Equals(TypeSearch.Wildcards))
				{
					return ConvertWildcardsToRegex(Common.Manager.SearchParameters.SearchText);
				}
			}
			else
			{
				if (!Common.Manager.SearchParameters.MatchCase)
				{
					return Common.Manager.SearchParameters.SearchText.ToLower();
				}
			}
			return Common.Manager.SearchParameters.SearchText;
		}
		#endregion Search
	} 
}

using System;
using RennoVia.Controls;

namespace GALRALIX.GUI.WXNET.Search
{
    /// <summary>
    /// Zero-based cell position of one match.
    /// </summary>
    public struct ItemSearchResult
    {
        public int Column;
        public int Row;

        public ItemSearchResult(int column, int row)
        {
            Column = column;
            Row = row;
        }
    }

    /// <summary>
    /// Find-next searching over a GridViewer. All matches are gathered once per search text and
    /// then stepped through, wrapping at both ends.
    /// </summary>
    public class Grid
    {
#region Code

        private bool matchCase = false;
        private bool searchUp = false;
        private TypeSearch typeSearch = TypeSearch.CommonExpression;
        private bool matchWholeWord = false;
        /// <summary>
        /// Position in searchResults. -1 and Count mark "before first" and "after last", which
        /// report Top and Bottom.
        /// </summary>
        private int searchIndex = -1;
        /// <summary>
        /// Index of the first match of the current pass. Reaching it again reports Begin.
        /// </summary>
        private int beginSearchIndex = -1;
        private string searchText = string.Empty;
        private System.Collections.ArrayList searchResults = new System.Collections.ArrayList();
        private bool firstSearch = true;
        /// <summary>
        /// When true, the next Search call recollects matches even if the text is unchanged.
        /// </summary>
        public bool newSearch = false;

        private GridViewer gv = null;

        public Grid(GridViewer gv)
        {
            this.gv = gv;
        }

        
#region Properties
        public bool MatchCase
        {
            get
            {
                return matchCase;
            }
            set
            {
                matchCase = value;
            }
        }

        public bool SearchUp
        {
            get
            {
                return searchUp;
            }
            set
            {
                // A change of direction restarts the Begin marker from the current position.
                if(!searchUp.Equals(value))
                {
                    beginSearchIndex=searchIndex;
                }
                searchUp = value;
            }
        }

        public bool MatchWholeWord
        {
            get
            {
                return matchWholeWord;
            }
            set
            {
                matchWholeWord = value;
            }
        }

        public TypeSearch TypeSearch
        {
            get
            {
                return typeSearch;
            }
            set
            {
                typeSearch = value;
            }
        }
#endregion

        public void SearchPositionToEnd()
        {
            // The next search going up steps to Count-1, the last match.
            searchIndex = searchResults.Count;
        }

        public void SearchPositionToBegin()
        {
            searchIndex = -1;
        }

        public SearchResult Search(string searchText)
        {
            // Matches are recollected only for new text or when newSearch is set. Otherwise the
            // existing results are stepped through.
            if (!this.searchText.Equals(searchText)||newSearch)
            {
                newSearch = false;
                beginSearchIndex = -1;
                searchResults = new System.Collections.ArrayList();
                this.searchText = searchText;
                searchIndex = -1;
                GlobalSearch();
                if (searchResults.Count == 0)
                {
                    // Clearing the text makes the next call with the same text search again.
                    this.searchText = string.Empty;
                    return new SearchResult(false);
                }
                firstSearch = true;
            }

            return SearchNext();
        }

        private SearchResult SearchNext()
        {

            if (searchUp)
            {
                searchIndex--;
            } 
            else
            {
                searchIndex++;
            }

            gv.ClearSelection();

            // -2 is reached only by going up from the "before first" marker. It wraps to the last
            // match.
            if (searchIndex == -2)
            {
                searchIndex = searchResults.Count - 1;
            } 
            // Count+1 is reached by going down from the "after last" marker. It wraps to the first
            // match.
            if (searchIndex == searchResults.Count + 1)
            {
                searchIndex = 0;
            }

            // With 3 matches, going up from 0 gives -1. That reports Top and parks at 3, so the
            // next step up lands on 2.
            if (searchIndex == -1)
            {
                searchIndex = searchResults.Count;
                return new SearchResult(SearchPosition.Top);
            }
            // With 3 matches, going down from 2 gives 3. That reports Bottom and parks at -1, so
            // the next step lands on 0.
            if (searchIndex == searchResults.Count)
            {
                searchIndex = -1;
                return new SearchResult(SearchPosition.Bottom);

            }
            

            ItemSearchResult itemResult = (ItemSearchResult) searchResults[searchIndex];

            gv.Select(itemResult.Row, itemResult.Column);

            if (searchIndex == beginSearchIndex)
            {
                // Results are ordered column first, then row.
                return new SearchResult(SearchPosition.Begin, new long[] { itemResult.Column, itemResult.Row });
            }
            // The first match shown after a fresh search becomes the Begin marker.
            if (firstSearch)
            {
                beginSearchIndex = searchIndex;
                firstSearch = false;
            }

            return new SearchResult(SearchPosition.Founded, new long[] { itemResult.Column, itemResult.Row });
        }

        /// <summary>
        /// Scans row by row, left to right, so searchResults is in reading order.
        /// </summary>
        private void GlobalSearch()
        {
            for (int r = 0; r < gv.Rows; r++)
            {
                for (int c = 0; c < gv.Cols; c++)
                {
                    if (CheckCell(c, r))
                    {
                        ItemSearchResult result = new ItemSearchResult(c, r);
                        searchResults.Add(result);
                    }
                }
            }
        }

        private bool RegularExpressionSearch(string text, string searchText)
        {
            if (TypeSearch.Equals(TypeSearch.Wildcards))
            {
                searchText = ConvertWildcardsToRegex(searchText);
            }

            System.Text.RegularExpressions.Regex searcher;

            // A pattern that does not parse matches nothing.
            try
            {
                if (matchCase)
                {
                    searcher = new System.Text.RegularExpressions.Regex(searchText);
                } 
                else
                {
                    searcher = new System.Text.RegularExpressions.Regex(searchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            catch (System.ArgumentException)
            {
                return false;
            }

            System.Text.RegularExpressions.MatchCollection results = searcher.Matches(text);

            foreach (System.Text.RegularExpressions.Match cell in results)
            {
                // A cell matches if any regex match passes the whole-word test.
                if (CheckWholeWord(text, cell.Value, cell.Index))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A word boundary means the neighbouring characters are not letters or digits. String
        /// edges count as boundaries. With matchWholeWord off, every position passes.
        /// </summary>
        private bool CheckWholeWord(string sourceText, string searchText, int index)
        {
            if (matchWholeWord)
            {
                if (index > 0)
                {
                    if (char.IsLetter(sourceText[index - 1]) || char.IsNumber(sourceText[index - 1]))
                    {
                        return false;
                    }
                }

                // Position just past the matched text.
                index += searchText.Length;
                if (index < sourceText.Length)
                {
                    if (char.IsLetter(sourceText[index]) || char.IsNumber(sourceText[index]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool CommonSearch(string text, string searchText)
        {
            if (!matchCase)
            {
                text = text.ToLower();
                searchText = searchText.ToLower();
            }

            int cellIndex = text.IndexOf(searchText);
            if (cellIndex != -1 && CheckWholeWord(text, searchText, cellIndex))
            {
                return true;
            }

            return false;
        }

        private bool CheckCell(int column, int row)
        {
            string text = gv.GetValue(row, column);

            
            // Cells with no value never match.
            if (text == null)
            {
                return false;
            }

            if (TypeSearch.Equals(TypeSearch.RegularExpression) || TypeSearch.Equals(TypeSearch.Wildcards))
            {   
                return RegularExpressionSearch(text, searchText);
            }

            return CommonSearch(text, searchText);
        }

        /// <summary>
        /// Maps wildcard syntax onto regex. * becomes .*; ? and @ become .? (zero or one
        /// character); [! becomes a negated class; &lt; and &gt; become word boundaries. Other
        /// regex metacharacters pass through unchanged.
        /// </summary>
        private string ConvertWildcardsToRegex(string srchCond)
        {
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
            return srchCond;
        }
#endregion
    }
}

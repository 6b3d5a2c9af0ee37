/*
 * One row of the comparison result, pairing a right item and a left item. Expansion queries and
 * requests are forwarded to both items, so a row counts as expanded or collapsed when either side
 * is.
 */
namespace GALRALIX.Comparer.Logic
{
	/// <summary>
	/// One result row holding the right item, left item, middle text, depth and outcome. The
	/// constructor sets Owner on both items, so neither may be null; a NullTreeItem stands in for
	/// an absent side.
	/// </summary>
	public class TreeLine
	{
		#region enum : Comparing

		public enum Comparing
		{
			Equal,
			Different,
			RightOne,
            LeftOne
		}

		#endregion

		private string		middleText_		= string.Empty;
		private TreeItem	leftItem_		= null;
		private TreeItem	rightItem_		= null;
		private int			deep_			= 0;
		private Comparing	comparingResult_= Comparing.Equal;

		/// <summary>
		/// Defaults the outcome to Equal.
		/// </summary>
		public TreeLine(TreeItem rightItem, TreeItem leftItem, string middleText, int deep)
			: this (rightItem, leftItem, middleText, deep, Comparing.Equal)
		{

		}

		public TreeLine(TreeItem rightItem, TreeItem leftItem, string middleText, int deep, Comparing comparing)
		{
			rightItem_		= rightItem;
			rightItem_.Owner = this;

			leftItem_		= leftItem;
			leftItem_.Owner	= this;

			middleText_		= middleText;
			deep_			= deep;
			comparingResult_= comparing;
		}

		#region ComparingResult Property

		public Comparing ComparingResult
		{
			get 
			{ 
				return comparingResult_; 
			}
		}

		#endregion

		#region RightItem Property

		public TreeItem RightItem
		{
			get 
			{ 
				return rightItem_; 
			}
		}

		#endregion
		#region LeftItem Property

		public TreeItem LeftItem
		{
			get 
			{ 
				return leftItem_; 
			}
		}

		#endregion
		#region Deep Property

		public int Deep
		{
			get 
			{ 
				return deep_; 
			}
		}

		#endregion
		#region MiddleText Property

		public string MiddleText
		{
			get 
			{ 
				return middleText_; 
			}
		}

		#endregion
		#region IsExpand Property

		public bool IsExpand
		{
			get
			{
				// A NullTreeItem or leaf side is None, so the other side alone decides.
				return ((RightItem.ItemState == TreeItem.State.Expanded) || (LeftItem.ItemState == TreeItem.State.Expanded)); 
			}
		}
		
		#endregion
		#region IsCollapse Property

		public bool IsCollapse
		{
			get
			{
				return ((RightItem.ItemState == TreeItem.State.Collapsed) || (LeftItem.ItemState == TreeItem.State.Collapsed)); 
			}
		}

		#endregion

		#region Expand\Collapse\InvertState

		/// <summary>
		/// Each side decides for itself; a None side ignores the request, so a folder paired with a
		/// leaf still opens.
		/// </summary>
		public void Expand()
		{
			RightItem.Expand();
			LeftItem.Expand();	
		}

		/// <summary>
		/// Collapse mirrors Expand: only Expanded sides change.
		/// </summary>
		public void Collapse()
		{
			RightItem.Collapse();
			LeftItem.Collapse();	
		}

		/// <summary>
		/// Each side flips independently, so sides out of step stay out of step: right Expanded and
		/// left Collapsed become right Collapsed and left Expanded.
		/// </summary>
		public void InvertState()
		{
			RightItem.InvertState();
			LeftItem.InvertState();	
		}

		#endregion
	}
}

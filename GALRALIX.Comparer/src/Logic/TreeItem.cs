/*
 * One labelled side of a row, with an image index and a three-way state; expand and collapse
 * requests change that state only between Expanded and Collapsed.
 */
namespace GALRALIX.Comparer.Logic
{
	/// <summary>
	/// One side of a TreeLine row. Owner is set by the TreeLine constructor, and Tag carries the
	/// source Node.
	/// </summary>
	public class TreeItem
	{
		#region enum : State

		/// <summary>
		/// None marks an item with nothing to show beneath it; no method here moves an item into or
		/// out of it.
		/// </summary>
		public enum State
		{
			Expanded,
			Collapsed,
			None
		}

		#endregion

		private bool nextExist_ = false;
		private Set deeps_ = new Set();
		private string text_ = string.Empty;
		private int imageIndex_ = 0;
		private State state_ = State.None;
		private object tag_ = null;
        private TreeLine owner_ = null;


		public TreeItem(string text) : this(text, State.None)
		{
			
		}

		public TreeItem(string text, State state) : this(text, state, 0)
		{

		}

		/// <summary>
		/// The shorter constructors default to state None and image index 0.
		/// </summary>
		public TreeItem(string text, State state, int imageIndex)
		{
			text_ = text;
			state_ = state;
			imageIndex_ = imageIndex;
		}

        public void Expand()
		{
			// Ignored unless collapsed, so leaves and null items stay None.
			if(state_ == State.Collapsed)
			{
				state_ = State.Expanded;
			}
		}

		public void Collapse()
		{
			if(state_ == State.Expanded)
			{
				state_ = State.Collapsed;
			}
		}

		/// <summary>
		/// Swaps Expanded and Collapsed; a None item goes through Expand and stays None.
		/// </summary>
		public void InvertState()
		{
			if(state_ == State.Expanded)
			{
				Collapse();
			}
			else
			{
				Expand();
			}
		}

		#region IsNull Property

		/// <summary>
		/// Overridden by NullTreeItem to mark the missing side of a row.
		/// </summary>
		public virtual bool IsNull
		{
			get 
			{ 
				return false; 
			}
		}

		#endregion
		#region Deeps Property

		public Set Deeps
		{
			get 
			{ 
				return deeps_; 
			}
		}

		#endregion
		#region Text Property

		public string Text
		{
			get 
			{ 
				return text_; 
			}
		}

		#endregion
		#region State Property

		public State ItemState
		{
			get
			{
				return state_;
			}			
		}

		#endregion
		#region ImageIndex Property

		public int ImageIndex 
		{
			get { return imageIndex_; }
		}

		#endregion
		#region Owner Property

		public TreeLine Owner 
		{
			get { return owner_; }
			set { owner_ = value; }
		}

		#endregion
		#region Tag Property

		public object Tag 
		{
			get { return tag_; }
			set { tag_ = value; }
		}

		#endregion
		#region NextExist Property

		public bool NextExist 
		{
			get { return nextExist_; }
			set { nextExist_ = value; }
		}

		#endregion
	}
}

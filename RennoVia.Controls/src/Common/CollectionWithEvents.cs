using System;
using System.Collections;

namespace RennoVia.Controls.Common
{
	/// <summary>
	/// Handler of a change of a collection: the index of the item and the item itself.
	/// </summary>
	public delegate void CollectionChange(int index, object value);

	/// <summary>
	/// Handler called before a collection is cleared.
	/// </summary>
	public delegate void CollectionClear();

	/// <summary>
	/// A CollectionBase that reports what goes through its List: Inserted after an item has been
	/// added or inserted, Clearing before the items are dropped by Clear.
	/// </summary>
	public class CollectionWithEvents : CollectionBase
	{
		#region events
		/// <summary>
		/// Raised after an item has been added or inserted through List.
		/// </summary>
		public event CollectionChange Inserted;

		/// <summary>
		/// Raised by Clear while the items are still in the collection.
		/// </summary>
		public event CollectionClear Clearing;
		#endregion

		#region overrides
		/// <summary>
		/// Raises Inserted for the new item.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			if (Inserted != null)
				Inserted(index, value);
		}

		/// <summary>
		/// Raises Clearing before the items are removed.
		/// </summary>
		protected override void OnClear()
		{
			base.OnClear();
			if (Clearing != null)
				Clearing();
		}
		#endregion
	}
}

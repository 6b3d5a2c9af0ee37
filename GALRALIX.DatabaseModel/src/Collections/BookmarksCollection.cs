using System;
using System.Collections;
using GALRALIX.DatabaseModel.Database;
using RennoVia.Controls.Common;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	///	Summary description for BookmarksCollection
	/// </summary>
	public class BookmarksCollection : CollectionWithEvents
	{
		/// <summary>
		///	BookmarksCollection indexer
		/// </summary>
		public Bookmark this[int index]  
		{
			get  
			{
				// An index at or past the end gives null rather than throwing, but a negative
				// index still reaches List and throws.
				if(index >= List.Count)
					return (null);
			
				object item = List[index];
				if(item == null)
					return (null);

				// A stored null also comes back as null, so callers cannot tell an empty slot from
				// a missing index.
				return (Bookmark)item;

			}
		}

		/// <summary>
		///	String output method
		/// </summary>
		public override string ToString()
		{
			// Only the positions are listed, not the items, so the text stays the same whatever
			// the entries hold.
			string str = this.GetType().ToString() + " [" + Count + "]";
			for(int i=0; i<Count; i++)
				str += "\n\n " + i;

			return str;
		}
		
		#region constructors

		/// <summary>
		///	Default constructor
		/// </summary>
		internal BookmarksCollection()
		{
		}

		/// <summary>
		///	Constructor taking array of Rows as a parameter
		/// </summary>
		internal BookmarksCollection(IEnumerable rows, Model model)
		{
			// The rows are walked but nothing is added, so this collection always starts empty.
			foreach(System.Data.DataRow row in rows)
			{
			}
		}
		#endregion

		#region collection manipulation methods
		/// <summary>
		///	Adding object to collection
		/// </summary>
		public int Add(Bookmark value)
		{
			return List.Add(value);
		}

		/// <summary>
		///	Inserting object in collection
		/// </summary>
		public void Insert(int index, Bookmark value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		///	Removing object from collection
		/// </summary>
		public void Remove(Bookmark value)
		{
			List.Remove(value);
		}

		/// <summary>
		///	Sorting
		/// </summary>
		public void Sort()
		{
			// The default sort relies on each item's CompareTo, which for DataEntity compares
			// ToString text.
			InnerList.Sort();
		}

		/// <summary>
		///	Sorting with IComparer
		/// </summary>
		public void Sort(IComparer comp)
		{
			InnerList.Sort(comp);
		}

		#endregion
	}
}

using System;
using System.Collections;
using GALRALIX.DatabaseModel.Database;
using RennoVia.Controls.Common;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	///	Summary description for RowsCollection
	/// </summary>
	public class RowsCollection : CollectionWithEvents
	{
		/// <summary>
		///	RowsCollection indexer
		/// </summary>
		public Row this[int index]  
		{
			get  
			{
				// An index at or past the end gives null; a negative index still throws.
				if(index >= List.Count)
					return (null);
			
				object item = List[index];
				if(item == null)
					return (null);

				return (Row)item;

			}
		}

		/// <summary>
		///	String output method
		/// </summary>
		public override string ToString()
		{
			string str = this.GetType().ToString() + " [" + Count + "]";
			for(int i=0; i<Count; i++)
				str += "\n\n " + i;

			return str;
		}
		
		#region constructors

		/// <summary>
		///	Default constructor
		/// </summary>
		internal RowsCollection()
		{
			// Only the default constructor hooks Clearing; a collection built from rows does not
			// clear its Row items.
			Clearing += new CollectionClear(RowsCollection_Clearing);
		}

		/// <summary>
		///	Constructor taking array of Rows as a parameter
		/// </summary>
		internal RowsCollection(IEnumerable rows, Model model)
		{
			foreach(System.Data.DataRow row in rows)
			{
			}
		}
		#endregion

		#region collection manipulation methods
		/// <summary>
		///	Adding object to collection
		/// </summary>
		public int Add(object value)
		{
			// Add takes any object, but the clearing handler casts each item to Row, so other
			// types make Clear throw.
			return List.Add(value);
		}

		/// <summary>
		///	Sorting
		/// </summary>
		public void Sort()
		{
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


		public void RowsCollection_Clearing() 
		{
			// Each Row is cleared before the list is emptied, so its own contents are released as
			// well.
			IEnumerator enumerator = InnerList.GetEnumerator();
			while(enumerator.MoveNext()) 
			{
				((Row)enumerator.Current).Clear();
			}
		}
	}
}

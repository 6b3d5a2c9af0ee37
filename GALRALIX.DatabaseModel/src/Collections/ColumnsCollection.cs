using System;
using System.Collections;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	///	Summary description for ColumnsCollection
	/// </summary>
	public class ColumnsCollection : CollectionBase
	{
		/// <summary>
		///	Indexer for searching across columns selects column whose name is equal to given string parameter
		/// </summary>
		public Column this [string name]
		{
			get
			{
				// This is a linear search that returns the first column whose Title matches
				// exactly, case included; with no match it gives null.
				foreach(Column col in List)
				{
					if(col.Title == name)
						return col;
				}
				return null;
			}
		}

		/// <summary>
		///	ColumnsCollection indexer
		/// </summary>
		public Column this[int index]  
		{
			get  
			{
				// An index at or past the end gives null; a negative index still throws.
				if(index >= List.Count)
					return (null);
			
				object item = List[index];
				if(item == null)
					return (null);

				return (Column)item;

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
		internal ColumnsCollection()
		{
		}

		/// <summary>
		///	Constructor taking array of Rows as a parameter
		/// </summary>
		internal ColumnsCollection(IEnumerable rows, Model model)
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
		public int Add(object value)
		{
			// Add takes any object, but the indexers cast to Column, so only Column items can be
			// read back.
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
	}
}

using System;
using System.Collections;
using GALRALIX.DatabaseModel.Database;
using RennoVia.Controls.Common;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	///	Summary description for ValuesCollection
	/// </summary>
	public class ValuesCollection : CollectionWithEvents
	{
		/// <summary>
		///	ValuesCollection indexer based on name of value as a parameter
		/// </summary>
		public Value this[string name]
		{
			// Lookup by name always gives null, whatever the name.
			get
			{
				
				return null;
			}
		}

		/// <summary>
		///	ValuesCollection indexer
		/// </summary>
		public Value this[int index]  
		{
			get  
			{
				// An index at or past the end gives null; a negative index still throws.
				if(index >= List.Count)
					return (null);
			
				object item = List[index];
				if(item == null)
					return (null);

				return (Value)item;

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
		internal ValuesCollection()
		{
			// Only the default constructor hooks Clearing; a collection built from rows does not
			// clear its Value items.
			Clearing += new CollectionClear(ValuesCollection_Clearing);
		}

		/// <summary>
		///	Constructor taking array of Rows as a parameter
		/// </summary>
		internal ValuesCollection(IEnumerable rows, Model model)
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
			return List.Add(value);
		}


		/// <summary>
		///	Sorting
		/// </summary>
		public  void Sort()
		{
			InnerList.Sort();
		}

		/// <summary>
		///	Sorting with IComparer
		/// </summary>
		public  void Sort(IComparer comp)
		{
			InnerList.Sort(comp);
		}

		#endregion


		public void ValuesCollection_Clearing() 
		{
			// Each Value is cleared before the list is emptied; a non-Value item makes the cast
			// throw.
			IEnumerator enumerator = InnerList.GetEnumerator();
			while(enumerator.MoveNext()) 
			{
				((Value)enumerator.Current).Clear();
			}
		}
	}
}

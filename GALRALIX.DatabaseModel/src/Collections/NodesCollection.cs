using System;
using System.Collections;
using GALRALIX.DatabaseModel.Database;
using RennoVia.Controls.Common;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	///	Summary description for NodesCollection
	/// </summary>
	public class NodesCollection : CollectionWithEvents, IEnumerable
	{
		/// <summary>
		///	NodesCollection indexer
		/// </summary>
		public Node this[int index]  
		{
			// An index at or past the end gives null; a negative index still throws.
			get  
			{
				if(index >= List.Count)
					return (null);
			
				object item = List[index];
				if(item == null)
					return (null);

				return (Node)item;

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
		
		#region collection manipulation methods
		/// <summary>
		///	Adding object to collection
		/// </summary>
		public int Add(Node value)
		{
			// Add goes through List, so CollectionWithEvents sees the change; sorting works on
			// InnerList directly.
			return List.Add(value);
			
		}

		/// <summary>
		///	Inserting object in collection
		/// </summary>
		public void Insert(int index, Node value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		///	Removing object from collection
		/// </summary>
		public void Remove(Node value)
		{
			List.Remove(value);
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
		public int IndexOf(Node value) 
		{
			// IndexOf goes through List while Contains and enumeration use InnerList, so only List
			// calls pass through the base class.
			return List.IndexOf(value);
		}
		public bool Contains(Node value) 
		{
			return InnerList.Contains(value);
		}
		/// <summary>
		/// Enumeration runs over the live InnerList, so changing the collection during a foreach
		/// throws.
		/// </summary>
		public IEnumerator GetEnumerator() 
		{
			return InnerList.GetEnumerator();
		}
		#endregion
	}
}

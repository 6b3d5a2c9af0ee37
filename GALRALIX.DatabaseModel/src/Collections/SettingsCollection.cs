using System;
using System.Collections;
using GALRALIX.DatabaseModel.Database;
using RennoVia.Controls.Common;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	///	Summary description for SettingsCollection
	/// </summary>
	public class SettingsCollection : CollectionWithEvents
	{
		/// <summary>
		///	SettingsCollection indexer
		/// </summary>
		public Settings this[int index]  
		{
			
			get  
			{
				// Unlike the other collections, any index out of range, negative included, gives
				// null here.
				try
				{
					object item = List[index];
					if(item == null)
						return (null);

					return (Settings)item;
				}
				catch (System.ArgumentOutOfRangeException)
				{
					return null;
				}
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
		public int Add(object value)
		{
			// Add takes any object, but the indexer casts to Settings, so other types throw when
			// read back.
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
	}
}

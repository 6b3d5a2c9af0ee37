/*
 * Differences kept sorted and keyed by Start; SortedList.Add throws on a second difference with
 * the same Start.
 */
using System.Collections;

namespace GALRALIX.Comparer.Logic
{
	public class DifferenceCollection : SortedList
	{
		public DifferenceCollection()
		{
		}

		public void Add(Difference diff)
		{
			Add(diff.Start, diff);
			
		}

		/// <summary>
		/// True when value lies in the range of the last difference starting at or before it; with
		/// (10,20) and (30,35), 15 gives true and 25 gives false.
		/// </summary>
		public bool Has(long value)
		{
			if(this.ContainsKey(value))
			{
				return true;
			}

			long temp = -1;
			foreach(long key in this.Keys)
			{	
				if(key > value)
				{
					break;
				}
				temp = key;
			}
			
			return ((temp != -1) && (((Difference)this[temp]).End >= value));
		}
	}
}

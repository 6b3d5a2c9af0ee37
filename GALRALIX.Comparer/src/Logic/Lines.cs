/*
 * A typed list of TreeLine rows in display order, with two queries that tell whether any row can
 * still be expanded or collapsed.
 */
using System;
using System.Collections;

namespace GALRALIX.Comparer.Logic
{
	public class Lines : CollectionBase
	{
		public Lines()
		{

		}

		public int Add( TreeLine line)
		{
			return List.Add(line);
		}
		
		public TreeLine this[int index]
		{
			get
			{
				return (TreeLine)List[index];
			}
			set
			{
				List[index] = value;
			}
		}
		public int IndexOf( TreeLine value)
		{
			return List.IndexOf(value);
		}
		public void Insert(int index, TreeLine value)
		{			    
			List.Insert(index, value);
		}
		public void Remove(TreeLine value)
		{			    
			List.Remove(value);
		}
		public bool Contains(TreeLine value)
		{			    
			return List.Contains(value);
		}


		/// <summary>
		/// True as soon as one row has a collapsed item on either side; an empty list gives false.
		/// </summary>
		public bool CanExpand
		{
			get
			{
				foreach(TreeLine line in this)
				{
					if(line.IsCollapse)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Likewise true when any row has an expanded side.
		/// </summary>
		public bool CanCollapse
		{
			get
			{
				foreach(TreeLine line in this)
				{
					if(line.IsExpand)
					{
						return true;
					}
				}

				return false;
			}
		}
	}
}

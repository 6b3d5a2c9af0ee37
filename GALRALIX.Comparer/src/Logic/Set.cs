/*
 * An ArrayList whose Add skips values already present by Equals, returning -1.
 */
using System;
using System.Collections;

namespace GALRALIX.Comparer.Logic
{
	public class Set : ArrayList
	{
		public Set()
		{
	
		}

		public override int Add(object value)
		{
			if(!this.Contains(value))
			{
				return base.Add (value);
			}

			return -1;
		}
	}
}

/*
 * Orders nodes with folders before binary-payload nodes, and by id within each group.
 */
namespace GALRALIX.DatabaseModel.Database
{
	using System;
	using System.Collections;
	using System.Diagnostics;

	public class NodeComparer : IComparer
	{
		#region IComparer Members

		int IComparer.Compare(object x, object y)
		{
			if(x == null)
			{
				return 0;
			}

			try
			{
				if(x.Equals(y))
				{
					return 0;
				}
			
				// In the mixed case a binary x sorts after y (1) and anything else before it (-1).
				// A null y or a non-Node argument also ends at -1, through the caught exception
				// where a member call fails.
				if ((x as Node).IsFolder() && (y as Node).IsFolder() || (x as Node).IsBinary() && (y as Node).IsBinary())
				{
					return Comparer.Default.Compare((x as Node).id, (y as Node).id);
				}
				else
				{
					if ((x as Node).IsBinary())
					{
						return 1;
					}
					else
					{
						return -1;
					}
				}
			}
			catch(Exception e)
			{
				Trace.WriteLine(e.Message);
				return -1;
			}
		}

		#endregion IComparer Members
	}
}

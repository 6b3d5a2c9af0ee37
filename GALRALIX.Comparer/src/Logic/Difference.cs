/*
 * A numeric range from Start to End that sorts by Start alone and equals another range only when
 * both bounds match.
 */
using System;

namespace GALRALIX.Comparer.Logic
{
	public class Difference : IComparable
	{
		private long start_ = 0;
		private long end_ = 0;

		public Difference(long start, long end)
		{
			start_ = start;
			end_ = end;
		}

		/// <summary>
		/// Each read builds a new (0,0) instance, so test against it with Equals rather than ==.
		/// </summary>
		public static Difference Empty
		{
			get
			{
				return new Difference(0,0);
			}
		}

		public long Start 
		{
			get { return start_; }
		}

		public long End 
		{
			get { return end_; }
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			Difference value = obj as Difference;

			return start_.CompareTo(value.start_);
		}

		#endregion

		public override bool Equals(object obj)
		{
			Difference df = obj as Difference;
			return ((df != null) && (start_ == df.start_) && (end_ == df.end_));
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
	}
}

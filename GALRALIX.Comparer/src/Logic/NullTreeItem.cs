/*
 * The empty side of a row: blank text, state None, IsNull true.
 */
namespace GALRALIX.Comparer.Logic
{
	public class NullTreeItem : TreeItem
	{
		public NullTreeItem() : base(string.Empty)
		{
			
		}

		#region IsNull Property override

		public override bool IsNull
		{
			get 
			{ 
				return true; 
			}
		}

		#endregion
	}
}

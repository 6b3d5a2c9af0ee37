/*
 * Holds a case's original MD5 and SHA1 hash strings, a second pair of Ex variants and a grid of
 * values. Clear sets all five fields to null so the object can be filled again.
 */
namespace GALRALIX.DatabaseModel.Database
{
	public class CaseInfo : DataEntity
	{
		private string originalMD5;
		private string originalSHA1;
		private string originalExMD5;
		private string originalExSHA1;
		private GridValue gridValue;
		#region Properties.

		public GridValue GridValue
		{
			get
			{
				return gridValue;
			}
			set
			{
				gridValue = value;
			}
		}

		public string OriginalMD5
		{
			get	{return originalMD5;}
			set	{originalMD5 = value;}
		}
		public string OriginalSHA1
		{
			get	{return originalSHA1;}
			set	{originalSHA1 = value;}
		}
		public string OriginalExMD5
		{
			get	{return originalExMD5;}
			set	{originalExMD5 = value;}
		}
		public string OriginalExSHA1
		{
			get	{return originalExSHA1;}
			set	{originalExSHA1 = value;}
		}
		#endregion
		#region Methods

		public void Clear()
		{
			OriginalMD5 = null;
			OriginalSHA1 = null;
			OriginalExMD5 = null;
			OriginalExSHA1 = null;
			gridValue = null;
		}
		#endregion
	}
}

namespace GALRALIX.DatabaseModel.Disk
{
	/// <summary>
	/// The MD5 and SHA1 of some data, each as hex text. nameMD5 is the name of the node property
	/// that keeps a node's MD5.
	/// </summary>
	public class Hashes
	{
		public const string nameMD5 = "MD5";

		private string md5_ = null;
		private string sha1_ = null;

		public string MD5
		{
			get
			{
				return md5_;
			}
			set
			{
				md5_ = value;
			}
		}

		public string SHA1
		{
			get
			{
				return sha1_;
			}
			set
			{
				sha1_ = value;
			}
		}
	}
}

namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// A file that can't be used as a storage: not a structured storage, damaged, or not open.
	/// </summary>
	public class BadStorage : Exception
	{
		public BadStorage(string message, System.Exception inner) : base(message, inner)
		{
		}
	}
}

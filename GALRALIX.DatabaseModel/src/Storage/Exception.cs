namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// A failure of the storage layer.
	/// </summary>
	public class Exception : System.Exception
	{
		public Exception(string message) : base(message)
		{
		}

		public Exception(string message, System.Exception inner) : base(message, inner)
		{
		}
	}
}

namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// Makes the wrappers of structured-storage files.
	/// </summary>
	public class Factory
	{
		private static Factory instance_ = new Factory();

		public static Factory Instance
		{
			get
			{
				return instance_;
			}
		}

		private Factory()
		{
		}

		/// <summary>
		/// Every wrapper is an Ole2.Windows.IStorageWrapper; callers that need its own members cast
		/// to it.
		/// </summary>
		public IWrapper CreateWrapper()
		{
			return new Ole2.Windows.IStorageWrapper();
		}
	}
}

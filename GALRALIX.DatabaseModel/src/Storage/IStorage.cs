using System.IO;

namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// The storage of an open structured-storage file.
	/// </summary>
	public interface IStorage
	{
		/// <summary>
		/// Opens a stream of the storage. grfMode holds STGM flags.
		/// </summary>
		Stream OpenStream(string name, uint grfMode);
	}
}

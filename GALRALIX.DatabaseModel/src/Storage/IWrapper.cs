using System.IO;

namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// A structured-storage file: its streams are read and written by name. A case keeps its data
	/// file and its view file in wrappers like this one.
	/// </summary>
	public interface IWrapper
	{
		/// <summary>
		/// Creates the file, replacing one of the same name, and keeps it open.
		/// </summary>
		void CreateStorage(string fileName);

		/// <summary>
		/// Opens an existing file. A file that is not a structured storage throws BadStorage.
		/// </summary>
		void OpenStorage(string fileName);

		/// <summary>
		/// Closes the file. Closing a wrapper that is not open does nothing.
		/// </summary>
		void CloseStorage();

		/// <summary>
		/// Fills FileObjectsCollection with one entry per stream of the file.
		/// </summary>
		void EnumIStorageObject();

		/// <summary>
		/// The open file, or null while none is open.
		/// </summary>
		IStorage Storage
		{
			get;
		}

		/// <summary>
		/// The streams found by the last EnumIStorageObject.
		/// </summary>
		FileObjectsCollection FileObjectsCollection
		{
			get;
		}

		Stream GetReadStream(string name);

		/// <summary>
		/// Creates the stream, or empties an existing one, for writing.
		/// </summary>
		Stream GetWriteStream(string name);

		/// <summary>
		/// Writes the whole array as the content of the stream.
		/// </summary>
		void SaveToStream(string name, byte[] data);
	}
}

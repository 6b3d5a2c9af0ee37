using System.IO;

namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// A stream of a storage, found by IWrapper.EnumIStorageObject.
	/// </summary>
	public interface IFileObject
	{
		string FileName
		{
			get;
		}

		/// <summary>
		/// The stream while a caller holds it open, otherwise null.
		/// </summary>
		Stream FileStream
		{
			get;
			set;
		}
	}

	public class FileObject : IFileObject
	{
		private string fileName_;
		private Stream fileStream_ = null;

		public FileObject(string fileName)
		{
			fileName_ = fileName;
		}

		public string FileName
		{
			get
			{
				return fileName_;
			}
		}

		public Stream FileStream
		{
			get
			{
				return fileStream_;
			}
			set
			{
				fileStream_ = value;
			}
		}
	}
}

using System.Collections;

namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// The streams of a storage, in the order the storage lists them.
	/// </summary>
	public class FileObjectsCollection : CollectionBase
	{
		public int Add(FileObject fileObject)
		{
			return List.Add(fileObject);
		}

		public FileObject Item(int index)
		{
			return (FileObject)List[index];
		}
	}
}

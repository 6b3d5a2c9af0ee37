using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel.Disk
{
	/// <summary>
	/// The format the Model works in. It can also load another case into a tree of its own,
	/// beside the open one.
	/// </summary>
	public interface ICurrentFormat : IDBFormat
	{
		/// <summary>
		/// Loads the tree of a case file and returns its root; the open case is not touched.
		/// </summary>
		Node OpenData(string name);

		/// <summary>
		/// Closes the files of a tree that OpenData returned.
		/// </summary>
		void CloseData(Node root);
	}
}

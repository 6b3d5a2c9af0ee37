namespace GALRALIX.DatabaseModel.Disk
{
	/// <summary>
	/// A case-file format. The Model drives the current one; the converter tries the older ones
	/// on a file, through VersionControl, and reads a file it recognises with Open.
	/// </summary>
	public interface IDBFormat
	{
		string GetVersion();

		/// <summary>
		/// True when the file is written in this format.
		/// </summary>
		bool VersionControl(string name);

		void New(string name);

		void Open(string name);

		void Close();

		void Save(string name);

		/// <summary>
		/// Copies the files of the case aside and returns the name of the copy of the data file.
		/// </summary>
		string SaveAsObsolete(string name);

		/// <summary>
		/// Puts back the copies that SaveAsObsolete made.
		/// </summary>
		void UnSaveObsolete(string name);

		/// <summary>
		/// Deletes the files of the case.
		/// </summary>
		void Cleanup(string name);

		/// <summary>
		/// Drops what changed since the last save.
		/// </summary>
		void Rollback();

		void SaveAs(string oldName, string newName);
	}
}

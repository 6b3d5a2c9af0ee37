using System.IO;
using Mcdf = OpenMcdf;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Windows
{
	/// <summary>
	/// An OLE2 compound file, read and written through the managed compound-file library instead
	/// of ole32 (see Ole32.cs), so it works wherever .NET runs. The file is opened transacted:
	/// what is written reaches the file only on Commit, and Revert or closing without Commit drops
	/// it.
	/// </summary>
	public class IStorageWrapper : IWrapper, IStorage
	{
		private Mcdf.RootStorage root_ = null;
		private FileObjectsCollection fileObjects_ = new FileObjectsCollection();

		public IStorageWrapper()
		{
		}

		#region IWrapper Members

		public void CreateStorage(string fileName)
		{
			CloseStorage();
			root_ = Mcdf.RootStorage.Create(fileName, Mcdf.Version.V3, Mcdf.StorageModeFlags.Transacted);
		}

		public void OpenStorage(string fileName)
		{
			CloseStorage();
			try
			{
				root_ = Mcdf.RootStorage.Open(fileName, FileMode.Open, Mcdf.StorageModeFlags.Transacted);
			}
			catch (Mcdf.FileFormatException e)
			{
				throw new BadStorage(fileName + ": " + e.Message, e);
			}
			catch (EndOfStreamException e)
			{
				// A file shorter than the compound-file header.
				throw new BadStorage(fileName + ": " + e.Message, e);
			}
		}

		public void CloseStorage()
		{
			if (root_ != null)
			{
				root_.Dispose();
				root_ = null;
			}
			fileObjects_.Clear();
		}

		public void EnumIStorageObject()
		{
			fileObjects_.Clear();
			foreach (Mcdf.EntryInfo entry in root_.EnumerateEntries())
			{
				if (entry.Type == Mcdf.EntryType.Stream)
				{
					fileObjects_.Add(new FileObject(entry.Name));
				}
			}
		}

		public IStorage Storage
		{
			get
			{
				return root_ == null ? null : this;
			}
		}

		public FileObjectsCollection FileObjectsCollection
		{
			get
			{
				return fileObjects_;
			}
		}

		public Stream GetReadStream(string name)
		{
			return root_.OpenStream(name);
		}

		public Stream GetWriteStream(string name)
		{
			Mcdf.CfbStream stream;
			if (root_.TryOpenStream(name, out stream))
			{
				stream.SetLength(0);
			}
			else
			{
				stream = root_.CreateStream(name);
			}
			return stream;
		}

		public void SaveToStream(string name, byte[] data)
		{
			Stream stream = GetWriteStream(name);
			try
			{
				stream.Write(data, 0, data.Length);
			}
			finally
			{
				stream.Close();
			}
		}

		#endregion

		#region IStorage Members

		/// <summary>
		/// Streams are opened for reading and writing whatever grfMode asks.
		/// </summary>
		public Stream OpenStream(string name, uint grfMode)
		{
			return root_.OpenStream(name);
		}

		#endregion

		/// <summary>
		/// Writes everything since the last Commit into the file.
		/// </summary>
		public void Commit()
		{
			root_.Commit();
		}

		/// <summary>
		/// Drops everything written since the last Commit.
		/// </summary>
		public void Revert()
		{
			root_.Revert();
		}

		/// <summary>
		/// Goes on in a new file that holds the storage as it is now; the old file keeps its last
		/// committed content. Commit writes the new one.
		/// </summary>
		public void SwitchTo(string fileName)
		{
			root_.SwitchTo(fileName);
		}
	}
}

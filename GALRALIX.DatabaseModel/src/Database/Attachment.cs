/*
 * Represents a file copied into the view storage. The file-path constructor reads the file and
 * stores its bytes under a storage name derived from FileName. It also records the size and attach
 * time and builds a two-column grid describing the file. GetStream and Save read the stored copy
 * back, and equality compares name, description, creation time and size.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Disk;
using RennoVia.Controls.Common;
using RennoVia.Controls.Utils;

namespace GALRALIX.DatabaseModel.Database
{
	public class Attachment
	{
		private string fileName_;
		private string physName_;
		private string description_;
		private string creationTime_;
		private string fileSize_;
		private GridValue gridValue_;
		private string fullFileName_;
		private string uniqueFileName_;
		#region Properties
		public string FileName
		{
			get
			{
				return fileName_;
			}
			// Setting FileName also recomputes PhysName through Data.CorrectName against
			// Common.Model.ViewStorage, so the view storage must be set first. PhysName is the key
			// used to store and read the bytes.
			set
			{
				fileName_ = value;
				physName_ = Data.CorrectName(fileName_, Common.Model.ViewStorage);
			}
		}

		public string FullFileName
		{
			get { return fullFileName_; }
			set { fullFileName_ = value; }
		}

		public string UniqueFileName
		{
			get { return uniqueFileName_; }
			set { uniqueFileName_ = value; }
		}

		public string Description
		{
			get
			{
				return description_;
			}
			set
			{
				description_ = value;
			}
		}

		public string PhysName
		{
			get
			{
				return physName_;
			}
			set 
			{  
				physName_ = value;
			}
		}

		public string CreationTime
		{
			get
			{
				return creationTime_;
			}
			set
			{
				creationTime_ = value;
			}
		}

		public string FileSize
		{
			get
			{
				return fileSize_;
			}
			set
			{
				fileSize_ = value;
			}
		}

		public GridValue GridValue
		{
			get
			{
				return gridValue_;
			}
			set
			{
				gridValue_ = value;
			}
		}
		#endregion

		public Attachment()
		{

		}

		/// <summary>
		/// FileName must be set before SaveToStream because it supplies physName_. Any failure
		/// shows a message box, logs the message and leaves FileSize null without building the
		/// grid. CreationTime is the moment of attaching, not the file's own time.
		/// </summary>
		public Attachment(string fFullName, string description)
		{
			#region Construct
			System.IO.FileInfo fi = new FileInfo(fFullName);

			FullFileName = fFullName;
			FileName = fi.Name;
			Description = description;

			System.IO.Stream srcStream = Stream.Null;
			System.IO.Stream destStream = Stream.Null;

			try
			{
				srcStream = new FileStream(fFullName, FileMode.Open, FileAccess.Read);
				// for cases when attached files as db files
				srcStream.Seek( 0, SeekOrigin.Begin );
				// Read data to array.
				byte[] sbuf = new byte[srcStream.Length];
				int need = srcStream.Read( sbuf, 0, sbuf.Length );
				// A short read is treated as a failure and goes to the catch block.
				if ( need != sbuf.Length )
					throw new Exception("Read of FileStream is failed.");

				Common.Model.ViewStorage.SaveToStream(physName_, sbuf);
				// Copy data in stream.
				Utils.Copy(srcStream, destStream);
				FileSize = srcStream.Length.ToString();
				CreationTime = DateTime.Now.ToString();
				InitGridValue();
			}
			catch (System.Exception e)
			{
				MessageBox.Show("Error reading file", "File error");
				System.Diagnostics.Trace.WriteLine( e.Message );
				FileSize = null;
			}
			finally
			{
				srcStream.Close();
				destStream.Close();
			}
#endregion
		}

		public Stream GetStream()
		{
			return Common.Model.ViewStorage.GetReadStream(physName_);
		}
		/// <summary>
		/// Replaces any existing grid with Name and Value columns and three rows for Description,
		/// Creation time and File size, using the property values at call time.
		/// </summary>
		public void InitGridValue()
		{
			this.GridValue = new GridValue();
			Column col1 = new Column();
			col1.Title = "Name";
			Column col2 = new Column();
			col2.Title = "Value";

			GridValue.Columns.Add(col1);
			GridValue.Columns.Add(col2);

			Row row0 = GridValue.AddRow();
			GALRALIX.DatabaseModel.Database.Value val1, val2;
			val1 = new Value("Description", DataType.Text, null);
			val2 = new Value(this.Description, DataType.Text, null);
			row0.AddValue(val1);	
			row0.AddValue(val2);	

			Row row1 = GridValue.AddRow();
			val1 = new Value("Creation time", DataType.Text, null);
			val2 = new Value(this.CreationTime, DataType.Text, null);
			row1.AddValue(val1);	
			row1.AddValue(val2);	

			Row row2 = GridValue.AddRow();
			val1 = new Value("File size (bytes)", DataType.Text, null);
			val2 = new Value(this.FileSize, DataType.Text, null);
			row2.AddValue(val1);	
			row2.AddValue(val2);	
		}

		#region Overridden functions

		public override string ToString()
		{
			return fileName_.ToString();
		}
		public override bool Equals(object obj)
		{
			Attachment other = obj as Attachment;
			if (other == null) return false;
			if (!string.Equals(this.FileName, other.FileName)) return false;
	
			if (!string.Equals(this.Description, other.Description)) return false;
			if (!string.Equals(this.CreationTime, other.CreationTime)) return false;
			if (!string.Equals(this.FileSize, other.FileSize)) return false;
			return true;
		}
		/// <summary>
		/// Hashes only the file name, which equal attachments share, so it agrees with Equals; a
		/// null name hashes to 0.
		/// </summary>
		public override int GetHashCode()
		{
			return fileName_ == null ? 0 : fileName_.GetHashCode();
		}
		#endregion

		/// <summary>
		/// Save attachment to selected folder
		/// </summary>
		/// <param name="fileName">Destination file name </param>
		public void Save(string fileName)
		{
			// Both streams start as Stream.Null so finally can close them when opening either one
			// fails. FileMode.Create overwrites an existing destination file.
			Stream sStrm = Stream.Null;
			Stream dStrm = Stream.Null;
			try
			{
				sStrm = GetStream();
				dStrm = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				Utils.Copy(sStrm, dStrm);
			}
			finally
			{
				sStrm.Close();
				dStrm.Close();
			}
		}
	}
}

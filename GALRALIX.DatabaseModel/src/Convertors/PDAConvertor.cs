/*
 * Converts a PDA backup held in an OLE2 compound file into the program's database model, and
 * writes new data, external-object and view files beside the chosen data file. ConvertFile creates
 * those outputs, opens the backup and calls LoadAndConvert. LoadAndConvert reads the header from
 * the MainData stream (first as plain data, then decrypted), reads the Small stream if present,
 * parses one LoadedEntity per header entry and passes each entity's bytes to AddData. AddData
 * builds a node tree under a device node chosen by the header type, reusing folder nodes kept in
 * fields. Progress goes out through the StartProcess, GetEntityCount, GetNextEntity and
 * FinishProcess events, and Rollback undoes ConvertFile's outputs.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Disk;
using GALRALIX.DatabaseModel.Storage;
using GALRALIX.DatabaseModel.Storage.Ole2;
using GALRALIX.DatabaseModel.Storage.Ole2.Windows;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel.Convertors
{
	public class PDAConvertor
	{
		/// <summary>
		/// Filled by LoadAndConvert with one entry per header entry, in the order the records are
		/// read from the MainData data.
		/// </summary>
		LoadedEntity[] entities;

		/// <summary>
		/// The backup's stream objects named "MainData" and "Small", found by LoadAndConvert's
		/// enumeration; each stays null when the backup has no stream of that name.
		/// </summary>
		private FileObject mainData;
		private FileObject smallData;
        	protected IStorage storage;

		public IWrapper iStorageWrapper;

		public delegate void CountDelegate( int count );
		public delegate void CountNameDelegate (int count, string name );
		public delegate void SimpleDelegate();

		public event CountDelegate GetEntityCount;
		public event CountNameDelegate GetNextEntity;
		public event SimpleDelegate StartProcess;
		public event SimpleDelegate FinishProcess;

		/// <summary>
		/// Tree nodes shared by LoadAndConvert and AddData. Each folder node is created the first
		/// time an entity needs it and then reused, and LoadAndConvert clears the folder nodes so a
		/// second conversion starts a fresh tree.
		/// </summary>
		private Node device = null;
		private Node memoryNode = null;
		private Node databasesNode = null;
		private Node card0Node = null;
		private Node filesNode = null;
		private Node RAMLocationNode = null;
		private Node ROMLocationNode = null;
		
		private OldFileHeader oldFileHeader = new OldFileHeader();
		/// <summary>
		/// Path of the opened backup file; Rollback moves this file to the path in dataFile.
		/// </summary>
		private string currentFileName = string.Empty;

        	private string dataFile = string.Empty;
		protected string workPath = string.Empty;

		/// <summary>
		/// Whole contents of the Small stream, decrypted when crypted is set. Encrypted entities
		/// whose stream is "small" are sliced from this buffer instead of being read from storage.
		/// </summary>
		byte[] small = null;

		/// <summary>
		/// Set by LoadAndConvert when the header only parses after decryption. It then routes the
		/// Small stream and every entity's data through Cryptor.
		/// </summary>
		bool crypted = false;
		public PDAConvertor()
		{
		}

		/// <summary>
		/// Creates the data storage, the external storage and the view file, then opens the backup
		/// and converts it. Output names come from dataFile's directory and base name:
		/// "C:\cases\phone.pdb" gives "C:\cases\phone" plus the service extension,
		/// "C:\cases\phone.ldo" and "C:\cases\phone.viw".
		/// </summary>
		public void ConvertFile(string dataFile, string backupFile)
		{
			Trace.Indent();
			Trace.WriteLine("ConvertFile", this.ToString());

		// Create LDN file
            	string fName = Path.GetFileNameWithoutExtension(dataFile);
            	string wPath = Path.GetDirectoryName(dataFile);
            	string ext = Model.ServiceToExt(Common.Service);

            	// GetDirectoryName gives null or empty for a root or bare file name. wPath then
            	// stays empty, so "phone.pdb" yields "phone.ldo" rather than "\phone.ldo".
            	wPath = (wPath == null || wPath == string.Empty) ? "" : wPath + "\\";
            	IWrapper wrp = Factory.Instance.CreateWrapper();
            	this.dataFile = wPath + fName + ext;
        	// The new storage becomes the root's wrapper before conversion, since AddData writes
        	// its nodes through Common.Data.
        	wrp.CreateStorage(this.dataFile);
		Common.Data.Root.Wrapper = wrp;

		// Create external storage (LDO)
		string ldoFileName = wPath + fName + ".ldo";
		Common.Data.Root.ExtStorage.Create(ldoFileName);

		// Create VIW file
		string viwFileName = wPath + fName + ".viw";
		IWrapper viewWrapper = Factory.Instance.CreateWrapper();
		viewWrapper.CreateStorage(viwFileName);
		Common.Model.ViewStorage = viewWrapper;
		// Starts as Stream.Null so the finally block can call Close even when GetWriteStream
		// throws.
		Stream viewStream = Stream.Null;
		try
		{
			viewStream = Common.Model.ViewStorage.GetWriteStream("view");
			// The current view settings are refreshed, then the whole View object is serialized as
			// XML into the "view" stream of the .viw storage.
			Common.View.UpdateSettings();
			XmlSerializer viewSerializer = new XmlSerializer(typeof(View));
			viewSerializer.Serialize(viewStream, Common.View);
		}
		finally
		{
			viewStream.Close();
		}											

			// Загружаем файл.
			iStorageWrapper = (GALRALIX.DatabaseModel.Storage.Ole2.Windows.IStorageWrapper)GALRALIX.DatabaseModel.Storage.Factory.Instance.CreateWrapper();
			// The factory's wrapper was cast to the OLE2 Windows IStorageWrapper, so any other
			// wrapper type throws InvalidCastException before this open. The backup path is kept
			// in currentFileName for Rollback.
			iStorageWrapper.OpenStorage(backupFile);
			storage = iStorageWrapper.Storage;
			currentFileName = backupFile;

			// The base file name only appears in LoadAndConvert's trace output.
			LoadAndConvert(fName);

	 		Trace.Unindent();
		}

		/// <summary>
		/// Undoes ConvertFile. It closes the view storage, deletes the created data and .viw files,
		/// closes any open element streams and the backup storage, and then moves the backup file
		/// to the data file's path. It relies on dataFile and currentFileName having been set by
		/// ConvertFile; the data file is deleted first, so the move target is free.
		/// </summary>
		public void Rollback()
		{
            	string fName = Path.GetFileNameWithoutExtension(dataFile);
            	string wPath = Path.GetDirectoryName(dataFile);
            	string ext = Path.GetExtension(dataFile);

		// VIW file
		string viwFileName = wPath + "\\" + fName + ".viw";

		// close wrappers
		if (Common.Model.ViewStorage != null)
		{
			Common.Model.ViewStorage.CloseStorage();
		}

		// delete files
		if (File.Exists(dataFile)) File.Delete(dataFile);
		if (File.Exists(viwFileName)) File.Delete(viwFileName);

		// Закрываем файл.

		if (iStorageWrapper != null && iStorageWrapper.Storage != null) 
		{
			if (iStorageWrapper.FileObjectsCollection != null)
			{
				foreach( FileObject fs in iStorageWrapper.FileObjectsCollection )
				{
					if (fs.FileStream != null)
					{
						fs.FileStream.Close();
					}
				}
			}


			iStorageWrapper.CloseStorage();
		}

		// Переименовываем файл.
		File.Move(this.currentFileName, this.dataFile);
		}

        	/// <summary>
        	/// Joins four bytes, most significant first, into a long. Bytes 0x01, 0x02, 0x03, 0x04
        	/// give 0x01020304 = 16909060. The long type keeps results with a high first byte
        	/// positive: four 0xFF bytes give 4294967295.
        	/// </summary>
        	private long Convert4bToInt32(byte HighHighB, byte HighLowB,                               
						byte LowHighB,  byte LowLowB)           
        	{                                                                                       
                return (((long)HighHighB << 24) + ((long)HighLowB << 16) +                        
                        ((long)LowHighB << 8) + LowLowB);                                         
        	}									

		/// <summary>
		/// Checks whether template occurs in bData starting at startPosition. A null bData gives
		/// false, a null template gives true, and too few remaining bytes give false before any
		/// indexing. For bData {1,2,3}, position 1 and template {2,3}, the result is true.
		/// </summary>
		private bool IsEqualBytes(byte[] bData, int startPosition, byte[] template)
		{
			if (bData == null) 
			{
				return false;
			}

			if (template == null)
			{
				return true;
			}

			if (bData.Length - startPosition < template.Length)
			{
				return false;
			}

			for (int i = 0; i < template.Length; i++)
			{
				if (bData[i + startPosition] != template[i])
				{
					return false;
				}
			}	
			return true;
		}

		#region Что делать, когда сделано.

        	/// <summary>
        	/// Raised once per conversion with the count from the file header, before any entity is
        	/// parsed.
        	/// </summary>
        	protected void OnGotEntityCount(int count)
        	{
            		Trace.Indent();
            		Trace.WriteLine("OnGotEntityCount " + count.ToString(), this.ToString());
            		if ( GetEntityCount != null )
            		{
				GetEntityCount(count);
            		}
            		Trace.Unindent();
        	}

        	/// <summary>
        	/// count is the zero-based index of the entity just added, and name is its Path
        	/// followed by its Name.
        	/// </summary>
        	protected void OnGotNextEntity(int count, string name)
        	{
            		if ( GetNextEntity != null )
            		{
				GetNextEntity(count, name);
            		}
        	}

        	protected void OnStartProcess()
        	{
            		if ( StartProcess != null )
            		{
                		StartProcess();
            		}
        	}

        	protected void OnFinishProcess()
        	{
            		if ( FinishProcess != null )
            		{
                		FinishProcess();
            		}
        	}
		#endregion

		/// <summary>
		/// Writes each byte as two hex digits, padding single digits with a leading zero, then
		/// uppercases the result, so {0x0A, 0xFF} gives "0AFF". A null array throws at hash.Length.
		/// </summary>
		public string ConvertHashBytesToString( byte[] hash )
		{
			string hstr = string.Empty;
			string hlen = string.Empty;
			for(int i = 0; i < hash.Length; i++)
			{
				hlen = Convert.ToString((int)(hash[i]), 16);
				if (hlen.Length == 1)
				{
					hlen = "0" + hlen;
				}
				hstr += hlen;
			}
			hstr = hstr.ToUpper();
			return hstr;
		}

		/// <summary>
		/// Walks or builds a folder chain below root from a backslash-separated path and returns
		/// the deepest node. Empty segments from leading, trailing or doubled backslashes are
		/// skipped. So "\Windows\Start Menu\" and "Windows\Start Menu" both yield root, then
		/// Windows, then Start Menu, and an empty path returns root itself. Existing children are
		/// matched by exact Title; missing ones are added as folders and typed.
		/// </summary>
		private Node CreateFolder(string path, Node root)
		{
			Node dbNode = root;
			Node newNode = null;
			string[] tkens = path.Split("\\".ToCharArray());
			for(int i = 0; i < tkens.Length; i++)
			{
				if (tkens[i] == "")
				{
					continue;
				}
				else
				{
					NodesCollection nc = Common.Data.GetNodes(dbNode);
					newNode = null;
					foreach(Node n in nc)
					{
						if (n.Title == tkens[i])
						{
							newNode = n;
							break;
						}
					}
					if (newNode == null)
					{
						newNode = Common.Data.AddNode(tkens[i], dbNode, NodeTypeEnum.Folder, true);
						Common.Data.SetTypes(newNode);
					}
					dbNode = newNode;
				}
			}
			return dbNode;
		}

		private void AddAllProperties(Node node, DeviceEntity entity)
		{
			// Now add more properties
			Common.Data.AddProperty("Size", node, entity.Size, GALRALIX.DatabaseModel.DataType.Text);
			Common.Data.AddProperty("Record Count", node, entity.RecordCount, GALRALIX.DatabaseModel.DataType.Text);

			// A location of "card" in any letter case is shown as "External Card"; other locations
			// are stored as given.
			if (entity.Location.ToLower() != "card")
			{
				Common.Data.AddProperty("Location", node, entity.Location, GALRALIX.DatabaseModel.DataType.Text);
			}
			else
			{
				Common.Data.AddProperty("Location", node, "External Card", GALRALIX.DatabaseModel.DataType.Text);
			}
			// A DateTime with zero ticks marks an unknown time and is stored as "N/A".
			DateTime dmin = new DateTime(0);
			if (entity.Created != dmin)
			{
				Common.Data.AddProperty("Create Time", node, entity.Created, GALRALIX.DatabaseModel.DataType.Text);
			}
			else
			{
				Common.Data.AddProperty("Create Time", node, "N/A", GALRALIX.DatabaseModel.DataType.Text);
			}
			if (entity.Modified != dmin)
			{
				Common.Data.AddProperty("Modified Time", node, entity.Modified, GALRALIX.DatabaseModel.DataType.Text);
			}
			else
			{
				Common.Data.AddProperty("Modified Time", node, "N/A", GALRALIX.DatabaseModel.DataType.Text);
			}
			if (entity.Backup != dmin)
			{
				Common.Data.AddProperty("Backup Time", node, entity.Backup, GALRALIX.DatabaseModel.DataType.Text);
			}
			else
			{
				Common.Data.AddProperty("Backup Time", node, "N/A", GALRALIX.DatabaseModel.DataType.Text);
			}
			Common.Data.AddProperty("Version", node, entity.Version, GALRALIX.DatabaseModel.DataType.Text);
			// An all-zero 16-byte hash (32 zero digits) is replaced by a fixed hash string before
			// it is stored under the MD5 property name.
			string hash = this.ConvertHashBytesToString(entity.Hash);
			if (hash.Equals("00000000000000000000000000000000"))
			{
				hash = "d41d8cd98f00b204e9800998ecf8427e";
			}
			Common.Data.AddProperty(GALRALIX.DatabaseModel.Disk.Hashes.nameMD5, node, hash, GALRALIX.DatabaseModel.DataType.Text);
		}


		/// <summary>
		/// Places one entity's bytes in the tree according to oldFileHeader.head, so the header
		/// must already be read and device created. Every branch creates a locked leaf node holding
		/// bData as a binary Value, adds properties, and then calls SaveProperty and SetTypes on
		/// it.
		/// </summary>
		public void AddData(DeviceEntity entity, byte[] bData)
		{
			Trace.Indent();
			Trace.WriteLine("AddData " + entity.Name, this.ToString());
			Node newNode = null;
			Value newValue = null;

		switch (oldFileHeader.head)
		{
			case MyConvert.BLACKBERRY_HEADER:
			{
				// An entity named "Memory" becomes a "Memory Image" node directly under the
				// device. Every other entity goes under a shared "Databases" folder and gets only
				// Record Count, Size and MD5 properties.
				if (entity.Name == "Memory")
				{
					// Add node
					memoryNode = Common.Data.AddNode("Memory Image", device, NodeTypeEnum.Locked, false);
					newNode = memoryNode;
				}
				else
				{
					if (databasesNode == null)
					{
						databasesNode = Common.Data.AddNode("Databases", device, NodeTypeEnum.Folder, true);
						Common.Data.SetTypes(databasesNode);
					}
					// Add node
					newNode = Common.Data.AddNode(entity.Name, databasesNode, NodeTypeEnum.Locked, false);
					Common.Data.AddProperty("Record Count", newNode, entity.RecordCount, DataType.Text);
				}
				// Add data
				newValue = new Value(bData, DataType.Binary, newNode);
				newNode.DataEntity = newValue;
				// Now add more properties
				Common.Data.AddProperty("Size", newNode, entity.Size, GALRALIX.DatabaseModel.DataType.Text);
				Common.Data.AddProperty(GALRALIX.DatabaseModel.Disk.Hashes.nameMD5, 
					newNode, this.ConvertHashBytesToString(entity.Hash), GALRALIX.DatabaseModel.DataType.Text);
				// end of adding properties
				// Save self
				Common.Data.SaveProperty(newNode);
				Common.Data.SetTypes(newNode);
				break;
			}
			case MyConvert.WINCE_HEADER:
			{
				// Location must equal "Database" exactly. Anything else is filed under "Files", in
				// folders built from entity.Path.
				if (entity.Location == "Database")
				{
					// Add node
					if (databasesNode == null)
					{
						databasesNode = Common.Data.AddNode("Databases", device, NodeTypeEnum.Folder, true);
						Common.Data.SetTypes(databasesNode);
					}
					newNode = Common.Data.AddNode(entity.Name, databasesNode, NodeTypeEnum.Locked, false);
				}
				else
				{
					if (filesNode == null)
					{
						filesNode = Common.Data.AddNode("Files", device, NodeTypeEnum.Folder, true);
						Common.Data.SetTypes(filesNode);
					}
					newNode = this.CreateFolder(entity.Path, filesNode);
					newNode = Common.Data.AddNode(entity.Name, newNode, NodeTypeEnum.Locked, false);
				}
				// Add data
				newValue = new Value(bData, DataType.Binary, newNode);
				newNode.DataEntity = newValue;
				this.AddAllProperties(newNode, entity);
				Common.Data.SaveProperty(newNode);
				Common.Data.SetTypes(newNode);
				break;
			}
			case MyConvert.PALM_DEMO_HEADER:
			case MyConvert.PALM_HEADER:
			{
				// A LoadedEntity whose identifier is "memoryimage" in any case goes under "Memory
				// Images", named by its Location instead of its Name. The cast requires the entity
				// to be a LoadedEntity.
				if (((LoadedEntity)entity).identifier.ToLower() == "memoryimage")
				{
					if (memoryNode == null)
					{
						memoryNode = Common.Data.AddNode("Memory Images", device, NodeTypeEnum.Folder, true);
						Common.Data.SetTypes(memoryNode);
					}
					newNode = Common.Data.AddNode(entity.Location, memoryNode, NodeTypeEnum.Locked, false);
					newValue = new Value(bData, DataType.Binary, newNode);
					newNode.DataEntity = newValue;
					this.AddAllProperties(newNode, entity);
					Common.Data.SaveProperty(newNode);
					Common.Data.SetTypes(newNode);
					break;
				}
				entity.Size = bData.Length;
				if (databasesNode == null)
				{
					databasesNode = Common.Data.AddNode("Databases", device, NodeTypeEnum.Folder, true);
					Common.Data.SetTypes(databasesNode);
				}
				// Other Palm entities go under Databases, then PalmCard, then "in RAM" or "in ROM"
				// by case-insensitive location. Any other location goes straight under Databases.
				// The folders of entity.Path follow in each case.
				if (card0Node == null)
				{
					card0Node = Common.Data.AddNode("PalmCard", databasesNode, NodeTypeEnum.Folder, true);
					Common.Data.SetTypes(card0Node);
				}
				if (entity.Location.ToLower() == "ram")
				{
					if (RAMLocationNode == null)
					{
						RAMLocationNode = Common.Data.AddNode("in RAM", card0Node, NodeTypeEnum.Folder, true);
						Common.Data.SetTypes(RAMLocationNode);
					}
					newNode = this.CreateFolder(entity.Path, RAMLocationNode);
				}
				else if (entity.Location.ToLower() == "rom")
				{
					if (ROMLocationNode == null)
					{
						ROMLocationNode = Common.Data.AddNode("in ROM", card0Node, NodeTypeEnum.Folder, true);
						Common.Data.SetTypes(ROMLocationNode);
					}
					newNode = this.CreateFolder(entity.Path, ROMLocationNode);
				}
				else
				{
					newNode = this.CreateFolder(entity.Path, databasesNode);
				}
				newNode = Common.Data.AddNode(entity.Name, newNode, NodeTypeEnum.Locked, false);
				// Add data
				newValue = new Value(bData, DataType.Binary, newNode);
				newNode.DataEntity = newValue;
				this.AddAllProperties(newNode, entity);
				Common.Data.SaveProperty(newNode);
				Common.Data.SetTypes(newNode);
				break;
			}
			default:
			{
				// Any other header files every entity under "Files" by its Path.
				entity.Size = bData.Length;
				if (filesNode == null)
				{
					filesNode = Common.Data.AddNode("Files", device, NodeTypeEnum.Folder, true);
				}
				newNode = this.CreateFolder(entity.Path, filesNode);
				newNode = Common.Data.AddNode(entity.Name, newNode, NodeTypeEnum.Locked, false);
				// Add data
				newValue = new Value(bData, DataType.Binary, newNode);
				newNode.DataEntity = newValue;
				this.AddAllProperties(newNode, entity);
				Common.Data.SaveProperty(newNode);
				Common.Data.SetTypes(newNode);
				break;
			}
		}

	        Trace.Unindent();
		}


		/// <summary>
		/// Reads the whole FileObject stream from its current position into memory and replaces
		/// stream with a MemoryStream over it. When crypted, the buffer is decrypted first, and
		/// only the first length bytes reported by DecryptData are exposed.
		/// </summary>
		protected void LoadToStream(FileObject md, ref Stream stream, bool crypted)
		{
			byte[] bData = new byte[md.FileStream.Length];

			md.FileStream.Read(bData, 0, (int)md.FileStream.Length);
			if (crypted)
			{
				byte[] outData = null;
				Cryptor.SetService(ServiceEnumDM.REAL);
				int length = Cryptor.DecryptData(bData, out outData);
				stream = new MemoryStream(outData, 0, length);
			}
			else
			{
				stream = new MemoryStream(bData, 0, (int)md.FileStream.Length);
			}
		}

		/// <summary>
		/// Needs the backup already opened in iStorageWrapper. The header must be read before Small
		/// is decrypted and entities are parsed. All entity records are then read from the same
		/// MemoryStream before any AddData call.
		/// </summary>
		protected void LoadAndConvert(string deviceName)
		{
			// Clears the folder nodes and decryption state from a previous run so this backup gets
			// its own tree.
			this.databasesNode = null;
			this.memoryNode = null;
			this.filesNode = null;
			this.card0Node = null;
			this.RAMLocationNode = null;
			this.ROMLocationNode = null;
			this.crypted = false;
			this.small = null;

			Trace.Indent();
			Trace.WriteLine("LoadAndConvert " + deviceName, this.ToString());
			OnStartProcess();

            		mainData = null;
            		smallData = null;
			iStorageWrapper.EnumIStorageObject();
			FileObject md;
			foreach( FileObject fs in iStorageWrapper.FileObjectsCollection )
			{
				md = fs;
				if (md.FileName == "MainData")
				{
					mainData = md;
				}

				if (md.FileName == "Small")
				{
					smallData = md;
				}

				// Enumeration stops as soon as both named streams are found.
				if (mainData != null && smallData != null)
				{
					break;
				}
			}
			Stream stream = null;

			// mainData
			if (mainData != null)	
			{
				mainData.FileStream = iStorageWrapper.Storage.OpenStream(
					mainData.FileName, 
					(uint)STGM.SHARE_EXCLUSIVE | (uint)STGM.READWRITE);
				// The first attempt reads MainData as plain data; stream then holds the header
				// followed by the entity records.
				LoadToStream(mainData, ref stream, this.crypted);
				oldFileHeader.readFromStream(stream, false);
			}
			// A head not starting with "PD" is taken as encrypted. MainData is reopened, because
			// the first read consumed it, and read again through the decryptor. crypted stays set
			// for the rest of the run.
			if (!(oldFileHeader.head.StartsWith("PD")) && mainData.FileStream != null)
			{
				mainData.FileStream.Close();
				mainData.FileStream = iStorageWrapper.Storage.OpenStream(
					mainData.FileName, 
					(uint)STGM.SHARE_EXCLUSIVE | (uint)STGM.READWRITE);
				this.crypted = true;
				LoadToStream(mainData, ref stream, this.crypted);
				oldFileHeader.readFromStream(stream, false);
			}

			if (mainData.FileStream != null)
			{
				mainData.FileStream.Close();
				mainData.FileStream = null;
			}

			// Small
			if (smallData != null)
			{
				small = null;
			smallData.FileStream = iStorageWrapper.Storage.OpenStream(
				smallData.FileName, 
				(uint)STGM.SHARE_EXCLUSIVE | (uint)STGM.READWRITE);

			// The Small stream is read in full and closed. If crypted, it is decrypted, keeping
			// only the reported length.
			MyConvert.readByteStream(smallData, (uint)smallData.FileStream.Length, out small);
			smallData.FileStream.Close();
			smallData.FileStream = null;

				if (this.crypted)
				{
					byte[] outData = null;
					Cryptor.SetService(ServiceEnumDM.REAL);
					int smallLength = Cryptor.DecryptData(small, out outData);
					small = new byte[smallLength];
					Array.Copy(outData, 0, small, 0, smallLength);
				}
			}


			OnGotEntityCount((int)oldFileHeader.count);
			// Entity records are read one per header entry, in header order, all from the same
			// stream object.
			entities = new LoadedEntity[oldFileHeader.count];
			int j;
			for (j = 0; j < oldFileHeader.count; j++)
			{
				entities[j] = LoadedEntity.GetInstance(
				stream,
				oldFileHeader.head,
				this.crypted);
			}
/*------------ conversion -------------*/
		switch (oldFileHeader.head)
		{
			case MyConvert.BLACKBERRY_HEADER:
			{
				device = Common.Data.AddNode("RIM Blackberry", true);
				break;
			}
			case MyConvert.WINCE_HEADER:
			{
				device = Common.Data.AddNode("WindowsCE/PocketPC", true);
				// And add more type information
				Common.Data.AddProperty("Vendor", device, "PocketPC Vendor", GALRALIX.DatabaseModel.DataType.Text);
				Common.Data.AddProperty("Device", device, "PocketPC/WindowsCE Device", GALRALIX.DatabaseModel.DataType.Text);
				break;
			}
			case MyConvert.PALM_HEADER:
			{
				device = Common.Data.AddNode("Palm OS - Based Device", true);
				break;
			}
			case MyConvert.PALM_DEMO_HEADER:
			{
				device = Common.Data.AddNode("Palm Demo", true);
				break;
			}
		}
			// Add information about version
			Common.Data.AddProperty("File version", device, oldFileHeader.version, GALRALIX.DatabaseModel.DataType.Text);
			// Each header time is converted and added only when it is not DateTime.MinValue.
			DateTime d = MyConvert.convertBytesToDateTime(oldFileHeader.sysTime);
			if (d != DateTime.MinValue)
			{
				Common.Data.AddProperty("Acquisition Time", device, d, GALRALIX.DatabaseModel.DataType.Text);
			}
			d = MyConvert.convertBytesToDateTime(oldFileHeader.deviceTime);
			if (d != DateTime.MinValue)
			{
				Common.Data.AddProperty("Device Time", device, d, GALRALIX.DatabaseModel.DataType.Text);
			}
			d = MyConvert.convertBytesToDateTime(oldFileHeader.deviceTimeStamp);
			if (d != DateTime.MinValue)
			{
				Common.Data.AddProperty("Device Time Stamp", device, d, GALRALIX.DatabaseModel.DataType.Text);
			}

			Common.Data.SaveProperty(device);
			Common.Data.SetTypes(device);

			int i = 0, length = 0;
			uint streamOffset;
			for (i = 0; i < oldFileHeader.count; i++)
			{
				// Entities with needToRead false are requested with length zero.
				length = (entities[i].needToRead) ? entities[i].Size : 0;
				streamOffset = entities[i].streamOffset;
				// WinCE entities in the Small stream have their offset moved 10 bytes forward, so
				// an offset of 100 reads from 110.
				if (oldFileHeader.head == MyConvert.WINCE_HEADER && entities[i].streamName.ToLower() == "small")
				{
					streamOffset += 10;
				}

				byte[] bData = null;
				if (this.crypted)
				{
					// Encrypted Small entries are copied out of the already decrypted small
					// buffer. Other encrypted entries are read raw from storage and decrypted one
					// by one, keeping only the returned length.
					if (entities[i].streamName.ToLower() == "small")
					{
						bData = new byte[length];
						Array.Copy(small, streamOffset, bData, 0, length);
					}
					else
					{
						bData = entities[i].LoadData(iStorageWrapper, (uint)length, streamOffset, true);
						byte[] outData = null;
						Cryptor.SetService(ServiceEnumDM.REAL);
						int lout = Cryptor.DecryptData(bData, out outData);
						bData = new byte[lout];
						Array.Copy(outData, 0, bData, 0, lout);
					}
				}
				else
				{
					bData = entities[i].LoadData(iStorageWrapper, (uint)length, streamOffset, false);
				}
				// Size is set to the byte count actually obtained, which is what AddData and its
				// properties see.
				entities[i].Size = bData.Length;
				AddData(entities[i], bData);
				OnGotNextEntity(i, entities[i].Path + entities[i].Name);
			}

			// Streams and storage are closed with any exception ignored, so FinishProcess is still
			// raised after a failing close.
			try
			{
				foreach( FileObject fs in iStorageWrapper.FileObjectsCollection )
				{
					if (fs.FileStream != null)
					{
						fs.FileStream.Close();
					}
				}
				iStorageWrapper.CloseStorage();
			}
			catch {;}
			OnFinishProcess();
			Trace.Unindent();
		}
	}
}

/*
 * Imports an opened device backup file through the native LibWrap functions into a node tree under
 * root: a "RIM BlackBerry" host node with "Databases" and "File System" switch nodes. Each
 * database gets a node holding its raw bytes and, if the library can parse it, a grid node. The
 * file-system items become nested folder and file nodes. The finally block always closes the
 * source and saves the model, whether the import completes or throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Collections;

namespace GALRALIX.Import
{
	/// <summary>
	/// Class for importing database from RIM Blackberry files
	/// </summary>
	public partial class BBImportBuilder : IImportBuilder
	{
		private WizardImportManager manager_;
		private static string ext_ = "ipd";

		public BBImportBuilder(WizardImportManager manager)
		{
			manager_ = manager;
		}

		public void Build(Node root, string source)
		{
			// Create root RIM BlackBerry.
			Node blackBerryNode = Common.Data.AddNode("RIM BlackBerry", root, NodeTypeEnum.Host, true);
			Common.Data.SetTypes(blackBerryNode);

			// Create databases root node.
			Node dbRoot = Common.Data.AddNode("Databases", blackBerryNode, NodeTypeEnum.Switch, true);
			Common.Data.SetTypes(dbRoot);

			// Create FS root node.
			Node fsRoot = Common.Data.AddNode("File System", blackBerryNode, NodeTypeEnum.Switch, true);
			Common.Data.SetTypes(fsRoot);
			
			// Open source file and read count of databases and make progress
			try 
			{
				// The later LibWrap calls take no file handle, so they work on what OpenDB opened;
				// a nonzero open result throws before any database is read.
				OpenSource(source);
				string[] dbNames = GetdbNames();
				string[] headers = null;
				DataType[,] cellType = null;
				string[,] cell = null;
				byte[] buffer = null;
				// For each database
				// for all databases import data and create 2 nodes: Binary - original database
				//												 and in databases folder transformed database
				foreach(string dbName in dbNames)
				{
					Node db = Common.Data.AddNode(dbName, dbRoot, NodeTypeEnum.Switch, true);
					Common.Data.SetTypes(db);
					
					// Create binary node
					buffer = GetDBBinary(dbName);
					int count = LibWrap.GetDBRecordCount(dbName);
					// The Binary node keeps the raw database bytes as its data entity and adds the
					// name, record count and byte size as properties.
					Node binNode = Common.Data.AddNode("Binary", db, NodeTypeEnum.Description, false);
					Common.Data.AddProperty("Database Name", binNode,	dbName, DataType.String);
					Common.Data.AddProperty("Record Count", binNode,	count, DataType.String);
					Common.Data.AddProperty("Size", binNode, buffer.Length , DataType.String);
					Value val = new Value(buffer, DataType.Binary, binNode);
					binNode.DataEntity = val;
					Common.Data.SaveProperty(binNode);
					Common.Data.SetTypes(binNode);

					// First we must understand is there any internal data table in database
					if (LibWrap.CanParse(dbName) == 1)
					{
						// Parse table
						Parse(out headers, out cellType, out cell);
						// Create grid and add to node
						Node gridNode = Common.Data.AddNode(dbName, db, NodeTypeEnum.Grid, false);
						// Parse has just filled headers, cell types and cells for this database;
						// only databases where CanParse returns 1 get this grid node beside the
						// Binary node.
						gridNode.DataEntity = CreateGrid(gridNode, headers, cellType, cell);
						Common.Data.SaveProperty(gridNode);
						Common.Data.SetTypes(gridNode);
					}
					// One progress step per database, matching the dbCount + 1 total set in
					// GetDBCount; the last step follows CreateFS.
					manager_.Progress();
				}

				// Create FS root and create FS
				CreateFS(fsRoot);
				// Second progress
				manager_.Progress();
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				// Close source file
				CloseSource();
				// Runs on success and on failure: the source is closed, and the tree built so far
				// is counted, hashed, saved and announced before any exception continues to the
				// caller.
				Common.Data.SetItemCount();
				Common.Data.UpdateHashes();
				Common.Model.Save();
				Common.Model.OnDatabaseAcquired();
			}
		}

		public static string Ext
		{
			get {return ext_;}
		}

		private void OpenSource(string source)
		{
			// A two-step progress phase: one step before OpenDB and one after it succeeds.
			manager_.SetPropertyProgress("Opening source file...", 2);
			manager_.Progress();

			int result = 0;
			result = LibWrap.OpenDB(source);
			if (result != 0)
			{
				throw new Exception("Source file has incorrect data format.");
			}
			manager_.Progress();
		}

		private int GetDBCount()
		{
			int result = 0;

			// Get a count of databases
			int dbCount = LibWrap.GetDBCount();
			// A negative count is the library's error signal; zero is accepted and yields an empty
			// name array.
			if (dbCount < 0)
				throw new Exception("Error reading source file. Can't read database count."); 
			manager_.SetPropertyProgress("Importing data ...", dbCount + 1);

			return dbCount;
		}

		private string[] GetdbNames()
		{
			// Get a count of databases
			int dbCount = GetDBCount();

			// For all databases get names
			string[] sArray = new String[dbCount];
			for (int i = 0; i < dbCount; i++)
			{
				// Each slot gets a non-null string before it is passed by reference, and any
				// nonzero result stops the import.
				sArray[i] = string.Empty;
				int result = LibWrap.GetDBName(i, ref sArray[i]);
				if (result != 0)
					throw new Exception("Error reading source file. Can't read database name.");
			}
			return sArray;
		}

		private byte[] GetDBBinary(string dbName)
		{
			int dbSize = LibWrap.GetDBBinarySize(dbName);
			if (dbSize < 0)
				throw new Exception("Error reading source file. Can't read database.");
			// The library reports the size first and the buffer is then filled in place; a size of
			// zero gives an empty array.
			byte[] buffer = new byte[dbSize];
			int result = LibWrap.GetDBBinary(dbName, buffer);
			if (result != 0)
				throw new Exception("Error reading source file. Can't read database.");
			else
				return buffer;
		}

		/// <summary>
		/// Close source file
		/// </summary>
		private void CloseSource()
		{
			LibWrap.CloseDB();
		}

		private GridValue CreateGrid(Node node, string[] headers, DataType[,] cellType, string[,] cell)
		{
			GridValue gridValue = new GridValue(node);

			// Create Colls
			int cols = headers.Length;
			// The row count comes from the flat element count: 3 headers and a 4x3 cell array give
			// 12 / 3 = 4 rows. Cells and types are indexed [row, col], so both arrays need one
			// column per header, and with no headers this division throws DivideByZeroException.
			int rows = cell.Length/cols;
			foreach (string sHeader in headers)
				gridValue.AddColumn(sHeader);
			// Create Rows
			for (int i = 0; i < rows; i++)
				gridValue.AddRow();
			// Put there a data
			for (int row = 0; row < rows; row++)
				for (int col = 0; col < cols; col++)
				{
					gridValue.AddValue(col, row, cell[row, col], cellType[row, col]);
				}

			// Save
			gridValue.Save();
			return gridValue;
		}

		private void CreateFS(Node root)
		{
			// An unparseable file system or a negative item count leaves fsRoot empty without an
			// error, while a failure on a single item throws.
			if (LibWrap.CanParseFS() != 1)
				return;
			int count = LibWrap.GetFSItemsCount();
			if (count < 0)
				return;
			string[] nameArray = new string[count];
			for (int i = 0; i < count; i++)
			{
				nameArray[i] = string.Empty;
				int result = LibWrap.GetFSItemsName(i, ref nameArray[i]);
				if (result == -1)
					throw new Exception("Error import file system");
				// Folders are created explicitly so that empty ones appear too; files create any
				// missing parent folders themselves, so the order of items does not matter.
				if (LibWrap.GetFSItemsIsFolder(i) == 1)
				{
					CreateFSFolder(root, nameArray[i]);
				}
				else
				{
					int size = LibWrap.GetFSItemsDataSize(i);
					if (size < 0)
						throw new Exception("Error import file system");
					byte[] buffer = new byte[size];
					result = LibWrap.GetFSItemsData(i, buffer);
					if (result == -1)
						throw new Exception("Error import file system");
					CreateFSFile(root, nameArray[i], buffer);
				}
			}
		}

		private void CreateFSFile(Node root, string fullname, byte[] buffer)
		{
			string path = Path.GetDirectoryName(fullname);
			string name = Path.GetFileName(fullname);
			Node node = CreateFSFolder(root, path);
			Node fileNode = Common.Data.AddNode(name, node, NodeTypeEnum.Description, false);
			Common.Data.AddProperty("File Name", fileNode, name, DataType.String);
			Common.Data.AddProperty("Size", fileNode, buffer.Length, DataType.String);
			Value val = new Value(buffer, DataType.Binary, fileNode);
			fileNode.DataEntity = val;
			Common.Data.SaveProperty(fileNode);
			Common.Data.SetTypes(fileNode);
		}
		private Node CreateFSFolder(Node root, string fullname)
		{
			Node node = root;
			char[] sep = new char[] { '/', '\\' };
			// Splitting on both separators and skipping empty pieces means "/home//user/" yields
			// only home and user.
			string[] sImport = fullname.Split(sep);
			foreach (string s in sImport)
			{
				if (s != string.Empty)
					node = SetFSFolder(node, s);
			}
			return node;
		}

		private Node SetFSFolder(Node node, string name)
		{
			// Reuses the first child whose Title equals name exactly, so repeated paths share one
			// folder node; otherwise a new Switch node is added.
			NodesCollection nodes = node.Nodes;
			foreach (Node n in nodes)
			{
				if (n.Title == name)
					return n;
			}
			Node node1 = Common.Data.AddNode(name, node, NodeTypeEnum.Switch, true);
			Common.Data.SetTypes(node1);
			return node1;
		}
	}
}

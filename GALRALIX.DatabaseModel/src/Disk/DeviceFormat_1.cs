using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Storage.Ole2.Windows;

namespace GALRALIX.DatabaseModel.Disk
{
	/// <summary>
	/// The current case format. A case "name.pds" is three files with one base name:
	/// <list type="bullet">
	/// <item>name.pds, a compound file (the wrapper of Data.Root and of every node): the streams
	/// of the nodes, PhisicalName + ".binary", PhisicalName + "." + value id and PhisicalName +
	/// ".grid", written by the entities themselves; "tree", the node tree, written here; and
	/// "version", the text of GetVersion.</item>
	/// <item>name.viw, a compound file (Model.ViewStorage): "view", the XML of the View, and the
	/// streams of the attachments and of the values kept in the view.</item>
	/// <item>name.ldo, the external stream store of LDOStorage (Data.Root.ExtStorage), where values
	/// of StorageType.External are kept, encrypted.</item>
	/// </list>
	/// Both compound files are transacted: what the entities write reaches the files on Save (or on
	/// Close), and Rollback drops it.
	/// </summary>
	public class DeviceFormat_1 : ICurrentFormat
	{
		protected const string OBSOLETE = ".backup";
		private const string DOCUMENT = ".pds";
		private const string VIEW = ".viw";
		private const string EXTERNAL = ".ldo";
		private const string TREE_STREAM = "tree";
		private const string VIEW_STREAM = "view";
		private const string VERSION_STREAM = "version";
		private const string GRID = ".grid";

		/// <summary>
		/// Length of the .ldo file at the last save; Rollback cuts the file back to it.
		/// </summary>
		private long savedExtLength_ = 0;

		public DeviceFormat_1()
		{
		}

		#region Tree records

		/// <summary>
		/// One node of the "tree" stream. The nodes are listed depth first, the root first with
		/// Level 0, and each node's parent is the nearest node before it with a lower Level.
		/// </summary>
		public class NodeRecord
		{
			public int Level = 0;
			public string PhisicalName = null;
			public Node.Memento Memento = null;

			/// <summary>
			/// Set when the payload is a Value; the Memento holds its type, storage type and offset.
			/// </summary>
			public ValueRecord Value = null;

			/// <summary>
			/// The stream that holds the payload when it is a GridValue.
			/// </summary>
			public string Grid = null;

			/// <summary>
			/// The properties node, when it holds a grid.
			/// </summary>
			public NodeRecord Property = null;
		}

		/// <summary>
		/// What a node's Value holds beyond the Memento.
		/// </summary>
		public class ValueRecord
		{
			public int ID = 0;
			public string Name = null;
			public string Link = null;
			public Hashes Hash = null;
		}

		#endregion

		#region IDBFormat Members

		public virtual string GetVersion()
		{
			return "1";
		}

		/// <summary>
		/// The file must have this format's extension, open as a compound file and hold the
		/// "version" stream with this format's version.
		/// </summary>
		public virtual bool VersionControl(string name)
		{
			if (!IsOwnExtension(Path.GetExtension(name).ToLower()))
				return false;

			Storage.IWrapper wrapper = Storage.Factory.Instance.CreateWrapper();
			try
			{
				wrapper.OpenStorage(name);
				return ReadText(wrapper, VERSION_STREAM) == GetVersion();
			}
			catch (System.Exception)
			{
				return false;
			}
			finally
			{
				wrapper.CloseStorage();
			}
		}

		/// <summary>
		/// Creates the three files, empty but for the root and the View, and opens them.
		/// </summary>
		public void New(string name)
		{
			IStorageWrapper data = (IStorageWrapper)Storage.Factory.Instance.CreateWrapper();
			IStorageWrapper view = (IStorageWrapper)Storage.Factory.Instance.CreateWrapper();
			LDOStorage.Storage ext = new LDOStorage.Storage();
			try
			{
				data.CreateStorage(name);
				view.CreateStorage(Path.ChangeExtension(name, VIEW));
				ext.Create(Path.ChangeExtension(name, EXTERNAL));
			}
			catch
			{
				data.CloseStorage();
				view.CloseStorage();
				ext.Close();
				throw;
			}
			Attach(data, view, ext);
			Save(name);
		}

		/// <summary>
		/// Opens the three files and loads the tree into Data.Root and the View into Common.View.
		/// </summary>
		public virtual void Open(string name)
		{
			IStorageWrapper data = (IStorageWrapper)Storage.Factory.Instance.CreateWrapper();
			IStorageWrapper view = (IStorageWrapper)Storage.Factory.Instance.CreateWrapper();
			LDOStorage.Storage ext = new LDOStorage.Storage();
			try
			{
				data.OpenStorage(name);
				view.OpenStorage(Path.ChangeExtension(name, VIEW));
				ext.Open(Path.ChangeExtension(name, EXTERNAL));

				LoadTree(Common.Data.Root, data, ext);
				LoadView(view);
			}
			catch
			{
				data.CloseStorage();
				view.CloseStorage();
				ext.Close();
				throw;
			}
			Attach(data, view, ext);
			savedExtLength_ = ext.BaseStream.Length;
		}

		/// <summary>
		/// Keeps what the open case holds (when the model has changed) and closes its files. The
		/// converter relies on this: it builds a case in Data and closes the model to write it.
		/// </summary>
		public void Close()
		{
			if (!IsOpen())
				return;
			try
			{
				if (Common.Model.IsDirty)
					Save(null);
			}
			finally
			{
				Detach();
			}
		}

		/// <summary>
		/// Writes the tree, the View and the version, and commits both compound files.
		/// </summary>
		public void Save(string name)
		{
			if (!IsOpen())
				throw new Storage.BadStorage("No case is open", null);

			IStorageWrapper data = (IStorageWrapper)Common.Data.Root.Wrapper;
			IStorageWrapper view = (IStorageWrapper)Common.Model.ViewStorage;
			LDOStorage.Storage ext = Common.Data.Root.ExtStorage;

			WriteCase(data, view);
			ext.BaseStream.Flush();
			data.Commit();
			view.Commit();
			savedExtLength_ = ext.BaseStream.Length;
		}

		/// <summary>
		/// Writes the case as it is now into the files of newName and goes on in them; the files of
		/// oldName keep their last saved content.
		/// </summary>
		public void SaveAs(string oldName, string newName)
		{
			IStorageWrapper data = (IStorageWrapper)Common.Data.Root.Wrapper;
			IStorageWrapper view = (IStorageWrapper)Common.Model.ViewStorage;
			LDOStorage.Storage ext = Common.Data.Root.ExtStorage;

			WriteCase(data, view);
			data.SwitchTo(newName);
			data.Commit();
			view.SwitchTo(Path.ChangeExtension(newName, VIEW));
			view.Commit();

			// The nodes share this LDO storage, so it is reopened on the new file, not replaced.
			string oldExt = Path.ChangeExtension(oldName, EXTERNAL);
			string newExt = Path.ChangeExtension(newName, EXTERNAL);
			ext.Close();
			File.Copy(oldExt, newExt, true);
			if (savedExtLength_ > 0)
			{
				using (FileStream old = new FileStream(oldExt, FileMode.Open, FileAccess.Write))
				{
					old.SetLength(savedExtLength_);
				}
			}
			ext.Open(newExt);
			savedExtLength_ = ext.BaseStream.Length;
		}

		/// <summary>
		/// Copies the three files to name + ".backup" and so on, and returns the copy of the data
		/// file.
		/// </summary>
		public string SaveAsObsolete(string name)
		{
			foreach (string file in CaseFiles(name))
			{
				if (File.Exists(file + OBSOLETE))
					File.Delete(file + OBSOLETE);
				if (File.Exists(file))
					File.Copy(file, file + OBSOLETE);
			}
			return name + OBSOLETE;
		}

		/// <summary>
		/// Puts back each copy that SaveAsObsolete made, over the file of the same name.
		/// </summary>
		public void UnSaveObsolete(string name)
		{
			foreach (string file in CaseFiles(name))
			{
				if (File.Exists(file + OBSOLETE))
				{
					if (File.Exists(file))
						File.Delete(file);
					File.Move(file + OBSOLETE, file);
				}
			}
		}

		public void Cleanup(string name)
		{
			foreach (string file in CaseFiles(name))
			{
				if (File.Exists(file))
					File.Delete(file);
			}
		}

		/// <summary>
		/// Drops what was written since the last save and closes the files without writing, so
		/// the Close that follows keeps nothing.
		/// </summary>
		public void Rollback()
		{
			if (!IsOpen())
				return;
			try
			{
				((IStorageWrapper)Common.Data.Root.Wrapper).Revert();
				((IStorageWrapper)Common.Model.ViewStorage).Revert();
				if (savedExtLength_ > 0)
					Common.Data.Root.ExtStorage.BaseStream.SetLength(savedExtLength_);
			}
			finally
			{
				Detach();
			}
		}

		#endregion

		#region ICurrentFormat Members

		/// <summary>
		/// The tree gets its own wrapper and LDO storage; Common.View is not touched. The model's
		/// dirty flag is kept, since restoring titles raises node-changed.
		/// </summary>
		public Node OpenData(string name)
		{
			bool dirty = Common.Model.IsDirty;
			IStorageWrapper data = (IStorageWrapper)Storage.Factory.Instance.CreateWrapper();
			LDOStorage.Storage ext = new LDOStorage.Storage();
			try
			{
				data.OpenStorage(name);
				ext.Open(Path.ChangeExtension(name, EXTERNAL));
				Node root = new Node();
				LoadTree(root, data, ext);
				return root;
			}
			catch
			{
				data.CloseStorage();
				ext.Close();
				throw;
			}
			finally
			{
				Common.Model.IsDirty = dirty;
			}
		}

		public void CloseData(Node root)
		{
			root.Wrapper.CloseStorage();
			root.ExtStorage.Close();
		}

		#endregion

		/// <summary>
		/// MD5 and SHA1 of a file, in lowercase hex like the hashes of a Value.
		/// </summary>
		public static Hashes getHashes(string fileName)
		{
			Hashes hashes = new Hashes();
			using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				hashes.MD5 = ToHex(MD5.Create().ComputeHash(file));
				file.Seek(0, SeekOrigin.Begin);
				hashes.SHA1 = ToHex(SHA1.Create().ComputeHash(file));
			}
			return hashes;
		}

		/// <summary>
		/// The extensions this format opens, lower case.
		/// </summary>
		protected virtual bool IsOwnExtension(string extension)
		{
			return extension == DOCUMENT;
		}

		#region Helpers

		private static string ToHex(byte[] bytes)
		{
			StringBuilder builder = new StringBuilder();
			foreach (byte b in bytes)
				builder.Append(b.ToString("x2"));
			return builder.ToString();
		}

		private static string[] CaseFiles(string name)
		{
			return new string[] { name, Path.ChangeExtension(name, VIEW), Path.ChangeExtension(name, EXTERNAL) };
		}

		private static bool IsOpen()
		{
			return Common.Data.Root.Wrapper != null && Common.Data.Root.Wrapper.Storage != null;
		}

		private static void Attach(IStorageWrapper data, IStorageWrapper view, LDOStorage.Storage ext)
		{
			Common.Data.Root.Wrapper = data;
			Common.Data.Root.ExtStorage = ext;
			Common.Model.ViewStorage = view;
		}

		/// <summary>
		/// Closes the files of the open case without writing and takes them from the model.
		/// </summary>
		private void Detach()
		{
			Common.Data.Root.Wrapper.CloseStorage();
			Common.Data.Root.ExtStorage.Close();
			if (Common.Model.ViewStorage != null)
				Common.Model.ViewStorage.CloseStorage();
			Common.Data.Root.Wrapper = null;
			Common.Data.Root.ExtStorage = new LDOStorage.Storage();
			Common.Model.ViewStorage = null;
			savedExtLength_ = 0;
		}

		private static string ReadText(Storage.IWrapper wrapper, string name)
		{
			Stream stream = wrapper.GetReadStream(name);
			try
			{
				return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
			}
			finally
			{
				stream.Close();
			}
		}

		private void WriteCase(IStorageWrapper data, IStorageWrapper view)
		{
			System.Collections.ArrayList records = new System.Collections.ArrayList();
			AddRecords(records, Common.Data.Root, 0);
			WriteXml(data, TREE_STREAM, typeof(NodeRecord[]), records.ToArray(typeof(NodeRecord)));
			WriteXml(view, VIEW_STREAM, typeof(View), Common.View);
			data.SaveToStream(VERSION_STREAM, Encoding.UTF8.GetBytes(GetVersion()));
		}

		private static void WriteXml(Storage.IWrapper wrapper, string name, Type type, object value)
		{
			Stream stream = wrapper.GetWriteStream(name);
			try
			{
				new XmlSerializer(type).Serialize(stream, value);
			}
			finally
			{
				stream.Close();
			}
		}

		/// <summary>
		/// Deleted nodes and their subtrees are left out.
		/// </summary>
		private static void AddRecords(System.Collections.ArrayList records, Node node, int level)
		{
			if (node.Deleted)
				return;
			NodeRecord record = MakeRecord(node);
			record.Level = level;
			Node property = node.Property;
			if (property != null && property.DataEntity is GridValue)
			{
				// Properties added since the last SaveProperty, or never saved, reach the file too.
				Common.Data.SaveProperty(node);
				record.Property = MakeRecord(property);
			}
			records.Add(record);
			foreach (Node child in node.Nodes)
				AddRecords(records, child, level + 1);
		}

		private static NodeRecord MakeRecord(Node node)
		{
			NodeRecord record = new NodeRecord();
			record.PhisicalName = node.PhisicalName;
			record.Memento = node.GetMemento();
			Value value = node.DataEntity as Value;
			GridValue grid = node.DataEntity as GridValue;
			if (value != null)
			{
				record.Value = new ValueRecord();
				record.Value.ID = value.id;
				record.Value.Name = value.Name;
				record.Value.Link = value.Link;
				record.Value.Hash = value.Hash;
			}
			else if (grid != null)
			{
				// GridValue.Save names the stream after the grid's own node; a properties node gets
				// its name from Data.SaveProperty, which AddRecords runs before this.
				string owner = grid.Node != null ? grid.Node.PhisicalName : node.PhisicalName;
				if (owner != null)
					record.Grid = owner + GRID;
			}
			return record;
		}

		/// <summary>
		/// Reads the "view" stream into Common.View. The object is kept, with the handlers of its
		/// events; what it holds is replaced. XML keeps copies of what a bookmark marks: it gets
		/// back the node of the loaded tree and the value of that node with the same ids.
		/// </summary>
		private static void LoadView(Storage.IWrapper view)
		{
			View saved;
			Stream stream = view.GetReadStream(VIEW_STREAM);
			try
			{
				saved = (View)new XmlSerializer(typeof(View)).Deserialize(stream);
			}
			finally
			{
				stream.Close();
			}
			foreach (Bookmark bookmark in saved.Bookmarks.Nodes)
			{
				if (bookmark.Node == null)
					continue;
				bookmark.Node = Common.Data.FindNode(bookmark.Node.id);
				if (bookmark.Value != null)
					bookmark.Value = FindValue(bookmark.Node, bookmark.Value.id);
			}
			Common.View.Bookmarks = saved.Bookmarks;
			Common.View.Attachments = saved.Attachments;
			Common.View.CaseInfo = saved.CaseInfo;
			Common.View.Images = saved.Images;
			Common.View.CheckedIds = saved.CheckedIds;
			Common.View.IndeterminateIds = saved.IndeterminateIds;
		}

		/// <summary>
		/// The node's value, or the value of its grid, with that id, or null.
		/// </summary>
		private static Value FindValue(Node node, int id)
		{
			if (node == null)
				return null;
			Value value = node.DataEntity as Value;
			if (value != null)
				return value.id == id ? value : null;
			GridValue grid = node.DataEntity as GridValue;
			if (grid != null)
			{
				foreach (Row row in grid.Rows)
				{
					for (int i = 0; i < row.Values.Count; i++)
					{
						if (row[i].id == id)
							return row[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the tree under root, whose own record comes first, on the given files.
		/// </summary>
		private static void LoadTree(Node root, Storage.IWrapper data, LDOStorage.Storage ext)
		{
			NodeRecord[] records;
			Stream stream = data.GetReadStream(TREE_STREAM);
			try
			{
				records = (NodeRecord[])new XmlSerializer(typeof(NodeRecord[])).Deserialize(stream);
			}
			finally
			{
				stream.Close();
			}

			Node[] parents = new Node[records.Length + 1];
			for (int i = 0; i < records.Length; i++)
			{
				NodeRecord record = records[i];
				Node node = i == 0 ? root : new Node();
				MakeNode(node, record, data, ext);
				if (record.Property != null)
				{
					Node property = node.Property;
					MakeNode(property, record.Property, data, ext);
				}
				if (i > 0)
					parents[record.Level - 1].Add(node);
				parents[record.Level] = node;
			}
		}

		private static void MakeNode(Node node, NodeRecord record, Storage.IWrapper data, LDOStorage.Storage ext)
		{
			node.Wrapper = data;
			node.ExtStorage = ext;
			node.PhisicalName = record.PhisicalName;
			if (record.Value != null)
			{
				Value value = new Value(node);
				value.id = record.Value.ID;
				value.Name = record.Value.Name;
				value.Link = record.Value.Link;
				value.Hash = record.Value.Hash;
				KeepCounterAbove(value.id);
				// Before SetMemento, which restores the type, storage type and offset of the payload.
				node.DataEntity = value;
			}
			node.SetMemento(record.Memento);
			if (record.Grid != null)
				node.DataEntity = LoadGrid(node, record.Grid, data);
		}

		/// <summary>
		/// Reads a grid that GridValue.Save wrote, and gives back to it what XML does not keep:
		/// its node, and each value's node and column.
		/// </summary>
		private static GridValue LoadGrid(Node node, string name, Storage.IWrapper data)
		{
			GridValue grid;
			Stream stream = data.GetReadStream(name);
			try
			{
				grid = (GridValue)new XmlSerializer(typeof(GridValue)).Deserialize(stream);
			}
			finally
			{
				stream.Close();
			}
			grid.Node = node;
			KeepCounterAbove(grid.id);
			foreach (Column column in grid.Columns)
				KeepCounterAbove(column.id);
			foreach (Row row in grid.Rows)
			{
				KeepCounterAbove(row.id);
				for (int i = 0; i < row.Values.Count; i++)
				{
					row[i].Node = node;
					if (i < grid.Columns.Count)
						row[i].parent = grid.Columns[i];
					KeepCounterAbove(row[i].id);
				}
			}
			return grid;
		}

		/// <summary>
		/// New entities must not take the id of a loaded one: values kept in the view storage and
		/// the streams of grid cells are named after their ids. Node.SetMemento does the same for
		/// nodes.
		/// </summary>
		private static void KeepCounterAbove(int id)
		{
			if (id >= Data.EntityCounter)
				Data.EntityCounter = id + 1;
		}

		#endregion
	}
}

using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Disk;
using GALRALIX.DatabaseModel.Storage;

namespace GALRALIX.DatabaseModel.Database
{
	public delegate void NodeCreatedEventHandler(Node node);
	public delegate void NodeDeletedEventHandler(Node node);
}

namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// The tree of the open case. Devices hang from Root; every node added here shares the case's
	/// storage and external stream store with its parent and keeps its streams under its id. A
	/// node's properties are the rows (name, value) of the grid held by its properties node.
	/// </summary>
	public class Data
	{
		#region Entity ids
		/// <summary>
		/// The longest stream name a structured storage takes.
		/// </summary>
		private const int MaxNameLength = 31;

		private static int entityCounter_ = 1;

		/// <summary>
		/// Each read hands out the next entity id.
		/// </summary>
		public static int EntityCounter
		{
			get
			{
				return entityCounter_++;
			}
			set
			{
				entityCounter_ = value;
			}
		}

		/// <summary>
		/// Turns name into a stream name the storage takes: '/', '\', ':' and '!' become '_', the
		/// name is cut to 31 characters, and where the open storage already holds that name
		/// (whatever the case) "(1)", "(2)" and so on replace its end. For example "a:b.txt" gives
		/// "a_b.txt", or "a_b.txt(1)" when "a_b.txt" is taken.
		/// </summary>
		public static string CorrectName(string name, IWrapper wrapper)
		{
			string correctName = name.Replace('/', '_').Replace('\\', '_').Replace(':', '_').Replace('!', '_');
			if (correctName.Length > MaxNameLength)
				correctName = correctName.Substring(0, MaxNameLength);
			if (wrapper == null || wrapper.Storage == null)
				return correctName;

			wrapper.EnumIStorageObject();
			ArrayList names = new ArrayList();
			foreach (FileObject fileObject in wrapper.FileObjectsCollection)
				names.Add(fileObject.FileName.ToUpper());

			string uniqueName = correctName;
			for (int suffix = 1; names.Contains(uniqueName.ToUpper()); suffix++)
			{
				string tail = "(" + suffix + ")";
				uniqueName = correctName.Substring(0, Math.Min(correctName.Length, MaxNameLength - tail.Length)) + tail;
			}
			return uniqueName;
		}
		#endregion

		#region Events
		public event NodeCreatedEventHandler NodeCreated;
		public event NodeDeletedEventHandler NodeDeleting;
		public event NodeDeletedEventHandler NodeDeleted;

		/// <summary>
		/// Every change of a node, value, row or column marks the case changed.
		/// </summary>
		public void OnNodeChanged(Node node)
		{
			Common.Model.OnDatabaseChanged();
		}

		public void OnValueChanged(Value value)
		{
			Common.Model.OnDatabaseChanged();
		}

		public void OnValueCreated(Value value)
		{
			Common.Model.OnDatabaseChanged();
		}

		public void OnRowCreated(Row row)
		{
			Common.Model.OnDatabaseChanged();
		}

		public void OnColumnChanged(Column column)
		{
			Common.Model.OnDatabaseChanged();
		}
		#endregion

		private Node root_ = new Node();

		public Node Root
		{
			get
			{
				return root_;
			}
		}

		/// <summary>
		/// Drops the tree of the closed case.
		/// </summary>
		internal void Clear()
		{
			root_ = new Node();
		}

		#region Nodes
		/// <summary>
		/// Adds a device: a node of the default type under Root.
		/// </summary>
		public Node AddNode(string title, bool isFolder)
		{
			return AddNode(title, root_, NodeTypeEnum.PhoneItem, isFolder);
		}

		public Node AddNode(string title, Node parent, NodeTypeEnum nodeType, bool isFolder)
		{
			return AddNode(new Node(title, nodeType), parent, isFolder);
		}

		/// <summary>
		/// The node takes its parent's storage and external store, its id as physical name unless
		/// it has one, and, as a folder, no items of its own. NodeCreated follows its insertion.
		/// </summary>
		public Node AddNode(Node node, Node parent, bool isFolder)
		{
			node.Wrapper = parent.Wrapper;
			node.ExtStorage = parent.ExtStorage;
			if (node.PhisicalName == null)
				node.PhisicalName = node.id.ToString();
			if (isFolder)
				node.ItemCount = 0;
			parent.Add(node);
			if (NodeCreated != null)
				NodeCreated(node);
			Common.Model.OnDatabaseChanged();
			return node;
		}

		/// <summary>
		/// Takes the node out of its parent and marks it deleted. NodeDeleting comes while it is
		/// still in the tree, NodeDeleted after.
		/// </summary>
		public void RemoveNode(Node node)
		{
			if (NodeDeleting != null)
				NodeDeleting(node);
			node.Deleted = true;
			((Node)node.parent).Remove(node);
			if (NodeDeleted != null)
				NodeDeleted(node);
			Common.Model.OnDatabaseChanged();
		}

		/// <summary>
		/// The first node of the tree, parents before children, with that id, or null.
		/// </summary>
		public Node FindNode(int id)
		{
			return FindNode(id, root_);
		}

		private Node FindNode(int id, Node parent)
		{
			foreach (Node child in parent.Nodes)
			{
				Node found = (child.id == id) ? child : FindNode(id, child);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The devices: the children of Root that are not deleted.
		/// </summary>
		public NodesCollection GetNodes()
		{
			return GetNodes(root_);
		}

		/// <summary>
		/// The children of node that are not deleted, in a new collection.
		/// </summary>
		public NodesCollection GetNodes(Node node)
		{
			NodesCollection nodes = new NodesCollection();
			foreach (Node child in node.Nodes)
			{
				if (!child.Deleted)
					nodes.Add(child);
			}
			return nodes;
		}

		/// <summary>
		/// A device is a node whose parent is Root.
		/// </summary>
		public bool IsDeviceNode(Node node)
		{
			return node != null && node.parent == root_;
		}

		public DataEntity GetDataEntity(Node node)
		{
			return node.DataEntity;
		}

		/// <summary>
		/// Callers type a node once its content and properties are saved. The types of a node
		/// (its type, and its value's type and storage, as Node.Memento holds them) reach the
		/// storage with the tree when the case is saved, so nothing is left to write here.
		/// </summary>
		public void SetTypes(Node node)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// The grid of the node's properties, or null while it has none.
		/// </summary>
		public GridValue GetPropertyGrid(Node node)
		{
			if (node == null || node.Property == null)
				return null;
			return node.Property.DataEntity as GridValue;
		}

		/// <summary>
		/// Adds the row (name, value) to the node's properties, making the grid with the columns
		/// "Name" and "Value" on the first property.
		/// </summary>
		public void AddProperty(string name, Node node, object value, DataType type)
		{
			GridValue grid = GetPropertyGrid(node);
			if (grid == null)
			{
				grid = new GridValue(node.Property);
				grid.AddColumn("Name");
				grid.AddColumn("Value");
				node.Property.DataEntity = grid;
			}
			grid.AddRow();
			grid.AddValue(0, grid.Rows.Count - 1, name, DataType.Text);
			grid.AddValue(1, grid.Rows.Count - 1, value, type);
		}

		/// <summary>
		/// The value of the node's first property of that name, or null.
		/// </summary>
		public Value GetProperty(string name, Node node)
		{
			GridValue grid = GetPropertyGrid(node);
			if (grid != null)
			{
				foreach (Row row in grid.Rows)
				{
					if (row[0].ToString() == name)
						return row[1];
				}
			}
			return null;
		}

		/// <summary>
		/// Gives the property a new value, or adds it if the node has none of that name, and
		/// saves the node's properties.
		/// </summary>
		public void UpdateProperty(string name, Node node, object value, DataType type)
		{
			Value property = GetProperty(name, node);
			if (property == null)
			{
				AddProperty(name, node, value, type);
			}
			else
			{
				property.Type = type;
				property.Data = value;
			}
			SaveProperty(node);
		}

		/// <summary>
		/// Writes the node's properties to its storage as the stream PhisicalName +
		/// ".property.grid".
		/// </summary>
		public void SaveProperty(Node node)
		{
			GridValue grid = GetPropertyGrid(node);
			if (grid != null)
			{
				node.Property.Wrapper = node.Wrapper;
				node.Property.PhisicalName = node.PhisicalName + ".property";
				grid.Save();
			}
		}
		#endregion

		#region Check states
		public CheckState GetNodeState(Node node)
		{
			return node.Settings.CheckState;
		}

		public void SetNodeState(Node node, CheckState state)
		{
			node.Settings.CheckState = state;
		}

		/// <summary>
		/// A node counts as checked when it or part of it is: Checked or Indeterminate.
		/// </summary>
		public bool GetNodeChecked(Node node)
		{
			return node.Settings.CheckState != CheckState.Unchecked;
		}

		public bool GetRowChecked(Row row)
		{
			return row.Settings.CheckState == CheckState.Checked;
		}

		public void SetRowsState(Row row, CheckState state)
		{
			row.Settings.CheckState = state;
		}

		public void SetRowsState(Row row, bool check)
		{
			SetRowsState(row, check ? CheckState.Checked : CheckState.Unchecked);
		}

		/// <summary>
		/// The checked nodes of the tree, parents before children.
		/// </summary>
		public void GetCheckedNodes(out NodesCollection list)
		{
			list = new NodesCollection();
			GetCheckedNodes(root_, list);
		}

		private void GetCheckedNodes(Node parent, NodesCollection list)
		{
			foreach (Node child in parent.Nodes)
			{
				if (child.Settings.CheckState == CheckState.Checked)
					list.Add(child);
				GetCheckedNodes(child, list);
			}
		}
		#endregion

		#region Item counts
		/// <summary>
		/// Counts again the items of every device and of all that hangs from it; a device's own
		/// count becomes all it holds, which the tree shows beside it.
		/// </summary>
		public void SetItemCount()
		{
			foreach (Node device in root_.Nodes)
			{
				device.ItemCount = 0;
				device.ItemCount = SetChildNodeSubItemCount(device);
			}
		}

		/// <summary>
		/// Sets the node's SubItemsCount to its own items plus those of its subtree, skipping
		/// deleted nodes, and returns it. A node with content counts it again (a grid its rows, a
		/// value 1), since its count may have been read before the content was complete.
		/// </summary>
		public int SetChildNodeSubItemCount(Node node)
		{
			if (node.DataEntity != null)
				node.ItemCount = -1;
			int count = node.ItemCount;
			foreach (Node child in node.Nodes)
			{
				if (!child.Deleted)
					count += SetChildNodeSubItemCount(child);
			}
			node.SubItemsCount = count;
			return count;
		}
		#endregion

		#region Hashes
		/// <summary>
		/// Records the MD5 of every binary value, read again from its storage, as its node's MD5
		/// property.
		/// </summary>
		public void UpdateMD5()
		{
			UpdateHashes(root_, true);
		}

		/// <summary>
		/// Records the MD5 of every binary value as its node's MD5 property, reading the value
		/// only where its MD5 is not known.
		/// </summary>
		public void UpdateHashes()
		{
			UpdateHashes(root_, false);
		}

		private void UpdateHashes(Node parent, bool read)
		{
			foreach (Node child in parent.Nodes)
			{
				Value value = child.DataEntity as Value;
				if (!child.Deleted && value != null && Common.Model.IsBinaryType(value.Type))
				{
					if (read || value.Hash.MD5 == null)
						value.Hash.MD5 = GetMD5(value);
					UpdateProperty(Hashes.nameMD5, child, value.Hash.MD5, DataType.Text);
				}
				UpdateHashes(child, read);
			}
		}

		/// <summary>
		/// Adds to list the path of every binary value whose content no longer has the MD5 its
		/// node's MD5 property holds. Hex case does not matter; nodes without the property are
		/// skipped.
		/// </summary>
		public void ValidateMD5(ref StringCollection list)
		{
			ValidateMD5(root_, list);
		}

		private void ValidateMD5(Node parent, StringCollection list)
		{
			foreach (Node child in parent.Nodes)
			{
				Value value = child.DataEntity as Value;
				if (!child.Deleted && value != null && Common.Model.IsBinaryType(value.Type))
				{
					Value md5 = GetProperty(Hashes.nameMD5, child);
					if (md5 != null && string.Compare(md5.ToString(), GetMD5(value), true) != 0)
						list.Add(GetPath(child));
				}
				ValidateMD5(child, list);
			}
		}

		/// <summary>
		/// The lower-case hex MD5 of the value's content.
		/// </summary>
		private static string GetMD5(Value value)
		{
			value.OpenStream();
			try
			{
				StringBuilder md5 = new StringBuilder();
				foreach (byte b in MD5.Create().ComputeHash(value.Stream))
					md5.Append(b.ToString("x2"));
				return md5.ToString();
			}
			finally
			{
				value.CloseStream();
			}
		}

		/// <summary>
		/// The titles from the device down to the node, joined by '\'.
		/// </summary>
		private string GetPath(Node node)
		{
			string path = node.Title;
			for (Node parent = node.parent as Node; parent != null && parent != root_; parent = parent.parent as Node)
				path = parent.Title + "\\" + path;
			return path;
		}
		#endregion
	}
}

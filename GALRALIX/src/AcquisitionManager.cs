using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Serialization;

using GALRALIX.Device;
using GALRALIX.GUI.Interfaces;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.WizardAcquisition;

namespace GALRALIX
{
	/// <summary>
	/// Starts the acquisition wizard and keeps what its pages share: the kind of acquisition, the
	/// device node a continued acquisition or a parse works on with the connection it was
	/// acquired through, and the flags of the acquire command. It also tells the state of a node
	/// for the Continue acquire and Parse data commands, answers the device's requests for the
	/// data of the case and serialises what the acquisition keeps in internal properties.
	/// </summary>
	public class AcquisitionManager
	{
		#region AcquisitionState
		/// <summary>
		/// The state of a node for the acquisition commands.
		/// </summary>
		public enum AcquisitionState
		{
			/// <summary>
			/// A Locked node with no value and no children: the device listed it, it was not
			/// taken, Continue acquire can take it.
			/// </summary>
			AS_EMPTY,
			/// <summary>
			/// A Locked node with no value of its own whose children are being taken.
			/// </summary>
			AS_ACQUIRING,
			/// <summary>
			/// A Binary node with a value under a device that has no "Parsed" folder yet: Parse
			/// data can parse it.
			/// </summary>
			AS_READYPARSE,
			/// <summary>
			/// Anything else.
			/// </summary>
			AS_ACQUIRED
		}
		#endregion

		#region Internal property names
		private const string internalPrefix = "[internal]";
		private const string connectionProperty = "[internal]Connection";
		private const string deviceProperty = "[internal]DeviceProperty";
		private const string parsedFolder = "Parsed";
		#endregion

		#region Attributes
		private AcquisitionTypes acquisitionType = AcquisitionTypes.Acquisition;
		private bool fullAcquisition = false;
		private bool acquisitionClick = false;
		private bool continueAcquisitionCurrentPlugin = false;
		private Node deviceNode = null;
		private string deviceName = null;
		private Connection connection = null;
		private Connection backupConnection = null;
		private Summary summary = new Summary();
		private SpecifySelectionPage.Selection continueAcquireSelection = SpecifySelectionPage.Selection.All;
		/// <summary>
		/// The items of the last list this manager asked for.
		/// </summary>
		private Item[] items = new Item[0];
		/// <summary>
		/// The nodes that stand for the databases the connection takes.
		/// </summary>
		private ArrayList takenNodes = new ArrayList();
		#endregion

		public AcquisitionManager()
		{
		}

		#region Properties
		public AcquisitionTypes AcquisitionType
		{
			get { return acquisitionType; }
		}

		/// <summary>
		/// Set when the acquisition just made is to be continued at once with everything left.
		/// </summary>
		public bool FullAcquisition
		{
			get { return fullAcquisition; }
			set { fullAcquisition = value; }
		}

		/// <summary>
		/// Set while the Acquisition command runs its wizards.
		/// </summary>
		public bool AcquisitionClick
		{
			get { return acquisitionClick; }
			set { acquisitionClick = value; }
		}

		/// <summary>
		/// Whether the plug-in chosen for the acquisition can continue it later.
		/// </summary>
		public bool ContinueAcquisitionCurrentPlugin
		{
			get { return continueAcquisitionCurrentPlugin; }
			set { continueAcquisitionCurrentPlugin = value; }
		}

		/// <summary>
		/// The device node a continued acquisition or a parse works on; null for a new
		/// acquisition. Setting it takes the connection the node was acquired through, twice: one
		/// copy to work on and a backup that keeps the port it used, and the names of its
		/// manufacturer and model for the summary.
		/// </summary>
		public Node DeviceNode
		{
			get { return deviceNode; }
			set
			{
				deviceNode = value;
				if (deviceNode == null)
				{
					return;
				}

				Value property = Common.Data.GetProperty(connectionProperty, deviceNode);
				connection = ReadConnection((string)property.Data);
				backupConnection = ReadConnection((string)property.Data);

				summary = new Summary();
				summary.ContinueAcquisition = true;
				HookToDevice();
				Common.DeviceManager.Vendors();
				summary.Manufacturer = ItemName(connection.Vendor);
				Common.DeviceManager.Devices(connection);
				summary.Device = ItemName(connection.Device);
				UnhookFromDevice();
			}
		}

		public int DeviceNodeID
		{
			get { return deviceNode == null ? -1 : deviceNode.id; }
		}

		/// <summary>
		/// The name of the device node the acquisition made.
		/// </summary>
		public string DeviceName
		{
			get { return deviceName; }
			set { deviceName = value; }
		}

		/// <summary>
		/// The connection of DeviceNode.
		/// </summary>
		public Connection Connection
		{
			get { return connection; }
		}

		/// <summary>
		/// The connection of DeviceNode as it was acquired.
		/// </summary>
		public Connection BackupConnection
		{
			get { return backupConnection; }
		}

		/// <summary>
		/// Manufacturer and model of DeviceNode.
		/// </summary>
		public Summary Summary
		{
			get { return summary; }
		}

		/// <summary>
		/// What a continued acquisition or a parse takes from DeviceNode. Setting it gives the
		/// connection the databases to take: for Continue acquire the nodes not taken yet, for
		/// Parse data the binaries not parsed yet, of the whole device or, for a workspace
		/// selection, only the checked ones. A node stands for the device's database of the same
		/// name.
		/// </summary>
		public SpecifySelectionPage.Selection ContinueAcquireSelection
		{
			get { return continueAcquireSelection; }
			set
			{
				continueAcquireSelection = value;
				if (deviceNode == null || connection == null)
				{
					return;
				}

				HookToDevice();
				Common.DeviceManager.Databases(connection);
				UnhookFromDevice();
				Item[] databases = items;

				AcquisitionState wanted = (acquisitionType == AcquisitionTypes.ParseData)
					? AcquisitionState.AS_READYPARSE
					: AcquisitionState.AS_EMPTY;

				ArrayList ids = new ArrayList();
				ArrayList nodes = new ArrayList();
				takenNodes.Clear();
				CollectNodes(Common.Data.FindNode(deviceNode.id), nodes);
				foreach (Node node in nodes)
				{
					if (GetAcquisitionState(node) != wanted)
					{
						continue;
					}
					if (value == SpecifySelectionPage.Selection.WorkspaceSelection && node.Settings.CheckState != CheckState.Checked)
					{
						continue;
					}
					foreach (Item database in databases)
					{
						if (database.Name == node.Title)
						{
							if (!ids.Contains(database.Id))
							{
								ids.Add(database.Id);
							}
							takenNodes.Add(node);
						}
					}
				}
				connection.Databases = (int[])ids.ToArray(typeof(int));
			}
		}
		#endregion

		#region Wizard
		/// <summary>
		/// Shows the acquisition wizard of the given kind and returns when it is closed. A new
		/// acquisition starts with no device node.
		/// </summary>
		public void StartWizardAcquisition(AcquisitionTypes type)
		{
			acquisitionType = type;
			deviceNode = null;
			deviceName = null;
			takenNodes.Clear();

			IWizardForm wizard = Manager.GUIFactory.CreateWizardAcquisition();
			wizard.ShowDialog();
		}

		/// <summary>
		/// Continues the acquisition of the given nodes: the list keeps only those not taken yet
		/// and, when any is left, the Continue acquire wizard opens, where a workspace selection
		/// takes the checked ones.
		/// </summary>
		public void Acquire(ref NodesCollection list)
		{
			NodesCollection empty = new NodesCollection();
			foreach (Node node in list)
			{
				if (GetAcquisitionState(node) == AcquisitionState.AS_EMPTY)
				{
					empty.Add(node);
				}
			}
			list = empty;

			if (list.Count > 0)
			{
				StartWizardAcquisition(AcquisitionTypes.ContinueAcquire);
			}
		}

		/// <summary>
		/// After a continued acquisition has taken its databases, removes the empty nodes that
		/// stood for them.
		/// </summary>
		public void RemoveTakenNodes()
		{
			if (acquisitionType != AcquisitionTypes.ContinueAcquire)
			{
				return;
			}
			foreach (Node node in takenNodes)
			{
				if (GetAcquisitionState(node) == AcquisitionState.AS_EMPTY)
				{
					Common.Data.RemoveNode(node);
				}
			}
			takenNodes.Clear();
		}

		/// <summary>
		/// Sets the port of the connection.
		/// </summary>
		public void SetPort(int port)
		{
			connection.Port = port;
		}

		/// <summary>
		/// Sets the port the device node was acquired on, for a parse, which asks for none.
		/// </summary>
		public void SetPort()
		{
			SetPort(backupConnection.Port);
		}
		#endregion

		#region Node states
		/// <summary>
		/// The top-level nodes whose plug-in can continue their acquisition.
		/// </summary>
		public NodesCollection FilterConAcqNode(NodesCollection nodes)
		{
			NodesCollection filtered = new NodesCollection();
			foreach (Node node in nodes)
			{
				Value property = Common.Data.GetProperty(deviceProperty, node);
				if (property == null)
				{
					continue;
				}
				DeviceProperty device = DeserializeObject((string)property.Data) as DeviceProperty;
				if (device != null && device.ContinueAcquisition)
				{
					filtered.Add(node);
				}
			}
			return filtered;
		}

		public AcquisitionState GetAcquisitionState(Node node)
		{
			if (node.NodeType == NodeTypeEnum.Locked && node.DataEntity == null)
			{
				return node.Nodes.Count == 0 ? AcquisitionState.AS_EMPTY : AcquisitionState.AS_ACQUIRING;
			}
			if (node.NodeType == NodeTypeEnum.Binary && node.DataEntity != null && FindChild(TopNode(node), parsedFolder) == null)
			{
				return AcquisitionState.AS_READYPARSE;
			}
			return AcquisitionState.AS_ACQUIRED;
		}

		/// <summary>
		/// Rows of properties the acquisition keeps for itself, which are not shown.
		/// </summary>
		public bool IsInternalProperty(Row row)
		{
			string name = row[0].Data as string;
			return name != null && name.StartsWith(internalPrefix);
		}
		#endregion

		#region Device requests
		/// <summary>
		/// Answers the device's request for the data of the case named by the Item after the
		/// request: the value of the first node of that name under DeviceNode, as binary, or
		/// nothing when there is none.
		/// </summary>
		public void ParseRequest(IStructure[] structures)
		{
			Ui request = (Ui)structures[0];
			Item what = structures[1] as Item;
			byte[] data = new byte[0];

			if (what != null && deviceNode != null)
			{
				ArrayList nodes = new ArrayList();
				CollectNodes(Common.Data.FindNode(deviceNode.id), nodes);
				foreach (Node node in nodes)
				{
					Value value = node.DataEntity as Value;
					if (node.Title == what.Name && value != null)
					{
						data = value.ByteData;
						break;
					}
				}
			}
			request.Data = new RawData(data, RawData.TypeEnum.Binary);
		}
		#endregion

		#region Serialization
		/// <summary>
		/// The object as Base64 text, with its type, for a text property.
		/// </summary>
		public string SerializeObject(object obj)
		{
			MemoryStream stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, obj);
			return Convert.ToBase64String(stream.ToArray());
		}

		public object DeserializeObject(string text)
		{
			MemoryStream stream = new MemoryStream(Convert.FromBase64String(text));
			return new BinaryFormatter().Deserialize(stream);
		}

		/// <summary>
		/// The Connection kept as Base64 of its XML form. The XML may be followed by the zero
		/// bytes of the buffer it was written to; they are left out.
		/// </summary>
		private static Connection ReadConnection(string text)
		{
			byte[] buffer = Convert.FromBase64String(text);
			int length = buffer.Length;
			while (length > 0 && buffer[length - 1] == 0)
			{
				length--;
			}
			XmlSerializer serializer = new XmlSerializer(typeof(Connection));
			return (Connection)serializer.Deserialize(new MemoryStream(buffer, 0, length));
		}
		#endregion

		#region Helpers
		/// <summary>
		/// The name of the item with that id in the answer to the list just asked for.
		/// </summary>
		private string ItemName(int id)
		{
			foreach (Item item in items)
			{
				if (item.Id == id)
				{
					return item.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// The lists are answered during the request, so the manager listens only around it.
		/// </summary>
		private void HookToDevice()
		{
			items = new Item[0];
			Common.DeviceManager.GotConnection += new DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);
		}

		private void UnhookFromDevice()
		{
			Common.DeviceManager.GotConnection -= new DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);
		}

		private void DeviceManagerGotConnection(DeviceManager sender, Connection con, Item[] items)
		{
			this.items = items;
		}

		/// <summary>
		/// The node and all nodes under it.
		/// </summary>
		private static void CollectNodes(Node node, ArrayList nodes)
		{
			nodes.Add(node);
			foreach (Node child in node.Nodes)
			{
				CollectNodes(child, nodes);
			}
		}

		/// <summary>
		/// The top-level node the node is under (the node itself at the top).
		/// </summary>
		private static Node TopNode(Node node)
		{
			while (node.parent is Node && node.parent != Common.Data.Root)
			{
				node = (Node)node.parent;
			}
			return node;
		}

		private static Node FindChild(Node parent, string title)
		{
			foreach (Node child in parent.Nodes)
			{
				if (child.Title == title)
				{
					return child;
				}
			}
			return null;
		}
		#endregion
	}
}

/*
 * Scans the database tree for embedded image data and mirrors what it finds as an image view in
 * Common.View.Images, grouped first by top-level device node and then by source node. CheckAll
 * walks the tree through CheckTree, and CheckNode and CheckGridNode parse raw bytes with
 * DataImage. Each batch of images found is handed to FillSorter, which adds the device and file
 * nodes to the view. Model events keep the view in step: a clear empties it, an open re-links view
 * nodes to the loaded database nodes, and a deletion flags the matching view nodes. The fields
 * currentDevice and indexCurrentDevice carry state between FillSorter calls, so the grouping
 * depends on the depth-first order of CheckTree.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GALRALIX.DatabaseModel;
using GALRALIX.Device;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.GUI;

namespace GALRALIX
{
	public class ImageGalleryManager 
	{
		
		/// <summary>
		/// Last top-level database node for which FillSorter added a device node to the view. It is
		/// not reset between CheckAll runs or when the view is cleared.
		/// </summary>
		private Node currentDevice = null;
		/// <summary>
		/// Position of that device node in Common.View.Images.Nodes. FillSorter attaches every new
		/// file node under the node at this index.
		/// </summary>
		private int indexCurrentDevice; 
		/// <summary>
		/// Common.Model, Common.DeviceManager and Common.Data must already be set, since each hook
		/// subscribes to events on them.
		/// </summary>
		public ImageGalleryManager()
		{
			HookToManager();
			HookToDeviceManager();
			HookToModel();

		}
		private void HookToModel()
		{
			Common.Data.NodeDeleting +=new DatabaseModel.Database.NodeDeletedEventHandler(Data_NodeDeleting);
		}
		private void UnhookFromModel()
		{
			Common.Data.NodeDeleting -=new DatabaseModel.Database.NodeDeletedEventHandler(Data_NodeDeleting);
		}
		private void HookToDeviceManager()
		{
			Common.DeviceManager.SessionAborted += new GALRALIX.Device.DeviceManager.SessionAbortedEventHandler(DeviceManager_SessionAborted);
			Common.DeviceManager.SessionFailed +=new GALRALIX.Device.DeviceManager.SessionFailedEventHandler(DeviceManager_SessionFailed);
			Common.DeviceManager.SessionFinished +=new GALRALIX.Device.DeviceManager.SessionFinishedEventHandler(DeviceManager_SessionFinished);
		}
		private void UnhookFromDeviceManager()
		{
			Common.DeviceManager.SessionAborted -= new GALRALIX.Device.DeviceManager.SessionAbortedEventHandler(DeviceManager_SessionAborted);
			Common.DeviceManager.SessionFailed -=new GALRALIX.Device.DeviceManager.SessionFailedEventHandler(DeviceManager_SessionFailed);
			Common.DeviceManager.SessionFinished -=new GALRALIX.Device.DeviceManager.SessionFinishedEventHandler(DeviceManager_SessionFinished);
		}
		private void HookToManager()
		{
			Common.Model.DatabaseOpened += new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Common.Model.DatabaseCleared += new GALRALIX.DatabaseModel.Model.DatabaseClearedEventHandler(Model_OnDatabaseCleared);
			Common.Model.DatabaseSaving += new DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaving);
			Common.Model.DatabaseSaved += new DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
		}
		private void UnhookFromManager()
		{
			Common.Model.DatabaseSaving -= new DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaving);

			Common.Model.DatabaseOpened -= new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Common.Model.DatabaseCleared -= new GALRALIX.DatabaseModel.Model.DatabaseClearedEventHandler(Model_OnDatabaseCleared);
			Common.Model.DatabaseSaved -= new DatabaseModel.Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
		}
		private void DeviceManager_SessionAborted( DeviceManager manager, Status status )
		{

		}
		private void DeviceManager_SessionFailed(DeviceManager manager, Status status)
		{
		}

		private void DeviceManager_SessionFinished(DeviceManager manager)
		{

		}
		/// <summary>
		/// Flags view nodes that refer to the node being deleted, by comparing each view node's
		/// Property.id with the node's id. It only sets Deleted and removes nothing from the
		/// collections. It checks only the top level and the level directly below it.
		/// </summary>
		private void Data_NodeDeleting( Node node )
		{
			for (int i = 0; i < Common.View.Images.Nodes.Count; i++)
			{
				Node nodeImage = Common.View.Images.Nodes[i];
				for (int j = 0; j < nodeImage.Nodes.Count; j++)
				{
					Node nodeData = nodeImage.Nodes[j];
					if (nodeData.Property.id.Equals(node.id))
					{
						// A top-level view node whose only child matches would be left empty, so
						// the parent itself is flagged instead of that child.
						if (nodeImage.Nodes.Count == 1)
						{
							nodeImage.Deleted = true;
							continue;
						}
						nodeData.Deleted = true;
					}
				}
				// Also catches a top-level view node (a device node) whose Property is the deleted
				// node itself.
				if (nodeImage.Property.id.Equals(node.id))
					nodeImage.Deleted = true;
			}
		}
		void Model_DatabaseSaved(object sender, System.EventArgs args)
		{
		}

		void Model_DatabaseSaving(object sender, System.EventArgs args)
		{
		}
		private void Model_OnDatabaseCleared()
		{
			Common.View.Images.Nodes.Clear();
			
		}
		/// <summary>
		/// Runs after a database is loaded. View nodes are first re-pointed at the loaded node
		/// objects, and then the types and back-links that the scan had set are restored.
		/// </summary>
		private void Model_DatabaseOpened(object sender, EventArgs args)
		{
			UpdateSettings(Common.Data.Root);
			UpdateSorter1(Common.View.Images);
		}
	
		private void CompareFiles()
		{
			foreach (DatabaseModel.Database.Node child in Common.Data.Root.Nodes)
			{
				if (!CompareWithImages(child))
				{
					CheckTree(child);
				}
			}
		}
		private bool CompareWithImages(Node file)
		{
			foreach (DatabaseModel.Database.Node node in Common.View.Images.Nodes)
			{
				if (node.Property.id.Equals(file.id))
				{	
					
					return true;
				}	
			}
			return false;
			
		}
		/// <summary>
		/// Builds one file node for a database node from its images in di and adds it under the
		/// current device node. Indexes holds, for each entry of di in the same order, the id of
		/// the grid cell the image came from. It is null for plain values.
		/// </summary>
		private void FillSorter(DatabaseModel.Database.Node node, ImageCollection di, ArrayList indexes)
		{
			DatabaseModel.Database.Node devNode = new Node();
			DatabaseModel.Database.Node currentNode = GetCurrentDevice(node);
			// A new device node is added only when the top-level ancestor changes. CheckTree
			// visits one device's subtree before the next, so consecutive images share one device
			// node.
			if (!currentNode.Equals(currentDevice))
			{
				currentDevice = currentNode;
				devNode.Title =currentNode.Title;
				devNode.Property = currentNode;
				devNode.DataEntity = currentNode.DataEntity;
				Common.View.AddDeviceNode(devNode);
				indexCurrentDevice = Common.View.Images.Nodes.IndexOf(devNode);
		}
		
	// Reads di[0], so di must not be empty. Both callers check for at least one image first.
	DatabaseModel.Database.Node nodeFileNode = new Node(node.Title+"("+di[0].ImageFormat.ToString().ToUpper()+")");
	nodeFileNode.Property = node;
				if (di.Count == 1)
				{
					
					DatabaseModel.Database.Value val = node.DataEntity as Value;
					// A single image in a value already typed Binary (CheckNode sets this when the
					// image fills all the bytes) becomes a leaf image node instead of a folder.
					if (val !=null && val.Type == DataType.Binary)
					{
						nodeFileNode.NodeType = NodeTypeEnum.Image;
						nodeFileNode.DataEntity = new Value(di[0].Data, DataType.Binary,DatabaseModel.Database.StorageType.Inner,node);
		}
					else
					{
						nodeFileNode.NodeType = NodeTypeEnum.Folder;
						nodeFileNode.Title = node.Title;
						
						// With title "scan.dat" and a JPEG image this yields "scan1.dat(JPEG)".
						string Name = GetImageName(nodeFileNode.Title,1);
						Name = Name + "("+di[0].ImageFormat.ToString().ToUpper()+")";
						Node firstDataNode = new Node(Name);
						firstDataNode.NodeType = NodeTypeEnum.Image;
						firstDataNode.Property = node;
						
						Value value = null;
						
						// For a grid the value takes the id of the source cell. UpdateSorter1
						// later finds that cell again by this id.
						if (node.DataEntity is GridValue)
						{
							value = new Value(node);
							value.id = (int) indexes[0];
							value.Type = DataType.Binary;
							value.Name = "."+indexes[0].ToString();
							value.Data = di[0].Data;
						}
						else
						{
							value = new Value(di[0].Data,DataType.Binary, DatabaseModel.Database.StorageType.Inner, node);
						}

						value.Link = "0";
						firstDataNode.DataEntity = value;
						nodeFileNode.Nodes.Add(firstDataNode);
					}
				}
				else if (di.Count > 1)
				{
					// Several images give a folder with one child per image, numbered from 1 in
					// the order of di.
					nodeFileNode.NodeType = NodeTypeEnum.Folder;
					nodeFileNode.Title = node.Title;
					for (int i=0; i< di.Count ; i++)
			{
						string Name = GetImageName(nodeFileNode.Title,i+1); 
						Name = Name + "("+di[i].ImageFormat.ToString().ToUpper()+")";
						Node nodeData = new Node(Name);
						nodeData.NodeType = NodeTypeEnum.Image;
						nodeData.Property = node;

						Value value = null;
						if (node.DataEntity is GridValue)
						{
							value = new Value(node);
				value.id = (int) indexes[i];
							value.Type = DataType.Binary;
							value.Name = "."+indexes[i].ToString();
							value.Data = di[i].Data;
			}
					else
				{
							value = new Value(di[i].Data,DataType.Binary, DatabaseModel.Database.StorageType.Inner, node);
						}
		
						value.Link = "0";
						nodeData.DataEntity = value;
						nodeFileNode.Nodes.Add(nodeData);
					}
		}
				
	// Relies on indexCurrentDevice still pointing at the right device node in Common.View.Images.
	Common.View.AddFileNode(Common.View.Images.Nodes[indexCurrentDevice], nodeFileNode);

}
		/// <summary>
		/// Fills the image view from the whole database, re-links view nodes to the database nodes,
		/// tells the user whether any images were found, and then raises the manager's fill
		/// notification.
		/// </summary>
		public void CheckAll()
		{
			CheckTree( Common.Data.Root);
			UpdateSettings(Common.Data.Root);
			if ( Common.View.Images.Nodes.Count==0)
			{
			Manager.GUIFactory.MessageBox.Show(Common.ResourceManager.GetString("FillSorter.Finished.MessageBox.Noimages"  ),
				Common.ResourceManager.GetString("FillSorter.Finished.MessageBox.Caption"),
				GUI.Common.MessageBoxButtons.OK );

			}
			else
			{
				Manager.GUIFactory.MessageBox.Show(Common.ResourceManager.GetString("FillSorter.Finished.MessageBox.Success"  ),
					Common.ResourceManager.GetString("FillSorter.Finished.MessageBox.Caption"),
					GUI.Common.MessageBoxButtons.OK );
			}
			Common.Manager.OnFillSorter();
		}
		/// <summary>
		/// Skips every child of a node whose Sorted flag is set, together with their whole
		/// subtrees. A child holding a Value or a GridValue is examined and then recursed into.
		/// </summary>
		private void CheckTree(Node node)
		{
			foreach (Node child in node.Nodes)
			{
				if (!node.Sorted)
				{
					Value val = child.DataEntity as Value;
					if (val!=null)
					{
						CheckNode(child);
					}
					GridValue val1 = child.DataEntity as GridValue;
					if (val1!=null)
					{
						CheckGridNode(child);
					}
					CheckTree(child);
				}
			}
		}
		/// <summary>
		/// A value without byte data is ignored. Otherwise every image DataImage finds in the bytes
		/// is passed to FillSorter as one batch.
		/// </summary>
		private void CheckNode (Node node)
		{
			Value val = node.DataEntity as Value;
			byte[] data = val.ByteData;
			if (data == null)
				return;
			DataImage img = new DataImage(data);
			if ( img.Item.Count != 0)
			{
				// When exactly one image is found and its length equals the whole byte array (for
				// example 5000 of 5000 bytes), the value itself is retyped as Binary.
				if (img.Item.Count == 1 && img.Item[0].Data.Length == data.Length)	
					val.Type = DataType.Binary;
				FillSorter(node, img.Item, null);
			}
				
		}
		/// <summary>
		/// Collects images from all cells in one batch, column by column and, within a column, row
		/// by row. For every image it also records the cell id in parents, so both lists stay the
		/// same length and aligned.
		/// </summary>
		private void CheckGridNode (Node node)
		{
			ArrayList parents = new ArrayList();
			GridValue gridVal = node.DataEntity as GridValue;
			ImageCollection data = new ImageCollection();
			for( int columnNumber = 0; columnNumber < gridVal.Columns.Count; columnNumber++)
			{
				for (int rowNumber = 0; rowNumber < gridVal.Rows.Count; rowNumber++)
				{
					Value value = gridVal.GetValue(gridVal.Columns[columnNumber], gridVal.Rows[rowNumber]);
					if (value !=null)
					{
						value.Node = gridVal.Node;
						byte[] byteData = value.ByteData;
						// Only cells with byte data and a type that Common.Model treats as binary
						// are parsed.
						if (byteData != null && Common.Model.IsBinaryType(value.Type))
						{
							DataImage img = new DataImage(byteData);
							if (img.Item.Count != 0)
							{
								foreach (ImageInfo info in img.Item)
								{
									data.Add(info);
									parents.Add(value.id);
								}
								if (img.Item.Count == 1 && img.Item[0].Data.Length == byteData.Length)
									value.Type = DataType.Binary;
							}

						}
					}
				}
			}
			if (data.Count != 0)
				FillSorter(node, data, parents);
		}
		private string GetFileName(GridValue gridVal, Column column, Row row)
		{
			
			Value val = gridVal.GetValue(column, row);
			if (val!=null && val.Type.Equals(DataType.Asciiz))
				return val.Data.ToString();
			else 
				return string.Empty;
		}
		private int GetNumberColumnName(GridValue gridVal)
		{
			for (int i=0; i< gridVal.Columns.Count ; i++ )
			{
				if (gridVal.Columns[i].Title.ToLower().Equals("name"))
					return i;
			}
			return -1;
			}
		/// <summary>
		/// Inserts the number before the last dot: ("photo.jpg", 2) gives "photo2.jpg" and ("scan",
		/// 1) gives "scan1".
		/// </summary>
		private string GetImageName(string title, int number)
		{
			int i = title.LastIndexOf(".");
			if (i == -1)
				return title + number;
			else
				return title.Insert(i, number.ToString());
		}
		/// <summary>
		/// Climbs parent links until the parent is Common.Data.Root and returns that top-level
		/// ancestor. A node directly under the root returns itself, so the node must lie below the
		/// root.
		/// </summary>
		private Node GetCurrentDevice(Node node)
		{
			Node nodeIteration = node;
			Node parent = (Node)nodeIteration.parent;
			while(!Common.Data.Root.Equals(parent))
			{
				nodeIteration = parent;
				parent = (Node) nodeIteration.parent;
			}
			return nodeIteration;
		}
		private int CheckImageNode(Node node)
		{
			foreach (Node nodeImage in Common.View.Images.Nodes)
			{
				if (node.id.Equals(nodeImage.id))
					return Common.View.Images.Nodes.IndexOf(nodeImage);
			}
			return -1;
		}
	
		/// <summary>
		/// Visits every database node below the given one, depth-first, and lets UpdateSorter
		/// re-point the view nodes that refer to it.
		/// </summary>
		private void UpdateSettings(DatabaseModel.Database.Node node)
		{
			foreach (DatabaseModel.Database.Node child in node.Nodes)
			{
				UpdateSorter(child);
				UpdateSettings(child);
			}
		}
		/// <summary>
		/// Any view node at any depth whose Property.id matches gets the live database node as its
		/// Property. The cost grows with database size times view size.
		/// </summary>
		private void UpdateSorter(Node node)
		{
			for (int i = 0; i< Common.View.Images.Nodes.Count; i++)
			{
				if (Common.View.Images.Nodes[i].Property.id == node.id)
					Common.View.Images.Nodes[i].Property = node;
				UpdateSorter(node, Common.View.Images.Nodes[i]);
			}
		}
		private void UpdateSorter(Node node, Node nodeImage)
		{
			for (int i = 0; i < nodeImage.Nodes.Count; i++)
			{
				if (nodeImage.Nodes[i].Property.id == node.id)
					nodeImage.Nodes[i].Property = node;
				UpdateSorter(node, nodeImage.Nodes[i]);
			}
		}
		/// <summary>
		/// Called with the view root. For each file node it looks up the database node by id and
		/// restores the Binary types and Value back-links that the scan had set before saving.
		/// </summary>
		private void UpdateSorter1(DatabaseModel.Database.Node root )
		{
			foreach (Node devNode in root.Nodes)
			{
			
			foreach (Node fileNode in devNode.Nodes)
			{
				Node node = Common.Data.FindNode(fileNode.Property.id);
				if (node != null)
				{	
					// A file node without children is a single-image leaf whose own DataEntity
					// holds the image value.
					if (fileNode.Nodes.Count == 0)
					{
						if (node.DataEntity is Value)
						{
							((Value)node.DataEntity).Type = DataType.Binary;
							fileNode.NodeType = NodeTypeEnum.Image;
							((Value)fileNode.DataEntity).Node = node;
						}
					}
					else
					{
						foreach (Node dataNode in fileNode.Nodes)
						{
							if (dataNode.DataEntity is Value)
							{
								((Value)dataNode.DataEntity).Node = node;
								// Grid cells are matched through the cell id that FillSorter
								// stored as the image value's id.
								if (node.DataEntity !=null && node.DataEntity is GridValue)
								{
									GridValue val = (GridValue) node.DataEntity;
									foreach(Row row in val.Rows)
									{
										foreach (Value childVal in row.Values)
										{
											if (Common.Model.IsBinaryType(childVal.Type) && childVal.id == dataNode.DataEntity.id)
												childVal.Type = DataType.Binary;
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
		private void ConvertNode(Node node)
		{
			foreach (Node nodeImage in node.Nodes)
			{
				Node newNode = new Node();
				newNode.id = nodeImage.Property.id;
				nodeImage.Property = newNode;
				ConvertNode(nodeImage);
			}
		}
		/// <summary>
		/// Returns true only when the image can be written to memory as a BMP. Any exception during
		/// the save gives false.
		/// </summary>
		public bool CanBeDisplayed(Image testImage)
		{
			bool bRes = false;
			try
			{
				//creating a memory stream
				//try to save the image into stream in Bmp format
				MemoryStream stream = new MemoryStream() ;
				testImage.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
				stream.Close();
				bRes = true;
			}
			catch
			{
				//failed to save the image in memory stream
				bRes = false;
			}
			return bRes;
		} 
	}
}

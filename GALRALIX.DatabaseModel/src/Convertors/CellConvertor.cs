/*
 * Rebuilds a node tree from four tables of a DataSet (Nodes, Columns, Rows and Values) and writes
 * it into new storage files created beside the source file. The static DataSet and Objects setters
 * must be called before ConvertFile. ConvertFile creates the data, .ldo and .viw storages and then
 * runs LoadAndConvert. LoadAndConvert starts from the Nodes rows whose IDNode is 0 and recurses
 * through AddAllSubnodes, which turns each node's own columns and rows into a grid, a set of
 * properties or a single binary Value. Progress is reported through four events, and Rollback
 * deletes the data and view files that ConvertFile created.
 */
using System;
using System.Data;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Storage;
using System.IO;
using GALRALIX.DatabaseModel.Disk;

namespace GALRALIX.DatabaseModel.Convertors
{
	/// <summary>
	/// Summary description for CellConvertor.
	/// </summary>
	public class CellConvertor
	{
		// Events
		/// <summary>
		///	Occurs when message was send to object
		/// </summary>
		public event CountDelegate GetEntityCount;
		/// <summary>
		/// Raised once for each child row that AddAllSubnodes visits, with the running counter and
		/// an empty name.
		/// </summary>
		public event CountNameDelegate GetNextEntity;
		public event SimpleDelegate StartProcess;
		public event SimpleDelegate FinishProcess;

		// Delegates
		public delegate void CountDelegate(int count);
		public delegate void CountNameDelegate(int count, string name);
		public delegate void SimpleDelegate();

		/// <summary>
		/// Trace indentation is paired with Unindent so that the log lines stay nested. The event
		/// is raised only when a handler is attached, because an event with no subscribers is null.
		/// </summary>
		protected void OnGotEntityCount(int count)
		{
			System.Diagnostics.Trace.Indent();
			System.Diagnostics.Trace.WriteLine("OnGotEntityCount " + count.ToString(), this.ToString());
			if(GetEntityCount != null)
				GetEntityCount(count);
			
			System.Diagnostics.Trace.Unindent();
		}
		
		protected void OnGotNextEntity(int count, string name) 
		{
			if(GetNextEntity  != null) 
			{
				GetNextEntity(count, name);
			}
		}
		protected void OnStartProcess() 
		{
			if(StartProcess != null) 
			{
				StartProcess();
			}
		}
		protected void OnFinishProcess() 
		{
			if(FinishProcess != null) 
			{
				FinishProcess();
			}
		}
		/// <summary>
		///	static variable current DataSet
		/// </summary>
		public static DataSet DataSet 
		{ 
			// Setting the DataSet also caches its four tables by name. A table name that is
			// missing from the set leaves that field null, and a null DataSet throws here.
			set
			{
				dataSet = value;
				tableNodes = dataSet.Tables["Nodes"];
				tableColumns = dataSet.Tables["Columns"];
				tableRows = dataSet.Tables["Rows"];
				tableValues = dataSet.Tables["Values"];
			}
		}

		private string currentFileName = String.Empty;

		/// <summary>
		///	static variable current objects
		/// </summary>
		public static DBObjects Objects 
		{ 
			set
			{
				objects = value;
			}
		}
		private String dataFile=String.Empty;

		/// <summary>
		/// These fields are static, so every instance shares them; the setters fill them and all
		/// conversion methods read them.
		/// </summary>
		private static DataSet dataSet=null;
		private static DBObjects objects=null;
		private  static DataTable tableNodes=null;
		private  static DataTable tableRows=null;
		private static DataTable tableColumns=null;
		private  static DataTable tableValues=null;
		/// <summary>
		/// Progress counter; LoadAndConvert resets it and AddAllSubnodes increments it once per
		/// child row.
		/// </summary>
		private int count = 0;
		/// <summary>
		///	Default Constructor
		/// </summary>
		public CellConvertor()
		{
			
		}

		/// <summary>
		/// makes convert file 
		/// </summary>
		public void ConvertFile(String dataFile, string backupFile)
		{
			System.Diagnostics.Trace.Indent();
			System.Diagnostics.Trace.WriteLine("ConvertFile", this.ToString());
			// For a dataFile of C:\data\case.old, the new data file is C:\data\case plus the
			// extension for the current service, with case.ldo and case.viw beside it. A path with
			// no directory gives an empty dir, so the files are named relative to the working
			// directory.
			string noEx = System.IO.Path.GetFileNameWithoutExtension(dataFile);
			string dir = System.IO.Path.GetDirectoryName(dataFile);

			string ext = Model.ServiceToExt(Common.Service);
			dir = (dir == null || dir == String.Empty) ? "":dir + @"\";
			//---------------set new name for data file
			this.dataFile = dir + noEx + ext;
			IWrapper wrapper;
			wrapper = Factory.Instance.CreateWrapper();
			// Every storage is created and attached before LoadAndConvert runs, because
			// LoadAndConvert adds every node through Common.Data.
			wrapper.CreateStorage(this.dataFile);
			Common.Data.Root.Wrapper = wrapper;
			//------------------- external file --------------
			string fileName = 	dir + noEx + ".ldo";
			Common.Data.Root.ExtStorage.Create(fileName);
			string vFileName = dir + noEx + ".viw";
			IWrapper viewWrapper=Factory.Instance.CreateWrapper();
			viewWrapper.CreateStorage(vFileName);
			Common.Model.ViewStorage = viewWrapper;
			currentFileName = backupFile;
			LoadAndConvert();
			System.Diagnostics.Trace.Unindent();
		}

		private void SaveProperties(DataRow[] rowsColumn, DataRow[] rowsRows, Node node)
		{
			// The first column holds the property names and the second holds their values, so at
			// least two columns are needed. Each row adds one Text property to node, and all the
			// properties are saved with a single SaveProperty call at the end. Each Select quotes
			// the ids, for example IDColumn='3' and IDRow='7', and takes the first match; an empty
			// match throws.
			int[] idsColumn = new int [rowsColumn.Length];
			int i = 0;
			foreach(DataRow row in rowsColumn)
			{
				idsColumn[i++] = (int) row["ID"];
			}
			
			int[] idsRows = new int [rowsRows.Length];
			int j = 0;
			foreach(DataRow row in rowsRows)
			{
				idsRows[j++] = (int) row["ID"];
			}
			DataRow[] nameCell;
			i = 0;
			foreach(int row in idsRows)
			{
				j = 0;
				nameCell = tableValues.Select("IDColumn='"+idsColumn[0]+"' and IDRow='"+row+"'");
				DataRow[] valueCell = tableValues.Select("IDColumn='"+idsColumn[1]+"' and IDRow='"+row+"'");
				Common.Data.AddProperty(nameCell[0]["Data"].ToString(), node, valueCell[0]["Data"], DataType.Text);
				i ++;
			}
			Common.Data.SaveProperty(node);
		}
		private GridValue CreateGrid(DataRow[] rowsColumn, DataRow[] rowsRows, Node node)
		{
			// Columns are added in rowsColumn order and rows in rowsRows order, so the i and j
			// passed to AddValue below match the positions created here.
			GridValue grid = new GridValue(node);
			int[] columnsIds = new int [rowsColumn.Length];
			int i = 0;
			foreach(DataRow row in rowsColumn)
			{
				columnsIds[i++] = (int) row["ID"];
				grid.AddColumn(row["Title"].ToString());
			}
			int[] rowsIds = new int [rowsRows.Length];
			int j = 0;
			foreach(DataRow row in rowsRows)
			{
				rowsIds[j++] = (int) row["ID"];
				grid.AddRow();
			}
			DataRow[] valCell;
			i = 0;
			foreach(int column in columnsIds)
			{
				j = 0;
				foreach(int row in rowsIds)
				{
					valCell = tableValues.Select("IDColumn='"+column+"' and IDRow='"+row+"'");
					foreach(DataRow r in valCell)
					{
						string val = r["Data"].ToString();
						// A cell is stored as Binary only when its Type is not "1" and its Data
						// text is a key found in objects; otherwise the text itself is stored.
						// Every matching Values row is added, so duplicate cells cause repeated
						// AddValue calls for the same i and j.
						if (r["Type"].ToString() != "1" &&
							objects[val] != null)
							grid.AddValue(i, j,(object) objects[val], DataType.Binary);
						else
							grid.AddValue(i, j, val, DataType.Text);
					}
					j ++;
				}
				i ++;
			}
			grid.Save();
			return grid;
		}
		private void AddAllSubnodes(Node node, int nodeId)
		{
			// do all for general root
			DataRow[] rows = tableNodes.Select("IDNode='"+nodeId+"'");
			foreach(DataRow row in rows)
			{
				OnGotNextEntity(count++, "");
				if(row["Title"].ToString() == "Properties")
				{
					int propertiesId = (int)row["ID"];
					DataRow[] rowsColumn = tableColumns.Select("IDNode='" + propertiesId + "'");
					DataRow[] rowsRows = tableRows.Select("IDNode='" + propertiesId + "'");
					SaveProperties(rowsColumn, rowsRows, node);
				}
				else
				{
					Node newNode = null;
					// A child that has more than one child of its own becomes a Folder. With zero
					// or one child, it keeps the Type stored in its row.
					if(tableNodes.Select("IDNode='" + row["ID"] + "'").Length > 1)
						newNode = Common.Data.AddNode(row["Title"].ToString(), node, NodeTypeEnum.Folder, true);
					else
						newNode = Common.Data.AddNode(row["Title"].ToString(), node, (NodeTypeEnum)row["Type"], false);
					int id = (int) row["ID"];
					AddAllSubnodes(newNode, id);
				}
			}
			// now information for this node
			DataRow[] rowsColumn1 = tableColumns.Select("IDNode='" +nodeId+ "'");
			DataRow[] rowsRows1 = tableRows.Select("IDNode='" +nodeId+ "'");
			// More than one column or more than one row produces a grid. Exactly one column and
			// one row produce either a binary Value or a one-cell grid. With no columns or no
			// rows, node gets no DataEntity. For example, 1 column and 3 rows produce a grid.
			if(rowsColumn1.Length > 1 || rowsRows1.Length > 1)
			{
				node.DataEntity = CreateGrid(rowsColumn1, rowsRows1, node);
			}
			else
			if(rowsColumn1.Length == 1 && rowsRows1.Length == 1)
			{
				int column = (int) rowsColumn1[0]["ID"];
				int row = (int) rowsRows1[0]["ID"];
				DataRow[] valCell = tableValues.Select("IDColumn='" + column + "' and IDRow='" + row + "'");
				string data = valCell[0]["Data"].ToString();
				// The single cell's Type decides the result: Binary, Image and Sound read the
				// bytes from objects by the Data key and store them as one Binary Value.
				DataType type = (DataType)Convert.ToInt16(valCell[0]["Type"]);
				if(type == DataType.Binary || type == DataType.Image || type == DataType.Sound )
				{
					byte[] b = objects[data];
					Value value = new Value((object)b, DataType.Binary, node);
					node.DataEntity = value;
				}
				else
				{
					node.DataEntity = CreateGrid(rowsColumn1, rowsRows1, node);
				}
			}
		}
		protected void LoadAndConvert()
		{
			System.Diagnostics.Trace.Indent();
			System.Diagnostics.Trace.WriteLine("LoadAndConvert ", this.ToString());
			OnStartProcess();
			count = 0;
			OnGotEntityCount(tableNodes.Rows.Count);
			// The Nodes row count is reported before the walk begins. Only child rows advance
			// count, so the top-level rows selected here never advance it.
			DataRow[] rows = tableNodes.Select("IDNode='" + 0 + "'");
			foreach(DataRow row in rows)
			{
				Node newNode = Common.Data.AddNode(row["Title"].ToString(), true);
				int id = (int) row["ID"];
				AddAllSubnodes(newNode, id );
				// SetItemCount runs after each top-level subtree has been fully added.
				Common.Data.SetItemCount();
			}
			OnFinishProcess();
			System.Diagnostics.Trace.Unindent();
		}
		public void Rollback()
		{
			// Depends on dataFile as set by ConvertFile, and rebuilds the .viw path the same way
			// ConvertFile does. The view storage is closed before its file is deleted.
			string noEx = System.IO.Path.GetFileNameWithoutExtension(dataFile);
			string dir = System.IO.Path.GetDirectoryName(dataFile);
			string vFileName = ((dir == null || dir == String.Empty) ? "" : dir + @"\") + noEx + ".viw";
			if(Common.Model.ViewStorage != null)
				Common.Model.ViewStorage.CloseStorage();
			if(System.IO.File.Exists(dataFile))
				System.IO.File.Delete(dataFile);
			if(System.IO.File.Exists(vFileName))
				System.IO.File.Delete(vFileName);
			Common.Model.UnSaveObsolete(dataFile);
		}
	}
}

/*
 * Holds the application's current selection and acts as a hub that raises UI events for other
 * parts to handle. The node, value, data-range and bookmark setters store the new selection and
 * raise change events, and node and value changes are wrapped in RepaintBegin/RepaintEnd. Most On
 * methods only raise their event when it has subscribers. The constructor subscribes to
 * database-close, bookmark-delete and node-delete notifications so that a selection does not
 * outlive what it points at. The class also collects bitmaps for the selected node from the
 * Common.View.Images tree, exports node data through save dialogs, and opens or undoes a workspace
 * file while tracking whether it opened it.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;

using WeifenLuo.WinFormsUI.Docking;

using RennoVia.Controls;

using GALRALIX.GUI.Interfaces;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel;
using View = GALRALIX.DatabaseModel.View;
using Database = GALRALIX.DatabaseModel.Database;



namespace GALRALIX
{
	public class Manager
	{
		#region static															
        /// <summary>
        /// Stays null until GUIFactory is first read.
        /// </summary>
        private static global::GALRALIX.GUI.Interfaces.IGUIFactory guiFactory = null;
        /// <summary>
        /// Null until some caller assigns MainApp, since nothing in this class sets it.
        /// </summary>
        private static IMainApp mainApp = null;

        /// <summary>
        /// The first read stores GUIFactory.Instance from the MWF GUI layer, and every later read
        /// returns that stored object.
        /// </summary>
        public static IGUIFactory GUIFactory
		{
			get
			{
				if ( guiFactory == null )
				{
					guiFactory = GALRALIX.GUI.MWF.GUIFactory.Instance;
				}

				return guiFactory;
			}
		}

        public static IMainApp MainApp
        {
            get { return mainApp; }
            set { mainApp = value; }
        }

		#endregion

		#region variables														
				
		private Node selectedNode = null;
		private Value selectedValue = null;
		private GALRALIX.DatabaseModel.Database.Selection selection = null;
		private bool searchGrid = false;
		/// <summary>
		/// Starts as an empty argument object, so SearchParameters is non-null until a caller
		/// assigns null.
		/// </summary>
		private SearchEventArgs searchParameters = new SearchEventArgs();

		private DockPanel dockPanel = null;
		private string currentFileName = null;
		private ImageList stateImageList = null;
		/// <summary>
		/// Only stored and returned here; no method in this class reads it.
		/// </summary>
		private bool currentFile = false;
		private Bookmark selectedBookmark = null;
		/// <summary>
		/// Starts true and changes only through DefaultConfiguration.
		/// </summary>
		private bool defaultConfiguration = true;
		/// <summary>
		/// GetImagesSelectedNode resets this to false whenever it handles a device node; no code in
		/// this class sets it to true.
		/// </summary>
		public bool DeviceInSorter = false;
        private GuiConstructor guiConstructor = null;
        /// <summary>
        /// Kept apart from selectedValue: assigning it raises no event and does not touch the data
        /// range.
        /// </summary>
        private Value sorterSelectedValue = null;
		#endregion
		
		#region delegates		
		public delegate void LoaderInitFailEventHandler();
		public delegate void MainFormLoadHandler();
		#endregion

		#region ctor															
		/// <summary>
		/// Subscribes so selection state follows database close, bookmark deletion and node
		/// deletion; each handler is below.
		/// </summary>
		public Manager()
		{
			// Monitoring of database state
			Common.Model.DatabaseClosed += new Model.DatabaseClosedEventHandler( Model_DatabaseClosed );
			
			// Monitoring of bookmarks state
			Common.View.BookmarkDeleted += new View.BookmarkEventHandler( View_BookmarkDeleted );

			// Monitoring of data state
			Common.Data.NodeDeleted += new Database.NodeDeletedEventHandler( Data_NodeDeleted );
        }
		#endregion
		
		#region properties														
        public GuiConstructor GuiConstructor
        {
            get { return guiConstructor; }
            set { guiConstructor = value; }
        }
        public bool CurrentFile
		{
			get {return currentFile;}
			set {currentFile = value;}
		}

		public bool DefaultConfiguration
		{
			get { return defaultConfiguration; }
			set { defaultConfiguration = value; }
		}

		public ImageList StateImageList
		{
			get { return stateImageList; }
			set { stateImageList = value; }
		}

		public DockPanel DockPanel
		{
			get { return dockPanel; }
			set { dockPanel = value; }
		}

		public string CurrentFileName
		{
			get { return currentFileName; }
			set { currentFileName = value; }
		}

		public bool SearchGrid
		{
			get { return searchGrid; }
			set { searchGrid = value; }
		}

		public Node SelectedNode
		{
			get 
			{ 
				return selectedNode; 
			}
			// The data range is cleared first, raising SelectedDataChanged even for the
			// null-to-null case that returns early. Only that case is skipped: reassigning the
			// same non-null node runs every event again. Trace for a node holding a Value:
			// SelectedDataChanged fires twice, then RepaintBegin, then SelectedNodeChanged. The
			// SelectedValue setter then raises SelectedDataChanged again and its own nested
			// RepaintBegin/SelectedValueChanged/RepaintEnd, and the outer RepaintEnd comes last.
			set
			{
				SelectedData = null;

				// Recieving an equal value
				if ( selectedNode == null && value == null )
					return;
			
				selectedNode = value;
				SelectedData = null;

				OnRepaintBegin();
				OnSelectedNodeChanged();
				OnRepaintEnd();
			}
		}

        public Value SorterSelectedValue
        {
            get
            {
                return sorterSelectedValue;
            }
            set
            {
                sorterSelectedValue = value;
            }
        }
		public Value SelectedValue
		{
			get 
			{ 
				return selectedValue; 
			}
			// Like SelectedNode, this clears the data range before the early return. Only
			// null-to-null is skipped, and the repaint events bracket SelectedValueChanged.
			set
			{
				SelectedData = null;
				// Recieving an equal value
				if ( selectedValue == null && value == null )
					return;
			
				selectedValue = value;

				OnRepaintBegin();
				OnSelectedValueChanged();
				OnRepaintEnd();
			}
		}

		/// <summary>
		/// Copies Start and End from the control's selection into a model Selection. It assigns
		/// through the property so that SelectedDataChanged fires.
		/// </summary>
		public void SelectionDataChanged( RennoVia.Controls.Selection selection)
		{
            GALRALIX.DatabaseModel.Database.Selection Data = new GALRALIX.DatabaseModel.Database.Selection(selection.Start, selection.End);
            SelectedData = Data;
        }
        public GALRALIX.DatabaseModel.Database.Selection SelectedData
		{
			get 
			{ 
				return selection; 
			}
			// Raises SelectedDataChanged on every assignment, including null over null.
			set
			{
				selection = value;
				OnSelectedDataChanged();
			}
		}

		public Bookmark SelectedBookmark
		{
			get 
			{ 
				return selectedBookmark; 
			}
			// Raises SelectedBookmarkChanged on every assignment, whether or not the value
			// differs.
			set
			{	
				selectedBookmark = value;
				OnSelectedBookmarkChanged();
			}
		}

		public SearchEventArgs SearchParameters
		{
			get { return searchParameters; }
			set { searchParameters = value; }
		}

		#endregion
		
		#region events															
		/// <summary>
		/// Raised as a pair around node and value changes; the pairs nest when a node change sets
		/// the value.
		/// </summary>
		public event EventHandler RepaintBegin;
		public event EventHandler RepaintEnd;
		public event ViewFileEventHandler ViewFile;
		public event MessageEventHandler StatusBarMessage;
		public event GuiEventHandler Search;
		public event GuiEventHandler SearchText;
		public event SearchResultEventHandler SearchResult;
		public event GuiEventHandler SearchClose;
		public event GuiEventHandler SearchUpChange;
		public event GuiEventHandler NewSearch;
		public event MessageEventHandler SearchFileChange;
		public event GuiEventHandler SearchCancel;
		public event GuiEventHandler SearchFinish;
		public event MessageEventHandler SearchStatusChange;
		
		/// <summary>
		/// SelectedNodeChanged and SelectedValueChanged are raised with a null sender, while the
		/// data and bookmark events pass this.
		/// </summary>
		public event EventHandler SelectedNodeChanged;
		public event EventHandler SelectedValueChanged;
		public event EventHandler SelectedDataChanged;
		public event EventHandler SelectedBookmarkChanged;
		public event EventHandler ActiveViewChanged;
		public event CheckChangedDelegate NodeCheckChanged;
		public event RowCheckChangedDelegate RowCheckChanged;

		public event FileOpenEventHandler FileOpen;
		public event GuiEventHandler FileClose;
		
		public event GuiEventHandler GoTo;
		public event GuiEventHandler SelectAll;
		public event GuiEventHandler Copy;
		
		public event GuiEventHandler HideBookmarkButtons;
		public event GuiEventHandler FillSorter;
		public event ShowPropertiesHandler ShowProperties;
		public event ShowPropertiesHandler ShowPropertiesDialog;
		public event VisibleEventHandler SearchDialogVisible;

		public event EventHandler FocusViewContainer;
		
		public event GridCellFocusChangedDelegate GridCellFocusChanged;
		
		/// <summary>
		/// Passes column first, then row, exactly as received.
		/// </summary>
		public void OnGridCellFocusChanged(int col, int row)
		{
			if (GridCellFocusChanged != null )
				GridCellFocusChanged(col, row);
		}
		
		public void OnSearchCancel()
		{
			if (SearchCancel != null)
				SearchCancel();
		}

		public void OnSearchFinish()
		{
			if (SearchFinish != null)
				SearchFinish();
		}
		
		public void OnSearchFileChange(string fileName)
		{
			if (SearchFileChange != null)
				SearchFileChange(fileName);
		}

		public void OnSearchStatusChange(string status)
		{
			if (SearchStatusChange != null)
				SearchStatusChange(status);
        }

		/// <summary>
		/// The event fires before the value is derived, so its handlers still see the previous
		/// SelectedValue. A Value entity becomes the selected value, and a GridValue supplies its
		/// cell at (0,0). A null entity clears the value. Any other entity type leaves the value
		/// unchanged, and when SelectedNode is null the value is not touched at all.
		/// </summary>
		protected virtual void OnSelectedNodeChanged()
		{
			if (SelectedNodeChanged != null)
				SelectedNodeChanged(null, EventArgs.Empty);

			if (SelectedNode != null)
			{
				DataEntity data = SelectedNode.DataEntity;

				if (data != null)
				{
					if (data is Value)
						SelectedValue = (Value)data;
					else if (data is GridValue)
					    SelectedValue = ((GridValue)data).GetValue(0, 0);
                }
				else
					SelectedValue = null;
			}
		}

		public void OnRepaintBegin()
		{
			if ( RepaintBegin != null )
				RepaintBegin( this, new System.EventArgs() );
		}
		
		public void OnRepaintEnd()
		{
			if ( RepaintEnd != null )
				RepaintEnd( this, new System.EventArgs() );
		}
        
		public void OnSearchDialogVisible(bool visible)
		{
			if (SearchDialogVisible != null)
				SearchDialogVisible(visible);
		}
		
		public void OnViewFile(Node node)
		{			
			if ( ViewFile != null )
				ViewFile( node );
		}

		/// <summary>
		/// The name is stored before handlers run so that they can read CurrentFileName.
		/// </summary>
		public void OnFileOpen( string fileName )
		{
			CurrentFileName = fileName;
			if ( FileOpen != null )
				FileOpen ( fileName );
		}

		/// <summary>
		/// Handlers run while CurrentFileName still holds the closing file; it is cleared only
		/// after they return.
		/// </summary>
		public void OnFileClose()
		{
			if ( FileClose != null )
				FileClose();
			CurrentFileName = null;
		}

		public void OnGoTo()
		{
			if ( GoTo != null )
				GoTo ();
		}

		public void OnSelectAll()
		{
			if ( SelectAll != null )
				SelectAll();
		}
		
		public void OnCopy()
		{
			if ( Copy != null )
				Copy();
		}

		public void OnNewSearch()
		{
			if ( NewSearch != null )
				NewSearch();
		}

		public void OnSearchUpChange()
		{
			if ( SearchUpChange != null )
				SearchUpChange();
		}

		public void OnSearchClose()
		{
			if ( SearchClose != null )
				SearchClose();
		}

		public void OnStatusBarMessage( string message )
		{
			if ( StatusBarMessage != null )
				StatusBarMessage( message );
		}

		public void OnSearch()
		{
			if ( Search != null )
				Search();
		}

		public void OnSelectedDataChanged()
		{
			if ( SelectedDataChanged != null )
				SelectedDataChanged(this, new System.EventArgs());
			

		}

		protected virtual void OnSelectedValueChanged()
		{
			if ( SelectedValueChanged != null )
				SelectedValueChanged(null, EventArgs.Empty);
		}

		protected virtual void OnSelectedBookmarkChanged()
		{
			if ( SelectedBookmarkChanged != null )
				SelectedBookmarkChanged(this, new System.EventArgs());
		}

		public void OnSearchResult(long result)
		{
			if (SearchResult != null)
				SearchResult(result);
		}

		/// <summary>
		/// ManagerProxy is notified before this class's own SearchText subscribers.
		/// </summary>
		public void OnSearchText()
		{
		    ManagerProxy.Instance.OnSearchText();
			if (SearchText != null)
				SearchText();
		}
		protected virtual void OnActiveViewChanged()
		{
			if ( ActiveViewChanged != null )
				ActiveViewChanged(null, EventArgs.Empty);
		}

        /// <summary>
        /// Marks the model dirty even when no handler is subscribed.
        /// </summary>
        protected virtual void OnRowCheckChanged(Node node)
		{
			Common.Model.IsDirty = true;
			if ( RowCheckChanged != null )
				RowCheckChanged( node );
		}

		/// <summary>
		/// Same as the row case: the model is marked dirty before the optional event.
		/// </summary>
		protected virtual void OnNodeCheckChanged()
		{
			Common.Model.IsDirty = true;
			if ( NodeCheckChanged != null )
				NodeCheckChanged();
		}

        public virtual void OnShowPropertiesDialog(GridValue val)
        {
            if (ShowPropertiesDialog != null)
            {
                ShowPropertiesDialog(val);
            }
        }
		public void OnFillSorter()
		{
			if(FillSorter != null)
				FillSorter();
		}

        public virtual void OnShowProperties(GridValue val)
        {
            if (ShowProperties != null)
            {
                ShowProperties(val);
            }
        }
        /// <summary>
        /// Public entry point to the protected virtual raiser, so outside callers also mark the
        /// model dirty.
        /// </summary>
        public void ModelNodeCheckChanged()
		{
			OnNodeCheckChanged();
		}

		public void ModelRowCheckChanged(Node node)
		{
			OnRowCheckChanged(node);
		}

		public void OnHideBookmarksButtons()
		{
			if (HideBookmarkButtons != null)
				HideBookmarkButtons();
		}
		#endregion

		#region database															
		/// <summary>
		/// Assigns the fields directly, bypassing the setters, so no change or repaint events fire.
		/// The data range and sorter value are left as they are.
		/// </summary>
		private void Clear()
		{
			selectedBookmark = null;
			
			selectedNode = null;
			selectedValue = null;
		}


		#endregion

		#region Event handlers													

		/// <summary>
		/// Forwards the caller's sender and arguments unchanged.
		/// </summary>
		public void OnFocusViewContainer(object sender, EventArgs e)
		{
			if ( FocusViewContainer != null )
				FocusViewContainer(sender, e);
		}
		
		public event EventHandler MainFormDone;
		
		public void OnMainFormDone(object sender, EventArgs e)
		{
			if ( MainFormDone != null )
				MainFormDone(sender, e);
		}
		
		#region OpenSave														
        /// <summary>
        /// Requires a selected node with a parent. A node directly under Common.Data.Root is
        /// treated as a device and gets all of its images. Any other node is looked up as a single
        /// image entry through CheckImageNode.
        /// </summary>
        public global::GALRALIX.NamedBitmap[] GetImagesSelectedNode()
        {
            if (Common.Manager.SelectedNode.parent.Equals(Common.Data.Root))
            {
                DeviceInSorter = false;
                return GetImagesDevice(Common.Manager.SelectedNode);
            }
            else
            {
                return CheckImageNode(Common.Manager.SelectedNode);
            }
        }

        /// <summary>
        /// Scans every group under Common.View.Images whose Property.id equals the device id. The
        /// bitmaps of each group's non-deleted children are appended in tree order, and several
        /// matching groups all contribute.
        /// </summary>
        private NamedBitmap[] GetImagesDevice(Node nodeDevice)
        {
            ArrayList out1 = new ArrayList();
            Node allImages = Common.View.Images;
            Node nodeimage = null;
            Node nodeSelectedimage = null;
            for (int i = 0; i < allImages.Nodes.Count; i++)
            {
                nodeimage = allImages.Nodes[i];//image ^
                if (nodeimage.Property.id.Equals(nodeDevice.id))       //select Image with =DeviceID
                {
                    for (int j = 0; j < nodeimage.Nodes.Count; j++)
                    {
                        nodeSelectedimage = nodeimage.Nodes[j];       //image
                        if (!nodeSelectedimage.Deleted)
                        {
                            NamedBitmap[] bitmap1 = GetImagesNode(nodeSelectedimage);
                            foreach (NamedBitmap nm in bitmap1)
                            {
                                out1.Add(nm);
                            }
                        }
                    }
                }
            }

            return (NamedBitmap[])out1.ToArray(typeof(NamedBitmap));
        }

        private NamedBitmap[] GetImagesNode(Node node)
        {
            ArrayList out1 = new ArrayList();
            // The node in Common.Data with the same Property.id is attached to every NamedBitmap
            // made below.
            Node original = Common.Data.FindNode(node.Property.id);

            switch (node.NodeType)
            {

                case NodeTypeEnum.Image:
                    // An Image node holds one bitmap. An ImageBitmaps node, or the Folder that Fill
                    // Sorter makes for a file or table holding several pictures, holds one bitmap
                    // per child, and every child's bitmap carries the parent's title. Null or
                    // empty byte data is skipped, and other node types yield an empty array.
                    byte[] BitmapBytes = ((Value)node.DataEntity).ByteData;
                    if (BitmapBytes != null && BitmapBytes.Length!=0)
                    {
                        MemoryStream stream = new MemoryStream(BitmapBytes);
                        // Bitmap construction throws if the bytes are not a readable image;
                        // nothing here catches that, so it reaches the caller.
                        Bitmap b2 = new Bitmap(stream);
                        NamedBitmap nb = new NamedBitmap(node.Title, b2, original);
                        out1.Add(nb);
                    }
                    break;
                case NodeTypeEnum.ImageBitmaps:
                case NodeTypeEnum.Folder:
                    foreach (Node sub in node.Nodes)
                    {
                        byte[] BitmapBytes1 = ((Value)sub.DataEntity).ByteData;
                        if (BitmapBytes1 != null && BitmapBytes1.Length != 0)
                        {
                            MemoryStream stream = new MemoryStream(BitmapBytes1);
                            Bitmap b2 = new Bitmap(stream);
                            NamedBitmap nb = new NamedBitmap(node.Title, b2, original);
                            out1.Add(nb);
                        }
                    }

                    break;
            }
            
            return (NamedBitmap[])out1.ToArray(typeof(NamedBitmap));
        }

        /// <summary>
        /// Searches only the second level of the Images tree and returns the images of the first
        /// child whose Property.id equals the node's id. When nothing matches, it returns an empty
        /// array rather than null.
        /// </summary>
        private NamedBitmap[] CheckImageNode(Node node)
        {
            for (int i = 0; i < Common.View.Images.Nodes.Count; i++)
            {
                Node temp = Common.View.Images.Nodes[i];
                for (int k = 0; k < temp.Nodes.Count; k++)
                {
                    if (temp.Nodes[k].Property.id.Equals(node.id))
                    {
                        return GetImagesNode(temp.Nodes[k]);
                    }
                }

            }
            return new NamedBitmap[0];
        }

        /// <summary>
        /// Builds a dialog filter string whose entries are joined by "|" and which always ends with
        /// the All entry. An image gets one Custom entry per detected format, or a Binary entry
        /// when none is found. Other data takes the extension of the selected node's title:
        /// "report.txt" gives ".txt", then "txt", which is formatted as "TXT"/"txt".
        /// </summary>
        private string CreateFilter(byte[] source, DataType dataType)
        {
			string filter = "";

			if(dataType == DataType.Image)
			{
                DataImage image = new DataImage(source);

				if(image.Item.Count == 0)
				{
				    filter += Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.Binary");
				    filter += "|";
				}
	
				for(int i = 0; i < image.Item.Count; i++)
				{
					string extention = image.Item[i].ImageFormat.ToString();
					filter += string.Format(Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.Custom"), extention.ToUpper(), extention.ToLower());
					filter += "|";
				}

				filter += Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.All");
			}
			else
			{
				string fileExtention = Path.GetExtension(Common.Manager.SelectedNode.Title);
				
				if(fileExtention.Length > 0)
				{
					fileExtention = fileExtention.Remove(0,1);
					filter += String.Format(Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.Custom"), fileExtention.ToUpper(), fileExtention.ToLower());
				    filter += "|";
				}
				
				filter += Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.All");

			}

            return filter;                 
        }

		/// <summary>
		/// Returns quietly when there is no node or no data. A 1x1 grid whose only cell is binary
		/// is saved as raw bytes. Any other grid goes to ExportGrid. A non-grid entity is exported
		/// from SelectedValue, which the node change has already set.
		/// </summary>
		public void ExportSelectedNode()
		{
			if(Common.Manager.SelectedNode == null || Common.Manager.SelectedNode.DataEntity == null)
			    return;
			
			if(Common.Manager.SelectedNode.DataEntity is GridValue)
			{
				GridValue grid = Common.Manager.SelectedNode.DataEntity as GridValue;

				if(grid.Columns.Count == 1 && grid.Rows.Count == 1 &&
				    Common.Model.IsBinaryType(grid.Rows[0].Values[0].Type))
				{
				    byte[] data = grid.Rows[0].Values[0].ByteData;
				    
				    // The empty name tells ExportData to build the default file name from the
				    // selected node.
				    ExportData(data, grid.Rows[0].Values[0].Type, "");
				    return;
				}
				
				ExportGrid();
				
				return;
			}
		
			byte[] source = Common.Manager.SelectedValue.ByteData;
			
			ExportData(source, Common.Manager.SelectedValue.Type, "");
		}
		
		/// <summary>
		/// The filter offers the Custom pattern with "Tab Separated" and "csv". The default name is
		/// the node's text passed through CorrectFileName. Export errors are shown in a message box
		/// and are not rethrown.
		/// </summary>
		private void ExportGrid()
		{
			SaveFileDialog fileDialog = new SaveFileDialog();
			
			fileDialog.Filter = String.Format(Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.Custom"), "Tab Separated", "csv");
			
			string fileName = Common.Manager.SelectedNode.ToString();
			fileName = Common.Model.CorrectFileName( fileName );

			fileDialog.FileName = fileName;
			
			fileDialog.Title = Common.ResourceManager.GetString("Application.ExportToFile");

			if(fileDialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					WizardExportManager.ExportGrid(Common.Manager.SelectedNode.DataEntity as GridValue, Path.GetDirectoryName(fileDialog.FileName),
					    Path.GetFileName(fileDialog.FileName));
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message, Common.ResourceManager.GetString("Application.Name.Full"),
					    MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
		}

		/// <summary>
		/// A null source returns before any dialog is shown. An empty filename means the default
		/// comes from the selected node's text. Otherwise directory and extension are stripped. An
		/// image name that still lacks an extension gets the first detected format in lower case:
		/// "photo" with a format printing as Png becomes "photo.png".
		/// </summary>
		public void ExportData(byte[] source, DataType dataType, string filename)
		{
			SaveFileDialog fileDialog = new SaveFileDialog();

			if(source == null)
				return;

			string fileName;

			if(filename == "")
			    fileName = Common.Manager.SelectedNode.ToString();
			else
				fileName = Path.GetFileNameWithoutExtension(filename);
			
			if(dataType == DataType.Image && Path.GetExtension(fileName).Length == 0)
			{
				DataImage image = new DataImage(source);
			    if(image.Item.Count > 0)
			    {
			        string extension = image.Item[0].ImageFormat.ToString();
			        fileName += "." + extension.ToLower();
			    }
			}
			// The name is corrected only after the extension is added, so the whole name passes
			// through CorrectFileName.
			fileName = Common.Model.CorrectFileName( fileName );
			fileDialog.Filter = Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.All");

			fileDialog.FileName = fileName;
			
			fileDialog.Title = Common.ResourceManager.GetString("Application.ExportToFile");

			if(fileDialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					WizardExportManager.ExportValue(source, Path.GetDirectoryName(fileDialog.FileName),
					    Path.GetFileName(fileDialog.FileName));
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message, Common.ResourceManager.GetString("Application.Name.Full"),
					    MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
		}
		#endregion															

        	#region GotWorkspace												
				/// <summary>
				/// Raised only by OpenWorkspace, after an open it reports as successful.
				/// </summary>
				public event EventHandler GotWorkspace;

				protected virtual void OnGotWorkspace()
				{
					if( GotWorkspace != null )
						GotWorkspace(this, new EventArgs());
				}
				
				/// <summary>
				/// True only after this class's OpenWorkspace returned true; UndoWorkspace depends
				/// on it.
				/// </summary>
				private bool	isOpenedHere=false;					
				public bool IsOpenedByManager
				{
					get{ return isOpenedHere; }
				}

				/// <summary>
				/// Empty when the model's database name is null or an empty string.
				/// </summary>
				public bool IsWorkspaceEmpty
				{
				    get
				    {
				        if( Common.Model.Database != null && Common.Model.Database != string.Empty )
				            return false;
                        return true;
                    }
                }

				/// <summary>
				/// A null or empty path returns false and closes the model. A missing service
				/// extension is appended first. A path that does not exist on disk skips Open, yet
				/// still returns true and raises GotWorkspace. A wrong format shows a warning,
				/// closes the model and returns false. If Open throws, the model is closed and the
				/// exception is rethrown, leaving isOpenedHere unchanged.
				/// </summary>
				public bool OpenWorkspace(string file)
				{
					bool b=false;
					if(file!=null && file!=string.Empty)
					{
						//add extension
						if(!Common.ResourceManager.HasExtension(file, Common.Service))
							file += Common.ResourceManager.ServiceToExtension(Common.Service);

						b = true;
						if(File.Exists(file))
						{
							if( !Common.Model.IsCurrentFormat(file))
							{
								MessageBox.Show(string.Format(Common.ResourceManager.GetString("Application.DatabaseIncorrectFormat"), '\n'),
								    Common.ResourceManager.GetString("Application.DatabaseOpenError"),
								    MessageBoxButtons.OK, MessageBoxIcon.Warning);
								b = false;
							}
							else
							{
								try
								{
									Common.Model.Open(file);
									// An Open that completes without throwing still counts as
									// failure when the model's Database remains null.
									b = b && (Common.Model.Database != null);
								}
								catch(Exception e)
								{
									System.Diagnostics.Trace.WriteLine(e.Message);
									Common.Model.Close();
									throw e;
								}
							}
						}


					}
					isOpenedHere=b;
					if(!b)
					{
						Common.Model.Close();
					}
					else
					{
						OnGotWorkspace();
					}
					return b;
                }

				/// <summary>
				/// Closes the model only when this class opened it. The flag is reset either way,
				/// so a second call does nothing.
				/// </summary>
				public void UndoWorkspace()
				{
					if( isOpenedHere)
					{
					    Common.Model.Close();
					}
					isOpenedHere=false;
				}
			#endregion


		/// <summary>
		/// Selection fields are dropped without raising events once the database closes.
		/// </summary>
		private void Model_DatabaseClosed( object sender, EventArgs args )
		{
			Clear();
		}
		
		/// <summary>
		/// Clears the selection through the property so that SelectedBookmarkChanged fires.
		/// </summary>
		private void View_BookmarkDeleted( Bookmark bookmark )
		{
			if ( SelectedBookmark == bookmark )
				SelectedBookmark = null;
		}
		
		/// <summary>
		/// Clears the selection through the SelectedNode setter, so the usual change and repaint
		/// events run before the bookmarks are pruned.
		/// </summary>
		private void Data_NodeDeleted( Node node )
		{
			if ( SelectedNode == node )
				SelectedNode = null;

			// The bookmarks of the node and of those under it go with it; deleting changes the list.
			foreach ( Bookmark bookmark in new ArrayList( Common.View.Bookmarks.Nodes ) )
			{
				// Walks from the bookmark's node up through its parents; break ensures each
				// bookmark is deleted at most once.
				for ( DataEntity entity = bookmark.Node; entity != null; entity = entity.parent )
				{
					if ( entity == node )
					{
						Common.View.DeleteBookmark( bookmark );
						break;
					}
				}
			}
		}
		#endregion
		
		public event MainFormLoadHandler MainFormLoad;
		
		#region MainFormLoad
			/// <summary>
			/// Raises the load event only when handlers are attached; it passes no arguments.
			/// </summary>
			public void OnMainFormLoad()
			{
				if( MainFormLoad != null )
					MainFormLoad();
			}
		#endregion

		public event LoaderInitFailEventHandler LoaderInitFail;
		
		#region LoaderInitFail
			/// <summary>
			/// Like OnMainFormLoad, it raises LoaderInitFail with no arguments and does nothing
			/// when no handler is attached.
			/// </summary>
			public void OnLoaderInitFail()
			{
				if( LoaderInitFail != null )
					LoaderInitFail();
		}
		#endregion
	}
}

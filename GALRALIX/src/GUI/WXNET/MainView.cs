using System;
using System.Diagnostics;
using System.Drawing;
using System.Resources;

using wx;


using RennoVia.Controls;

using DS.Common;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.WXNET
{
	//=================================================
	/// <summary>
	/// Wrapper class giving WinForms like interface to wx.Notebook COntrol
	/// </summary>
	public class MainView : wx.Notebook
	{
		//=================================================
		wx.Window _parent = null;

		#region Fields
		
			// The current viewer showing
			private IViewer activeViewer = null;
		
			// Create special viewer for images as we need a new viewer each time a image is added
			private ImageViewer imageViewer = null;


		#endregion

		 	
		//=================================================
		public MainView(wx.Window parent) : base(parent, wx.Window.wxDefaultPosition, parent.ClientSize)
		{
			_parent = parent;
			// Id 5900 must match the UpdateUIEvent id posted in NodeAdded; that event is how a
			// node addition reaches the GUI thread.
			this.EVT_UPDATE_UI(5900, this.NodeAddedInvoke);
			// Both events go to one handler, which acts only on the changed event, so a page
			// change is never vetoed.
			_parent.EVT_NOTEBOOK_PAGE_CHANGING(this.ID, this.OnTabPageChanged);
			_parent.EVT_NOTEBOOK_PAGE_CHANGED(this.ID, this.OnTabPageChanged);
		}

		//=================================================
		public void Add(wx.Window page, string name)
		{
			// Add parent caption
			for (Node n  = Data.GetParent(Manager.SelectedNode); !Data.IsDeviceNode(n); n = Data.GetParent(n))
			{
				// Each ancestor title is prepended until a device node is reached, e.g. page "Cfg"
				// under folder "A" under folder "B" becomes "B :: A :: Cfg".
				name = n.Title + " :: " + name;
			}

			this.AddPage(page, name);
		}	

		public wx.Window Window
		{
			get { return this; }
		}


		//=================================================
		private void NodeAddedInvoke(object sender, wx.Event e)
		{
			// The node is read back from Manager.SelectedNode when the event is handled, so a
			// later selection before then changes which node gets a viewer.
			this.AddNodeViewer(Manager.SelectedNode);
		}

		//=================================================
		/// <summary>
		/// ImageViewer Lazy Singleton
		/// </summary>
		private ImageViewer ImageViewer
		{
			get
			{ 
				if(imageViewer == null)
				{
					// Created on first use and added as one "Image gallery" page; every image node
					// then goes into this one viewer instead of a new tab.
					imageViewer = new ImageViewer(this);
					this.Add(imageViewer, "Image gallery");
				}
				return imageViewer;
			}
		}

        //=================================================
        private void AddNodeViewer(Node node)
        {
			Trace.WriteLine("AddNodeViewer", "MainView");
			if(node == null) return;

			// Set before any viewer is made, because Add builds the tab caption from
			// Manager.SelectedNode.
			Manager.SelectedNode = node;

			Trace.WriteLine("NodeType " + node.NodeType, "MainView"); 

			//----------------------------------------------------------
			// create appropriate viewer depending on node type
			//----------------------------------------------------------
			switch (node.NodeType)
			{
				// These node types get no page.
				case NodeTypeEnum.NotDefined:
				{
					break;
				}
				case NodeTypeEnum.None:
				{
					break;
				}
				case NodeTypeEnum.Value:
				{
					break;
				}
				case NodeTypeEnum.Root:
				{
					break;
				}
				case NodeTypeEnum.Bookmark:
				{
					break;
				}
				case NodeTypeEnum.ImageData:
				{
					Trace.WriteLine("Image case", "MainView"); 
					this.ImageViewer.AddImage();
					break;
				}
				case NodeTypeEnum.Folder:
				case NodeTypeEnum.File:
				case NodeTypeEnum.Note:
				case NodeTypeEnum.DeviceType:
				case NodeTypeEnum.Device:
				case NodeTypeEnum.Config:
				case NodeTypeEnum.Property:
				{
					this.Add(new GridViewer(this), node.Title);
					break;

				}
				default:
				{
					Trace.WriteLine("NodeType " + node.NodeType + "not implemented", "MainFrame"); 
					// Any node type not listed above throws, which stops the recursive fill
					// partway through.
					throw new Exception("NodeType " + node.NodeType + "not implemented");
				}
			}
		}

		//=================================================
		private void NodeAdded(Node  node)
		{
			Manager.SelectedNode = node;

			//we support adding from the non-GUI thread too now: if wxEvtHandler::ProcessEvent() is called from the other thread, the event is added to the queue and will be processed later when Idle() is called from the main thread. In the other words, calling ProcessEvent() is now the same as calling AddPendingEvent()
			EventHandler.AddPendingEvent(new wx.UpdateUIEvent(5900));
		}

		//=================================================
		private void AddDeviceNodeViewer(Node parent)
		{
			// Add device self
			this.AddNodeViewer(parent.Property);

			// Recursively add all viewers in device node
			foreach(Node node in parent.Nodes)
			{
				this.AddNodeViewerRecursive(node);
			}
		}


		//=================================================
		private void AddNodeViewerRecursive(Node parent)
		{
			this.AddNodeViewer(parent);

			// Recursively add nodes
			foreach(Node node in parent.Nodes)
			{
				this.AddNodeViewerRecursive(node);
			}
		}



		//=================================================
		public void Fill(Node node)
		{
			// Temporarily unhook to selection changes
			this.Unhook();

			// The device's Property node gets a page first, then every child node depth-first, so
			// page 0 is the device page when any page exists.
			this.AddDeviceNodeViewer(node);

			//-----------------------------------------------------------------
			// Activate topmost node
			//-----------------------------------------------------------------

			// Select first node
			if(this.PageCount > 0)
			{
				// Every page is cast to IViewer, so each page added must implement it.
				this.activeViewer = (IViewer)this.GetPage(0);

				this.activeViewer.Activate();
				this.Refresh();
			}
			else
			{
				// No nodes selected
				Manager.SelectedNode = null;
			}

			// Hook to selection changes
			this.Hook();
		}

		//=================================================
		/// <summary>
		/// Activates a viewer with specified node
		/// Returns false if no such viewer found
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public bool SelectedNodeChanged(Node node)
		{
			for(int i=0; i<this.PageCount; i++)
			{
				wx.Window window = this.GetPage((int) i);
				this.activeViewer = (IViewer)window;

				// activeViewer is left on the last page checked even when nothing matches; node
				// must not be null.
				if(node.Equals(this.activeViewer.Node))
				{
					this.Selection = (int)i;
					return true;
				}
			}
			return false;
		}

		//=============================
		private void Manager_SelectedValueChanged(object sender, EventArgs e)
		{
			// Selection is -1 when there are no pages.
			if(this.Selection >= 0)
			{
				IViewer viewer = (IViewer)this.GetPage(this.Selection);
				// The value is passed on only when the shown page belongs to the selected node.
				if(Manager.SelectedNode.Equals(viewer.Node))
				{
					viewer.SelectValue(Manager.SelectedValue);
				}
			}
		}

		//=============================
		public void Activate()
		{
			if(this.PageCount > 0)
			{
				this.ActivateViewer(this.Selection);
			}
		}


		//=============================
		private void OnTabPageChanged(object sender, wx.Event e)
		{
			NotebookEvent nbe = (NotebookEvent) e;

			// Page-changing events also arrive here and are ignored.
			if(e.EventType == wx.Event.wxEVT_COMMAND_NOTEBOOK_PAGE_CHANGED)
			{
				this.ActivateViewer(nbe.Selection);
			}
		}

		//=============================
		private void ActivateViewer(int index)
		{
			IViewer viewer = (IViewer)this.GetPage(index);
			viewer.Activate();
		}



		//=============================
		public void Search()
		{
			// activeViewer is null until Fill has found a page or SelectedNodeChanged has run.
			this.activeViewer.Search(Manager.SearchParameters.SearchText);
		}


		public void Copy()
		{
			this.activeViewer.Copy();
		}


		//=============================
		public new void Clear()
		{
			// Temporarily unhook to selection changes
			this.Unhook();

			this.DeleteAllPages();
			// Cleared so the next access to ImageViewer makes a new gallery page, since its old
			// page was deleted.
			this.imageViewer = null;
		}



		//=============================
		private new void Hook()
		{
			Manager.SelectedValueChanged += new EventHandler(Manager_SelectedValueChanged);
		}

		//=============================
		private new void Unhook()
		{
			Manager.SelectedValueChanged -= new EventHandler(Manager_SelectedValueChanged);
		}
	}
}

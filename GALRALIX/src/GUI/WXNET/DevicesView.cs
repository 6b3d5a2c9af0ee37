/*
 * Shows the open database as a notebook with one tab per root node. Each tab is a horizontal
 * splitter with a MainView on top and a read-only Properties grid below. Handlers for database
 * open and close and for selected-node changes are attached by Hook and detached by Unhook. The
 * hooked flag remembers that state, so a tab switch can detach them for a moment and then restore
 * them. Opening builds the tabs once, guarded by closed, and closing clears each view before
 * deleting the pages.
 */
using System;
using GALRALIX.DatabaseModel;
using wx;
using MainView = GALRALIX.GUI.WXNET.MainView;
using Node = GALRALIX.DatabaseModel.Database.Node;

namespace GALRALIX.GUI.WXNET {
	public class DevicesView : Notebook {
		/// <summary>
		/// Starts true so the first DatabaseOpened builds the tabs; a second open without a close
		/// in between is ignored.
		/// </summary>
		private bool closed = true;
		private bool hooked = false;
		
		public DevicesView(Window parent ) : base(parent, Window.wxDefaultPosition, parent.ClientSize) {
			this.EVT_NOTEBOOK_PAGE_CHANGING(this.ID, new EventListener(OnTabPageChanged));
			this.EVT_NOTEBOOK_PAGE_CHANGED(this.ID, new EventListener(OnTabPageChanged));
			//Menu event handlers
			MainManager.Instance.Copy += new MainManager.CommandHandler(Instance_Copy);
			ManagerProxy.Instance.SearchText += new ManagerProxy.SearchTextEventHandler(Instance_SearchText);

			Hook();
		}

		private void Model_DatabaseOpened(object sender, EventArgs e) {
			if (!this.closed) {
				return;
			}
			this.closed = false;

			this.Parent.Freeze();

			// Handlers are detached while building, so the per-tab Manager.SelectedNode
			// assignments are not acted on by this view before the tabs are complete.
			Unhook();

			foreach (Node node in GALRALIX.DatabaseModel.Common.Data.Root.Nodes) {
				SplitterWindow split1 = new SplitterWindow(this, Window.wxDefaultPosition, this.ClientSize);
				MainView n1 = new MainView(split1);
				// Must come before the GridViewer below, whose Init reads Manager.SelectedNode to
				// pick the node it displays.
				GALRALIX.Common.Manager.SelectedNode = node.Property;
				Notebook property = new Notebook(split1);
				GridViewer properties = new GridViewer(property, true);
				property.AddPage(properties, "Properties");

				// The top pane gets three quarters of the height: with a client height of 400 the
				// split falls at 300 pixels.
				split1.SplitHorizontally(n1, property, (int)(0.75 * this.ClientSize.Height));
				this.AddPage(split1, node.Title);

				n1.Fill(node);
			}
			if (this.PageCount > 0) {
				this.Selection = 0;
			}

			Hook();

			this.Parent.Thaw();
			this.Refresh();
		}

		private void Model_DatabaseClosed(object sender, EventArgs e) {
			this.closed = true;
			for (int i = 0; i < this.PageCount; i++) {
				GetView(i).Clear();
			}
			this.DeleteAllPages();
		}

		/// <summary>
		/// Search for text
		/// </summary>
		private void Instance_SearchText() {
			GetView(this.Selection).Search();
		}



		private void Manager_SelectedNodeChanged(object sender, System.EventArgs e) {
			if (GALRALIX.Common.Manager.SelectedNode == null) {
				return;
			}
			// Selects the first tab whose view accepts the new node and stops there; views after
			// it are not asked.
			for (int i = 0; i < this.PageCount; i++) {
				MainView view  = GetView(i);
				if (view != null) {
					if (view.SelectedNodeChanged(GALRALIX.Common.Manager.SelectedNode)) {
						this.Selection = (int)i;
						return;
					}
				}
			}
		}


		/// <summary>
		/// Get active view
		/// </summary>
		private MainView GetActiveView() {
			return GetView(this.Selection);
		}

		/// <summary>
		/// Fetch interface View from Tab page given by an id
		/// </summary>
		/// <param name="i">Tab page id</param>
		private MainView GetView(int i) {
			// Every page is built in Model_DatabaseOpened as a SplitterWindow whose top pane is
			// the MainView, and this cast relies on that layout.
			SplitterWindow splitter = (SplitterWindow)this.GetPage(i);
			if (splitter != null) {
				return (GALRALIX.GUI.WXNET.MainView)splitter.Window1;
			}
			return null;
		}

		private void OnTabPageChanged(object sender, Event e) {
			// The handlers are detached while a tab change is handled, and they are reattached
			// only if they were attached on entry.
			bool wasHooked = this.hooked;
			if (wasHooked) {
				Unhook();
			}

			NotebookEvent notebookEvent = (NotebookEvent)e;
			if (e.EventType == Event.wxEVT_COMMAND_NOTEBOOK_PAGE_CHANGED) {
				MainView view = GetView(notebookEvent.Selection);
				view.Activate();
			}
			e.Skip();

			if (wasHooked) {
				Hook();
			}
		}

		private void Hook() {
			GALRALIX.DatabaseModel.Common.Model.DatabaseOpened += new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			GALRALIX.DatabaseModel.Common.Model.DatabaseClosed += new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
			GALRALIX.Common.Manager.SelectedNodeChanged += new EventHandler(Manager_SelectedNodeChanged);
			this.hooked = true;
		}

		private void Unhook() {
			GALRALIX.DatabaseModel.Common.Model.DatabaseOpened -= new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			GALRALIX.DatabaseModel.Common.Model.DatabaseClosed -= new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
			GALRALIX.Common.Manager.SelectedNodeChanged -= new EventHandler(Manager_SelectedNodeChanged);
			this.hooked = false;
		}

		private void Instance_Copy() {
			GetActiveView().Copy();
		}
		
	}
}

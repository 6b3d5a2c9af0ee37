using System.Drawing;
using wx;

namespace GALRALIX.GUI.WXNET.Wizard {
	public class WizardPage  : WizardPageSimple {

		public WizardPage(WizardForm parent) : base(parent) {
		}

	}


	/// <summary>
	/// Acquisition takes two presses of Next: the first starts the device session and stays on the
	/// page, the second finishes it and saves the case.
	/// </summary>
	public class AcquisitionPage : WizardPage {
		private WizardForm _parent = null;
		private StaticText _st = null;
		private bool _sessionStart = true;

		public AcquisitionPage(WizardForm parent) : base(parent) {
			this._parent = parent;
			_st = new StaticText(this, "Ready to acquire");
		}

		/// <summary>
		/// Returning false on the first call keeps the wizard on this page while the device manager
		/// runs the acquisition.
		/// </summary>
		public override bool TransferDataFromWindow() {
			if (_sessionStart) {
				_sessionStart = false;
				this._st.Label = "Acquiring...";
				GALRALIX.Common.DeviceManager.SessionOpened += DeviceManager_SessionOpened;
				GALRALIX.Common.DeviceManager.DeviceDatabaseFinished += DeviceManager_DeviceDatabaseFinished;
				GALRALIX.Common.DeviceManager.SessionFinished += DeviceManager_SessionFinished;
				GALRALIX.Common.DeviceManager.Start(this._parent._conn);
				return false;
			}
			// Save, reopen, hash, save: the MD5 is computed over the reopened database and then
			// stored with it.
			GALRALIX.Common.DeviceManager.Finish();

			GALRALIX.Common.Model.Save();
			GALRALIX.Common.Model.Open(GALRALIX.Common.Model.Database);
			GALRALIX.Common.Data.UpdateMD5();
			GALRALIX.Common.Model.Save();
			return base.TransferDataFromWindow ();
			
		}

		private void DeviceManager_SessionOpened(GALRALIX.Device.DeviceManager sender) {
		GALRALIX.Common.DeviceManager.DeviceProperties();
		}

		private void DeviceManager_DeviceDatabaseFinished(GALRALIX.Device.DeviceManager sender, GALRALIX.Device.Status status, GALRALIX.Device.Table[] tables) {
			GALRALIX.Common.DeviceManager.DeviceNext();
		}

		public void DeviceManager_SessionFinished(GALRALIX.Device.DeviceManager sender) {
			GALRALIX.Common.DeviceManager.SessionOpened -= DeviceManager_SessionOpened;
			GALRALIX.Common.DeviceManager.DeviceDatabaseFinished -= DeviceManager_DeviceDatabaseFinished;
			GALRALIX.Common.DeviceManager.SessionFinished -= DeviceManager_SessionFinished;
			this._st.Label = "Acquisition successful";
		}
	}
	/// <summary>
	/// Lists the databases reported for the chosen connection and stores the ids of the checked
	/// ones on the shared connection.
	/// </summary>
	public class DatabasesPage : WizardPage {

		private GALRALIX.Device.Item[] _items;

		private CheckListBox _databases = null;
		private WizardForm _parent = null;

		public DatabasesPage(WizardForm parent) : base(parent) {
			this._parent = parent;
			StaticText dblabel = new StaticText(this, "Available databases");
			this._databases = new CheckListBox(this, new Point(70, 150));
			this._databases.SetSize(_databases.BestSize);
		}

		/// <summary>
		/// Subscribes before requesting the list because the items arrive through GotConnection,
		/// not as a return value.
		/// </summary>
		public override bool TransferDataToWindow() {
			this._databases.Clear();
			GALRALIX.Common.DeviceManager.GotConnection += new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);
			GALRALIX.Common.DeviceManager.Databases(this._parent._conn);
			return base.TransferDataToWindow ();
		}

		public override bool TransferDataFromWindow() {
			// Checked positions are collected first so the id array can be sized exactly; with
			// nothing checked it ends up empty.
			System.Collections.ArrayList selectedItems = new System.Collections.ArrayList();
			for (int i = 0; i < this._databases.Count; i++) {
				if (_databases.IsChecked(i)) {
					selectedItems.Add(i);
				}
			}
			this._parent._conn.Databases = new int[selectedItems.Count];
			for (int i = 0; i < selectedItems.Count; i++) {
				// List index i maps to _items[i] because items are appended in array order.
				this._parent._conn.Databases[i] = this._items[(int)selectedItems[i]].Id;
			}
			// Unsubscribing with a new delegate of the same target and method removes the earlier
			// subscription.
			GALRALIX.Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);
			return base.TransferDataFromWindow ();
		}

		private void DeviceManager_GotConnection(GALRALIX.Device.DeviceManager sender, GALRALIX.Device.Connection con, GALRALIX.Device.Item[] items) {
			// One reply a request: Back calls no TransferDataFromWindow, so the page lets go here.
			GALRALIX.Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);
			this._items = items;
			foreach (GALRALIX.Device.Item item in this._items) {
			    this._databases.Append(item.Name);
			}

		}
	}

	public class FailedPage : WizardPage {
		public FailedPage(WizardForm parent) : base(parent) {
			this.Title = "Acquistion failed";
		}
	}
	public class FinishPage : WizardPage {
		public FinishPage(WizardForm parent) : base(parent) {
			StaticText finish = new StaticText(this, "Acquisition successfull!");
		}
	}


	/// <summary>
	/// Stores the combo box position itself as the device, not an item id.
	/// </summary>
	public class ModelsPage : WizardPage {

		private GALRALIX.Device.Item[] _items;

		private ComboBox _models = null;
		private WizardForm _parent = null;

		public ModelsPage(WizardForm parent) : base(parent) {
			this._parent = parent;
			StaticText modLabel = new StaticText(this, "Available ports");
			this._models = new ComboBox(this, "", new Point(70, 150), new Size(300, 20), new string[]{});
		}


	    public override bool TransferDataToWindow() {
			GALRALIX.Common.DeviceManager.GotConnection += new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);
			GALRALIX.Common.DeviceManager.Ports(this._parent._conn);
			return base.TransferDataToWindow();
		}

		public override bool TransferDataFromWindow() {
			// Returning false keeps the wizard on this page until a model is chosen.
			if (this._models.Selection == -1) {
				return false;
			}
			this._parent._conn.Device = this._models.Selection;

			GALRALIX.Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);

			return base.TransferDataFromWindow ();
		}



        private void DeviceManager_GotConnection(GALRALIX.Device.DeviceManager sender, GALRALIX.Device.Connection con, GALRALIX.Device.Item[] items) {
			// One reply a request: Back calls no TransferDataFromWindow, so the page lets go here.
			GALRALIX.Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);
			this._items = items;
			foreach (GALRALIX.Device.Item item in this._items) {
				this._models.Append(item.Name);
			}
			if (this._models.Count > 0) {
				this._models.Select(0);
			}
        }

	}
	
	
	public class PortsPage : WizardPage {

		private GALRALIX.Device.Item[] _items;

		private ComboBox _ports = null;
		private WizardForm _parent = null;

		public PortsPage(WizardForm parent) : base(parent) {
			this._parent = parent;
			StaticText poLabel = new StaticText(this, "Available ports");
			this._ports = new ComboBox(this, "", new Point(70, 150), new Size(300, 20), new string[]{});
		}


	    /// <summary>
	    /// The list is cleared first so revisiting the page does not append the ports a second
	    /// time.
	    /// </summary>
	    public override bool TransferDataToWindow() {
			this._ports.Clear();
			GALRALIX.Common.DeviceManager.GotConnection += new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);
			GALRALIX.Common.DeviceManager.Ports(this._parent._conn);
			return base.TransferDataToWindow();
		}

		public override bool TransferDataFromWindow() {
			if (this._ports.Selection == -1) {
				return false;
			}
			// Selection indexes _items because entries were appended in array order.
			this._parent._conn.Port = this._items[this._ports.Selection].Id;
			
			GALRALIX.Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);
			
			return base.TransferDataFromWindow ();
		}



        /// <summary>
        /// The first port is preselected so Next works without a manual choice.
        /// </summary>
        private void DeviceManager_GotConnection(GALRALIX.Device.DeviceManager sender, GALRALIX.Device.Connection con, GALRALIX.Device.Item[] items) {
			// One reply a request: Back calls no TransferDataFromWindow, so the page lets go here.
			GALRALIX.Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);
			this._items = items;
			foreach (GALRALIX.Device.Item item in this._items) {
				this._ports.Append(item.Name);
			}
			if (this._ports.Count > 0) {
				this._ports.Select(0);
			}
        }

	}
	public class StartPage : WizardPage {
		public StartPage(WizardForm parent) : base(parent) {
			this.Title = "Welcome to Acquisition wizard";
		}
	}
	public class VendorsPage : WizardPage {

		private GALRALIX.Device.Item[] _items;

		private WizardForm _parent = null;
		private ComboBox _vendors = null;

		public VendorsPage(WizardForm parent) : base(parent) {
			this._parent = parent;
			StaticText venLabel = new StaticText(this, "Vendors page", new Point(100, 10));
			this._vendors = new ComboBox(this, "", new Point(70, 150), new Size(100, 20), new string[]{});
		}

	    /// <summary>
	    /// Cleared first so returning to this page does not duplicate vendors.
	    /// </summary>
	    public override bool TransferDataToWindow() {
			this._vendors.Clear();
			GALRALIX.Common.DeviceManager.GotConnection += new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);
			GALRALIX.Common.DeviceManager.Vendors();
			return base.TransferDataToWindow ();
		}


		public override bool TransferDataFromWindow() {
			if (this._vendors.Selection == -1) {
				return false;
			}
			// Vendor and module come from the same item so they always match.
			this._parent._conn.Vendor = _items[this._vendors.Selection].Id;
			this._parent._conn.Module = _items[this._vendors.Selection].Module;
			

			GALRALIX.Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);

			return base.TransferDataFromWindow();
		}

		/// <summary>
		/// The connection object from this reply replaces the wizard's _conn; later pages fill in
		/// that instance.
		/// </summary>
		private void DeviceManager_GotConnection(GALRALIX.Device.DeviceManager sender, GALRALIX.Device.Connection con, GALRALIX.Device.Item[] items) {
			// One reply a request: Back calls no TransferDataFromWindow, so the page lets go here.
			GALRALIX.Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManager_GotConnection);
			this._items = items;
			this._parent._conn = con;
			
			foreach (GALRALIX.Device.Item item in this._items) {
			    this._vendors.Append(item.Name);
			}
			
			if (this._vendors.Count > 0) {
				this._vendors.Select(0);
			}
		}
	}
}

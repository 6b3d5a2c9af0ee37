/*
 * Hosts the device acquisition wizard. The constructor creates seven pages and chains five of
 * them, from start through vendors, ports and databases to acquisition, and ShowDialog runs from
 * the start page. The pages share the public _conn and fill it in step by step as the user moves
 * forward.
 */
using GALRALIX.GUI.Common;
using GALRALIX.GUI.WXNET.Wizard;
using wx;

namespace GALRALIX.GUI.WXNET.Wizard {
	public class WizardForm : wx.Wizard, GALRALIX.GUI.Interfaces.IWizardForm, GALRALIX.GUI.Interfaces.IDialog {


		/// <summary>
		/// VendorsPage replaces this object with the connection the device manager reports, so
		/// later pages write into that one.
		/// </summary>
		public GALRALIX.Device.Connection _conn = new GALRALIX.Device.Connection();

		private StartPage _start = null;
		private VendorsPage _vendors = null;
		private PortsPage _ports = null;
		private DatabasesPage _databases = null;		
		private AcquisitionPage _acquisition = null;
		private FinishPage _finish = null;
		private FailedPage _failed = null;

		public WizardForm(Window parent) : base(parent, 0, "Acquisition wizard", new Bitmap("images/wizard/logo.bmp")) {
			
			this._start = new StartPage(this);
			this._vendors = new VendorsPage(this);
			this._ports = new PortsPage(this);
			this._databases = new DatabasesPage(this);
			this._acquisition = new AcquisitionPage(this);
			this._finish = new FinishPage(this);
			this._failed = new FailedPage(this);

			WizardPageSimple.Chain(_start, _vendors);
			WizardPageSimple.Chain(_vendors, _ports);
			WizardPageSimple.Chain(_ports, _databases);
			WizardPageSimple.Chain(_databases, _acquisition);
		}

		public GALRALIX.GUI.Common.DialogResult ShowDialog() {
			// Reports OK only when the wizard ran to completion.
			return this.RunWizard(this._start) ? DialogResult.OK : DialogResult.Cancel;
		}

		public void Close() {
			base.Close();
		}

		public bool Visible {
			get {
				return this.IsShown;
			}
			set {
				this.Show(value);
			}
		}

	}
}

/*
 * Lists the vendors the device manager offers and turns the one the user picks into the wizard's
 * connection. On entry a GotConnection handler is attached only around the Vendors() call; it
 * keeps the returned items and connection and fills the combo in item order. Next is enabled only
 * while a vendor is selected. On leave the kept connection gets the chosen vendor's id and module,
 * and the summary gets its name and the connection's uses left.
 */
namespace GALRALIX.WizardAcquisition
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using RennoVia.Controls;
	using RennoVia.Controls.Wizard;

	using GALRALIX.Device;

	/// <summary>
	/// Wizard page listing the vendors of the device manager's plug-ins. On leave the chosen one
	/// gives the wizard a new connection to its module and vendor.
	/// </summary>
	public class ManufacturerPage : InteriorPage
	{
		private System.Windows.Forms.Label labelMain;
		private System.Windows.Forms.ComboBox comboManufacturers;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Same order as the combo entries, so a combo index picks the matching vendor.
		/// </summary>
		private GALRALIX.Device.Item[] items = null;
		/// <summary>
		/// The connection the vendors came with.
		/// </summary>
		private GALRALIX.Device.Connection connection = null;

		public ManufacturerPage()
		{
			InitializeComponent();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString(
				"WizardAcquisition.ManufacturerPage.Title");
			Subtitle = Common.ResourceManager.GetString(
				"WizardAcquisition.ManufacturerPage.Subtitle");
		}

		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelMain = new System.Windows.Forms.Label();
			this.comboManufacturers = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// labelMain
			// 
			this.labelMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelMain.Location = new System.Drawing.Point(80, 128);
			this.labelMain.Name = "labelMain";
			this.labelMain.Size = new System.Drawing.Size(224, 24);
			this.labelMain.TabIndex = 0;
			this.labelMain.Text = Common.ResourceManager.GetString(
				"WizardAcquisition.ManufacturerPage.labelMain.Text");
			this.labelMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboManufacturers
			// 
			this.comboManufacturers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboManufacturers.Location = new System.Drawing.Point(80, 160);
			this.comboManufacturers.Name = "comboManufacturers";
			this.comboManufacturers.Size = new System.Drawing.Size(344, 21);
			this.comboManufacturers.TabIndex = 1;
			this.comboManufacturers.SelectedIndexChanged += new System.EventHandler(this.ComboManufacturersSelectedIndexChanged);
			// 
			// ManufacturerPage
			// 
			this.Controls.Add(this.comboManufacturers);
			this.Controls.Add(this.labelMain);
			this.Name = "ManufacturerPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelMain, 0);
			this.Controls.SetChildIndex(this.comboManufacturers, 0);
			this.ResumeLayout(false);
		}

		private void SetupNextButton()
		{
			Wizard.EnableButton(WizardButtons.Next, comboManufacturers.SelectedIndex != -1);
		}

		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			// Emptied first so that entering the page again does not add the vendors twice.
			comboManufacturers.Items.Clear();
			Common.DeviceManager.GotConnection += new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);
			Common.DeviceManager.Vendors();
			// Detached right after the call, so GotConnection raised later by other pages'
			// requests does not add entries to this combo.
			Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);

			base.OnEnterPage(args, PrevPage);
			// Runs after the handler has filled the combo, so a single vendor that was
			// auto-selected already enables Next.
			SetupNextButton();
			comboManufacturers.Focus();
		}

		public override void OnLeavePage(System.EventArgs args)
		{
			// With no selection, the wizard's connection and summary keep their earlier values.
			if (comboManufacturers.SelectedIndex != -1)
			{
				Item item = items[comboManufacturers.SelectedIndex];
				WizardForm wizardForm = Wizard.Parent as WizardForm;

				// The connection kept from the Vendors() reply replaces the wizard's, and the
				// vendor fields are then set on it; LimitedUsesLeft is read from it after that.
				wizardForm.Connection = connection;
				wizardForm.Connection.Vendor = item.Id;
				wizardForm.Connection.Module = item.Module;
				wizardForm.Summary.Manufacturer = item.Name;
				wizardForm.Summary.LimitedUsesLeft = wizardForm.Connection.LimitedUsesLeft;

				// A plug-in that can continue its acquisitions marks the device node so.
				Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin = item.ContinueAcquisition != 0;
			}
			base.OnLeavePage(args);
		}

		private void ComboManufacturersSelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetupNextButton();
		}

		/// <summary>
		/// List order follows items, so SelectedIndex also indexes items. A single vendor is
		/// selected at once.
		/// </summary>
		private void DeviceManagerGotConnection(GALRALIX.Device.DeviceManager sender, Connection con, Item[] items)
		{
			this.items = items;
			this.connection = con;

			foreach (Item vendor in this.items)
				comboManufacturers.Items.Add(vendor.Name);

			if (comboManufacturers.Items.Count == 1)
				comboManufacturers.SelectedIndex = 0;
		}
	}
}

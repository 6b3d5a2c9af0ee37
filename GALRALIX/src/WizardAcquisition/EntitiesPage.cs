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
	/// Wizard page listing the databases the chosen plug-in can acquire, all checked at first. On
	/// leave the checked ones become the connection's databases and the summary's entities. A
	/// quick acquisition asks nothing here: it takes them all and passes on.
	/// </summary>
	public class EntitiesPage : InteriorPage
	{
		private System.Windows.Forms.Label labelMain;
		private System.Windows.Forms.CheckedListBox listEntities;
		private System.ComponentModel.Container components = null;

		private GALRALIX.Device.Item[] items = null;

		public EntitiesPage()
		{
			InitializeComponent();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString(
				"WizardAcquisition.EntitiesPage.Title");
			Subtitle = Common.ResourceManager.GetString(
				"WizardAcquisition.EntitiesPage.Subtitle");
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
			this.listEntities = new System.Windows.Forms.CheckedListBox();
			this.SuspendLayout();
			// 
			// labelMain
			// 
			this.labelMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelMain.Location = new System.Drawing.Point(80, 88);
			this.labelMain.Name = "labelMain";
			this.labelMain.Size = new System.Drawing.Size(344, 24);
			this.labelMain.TabIndex = 0;
			this.labelMain.Text = Common.ResourceManager.GetString(
				"WizardAcquisition.EntitiesPage.labelMain.Text");
			this.labelMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// listEntities
			// 
			this.listEntities.CheckOnClick = true;
			this.listEntities.Location = new System.Drawing.Point(80, 120);
			this.listEntities.Name = "listEntities";
			this.listEntities.Size = new System.Drawing.Size(344, 169);
			this.listEntities.TabIndex = 1;
			this.listEntities.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ListEntitiesItemCheck);
			// 
			// EntitiesPage
			// 
			this.Controls.Add(this.listEntities);
			this.Controls.Add(this.labelMain);
			this.Name = "EntitiesPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelMain, 0);
			this.Controls.SetChildIndex(this.listEntities, 0);
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			// The list is cleared before the request; the reply handler only appends.
			listEntities.Items.Clear();
			Common.DeviceManager.GotConnection += new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);
			Common.DeviceManager.Databases((Wizard.Parent as WizardForm).Connection);
			Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);

			// A quick acquisition passes on with every database, and back over this page when it
			// was entered backwards.
			if (Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.QuickAcquisition)
			{
				Wizard.ChangeWizardPage(PrevPage == (int)PageCodes.Summary ? (int)PageCodes.Connections : (int)PageCodes.Summary);
				return;
			}

			base.OnEnterPage(args, PrevPage);
			Wizard.EnableButton(WizardButtons.Next, listEntities.CheckedIndices.Count > 0);
		}

		public override void OnLeavePage(System.EventArgs args)
		{
			WizardForm wizardForm = Wizard.Parent as WizardForm;
			int[] databases = new int[listEntities.CheckedIndices.Count];

			wizardForm.Summary.Entities.Clear();
			for (int i = 0; i < databases.Length; i++)
			{
				int index = listEntities.CheckedIndices[i];
				databases[i] = items[index].Id;
				wizardForm.Summary.Entities.Add(items[index].Name);
			}
			wizardForm.Connection.Databases = databases;

			base.OnLeavePage(args);
		}

		/// <summary>
		/// The check changes after this event, so the count is taken with the new value.
		/// </summary>
		private void ListEntitiesItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			int count = listEntities.CheckedIndices.Count + (e.NewValue == CheckState.Checked ? 1 : -1);
			Wizard.EnableButton(WizardButtons.Next, count > 0);
		}

		/// <summary>
		/// List order follows items, so an index of the list also indexes items.
		/// </summary>
		private void DeviceManagerGotConnection(GALRALIX.Device.DeviceManager sender, Connection con, Item[] items)
		{
			this.items = items;

			foreach (Item database in this.items)
				listEntities.Items.Add(database.Name, true);
		}
	}
}

/*
 * Lists the models of the chosen vendor and saves the picked one into the wizard's connection and
 * summary. On entry the wizard's connection, as the manufacturer page left it, is passed to
 * Devices(), and a GotConnection handler attached only around that call keeps the items and fills
 * the combo in the same order. Next stays enabled only while a model is selected.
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
	/// Wizard page listing the models of the chosen vendor and saving the chosen one on leave.
	/// </summary>
	public class ModelsPage : InteriorPage
	{
		private System.Windows.Forms.Label labelMain;
		private System.Windows.Forms.ComboBox comboModels;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Parallel to the combo entries; replaced on each reply.
		/// </summary>
		private GALRALIX.Device.Item[] items = null;

		public ModelsPage()
		{
			InitializeComponent();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString(
				"WizardAcquisition.ModelsPage.Title");
			Subtitle = Common.ResourceManager.GetString(
				"WizardAcquisition.ModelsPage.Subtitle");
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
			this.comboModels = new System.Windows.Forms.ComboBox();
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
				"WizardAcquisition.ModelsPage.labelMain.Text");
			this.labelMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboModels
			// 
			this.comboModels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboModels.Location = new System.Drawing.Point(80, 160);
			this.comboModels.Name = "comboModels";
			this.comboModels.Size = new System.Drawing.Size(344, 21);
			this.comboModels.TabIndex = 1;
			this.comboModels.SelectedIndexChanged += new System.EventHandler(this.ComboModelsSelectedIndexChanged);
			// 
			// ModelsPage
			// 
			this.Controls.Add(this.comboModels);
			this.Controls.Add(this.labelMain);
			this.Name = "ModelsPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelMain, 0);
			this.Controls.SetChildIndex(this.comboModels, 0);
			this.ResumeLayout(false);
		}

		private void SetupNextButton()
		{
			Wizard.EnableButton(WizardButtons.Next, comboModels.SelectedIndex != -1);
		}

		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			// Cleared so a return to this page, for example after picking another vendor, shows
			// only the new models.
			comboModels.Items.Clear();
			Common.DeviceManager.GotConnection += new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);
			// The handler ignores the connection it receives, so the wizard keeps the one set by
			// the manufacturer page.
			Common.DeviceManager.Devices((Wizard.Parent as WizardForm).Connection);
			Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);

			base.OnEnterPage(args, PrevPage);
			SetupNextButton();
			comboModels.Focus();
		}

		public override void OnLeavePage(System.EventArgs args)
		{
			// Without a selection, Device and the summary keep their earlier values.
			if (comboModels.SelectedIndex != -1)
			{
				WizardForm wizardForm = Wizard.Parent as WizardForm;
				// The combo index also indexes items, because the handler adds names in item
				// order.
				wizardForm.Connection.Device = items[comboModels.SelectedIndex].Id;
				wizardForm.Summary.Device = items[comboModels.SelectedIndex].Name;
			}
			base.OnLeavePage(args);
		}

		private void ComboModelsSelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetupNextButton();
		}

		/// <summary>
		/// List order follows items, so SelectedIndex also indexes items. A single model is
		/// selected at once.
		/// </summary>
		private void DeviceManagerGotConnection(GALRALIX.Device.DeviceManager sender, Connection con, Item[] items)
		{
			this.items = items;

			foreach (Item model in this.items)
				comboModels.Items.Add(model.Name);

			if (comboModels.Items.Count == 1)
				comboModels.SelectedIndex = 0;
		}
	}
}

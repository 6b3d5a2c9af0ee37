using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.WizardAcquisition
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using RennoVia.Controls;
	using RennoVia.Controls.Wizard;

	/// <summary>
	/// Wizard page listing the device nodes of the case that the run can work on: for Continue
	/// acquire those with something not taken yet, for Parse data those with a binary not parsed
	/// yet. On leave the chosen one becomes the acquisition's device node and gives the wizard
	/// the connection it was acquired through.
	/// </summary>
	public class DevicesPage : InteriorPage
	{
		private System.Windows.Forms.Label labelMain;
		private System.Windows.Forms.ListBox listDevices;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The listed nodes, in list order.
		/// </summary>
		private ArrayList nodes = new ArrayList();

		public DevicesPage()
		{
			InitializeComponent();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString(
				"WizardAcquisition.DevicesPage.Title");
			Subtitle = Common.ResourceManager.GetString(
				"WizardAcquisition.DevicesPage.Subtitle");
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
			this.listDevices = new System.Windows.Forms.ListBox();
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
				"WizardAcquisition.DevicesPage.labelMain.Text");
			this.labelMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// listDevices
			// 
			this.listDevices.Location = new System.Drawing.Point(80, 120);
			this.listDevices.Name = "listDevices";
			this.listDevices.Size = new System.Drawing.Size(344, 160);
			this.listDevices.TabIndex = 1;
			this.listDevices.SelectedIndexChanged += new System.EventHandler(this.ListDevicesSelectedIndexChanged);
			// 
			// DevicesPage
			// 
			this.Controls.Add(this.listDevices);
			this.Controls.Add(this.labelMain);
			this.Name = "DevicesPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelMain, 0);
			this.Controls.SetChildIndex(this.listDevices, 0);
			this.ResumeLayout(false);
		}

		private void SetupNextButton()
		{
			Wizard.EnableButton(WizardButtons.Next, listDevices.SelectedIndex != -1);
		}

		/// <summary>
		/// A single device is selected at once.
		/// </summary>
		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			listDevices.Items.Clear();
			nodes.Clear();

			bool parse = Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ParseData;
			NodesCollection devices = Common.AcquisitionManager.FilterConAcqNode(Common.Data.Root.Nodes);
			foreach (Node device in devices)
			{
				if (parse ? HasState(device, AcquisitionManager.AcquisitionState.AS_READYPARSE)
					: HasState(device, AcquisitionManager.AcquisitionState.AS_EMPTY) || HasState(device, AcquisitionManager.AcquisitionState.AS_ACQUIRING))
				{
					nodes.Add(device);
					listDevices.Items.Add(device.Title);
				}
			}

			if (listDevices.Items.Count == 1)
				listDevices.SelectedIndex = 0;

			base.OnEnterPage(args, PrevPage);
			SetupNextButton();
		}

		/// <summary>
		/// With no selection, the device node and the connection are left as they were.
		/// </summary>
		public override void OnLeavePage(System.EventArgs args)
		{
			if (listDevices.SelectedIndex != -1)
			{
				Common.AcquisitionManager.DeviceNode = (Node)nodes[listDevices.SelectedIndex];
				(Wizard.Parent as WizardForm).Connection = Common.AcquisitionManager.Connection;
			}
			base.OnLeavePage(args);
		}

		/// <summary>
		/// Whether the node or a node under it is in the state.
		/// </summary>
		private static bool HasState(Node node, AcquisitionManager.AcquisitionState state)
		{
			if (Common.AcquisitionManager.GetAcquisitionState(node) == state)
				return true;

			foreach (Node child in node.Nodes)
			{
				if (HasState(child, state))
					return true;
			}
			return false;
		}

		private void ListDevicesSelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetupNextButton();
		}
	}
}

/*
 * First page of the acquisition wizard. The constructor picks the caption and description for the
 * acquisition type: the default, continue, or parse. On entry, Next is enabled only once the
 * device manager is initialised. If SummaryPage left FullAcquisition set, the page marks the model
 * dirty, picks the device node, selects everything, configures the port and connection, and jumps
 * directly to the continue-acquire progress page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Welcome Page.
	/// </summary>
	public class WelcomePage : CompletionPage
	{
		private Label labelCaption;
		private Label labelDesc;

		public WelcomePage()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();

			this.WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);

			// The acquisition type is read only at construction. At most one branch matches; if
			// neither does, the designer texts stay.
			if(Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire)
			{
				this.labelCaption.Text = Common.ResourceManager.GetString("WizardAcquisition.Continue.WelcomePage.labelCaption.Text");
				this.labelDesc.Text =  Common.ResourceManager.GetString("WizardAcquisition.Continue.WelcomePage.labelDesc.Text");
			}

			if(Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ParseData)
			{
				this.labelCaption.Text = Common.ResourceManager.GetString("WizardAcquisition.Parsing.WelcomePage.labelCaption.Text");
				this.labelDesc.Text =  Common.ResourceManager.GetString("WizardAcquisition.Parsing.WelcomePage.labelDesc.Text");
			}
		}

		private void InitializeComponent()
		{
			this.labelCaption = new System.Windows.Forms.Label();
			this.labelDesc = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelCaption
			// 
			this.labelCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelCaption.Location = new System.Drawing.Point(184, 16);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(296, 40);
			this.labelCaption.TabIndex = 1;
			this.labelCaption.Text = Common.ResourceManager.GetString("WizardAcquisition.WelcomePage.labelCaption.Text");
			// 
			// labelDesc
			// 
			this.labelDesc.Location = new System.Drawing.Point(184, 72);
			this.labelDesc.Name = "labelDesc";
			this.labelDesc.Size = new System.Drawing.Size(296, 80);
			this.labelDesc.TabIndex = 2;
			this.labelDesc.Text = Common.ResourceManager.GetString("WizardAcquisition.WelcomePage.labelDesc.Text");
			// 
			// WelcomePage
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.labelDesc);
			this.Controls.Add(this.labelCaption);
			this.Name = "WelcomePage";
			this.Controls.SetChildIndex(this.labelCaption, 0);
			this.Controls.SetChildIndex(this.labelDesc, 0);
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			this.Wizard.EnableButton(WizardButtons.Next, Common.DeviceManager.IsInitialized);

			base.OnEnterPage(args, PrevPage);

			if(Common.AcquisitionManager.FullAcquisition)
			{
				Common.Model.IsDirty = true;

				GALRALIX.DatabaseModel.Collections.NodesCollection nodes = Common.AcquisitionManager.FilterConAcqNode(Common.Data.Root.Nodes);
				// Takes the last filtered node, so the collection must contain at least one node.
				Common.AcquisitionManager.DeviceNode = nodes[nodes.Count-1];
   
				Common.AcquisitionManager.ContinueAcquireSelection = SpecifySelectionPage.Selection.All;
				
				Common.AcquisitionManager.SetPort(Common.AcquisitionManager.Connection.Port);

				(this.Wizard.Parent as WizardForm).Connection = Common.AcquisitionManager.Connection;
				(this.Wizard.Parent as WizardForm).Connection.Port = Common.AcquisitionManager.BackupConnection.Port;
	
				// Jumps directly to the progress page, skipping the pages in between.
				this.Wizard.ChangeWizardPage((int)ContinueAcquirePageCodes.Progress);
			}
		}
	}
}

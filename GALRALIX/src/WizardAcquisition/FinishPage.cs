using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GALRALIX.Device;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Completion page of a session that finished. When the session finishes the wizard goes to
	/// the result page if the device sent messages, else here.
	/// </summary>
	public class FinishPage : RennoVia.Controls.Wizard.CompletionPage
	{
		private System.Windows.Forms.Label labelCaption;
		private System.Windows.Forms.Label labelDesc;

		private System.ComponentModel.IContainer components = null;

		public FinishPage()
		{
			InitializeComponent();
			this.WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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
			this.labelCaption.Text = Common.ResourceManager.GetString("WizardAcquisition.FinishPage.labelCaption.Text");
			// 
			// labelDesc
			// 
			this.labelDesc.Location = new System.Drawing.Point(184, 72);
			this.labelDesc.Name = "labelDesc";
			this.labelDesc.Size = new System.Drawing.Size(296, 80);
			this.labelDesc.TabIndex = 2;
			this.labelDesc.Text = Common.ResourceManager.GetString("WizardAcquisition.FinishPage.labelDesc.Text");
			// 
			// FinishPage
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.labelDesc);
			this.Controls.Add(this.labelCaption);
			this.Name = "FinishPage";
			this.Controls.SetChildIndex(this.labelCaption, 0);
			this.Controls.SetChildIndex(this.labelDesc, 0);
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage (args, PrevPage);
			// The session is over: there is nothing to go back to or to cancel.
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Back, false);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Cancel, false);
		}

		/// <summary>
		/// Raised on the device's thread; Invoke runs the rest on the wizard's thread and blocks
		/// until it returns. The wizard, not the page: a page never shown has no handle yet, and
		/// Mono then runs the call on the device's thread.
		/// </summary>
		public void DeviceManagerSessionFinished(DeviceManager sender)
		{
			Wizard.Invoke(new MethodInvoker(SessionFinished));
		}

		/// <summary>
		/// A continued acquisition drops the empty nodes of the databases it took. Parse data has
		/// no result page.
		/// </summary>
		private void SessionFinished()
		{
			Common.AcquisitionManager.RemoveTakenNodes();

			int finishPage = (int)PageCodes.Finish;
			int resultPage = (int)PageCodes.AcqResult;

			switch (Common.AcquisitionManager.AcquisitionType)
			{
				case AcquisitionTypes.ContinueAcquire:
					finishPage = (int)ContinueAcquirePageCodes.Finish;
					resultPage = (int)ContinueAcquirePageCodes.AcqResult;
					break;

				case AcquisitionTypes.ParseData:
					finishPage = (int)ParseDataPageCodes.Finish;
					resultPage = finishPage;
					break;
			}

			WizardForm wizardForm = Wizard.Parent as WizardForm;
			Wizard.ChangeWizardPage(wizardForm.Messages.Count > 0 ? resultPage : finishPage);
		}
	}
}

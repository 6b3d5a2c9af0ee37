/*
 * Runs the report. Entering the page disables Back and Next, shows a progress text and calls the
 * manager's Proceed. The manager's Reported and Aborted events are marshalled onto the UI thread
 * with Invoke and move the wizard to NextPage or BackPage. Cancel asks for confirmation while
 * holding the model's ReportMutex and aborts the report thread on Yes.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	public class ProcessPage : InteriorPage
	{
		private System.Windows.Forms.PictureBox ProcessPicture;
		private System.Windows.Forms.Label labelProgress;
		private System.ComponentModel.IContainer components = null;

		public ProcessPage()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// Init page
			HookToManager();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardReport.ProcessPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardReport.ProcessPage.Subtitle");
		}

		#region Event hooking
		private void HookToManager() 
		{
			Common.WizardReportManager.Aborted += new WizardReportManager.AbortedEventHandler(ManagerAborted);
			Common.WizardReportManager.Reported += new WizardReportManager.ReportedEventHandler(ManagerReported);
		}

		private void UnhookFromManager() 
		{
			Common.WizardReportManager.Aborted -= new WizardReportManager.AbortedEventHandler(ManagerAborted);
			Common.WizardReportManager.Reported -= new WizardReportManager.ReportedEventHandler(ManagerReported);
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				UnhookFromManager();
				if (components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.ProcessPicture = new System.Windows.Forms.PictureBox();
			this.labelProgress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// ProcessPicture
			// 
			this.ProcessPicture.Location = new System.Drawing.Point(88, 144);
			this.ProcessPicture.Name = "ProcessPicture";
			this.ProcessPicture.Size = new System.Drawing.Size(310, 60);
			this.ProcessPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.ProcessPicture.TabIndex = 1;
			this.ProcessPicture.TabStop = false;
			this.ProcessPicture.Visible = false;
			// 
			// labelProgress
			// 
			this.labelProgress.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelProgress.Location = new System.Drawing.Point(80, 168);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.Size = new System.Drawing.Size(320, 48);
			this.labelProgress.TabIndex = 2;
			this.labelProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ProcessPage
			// 
			this.Controls.Add(this.labelProgress);
			this.Controls.Add(this.ProcessPicture);
			this.Name = "ProcessPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.ProcessPicture, 0);
			this.Controls.SetChildIndex(this.labelProgress, 0);
			this.ResumeLayout(false);
		}
		#endregion

		#region Page overrides
		public override void OnEnterPage(System.EventArgs args, int PrevPage) 
		{
			// Back and Next are disabled before base.OnEnterPage, so the user cannot leave during
			// the run except by Cancel.
			Wizard.EnableButton(WizardButtons.Back, false);
			Wizard.EnableButton(WizardButtons.Next, false);
			base.OnEnterPage (args, PrevPage);
			labelProgress.Text = Common.ResourceManager.GetString("WizardReport.ProgressPage.ProgressLabel.Text");
			// Proceed is called last, after the buttons and the label are set up.
			Common.WizardReportManager.Proceed();
		}
			
		public override void OnCancel(System.EventArgs args)
		{
			// The mutex is held for the whole dialog, so any code waiting on ReportMutex is held
			// back until the user answers.
			Common.Model.ReportMutex.WaitOne();
			DialogResult Rez = MessageBox.Show(this, Common.ResourceManager.GetString("WizardReport.ProcessPage.OnCancel.MessageBox.Text"), Common.ResourceManager.GetString("WizardReport.Text"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (DialogResult.Yes == Rez)
				Common.WizardReportManager.ReportThread.Abort();
			Common.Model.ReportMutex.ReleaseMutex();
		}
		#endregion

		#region Event handlers
		private void ManagerReported()
		{
			// Invoke blocks the calling thread until InvokeeManagerReported has run on the page's
			// UI thread.
			this.Invoke(new WizardReportManager.ReportedEventHandler(this.InvokeeManagerReported));
		}

		public void InvokeeManagerReported()
		{
			Wizard.ChangeWizardPage(NextPage);
		}

		private void ManagerAborted()
		{
			// Same marshalling as ManagerReported, so the page change never runs on the reporting
			// thread.
			this.Invoke(new WizardReportManager.AbortedEventHandler(this.InvokeeManagerAborted));
		}

		public void InvokeeManagerAborted()
		{
			Wizard.ChangeWizardPage(BackPage);
		}
		#endregion
	}
}

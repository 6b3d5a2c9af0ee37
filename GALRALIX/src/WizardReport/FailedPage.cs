using System;
using System.Windows.Forms;
using System.Drawing;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	public class FailedPage : InteriorPage
	{
		MessageListBox listboxMessage;

		private System.ComponentModel.Container components = null;

		#region Constructors and destructors
		public FailedPage()
		{
			InitializeComponent();
			HookToManager();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardReport.FailedPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardReport.FailedPage.Subtitle");
		}

		private void InitializeComponent()
		{
			this.listboxMessage = new RennoVia.Controls.MessageListBox();
			this.SuspendLayout();
			// 
			// listboxMessage
			// 
			this.listboxMessage.AutoScroll = true;
			this.listboxMessage.AutoScrollMinSize = new System.Drawing.Size(426, 0);
			this.listboxMessage.BackColor = System.Drawing.Color.White;
			this.listboxMessage.BorderStyle = BorderStyle.FixedSingle;
			this.listboxMessage.Location = new System.Drawing.Point(16, 88);
			this.listboxMessage.Name = "listboxMessage";
			this.listboxMessage.SelectedIndex = -1;
			this.listboxMessage.SelectedItem = null;
			this.listboxMessage.Size = new System.Drawing.Size(456, 208);
			this.listboxMessage.TabIndex = 1;
			// 
			// FailedPage
			// 
			this.Controls.Add(this.listboxMessage);
			this.Name = "FailedPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.listboxMessage, 0);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaches from the long-lived manager so a disposed page is not called on a later
				// failure.
				UnhookFromManager();
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Events handling
		public override void OnEnterPage(System.EventArgs agrs, int PrevPage)
		{
			// Terminal page: going back or forward is blocked and Cancel becomes the only way out.
			Wizard.EnableButton(WizardButtons.Back, false);
			Wizard.EnableButton(WizardButtons.Next, false);
			Wizard.EnableButton(WizardButtons.Cancel, true);
			Wizard.ChangeTextButton(WizardButtons.Cancel, "Close");
			base.OnEnterPage (agrs, PrevPage);
		}

		private void HookToManager() 
		{
			Common.WizardReportManager.Failed += new WizardReportManager.FailedEventHandler(ReportFailed);
		}

		private void UnhookFromManager() 
		{
			Common.WizardReportManager.Failed -= new WizardReportManager.FailedEventHandler(ReportFailed);
		}

		/// <summary>
		/// Raised from the reporting thread, so only the marshalled part touches the page; the list
		/// box is filled before the switch so the error is visible on arrival. It is marshalled
		/// through the shown wizard: under Mono, this page, hidden and without a handle yet, would
		/// get it on the reporting thread and never be painted.
		/// </summary>
		public void ReportFailed(bool result, string text)
		{
			Wizard.Invoke(new WizardReportManager.FailedEventHandler(this.InvokeeManagerFailed), new object[] {result, text});
		}

		public void InvokeeManagerFailed(bool result, string text)
		{
			listboxMessage.Items.Clear();
			ParseMessageEventArgs info = new ParseMessageEventArgs(ParseMessageType.Error, "Reporting error", text);
			listboxMessage.Items.Add(info);
			Wizard.ChangeWizardPage(ReportsForm.failed);
		}
		#endregion
	}
}

/*
 * Shows the collected case and examiner values as a list. Each time the page is entered,
 * OnEnterPage empties the MessageListBox and adds one caption and value entry per CaseInfo field
 * through AddMessage. The captions are looked up by key in Common.ResourceManager.
 */
namespace GALRALIX.WizardCaseInfo 
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// SummaryPage - wizard page contains case information summary.
	/// </summary>
	public class SummaryPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private RennoVia.Controls.MessageListBox listboxMessage;
		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			// Clearing first keeps repeated visits, such as going back and returning, from
			// stacking a second copy of every entry.
			listboxMessage.Items.Clear();
			// CaseInfo
			CaseInfo Info = (((RennoVia.Controls.Wizard.WizardControl)Wizard).Parent as CaseInfoForm).CaseInfo;

			// Entries appear in call order: four case fields, then the ten examiner fields that
			// ExaminerInfoPage writes to CaseInfo in OnLeavePage.
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.CaseNumber"),
				Info.CaseNumber);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.PropertyEvidenceNumber"),
				Info.PropertyEvidenceNumber);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.CompanyAgency"),
				Info.CompanyAgency);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.DeviceInfo"),
				Info.DeviceInfo);

			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Examiner"),
				Info.Examiner);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Address1"),
				Info.Address1);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Address2"),
				Info.Address2);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.City"),
				Info.City);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.State"),
				Info.State);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Zip"),
				Info.Zip);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Country"),
				Info.Country);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Phone"),
				Info.Phone);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Fax"),
				Info.Fax);
			AddMessage(	Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Email"),
				Info.Email);
		}
		/// <summary>
		/// Each pair becomes a ParseMessageEventArgs of type None, which is the item form
		/// MessageListBox is given here; an empty value still adds an entry.
		/// </summary>
		private void AddMessage(string caption, string message)
		{
			RennoVia.Controls.ParseMessageEventArgs e = new RennoVia.Controls.ParseMessageEventArgs(RennoVia.Controls.ParseMessageType.None,
				caption, message);
			listboxMessage.Items.Add(e);			
		}
		/// <summary>
		/// Icon, Title and Subtitle are set after InitializeComponent, from resource keys for this
		/// page.
		/// </summary>
		public SummaryPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardCaseInfo.SummaryPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardCaseInfo.SummaryPage.Subtitle");
		}
		#region Component Designer generated code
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
			this.listboxMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.listboxMessage.Location = new System.Drawing.Point(16, 104);
			this.listboxMessage.Name = "listboxMessage";
			this.listboxMessage.SelectedIndex = -1;
			this.listboxMessage.SelectedItem = null;
			this.listboxMessage.Size = new System.Drawing.Size(456, 169);
			this.listboxMessage.TabIndex = 9;
			// 
			// SummaryPage
			// 
			this.Controls.Add(this.listboxMessage);
			this.Name = "SummaryPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.listboxMessage, 0);

			this.ResumeLayout(false);
		}
		#endregion
	}
}

/*
 * Wizard page that edits four CaseInfo fields: case number, property/evidence number,
 * company/agency and device notes. On entry it copies the values from the hosting CaseInfoForm
 * into the controls and fills the three combo boxes from history. On leaving it copies the text
 * back and stores the combo entries in history. Both handlers cast Wizard.Parent to CaseInfoForm,
 * so the page works only inside that form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;
using GALRALIX.WizardCaseInfo;
using GALRALIX.Comparer;

namespace GALRALIX.WizardCaseInfo
{
	public class CaseInfoPage : InteriorPage
	{
		private System.Windows.Forms.Label labelDeviceInfo;
		private System.Windows.Forms.TextBox textBoxDeviceInfo;
		private System.Windows.Forms.Label labelCaseNumber;
		private System.Windows.Forms.Label labelPropertyEvidenceNumber;
		private System.Windows.Forms.ComboBox textBoxCaseNumber;
		private System.Windows.Forms.ComboBox textBoxPropertyEvidenceNumber;
		private System.Windows.Forms.ComboBox textBoxCompanyAgency;
		private System.Windows.Forms.Label labelCompanyAgency;

		private System.Collections.SortedList mainDependentValues = new SortedList();
		/// <summary>
		/// One history list is shared by all three combo boxes, both when they are filled and when
		/// history is saved.
		/// </summary>
		private System.Collections.SortedList mainIndependentValues = new SortedList();

		#region Inherited Methods
		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			CaseInfo caseInfo = (CaseInfo)((CaseInfoForm)Wizard.Parent).CaseInfo;

			textBoxCaseNumber.Text = caseInfo.CaseNumber;
			textBoxPropertyEvidenceNumber.Text = caseInfo.PropertyEvidenceNumber;
			textBoxDeviceInfo.Text = caseInfo.DeviceInfo; 
			textBoxCompanyAgency.Text = caseInfo.CompanyAgency;

			// Load independent values from history
			CaseInfoUtils.LoadIndependentHistory(mainIndependentValues);

			// All three boxes are filled from the single list that was just loaded.
			CaseInfoUtils.FillIndependentComboBox(textBoxCaseNumber, mainIndependentValues);
			CaseInfoUtils.FillIndependentComboBox(textBoxCompanyAgency, mainIndependentValues);
			CaseInfoUtils.FillIndependentComboBox(textBoxPropertyEvidenceNumber, mainIndependentValues);
		
		}

		/// <summary>
		/// Copies the page's text into the shared CaseInfo. CaseInfoForm's Finish handler saves
		/// that object, while a confirmed cancel reloads over it.
		/// </summary>
		public override void OnLeavePage(System.EventArgs args)
		{
			CaseInfo caseInfo = (CaseInfo)((CaseInfoForm)Wizard.Parent).CaseInfo;

			caseInfo.CaseNumber = textBoxCaseNumber.Text;
			caseInfo.PropertyEvidenceNumber = textBoxPropertyEvidenceNumber.Text;
			caseInfo.DeviceInfo = textBoxDeviceInfo.Text;
			caseInfo.CompanyAgency = textBoxCompanyAgency.Text;

			// Save independent values to history
			CaseInfoUtils.FillIndependentHistory(textBoxCaseNumber, mainIndependentValues);
			CaseInfoUtils.FillIndependentHistory(textBoxCompanyAgency, mainIndependentValues);
			CaseInfoUtils.FillIndependentHistory(textBoxPropertyEvidenceNumber, mainIndependentValues);
			// History is saved once, after all three boxes have added their text to the list.
			CaseInfoUtils.SaveIndependentHistory(mainIndependentValues); 
		}
		#endregion

		#region Desinger generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelCaseNumber = new System.Windows.Forms.Label();
			this.labelPropertyEvidenceNumber = new System.Windows.Forms.Label();
			this.labelDeviceInfo = new System.Windows.Forms.Label();
			this.labelCompanyAgency = new System.Windows.Forms.Label();
			this.textBoxDeviceInfo = new System.Windows.Forms.TextBox();
			this.textBoxCaseNumber = new System.Windows.Forms.ComboBox();
			this.textBoxPropertyEvidenceNumber = new System.Windows.Forms.ComboBox();
			this.textBoxCompanyAgency = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// labelCaseNumber
			// 
			this.labelCaseNumber.Location = new System.Drawing.Point(8, 72);
			this.labelCaseNumber.Name = "labelCaseNumber";
			this.labelCaseNumber.TabIndex = 1;
			this.labelCaseNumber.Text = "Case Number:";
			// 
			// labelPropertyEvidenceNumber
			// 
			this.labelPropertyEvidenceNumber.Location = new System.Drawing.Point(8, 104);
			this.labelPropertyEvidenceNumber.Name = "labelPropertyEvidenceNumber";
			this.labelPropertyEvidenceNumber.Size = new System.Drawing.Size(112, 24);
			this.labelPropertyEvidenceNumber.TabIndex = 3;
			this.labelPropertyEvidenceNumber.Text = "Property/Evidence Number:";
			// 
			// labelDeviceInfo
			// 
			this.labelDeviceInfo.AutoSize = true;
			this.labelDeviceInfo.Location = new System.Drawing.Point(8, 168);
			this.labelDeviceInfo.Name = "labelDeviceInfo";
			this.labelDeviceInfo.Size = new System.Drawing.Size(134, 16);
			this.labelDeviceInfo.TabIndex = 5;
			this.labelDeviceInfo.Text = "Device Information/Notes:";
			// 
			// labelCompanyAgency
			// 
			this.labelCompanyAgency.Location = new System.Drawing.Point(8, 136);
			this.labelCompanyAgency.Name = "labelCompanyAgency";
			this.labelCompanyAgency.Size = new System.Drawing.Size(104, 16);
			this.labelCompanyAgency.TabIndex = 5;
			this.labelCompanyAgency.Text = "Company/Agency:";
			// 
			// textBoxDeviceInfo
			// 
			this.textBoxDeviceInfo.Location = new System.Drawing.Point(8, 184);
			this.textBoxDeviceInfo.Multiline = true;
			this.textBoxDeviceInfo.Name = "textBoxDeviceInfo";
			this.textBoxDeviceInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDeviceInfo.Size = new System.Drawing.Size(472, 120);
			this.textBoxDeviceInfo.TabIndex = 7;
			this.textBoxDeviceInfo.Text = "";
			// 
			// textBoxCaseNumber
			// 
			this.textBoxCaseNumber.Location = new System.Drawing.Point(112, 72);
			this.textBoxCaseNumber.MaxDropDownItems = 15;
			this.textBoxCaseNumber.Name = "textBoxCaseNumber";
			this.textBoxCaseNumber.Size = new System.Drawing.Size(368, 21);
			this.textBoxCaseNumber.TabIndex = 1;
			// 
			// textBoxPropertyEvidenceNumber
			// 
			this.textBoxPropertyEvidenceNumber.Location = new System.Drawing.Point(112, 104);
			this.textBoxPropertyEvidenceNumber.MaxDropDownItems = 15;
			this.textBoxPropertyEvidenceNumber.Name = "textBoxPropertyEvidenceNumber";
			this.textBoxPropertyEvidenceNumber.Size = new System.Drawing.Size(368, 21);
			this.textBoxPropertyEvidenceNumber.TabIndex = 2;
			// 
			// textBoxCompanyAgency
			// 
			this.textBoxCompanyAgency.Location = new System.Drawing.Point(112, 136);
			this.textBoxCompanyAgency.MaxDropDownItems = 15;
			this.textBoxCompanyAgency.Name = "textBoxCompanyAgency";
			this.textBoxCompanyAgency.Size = new System.Drawing.Size(368, 21);
			this.textBoxCompanyAgency.TabIndex = 3;
			// 
			// CaseInfoPage
			// 
			this.Controls.Add(this.textBoxCompanyAgency);
			this.Controls.Add(this.textBoxPropertyEvidenceNumber);
			this.Controls.Add(this.textBoxCaseNumber);
			this.Controls.Add(this.textBoxDeviceInfo);
			this.Controls.Add(this.labelCompanyAgency);
			this.Controls.Add(this.labelDeviceInfo);
			this.Controls.Add(this.labelPropertyEvidenceNumber);
			this.Controls.Add(this.labelCaseNumber);
			this.Name = "CaseInfoPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelCaseNumber, 0);
			this.Controls.SetChildIndex(this.labelPropertyEvidenceNumber, 0);
			this.Controls.SetChildIndex(this.labelDeviceInfo, 0);
			this.Controls.SetChildIndex(this.labelCompanyAgency, 0);
			this.Controls.SetChildIndex(this.textBoxDeviceInfo, 0);
			this.Controls.SetChildIndex(this.textBoxCaseNumber, 0);
			this.Controls.SetChildIndex(this.textBoxPropertyEvidenceNumber, 0);
			this.Controls.SetChildIndex(this.textBoxCompanyAgency, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The title and subtitle come from resource keys, and the icon depends on Common.Service.
		/// </summary>
		public CaseInfoPage()
		{
			InitializeComponent();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfoPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfoPage.Subtitle");
		}
	}
}

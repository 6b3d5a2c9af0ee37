/*
 * Dialog hosting a four-page wizard that edits one shared CaseInfo, stored as a two-column grid in
 * Common.View.CaseInfo.GridValue. The constructor registers the pages, loads the stored grid into
 * caseInfo and pushes the values into the first page. The pages read and write caseInfo through
 * the CaseInfo property. Finish writes caseInfo back as a new grid and closes the form. Cancel
 * closes through OnClosing, which asks for confirmation unless the Finish page is selected, and
 * after a confirmed cancel reloads the stored values so unsaved edits are dropped.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GALRALIX.Comparer;
using GALRALIX.DatabaseModel.Database;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardCaseInfo
{
	public class CaseInfoForm : Form
	{
		private CaseInfoPage caseInfoPage;
		private ExaminerInfoPage examinerInfoPage;
		private SummaryPage summaryPage;
		private FinishPage finishPage;
		private WizardControl wizardControl;
		
		/// <summary>
		/// Pages reach this property through Wizard.Parent. The setter replaces the shared object,
		/// so pages use whichever instance is set when they next enter or leave.
		/// </summary>
		public CaseInfo CaseInfo
		{
			get
			{
				return caseInfo;
			}

			set
			{
				caseInfo = (CaseInfo)value;;
			}
		}
		private System.ComponentModel.Container components = null;
		private CaseInfo caseInfo = new CaseInfo();
		/// <summary>
		/// True only while WizardControl_Cancel is inside its Close call, so OnClosing can tell a
		/// wizard cancel apart from other closes.
		/// </summary>
		private bool cancelRequested = false;
		
		#region Designer generated code
		/// <summary>
		/// InitPages must run before LoadCaseInfo, because LoadCaseInfo calls OnEnterPage on
		/// caseInfoPage, which would otherwise still be null.
		/// </summary>
		public CaseInfoForm()
		{
			InitializeComponent();
			InitPages();
			LoadCaseInfo();
		}


		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CaseInfoForm));
			this.wizardControl = new RennoVia.Controls.Wizard.WizardControl();
			this.SuspendLayout();
			// 
			// CaseInfoWizard
			// 
			this.wizardControl.FinishPage = -1;
			this.wizardControl.Location = new System.Drawing.Point(0, 0);
			this.wizardControl.Name = "CaseInfoWizard";
			this.wizardControl.SelectedPage = 0;
			this.wizardControl.Size = new System.Drawing.Size(490, 362);
			this.wizardControl.TabIndex = 0;
			this.wizardControl.WelcomePage = -1;
			this.wizardControl.Finish += new System.EventHandler(this.WizardControl_Finish);
			this.wizardControl.Cancel += new System.EventHandler(this.WizardControl_Cancel);
			// 
			// WizardForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 362);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.AutoScale = false;
			this.ControlBox = false;
			this.Controls.Add(this.wizardControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.IsMdiContainer = true;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WizardForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = Common.ResourceManager.GetString("WizardCaseInfo.Text");
			this.ResumeLayout(false);

		}
		#endregion
	
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region WindowMessages
		/// <summary>
		/// When the Finish page is not selected, closing needs a Yes from the user. Any other
		/// answer sets e.Cancel and keeps the form open.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			DialogResult result;
			if (!wizardControl.SelectedPage.Equals((int)CaseInfoPageCodes.Finish))
			{
				result = MessageBox.Show(this, 
								Common.ResourceManager.GetString("WizardAcquisition.Action.Cancel"), 
								Common.ResourceManager.GetString("WizardAcquisition.Text"), 
								MessageBoxButtons.YesNo, 
								MessageBoxIcon.Question);

				if (result != DialogResult.Yes) 
					e.Cancel = true;
			}
			base.OnClosing (e);
			// After a confirmed cancel, the stored grid is read again so that caseInfo drops the
			// edits the pages wrote when they were left.
			if (cancelRequested && !e.Cancel)
				LoadCaseInfo();
		}
		#endregion

		private void InitPages()
		{
			caseInfoPage = new CaseInfoPage();
			examinerInfoPage = new ExaminerInfoPage();
			summaryPage = new SummaryPage();
			finishPage = new FinishPage();

			// The case page is the welcome page, and the Finish code set here is the value
			// OnClosing compares against.
			wizardControl.WelcomePage = (int)CaseInfoPageCodes.CaseInfo;
			wizardControl.FinishPage = (int)CaseInfoPageCodes.Finish;

			wizardControl.AddPage((int)CaseInfoPageCodes.CaseInfo, caseInfoPage); 
			wizardControl.AddPage((int)CaseInfoPageCodes.ExaminerInfo, examinerInfoPage);
			wizardControl.AddPage((int)CaseInfoPageCodes.Summary, summaryPage);
			wizardControl.AddPage((int)CaseInfoPageCodes.Finish, finishPage);
			
			wizardControl.Activate();
		}

		#region Load/Save
		/// <summary>
		/// If there is no stored grid, caseInfo is left as it is. Otherwise column 1 of rows 0 to
		/// 13 is copied into the fields in the same order SaveCaseInfo writes them. The grid must
		/// have all fourteen rows, each with non-null data.
		/// </summary>
		private void LoadCaseInfo()
		{
			GridValue grid = null;
			
			grid = Common.View.CaseInfo.GridValue;

			if (null == grid)
			{
				return;
			}

			caseInfo.CaseNumber = grid.Rows[0][1].Data.ToString();
			caseInfo.PropertyEvidenceNumber = grid.Rows[1][1].Data.ToString();
			caseInfo.DeviceInfo = grid.Rows[2][1].Data.ToString();
			caseInfo.CompanyAgency = grid.Rows[3][1].Data.ToString();
			caseInfo.Examiner = grid.Rows[4][1].Data.ToString();
			caseInfo.Address1 = grid.Rows[5][1].Data.ToString();
			caseInfo.Address2 = grid.Rows[6][1].Data.ToString();
			caseInfo.City = grid.Rows[7][1].Data.ToString();
			caseInfo.State = grid.Rows[8][1].Data.ToString();
			caseInfo.Zip = grid.Rows[9][1].Data.ToString();
			caseInfo.Country = grid.Rows[10][1].Data.ToString();
			caseInfo.Phone = grid.Rows[11][1].Data.ToString();
			caseInfo.Fax = grid.Rows[12][1].Data.ToString();
			caseInfo.Email = grid.Rows[13][1].Data.ToString();

			//  inform wizard page
			caseInfoPage.OnEnterPage(new EventArgs(), 0);
		}

		/// <summary>
		/// Builds a new grid in which the Name column holds the localized label and the Value
		/// column holds the field, one row per field in the fixed order LoadCaseInfo indexes: row 0
		/// is the case number and row 13 is the email. The new grid replaces the stored one
		/// entirely.
		/// </summary>
		private void SaveCaseInfo()
		{
			GridValue grid = new GridValue();
			Row row = null;
			Column colStr = grid.AddColumn("Name");
			Column colValue = grid.AddColumn("Value");

			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.CaseNumber"));
				grid.AddValue(colValue, row, caseInfo.CaseNumber);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.PropertyEvidenceNumber"));
				grid.AddValue(colValue, row, caseInfo.PropertyEvidenceNumber);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.DeviceInfo"));
				grid.AddValue(colValue, row, caseInfo.DeviceInfo);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.CompanyAgency"));
				grid.AddValue(colValue, row, caseInfo.CompanyAgency);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Examiner"));
				grid.AddValue(colValue, row, caseInfo.Examiner);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Address1"));
				grid.AddValue(colValue, row, caseInfo.Address1);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Address2"));
				grid.AddValue(colValue, row, caseInfo.Address2);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.City"));
				grid.AddValue(colValue, row, caseInfo.City);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.State"));
				grid.AddValue(colValue, row, caseInfo.State);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Zip"));
				grid.AddValue(colValue, row, caseInfo.Zip);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Country"));
				grid.AddValue(colValue, row, caseInfo.Country);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Phone"));
				grid.AddValue(colValue, row, caseInfo.Phone);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Fax"));
				grid.AddValue(colValue, row, caseInfo.Fax);
			row = grid.AddRow();
				grid.AddValue(colStr, row, Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Email"));
				grid.AddValue(colValue, row, caseInfo.Email);

			Common.View.CaseInfo.GridValue = grid;
		}
		#endregion

		private void WizardControl_Finish(object sender, System.EventArgs e)
		{
			// The grid is saved before Close, so it is written whether or not OnClosing then keeps
			// the form open.
			SaveCaseInfo();
			Close();
		}

		private void WizardControl_Cancel(object sender, System.EventArgs e)
		{
			// The flag is cleared as soon as Close returns, so only this close makes OnClosing
			// reload the values.
			cancelRequested = true;
			Close();
			cancelRequested = false;
		}
	}
}

/*
 * Edits the examiner's name, address and contact fields of the shared CaseInfo on a wizard page
 * whose inputs are editable combo boxes. On entering, OnEnterPage copies each CaseInfo value into
 * its combo. It then loads saved history into mainDependentValues, passing the examiner combo's
 * Name, and gives that list to CaseInfoUtils to fill each dependent combo. While the page is
 * shown, choosing an examiner makes textBoxExaminer_SelectedValueChanged pass the same list to
 * CaseInfoUtils for each dependent combo. On leaving, OnLeavePage writes the texts back to
 * CaseInfo, records each field in the list and saves it.
 */
namespace GALRALIX.WizardCaseInfo 
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// ExaminerInfoPage - wizard page contains information about examiner.
	/// </summary>
	public class ExaminerInfoPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.Label labelExaminer;
		private System.Windows.Forms.Label labelAddress1;
		private System.Windows.Forms.Label labelAddress2;
		private System.Windows.Forms.Label labelCity;
		private System.Windows.Forms.Label labelState;
		private System.Windows.Forms.Label labelZip;
		private System.Windows.Forms.Label labelCountry;
		private System.Windows.Forms.Label labelPhone;
		private System.Windows.Forms.Label labelFax;
		private System.Windows.Forms.Label labelEmail;
		private System.Windows.Forms.ComboBox textBoxAddress1;
		private System.Windows.Forms.ComboBox textBoxAddress2;
		private System.Windows.Forms.ComboBox textBoxCountry;
		private System.Windows.Forms.ComboBox textBoxState;
		private System.Windows.Forms.ComboBox textBoxZip;
		private System.Windows.Forms.ComboBox textBoxCity;
		private System.Windows.Forms.ComboBox textBoxPhone;
		private System.Windows.Forms.ComboBox textBoxFax;
		private System.Windows.Forms.ComboBox textBoxEmail;
		private System.Windows.Forms.ComboBox textBoxExaminer;
		/// <summary>
		/// Holds the history shared by the enter, leave and selection handlers. It is loaded in
		/// OnEnterPage and saved in OnLeavePage, both times passing textBoxExaminer.Name, so
		/// renaming that control changes which stored history is used.
		/// </summary>
		private System.Collections.SortedList	mainDependentValues = new SortedList();
		private System.Collections.SortedList	mainIndependentValues = new SortedList();
		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			// The page must sit in a WizardControl whose Parent is a CaseInfoForm; otherwise the
			// as cast yields null and reading CaseInfo throws.
			CaseInfo Info = (((RennoVia.Controls.Wizard.WizardControl)Wizard).Parent as CaseInfoForm).CaseInfo;

			textBoxExaminer.Text = Info.Examiner;
			textBoxAddress1.Text = Info.Address1;
			textBoxAddress2.Text = Info.Address2;
			textBoxCity.Text = Info.City;
			textBoxState.Text = Info.State;
			textBoxZip.Text = Info.Zip;
			textBoxCountry.Text = Info.Country;
			textBoxPhone.Text = Info.Phone;
			textBoxFax.Text = Info.Fax;
			textBoxEmail.Text = Info.Email;

			// History is loaded before the fills below, since each fill is given
			// mainDependentValues.
			CaseInfoUtils.LoadDependentHistory(textBoxExaminer.Name, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxAddress1, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxAddress2, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxCity, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxState, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxZip, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxCountry, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxPhone, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxFax, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxEmail, mainDependentValues);
		}
		public override void OnLeavePage(System.EventArgs args)
		{
			CaseInfo Info = (((RennoVia.Controls.Wizard.WizardControl)Wizard).Parent as CaseInfoForm).CaseInfo;

			// Texts are copied back unchecked, so whatever the user typed, including empty text,
			// becomes the CaseInfo value.
			Info.Examiner = textBoxExaminer.Text;
			Info.Address1 = textBoxAddress1.Text;
			Info.Address2 = textBoxAddress2.Text;
			Info.City = textBoxCity.Text;
			Info.State = textBoxState.Text;
			Info.Zip = textBoxZip.Text;
			Info.Country = textBoxCountry.Text;
			Info.Phone = textBoxPhone.Text;
			Info.Fax = textBoxFax.Text;
			Info.Email = textBoxEmail.Text;

			// All nine dependent fields are recorded into mainDependentValues first, so the single
			// save at the end is passed the list with every field added.
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxAddress1, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxAddress2, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxCity, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxState, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxZip, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxCountry, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxPhone, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxFax, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxEmail, mainDependentValues);
			CaseInfoUtils.SaveDependentHistory(textBoxExaminer.Name, mainDependentValues);
		}
		public ExaminerInfoPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardCaseInfo.ExaminerInfoPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardCaseInfo.ExaminerInfoPage.Subtitle");
		}
		#region Component Designer generated code
		/// <summary>
		/// Tab order runs Examiner 2, Address1 3, Address2 4, Country 5, State 6, Zip 7, City 8,
		/// Phone 9, Fax 10, E-mail 11; Country, State and Zip share the row at y 176 above City.
		/// Only textBoxExaminer gets an event handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelExaminer = new System.Windows.Forms.Label();
			this.labelAddress1 = new System.Windows.Forms.Label();
			this.labelAddress2 = new System.Windows.Forms.Label();
			this.labelCity = new System.Windows.Forms.Label();
			this.labelState = new System.Windows.Forms.Label();
			this.labelZip = new System.Windows.Forms.Label();
			this.labelCountry = new System.Windows.Forms.Label();
			this.labelPhone = new System.Windows.Forms.Label();
			this.labelFax = new System.Windows.Forms.Label();
			this.labelEmail = new System.Windows.Forms.Label();
			this.textBoxExaminer = new System.Windows.Forms.ComboBox();
			this.textBoxAddress1 = new System.Windows.Forms.ComboBox();
			this.textBoxAddress2 = new System.Windows.Forms.ComboBox();
			this.textBoxCountry = new System.Windows.Forms.ComboBox();
			this.textBoxState = new System.Windows.Forms.ComboBox();
			this.textBoxZip = new System.Windows.Forms.ComboBox();
			this.textBoxCity = new System.Windows.Forms.ComboBox();
			this.textBoxPhone = new System.Windows.Forms.ComboBox();
			this.textBoxFax = new System.Windows.Forms.ComboBox();
			this.textBoxEmail = new System.Windows.Forms.ComboBox();

			this.SuspendLayout();
			// 
			// labelExaminer
			// 
			this.labelExaminer.Location = new System.Drawing.Point(8, 80);
			this.labelExaminer.Name = "labelExaminer";
			this.labelExaminer.Size = new System.Drawing.Size(56, 16);
			this.labelExaminer.TabIndex = 2;
			this.labelExaminer.Text = "Examiner:";
			// 
			// labelAddress1
			// 
			this.labelAddress1.Location = new System.Drawing.Point(8, 112);
			this.labelAddress1.Name = "labelAddress1";
			this.labelAddress1.Size = new System.Drawing.Size(56, 16);
			this.labelAddress1.TabIndex = 3;
			this.labelAddress1.Text = "Address1:";
			// 
			// labelAddress2
			// 
			this.labelAddress2.Location = new System.Drawing.Point(8, 144);
			this.labelAddress2.Name = "labelAddress2";
			this.labelAddress2.Size = new System.Drawing.Size(56, 16);
			this.labelAddress2.TabIndex = 4;
			this.labelAddress2.Text = "Address2:";
			// 
			// labelCity
			// 
			this.labelCity.Location = new System.Drawing.Point(32, 208);
			this.labelCity.Name = "labelCity";
			this.labelCity.Size = new System.Drawing.Size(32, 16);
			this.labelCity.TabIndex = 5;
			this.labelCity.Text = "City:";
			// 
			// labelState
			// 
			this.labelState.Location = new System.Drawing.Point(232, 176);
			this.labelState.Name = "labelState";
			this.labelState.Size = new System.Drawing.Size(40, 16);
			this.labelState.TabIndex = 6;
			this.labelState.Text = "State:";
			// 
			// labelZip
			// 
			this.labelZip.Location = new System.Drawing.Point(368, 176);
			this.labelZip.Name = "labelZip";
			this.labelZip.Size = new System.Drawing.Size(32, 16);
			this.labelZip.TabIndex = 7;
			this.labelZip.Text = "Zip:";
			// 
			// labelCountry
			// 
			this.labelCountry.Location = new System.Drawing.Point(16, 176);
			this.labelCountry.Name = "labelCountry";
			this.labelCountry.Size = new System.Drawing.Size(48, 16);
			this.labelCountry.TabIndex = 8;
			this.labelCountry.Text = "Country:";
			// 
			// labelPhone
			// 
			this.labelPhone.Location = new System.Drawing.Point(24, 240);
			this.labelPhone.Name = "labelPhone";
			this.labelPhone.Size = new System.Drawing.Size(40, 16);
			this.labelPhone.TabIndex = 9;
			this.labelPhone.Text = "Phone:";
			// 
			// labelFax
			// 
			this.labelFax.Location = new System.Drawing.Point(272, 240);
			this.labelFax.Name = "labelFax";
			this.labelFax.Size = new System.Drawing.Size(32, 16);
			this.labelFax.TabIndex = 10;
			this.labelFax.Text = "Fax:";
			// 
			// labelEmail
			// 
			this.labelEmail.Location = new System.Drawing.Point(24, 272);
			this.labelEmail.Name = "labelEmail";
			this.labelEmail.Size = new System.Drawing.Size(40, 16);
			this.labelEmail.TabIndex = 11;
			this.labelEmail.Text = "E-mail:";
			// 
			// textBoxExaminer
			// 
			this.textBoxExaminer.Location = new System.Drawing.Point(72, 80);
			this.textBoxExaminer.MaxDropDownItems = 15;
			this.textBoxExaminer.Name = "textBoxExaminer";
			this.textBoxExaminer.Size = new System.Drawing.Size(408, 21);
			this.textBoxExaminer.TabIndex = 2;
			this.textBoxExaminer.SelectedValueChanged+= new System.EventHandler(this.textBoxExaminer_SelectedValueChanged);
			// 
			// textBoxAddress1
			// 
			this.textBoxAddress1.Location = new System.Drawing.Point(72, 112);
			this.textBoxAddress1.MaxDropDownItems = 15;
			this.textBoxAddress1.Name = "textBoxAddress1";
			this.textBoxAddress1.Size = new System.Drawing.Size(408, 21);
			this.textBoxAddress1.TabIndex = 3;
			// 
			// textBoxAddress2
			// 
			this.textBoxAddress2.Location = new System.Drawing.Point(72, 144);
			this.textBoxAddress2.MaxDropDownItems = 15;
			this.textBoxAddress2.Name = "textBoxAddress2";
			this.textBoxAddress2.Size = new System.Drawing.Size(408, 21);
			this.textBoxAddress2.TabIndex = 4;
			// 
			// textBoxCountry
			// 
			this.textBoxCountry.Location = new System.Drawing.Point(72, 176);
			this.textBoxCountry.MaxDropDownItems = 15;
			this.textBoxCountry.Name = "textBoxCountry";
			this.textBoxCountry.Size = new System.Drawing.Size(152, 21);
			this.textBoxCountry.TabIndex = 5;
			// 
			// textBoxState
			// 
			this.textBoxState.Location = new System.Drawing.Point(272, 176);
			this.textBoxState.MaxDropDownItems = 15;
			this.textBoxState.Name = "textBoxState";
			this.textBoxState.Size = new System.Drawing.Size(88, 21);
			this.textBoxState.TabIndex = 6;
			// 
			// textBoxZip
			// 
			this.textBoxZip.Location = new System.Drawing.Point(400, 176);
			this.textBoxZip.MaxDropDownItems = 15;
			this.textBoxZip.Name = "textBoxZip";
			this.textBoxZip.Size = new System.Drawing.Size(80, 21);
			this.textBoxZip.TabIndex = 7;
			// 
			// textBoxCity
			// 
			this.textBoxCity.Location = new System.Drawing.Point(72, 208);
			this.textBoxCity.MaxDropDownItems = 15;
			this.textBoxCity.Name = "textBoxCity";
			this.textBoxCity.Size = new System.Drawing.Size(408, 21);
			this.textBoxCity.TabIndex = 8;
			// 
			// textBoxPhone
			// 
			this.textBoxPhone.Location = new System.Drawing.Point(72, 240);
			this.textBoxPhone.MaxDropDownItems = 15;
			this.textBoxPhone.Name = "textBoxPhone";
			this.textBoxPhone.Size = new System.Drawing.Size(192, 21);
			this.textBoxPhone.TabIndex = 9;
			// 
			// textBoxFax
			// 
			this.textBoxFax.Location = new System.Drawing.Point(304, 240);
			this.textBoxFax.MaxDropDownItems = 15;
			this.textBoxFax.Name = "textBoxFax";
			this.textBoxFax.Size = new System.Drawing.Size(176, 21);
			this.textBoxFax.TabIndex = 10;
			// 
			// textBoxEmail
			// 
			this.textBoxEmail.Location = new System.Drawing.Point(72, 272);
			this.textBoxEmail.MaxDropDownItems = 15;
			this.textBoxEmail.Name = "textBoxEmail";
			this.textBoxEmail.Size = new System.Drawing.Size(408, 21);
			this.textBoxEmail.TabIndex = 11;
			// 
			// ExaminerInfoPage
			// 
			this.Controls.Add(this.textBoxEmail);
			this.Controls.Add(this.textBoxFax);
			this.Controls.Add(this.textBoxPhone);
			this.Controls.Add(this.textBoxCity);
			this.Controls.Add(this.textBoxZip);
			this.Controls.Add(this.textBoxState);
			this.Controls.Add(this.textBoxCountry);
			this.Controls.Add(this.textBoxAddress2);
			this.Controls.Add(this.textBoxAddress1);
			this.Controls.Add(this.textBoxExaminer);
			this.Controls.Add(this.labelEmail);
			this.Controls.Add(this.labelFax);
			this.Controls.Add(this.labelPhone);
			this.Controls.Add(this.labelCountry);
			this.Controls.Add(this.labelZip);
			this.Controls.Add(this.labelState);
			this.Controls.Add(this.labelCity);
			this.Controls.Add(this.labelAddress2);
			this.Controls.Add(this.labelAddress1);
			this.Controls.Add(this.labelExaminer);
			this.Name = "ExaminerInfoPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelExaminer, 0);
			this.Controls.SetChildIndex(this.labelAddress1, 0);
			this.Controls.SetChildIndex(this.labelAddress2, 0);
			this.Controls.SetChildIndex(this.labelCity, 0);
			this.Controls.SetChildIndex(this.labelState, 0);
			this.Controls.SetChildIndex(this.labelZip, 0);
			this.Controls.SetChildIndex(this.labelCountry, 0);
			this.Controls.SetChildIndex(this.labelPhone, 0);
			this.Controls.SetChildIndex(this.labelFax, 0);
			this.Controls.SetChildIndex(this.labelEmail, 0);
			this.Controls.SetChildIndex(this.textBoxExaminer, 0);
			this.Controls.SetChildIndex(this.textBoxAddress1, 0);
			this.Controls.SetChildIndex(this.textBoxAddress2, 0);
			this.Controls.SetChildIndex(this.textBoxCountry, 0);
			this.Controls.SetChildIndex(this.textBoxState, 0);
			this.Controls.SetChildIndex(this.textBoxZip, 0);
			this.Controls.SetChildIndex(this.textBoxCity, 0);
			this.Controls.SetChildIndex(this.textBoxPhone, 0);
			this.Controls.SetChildIndex(this.textBoxFax, 0);
			this.Controls.SetChildIndex(this.textBoxEmail, 0);

	
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// Wired only to textBoxExaminer, so sender is that combo; the same nine dependent combos
		/// as in OnEnterPage are each passed with mainDependentValues.
		/// </summary>
		private void textBoxExaminer_SelectedValueChanged(object sender, System.EventArgs e)
		{
			CaseInfoUtils.SetActiveComboBoxItem(sender as ComboBox, textBoxAddress1, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem(sender as ComboBox, textBoxAddress2, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem(sender as ComboBox, textBoxCity, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem(sender as ComboBox, textBoxState, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem(sender as ComboBox, textBoxZip, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem(sender as ComboBox, textBoxCountry, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem(sender as ComboBox, textBoxPhone, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem(sender as ComboBox, textBoxFax, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem(sender as ComboBox, textBoxEmail, mainDependentValues);
		}
	}
}

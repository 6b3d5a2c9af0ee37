/*
 * Lets the user choose the report mode, all or selected, and whether case information is included.
 * Both choices are written straight into the report manager. Next follows the manager's
 * ModeChanged event and is enabled only while Mode is not Undefined. Pressing Enter in the combo
 * advances the wizard once an item is chosen.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	public class ModePage : InteriorPage
	{
		private System.Windows.Forms.ComboBox ModeComboBox;
		private System.Windows.Forms.Label labelReportMode;
		private System.Windows.Forms.GroupBox groupBoxOptions;
		/// <summary>
		/// Starts checked. Its handler is attached after Checked is set, so the manager is not
		/// written until the user toggles it.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxIncludeCaseInfo;

		private System.ComponentModel.IContainer components = null;

		public ModePage()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// Init page
			HookToManager();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardReport.ModePage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardReport.ModePage.Subtitle");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				UnhookFromManager();
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.ModeComboBox = new System.Windows.Forms.ComboBox();
			this.labelReportMode = new System.Windows.Forms.Label();
			this.groupBoxOptions = new System.Windows.Forms.GroupBox();
			this.checkBoxIncludeCaseInfo = new System.Windows.Forms.CheckBox();
			this.groupBoxOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// ModeComboBox
			// 
			this.ModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ModeComboBox.Items.AddRange(new object[] {
															  Common.ResourceManager.GetString("WizardReport.ModePage.ModeComboBox.Item1"),
															  Common.ResourceManager.GetString("WizardReport.ModePage.ModeComboBox.Item2")});
			this.ModeComboBox.Location = new System.Drawing.Point(96, 128);
			this.ModeComboBox.Name = "ModeComboBox";
			this.ModeComboBox.Size = new System.Drawing.Size(288, 21);
			this.ModeComboBox.TabIndex = 1;
			this.ModeComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ModeComboBoxKeyPress);
			this.ModeComboBox.SelectedIndexChanged += new System.EventHandler(this.ModeComboBoxSelectedIndexChanged);
			// 
			// labelReportMode
			// 
			this.labelReportMode.Location = new System.Drawing.Point(96, 112);
			this.labelReportMode.Name = "labelReportMode";
			this.labelReportMode.Size = new System.Drawing.Size(100, 16);
			this.labelReportMode.TabIndex = 2;
			this.labelReportMode.Text = "Report Mode:";
			// 
			// groupBoxOptions
			// 
			this.groupBoxOptions.Controls.Add(this.checkBoxIncludeCaseInfo);
			this.groupBoxOptions.Location = new System.Drawing.Point(96, 168);
			this.groupBoxOptions.Name = "groupBoxOptions";
			this.groupBoxOptions.Size = new System.Drawing.Size(288, 64);
			this.groupBoxOptions.TabIndex = 3;
			this.groupBoxOptions.TabStop = false;
			this.groupBoxOptions.Text = "Options";
			// 
			// checkBoxIncludeCaseInfo
			// 
			this.checkBoxIncludeCaseInfo.Checked = true;
			this.checkBoxIncludeCaseInfo.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxIncludeCaseInfo.Location = new System.Drawing.Point(16, 24);
			this.checkBoxIncludeCaseInfo.Name = "checkBoxIncludeCaseInfo";
			this.checkBoxIncludeCaseInfo.Size = new System.Drawing.Size(256, 24);
			this.checkBoxIncludeCaseInfo.TabIndex = 0;
			this.checkBoxIncludeCaseInfo.Text = "Include case information";
			this.checkBoxIncludeCaseInfo.CheckedChanged += new System.EventHandler(this.checkBoxIncludeCaseInfo_CheckedChanged);
			// 
			// ModePage
			// 
			this.Controls.Add(this.groupBoxOptions);
			this.Controls.Add(this.labelReportMode);
			this.Controls.Add(this.ModeComboBox);
			this.Name = "ModePage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.ModeComboBox, 0);
			this.Controls.SetChildIndex(this.labelReportMode, 0);
			this.Controls.SetChildIndex(this.groupBoxOptions, 0);
			this.groupBoxOptions.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Event hooking
		private void HookToManager() 
		{
			Common.WizardReportManager.ModeChanged += new WizardReportManager.ModeChangedEventHandler(ManagerModeChanged);
		}

		private void UnhookFromManager() 
		{
			Common.WizardReportManager.ModeChanged -= new WizardReportManager.ModeChangedEventHandler(ManagerModeChanged);
		}
		#endregion

		#region Page overrides
		public override void OnEnterPage(System.EventArgs args, int PrevPage) 
		{
			base.OnEnterPage (args, PrevPage);
			// Reads the mode from the manager rather than the combo, so a choice made on an
			// earlier visit is honoured.
			Wizard.EnableButton(WizardButtons.Next, !(Common.WizardReportManager.Mode == ReportMode.Undefined));
			ModeComboBox.Focus();
		}
		#endregion

		#region Event handlers
		private void ModeComboBoxSelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 maps to All and index 1 to Selected, matching the order Item1 and Item2 were
			// added. Any other value, such as -1 when nothing is selected, maps to Undefined.
			switch (ModeComboBox.SelectedIndex)
			{
				case 0:
					Common.WizardReportManager.Mode = ReportMode.All;
					break;
				case 1:
					Common.WizardReportManager.Mode = ReportMode.Selected;
					break;
				default:
					Common.WizardReportManager.Mode = ReportMode.Undefined;
					break;
			}	
		}

		private void ManagerModeChanged(ReportMode Mode)
		{
			// Runs for every mode change, including those made by other code, so Next cannot stay
			// enabled on Undefined.
			Wizard.EnableButton(WizardButtons.Next, !(Mode == ReportMode.Undefined));
		}

		private void ModeComboBoxKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter can arrive as '\r' or '\n'. The wizard only advances when SelectedIndex is not
			// -1, that is, when a mode is chosen.
			if (e.KeyChar == '\r' || e.KeyChar == '\n')
				if (ModeComboBox.SelectedIndex != -1)	
					Wizard.NextClick();
		}

		private void checkBoxIncludeCaseInfo_CheckedChanged(object sender, System.EventArgs e)
		{
			// The manager gets the new state on every toggle, true or false.
			Common.WizardReportManager.IncludeCaseInfo = checkBoxIncludeCaseInfo.Checked;		
		}
		#endregion

	}
}

/*
 * Wizard page with two radio buttons that choose which page comes next. When a button becomes
 * checked, its CheckedChanged handler writes NextPage. The constructor sets the same default as
 * the pre-checked button. OnEnterPage reads Common.Service: for Autodetect or Select it checks the
 * matching button and moves on at once with Wizard.NextClick, so the user does not have to choose.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
	public class WizardTypePage : InteriorPage
	{
		private System.Windows.Forms.GroupBox			groupBoxWizardType;
		private System.Windows.Forms.RadioButton		radioButtonCustomSelection;
		private System.Windows.Forms.RadioButton		radioButtonAutodetect;

		private void radioButtonAutodetect_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioButtonAutodetect.Checked == true)
			{
				NextPage = (int)PageCodes.AutodetectProgress;
			}
		}

		private void radioButtonCustomSelection_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioButtonCustomSelection.Checked == true)
			{
				NextPage = (int)PageCodes.Autoname;
			}
		}

		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			switch (Common.Service)
			{
				case ServiceEnum.Autodetect:
					// The button is checked first so that its CheckedChanged handler sets NextPage
					// before NextClick moves on.
					radioButtonAutodetect.Checked = true; 
					Wizard.NextClick();
					break;
				case ServiceEnum.Select:
					radioButtonCustomSelection.Checked = true; 
					Wizard.NextClick();
					break; 
			}

			// The base entry handling runs for every service except Autodetect.
			if (Common.Service != ServiceEnum.Autodetect)
			{
				base.OnEnterPage(args, PrevPage);
			}
		}

		public override void OnLeavePage(System.EventArgs args)
		{
			base.OnLeavePage (args);
		}	

		#region Designer generated code
		private void InitializeComponent()
		{
			this.groupBoxWizardType = new System.Windows.Forms.GroupBox();
			this.radioButtonCustomSelection = new System.Windows.Forms.RadioButton();
			this.radioButtonAutodetect = new System.Windows.Forms.RadioButton();
			this.groupBoxWizardType.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxWizardType
			// 
			this.groupBoxWizardType.Controls.Add(this.radioButtonCustomSelection);
			this.groupBoxWizardType.Controls.Add(this.radioButtonAutodetect);
			this.groupBoxWizardType.Location = new System.Drawing.Point(152, 120);
			this.groupBoxWizardType.Name = "groupBoxWizardType";
			this.groupBoxWizardType.Size = new System.Drawing.Size(168, 128);
			this.groupBoxWizardType.TabIndex = 1;
			this.groupBoxWizardType.TabStop = false;
			// 
			// radioButtonCustomSelection
			// 
			this.radioButtonCustomSelection.Checked = true;
			this.radioButtonCustomSelection.Location = new System.Drawing.Point(24, 72);
			this.radioButtonCustomSelection.Name = "radioButtonCustomSelection";
			this.radioButtonCustomSelection.Size = new System.Drawing.Size(112, 24);
			this.radioButtonCustomSelection.TabIndex = 1;
			this.radioButtonCustomSelection.TabStop = true;
			this.radioButtonCustomSelection.Text = "Step Selection";
			this.radioButtonCustomSelection.CheckedChanged += new System.EventHandler(this.radioButtonCustomSelection_CheckedChanged);
			// 
			// radioButtonAutodetect
			// 
			this.radioButtonAutodetect.Location = new System.Drawing.Point(24, 32);
			this.radioButtonAutodetect.Name = "radioButtonAutodetect";
			this.radioButtonAutodetect.Size = new System.Drawing.Size(136, 24);
			this.radioButtonAutodetect.TabIndex = 0;
			this.radioButtonAutodetect.Text = "Auto-detect devices";
			this.radioButtonAutodetect.CheckedChanged += new System.EventHandler(this.radioButtonAutodetect_CheckedChanged);
			// 
			// WizardTypePage
			// 
			this.Controls.Add(this.groupBoxWizardType);
			this.Name = "WizardTypePage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.groupBoxWizardType, 0);
			this.groupBoxWizardType.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		//+ public methods ///////////////////////////////////////////////////
		
		public WizardTypePage()
		{
			InitializeComponent();

			// The designer checks the custom-selection button before it wires up the handler, so
			// no CheckedChanged event sets this default and it has to be set here.
			NextPage = (int)PageCodes.Autoname;
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardAcquisition.WizardTypePage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.WizardTypePage.Subtitle");
		}
	}
}

/*
 * Lets the user pick what to export and stores the choice in the shared manager's Mode. Next is
 * enabled whenever Mode is not Undefined, both on entering the page and on each ModeChanged event.
 * The page subscribes to that event in its constructor and unsubscribes in Dispose. Pressing Enter
 * in the list with an item chosen acts as Next.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALRALIX.WizardExport
{
	public class ModePage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.ComboBox ModeComboBox;
		private System.Windows.Forms.Label labelExportMode;
		
		private System.ComponentModel.IContainer components = null;

		public ModePage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			HookToManager();
			
			Icon=Common.ResourceManager.GetImage("icon.bmp",Common.Service);
			Title=Common.ResourceManager.GetString("WizardExport.ModePage.Title");
			Subtitle=Common.ResourceManager.GetString("WizardExport.ModePage.Subtitle");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				UnhookFromManager();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.ModeComboBox = new System.Windows.Forms.ComboBox();
			this.labelExportMode = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// ModeComboBox
			// 
			this.ModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ModeComboBox.Items.AddRange(new object[] {
																											Common.ResourceManager.GetString("WizardExport.ModePage.ModeComboBox.Item1"),
																											Common.ResourceManager.GetString("WizardExport.ModePage.ModeComboBox.Item2")});
			this.ModeComboBox.Location = new System.Drawing.Point(80, 160);
			this.ModeComboBox.Name = "ModeComboBox";
			this.ModeComboBox.Size = new System.Drawing.Size(344, 21);
			this.ModeComboBox.TabIndex = 1;
			this.ModeComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ModeComboBoxKeyPress);
			this.ModeComboBox.SelectedIndexChanged += new System.EventHandler(this.ModeComboBoxSelectedIndexChanged);
			// 
			// labelExportMode
			// 
			this.labelExportMode.Location = new System.Drawing.Point(80, 138);
			this.labelExportMode.Name = "labelExportMode";
			this.labelExportMode.Size = new System.Drawing.Size(224, 21);
			this.labelExportMode.TabIndex = 2;
			this.labelExportMode.Text = Common.ResourceManager.GetString("WizardExport.ModePage.ModeGroupBox.Text");
			// 
			// ModePage
			// 
			this.Controls.Add(this.labelExportMode);
			this.Controls.Add(this.ModeComboBox);
			this.Name = "ModePage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.ModeComboBox, 0);
			this.Controls.SetChildIndex(this.labelExportMode, 0);
			this.ResumeLayout(false);

		}
		//////////////////////////////////////////////////////////////////////////
		#region Manager
		private void HookToManager()
		{
			Common.WizardExportManager.ModeChanged+=new WizardExportManager.ModeChangedEventHandler(this.ManagerModeChanged);
		}
		private void UnhookFromManager()
		{
			Common.WizardExportManager.ModeChanged-=new WizardExportManager.ModeChangedEventHandler(this.ManagerModeChanged);
		}
		#endregion
		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage (args, PrevPage);
			// Set from the current Mode, so returning from a later page keeps Next enabled for an
			// earlier choice.
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next,!(Common.WizardExportManager.Mode==ExportMode.Undefined));
			this.ModeComboBox.Focus();
		}
		private void ModeComboBoxSelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch(this.ModeComboBox.SelectedIndex)
			{
				// Item order decides the mode: index 0 gives All, 1 gives Selected, and -1
				// (nothing chosen) gives Undefined; PreprocessPage reads the same two item strings
				// back.
				case 0:
						Common.WizardExportManager.Mode=ExportMode.All;
						break;
				case 1:
						Common.WizardExportManager.Mode=ExportMode.Selected;
						break;
				default:
						Common.WizardExportManager.Mode=ExportMode.Undefined;
						break;
			}		
		}

		private void ManagerModeChanged(ExportMode Mode)
		{
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next,!(Mode==ExportMode.Undefined));
		}
		
		private void ModeComboBoxKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ((e.KeyChar == '\r')||(e.KeyChar == '\n'))
			{
				// With the DropDownList style, -1 means nothing is chosen, so Enter does nothing
				// until a mode is picked.
				if(ModeComboBox.SelectedIndex!=-1)
				{
					Wizard.NextClick();
				}
			}	
		}
	}
}

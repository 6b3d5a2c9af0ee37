/*
 * Summarises the chosen mode and target before the export starts, as a read-only four-line list.
 * The list is refreshed on every entry, so choices changed after going back are shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALRALIX.WizardExport
{
	public class PreprocessPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.ListBox PreprocessListBox;

		private System.ComponentModel.IContainer components = null;

		public PreprocessPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Icon=Common.ResourceManager.GetImage("icon.bmp",Common.Service);
			Title=Common.ResourceManager.GetString("WizardExport.PreprocessPage.Title");
			Subtitle=Common.ResourceManager.GetString("WizardExport.PreprocessPage.Subtitle");
			
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			this.PreprocessListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// PreprocessListBox
			// 
			this.PreprocessListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.PreprocessListBox.HorizontalScrollbar = true;
			this.PreprocessListBox.ItemHeight = 16;
			this.PreprocessListBox.Items.AddRange(new object[] {
													"[]",
													"[]",
													"[]",
													"[]"});
			this.PreprocessListBox.Location = new System.Drawing.Point(16, 80);
			this.PreprocessListBox.Name = "PreprocessListBox";
			this.PreprocessListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.PreprocessListBox.Size = new System.Drawing.Size(456, 212);
			this.PreprocessListBox.TabIndex = 1;
			// 
			// PreprocessPage
			// 
			this.Controls.Add(this.PreprocessListBox);
			this.Name = "PreprocessPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.PreprocessListBox, 0);
			this.ResumeLayout(false);

		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage (args, PrevPage);
			
			// Items 0 and 2 are headings and items 1 and 3 are the indented values; these indexed
			// writes need the four placeholder items added in InitializeComponent.
			PreprocessListBox.Items[0]=Common.ResourceManager.GetString("WizardExport.PreprocessPage.PreprocessListBox.Items1");
			// Only Selected shows the second mode string; All and Undefined both show the first.
			PreprocessListBox.Items[1]="          "+ ((Common.WizardExportManager.Mode==ExportMode.Selected)?Common.ResourceManager.GetString("WizardExport.ModePage.ModeComboBox.Item2"):Common.ResourceManager.GetString("WizardExport.ModePage.ModeComboBox.Item1"));
			PreprocessListBox.Items[2]=Common.ResourceManager.GetString("WizardExport.PreprocessPage.PreprocessListBox.Items2");
			// The target is appended as it is, indented by the same ten spaces as the mode.
			PreprocessListBox.Items[3]="          "+ Common.WizardExportManager.Target;
		}
	}
}

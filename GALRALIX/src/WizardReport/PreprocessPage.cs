/*
 * Summary page that lists the user's choices before the report runs. The six list rows alternate
 * between resource headings and values indented by ten spaces: type and scheme, mode, then target.
 * The rows are rewritten on each entry, so they reflect the latest choices. Selection is turned
 * off, so the list is read-only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	public class PreprocessPage : InteriorPage
	{
		/// <summary>
		/// InitializeComponent creates exactly six placeholder rows, and OnEnterPage overwrites
		/// them by index 0 to 5, so the count must stay six.
		/// </summary>
		private System.Windows.Forms.ListBox PreprocessListBox;
		private System.ComponentModel.IContainer components = null;

		#region Constructors and destructors
		public PreprocessPage()
		{
			InitializeComponent();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardReport.PreprocessPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardReport.PreprocessPage.Subtitle");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
		#endregion

		#region Page overrides
		public override void OnEnterPage(System.EventArgs args, int PrevPage) 
		{
			base.OnEnterPage (args, PrevPage);
			
			PreprocessListBox.Items[0] = Common.ResourceManager.GetString("WizardReport.PreprocessPage.PreprocessListBox.Items0");
			// Reads SelectedScheme.Name, so a scheme must be chosen before this page is entered.
			PreprocessListBox.Items[1] = "          " + Common.WizardReportManager.SelectedType + " - " + Common.WizardReportManager.SelectedScheme.Name;
			PreprocessListBox.Items[2] = Common.ResourceManager.GetString("WizardReport.PreprocessPage.PreprocessListBox.Items2");
			// Reuses ModePage's combo strings. Any mode other than Selected, Undefined included,
			// shows Item1's text.
			PreprocessListBox.Items[3] = "          " + ((Common.WizardReportManager.Mode == ReportMode.Selected) ? Common.ResourceManager.GetString("WizardReport.ModePage.ModeComboBox.Item2") : Common.ResourceManager.GetString("WizardReport.ModePage.ModeComboBox.Item1"));
			PreprocessListBox.Items[4] = Common.ResourceManager.GetString("WizardReport.PreprocessPage.PreprocessListBox.Items4");
			// An empty target gives a row of only the indent.
			PreprocessListBox.Items[5] = "          " + Common.WizardReportManager.Target;
		}
		#endregion
	}
}

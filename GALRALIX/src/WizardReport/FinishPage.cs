/*
 * Completion page shown at the end of a report run, with a stretched logo watermark and two labels
 * whose text comes from resources.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
	public class FinishPage : CompletionPage
	{
		private System.Windows.Forms.Label CongratulationLabel;
		private System.Windows.Forms.Label TextLabel;

		private System.ComponentModel.IContainer components = null;

		public FinishPage()
		{
			// Required for Windows Form Designer support
			InitializeComponent();			
			WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.CongratulationLabel = new System.Windows.Forms.Label();
			this.TextLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// CongratulationLabel
			// 
			this.CongratulationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.CongratulationLabel.Location = new System.Drawing.Point(184, 16);
			this.CongratulationLabel.Name = "CongratulationLabel";
			this.CongratulationLabel.Size = new System.Drawing.Size(296, 48);
			this.CongratulationLabel.TabIndex = 1;
			this.CongratulationLabel.Text = Common.ResourceManager.GetString("WizardReport.FinishPage.CongratulationLabel.Text");
			this.CongratulationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// TextLabel
			// 
			this.TextLabel.Location = new System.Drawing.Point(184, 80);
			this.TextLabel.Name = "TextLabel";
			this.TextLabel.Size = new System.Drawing.Size(296, 64);
			this.TextLabel.TabIndex = 2;
			this.TextLabel.Text = Common.ResourceManager.GetString("WizardReport.FinishPage.TextLabel.Text");
			// 
			// FinishPage
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.TextLabel);
			this.Controls.Add(this.CongratulationLabel);
			this.Name = "FinishPage";
			this.WatermarkImageSizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.Controls.SetChildIndex(this.CongratulationLabel, 0);
			this.Controls.SetChildIndex(this.TextLabel, 0);
			this.ResumeLayout(false);
		}
		#endregion

		#region Page overrides
		public override void OnEnterPage(System.EventArgs args, int PrevPage) 
		{
			base.OnEnterPage (args, PrevPage);
			// Called after base.OnEnterPage, so Back stays disabled whatever the base enables.
			Wizard.EnableButton(WizardButtons.Back, false);
		}
		#endregion
	}
}

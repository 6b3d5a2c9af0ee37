/*
 * Completion page showing two resource-text labels beside the stretched logo watermark; ExportForm
 * registers it as the wizard's finish page, and ProcessPage moves here when the export completes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALRALIX.WizardExport
{
	public class FinishPage : RennoVia.Controls.Wizard.CompletionPage
	{
		private System.Windows.Forms.Label CongratulationLabel;
		private System.Windows.Forms.Label TextLabel;
		
		private System.ComponentModel.IContainer components = null;

		public FinishPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.WatermarkImage=Common.ResourceManager.GetImage("logo.bmp",Common.Service);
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
			this.CongratulationLabel = new System.Windows.Forms.Label();
			this.TextLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// CongratulationLabel
			// 
			this.CongratulationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.CongratulationLabel.Location = new System.Drawing.Point(184, 16);
			this.CongratulationLabel.Name = "CongratulationLabel";
			this.CongratulationLabel.Size = new System.Drawing.Size(296, 48);
			this.CongratulationLabel.TabIndex = 1;
			this.CongratulationLabel.Text = Common.ResourceManager.GetString("WizardExport.FinishPage.CongratulationLabel.Text");
			this.CongratulationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// TextLabel
			// 
			this.TextLabel.Location = new System.Drawing.Point(184, 80);
			this.TextLabel.Name = "TextLabel";
			this.TextLabel.Size = new System.Drawing.Size(296, 64);
			this.TextLabel.TabIndex = 2;
			this.TextLabel.Text = Common.ResourceManager.GetString("WizardExport.FinishPage.TextLabel.Text");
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
		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage (args, PrevPage);
			// Runs after the base call, so whatever the base sets, Back ends up disabled.
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Back,false);
		}

	}
}

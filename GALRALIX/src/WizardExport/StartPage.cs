/*
 * Welcome page showing two resource-text labels beside the stretched logo watermark; ExportForm
 * registers it as the wizard's welcome page under key 0.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALRALIX.WizardExport
{
	public class StartPage : RennoVia.Controls.Wizard.CompletionPage
	{
		private System.Windows.Forms.Label WelcomeLabel;
		private System.Windows.Forms.Label TextLabel;
		
		private System.ComponentModel.IContainer components = null;

		public StartPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The watermark is set after InitializeComponent, once the page's controls exist.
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
			this.WelcomeLabel = new System.Windows.Forms.Label();
			this.TextLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// WelcomeLabel
			// 
			this.WelcomeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WelcomeLabel.Location = new System.Drawing.Point(184, 16);
			this.WelcomeLabel.Name = "WelcomeLabel";
			this.WelcomeLabel.Size = new System.Drawing.Size(296, 40);
			this.WelcomeLabel.TabIndex = 1;
			this.WelcomeLabel.Text = Common.ResourceManager.GetString("WizardExport.StartPage.WelcomeLabel.Text");
			// 
			// TextLabel
			// 
			this.TextLabel.Location = new System.Drawing.Point(184, 72);
			this.TextLabel.Name = "TextLabel";
			this.TextLabel.Size = new System.Drawing.Size(296, 232);
			this.TextLabel.TabIndex = 2;
			this.TextLabel.Text = Common.ResourceManager.GetString("WizardExport.StartPage.TextLabel.Text");
			// 
			// StartPage
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.TextLabel);
			this.Controls.Add(this.WelcomeLabel);
			this.Name = "StartPage";
			this.WatermarkImageSizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.Controls.SetChildIndex(this.WelcomeLabel, 0);
			this.Controls.SetChildIndex(this.TextLabel, 0);
			this.ResumeLayout(false);

		}
	}
}

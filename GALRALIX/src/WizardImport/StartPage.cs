/*
 * Wizard welcome page that shows a stretched watermark logo and two labels whose texts come from
 * the resource manager. It has only layout and disposal, with no manager hooks or navigation
 * logic.
 */
namespace GALRALIX.WizardImport
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using RennoVia.Controls.Wizard;

	public class StartPage : CompletionPage
	{
        #region                                     Controls

        private Label WelcomeLabel;
        private Label TextLabel;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region                                     Initialization

        public StartPage()
		{
			InitializeComponent();
			
			WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Releases only the designer container, since this page holds no manager
			// subscriptions.
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

        #endregion                                  Initialization

        #region                                     Designer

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
            this.WelcomeLabel.Text = Common.ResourceManager.GetString("WizardImport.StartPage.WelcomeLabel.Text");
            // 
            // TextLabel
            // 
            this.TextLabel.Location = new System.Drawing.Point(184, 72);
            this.TextLabel.Name = "TextLabel";
            this.TextLabel.Size = new System.Drawing.Size(296, 232);
            this.TextLabel.TabIndex = 2;
            this.TextLabel.Text = Common.ResourceManager.GetString("WizardImport.StartPage.TextLabel.Text");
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
        #endregion
	}
}

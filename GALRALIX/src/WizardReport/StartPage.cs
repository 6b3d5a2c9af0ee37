/*
 * Welcome page of the report wizard: a completion-style page with a stretched watermark logo and
 * two labels whose text comes from the resource manager.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GALRALIX.GUI.Common;

namespace GALRALIX.WizardReport
{
	/// <summary>
	/// Wizard Page #1
	/// </summary>
	public class StartPage : RennoVia.Controls.Wizard.CompletionPage
	{
		#region Wizard Components
		private System.Windows.Forms.Label WelcomeLabel;
		private System.Windows.Forms.Label TextLabel;
		private System.ComponentModel.IContainer components = null;
		#endregion
		public StartPage()
		{
			InitializeComponent();
			// The logo is loaded from application resources after InitializeComponent, which sets
			// the stretch mode.
			WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
		}

		#region Close and Dispose
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Wizard Components
		private void InitializeComponent()
		{
			this.WelcomeLabel = new System.Windows.Forms.Label();
			this.TextLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			this.WelcomeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WelcomeLabel.Location = new System.Drawing.Point(184, 16);
			this.WelcomeLabel.Name = "WelcomeLabel";
			this.WelcomeLabel.Size = new System.Drawing.Size(296, 40);
			this.WelcomeLabel.TabIndex = 1;
			this.WelcomeLabel.Text = Common.ResourceManager.GetString("WizardReport.StartPage.WelcomeLabel.Text");
			// 
			// TextLabel
			// 
			this.TextLabel.Location = new System.Drawing.Point(184, 72);
			this.TextLabel.Name = "TextLabel";
			this.TextLabel.Size = new System.Drawing.Size(296, 232);
			this.TextLabel.TabIndex = 2;
			this.TextLabel.Text = Common.ResourceManager.GetString("WizardReport.StartPage.TextLabel.Text");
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

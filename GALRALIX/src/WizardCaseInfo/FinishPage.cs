/*
 * Final wizard page showing a bold caption and a description; both texts and the watermark image
 * are read from Common.ResourceManager in InitializeComponent and the constructor.
 */
namespace GALRALIX.WizardCaseInfo 
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;

	public class FinishPage : RennoVia.Controls.Wizard.CompletionPage
	{
		public FinishPage()
		{
			InitializeComponent();

			WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
		}
		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.labelCaption = new System.Windows.Forms.Label();
			this.labelDesc = new System.Windows.Forms.Label();

			this.SuspendLayout();
			// 
			// labelCaption
			// 
			this.labelCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelCaption.Location = new System.Drawing.Point(184, 16);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(296, 48);
			this.labelCaption.TabIndex = 1;
			this.labelCaption.Text = Common.ResourceManager.GetString("WizardCaseInfo.FinishPage.CongratulationLabel.Text");
			// 
			// labelDesc
			// 
			this.labelDesc.Location = new System.Drawing.Point(184, 80);
			this.labelDesc.Name = "labelDesc";
			this.labelDesc.Size = new System.Drawing.Size(296, 64);
			this.labelDesc.TabIndex = 2;
			this.labelDesc.Text = Common.ResourceManager.GetString("WizardCaseInfo.FinishPage.TextLabel.Text");
			// 
			// FinishPage
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.labelDesc);
			this.Controls.Add(this.labelCaption);
			this.Name = "FinishPage";

			this.Controls.SetChildIndex(this.labelCaption, 0);
			this.Controls.SetChildIndex(this.labelDesc, 0);

			this.ResumeLayout(false);
		}
		#endregion
		private System.Windows.Forms.Label labelCaption;
		private System.Windows.Forms.Label labelDesc;

	}
}

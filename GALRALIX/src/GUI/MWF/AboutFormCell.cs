using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Resources;

namespace GALRALIX.GUI.MWF
{
	public class AboutFormCell : Form, GALRALIX.GUI.Interfaces.IAboutForm
	{
		private System.Windows.Forms.PictureBox picture;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button button;
		private System.Windows.Forms.LinkLabel linkLabel;
		private System.Windows.Forms.Label assembly_label;
		private System.Windows.Forms.Label assembly_edit;
		private System.Windows.Forms.Label product_label;
		private System.Windows.Forms.Label product_edit;
		private System.Windows.Forms.GroupBox groupBoxVersions;
		private System.ComponentModel.Container components = null;
	
		public AboutFormCell()
		{
			InitializeComponent();

			System.Resources.ResourceManager resourceManager = 
				new System.Resources.ResourceManager(typeof(AboutFormCell));

			// The corporation service gets SmallIcon.bmp and every other service gets icon.bmp.
			// The picture box is set to AutoSize, so it takes the size of whichever image is
			// loaded.
			switch (GALRALIX.Common.Service)
			{
				case (ServiceEnum.CORPORATION):
					picture.Image = GALRALIX.Common.ResourceManager.GetImage("SmallIcon.bmp", GALRALIX.Common.Service);
					break;

				default:
					picture.Image = GALRALIX.Common.ResourceManager.GetImage("icon.bmp", GALRALIX.Common.Service);
					break;
			}

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			picture = new System.Windows.Forms.PictureBox();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			button = new System.Windows.Forms.Button();
			linkLabel = new System.Windows.Forms.LinkLabel();
			assembly_label = new System.Windows.Forms.Label();
			assembly_edit = new System.Windows.Forms.Label();
			product_label = new System.Windows.Forms.Label();
			product_edit = new System.Windows.Forms.Label();
			groupBoxVersions = new System.Windows.Forms.GroupBox();
			groupBoxVersions.SuspendLayout();
			SuspendLayout();
			// 
			// picture
			// 
			picture.Location = new System.Drawing.Point(16, 16);
			picture.Name = "picture";
			picture.Size = new System.Drawing.Size(50, 50);
			picture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			picture.TabIndex = 0;
			picture.TabStop = false;
			// 
			// label1
			// 
			label1.Location = new System.Drawing.Point(80, 16);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(152, 24);
			label1.TabIndex = 1;
			label1.Text = GALRALIX.Common.ResourceManager.GetString("Application.Name.Full");
			label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			label2.Location = new System.Drawing.Point(40, 160);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(248, 24);
			label2.TabIndex = 2;
			label2.Text = GALRALIX.Common.ResourceManager.GetString("Application.Copyrigth");
			label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button
			// 
			button.Location = new System.Drawing.Point(240, 16);
			button.Name = "button";
			button.Size = new System.Drawing.Size(72, 32);
			button.TabIndex = 1;
			button.Text = "&OK";
			button.Click += new System.EventHandler(ButtonClick);
			// 
			// linkLabel
			// 
			linkLabel.Location = new System.Drawing.Point(64, 184);
			linkLabel.Name = "linkLabel";
			linkLabel.Size = new System.Drawing.Size(176, 16);
			linkLabel.TabIndex = 10;
			linkLabel.TabStop = true;
			linkLabel.Text = GALRALIX.Common.ResourceManager.GetString("Application.URL");
			linkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// assembly_label
			// 
			assembly_label.Location = new System.Drawing.Point(8, 16);
			assembly_label.Name = "assembly_label";
			assembly_label.Size = new System.Drawing.Size(112, 18);
			assembly_label.TabIndex = 20;
			assembly_label.Text = "Assembly version:";
			assembly_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// assembly_edit
			// 
			assembly_edit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			assembly_edit.Location = new System.Drawing.Point(128, 16);
			assembly_edit.Name = "assembly_edit";
			assembly_edit.Size = new System.Drawing.Size(168, 16);
			assembly_edit.TabIndex = 22;
			assembly_edit.Text = "label3";
			// 
			// product_label
			// 
			product_label.Location = new System.Drawing.Point(8, 40);
			product_label.Name = "product_label";
			product_label.Size = new System.Drawing.Size(112, 16);
			product_label.TabIndex = 23;
			product_label.Text = "Product version:";
			product_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// product_edit
			// 
			product_edit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			product_edit.Location = new System.Drawing.Point(128, 40);
			product_edit.Name = "product_edit";
			product_edit.Size = new System.Drawing.Size(168, 16);
			product_edit.TabIndex = 24;
			product_edit.Text = "label4";
			// 
			// groupBoxVersions
			// 
			groupBoxVersions.Controls.Add(product_edit);
			groupBoxVersions.Controls.Add(assembly_label);
			groupBoxVersions.Controls.Add(assembly_edit);
			groupBoxVersions.Controls.Add(product_label);
			groupBoxVersions.Location = new System.Drawing.Point(8, 80);
			groupBoxVersions.Name = "groupBoxVersions";
			groupBoxVersions.Size = new System.Drawing.Size(304, 72);
			groupBoxVersions.TabIndex = 25;
			groupBoxVersions.TabStop = false;
			// 
			// AboutFormCell
			// 
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(322, 218);
			Controls.Add(groupBoxVersions);
			Controls.Add(linkLabel);
			Controls.Add(button);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(picture);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			Name = "AboutFormCell";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = string.Format(GALRALIX.Common.ResourceManager.GetString("AboutForm.Text"), GALRALIX.Common.ResourceManager.GetString("Application.Name.Full"));
			groupBoxVersions.ResumeLayout(false);
			ResumeLayout(false);
		}

		private void ButtonClick(object sender, System.EventArgs e)
		{
			Close();
		}

		private void linkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The visible link text is passed to Process.Start, so the shell opens whatever the
			// Application.URL resource holds.
			System.Diagnostics.Process.Start(linkLabel.Text);
		}
		

		public void Show()
		{
			// Runs modally and returns only after the form closes, unlike Form.Show.
			this.ShowDialog();
		}

		public System.Version Version
		{
			set
			{
				// Version and HardwareID both write the assembly_edit label, so the form shows
				// whichever was set last.
				this.assembly_edit.Text = value.ToString();
			}
		}

		public string License
		{
			get
			{
				return this.product_edit.Text;
			}
			set
			{
				this.product_edit.Text = value;
			}
		}

		public string HardwareID
		{
			get
			{
				return this.assembly_edit.Text;
			}
			set
			{
				this.assembly_edit.Text = value;
			}
		}
	}
}

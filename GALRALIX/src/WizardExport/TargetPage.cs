/*
 * Lets the user choose the folder that the export is written to, keeping this page and the export
 * manager's Target in step. The browse button and the text box's Leave handler both write Target.
 * The manager's TargetChanged event then puts the value back in the text box and enables Next only
 * for a non-empty target. The subscription made in the constructor is removed in Dispose, so the
 * manager stops calling into a disposed page.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	public class TargetPage : InteriorPage
	{
		private System.Windows.Forms.GroupBox TargetGroupBox;
		private System.Windows.Forms.TextBox TargetTextBox;
		private System.Windows.Forms.Button TargetButton;
		private System.Windows.Forms.FolderBrowserDialog BrowseDialog;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public TargetPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Init page
			//
			HookToManager();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardExport.TargetPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardExport.TargetPage.Subtitle");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Unhook first, while the page is still intact, so the manager holds no delegate
				// to it afterwards.
				UnhookFromManager();
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TargetPage));
			this.TargetGroupBox = new System.Windows.Forms.GroupBox();
			this.TargetButton = new System.Windows.Forms.Button();
			this.TargetTextBox = new System.Windows.Forms.TextBox();
			this.BrowseDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.TargetGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// TargetGroupBox
			// 
			this.TargetGroupBox.Controls.Add(this.TargetButton);
			this.TargetGroupBox.Controls.Add(this.TargetTextBox);
			this.TargetGroupBox.Location = new System.Drawing.Point(24, 136);
			this.TargetGroupBox.Name = "TargetGroupBox";
			this.TargetGroupBox.Size = new System.Drawing.Size(440, 64);
			this.TargetGroupBox.TabIndex = 1;
			this.TargetGroupBox.TabStop = false;
			this.TargetGroupBox.Text = Common.ResourceManager.GetString("WizardExport.TargetPage.TargetGroupBox.Text");
			// 
			// TargetButton
			// 
			this.TargetButton.Image = ((System.Drawing.Image)(resources.GetObject("TargetButton.Image")));
			this.TargetButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.TargetButton.Location = new System.Drawing.Point(400, 22);
			this.TargetButton.Name = "TargetButton";
			this.TargetButton.Size = new System.Drawing.Size(24, 24);
			this.TargetButton.TabIndex = 1;
			this.TargetButton.Click += new System.EventHandler(this.TargetButtonClick);
			// 
			// TargetTextBox
			// 
			this.TargetTextBox.BackColor = System.Drawing.SystemColors.Control;
			this.TargetTextBox.Enabled = false;
			this.TargetTextBox.Location = new System.Drawing.Point(16, 24);
			this.TargetTextBox.Name = "TargetTextBox";
			this.TargetTextBox.Size = new System.Drawing.Size(376, 20);
			this.TargetTextBox.TabIndex = 0;
			this.TargetTextBox.Text = "";
			this.TargetTextBox.Leave += new System.EventHandler(this.TargetTextBoxLeave);
			// 
			// BrowseDialog
			// 
			this.BrowseDialog.SelectedPath = System.IO.Path.GetDirectoryName(Common.Model.Database);
			this.BrowseDialog.ShowNewFolderButton = true;
			this.BrowseDialog.Description = Common.ResourceManager.GetString("WizardExport.TargetPage.BrowseDialog.Description");
			// 
			// TargetPage
			// 
			this.Controls.Add(this.TargetGroupBox);
			this.Name = "TargetPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.TargetGroupBox, 0);
			this.TargetGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Page overrides
		public override void OnEnterPage(System.EventArgs args, int PrevPage) 
		{
			base.OnEnterPage (args, PrevPage);
			// Next follows the target the manager already holds, so a folder chosen on an earlier
			// visit still allows going on.
			Wizard.EnableButton(WizardButtons.Next, Common.WizardExportManager.Target != string.Empty);
			// The text box is disabled and cannot take focus, so the browse button gets it.
			TargetButton.Focus();
		}
		#endregion

		#region Event hooking
		private void HookToManager() 
		{
			Common.WizardExportManager.TargetChanged += new WizardExportManager.TargetChangedEventHandler(ManagerTargetChanged);
		}

		private void UnhookFromManager() 
		{
			Common.WizardExportManager.TargetChanged -= new WizardExportManager.TargetChangedEventHandler(ManagerTargetChanged);
		}
		#endregion

		#region Event handlers
		private void ManagerTargetChanged(string Target)
		{
			TargetTextBox.Text = Target;
			Wizard.EnableButton(WizardButtons.Next, Target != string.Empty);
		}

		private void TargetButtonClick(object sender, System.EventArgs e)
		{
			// With no target yet, the dialog opens on the directory of the model's database, set
			// in InitializeComponent.
			if (TargetTextBox.Text != string.Empty) BrowseDialog.SelectedPath = TargetTextBox.Text;
			if (BrowseDialog.ShowDialog(this) == DialogResult.OK)
				try
				{
					// The setter may throw PathTooLongException. It is reported as a warning
					// titled with the page title instead of escaping the click handler.
					Common.WizardExportManager.Target = BrowseDialog.SelectedPath;
				}
				catch (PathTooLongException ex)
				{
					MessageBox.Show(ex.Message, Common.ResourceManager.GetString("WizardExport.TargetPage.Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
		}

		private void TargetTextBoxLeave(object sender, System.EventArgs e)
		{
			// Sends whatever the box holds, including an empty string, back to the manager.
			Common.WizardExportManager.Target = TargetTextBox.Text;
		}
		#endregion

		public override void OnNext(System.EventArgs args, ref int pageNext)
		{
			base.OnNext (args, ref pageNext);
		}
	}
}

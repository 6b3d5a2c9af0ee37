/*
 * Fourth wizard page, where the user chooses the output file. The manager's SelectedTypeChanged
 * sets the save dialog's default extension and filter. TargetChanged copies the target into the
 * disabled text box and enables Next when the target is non-empty. Picking a file in the save
 * dialog writes it back to the manager's Target. Entering the page with a target already set
 * rewrites the dialog's file name to the current type's extension and stores it as the new target,
 * and moving on asks before an existing file is overwritten.
 */
using System;
using System.IO;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;


namespace GALRALIX.WizardReport
{
	/// <summary>
	/// Wizard Page #4
	/// </summary>
	public class TargetPage : RennoVia.Controls.Wizard.InteriorPage
	{
		#region Wizard Components
		private System.Windows.Forms.GroupBox TargetGroupBox;
		private System.Windows.Forms.TextBox TargetTextBox;
		private System.Windows.Forms.Button TargetButton;
		private System.Windows.Forms.SaveFileDialog TargetSaveDialog;
		private System.ComponentModel.IContainer components = null;
		#endregion
		public TargetPage()
		{			
			InitializeComponent();
			HookToManager();
			base.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			base.Title = Common.ResourceManager.GetString("WizardReport.TargetPage.Title");
			base.Subtitle = Common.ResourceManager.GetString("WizardReport.TargetPage.Subtitle");
		}

		#region Close and Dispose
		protected override void Dispose(bool disposing)
		{
			if(disposing)
				UnhookFromManager();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TargetPage));
			this.TargetGroupBox = new System.Windows.Forms.GroupBox();
			this.TargetButton = new System.Windows.Forms.Button();
			this.TargetTextBox = new System.Windows.Forms.TextBox();
			this.TargetSaveDialog = new System.Windows.Forms.SaveFileDialog();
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
			this.TargetGroupBox.Text = Common.ResourceManager.GetString("WizardReport.TargetPage.TargetGroupBox.Text");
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
			// TargetSaveDialog
			// 
			this.TargetSaveDialog.AddExtension = true;
			this.TargetSaveDialog.OverwritePrompt = false;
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

        #region Page Events
        public override void OnEnterPage(System.EventArgs args, int PrevPage)
        {
            // Next is enabled only for a non-empty target, so a first visit with no file chosen
            // keeps the user on this page.
            base.OnEnterPage(args, PrevPage);
            //lock/unlock buffer
            Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next,Common.WizardReportManager.Target != null && Common.WizardReportManager.Target != String.Empty);
            //update target <:: we are coming from mode page
            if(Common.WizardReportManager.Target != null && Common.WizardReportManager.Target != String.Empty)
            {
                // The extension rewrite works on the save dialog's FileName, and that name, not
                // the previous target, becomes the new target.
                UpdateFileExtension();
                Common.WizardReportManager.Target = TargetSaveDialog.FileName;
            }
            TargetButton.Focus();
        }
        #endregion  
		private void UpdateFileExtension()
		{
			// The last dot finds the extension; no dot, or a dot at the very end, leaves the name
			// unchanged.
			int pos1 = TargetSaveDialog.FileName.LastIndexOf(
				".");
			//second , the path has no extension - exit
			if(pos1 == -1 || pos1 == TargetSaveDialog.FileName.Length -1) 
				return;
			
			//now check for the extension of the file
			//if was .HTML we must take into account only after the point
			pos1++; //go right after the point - for the extension start
			
			//get the substring extension
			string ext = TargetSaveDialog.FileName.Substring(pos1);

			//now change only the extension exit if it's not different
			if(ext == TargetSaveDialog.DefaultExt.ToLower()) return;
			
			// Keeps everything up to and including the dot, e.g. "out.html" with DefaultExt "pdf"
			// becomes "out." and then "out.pdf". Only DefaultExt is lower-cased, so "out.PDF" is
			// also rewritten to "out.pdf".
			string s = TargetSaveDialog.FileName.Substring(0, pos1); //chop off the extension
			TargetSaveDialog.FileName = s + TargetSaveDialog.DefaultExt.ToLower();
		}
		#region Manager Events
		/// <summary>
		/// Subscribes to the shared manager; Dispose calls UnhookFromManager so the manager does
		/// not keep calling this page.
		/// </summary>
		private void HookToManager()
		{
			Common.WizardReportManager.TargetChanged +=
				new WizardReportManager.TargetChangedEventHandler(ManagerTargetChanged);
			Common.WizardReportManager.SelectedTypeChanged +=
				new WizardReportManager.SelTypeChangedEventHandler(
				ManagerSelectedTypeChanged);
		}
		private void UnhookFromManager()
		{
			Common.WizardReportManager.TargetChanged -=
				new WizardReportManager.TargetChangedEventHandler(ManagerTargetChanged);
			Common.WizardReportManager.SelectedTypeChanged -=
				new WizardReportManager.SelTypeChangedEventHandler(
				ManagerSelectedTypeChanged);
		}

		/// <summary>
		/// The text box mirrors the manager's target, which is why OnNext checks the text box for
		/// an existing file.
		/// </summary>
		private void ManagerTargetChanged(string Target)
		{
			TargetTextBox.Text = Target;
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next,
				(Target != String.Empty));
		}

		/// <summary>
		/// A null type leaves the previous extension and filter in place; the filter resource is
		/// formatted with the type in upper case, then lower case.
		/// </summary>
		private void ManagerSelectedTypeChanged(string Type)
		{
			if(Type != null)
			{
				TargetSaveDialog.DefaultExt = Type;
				TargetSaveDialog.Filter = String.Format(
					Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.Custom"),
					Type.ToUpper(), Type.ToLower());
			}
		}
		#endregion
		#region Control Events
		/// <summary>
		/// The dialog opens in the folder of the current target when there is one.
		/// </summary>
		private void TargetButtonClick(object sender, System.EventArgs e)
		{
			if(TargetTextBox.Text != String.Empty)
				TargetSaveDialog.InitialDirectory = 
					System.IO.Path.GetDirectoryName(TargetTextBox.Text);
			if(TargetSaveDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					// Only PathTooLongException is caught from the Target setter; it is shown as a
					// warning and the target is left unchanged.
					Common.WizardReportManager.Target = TargetSaveDialog.FileName;

				}
				catch(System.IO.PathTooLongException exc)
				{
					MessageBox.Show(exc.Message, Common.ResourceManager.GetString(
                        "WizardReport.TargetPage.Title"),MessageBoxButtons.OK,MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Whatever text the box holds when it loses focus is pushed to the manager, even an empty
		/// string.
		/// </summary>
		private void TargetTextBoxLeave(object sender, System.EventArgs e)
		{
			Common.WizardReportManager.Target = TargetTextBox.Text;
		}

		/// <summary>
		/// If the target file exists and the user answers No, pageNext is set to -2 instead of the
		/// page the base call chose.
		/// </summary>
		public override void OnNext(
			System.EventArgs args, ref int pageNext)
		{
			base.OnNext (args, ref pageNext);
			if(File.Exists(TargetTextBox.Text))
			if(MessageBox.Show(this,string.Format(Common.ResourceManager.GetString(
				"WizardReport.TargetPage.AlreadyExists"),TargetTextBox.Text),
				Common.ResourceManager.GetString("WizardReport.TargetPage.Title"),
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
				pageNext = -2;
		}
		#endregion
	}
}

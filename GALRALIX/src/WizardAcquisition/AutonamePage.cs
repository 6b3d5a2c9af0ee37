/*
 * Picks the database workspace file for the acquisition wizard. When the page is entered from
 * Welcome, or after an earlier skip, an already open workspace makes the wizard jump to the
 * Manufacturer page. On Next, the typed text is resolved to a path. Empty text opens a file
 * dialog, a bare file name goes under Settings.BasesDirectory, and a full path also updates
 * BasesDirectory. The result is then opened with Manager.OpenWorkspace. An overlong name, a
 * cancelled dialog, a failed open or a storage exception each call base.OnNext and then overwrite
 * pageNext with -2.
 */
namespace GALRALIX.WizardAcquisition
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;

	using RennoVia.Controls;
	using RennoVia.Controls.Wizard;

	public class AutonamePage : InteriorPage
	{
        private const string lastAcquired = "Last Acquired";

		private System.Windows.Forms.Label labelGetPath;
		private System.Windows.Forms.TextBox editGetPath;
		private System.Windows.Forms.Button buttonGetPath;
		private System.Windows.Forms.OpenFileDialog openFileDialog;

        /// <summary>
        /// Records that the page was skipped for an open workspace, so later entries re-run the
        /// check instead of undoing the workspace.
        /// </summary>
        private bool autonameBypassed = false;

		public AutonamePage()
		{
			InitializeComponent();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString(
                "WizardAcquisition.AutonamePage.Title");
			Subtitle = Common.ResourceManager.GetString(
                "WizardAcquisition.AutonamePage.Subtitle");
		}

		private void InitializeComponent()
		{
            this.labelGetPath = new System.Windows.Forms.Label();
            this.editGetPath = new System.Windows.Forms.TextBox();
            this.buttonGetPath = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // labelGetPath
            // 
            this.labelGetPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.labelGetPath.Location = new System.Drawing.Point(80, 128);
            this.labelGetPath.Name = "labelGetPath";
            this.labelGetPath.Size = new System.Drawing.Size(240, 23);
            this.labelGetPath.TabIndex = 1;
            this.labelGetPath.Text = Common.ResourceManager.GetString("WizardAcquisition.AutonamePage.labelGetPath.Text");
            // 
            // editGetPath
            // 
            this.editGetPath.Location = new System.Drawing.Point(80, 160);
            this.editGetPath.Name = "editGetPath";
            this.editGetPath.Size = new System.Drawing.Size(328, 20);
            this.editGetPath.TabIndex = 2;
            this.editGetPath.Text = "";
            // 
            // buttonGetPath
            // 
            this.buttonGetPath.Location = new System.Drawing.Point(408, 160);
            this.buttonGetPath.Name = "buttonGetPath";
            this.buttonGetPath.Size = new System.Drawing.Size(24, 20);
            this.buttonGetPath.TabIndex = 3;
            this.buttonGetPath.Text = "...";
            this.buttonGetPath.Click += new System.EventHandler(this.ButtonGetPathClick);
            // 
            // openFileDialog
            // 
            this.openFileDialog.CheckFileExists = false;
            this.openFileDialog.Filter = Common.ResourceManager.GetString("PDAConstructor.FileFilter");            
            // 
            // AutonamePage
            // 
            this.Controls.Add(this.buttonGetPath);
            this.Controls.Add(this.editGetPath);
            this.Controls.Add(this.labelGetPath);
            this.Name = "AutonamePage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.labelGetPath, 0);
            this.Controls.SetChildIndex(this.editGetPath, 0);
            this.Controls.SetChildIndex(this.buttonGetPath, 0);
            this.ResumeLayout(false);
        }

        public override void OnEnterPage(System.EventArgs args, int PrevPage)
        {
            // Coming from the Welcome page, or after an earlier skip, an open workspace sends the
            // wizard straight to the Manufacturer page with its database as the path. From any other page, the
            // workspace is undone first.
            if (PrevPage == (int)PageCodes.Welcome || autonameBypassed)
            {
                if (!Common.Manager.IsWorkspaceEmpty)
                {
                    // Set before jumping so that coming back here from Manufacturer repeats the
                    // workspace check.
                    autonameBypassed = true;
                    (Wizard.Parent as WizardForm).Summary.AutonamePath = Common.Model.Database;
                    Wizard.ChangeWizardPage((int)PageCodes.Manufacturer);
                    return;
                }
                autonameBypassed = false;
            }
            else
                Common.Manager.UndoWorkspace();
            base.OnEnterPage(args, PrevPage);
        }

        public override void OnBack(System.EventArgs args, ref int pageBack)
        {
            // Going back discards any workspace this page opened.
            Common.Manager.UndoWorkspace();
            base.OnBack(args, ref pageBack);
        }
        public override void OnNext(System.EventArgs args, ref int pageNext)
        {
            string fpath;
            // For example, "C:\bases\x" gives "x", "x" gives "x", and "C:\bases\" gives an empty
            // string.
            string fname = Path.GetFileName(editGetPath.Text);

            // Rejects file names of 250 characters or more before any workspace is touched.
            if (fname.Length >= 250)
            {
                MessageBox.Show(
                    Common.ResourceManager.GetString(
                        "WizardAcquisition.AutonamePage.MessageLongFileName"),
                    Common.ResourceManager.GetString(
                        "WizardAcquisition.AutonamePage.Title"),                    
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                base.OnNext(args, ref pageNext);
                pageNext = -2;
                return;
            }               

            // Empty means nothing typed, or a path ending in a separator. A bare name such as "x",
            // equal to its own file name, is combined with BasesDirectory in the next branch.
            if (string.Empty == fname)
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    editGetPath.Text = openFileDialog.FileName;
                    fpath = editGetPath.Text;
                }
                else
                {
                    base.OnNext(args, ref pageNext);
                    pageNext = -2;
                    return;
                }
            }
            else if (fname == editGetPath.Text)
                fpath = Path.Combine(Common.Settings.BasesDirectory, fname);
            else
            {
                // A full path such as "D:\data\x" stores "D:\data" as the new bases directory and
                // is used as typed.
                Common.Settings.BasesDirectory =
                    Path.GetDirectoryName(editGetPath.Text);

                fpath = editGetPath.Text;
            }

            try
            {
                // A false return and a storage exception both call base.OnNext and then set
                // pageNext to -2.
                bool res = Common.Manager.OpenWorkspace(fpath);
                if (res == false)
                {
                    base.OnNext(args, ref pageNext);
                    pageNext = -2;
                    return;
                }
                (Wizard.Parent as WizardForm).Summary.AutonamePath = Common.Model.Database;
                // Only after a successful open is the workspace database's path put into the
                // summary.
                base.OnNext(args, ref pageNext);
            }
            catch (GALRALIX.DatabaseModel.Storage.Exception exp)
            {
                MessageBox.Show(exp.Message, Common.ResourceManager.GetString(
                    "WizardAcquisition.AutonamePage.Title"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                base.OnNext(args, ref pageNext);
                pageNext = -2;
            }
        }

        /// <summary>
        /// Only fills the text box; the file is opened later, in OnNext.
        /// </summary>
        private void ButtonGetPathClick(object sender, System.EventArgs e)
        {
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            { 
                try
                {
                    editGetPath.Text = openFileDialog.FileName;                    
                }
                catch (System.IO.PathTooLongException exp)
                {
                    MessageBox.Show(exp.Message, Common.ResourceManager.GetString(
                        "WizardAcquisition.AutonamePage.Title"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }            
        }
	}
}

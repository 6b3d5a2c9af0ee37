/*
 * Wizard page where the user picks the file to import, kept in step with the shared
 * Common.WizardImportManager. The page does not keep the path itself. The browse button and the
 * text box write it to the manager's Source, and the manager's SourceChanged event writes it back
 * into the text box and switches the Next button. SelectedExtChanged, which the manager raises
 * when an import type is chosen, sets the dialog's default extension and filter. The constructor
 * attaches these handlers and Dispose must detach them.
 */
namespace GALRALIX.WizardImport
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.IO;
    using RennoVia.Controls.Wizard;

    public class SourcePage : InteriorPage
    {
        #region                                     Controls

        private GroupBox SourceGroupBox;
        private TextBox SourceTextBox;
        private Button SourceButton;
        private OpenFileDialog SourceOpenDialog;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region                                     Initialization

        public SourcePage()
        {
            InitializeComponent();

            // Manager events raised before this subscription do not reach the page, which is why
            // OnEnterPage refreshes from the manager.
            HookToManager();
            
            Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            Title = Common.ResourceManager.GetString("WizardImport.SourcePage.Title");
            Subtitle = Common.ResourceManager.GetString("WizardImport.SourcePage.Subtitle");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes this page's handlers from the shared manager so its later events no
                // longer call into a disposed page.
                UnhookFromManager();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion                                  Initialization

        #region                                     Designer

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SourcePage));
            this.SourceGroupBox = new System.Windows.Forms.GroupBox();
            this.SourceButton = new System.Windows.Forms.Button();
            this.SourceTextBox = new System.Windows.Forms.TextBox();
            this.SourceOpenDialog = new System.Windows.Forms.OpenFileDialog();
            this.SourceGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // SourceGroupBox
            // 
            this.SourceGroupBox.Controls.Add(this.SourceButton);
            this.SourceGroupBox.Controls.Add(this.SourceTextBox);
            this.SourceGroupBox.Location = new System.Drawing.Point(24, 136);
            this.SourceGroupBox.Name = "SourceGroupBox";
            this.SourceGroupBox.Size = new System.Drawing.Size(440, 64);
            this.SourceGroupBox.TabIndex = 1;
            this.SourceGroupBox.TabStop = false;
            this.SourceGroupBox.Text = "Source file";
            // 
            // SourceButton
            // 
            this.SourceButton.Image = ((System.Drawing.Image)(resources.GetObject("SourceButton.Image")));
            this.SourceButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.SourceButton.Location = new System.Drawing.Point(400, 22);
            this.SourceButton.Name = "SourceButton";
            this.SourceButton.Size = new System.Drawing.Size(24, 24);
            this.SourceButton.TabIndex = 1;
            this.SourceButton.Click += new System.EventHandler(this.SourceButtonClick);
            // 
            // SourceTextBox
            // 
            this.SourceTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.SourceTextBox.Enabled = false;
            this.SourceTextBox.Location = new System.Drawing.Point(16, 24);
            this.SourceTextBox.Name = "SourceTextBox";
            this.SourceTextBox.Size = new System.Drawing.Size(376, 20);
            this.SourceTextBox.TabIndex = 0;
            this.SourceTextBox.Text = "";
            this.SourceTextBox.Leave += new System.EventHandler(this.SourceTextBoxLeave);
            // 
            // SourcePage
            // 
            this.Controls.Add(this.SourceGroupBox);
            this.Name = "SourcePage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.SourceGroupBox, 0);
            this.SourceGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region                                     InteriorPage
        
        public override void OnEnterPage(EventArgs args, int PrevPage)
        {
            base.OnEnterPage(args, PrevPage);
            // Reassigning Source to itself fires SourceChanged, which reloads the text box and the
            // Next button from the manager's current value.
            Common.WizardImportManager.Source = Common.WizardImportManager.Source;
            Wizard.EnableButton(WizardButtons.Next, Common.WizardImportManager.Source != string.Empty);
            // When a source is set, its extension is normalised in the dialog and the manager's
            // Source is replaced by the dialog's file name, which fires SourceChanged again.
            if ((Common.WizardImportManager.Source != null))
                if ((Common.WizardImportManager.Source != string.Empty))
                {
                    UpdateFileExtension();
                    Common.WizardImportManager.Source = SourceOpenDialog.FileName;
                }
            SourceButton.Focus();
        }

        /// <summary>
        /// Replaces the extension of the dialog's FileName with the lowercased DefaultExt. For
        /// example, "backup.BAK" with DefaultExt "bak" does not match "bak" exactly, so it becomes
        /// "backup.bak"; "backup.bak" returns unchanged.
        /// </summary>
        private void UpdateFileExtension()
        {
            int ExtIndex = SourceOpenDialog.FileName.LastIndexOf(".");
            if ((ExtIndex == -1) || (ExtIndex == SourceOpenDialog.FileName.Length - 1))
                return;                                                                         // No extension or dot is the last char

            // Steps past the dot so the substring is the bare extension and the kept prefix still
            // ends with the dot.
            ExtIndex++;
            string fileext = SourceOpenDialog.FileName.Substring(ExtIndex);
            if (fileext == SourceOpenDialog.DefaultExt.ToLower())
                return;

            string NewFileName = SourceOpenDialog.FileName.Substring(0, ExtIndex);
            SourceOpenDialog.FileName = NewFileName + SourceOpenDialog.DefaultExt.ToLower();
        }

        public override void OnNext(EventArgs args, ref int pageNext)
        {
            base.OnNext(args, ref pageNext);
            // Checks the text box, not the manager. For a missing file the user is asked, with No
            // as the default: No sets pageNext to -2 for the wizard, while Yes leaves the page the
            // wizard chose.
            if (!File.Exists(SourceTextBox.Text))
            {
                DialogResult r = MessageBox.Show(this, String.Format(Common.ResourceManager.GetString("WizardImport.SourcePage.NotExists"), SourceTextBox.Text), 
                    Common.ResourceManager.GetString("WizardImport.SourcePage.Title"), 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

                if (r == DialogResult.No)
                    pageNext = -2;
            }
        }

        #endregion                                  InteriorPage

        #region                                     Manager

        private void HookToManager()
        {
            Common.WizardImportManager.SourceChanged += new WizardImportManager.SourceChangedEventHandler(ManagerSourceChanged);
            Common.WizardImportManager.SelectedExtChanged += new WizardImportManager.SelExtChangedEventHandler(ManagerSelectedExtChanged);
        }

        private void UnhookFromManager()
        {
            Common.WizardImportManager.SourceChanged -= new WizardImportManager.SourceChangedEventHandler(ManagerSourceChanged);
            Common.WizardImportManager.SelectedExtChanged -= new WizardImportManager.SelExtChangedEventHandler(ManagerSelectedExtChanged);
        }

        private void ManagerSourceChanged(string Source)
        {
            SourceTextBox.Text = Source;
            Wizard.EnableButton(WizardButtons.Next, Source != string.Empty);
        }

        private void ManagerSelectedExtChanged(string ext)
        {
            // A null extension keeps the dialog's previous extension and filter.
            if (ext != null)
            {
                SourceOpenDialog.DefaultExt = ext;
                // The custom filter format gets the extension uppercased as its first argument and
                // lowercased as its second.
                SourceOpenDialog.Filter = string.Format(Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.Custom"), ext.ToUpper(), ext.ToLower());
            }
        }

        private void SourceButtonClick(object sender, EventArgs e)
        {
            // Opens the dialog in the folder of the current path, if there is one.
            if (SourceTextBox.Text != string.Empty)
                SourceOpenDialog.InitialDirectory = Path.GetDirectoryName(SourceTextBox.Text);

            if (SourceOpenDialog.ShowDialog(this) == DialogResult.OK)
                try
                {
                    // Goes through the manager so SourceChanged updates the text box. A
                    // PathTooLongException thrown during this assignment is shown as a warning.
                    Common.WizardImportManager.Source = SourceOpenDialog.FileName;
                }
                catch (PathTooLongException exp)
                {
                    MessageBox.Show(exp.Message, Common.ResourceManager.GetString("WizardImport.SourcePage.Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
        }

        private void SourceTextBoxLeave(object sender, EventArgs e)
        {
            // Pushes the text to the manager, which echoes it back through SourceChanged and
            // updates the Next button.
            Common.WizardImportManager.Source = SourceTextBox.Text;
        }

        #endregion                                  Manager
    }
}

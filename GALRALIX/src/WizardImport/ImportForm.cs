namespace GALRALIX.WizardImport
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using RennoVia.Controls.Wizard;

	/// <summary>
	/// Hosts the import wizard: start, type and source pages, then the process page, where the
	/// import of Common.WizardImportManager runs and shows its progress. Page ids are the AddPage
	/// keys and must stay unique. Common.WizardImportManager must be set before the form is made,
	/// since the pages hook to it in their constructors.
	/// </summary>
	public class ImportForm : System.Windows.Forms.Form
	{
		public const int   start			= 0;
		public const int   type			    = 1;
		public const int   source			= 2;
		public const int   process			= 3;

		private WizardControl ImportWizard;
		private StartPage _start = new StartPage();
		private TypePage _type = new TypePage();
		private SourcePage _source = new SourcePage();
		private InteriorPage _process = new InteriorPage();
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelProgress;
		private bool importing = false;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ImportForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			HookToManager();
			ImportWizard.SuspendLayout();
			ImportWizard.AddPage(start, _start);
			ImportWizard.AddPage(type, _type);
			ImportWizard.AddPage(source, _source);
			ImportWizard.AddPage(process, _process);
			ImportWizard.ResumeLayout(true);
			// Set after AddPage so that both ids refer to registered pages; the process page shows
			// Finish, enabled once the import is done.
			ImportWizard.WelcomePage = ImportForm.start;
			ImportWizard.FinishPage = ImportForm.process;
			ImportWizard.Activate();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				UnhookFromManager();
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ImportWizard = new RennoVia.Controls.Wizard.WizardControl();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.labelProgress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(40, 172);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(408, 23);
			this.progressBar.TabIndex = 1;
			// 
			// labelProgress
			// 
			this.labelProgress.Location = new System.Drawing.Point(40, 140);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.Size = new System.Drawing.Size(408, 23);
			this.labelProgress.TabIndex = 2;
			// 
			// _process
			// 
			this._process.Controls.Add(this.progressBar);
			this._process.Controls.Add(this.labelProgress);
			this._process.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			this._process.Name = "ProcessPage";
			this._process.Title = Common.ResourceManager.GetString("WizardImport.ProcessPage.Title");
			this._process.Subtitle = Common.ResourceManager.GetString("WizardImport.ProcessPage.Subtitle");
			this._process.EnterPage += new System.EventHandler(this.ProcessEnterPage);
			// 
			// ImportWizard
			// 
			this.ImportWizard.FinishPage = -1;
			this.ImportWizard.Location = new System.Drawing.Point(0, 0);
			this.ImportWizard.Name = "ImportWizard";
			this.ImportWizard.SelectedPage = 0;
			this.ImportWizard.Size = new System.Drawing.Size(490, 361);
			this.ImportWizard.TabIndex = 0;
			this.ImportWizard.WelcomePage = -1;
			this.ImportWizard.Cancel += new System.EventHandler(this.ImportWizardCancel);
			this.ImportWizard.Finish += new System.EventHandler(this.ImportWizardFinish);
			// 
			// ImportForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 362);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.AutoScale = false;
			this.ControlBox = false;
			this.Controls.Add(this.ImportWizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = Common.ResourceManager.GetString("WizardImport.Text");
			this.ResumeLayout(false);
		}
		#endregion

		#region Manager
		private void HookToManager()
		{
			Common.WizardImportManager.SetProgress += new WizardImportManager.SetProgressEventHandler(ManagerSetProgress);
			Common.WizardImportManager.Progressed += new WizardImportManager.ProgressEventHandler(ManagerProgressed);
			Common.WizardImportManager.Imported += new WizardImportManager.ImportedEventHandler(ManagerImported);
			Common.WizardImportManager.Failed += new WizardImportManager.FailedEventHandler(ManagerFailed);
		}

		private void UnhookFromManager()
		{
			Common.WizardImportManager.SetProgress -= new WizardImportManager.SetProgressEventHandler(ManagerSetProgress);
			Common.WizardImportManager.Progressed -= new WizardImportManager.ProgressEventHandler(ManagerProgressed);
			Common.WizardImportManager.Imported -= new WizardImportManager.ImportedEventHandler(ManagerImported);
			Common.WizardImportManager.Failed -= new WizardImportManager.FailedEventHandler(ManagerFailed);
		}

		// The manager raises its events on the import thread; Invoke carries them to the UI thread.
		private void ManagerSetProgress(string text, int maxValue)
		{
			Invoke(new WizardImportManager.SetProgressEventHandler(InvokeeManagerSetProgress), new object[] {text, maxValue});
		}

		private void ManagerProgressed(int value)
		{
			Invoke(new WizardImportManager.ProgressEventHandler(InvokeeManagerProgressed), new object[] {value});
		}

		private void ManagerImported()
		{
			Invoke(new WizardImportManager.ImportedEventHandler(InvokeeManagerImported));
		}

		private void ManagerFailed(bool result, string text)
		{
			Invoke(new WizardImportManager.FailedEventHandler(InvokeeManagerFailed), new object[] {result, text});
		}
		#endregion

		#region ManagerHandler
		/// <summary>
		/// The manager counts progress on across its steps, so each step extends the bar by its own
		/// number of steps from where the bar stands.
		/// </summary>
		private void InvokeeManagerSetProgress(string text, int maxValue)
		{
			labelProgress.Text = text;
			progressBar.Maximum = progressBar.Value + maxValue;
		}

		private void InvokeeManagerProgressed(int value)
		{
			// Values outside Minimum..Maximum are dropped, because setting Value out of range
			// throws ArgumentOutOfRangeException.
			if (value >= progressBar.Minimum && value <= progressBar.Maximum)
				progressBar.Value = value;
		}

		private void InvokeeManagerImported()
		{
			importing = false;
			ImportWizard.EnableButton(WizardButtons.Finish, true);
			ImportWizard.EnableButton(WizardButtons.Cancel, false);
		}

		/// <summary>
		/// result is true when the import was aborted, false when it failed. Either way the user
		/// may go back and try again.
		/// </summary>
		private void InvokeeManagerFailed(bool result, string text)
		{
			importing = false;
			labelProgress.Text = text;
			if (!result)
				MessageBox.Show(this, text, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			ImportWizard.EnableButton(WizardButtons.Back, true);
		}
		#endregion

		#region Wizard
		/// <summary>
		/// Entering the process page starts the import; Back and Finish stay off while it runs.
		/// </summary>
		private void ProcessEnterPage(object sender, System.EventArgs e)
		{
			ImportWizard.EnableButton(WizardButtons.Back, false);
			ImportWizard.EnableButton(WizardButtons.Finish, false);
			labelProgress.Text = string.Empty;
			progressBar.Value = 0;
			importing = true;
			Common.WizardImportManager.Proceed();
		}

		/// <summary>
		/// While the import runs, Cancel aborts it; otherwise it closes the wizard.
		/// </summary>
		private void ImportWizardCancel(object sender, System.EventArgs e)
		{
			if (importing)
				Common.WizardImportManager.Abort();
			else
				this.Close();
		}

		private void ImportWizardFinish(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}
		#endregion
	}
}

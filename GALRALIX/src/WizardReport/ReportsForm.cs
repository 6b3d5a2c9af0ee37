/*
 * Hosts the report wizard in a fixed-size dialog that has no title-bar control box. The
 * constructor registers eight page objects with the wizard control under integer ids, marks which
 * ids are the welcome and finish pages, and then activates the control. While the form is open it
 * listens to the shared model, which can enable or disable the wizard's Cancel button. Cancel asks
 * the user to confirm unless the report manager holds a message lock. Finish closes the form and
 * then tries to open the manager's target file through the shell, falling back to xdg-open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace GALRALIX.WizardReport
{
	/// <summary>
	/// Implementing the IDialog interface is required.
	/// </summary>
	public class ReportsForm : Form, GALRALIX.GUI.Interfaces.IDialog
	{
		/// <summary>
		/// Page ids passed to AddPage.
		/// </summary>
		public const int start = 0, scheme = 1, mode = 2, target = 3,
		preprocess = 4, process = 5, finish = 6, failed = 7;
		#region Wizard Shared Components
		/// <summary>
		/// Single wizard control that fills the form and owns the page navigation and the Back,
		/// Next, Cancel and Finish buttons.
		/// </summary>
		private RennoVia.Controls.Wizard.WizardControl ReportWizard;

		//Page instances
		private StartPage _start = new StartPage();
		/// <summary>
		/// Each page is created with the form and handed to the wizard in the constructor under the
		/// matching id constant.
		/// </summary>
		private SchemePage _schemes = new SchemePage();
		private ModePage _mode = new ModePage();
		private TargetPage _target = new TargetPage();
		private PreprocessPage _preprocess = new PreprocessPage();
		private ProcessPage _process = new ProcessPage();
		private FinishPage _finish = new FinishPage();
		private FailedPage _failed = new FailedPage();
		private System.ComponentModel.Container components = null;
		#endregion
		/// <summary>
		/// The order matters here: pages must be added before the welcome and finish ids are set,
		/// and both must be set before Activate.
		/// </summary>
		public ReportsForm()
		{
			InitializeComponent();
			// Layout stays suspended while the eight pages are added and is resumed once, below,
			// for the wizard and for the form that InitializeComponent left suspended.
			ReportWizard.SuspendLayout();

			//Add the pages to the control in declaration order
			//region So maintenance is more easy.
            ReportWizard.AddPage(start, _start);
            ReportWizard.AddPage(scheme, _schemes);
            ReportWizard.AddPage(mode, _mode);
            ReportWizard.AddPage(target, _target);
            ReportWizard.AddPage(preprocess, _preprocess);
            ReportWizard.AddPage(process, _process);
            ReportWizard.AddPage(finish, _finish);
            ReportWizard.AddPage(failed, _failed);

			// Explicit navigation for the process page, so Back returns to preprocess and Next
			// goes straight to finish.
			_process.BackPage = preprocess;
			_process.NextPage = finish;

			// This resumes the layout of ReportWizard, suspended above, and of the form.
			ReportWizard.ResumeLayout(true);
			this.ResumeLayout(true);

			//This is important to set the welcome and finish pages
			ReportWizard.WelcomePage = start;
			// InitializeComponent set both ids to -1, so the welcome and finish roles only take
			// effect here.
			ReportWizard.FinishPage = finish;

			ReportWizard.Activate();

			//Safe for the Cancel button
			Common.Model.EnableCancelButton +=
				new GALRALIX.DatabaseModel.Model.EnableCancelButtonEventHandler(
				Model_EnableCancelButton);
		}

		#region Close and Dispose
		/// <summary>
		/// Common.Model outlives this form, so the handler must be removed here or the model would
		/// keep calling into a disposed wizard.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				//Unhooking the event
				Common.Model.EnableCancelButton -=
					new GALRALIX.DatabaseModel.Model.EnableCancelButtonEventHandler(
					Model_EnableCancelButton);
				if(components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region IDialog interface implementation
		/// <summary>
		/// Maps the WinForms modal result to the application's own DialogResult type for IDialog
		/// callers.
		/// </summary>
		public GALRALIX.GUI.Common.DialogResult ShowDialog()
		{
			return GALRALIX.GUI.MWF.Translate.DialogResult.ToCommon(base.ShowDialog());
		}

		//The explicit way is required
		void GALRALIX.GUI.Interfaces.IDialog.Close()
		{
			base.Close();
		}

		/// <summary>
		/// Explicit IDialog member that forwards straight to the Form's own Visible property.
		/// </summary>
		bool GALRALIX.GUI.Interfaces.IDialog.Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}
		#endregion

		#region Wizard Components
		/// <summary>
		/// ControlBox is false, so the wizard's own Cancel and Finish handlers are the way this
		/// form closes.
		/// </summary>
		private void InitializeComponent()
		{
			this.ReportWizard = new RennoVia.Controls.Wizard.WizardControl();
			this.SuspendLayout();
			this.ReportWizard.FinishPage = -1;
			this.ReportWizard.Location = new System.Drawing.Point(0, 0);
			this.ReportWizard.Name = "ReportWizard";
			this.ReportWizard.SelectedPage = 0;
			this.ReportWizard.Size = new System.Drawing.Size(490, 361);
			this.ReportWizard.TabIndex = 0;
			this.ReportWizard.WelcomePage = -1;
			this.ReportWizard.Cancel += new System.EventHandler(this.ReportWizardCancel);
			this.ReportWizard.Finish += new System.EventHandler(this.ReportWizardFinish);
			// 
			// ReportsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 362);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.AutoScale = false;
			this.ControlBox = false;
			this.Controls.Add(this.ReportWizard);
			this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReportsForm";
			this.SizeGripStyle = global::System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = Common.ResourceManager.GetString("WizardReport.Text");
			this.ResumeLayout(false);
		}
		#endregion
		#region Events

		/// <summary>
		/// While the report manager's MessageLock is set, a Cancel click does nothing; otherwise
		/// the form closes only on a Yes answer.
		/// </summary>
		private void ReportWizardCancel(object sender, System.EventArgs e)
		{
			if(!Common.WizardReportManager.MessageLock)
			{
				System.Windows.Forms.DialogResult dr = MessageBox.Show(this,
					Common.ResourceManager.GetString("WizardReport.Messages.Cancel"),
					Common.ResourceManager.GetString("WizardReport.Text"),
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
				if(System.Windows.Forms.DialogResult.Yes == dr) this.Close();
			}
		}

		/// <summary>
		/// The form closes before the report is opened, and any failure to open it is swallowed, so
		/// the user sees no error.
		/// </summary>
		private void ReportWizardFinish(object sender, System.EventArgs e)
		{
			this.Close();
			//We suppose it successful
			try
			{
				System.Diagnostics.Process
					pSl = new System.Diagnostics.Process();
				// Shell "Open" on the target file name, so the file's associated viewer is used
				// rather than a named program.
				pSl.StartInfo.FileName = Common.WizardReportManager.Target;
				pSl.StartInfo.Verb = "Open";
				pSl.Start();
			}
			catch
			{
				// Mono's own shell execute never reaches xdg-open for a document.
				try
				{
					// The target is wrapped in quotes so a path with spaces reaches xdg-open as
					// one argument.
					System.Diagnostics.Process.Start("xdg-open", "\"" + Common.WizardReportManager.Target + "\"");
				}
				catch {}
			}
    }
		#endregion

    /// <summary>
    /// Handler for the model's EnableCancelButton event; it passes the flag straight to the
    /// wizard's Cancel button.
    /// </summary>
    private void Model_EnableCancelButton(bool enable)
    {
      ReportWizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Cancel,enable);
    }
  }
}

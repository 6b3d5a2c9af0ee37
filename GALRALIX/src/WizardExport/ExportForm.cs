/*
 * Hosts the export wizard as a fixed-size modal dialog. The constructor registers seven pages
 * under the integer keys declared below. It wires ProcessPage to go back to preprocess on abort
 * and on to finish on success, and it marks start and finish as the welcome and completion pages.
 * Cancel either asks the user or, while the manager's MessageLock is set, closes the form only
 * from the failed page; Finish always closes it. The IDialog members expose the form through the
 * program's own dialog interface.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using RennoVia.Controls;


namespace GALRALIX.WizardExport
{
	public class ExportForm : System.Windows.Forms.Form, GUI.Interfaces.IDialog
	{
		/// <summary>
		/// Page keys: each page is added under one of these, and pages switch to each other by
		/// them, as FailedPage does with failed.
		/// </summary>
		public const int   start			= 0;	
		public const int   mode			    = 1;
		public const int   target			= 2;
		public const int   preprocess		= 3;
		public const int   process			= 4;
		public const int   finish			= 5;
		public const int   failed			= 6;
		
		RennoVia.Controls.Wizard.WizardControl ExportWizard;
		private StartPage _start=new StartPage();
		private ModePage _mode=new ModePage();
		private TargetPage _target=new TargetPage();		
		private PreprocessPage _preprocess=new PreprocessPage();		
		private ProcessPage _process=new ProcessPage();
		private FinishPage _finish=new FinishPage();
		private FailedPage _failed=new FailedPage();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ExportForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Layout is held while the seven pages are added, and it resumes with a pending layout
			// pass once all of them are in.
			ExportWizard.SuspendLayout();
			ExportWizard.AddPage(start,_start);
			ExportWizard.AddPage(mode,_mode);
			ExportWizard.AddPage(target,_target);
			ExportWizard.AddPage(preprocess,_preprocess);
			ExportWizard.AddPage(process,_process);
			ExportWizard.AddPage(finish,_finish);
			ExportWizard.AddPage(failed,_failed);
			
			_process.BackPage=preprocess;
			_process.NextPage=finish;
			ExportWizard.ResumeLayout(true);
			// The designer leaves these at -1; here they are set after the pages with keys 0 and 5
			// have been added.
			ExportWizard.WelcomePage=ExportForm.start;
			ExportWizard.FinishPage=ExportForm.finish;
			ExportWizard.Activate();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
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
			this.ExportWizard = new RennoVia.Controls.Wizard.WizardControl();
			this.SuspendLayout();
			// 
			// ExportWizard
			// 
			this.ExportWizard.FinishPage = -1;
			this.ExportWizard.Location = new System.Drawing.Point(0, 0);
			this.ExportWizard.Name = "ExportWizard";
			this.ExportWizard.SelectedPage = 0;
			this.ExportWizard.Size = new System.Drawing.Size(490, 361);
			this.ExportWizard.TabIndex = 0;
			this.ExportWizard.WelcomePage = -1;
			this.ExportWizard.Cancel += new System.EventHandler(this.ExportWizardCancel);
			this.ExportWizard.Finish += new System.EventHandler(this.ExportWizardFinish);
			// 
			// ExportForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 362);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.AutoScale = false;
			this.ControlBox = false;
			this.Controls.Add(this.ExportWizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text=Common.ResourceManager.GetString("WizardExport.Text");
			this.ResumeLayout(false);

		}		
		#endregion
		private void ExportWizardCancel(object sender, System.EventArgs e)
		{
			// With the lock clear, the user is asked to confirm; with it set, no prompt appears
			// and Cancel closes the form only on the failed page, whose Cancel button reads Close.
			if(!Common.WizardExportManager.MessageLock)
			{
				DialogResult res=MessageBox.Show(this,Common.ResourceManager.GetString("WizardExport.Messages.Cancel"),Common.ResourceManager.GetString("WizardExport.Text"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if(DialogResult.Yes==res)
					this.Close();
			}
			else
			{
				if(ExportWizard.SelectedPage.Equals(ExportForm.failed))
					this.Close();
			}
		}

		private void ExportWizardFinish(object sender, System.EventArgs e)
		{
			this.Close();
		}
		private void Model_EnableCancelButton(bool enable)
		{
			ExportWizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Cancel,enable);
		}
				
		#region IDialog Members

		public GALRALIX.GUI.Common.DialogResult ShowDialog()
		{
			// Runs the form modally and converts the WinForms result into the common dialog
			// result.
			return GALRALIX.GUI.MWF.Translate.DialogResult.ToCommon(base.ShowDialog());
		}

		void GALRALIX.GUI.Interfaces.IDialog.Close()
		{
			this.Close();
		}
		bool GALRALIX.GUI.Interfaces.IDialog.Visible
		{
			get
			{
				return this.Visible;
			}
			set
			{
				this.Visible=value;
			}
		}
		#endregion
	}
}

/*
 * Runs the export and shows its progress. Entering the page disables Back and Next and calls the
 * manager's Proceed. The manager's Exporting, Progress, Exported and Aborted events then size the
 * bar, advance it, and move the wizard to NextPage or BackPage, which ExportForm sets to finish
 * and preprocess. Each handler hands its work to the UI thread through Invoke, which blocks the
 * raising thread until the UI update is done. Cancel takes the manager's Mutex before asking the
 * user, and aborts ExportThread only on Yes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	public class ProcessPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.ProgressBar progressBar;
		
		private System.ComponentModel.IContainer components = null;
		public ProcessPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			HookToManager();
			Icon=Common.ResourceManager.GetImage("icon.bmp",Common.Service);
			Title=Common.ResourceManager.GetString("WizardExport.ProcessPage.Title");
			Subtitle=Common.ResourceManager.GetString("WizardExport.ProcessPage.Subtitle");
		}
		
		//////////////////////////////////////////////////////////////////////////
		#region Manager
		private void HookToManager()
		{
			Common.WizardExportManager.Exporting +=new WizardExportManager.ExportingEventHandler(ManagerExporting);
			Common.WizardExportManager.Aborted +=new WizardExportManager.AbortedEventHandler(ManagerAborted);
			Common.WizardExportManager.Exported+=new WizardExportManager.ExportedEventHandler(this.ManagerExported);
			Common.WizardExportManager.Progress+=new WizardExportManager.ProgressEventHandler(this.ManagerProgress);
		}
		
		private void UnhookFromManager()
		{
			Common.WizardExportManager.Exporting -=new WizardExportManager.ExportingEventHandler(ManagerExporting);
			Common.WizardExportManager.Aborted -=new WizardExportManager.AbortedEventHandler(ManagerAborted);
			Common.WizardExportManager.Exported-=new WizardExportManager.ExportedEventHandler(this.ManagerExported);
			Common.WizardExportManager.Progress-=new WizardExportManager.ProgressEventHandler(this.ManagerProgress);
		}
		#endregion		
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				UnhookFromManager();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(40, 172);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(408, 23);
			this.progressBar.TabIndex = 1;
			this.progressBar.Visible = true;
			// 
			// ProcessPage
			// 
			this.Controls.Add(this.progressBar);
			this.Name = "ProcessPage";
			this.VisibleWizardPage = true;
			this.ResumeLayout(false);

		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage (args, PrevPage);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Back,false);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next,false);
			// Called after the buttons are disabled, so Back and Next are already off when the
			// manager's events start arriving.
			Common.WizardExportManager.Proceed();
		}

		public override void OnCancel(EventArgs args)
		{
			// The Mutex is held while the question is shown and is released on both answers, so
			// anything else waiting on the same Mutex is held off until the user answers.
			Common.WizardExportManager.Mutex.WaitOne();
			DialogResult res=MessageBox.Show(this,Common.ResourceManager.GetString("WizardExport.ProcessPage.OnCancel.MessageBox.Text"),Common.ResourceManager.GetString("WizardExport.Text"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if(DialogResult.Yes==res)
			{
				Common.WizardExportManager.ExportThread.Abort();
				Common.WizardExportManager.Mutex.ReleaseMutex();
			}
			else
			{
				Common.WizardExportManager.Mutex.ReleaseMutex();
			}
		}

		
		#region ManagerHandler
			
		private void ManagerExporting(int maxValue)
		{
			try
			{
				
				WizardExportManager.ExportingEventHandler eh = new WizardExportManager.ExportingEventHandler(InvokeeManagerExporting);
				Invoke(eh,new object[] {maxValue});
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message + " : " + e.StackTrace);
				// The error is traced and then rethrown with throw;, which keeps the original
				// stack trace for the caller that raised Exporting.
				throw;
			}
		}
		
		private void InvokeeManagerExporting(int maxValue)
		{
			this.progressBar.Maximum=maxValue;
		}
		
		private void ManagerExported()
		{
			WizardExportManager.ExportedEventHandler eh = new WizardExportManager.ExportedEventHandler(InvokeeManagerExported);
			Invoke(eh);
		}
		private void ManagerProgress(int value)
		{
			WizardExportManager.ProgressEventHandler eh = new WizardExportManager.ProgressEventHandler(InvokeeManagerProgress);
			Invoke(eh,new object[]{value});
		}

		#endregion
		
		private void InvokeeManagerExported()
		{
			// NextPage is finish, as set in ExportForm.
			Wizard.ChangeWizardPage(this.NextPage);
		}
		
		private void InvokeeManagerProgress(int value)
		{
			// ProgressBar.Value throws outside Minimum..Maximum, so such values are dropped: with
			// Maximum 100, a value of 150 leaves the bar as it was.
			if(value>=progressBar.Minimum && value<=progressBar.Maximum)
				progressBar.Value=value;			

		}
		

		#region ManagerHandler
		private void ManagerAborted()
		{
			WizardExportManager.AbortedEventHandler eh = new WizardExportManager.AbortedEventHandler(InvokeeManagerAborted);
			Invoke(eh);
		}
		#endregion
		private void InvokeeManagerAborted()
		{
			// BackPage is preprocess, so an aborted export returns to the summary page.
			Wizard.ChangeWizardPage(this.BackPage);
		}
		
	}
}

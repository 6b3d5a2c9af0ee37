/*
 * Shows acquisition progress on a wizard page as a topic line, a detail line, a progress text and
 * an optional progress bar. OnEnterPage starts the device manager with the wizard's connection,
 * but only when the page is reached from the page that comes before it for the current acquisition
 * type. Arrivals from any other page only redisplay the page. UpdatePage, whose signature matches
 * dlUpdatePage, refreshes the controls and looks up display texts through the resource manager's
 * plugin strings. isPageVisible_ is true between OnEnterPage and OnLeavePage.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Summary description for ProgressPage.
	/// </summary>
	public class ProgressPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelTextTopic;
		private System.Windows.Forms.Label labelTextDetails;
		private System.Windows.Forms.Label labelTextProgress;

		private System.ComponentModel.Container components = null;
		private bool isPageVisible_ = false;

		public ProgressPage()
		{
			InitializeComponent();

			// Load page attributes from Resource manager
			this.Icon     = Common.ResourceManager.GetImage ("icon.bmp", Common.Service);
			this.Title    = Common.ResourceManager.GetString("WizardAcquisition.ProgressPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.ProgressPage.Subtitle");
		}
		
		public delegate int dlUpdatePage( int progress, string textProgress, string textTopic, string textDetails );

		private void InitializeComponent()
		{
			this.labelTextTopic = new System.Windows.Forms.Label();
			this.labelTextDetails = new System.Windows.Forms.Label();
			this.labelTextProgress = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// labelTextTopic
			// 
			this.labelTextTopic.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTextTopic.Location = new System.Drawing.Point(48, 88);
			this.labelTextTopic.Name = "labelTextTopic";
			this.labelTextTopic.Size = new System.Drawing.Size(400, 23);
			this.labelTextTopic.TabIndex = 0;
			this.labelTextTopic.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelTextDetails
			// 
			this.labelTextDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTextDetails.Location = new System.Drawing.Point(48, 128);
			this.labelTextDetails.Name = "labelTextDetails";
			this.labelTextDetails.Size = new System.Drawing.Size(400, 40);
			this.labelTextDetails.TabIndex = 1;
			this.labelTextDetails.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelTextProgress
			// 
			this.labelTextProgress.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTextProgress.Location = new System.Drawing.Point(48, 192);
			this.labelTextProgress.Name = "labelTextProgress";
			this.labelTextProgress.Size = new System.Drawing.Size(400, 64);
			this.labelTextProgress.TabIndex = 2;
			this.labelTextProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(40, 272);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(408, 23);
			this.progressBar.TabIndex = 3;
			this.progressBar.Visible = false;
			// 
			// ProgressPage
			// 
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelTextProgress);
			this.Controls.Add(this.labelTextDetails);
			this.Controls.Add(this.labelTextTopic);
			this.Name = "ProgressPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelTextTopic, 0);
			this.Controls.SetChildIndex(this.labelTextDetails, 0);
			this.Controls.SetChildIndex(this.labelTextProgress, 0);
			this.Controls.SetChildIndex(this.progressBar, 0);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			Trace.WriteLine("<ProgressPage::OnEnterPage>");

			isPageVisible_ = true;

			// Запрещаем кнопки Next и Back для этой страницы
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Back, false);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, false);

			base.OnEnterPage (args, PrevPage);

			// Start device type detection or acquisition of workspaces
			int specifySelectionPage=0;
			switch( Common.AcquisitionManager.AcquisitionType )
			{
				case AcquisitionTypes.Acquisition:
					specifySelectionPage=(int)PageCodes.Summary;
					break;
				case AcquisitionTypes.QuickAcquisition:
					specifySelectionPage=(int)PageCodes.Summary;
					break;
				case AcquisitionTypes.ContinueAcquire:
					if( Common.AcquisitionManager.FullAcquisition )
						specifySelectionPage=(int)ContinueAcquirePageCodes.Welcome;
					else
						specifySelectionPage=(int)ContinueAcquirePageCodes.Summary;
					break;
				case AcquisitionTypes.ParseData:
					specifySelectionPage=(int)ParseDataPageCodes.SpecifySelection;
					break;
			}
			// Arrivals from any other page skip the start below.
			if( PrevPage==specifySelectionPage )
			{
				WizardForm wizard = this.Wizard.Parent as WizardForm;

				// Update serial port params
				wizard.Connection.SerialLog = Convert.ToInt16( Common.Options.SerialLog );
				wizard.Connection.PluginLog = Convert.ToInt16( Common.Options.PluginLog );

				// Запуск работы потоков
				Common.DeviceManager.Start( wizard.Connection );
			}

			Trace.WriteLine("</ProgressPage::OnEnterPage>");
		}

		public override void OnLeavePage(EventArgs args)
		{
			isPageVisible_ = false;
			base.OnLeavePage (args);
		}

		public override void OnCancel(EventArgs args)
		{
			base.OnCancel(args);
		}

		public int UpdatePage( int percent, string messageProgress, string messageTopic, string messageDetails )
		{
			// A negative percent hides the bar. Otherwise the bar is shown only while the page is
			// visible, and Value must lie within the bar's range, 0 to 100 by default, or
			// ProgressBar throws.
			if( percent < 0 )
			{
				progressBar.Visible=false;
			}
			else
			{
				if(isPageVisible_)
					progressBar.Visible=true;

				progressBar.Value = percent;
			}

			if( messageProgress != null && messageProgress != string.Empty )
			{
				try 
				{
					// messageProgress is first tried as a format string with percent, so "{0} %"
					// and 42 give "42 %". If formatting throws, the text is used as a key for a
					// plugin string instead.
					labelTextProgress.Text = String.Format( messageProgress, percent );
				}
				catch 
				{
					// Test message 
					labelTextProgress.Text = Common.ResourceManager.GetPluginString( messageProgress );
				}
			}
			if( messageTopic != null && messageTopic != string.Empty )
			{
				labelTextTopic.Text = Common.ResourceManager.GetPluginString( messageTopic );
			}
			if( messageDetails != null && messageDetails != string.Empty )
			{
				labelTextDetails.Text = Common.ResourceManager.GetPluginString( messageDetails );
			}

			// Repaints the page and its child controls; the method always returns 0.
			Invalidate(true);
			
			return 0;
		}
	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RennoVia.Controls;
using RennoVia.Controls.Wizard;

using GALRALIX.Device;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Error page of a session that failed or was cancelled: it shows the device's status, puts
	/// the case back as it was last saved and leaves only the Close (Cancel) button.
	/// </summary>
	public class FailedPage : InteriorPage
	{
		private RennoVia.Controls.MessageListBox listBoxMessage;

		private System.ComponentModel.Container components = null;

		private delegate void dlSessionEnded(Status status);

		public FailedPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardAcquisition.FailedPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.FailedPage.Subtitle");
		}

		private void InitializeComponent()
		{
			this.listBoxMessage = new RennoVia.Controls.MessageListBox();
			this.SuspendLayout();
			// 
			// listBoxMessage
			// 
			this.listBoxMessage.AutoScroll = true;
			this.listBoxMessage.AutoScrollMinSize = new System.Drawing.Size(426, 0);
			this.listBoxMessage.BackColor = System.Drawing.Color.White;
			this.listBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.listBoxMessage.Location = new System.Drawing.Point(16, 88);
			this.listBoxMessage.Name = "listboxMessage";
			this.listBoxMessage.SelectedIndex = -1;
			this.listBoxMessage.SelectedItem = null;
			this.listBoxMessage.Size = new System.Drawing.Size(456, 208);
			this.listBoxMessage.TabIndex = 1;
			// 
			// FailedPage
			// 
			this.Controls.Add(this.listBoxMessage);
			this.Name = "FailedPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.listBoxMessage, 0);
			this.ResumeLayout(false);
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		public override void OnEnterPage(EventArgs agrs, int PrevPage)
		{
			Wizard.EnableButton(WizardButtons.Back, false);
			Wizard.EnableButton(WizardButtons.Next, false);
			Wizard.EnableButton(WizardButtons.Cancel, true);
			// Cancel acts as Close here; the wizard closes from this page without asking.
			Wizard.ChangeTextButton(WizardButtons.Cancel, "Close");
			base.OnEnterPage (agrs, PrevPage);
		}

		/// <summary>
		/// Raised on the device's thread; Invoke runs the rest on the wizard's thread and blocks
		/// until it returns. The wizard, not the page: a page never shown has no handle yet, and
		/// Mono then runs the call on the device's thread.
		/// </summary>
		public void DeviceManagerSessionFailed(DeviceManager sender, Status status)
		{
			Wizard.Invoke(new dlSessionEnded(SessionEnded), new object[] { status });
		}

		public void DeviceManagerSessionAborted(DeviceManager sender, Status status)
		{
			Wizard.Invoke(new dlSessionEnded(SessionEnded), new object[] { status });
		}

		/// <summary>
		/// What the session changed in the case is dropped: the case is opened again as it was
		/// last saved.
		/// </summary>
		private void SessionEnded(Status status)
		{
			listBoxMessage.Items.Clear();
			string text = status.Result;
			if (status.Advise != String.Empty)
			{
				text += "\r\n" + status.Advise;
			}
			listBoxMessage.Items.Add(new ParseMessageEventArgs(ParseMessageType.Error, status.Action, text));

			if (Common.Model.Database != null && Common.Model.IsDirty)
			{
				string database = Common.Model.Database;
				Common.Model.Rollback();
				Common.Model.Open(database);
			}

			int failedPage = (int)PageCodes.Failed;
			switch (Common.AcquisitionManager.AcquisitionType)
			{
				case AcquisitionTypes.ContinueAcquire:
					failedPage = (int)ContinueAcquirePageCodes.Failed;
					break;

				case AcquisitionTypes.ParseData:
					failedPage = (int)ParseDataPageCodes.Failed;
					break;
			}
			Wizard.ChangeWizardPage(failedPage);
		}
	}
}

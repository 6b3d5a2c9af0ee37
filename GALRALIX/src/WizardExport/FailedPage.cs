/*
 * A wizard page that reports a failed export. The constructor subscribes ExportFailed to the
 * export manager's Failed event and loads the page icon, title and subtitle from resources. When
 * Failed is raised, the handler marshals through the wizard to InvokeeManagerFailed, which fills
 * the message list and switches the wizard to this page. Entering the page leaves Cancel,
 * relabeled Close, as the only enabled button. Dispose removes the subscription.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	public class FailedPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private RennoVia.Controls.MessageListBox listBoxMessage;

		private System.ComponentModel.Container components = null;

		public FailedPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// The handler is attached at construction, so a failure can bring this page up before
			// it has ever been shown.
			HookToManager();
			
			Icon=Common.ResourceManager.GetImage("icon.bmp",Common.Service);
			Title=Common.ResourceManager.GetString("WizardExport.FailedPage.Title");
			Subtitle=Common.ResourceManager.GetString("WizardExport.FailedPage.Subtitle");

		}

		private void InitializeComponent()
		{
			this.listBoxMessage= new RennoVia.Controls.MessageListBox();
			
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

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				UnhookFromManager();
				if(components != null)
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		public override void OnEnterPage(EventArgs agrs, int PrevPage)
		{
			// With Back and Next disabled the page is a dead end, and Close is the only way out of
			// the wizard.
			Wizard.EnableButton(WizardButtons.Back,false);
			Wizard.EnableButton(WizardButtons.Next,false);
			Wizard.EnableButton(WizardButtons.Cancel,true);
			Wizard.ChangeTextButton(WizardButtons.Cancel,"Close");
			base.OnEnterPage (agrs, PrevPage);
		}
		
		//////////////////////////////////////////////////////////////////////////
		#region Manager
		public void ExportFailed(bool result,string text)
		{
			// Invoke runs the list and the page switch on the UI thread and blocks the raising
			// thread until it returns. It goes through the shown wizard: under Mono, this page,
			// hidden and without a handle yet, would get it on the raising thread and never be
			// painted.
			WizardExportManager.FailedEventHandler eh=new WizardExportManager.FailedEventHandler(InvokeeManagerFailed);
            Wizard.Invoke(eh,new object[]{result,text});
		}
		#endregion
		public void InvokeeManagerFailed(bool result, string text)
		{
			// Clearing first keeps only the latest failure, so the list shows exactly one error
			// entry when the page is switched in.
			listBoxMessage.Items.Clear();
			ParseMessageEventArgs itm=new ParseMessageEventArgs(ParseMessageType.Error,"Exporting error",text);
			listBoxMessage.Items.Add(itm);		
			this.Wizard.ChangeWizardPage(ExportForm.failed);
		}
		
		#region //Helper function
		private void HookToManager()
		{
			Common.WizardExportManager.Failed+=new WizardExportManager.FailedEventHandler(ExportFailed);
		}
		
		private void UnhookFromManager()
		{
			// Delegate equality matches a new delegate for the same method and target, so this
			// removes the handler that HookToManager added.
			Common.WizardExportManager.Failed-=new WizardExportManager.FailedEventHandler(ExportFailed);
		}
		#endregion
		
	}
}

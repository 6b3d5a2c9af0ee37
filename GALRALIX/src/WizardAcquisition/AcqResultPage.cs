/*
 * Wizard page that closes an acquisition by listing the messages collected on the hosting
 * WizardForm. On entry it disables Back and Cancel, rebuilds the list from those messages and
 * picks the finish page code for the next step, then hands over to the base page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;
using Message = GALRALIX.AcquisitionResult.Message;

namespace GALRALIX.WizardAcquisition
{
	public class AcqResultPage : InteriorPage
	{	

		/// <summary>
		/// Holds one ParseMessageEventArgs entry per collected message.
		/// </summary>
		MessageListBox listboxMessage;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
							
		public AcqResultPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();			
			// The icon and texts come from resources at construction, not from the designer code.
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            Title = Common.ResourceManager.GetString("WizardAcquisition.AcqResultPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.AcqResultPage.Subtitle");
		}			

		private void InitializeComponent()
		{			   
			this.listboxMessage = new RennoVia.Controls.MessageListBox();
            this.SuspendLayout();

			this.listboxMessage.AutoScroll = true;
			this.listboxMessage.AutoScrollMinSize = new System.Drawing.Size(426, 0);
			this.listboxMessage.BackColor = System.Drawing.Color.White;
			this.listboxMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.listboxMessage.Location = new System.Drawing.Point(16, 104);
			this.listboxMessage.Name = "listboxMessage";
			this.listboxMessage.SelectedIndex = -1;
			this.listboxMessage.SelectedItem = null;
			this.listboxMessage.Size = new System.Drawing.Size(456, 169);
			this.listboxMessage.TabIndex = 9;
			this.listboxMessage.TabStop = false;
            
			this.Controls.Add(this.listboxMessage);
			this.Name = "AcqResultPage";
			this.VisibleWizardPage = true;
            
			this.Controls.SetChildIndex(this.listboxMessage, 0);
            this.ResumeLayout(false);
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		public override void OnEnterPage(EventArgs agrs, int PrevPage)
		{
			// Back and Cancel are disabled on entry; the base call runs only after NextPage has
			// been chosen below.
			Wizard.EnableButton(WizardButtons.Back, false);
			Wizard.EnableButton(WizardButtons.Cancel, false);

			// Cleared first so that entering the page again does not duplicate entries.
			listboxMessage.Items.Clear();

			foreach(Message message in (this.Wizard.Parent as WizardForm).Messages)
			{
				// The list stores args objects carrying each message's type, caption and text.
				ParseMessageEventArgs args = new ParseMessageEventArgs(message.Type, message.Caption, message.Text);				
				listboxMessage.Items.Add(args);
			}
            
			listboxMessage.Refresh();
            
			// Every type goes on to its completion page; a continued acquisition numbers its pages
			// by ContinueAcquirePageCodes.
			if (Common.AcquisitionManager.AcquisitionType.Equals(AcquisitionTypes.ContinueAcquire))
			{
				this.NextPage = (int)ContinueAcquirePageCodes.Finish;				
			}
			else if (Common.AcquisitionManager.AcquisitionType.Equals(AcquisitionTypes.QuickAcquisition))
			{
				this.NextPage = (int)PageCodes.Finish;				
			}
			else
			{
				this.NextPage = (int)PageCodes.Finish;
			}
			
			base.OnEnterPage(agrs, PrevPage);
		}

		public override void OnLeavePage(EventArgs args)
		{
			base.OnLeavePage(args);
		}		
	}
}

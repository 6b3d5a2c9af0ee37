/*
 * Wizard page that lists a summary of the pending acquisition and, in one case, offers a
 * full-acquisition checkbox. Each time the page is entered, OnEnterPage rebuilds the message list
 * from the hosting WizardForm's Summary and Common.Model. The shared flag
 * Common.AcquisitionManager.FullAcquisition is written in three places: on entry, when the
 * checkbox changes, and when the user goes back. WelcomePage.OnEnterPage later reads that flag to
 * decide whether to jump straight to the progress page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Summary Page
	/// </summary>
	public class SummaryPage : InteriorPage
	{
		private System.Windows.Forms.LinkLabel linkOptions;
		/// <summary>
		/// Holds one ParseMessageEventArgs row per summary line, each pairing a resource caption
		/// with its value.
		/// </summary>
		private MessageListBox listboxMessage;
		/// <summary>
		/// Starts checked, so the first time the page shows it, FullAcquisition becomes true unless
		/// the user unticks it.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxFullAcquisition;

		public SummaryPage()
		{
			InitializeComponent();

			this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			this.Title = Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.Subtitle");
			// Replaces the placeholder resource key that the designer assigned as text.
			this.checkBoxFullAcquisition.Text = Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.FullAcquisition");
		}

		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			this.linkOptions = new System.Windows.Forms.LinkLabel();
			this.listboxMessage = new RennoVia.Controls.MessageListBox();
			this.checkBoxFullAcquisition = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// linkOptions
			// 
			this.linkOptions.AutoSize = true;
			this.linkOptions.Enabled = false;
			this.linkOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.linkOptions.Location = new System.Drawing.Point(400, 280);
			this.linkOptions.Name = "linkOptions";
			this.linkOptions.Size = new System.Drawing.Size(51, 18);
			this.linkOptions.TabIndex = 9;
			this.linkOptions.TabStop = true;
			this.linkOptions.Text = "Options";
			this.linkOptions.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// listboxMessage
			// 
			this.listboxMessage.AutoScroll = true;
			this.listboxMessage.AutoScrollMinSize = new System.Drawing.Size(426, 0);
			this.listboxMessage.BackColor = System.Drawing.Color.White;
			this.listboxMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.listboxMessage.Location = new System.Drawing.Point(16, 104);
			this.listboxMessage.Name = "listboxMessage";
			this.listboxMessage.SelectedIndex = -1;
			this.listboxMessage.SelectedItem = null;
			this.listboxMessage.Size = new System.Drawing.Size(456, 169);
			this.listboxMessage.TabIndex = 10;
			// 
			// checkBoxFullAcquisition
			// 
			this.checkBoxFullAcquisition.Checked = true;
			this.checkBoxFullAcquisition.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxFullAcquisition.Location = new System.Drawing.Point(16, 280);
			this.checkBoxFullAcquisition.Name = "checkBoxFullAcquisition";
			this.checkBoxFullAcquisition.Size = new System.Drawing.Size(336, 24);
			this.checkBoxFullAcquisition.TabIndex = 11;
			this.checkBoxFullAcquisition.Text = "WizardAcquisition.SummaryPage.FullAcquisition";
			this.checkBoxFullAcquisition.CheckedChanged += new System.EventHandler(this.checkBoxFullAcquisition_CheckedChanged);
			// 
			// SummaryPage
			// 
			this.Controls.Add(this.checkBoxFullAcquisition);
			this.Controls.Add(this.listboxMessage);
			this.Controls.Add(this.linkOptions);
			this.Name = "SummaryPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.linkOptions, 0);
			this.Controls.SetChildIndex(this.listboxMessage, 0);
			this.Controls.SetChildIndex(this.checkBoxFullAcquisition, 0);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public override void OnBack(System.EventArgs args, ref int pageBack)
		{
			// Clears the flag on the way back, so a choice made here does not stay set after
			// leaving backward.
			Common.AcquisitionManager.FullAcquisition = false;

			base.OnBack(args, ref pageBack);
		}

		public override void OnEnterPage(System.EventArgs agrs, int PrevPage)
		{
			// All three conditions must hold for the checkbox to show. Because the checkbox keeps
			// its state between visits, a re-entry restores the user's last choice.
			if(Common.AcquisitionManager.AcquisitionClick && (Common.Service == ServiceEnum.CGUMS) && Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin)
			{
				Common.AcquisitionManager.FullAcquisition = this.checkBoxFullAcquisition.Checked;
				this.checkBoxFullAcquisition.Visible = true;
			}
			else
			{
				Common.AcquisitionManager.FullAcquisition = false;
				this.checkBoxFullAcquisition.Visible = false;
			}

			ParseMessageEventArgs e;
			// The page expects to be hosted in a WizardForm; otherwise wizardForm is null and the
			// Summary reads below fail.
			WizardForm wizardForm = this.Wizard.Parent as WizardForm;

			// Clears the list first so repeated visits do not append duplicate rows.
			this.listboxMessage.Items.Clear();

			if(Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire)
			{
				e = new ParseMessageEventArgs(ParseMessageType.None, Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.Manufacturer"), wizardForm.Summary.Manufacturer);
				this.listboxMessage.Items.Add(e);

				e = new ParseMessageEventArgs(ParseMessageType.None, Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.DeviceModel"), wizardForm.Summary.Device);
				this.listboxMessage.Items.Add(e);

				e = new ParseMessageEventArgs(ParseMessageType.None, Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.ConnectionType"), wizardForm.Summary.Connection);
				this.listboxMessage.Items.Add(e);
			}
			else
			{
				// A value of -1 leaves out the uses-left row; a value of 3 adds a row with the
				// text "3".
				if(wizardForm.Summary.LimitedUsesLeft != -1)
				{					
					e = new ParseMessageEventArgs(ParseMessageType.None, Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.LimitedUsesLeft"), wizardForm.Summary.LimitedUsesLeft.ToString());
					this.listboxMessage.Items.Add(e);
				}

				e = new ParseMessageEventArgs(ParseMessageType.None, Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.PathAndFileName"), Common.Model.Database);
				this.listboxMessage.Items.Add(e);

				e = new ParseMessageEventArgs(ParseMessageType.None, Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.Manufacturer"), wizardForm.Summary.Manufacturer);
				this.listboxMessage.Items.Add(e);

				e = new ParseMessageEventArgs(ParseMessageType.None, Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.DeviceModel"), wizardForm.Summary.Device);
				this.listboxMessage.Items.Add(e);

				e = new ParseMessageEventArgs(ParseMessageType.None, Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.ConnectionType"), wizardForm.Summary.Connection);
				this.listboxMessage.Items.Add(e);
			
				string str = String.Empty;

				// Joins the entities, each followed by CRLF; for example "A" and "B" give
				// "A\r\nB\r\n". An empty list still adds the row, with an empty value.
				for(int i=0; i<wizardForm.Summary.Entities.Count; i++)
					str += (string) wizardForm.Summary.Entities[i] + "\r\n";

				e = new ParseMessageEventArgs(ParseMessageType.None, Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.Acquire"), str);
				this.listboxMessage.Items.Add(e);
			}

			base.OnEnterPage(agrs, PrevPage);
		}

		private void checkBoxFullAcquisition_CheckedChanged(object sender, System.EventArgs e)
		{
			// Keeps the shared flag in step with each toggle the user makes while the page is
			// shown.
			Common.AcquisitionManager.FullAcquisition = this.checkBoxFullAcquisition.Checked;
		}
	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Shows the instructions the device sends. Next and Back both let the waiting session go on
	/// and return to the page the request came from; BackIsPressed tells the session which one.
	/// </summary>
	public class HelpPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.TextBox textHelp;
		private System.ComponentModel.Container components = null;
		private int previousPage = 0;
		private bool backIsPressed = false;

		public bool BackIsPressed
		{
			get
			{
				return backIsPressed;
			}
		}

		public HelpPage()
		{
			InitializeComponent();

			// Load page attributes from Resource manager
			this.Icon     = Common.ResourceManager.GetImage ("icon.bmp", Common.Service);
			this.Title    = Common.ResourceManager.GetString("WizardAcquisition.HelpPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.HelpPage.Subtitle");
		}

		public delegate void dlUpdatePage(string text);

		private void InitializeComponent()
		{
			this.textHelp = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textHelp
			// 
			this.textHelp.BackColor = System.Drawing.Color.White;
			this.textHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.textHelp.Location = new System.Drawing.Point(16, 88);
			this.textHelp.Multiline = true;
			this.textHelp.Name = "textHelp";
			this.textHelp.ReadOnly = true;
			this.textHelp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textHelp.Size = new System.Drawing.Size(456, 208);
			this.textHelp.TabIndex = 1;
			this.textHelp.Text = "";
			// 
			// HelpPage
			// 
			this.Controls.Add(this.textHelp);
			this.Name = "HelpPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.textHelp, 0);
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

		public override void OnEnterPage(EventArgs e, int PrevPage)
		{
			// Remembered so Next and Back can return to the page that sent the user here.
			previousPage = PrevPage;
			backIsPressed = false;

			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Cancel, true);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Back, true);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, true);

			base.OnEnterPage (e, PrevPage);
		}

		public override void OnNext(EventArgs args, ref int pageNext)
		{
			backIsPressed = false;
			(this.Wizard.Parent as WizardForm).Resume.Set();
			pageNext = this.previousPage;
		}

		public override void OnBack(EventArgs args, ref int pageBack)
		{
			backIsPressed = true;
			(this.Wizard.Parent as WizardForm).Resume.Set();
			pageBack = this.previousPage;
		}

		public void SetHelpText(string text)
		{
			textHelp.Text = text;
		}
	}
}

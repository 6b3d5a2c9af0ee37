/*
 * Asks for the password the device wants. UpdatePage fills the field with the offered default, or
 * leaves it empty. Next sets the wizard's Resume event, which lets the waiting session go on, and
 * returns to the page that sent the user here. The typed text can be read through GetPassword.
 * Back is disabled, so only Next or Cancel leave this page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Asks for the password the device wants. Next lets the waiting session go on with it and
	/// returns to the page the request came from.
	/// </summary>
	public class PasswordPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.GroupBox groupBoxPassword;
		private System.Windows.Forms.TextBox editPassword;
		private System.ComponentModel.Container components = null;
		private int previousPage = 0;

		public string GetPassword
		{
			get
			{
				return editPassword.Text;
			}
		}

		public PasswordPage()
		{
			InitializeComponent();

			// Load page attributes from Resource manager
			this.Icon     = Common.ResourceManager.GetImage ("icon.bmp", Common.Service);
			this.Title    = Common.ResourceManager.GetString("WizardAcquisition.PasswordPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.PasswordPage.Subtitle");
		}

		/// <summary>
		/// Has UpdatePage's signature, so UpdatePage can be wrapped in it.
		/// </summary>
		public delegate void dlUpdatePage(string defaultPassword);

		private void InitializeComponent()
		{
			this.groupBoxPassword = new System.Windows.Forms.GroupBox();
			this.editPassword = new System.Windows.Forms.TextBox();
			this.groupBoxPassword.SuspendLayout();
			this.SuspendLayout();
			// 
			// editPassword
			// 
			this.editPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.editPassword.Location = new System.Drawing.Point(16, 24);
			this.editPassword.Name = "editPassword";
			this.editPassword.PasswordChar = '*';
			this.editPassword.Size = new System.Drawing.Size(232, 22);
			this.editPassword.TabIndex = 1;
			this.editPassword.Text = "";
			// 
			// groupBoxPassword
			// 
			this.groupBoxPassword.Controls.Add(this.editPassword);
			this.groupBoxPassword.Location = new System.Drawing.Point(112, 136);
			this.groupBoxPassword.Name = "groupBoxPassword";
			this.groupBoxPassword.Size = new System.Drawing.Size(264, 72);
			this.groupBoxPassword.TabIndex = 2;
			this.groupBoxPassword.TabStop = false;
			this.groupBoxPassword.Text = Common.ResourceManager.GetString("WizardAcquisition.PasswordPage.groupBoxPassword.Text");
			// 
			// PasswordPage
			// 
			this.Controls.Add(this.groupBoxPassword);
			this.Name = "PasswordPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.groupBoxPassword, 0);
			this.groupBoxPassword.ResumeLayout(false);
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
			// Kept so that Next goes back to the page the request came from.
			previousPage = PrevPage;

			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Cancel, true);
			// Unlike the help page, there is no Back choice to report to the session.
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Back, false);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, true);

			base.OnEnterPage (e, PrevPage);
			editPassword.Focus();
		}

		public override void OnNext(EventArgs args, ref int pageNext)
		{
			WizardForm myWizard = this.Wizard.Parent as WizardForm;
			// Signalled before the page changes, so the session takes the password as it stands at
			// this moment.
			myWizard.Resume.Set();
			pageNext = this.previousPage;
		}

		/// <summary>
		/// Shows the password the device offers, or an empty field when it offers none.
		/// </summary>
		public void UpdatePage(string defaultPassword)
		{
			editPassword.Text = defaultPassword == null ? String.Empty : defaultPassword;
		}
	}
}

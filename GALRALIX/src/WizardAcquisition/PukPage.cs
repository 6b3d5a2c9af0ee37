/*
 * Asks for a PUK in one masked text box on a wizard page. OnEnterPage records the page it came
 * from and empties the box. OnNext takes whatever was typed, signals Resume on the owning
 * WizardForm and sends the wizard back to that recorded page. UpdatePage rewrites the description
 * label, and GetPuk returns the raw text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Summary description for PukPage.
	/// </summary>
	public class PukPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.Label labelPukDesc;
		private System.Windows.Forms.Label labelEnterPuk;
		private System.Windows.Forms.TextBox editPuk;
		private System.ComponentModel.Container components = null;
		private int previousPage = 0;

		public string GetPuk
		{
			get
			{
				return editPuk.Text;
			}
		}

		public PukPage()
		{
			InitializeComponent();

			// Load page attributes from Resource manager
			this.Icon     = Common.ResourceManager.GetImage ("icon.bmp", Common.Service);
			this.Title    = Common.ResourceManager.GetString("WizardAcquisition.PukPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.PukPage.Subtitle");
		}
		
		public delegate void dlUpdatePage( string textInf );

				
		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.labelPukDesc = new System.Windows.Forms.Label();
			this.editPuk = new System.Windows.Forms.TextBox();
			this.labelEnterPuk = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelPukDesc
			// 
			this.labelPukDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelPukDesc.Location = new System.Drawing.Point(24, 88);
			this.labelPukDesc.Name = "labelPukDesc";
			this.labelPukDesc.Size = new System.Drawing.Size(440, 120);
			this.labelPukDesc.TabIndex = 0;
			this.labelPukDesc.Text = Common.ResourceManager.GetString("WizardAcquisition.PukPage.labelPukDesc.Text");
			// 
			// editPuk
			// 
			this.editPuk.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.editPuk.Location = new System.Drawing.Point(144, 216);
			this.editPuk.Name = "editPuk";
			this.editPuk.PasswordChar = '*';
			this.editPuk.Size = new System.Drawing.Size(184, 22);
			this.editPuk.TabIndex = 1;
			this.editPuk.Text = "";
			// 
			// labelEnterPuk
			// 
			this.labelEnterPuk.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.labelEnterPuk.Location = new System.Drawing.Point(24, 216);
			this.labelEnterPuk.Name = "labelEnterPuk";
			this.labelEnterPuk.Size = new System.Drawing.Size(112, 23);
			this.labelEnterPuk.TabIndex = 2;
			this.labelEnterPuk.Text = Common.ResourceManager.GetString("WizardAcquisition.PukPage.labelEnterPuk.Text");
			// 
			// PukPage
			// 
			this.Controls.Add(this.labelEnterPuk);
			this.Controls.Add(this.editPuk);
			this.Controls.Add(this.labelPukDesc);
			this.Name = "PukPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelPukDesc, 0);
			this.Controls.SetChildIndex(this.editPuk, 0);
			this.Controls.SetChildIndex(this.labelEnterPuk, 0);
			this.ResumeLayout(false);

		}

		#endregion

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
			previousPage = PrevPage;

			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Cancel, true);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Back, false);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, true);

			// Clear previous texs
			editPuk.Clear();

			base.OnEnterPage (e, PrevPage);
		}

		/// <summary>
		/// Next always succeeds here, and the text is taken exactly as entered.
		/// </summary>
		public override void OnNext(EventArgs args, ref int pageNext)
		{
			WizardForm myWizard = this.Wizard.Parent as WizardForm;
			myWizard.Resume.Set();
			pageNext = this.previousPage;
		}

		public void UpdatePage( string textInf )
		{
			// The label is rebuilt from the resource text on each call, so earlier textInf values
			// do not pile up.
			labelPukDesc.Text = Common.ResourceManager.GetString("WizardAcquisition.PukPage.Inf");
			labelPukDesc.Text += textInf;
		}
	}
}

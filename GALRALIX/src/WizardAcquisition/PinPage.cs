/*
 * Collects a PIN and a PUK in two masked text boxes on a wizard page. Each box has a Validating
 * handler that checks length and digits and records any problem in one shared ErrorProvider.
 * OnNext reads those recorded errors to decide whether to signal Resume on the owning WizardForm
 * and return to the page that opened this one. UpdatePage sets the group captions with the tries
 * text and chooses which box is editable, while OnEnterPage empties both boxes each time the page
 * is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Summary description for PinPage.
	/// </summary>
	public class PinPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.TextBox editPin;
		/// <summary>
		/// Lower length bound for both boxes; PukLength is the upper bound for both, so each box
		/// accepts 4 to 8 characters.
		/// </summary>
		private const int PinLength = 4;
		private System.Windows.Forms.TextBox editPuk;
		private const int PukLength = 8;
		private System.Windows.Forms.GroupBox groupBoxPinCode;
		private System.Windows.Forms.GroupBox groupBoxPukCode;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Page number received in OnEnterPage; OnNext sends the wizard back to it once the input
		/// is accepted.
		/// </summary>
		private int previousPage = 0;

		public string GetPin
		{
			get
			{
				return editPin.Text;
			}
		}

		public string GetPuk
		{
			get
			{
				return editPuk.Text;
			}
		}

		public PinPage()
		{
			InitializeComponent();

			// Load page attributes from Resource manager
			this.Icon     = Common.ResourceManager.GetImage ("icon.bmp", Common.Service);
			this.Title    = Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.Subtitle");
		}

		/// <summary>
		/// The signature matches UpdatePage, so a delegate of this type can wrap that method.
		/// </summary>
		public delegate void dlUpdatePage(string textInf, PageCodes code);
		private System.Windows.Forms.ErrorProvider errorProviderPinPuk;

		private void InitializeComponent()
		{
			this.editPin = new System.Windows.Forms.TextBox();
			this.groupBoxPinCode = new System.Windows.Forms.GroupBox();
			this.groupBoxPukCode = new System.Windows.Forms.GroupBox();
			this.editPuk = new System.Windows.Forms.TextBox();
			this.errorProviderPinPuk = new System.Windows.Forms.ErrorProvider();
			this.groupBoxPinCode.SuspendLayout();
			this.groupBoxPukCode.SuspendLayout();
			this.SuspendLayout();
			// 
			// editPin
			// 
			this.editPin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.editPin.Location = new System.Drawing.Point(16, 24);
			this.editPin.MaxLength = 8;
			this.editPin.Name = "editPin";
			this.editPin.PasswordChar = '*';
			this.editPin.Size = new System.Drawing.Size(136, 22);
			this.editPin.TabIndex = 1;
			this.editPin.Text = "";
			this.editPin.Validating += new System.ComponentModel.CancelEventHandler(this.editPin_Validating);
			// 
			// groupBoxPinCode
			// 
			this.groupBoxPinCode.Controls.Add(this.editPin);
			this.groupBoxPinCode.Location = new System.Drawing.Point(160, 88);
			this.groupBoxPinCode.Name = "groupBoxPinCode";
			this.groupBoxPinCode.Size = new System.Drawing.Size(168, 72);
			this.groupBoxPinCode.TabIndex = 3;
			this.groupBoxPinCode.TabStop = false;
			this.groupBoxPinCode.Text = "PIN Code";
			// 
			// groupBoxPukCode
			// 
			this.groupBoxPukCode.Controls.Add(this.editPuk);
			this.groupBoxPukCode.Location = new System.Drawing.Point(160, 192);
			this.groupBoxPukCode.Name = "groupBoxPukCode";
			this.groupBoxPukCode.Size = new System.Drawing.Size(168, 72);
			this.groupBoxPukCode.TabIndex = 4;
			this.groupBoxPukCode.TabStop = false;
			this.groupBoxPukCode.Text = "PUK Code";
			// 
			// editPuk
			// 
			this.editPuk.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.editPuk.Location = new System.Drawing.Point(16, 24);
			this.editPuk.MaxLength = 8;
			this.editPuk.Name = "editPuk";
			this.editPuk.PasswordChar = '*';
			this.editPuk.Size = new System.Drawing.Size(136, 22);
			this.editPuk.TabIndex = 2;
			this.editPuk.Text = "";
			this.editPuk.Validating += new System.ComponentModel.CancelEventHandler(this.editPuk_Validating);
			// 
			// errorProviderPinPuk
			// 
			this.errorProviderPinPuk.ContainerControl = this;
			// 
			// PinPage
			// 
			this.Controls.Add(this.groupBoxPukCode);
			this.Controls.Add(this.groupBoxPinCode);
			this.Name = "PinPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.groupBoxPinCode, 0);
			this.Controls.SetChildIndex(this.groupBoxPukCode, 0);
			this.groupBoxPinCode.ResumeLayout(false);
			this.groupBoxPukCode.ResumeLayout(false);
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

		private void editPin_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			string pinText = editPin.Text;
			int pinTextLength = pinText.Length;

			// Same rule as editPuk_Validating: the length must lie between PinLength and PukLength
			// inclusive, so "12345" passes and "123" fails. Then every character must be a digit,
			// and the first non-digit stops the loop.
			if( pinTextLength >= PinLength && pinTextLength <= PukLength )
			{
				for( int i=0; i < pinTextLength; ++i )
				{
					if( !Char.IsDigit( pinText, i ) )
					{
						errorProviderPinPuk.SetError( editPin, Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.ErrorFormat") );
						e.Cancel = true;
						break;
					}
				}
			}
			else
			{
				errorProviderPinPuk.SetError( editPin, Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.ErrorLength") );
				e.Cancel = true;
			}

			// Only a passing check clears the error text, and OnNext later tests that text.
			if( !e.Cancel )
			{
				errorProviderPinPuk.SetError( editPin, "" );
			}
		}

		private void editPuk_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			string pukText = editPuk.Text;
			int pukTextLength = pukText.Length;

			if( pukTextLength >= PinLength && pukTextLength <= PukLength )
			{
				for( int i=0; i < pukTextLength; ++i )
				{
					if( !Char.IsDigit( pukText, i ) )
					{
						errorProviderPinPuk.SetError( editPuk, Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.ErrorFormat") );
						e.Cancel = true;
						break;
					}
				}
			}
			else
			{
				errorProviderPinPuk.SetError( editPuk, Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.ErrorLength") );
				e.Cancel = true;
			}

			if( !e.Cancel )
			{
				errorProviderPinPuk.SetError( editPuk, "" );
			}
		}

		public override void OnEnterPage(EventArgs e, int PrevPage)
		{
			previousPage = PrevPage;
			
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Cancel, true);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Back, false);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, true);

			// Clear previous texs
			editPin.Clear();
			editPuk.Clear();
			
			base.OnEnterPage (e, PrevPage);
		}
		
		/// <summary>
		/// Goes on only when neither box has error text left by its Validating handler. It then
		/// signals Resume on the parent WizardForm and returns to the stored previous page.
		/// Otherwise base.OnNext runs, and the page it chose is replaced with -2.
		/// </summary>
		public override void OnNext(EventArgs args, ref int pageNext)
		{
			// Validate data
			if( String.Empty == errorProviderPinPuk.GetError( editPin ) && String.Empty == errorProviderPinPuk.GetError( editPuk ) )			
			{
				// Input data correct. Set pin/Puk and back to progress page.
				WizardForm myWizard = this.Wizard.Parent as WizardForm;
				myWizard.Resume.Set();
				pageNext = this.previousPage;
			}
			else
			{
				base.OnNext (args, ref pageNext);
				pageNext = -2;
			}
		}

		public void UpdatePage( string textInf, PageCodes code )
		{
			// Drops the final character of textInf, so "3;" becomes "3". An empty textInf makes
			// Substring throw ArgumentOutOfRangeException.
			string parsedText = textInf.Substring( 0, textInf.Length - 1);
			string withIndex = Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.Tries");
				
			switch( code ) 
			{
				case PageCodes.Pin:
					// get pin and set
					groupBoxPinCode.Text = Common.ResourceManager.GetString("WizardAcquisition.Pin.Inf") + " ( " + parsedText + " " + withIndex + " ): ";					
					// PIN request: only the PIN box is editable, and the PUK caption loses any
					// tries text.
					editPin.Enabled=true;
					editPuk.Enabled=false;
					groupBoxPukCode.Text = Common.ResourceManager.GetString("WizardAcquisition.Puk.Inf");
					break;

				case PageCodes.Puk:
					// get puk and so on
					groupBoxPukCode.Text = Common.ResourceManager.GetString("WizardAcquisition.Puk.Inf") + " ( " + parsedText + " " + withIndex + " ): ";
					// PUK request: both boxes are editable, and the PIN caption is reset to its
					// plain text.
					editPin.Enabled=true;
					editPuk.Enabled=true;
					groupBoxPinCode.Text = Common.ResourceManager.GetString("WizardAcquisition.Pin.Inf");
					break;

				default:
					// Any code other than Pin or Puk is rejected.
					throw new Exception("Wrong PageCode got in PIN/PUK update page");
			}
		}
	}
}

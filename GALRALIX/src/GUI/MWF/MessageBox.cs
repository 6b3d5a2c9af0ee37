/*
 * Shows a modal message box through Windows Forms for callers that use the program's own button,
 * icon and result types. The shorter overloads fill in defaults and funnel into the five-argument
 * one. That one maps each argument to its Windows Forms value, shows the box, and maps the clicked
 * result back.
 */
using GALRALIX.GUI.Common;
using GALRALIX.GUI.Interfaces;
using MWFT=GALRALIX.GUI.MWF.Translate;

namespace GALRALIX.GUI.MWF {
	public class MessageBox : GALRALIX.GUI.Interfaces.IMessageBox {
		#region Constructors
		public MessageBox() {
		}
		#endregion

        #region Memebers of GALRALIX.GUI.Interfaces.IMessageBox
        /// <summary>
        /// The defaults are an OK button, then the Information icon and the first button as
        /// default, supplied by the next overloads.
        /// </summary>
        public DialogResult Show(string message, string caption) {
			return Show(message, caption, MessageBoxButtons.OK);
		}

		public DialogResult Show(string message, string caption, 
			MessageBoxButtons mbb) {
			
			return Show(message, caption, mbb,
				MessageBoxIcon.Information,
				MessageBoxDefaultButton.Button1);
		}

		public DialogResult Show(string message, string caption, 
			MessageBoxButtons mbb, MessageBoxIcon mbi) {
			
			return Show(message, caption, mbb, mbi,
				MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// This blocks until the user closes the box. The Translate mappers decide how each common
		/// value corresponds to a Windows Forms value.
		/// </summary>
		public DialogResult Show(string message, string caption, 
			MessageBoxButtons mbb, MessageBoxIcon mbi, MessageBoxDefaultButton defButton) {
			
			System.Windows.Forms.MessageBoxButtons	formButtons = MWFT.MessageBoxButtons.FromCommon(mbb);
			System.Windows.Forms.MessageBoxIcon	formIcon    = MWFT.MessageBoxIcons.FromCommon(mbi);
			System.Windows.Forms.MessageBoxDefaultButton formDefButton = MWFT.MessageBoxDefaultButton.FromCommon(defButton);
			
			System.Windows.Forms.DialogResult	formRes = System.Windows.Forms.MessageBox.Show(message, caption, formButtons, formIcon, formDefButton);
			
			return MWFT.DialogResult.ToCommon(formRes);
		}
        #endregion
    }
}

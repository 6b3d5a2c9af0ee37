using wx;

using GALRALIX.GUI.Common;
using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.WXNET.Translate;

namespace GALRALIX.GUI.WXNET
{
	/// <summary>
	/// Wrapper for wx.NET MessageDialog
	/// </summary>
	public class MessageBox : IMessageBox
	{
        #region Fields
        wx.Window parent = null;
        #endregion

        #region Constructors
        //=============================
        public MessageBox(wx.Window parent)
		{
            this.parent = parent;
        }
        #endregion

        #region WinFormS compatible interface
        //=============================
        /// <summary>
		/// Similar to WinForms MessageDialog.Show();
		/// </summary>
		/// <param name="message"></param>
		/// <param name="caption"></param>
		/// <returns></returns>
		public GALRALIX.GUI.Common.DialogResult Show(string message, string caption)
		{
			// Defaults to an OK button, then an Information icon, then the first button as
			// default, through the overloads below.
			return this.Show(message, caption, GALRALIX.GUI.Common.MessageBoxButtons.OK);
		}

		//=============================
		/// <summary>
		/// Similar to WinForms MessageDialog.Show();
		/// </summary>
		/// <param name="message"></param>
		/// <param name="caption"></param>
		/// <param name="mbb"></param>
		/// <returns></returns>
		public GALRALIX.GUI.Common.DialogResult Show(string message, string caption, 
			                                   GALRALIX.GUI.Common.MessageBoxButtons  mbb)
		{
			return this.Show(message, caption, mbb, MessageBoxIcon.Information);
		}

		//=============================
		/// <summary>
		/// Similar to WinForms MessageDialog.Show();
		/// </summary>
		/// <param name="message"></param>
		/// <param name="caption"></param>
		/// <param name="mbb"></param>
		/// <param name="mbi"></param>
		/// <returns></returns>
		public GALRALIX.GUI.Common.DialogResult Show(string message, string caption,
											   GALRALIX.GUI.Common.MessageBoxButtons mbb, MessageBoxIcon mbi)
		{
			return this.Show(message, caption, mbb, mbi,GALRALIX.GUI.Common.MessageBoxDefaultButton.Button1);
		}

		//=============================
		/// <summary>
		/// Similar to WinForms MessageDialog.Show();
		/// </summary>
		/// <param name="message"></param>
		/// <param name="caption"></param>
		/// <param name="mbb"></param>
		/// <param name="mbi"></param>
		/// <param name="mbdb"></param>
		/// <returns></returns>
		public GALRALIX.GUI.Common.DialogResult Show(string message, string caption,
								   GALRALIX.GUI.Common.MessageBoxButtons mbb, MessageBoxIcon mbi,
								   GALRALIX.GUI.Common.MessageBoxDefaultButton mbdb)
		{
			// The common enum values are turned into wx style flags, which are ORed into one style
			// word.
			long wxbutton = Translate.MessageBoxButtons.FromCommon(mbb);
			long wxicon = MessageBoxIcons.FromCommon(mbi);
			long wxdefault = Translate.MessageBoxDefaultButton.FromCommon(mbdb);

			MessageDialog wxmb = new MessageDialog(this.parent, message, caption, wxbutton | wxicon | wxdefault);
			
			// The wx return code from ShowModal is mapped back to the common DialogResult.
			return Translate.DialogResult.ToCommon(wxmb.ShowModal());
		}
        #endregion
	}
}

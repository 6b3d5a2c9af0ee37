/*
 * Maps a Windows Forms dialog result to the program's own DialogResult. Only OK, Cancel, Yes and
 * No have a counterpart, and any other value, such as Abort, Retry, Ignore or None, throws
 * TranslateException.
 */
using GALRALIX.GUI.Common;

namespace GALRALIX.GUI.MWF.Translate
{
	public class DialogResult
	{
		public static GALRALIX.GUI.Common.DialogResult ToCommon(System.Windows.Forms.DialogResult dr)
		{
			switch (dr)
			{
				case (System.Windows.Forms.DialogResult.OK) : 
					return GALRALIX.GUI.Common.DialogResult.OK;
					
				case (System.Windows.Forms.DialogResult.Cancel) :
					return GALRALIX.GUI.Common.DialogResult.Cancel;

				case (System.Windows.Forms.DialogResult.Yes) : 
					return GALRALIX.GUI.Common.DialogResult.Yes;

				case (System.Windows.Forms.DialogResult.No) :
					return GALRALIX.GUI.Common.DialogResult.No;

				default :
					throw new GALRALIX.GUI.Exceptions.TranslateException();
			}
		}
	}
}

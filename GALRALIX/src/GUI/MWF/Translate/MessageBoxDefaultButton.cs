/*
 * Converts the program's default-button choice to the Windows Forms value used by message boxes.
 * Only Button1 to Button3 map, and any other value, such as an undefined number cast to the enum,
 * throws TranslateException.
 */
using GALRALIX.GUI.Common;

namespace GALRALIX.GUI.MWF.Translate
{
	public class MessageBoxDefaultButton
	{
		public static System.Windows.Forms.MessageBoxDefaultButton FromCommon(GALRALIX.GUI.Common.MessageBoxDefaultButton defButton)
		{
			switch (defButton)
			{
				case (GALRALIX.GUI.Common.MessageBoxDefaultButton.Button1) : 
					return System.Windows.Forms.MessageBoxDefaultButton.Button1;
					
				case (GALRALIX.GUI.Common.MessageBoxDefaultButton.Button2) :
					return System.Windows.Forms.MessageBoxDefaultButton.Button2;

				case (GALRALIX.GUI.Common.MessageBoxDefaultButton.Button3) :
					return System.Windows.Forms.MessageBoxDefaultButton.Button3;

				default :
					throw new GALRALIX.GUI.Exceptions.TranslateException();
			}
		}

	}
}

/*
 * Turns the program's message box icon into a Windows Forms MessageBoxIcon. Error, Warning,
 * Information and Question map by name, and any other value throws TranslateException instead of
 * falling back to no icon.
 */
using GALRALIX.GUI.Common;

namespace GALRALIX.GUI.MWF.Translate
{
	public class MessageBoxIcons
	{
		public static System.Windows.Forms.MessageBoxIcon FromCommon(GALRALIX.GUI.Common.MessageBoxIcon mbi)
		{
			switch (mbi)
			{
				case (GALRALIX.GUI.Common.MessageBoxIcon.Error) :
					return System.Windows.Forms.MessageBoxIcon.Error;

				case (GALRALIX.GUI.Common.MessageBoxIcon.Warning) :
					return System.Windows.Forms.MessageBoxIcon.Warning;

				case (GALRALIX.GUI.Common.MessageBoxIcon.Information) :
					return System.Windows.Forms.MessageBoxIcon.Information;

				case (GALRALIX.GUI.Common.MessageBoxIcon.Question) :
					return System.Windows.Forms.MessageBoxIcon.Question;

				default :
					throw new GALRALIX.GUI.Exceptions.TranslateException();
			}
		}
	}
}

/*
 * Converts the common default-button choice to a MessageBoxWX flag: Button1 makes Yes the default
 * and Button2 makes No the default. Any other value throws TranslateException.
 */
using GALRALIX.GUI.Exceptions;

namespace GALRALIX.GUI.WXNET.Translate
{
	/// <summary>
	/// Summary description for MessageBoxDefaultButton.
	/// </summary>
    public class MessageBoxDefaultButton
    {
        public static long FromCommon(GALRALIX.GUI.Common.MessageBoxDefaultButton defButton)
        {
            switch (defButton)
            {
                case GALRALIX.GUI.Common.MessageBoxDefaultButton.Button1:
                    return MessageBoxWX.wxYES_DEFAULT;
                case GALRALIX.GUI.Common.MessageBoxDefaultButton.Button2:
                    return MessageBoxWX.wxNO_DEFAULT;
                default:
                    throw new TranslateException();
            }

        }


    }
}

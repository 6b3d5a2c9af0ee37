using GALRALIX.GUI.Exceptions;

namespace GALRALIX.GUI.WXNET.Translate
{
	/// <summary>
	/// Summary description for MessageBoxButtons.
	/// </summary>
    public class MessageBoxButtons
    {

        public static long FromCommon(GALRALIX.GUI.Common.MessageBoxButtons mbb)
        {
            switch (mbb)
            {
                // wx has no separate yes-no-cancel flag, so YesNoCancel adds the Cancel button to
                // YES_NO.
                case GALRALIX.GUI.Common.MessageBoxButtons.YesNoCancel:
                    return MessageBoxWX.wxYES_NO | MessageBoxWX.wxCANCEL;
                case GALRALIX.GUI.Common.MessageBoxButtons.YesNo:
                    return MessageBoxWX.wxYES_NO;
                case GALRALIX.GUI.Common.MessageBoxButtons.OK:
                    return MessageBoxWX.wxOK;
                default:
                    throw new TranslateException();
            }

        }
       

    }
}

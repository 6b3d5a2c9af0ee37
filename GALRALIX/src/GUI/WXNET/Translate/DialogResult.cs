/*
 * Maps a wx modal return code to the common DialogResult; OK, Cancel, Yes and No are the only
 * codes handled, and any other code throws TranslateException.
 */
using GALRALIX.GUI.Exceptions;
using GALRALIX.GUI.WXNET.Search;

namespace GALRALIX.GUI.WXNET.Translate
{
	/// <summary>
	/// Summary description for DialogResult.
	/// </summary> 
	public class DialogResult
	{

        public static GALRALIX.GUI.Common.DialogResult ToCommon(int dr)
		{
			switch (dr)
			{	
                case 5100://wxID_OK:
                    return GALRALIX.GUI.Common.DialogResult.OK;
                case 5101://wxID_CANCEL:
					return GALRALIX.GUI.Common.DialogResult.Cancel;
                case 5103://wxID_YES:
					return GALRALIX.GUI.Common.DialogResult.Yes;
                case 5104://wxID_NO:
					return GALRALIX.GUI.Common.DialogResult.No;
                default:
                    throw new TranslateException();
			}

		}

	}   
	
}

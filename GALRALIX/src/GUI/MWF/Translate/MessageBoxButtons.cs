/*
 * Converts button sets between Windows Forms and the program's own MessageBoxButtons in both
 * directions. Both switches cover the same three sets, OK, YesNo and YesNoCancel, so a round trip
 * gives back the starting value. OKCancel, AbortRetryIgnore and RetryCancel throw
 * TranslateException.
 */
using GALRALIX.GUI.Common;

namespace GALRALIX.GUI.MWF.Translate
{
	public class MessageBoxButtons
	{
		public static GALRALIX.GUI.Common.MessageBoxButtons ToCommon(System.Windows.Forms.MessageBoxButtons mbb)
		{
			switch (mbb)
			{
				case (System.Windows.Forms.MessageBoxButtons.YesNoCancel) : 
					return GALRALIX.GUI.Common.MessageBoxButtons.YesNoCancel;
					
				case (System.Windows.Forms.MessageBoxButtons.OK) :
					return GALRALIX.GUI.Common.MessageBoxButtons.OK;

				case (System.Windows.Forms.MessageBoxButtons.YesNo) :
					return GALRALIX.GUI.Common.MessageBoxButtons.YesNo;

				default :
					throw new GALRALIX.GUI.Exceptions.TranslateException();
			}
		}
		
		/// <summary>
		/// A new set must be added here and in ToCommon together, or one direction throws.
		/// </summary>
		public static System.Windows.Forms.MessageBoxButtons FromCommon(GALRALIX.GUI.Common.MessageBoxButtons mbb)
		{
			switch (mbb)
			{
				case (GALRALIX.GUI.Common.MessageBoxButtons.YesNoCancel) : 
					return System.Windows.Forms.MessageBoxButtons.YesNoCancel;
					
				case (GALRALIX.GUI.Common.MessageBoxButtons.OK) :
					return System.Windows.Forms.MessageBoxButtons.OK;

				case (GALRALIX.GUI.Common.MessageBoxButtons.YesNo) :
					return System.Windows.Forms.MessageBoxButtons.YesNo;

				default :
					throw new GALRALIX.GUI.Exceptions.TranslateException();
			}
		}
	}
}

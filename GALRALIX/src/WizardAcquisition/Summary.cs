/*
 * Holds the acquisition wizard's results as public fields: strings start null, LimitedUsesLeft
 * starts at -1 and ContinueAcquisition starts false.
 */
using System.Collections;

namespace GALRALIX.WizardAcquisition
{
	public class Summary
	{
		public string			AutonamePath = null;
		public ArrayList		Entities = new ArrayList();

		public string			Manufacturer = null;
		public string			Device = null;
		public string			Connection = null;

		public int				LimitedUsesLeft = -1;
		public bool				ContinueAcquisition = false;
	}
}

using System;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// What the acquisition keeps with a device node, in its "[internal]DeviceProperty" property,
	/// to continue the acquisition later: whether the device's plug-in can continue it.
	/// </summary>
	[Serializable]
	public class DeviceProperty
	{
		private bool continueAcquisition;

		public bool ContinueAcquisition
		{
			get { return continueAcquisition; }
		}

		public DeviceProperty(bool continueAcquisition)
		{
			this.continueAcquisition = continueAcquisition;
		}
	}
}

/*
 * Fills an about dialog, built by the GUI factory, with the hardware ID, the license text or
 * "Undefined", and the running assembly's version, then shows it on demand. License is a plain
 * holder of five string fields that start empty.
 */
using System;
using System.Reflection;

using GALRALIX.GUI.Interfaces;

using GALRALIX.Device;
using GALRALIX.Device.Api;

namespace GALRALIX.Logic
{
	public class AboutForm
	{
		private IAboutForm aboutForm = null;

		public AboutForm()
		{
			// All values are read here, so the dialog shows the state at construction, not at
			// Show.
			aboutForm = Manager.GUIFactory.CreateAboutForm();

			// for work with lower level api
			aboutForm.HardwareID = NLib.HardwareId();

			// for work with higher level api
			if (Common.DeviceManager.apiMain != null)
				aboutForm.License = Common.DeviceManager.apiMain.Registration.LicenseInfo;
			else
				aboutForm.License = "Undefined";

			aboutForm.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
		}


		public void Show()
		{
			aboutForm.Show();
		}
	}


	public class  License 
	{
		public string HardwareId = "";
		public string RegistrationInfo = "";
		public string User = "" ;
		public string Organisation = "";
		public string Custom = "";

		public License()
		{
		}
	}
}

/*
 * About-window contract; Version is set-only, while License and HardwareID are read-write.
 */
using System;

namespace GALRALIX.GUI.Interfaces
{
	public interface IAboutForm
	{		
		string License { get; set; }

		Version Version { set; }

		string HardwareID { get; set; }

		void Show();
	}
}

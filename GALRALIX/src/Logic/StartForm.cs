/*
 * After the main form is done, shows the start dialog only for the StartAPI service, and runs New
 * or Open on the shared file commands according to the user's choice. Any other outcome does
 * nothing.
 */
using System;
using GALRALIX.GUI.Common;
using GALRALIX.GUI.Interfaces;
using GALRALIX.Device;

namespace GALRALIX.Logic
{
	public class StartForm
	{
		private IStartForm startForm = null;

		public StartForm()
		{
			Common.Manager.MainFormDone += new EventHandler(Manager_MainFormDone);
		}

		private void Manager_MainFormDone(object sender, EventArgs e)
		{
			// The form is created for every service but shown only for StartAPI.
			startForm = Manager.GUIFactory.CreateStartForm();

			if (Common.Service == ServiceEnum.StartAPI)
			{
				if (startForm.ShowDialog() == DialogResult.OK)
				{
					switch (startForm.Selection) 
					{
						case StartFormSelection.New:
							Common.MainLogic.FileCommands.New();
							break;
						case StartFormSelection.Open:
							Common.MainLogic.FileCommands.Open();
							break;
						default:
							System.Diagnostics.Trace.Assert(true);
							break;
					}
				}
			}
		}
	}
}

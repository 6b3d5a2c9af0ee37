/*
 * Runs startup when the main form loads. A splash form is shown, then the device manager is
 * initialized from the plugin path with the assembly version, while its Initializing events add
 * each plugin to the options and show its name. The two event handlers are hooked just before
 * Initialize and removed in Initialized, which also closes the splash. A nonzero result or an
 * InitException shows a message for a second and closes the splash.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;

using GALRALIX.GUI.Interfaces;
using GALRALIX.Device;

namespace GALRALIX.Logic
{
	public class LoaderInit
	{
		#region Variables
	
		private ISplashForm splashForm = null;

		#endregion
		
		#region Constructor
		public LoaderInit()
		{
			Common.Manager.MainFormLoad += new GALRALIX.Manager.MainFormLoadHandler(Manager_MainFormLoad);
		}		
		#endregion

		private void HookToDeviceManager()
		{
			Common.DeviceManager.Initializing += new DeviceManager.InitializingEventHandler(DeviceManagerInitializing);
			Common.DeviceManager.Initialized += new DeviceManager.InitializedEventHandler(DeviceManagerInitialized);
		}
		private void UnhookFromDeviceManager()
		{
			Common.DeviceManager.Initializing -= new DeviceManager.InitializingEventHandler(DeviceManagerInitializing);
			Common.DeviceManager.Initialized -= new DeviceManager.InitializedEventHandler(DeviceManagerInitialized);
		}
		#region Event Handlers

		private void Manager_MainFormLoad()
		{	
			splashForm = Manager.GUIFactory.CreateSplashForm();
			splashForm.ShowDialog();

			splashForm.SetText(Common.ResourceManager.GetString("PDAConstructor.ctor.LoadConfig"));
			splashForm.Update();
			try
			{

				Thread.Sleep(100);
			}
			catch (Exception)
			{
				splashForm.SetText(Common.ResourceManager.GetString("PDAConstructor.ctor.LoadConfig.Failed"));
				splashForm.Update();
				Thread.Sleep(1000);
			}

			splashForm.SetText(Common.ResourceManager.GetString("PDAConstructor.ctor.InitPlugins"));

			System.Version version = Assembly.GetExecutingAssembly().GetName().Version;

			splashForm.Update();

			HookToDeviceManager();
			try
			{
				// The StartAPI service initializes plugins as the PDA service.
				ServiceEnum service = (Common.Service == ServiceEnum.StartAPI) 
					? ServiceEnum.PDA 
					: Common.Service;

				// A nonzero result shows the plugins-folder-empty message.
				if (Common.DeviceManager.Initialize(
					Common.Options.Plugins.Path, 
					service, 
					version.Major, 
					version.Minor, 
					version.Build, 
					version.Revision) != 0)
				{
					splashForm.SetText(Common.ResourceManager.GetString("PDAConstructor.ctor.PluginsFolderEmpty"));
					splashForm.Update();
					Thread.Sleep(1000);
					splashForm.Close();
				}
			}
			catch (GALRALIX.Device.Api.InitException ex)
			{
				// The manager is told of the failure before the message is shown.
				Common.Manager.OnLoaderInitFail();
				splashForm.SetText(ex.Message);
				splashForm.Update();
				Thread.Sleep(1000);
				splashForm.Close();
			}
			
		}

		private void DeviceManagerInitializing(
			DeviceManager sender, 
			Ui name, 
			Ui info, 
			Status status)
		{
			System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();

			// The last byte of each buffer is left out before the ASCII decode.
			string tempName = encoding.GetString(name.Data.Data, 0, name.Data.Data.Length - 1);
			string tempInfo = encoding.GetString(info.Data.Data, 0, info.Data.Data.Length - 1);

			// When the name is an existing file path, only the file name is kept.
			if (File.Exists(tempName)) 
			{
				FileInfo fileInfo = new FileInfo(tempName);
				tempName = fileInfo.Name;
			}

			Common.Options.Plugins.PluginItems.Add(new OptionsComponents.Plugin(tempName, tempInfo, status));

			splashForm.SetText(Common.ResourceManager.GetString("PDAConstructor.ctor.ReadingPlugins") + tempName);

			// The PDA service pauses one second per plugin; other services pause 100 ms.
			if (Common.Service == ServiceEnum.PDA)
			{
				Thread.Sleep(1000);
			} 
			else 
			{
				Thread.Sleep(100);
			}
		}


		private void DeviceManagerInitialized(DeviceManager sender)
		{
			splashForm.SetText(Common.ResourceManager.GetString("PDAConstructor.ctor.ReadingPluginsDone"));
			Thread.Sleep(500);
			// The handlers are removed before the splash closes, and the field is then cleared.
			UnhookFromDeviceManager();
			splashForm.Close();
			splashForm = null;
		}

		#endregion

		private void SetSplashText(string text)
		{
	
		}
		
	}
}

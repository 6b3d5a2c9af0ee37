/*
 * Starts the application: it creates the main GUI app and uses a named system-wide mutex to stop a
 * second instance unless the service is SAFE. It then runs the app and reports any exception that
 * escapes.
 */
using System;
using GALRALIX.Logic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;

namespace GALRALIX
{
	/// <summary>
	/// Separate class EntryPoint is the point of software code execution. Execution is performed only on earlier gained mutex or in
	/// internal mode.
	/// </summary>
	public class EntryPoint
	{

		public EntryPoint()
		{
		}

		[STAThread]
		static void Main()
		{
            Guid appGuid = new Guid("65F84CCE-638D-4D53-B01A-2C89A3340C8F"); 

            Mutex m = new Mutex(false, appGuid.ToString());

            GUI.Interfaces.IMainApp ma = Manager.GUIFactory.CreateMainApp();
            
            // Waits at most 1 ms; owned is false when another process already holds the mutex.
            bool owned = m.WaitOne(1,true);
            if (!owned && Common.Service!=ServiceEnum.SAFE)
			{
				Manager.GUIFactory.MessageBox.Show(Common.ResourceManager.GetString("MainForm.Main.MessageBox.Text"),Common.ResourceManager.GetString("Application.Name.Full"));
                ma.Exit();
				return;
			}

			try
			{
				CommandLine.SetLog();
				ma.Run();
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message+"\n"+e.StackTrace);
                Manager.GUIFactory.MessageBox.Show(e.Message+"\n"+e.StackTrace, Common.ResourceManager.GetString("Application.Name.Full"));
            }
            // Releases only an owned mutex, because ReleaseMutex on an unowned one throws; this
            // still runs after a caught exception.
            if (owned)
                m.ReleaseMutex();
        }
	}
}

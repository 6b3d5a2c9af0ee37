/*
 * Handles command-line options. SetLog turns on file tracing when /L or -L appears, and once the
 * main form is done the first argument ending in the current service's extension is opened.
 */
using System;
using System.Diagnostics;

namespace GALRALIX.Logic
{
	public class CommandLine
	{
		private const string log_name = "p2ds_gui.log";

		public CommandLine()
		{
			Common.Manager.MainFormDone += new EventHandler(Manager_MainFormDone);
		}

		public static bool SetLog()
		{
			string commandLine = Environment.CommandLine.ToUpper(); 
			// The match ignores case through ToUpper and needs a leading space, so any later
			// argument that starts with /L or -L, such as " /LOG", also turns logging on.
			bool flag = commandLine.IndexOf(" /L") != -1 || commandLine.IndexOf(" -L") != -1;
			
			if ( flag )
			{ 	
				Trace.Listeners.Add(new TextWriterTraceListener(log_name));	
				Trace.WriteLine("Application started in " + DateTime.Now.ToString());
				Trace.AutoFlush = true;
			}							

			return flag;

		}

		private void Manager_MainFormDone(object sender, EventArgs e)
		{
			string[] cmdLine = Environment.GetCommandLineArgs();
			// get command line params

			if (cmdLine.Length > 1) 
			{
				// Index 0 is the program path.
				for (int i = 1; i < cmdLine.Length; i ++) 
				{
					if (cmdLine[i].EndsWith(Common.ResourceManager.ServiceToExtension(Common.Service)))
					{
						Common.MainLogic.FileCommands.OpenFile(cmdLine[i]);
						// Only the first matching argument is opened.
						break;
					}
				}
			}

		}
	}
}

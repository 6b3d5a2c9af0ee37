using System;
using GALRALIX.GUI.Interfaces;
using DS.Common;
using wx;

namespace GALRALIX.GUI.WXNET
{
	/// <summary>
	/// MainApp class
	/// </summary>
	public class MainApp : wx.App,IMainApp
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public MainApp() : base()
		{	
		}

		/// <summary>
		/// The main form is created hidden; it is shown later through the manager.
		/// </summary>
		public override bool OnInit()
		{
			// Create the main form, but don't show it yet...
			GUIFactory.Instance.MainForm = new MainForm();
			
			// Perform updates that need to occur after the main form is loaded
			// For example, opening server startup locations, etc.
			Manager.OnMainFormLoad();
			
			return true;
		}

		public void Run()
		{
			try
			{
				base.Run();
			}
			catch (Exception exc)
			{
				// Once the message loop fails, later messages go to the log file because dialogs
				// may no longer work.
				GUIFactory.Instance.MessageBox = new LogMessageBox();
				// Rethrowing this way resets the stack trace of the exception.
				throw exc;
			}
		}


		public void Exit()
		{
		}
	}
}

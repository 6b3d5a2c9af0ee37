/*
 * A menu item that runs the commands stored on it when clicked. StoreCommand appends each command
 * to a MacroCommand, and the Click handler registered in the constructor executes that macro.
 */
using wx;

using GALRALIX.GUI.BaseClasses;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.WXNET
{
	/// <summary>
	/// Wrapper for wx.NET Command MenuItem
	/// </summary>
	public class MenuItem : wx.MenuItem , IMenuItem, ICommandInvoker
	{
		MacroCommand macroCmd = new MacroCommand();


		//=============================
		public MenuItem()
		{
			this.Click += new EventListener(this.MenuItem_Click);
		}

		//=============================
		private void MenuItem_Click(object sender, wx.Event e)
		{
			// Execute associated command(s)
			this.macroCmd.Execute();
		}
		
		#region ICommandInvoker Members

		public void StoreCommand(ICommand cmd)
		{
			this.macroCmd.Add(cmd);
		}
		#endregion
	}
}

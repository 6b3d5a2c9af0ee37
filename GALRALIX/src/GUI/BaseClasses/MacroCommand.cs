/*
 * Groups commands so they run as one: Add appends each to a list, and Execute runs them in
 * insertion order.
 */
using System.Collections;

using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.BaseClasses
{
	public class MacroCommand : ICommand
	{
		#region Private Fields
		private ArrayList commands = new ArrayList();
		#endregion
		
		
		#region Constructors
		public MacroCommand()
		{
		}
		#endregion
		

		#region ICommand Members
		public void Execute()
		{
			// An exception from one command stops the remaining ones from running.
			foreach(ICommand command in commands)
			{
				command.Execute();
			}
		}

		#endregion
		public void Add(ICommand cmd)
		{
			commands.Add(cmd);
		}
	}
}

/*
 * A menu item that, when clicked, runs the commands stored into it through ICommandInvoker before
 * the usual Click event is raised.
 */
using System;
using System.Windows.Forms;
using GALRALIX.GUI.BaseClasses;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.MWF {
	public class MenuItem : System.Windows.Forms.MenuItem, 
		GALRALIX.GUI.Interfaces.IMenuItem, GALRALIX.GUI.Interfaces.ICommandInvoker {
		
		#region Class constructors
		public MenuItem() : base(){
		}
		#endregion

        #region Event handlers 

        /// <summary>
        /// The stored commands run before base.OnClick raises Click, so Click handlers see their
        /// effects.
        /// </summary>
        protected override void OnClick(EventArgs e) {
			macroCmd.Execute();

			base.OnClick(e);
		}
        #endregion
        #region Private members
        private MacroCommand	macroCmd = new MacroCommand();
		#endregion

        #region Members of GALRALIX.GUI.Interfaces.ICommandInvoker
        /// <summary>
        /// Each call adds cmd to the one macro that OnClick executes.
        /// </summary>
        public void StoreCommand(GALRALIX.GUI.Interfaces.ICommand cmd) {
            macroCmd.Add(cmd);
        }
        #endregion

    }
}

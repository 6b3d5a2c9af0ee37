/*
 * Exposes a Windows Forms main menu as an IMenuBar; each added IMenu must be a Windows Forms
 * MenuItem, or the cast throws.
 */
using System.Windows.Forms;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.MWF {
	public class MenuBar : MainMenu, IMenuBar {
		#region Members of GALRALIX.GUI.Interfaces.IMenu
		public void Add(GALRALIX.GUI.Interfaces.IMenu menu) {
			MenuItems.Add((System.Windows.Forms.MenuItem)menu);
		}
		
		#endregion
		#region Class constructors
		public MenuBar() {
		}
		#endregion
	}
}

/*
 * Wraps a Windows Forms menu item as an IMenu that nests submenus and items added through the
 * interfaces.
 */
using System.Windows.Forms;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.MWF {
	public class Menu : MenuItem, IMenu {
		#region Class constructors
		public Menu() : base(){
		}

		#endregion
 
		#region Members of GALRALIX.GUI.Interfaces.IMenu
		/// <summary>
		/// Both overloads cast, so the argument must derive from a Windows Forms MenuItem.
		/// </summary>
		public void Add(GALRALIX.GUI.Interfaces.IMenu menu) {
            MenuItems.Add((System.Windows.Forms.MenuItem)menu);
		}

		public void Add(GALRALIX.GUI.Interfaces.IMenuItem menuItem) {
			MenuItems.Add((System.Windows.Forms.MenuItem)menuItem);
		}
        #endregion
    }
}

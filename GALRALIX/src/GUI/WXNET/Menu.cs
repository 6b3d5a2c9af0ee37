/*
 * Exposes a wx.MenuItem through the IMenu interface, offering Add overloads for nested menus and
 * menu items.
 */
using wx;

using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.WXNET
{
	public class Menu : wx.MenuItem, IMenu
	{
		//=============================
		public Menu()
		{
		}


		//=============================
		public void Add(GALRALIX.GUI.Interfaces.IMenu menu)
		{
		}

		//=============================
		public void Add(GALRALIX.GUI.Interfaces.IMenuItem menuItem)
		{
		}
	}
}

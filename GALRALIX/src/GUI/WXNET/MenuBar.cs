/*
 * Exposes a wx.MenuBar through the IMenuBar interface, with an Add method for menus.
 */
using wx;

using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.WXNET
{
	public class MenuBar : wx.MenuBar, IMenuBar
	{
		//=============================
		public void Add(GALRALIX.GUI.Interfaces.IMenu menu)
		{
		}

	}
}

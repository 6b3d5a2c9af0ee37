/*
 * Menu contract whose Add overloads take nested menus or items, so menus can form trees.
 */
namespace GALRALIX.GUI.Interfaces
{
	public interface IMenu
	{
		void Add(IMenu menu);

		void Add(IMenuItem menuItem);
	}
}

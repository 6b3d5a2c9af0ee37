/*
 * Menu-bar contract that accepts only whole IMenu objects, not single items.
 */
namespace GALRALIX.GUI.Interfaces
{
	public interface IMenuBar
	{
		void Add(IMenu menu);
	}
}

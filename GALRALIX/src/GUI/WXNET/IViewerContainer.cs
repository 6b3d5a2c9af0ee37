/*
 * Container contract that accepts IViewer instances through Add and offers no removal.
 */
namespace GALRALIX.GUI.WXNET
{
	public interface IViewerContainer
	{
		void Add(IViewer viewer);
	}
}

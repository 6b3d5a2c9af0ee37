/*
 * Invoker contract that receives ICommand objects through StoreCommand and returns nothing.
 */
namespace GALRALIX.GUI.Interfaces
{
	public interface ICommandInvoker
	{
		void StoreCommand(ICommand cmd);
	}
}

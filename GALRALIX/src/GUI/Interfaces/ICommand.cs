/*
 * Command contract: one action run by Execute, with no arguments or result.
 */
namespace GALRALIX.GUI.Interfaces
{
	public interface ICommand
	{
		void Execute();
	}
}

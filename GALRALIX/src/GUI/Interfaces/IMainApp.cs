/*
 * Application lifetime contract with parameterless Run and Exit methods and no return values.
 */
namespace GALRALIX.GUI.Interfaces
{
	public interface IMainApp
	{
		void Run();

		void Exit();
	}
}

/*
 * Main-window contract that gives code holding it only Close.
 */
namespace GALRALIX.GUI.Interfaces
{
	public interface IMainForm
	{
		void Close();
	}
}

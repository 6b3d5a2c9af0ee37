/*
 * Splash dialog extending IDialog with SetText and a parameterless Update method.
 */
namespace GALRALIX.GUI.Interfaces
{
	public interface ISplashForm : IDialog
	{
		void SetText(string text);

		void Update();
	}
}

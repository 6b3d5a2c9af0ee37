namespace GALRALIX.GUI.Interfaces
{
	/// <summary>
	/// A single menu command; IMenu and the factory hand it around without calling into it.
	/// </summary>
	public interface IMenuItem
	{
	}
}

namespace GALRALIX.DatabaseModel.Convertors
{
	/// <summary>
	/// The progress of a conversion advanced by step.
	/// </summary>
	public delegate void ProgressChangedEventHandler(int step);

	/// <summary>
	/// A conversion starts; its progress runs up to maximum.
	/// </summary>
	public delegate void ProgressInitialization(int maximum);
}

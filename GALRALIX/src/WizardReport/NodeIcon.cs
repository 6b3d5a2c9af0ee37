namespace GALRALIX.WizardReport
{
	/// <summary>
	/// Image indices of the scheme tree's nodes: the opened folder of schemes, and a scheme in it.
	/// </summary>
	public enum NodeIcon
	{
		Opened,
		SchemeClosed
	}
}

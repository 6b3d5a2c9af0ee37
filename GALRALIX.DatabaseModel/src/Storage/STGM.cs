namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// Access flags of a storage stream, with the values of the structured-storage API.
	/// </summary>
	public enum STGM : uint
	{
		READWRITE = 0x00000002,
		SHARE_EXCLUSIVE = 0x00000010
	}
}

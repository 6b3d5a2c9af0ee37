namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// Where the bytes of a binary Value are kept: Data in the case's own storage under the node's
	/// physical name, External in the node's external stream store, View in the view storage under
	/// the value's id. Inner and None are other names of Data, which Value writes and reads alike.
	/// </summary>
	public enum StorageType
	{
		Data,
		External,
		View,

		Inner = Data,
		None = Data
	}
}

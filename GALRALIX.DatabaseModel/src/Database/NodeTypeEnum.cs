namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// The kind of a node. The main tree uses the number as the index of the node's icon, so the
	/// first eighteen follow its image list: phone, phonebook, SMS, calls, calendar, binary, image,
	/// tone, Java, profile, folder, to-do, GPRS, WAP, locked and three phone icons.
	/// </summary>
	public enum NodeTypeEnum
	{
		PhoneItem,
		Contact,
		Messages,
		Call,
		Calendar,
		Binary,
		Image,
		Sounds,
		Applications,
		Services,
		Folder,
		ToDo,
		GPRS,
		WAP,
		Locked,
		NodeAcquisition,
		NodeNonAcquisition,
		Host,

		Ordinary,
		DeleteFolder,
		PDAAcquired,
		PDANotAcquired,
		Properties,
		Grid,
		Switch,
		Description,
		ImageBitmaps,
		DataGridSorter,
		ListViewSorter,
		Unknown,
		NT_UNDEFINED,
		NT_FILE_INFO,
		NT_APP_INFO,
		NT_DEVICE_INFO,

		/// <summary>
		/// The picture tables of an acquisition, shown with the image icon.
		/// </summary>
		Gallery = Image
	}
}

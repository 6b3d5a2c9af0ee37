namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// The kind of a Value. Text is 1, the type the old cell databases store as "1". Names that
	/// stand for the same kind share its value, and the first name is the one written to XML.
	/// </summary>
	public enum DataType
	{
		Number,
		Text,
		RtfText,
		MailText,
		Image,
		Sound,
		Binary,
		OLE,
		Grid,
		FolderList,
		FolderTree,
		Folder,
		Link,
		Mask,
		ByteCode,
		CryHistory,
		ImageCard,
		Management,
		ASCII,
		Asciiz,
		video,

		Integer = Number,
		String = Text,
		STRING = Text,
		Rtf = RtfText,
		RTF = RtfText,
		IMAGE = Image,
		Bitmap = Image,
		image = Image,
		sound = Sound,
		binary = Binary
	}
}

/*
 * Custom event IDs with explicit consecutive values starting at 5900.
 */
namespace GALRALIX.GUI.WXNET
{
	public enum EventIDs
	{
		AddViewer = 5900,

		ViewerTabChanged = 5901,

		MainFormShow = 5902
	}
}

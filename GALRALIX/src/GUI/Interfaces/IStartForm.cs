/*
 * Start dialog whose read-only Selection reports New or Open from StartFormSelection.
 */
using GALRALIX.GUI.Common;

namespace GALRALIX.GUI.Interfaces
{
	public interface IStartForm : IDialog
	{
		StartFormSelection Selection { get; }
	}
}

/*
 * Message-kind codes with explicit values; because None is -1, default(ParseMessageType) is Info,
 * not None.
 */
using System.Windows.Forms;

namespace RennoVia.Controls
{
	public enum ParseMessageType
	{
		None			= -1,
		Info			= 0,
		Warning         = 1,
		Error			= 2,
		Question        = 3
	}
}

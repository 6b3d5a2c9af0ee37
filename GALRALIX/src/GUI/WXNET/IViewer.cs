/*
 * Viewer contract tied to a database Node, with activation, value selection, text search and copy.
 */
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.GUI.WXNET
{
	public interface IViewer
	{
		void Activate();

		void Deactivate();

		GALRALIX.DatabaseModel.Database.Node Node { get; }

		void SelectValue(Value val);

		void Search(string text);

		void Copy();
	}
}

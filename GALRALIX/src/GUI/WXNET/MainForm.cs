/*
 * Main window type: MainFrame plus IMainForm, whose Close passes to the wx frame's own Close.
 */
using GALRALIX.GUI.Interfaces;
using System.Drawing.Imaging;
using GALRALIX.DatabaseModel.Database;
using DS.Common;
using GALRALIX.GUI.WXNET.Bookmarks;
using wx;

namespace GALRALIX.GUI.WXNET
{
	public class MainForm : MainFrame,IMainForm
	{
		#region IMainForm Members

		public void Close()
		{
			base.Close();
		}

		#endregion
	}
}

/*
 * Builds a fixed-size wait dialog holding a single label for the current operation. The
 * constructor lays the dialog out through Initialize, and the title asks the user to wait for the
 * operation to finish.
 */
using System.Drawing;

using wx;

using DS.Common;
using GALRALIX.GUI.Common;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.WXNET
{
	public class WaitingForm : wx.Dialog, IWaitingForm
	{
		#region Fields
			private wx.StaticText labelCurrentOperation = null;
		#endregion

		//=============================
		public WaitingForm(wx.Window parent)
			: base(parent, "")
		{
			this.Initialize();
		}


		#region IWaitingForm members
		//=============================
		public void Show(string currentOperation)
		{
		}
		#endregion


		//=============================
		private void Initialize()
		{
			// The label is parented directly to the dialog with no panel and placed at absolute
			// coordinates inside the 304 by 85 client area.
			this.labelCurrentOperation = new wx.StaticText(this, "");
			this.labelCurrentOperation.Position = new Point(40, 16);
			this.labelCurrentOperation.Name = "labelCurrentOperation";
			this.labelCurrentOperation.Size = new Size(224, 23);
			this.labelCurrentOperation.Label = "Current operation";
			// 
			// WaitingForm
			// 
			this.ClientSize = new Size(304, 85);
			this.Name = "WaitingForm";
			this.Title = "Please wait until the operation completes";
		}

		#region IWaitingForm members

		//=============================
		public new void Close()
		{
		}
		#endregion


	}
}

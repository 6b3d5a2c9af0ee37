/*
 * Shows the name of the file being searched and a status text, both pushed by the
 * Manager.SearchFileChange and SearchStatusChange events. The constructor subscribes to these
 * events. ShowDialog and setting Visible to true unsubscribe before subscribing again, so repeated
 * calls keep a single subscription. ShowDialog unsubscribes again once the modal loop returns, and
 * Close unsubscribes before closing. Cancel tells Manager to stop the search, then closes.
 */
using System.Drawing;
using GALRALIX.GUI.Common;
using GALRALIX.GUI.Dialogs;
using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.WXNET.Search;
using GALRALIX.GUI.WXNET.Translate;
using GALRALIX.GUI.WXNET.Doc;
using GALRALIX.Common;
using GALRALIX.Common.Generic;
using GALRALIX.Common.Events;
using wx;

namespace GALRALIX.GUI.WXNET.Search
{
	/// <summary>
	/// Summary description for SearchStatusDialog.
	/// </summary>
	public class SearchStatusDialog : wx.Dialog, GALRALIX.GUI.Interfaces.IDialog
	{
        private wx.StaticText labelName;
        private wx.StaticText labelFile;
        private wx.Button buttonCancel;
        private wx.StaticText labelNameStatus;
        private wx.StaticText labelStatus;

		#region Constructor

        public SearchStatusDialog(wx.Window parent)
            : base(parent, "") 
	    {
			InitializeComponent();
			HookToManager();

		}

		#endregion

		#region Initialized

		private void InitializeComponent()
		{


			//
			// labelName
			//
            this.labelName = new wx.StaticText(this, "");
            this.labelName.Position = new System.Drawing.Point(8, 8);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(72, 16);
			this.labelName.Label = ResourceManager.GetString("SearchStatusDialog.labelName.Text");


			
			//
			// labelFile
			//
            this.labelFile = new wx.StaticText(this, "");
            this.labelFile.Position = new System.Drawing.Point(64, 8);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(200, 24);
            

            //
            // buttonCancel
            //
            this.buttonCancel = new wx.Button(this, "");
            this.buttonCancel.Position = new System.Drawing.Point(96, 56);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 24);
            this.buttonCancel.Label = "Cancel";
            this.buttonCancel.Click += new wx.EventListener(this.buttonCancel_Click);
            




			//
			// labelNameStatus
			//
            this.labelNameStatus = new wx.StaticText(this, "");
            this.labelNameStatus.Position = new System.Drawing.Point(8, 32);
            this.labelNameStatus.Name = "labelNameStatus";
            this.labelNameStatus.Size = new System.Drawing.Size(112, 16);
			this.labelNameStatus.Label = ResourceManager.GetString("SearchStatusDialog.labelNameStatus.Text");
			
			//
			// labelStatus
			//
            this.labelStatus = new wx.StaticText(this, "");
            this.labelStatus.Position = new System.Drawing.Point(112, 32);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(152, 16);
			


			// 
			// SearchStatusDialog
			// 

			this.ClientSize = new System.Drawing.Size(274, 88);
            this.Name = "SearchStatusDialog";
            this.Title = ResourceManager.GetString("SearchStatusDialog.Text");


		}
		
		private void HookToManager()
		{
            Manager.SearchFileChange            += new MessageEventHandler(Manager_SearchFileChange);
            Manager.SearchStatusChange          += new MessageEventHandler(Manager_SearchStatusChange);
		}


		/// <summary>
		/// Each new delegate here equals the one added in HookToManager, since both have the same
		/// target and method. Removing one that is not subscribed does nothing.
		/// </summary>
		private void UnhookFromManager()
		{
            Manager.SearchFileChange            -= new MessageEventHandler(Manager_SearchFileChange);
            Manager.SearchStatusChange          -= new MessageEventHandler(Manager_SearchStatusChange);

		}

		#endregion

		#region Manager events

		private void Manager_SearchStatusChange(string status)
		{
            this.labelStatus.Label = status;
		}

		private void Manager_SearchFileChange(string fileName)
		{
            this.labelFile.Label = fileName;
		}

        #endregion

        #region Button clicks

        private void buttonCancel_Click(object sender, wx.Event e)
        {
            // Manager is told to cancel before the dialog unsubscribes and closes.
            Manager.OnSearchCancel();
            this.Close();
        }

		#endregion

        #region IDialog Members

        public GALRALIX.GUI.Common.DialogResult ShowDialog()
        {
            UnhookFromManager();
            HookToManager();
            GALRALIX.GUI.Common.DialogResult result = Translate.DialogResult.ToCommon(ShowModal());
            // After the modal loop ends, Manager events no longer update the labels.
            UnhookFromManager();
            return result;
        }

        public new void Close()
        {
            UnhookFromManager();
            base.Close();
        }

        public bool Visible
        {
            get
            {
                return IsShown;
            }
            set
            {
                if (value)
                {
                    UnhookFromManager();
                    HookToManager();
                }
                Show(value);
            }
        }

        #endregion
    }
}

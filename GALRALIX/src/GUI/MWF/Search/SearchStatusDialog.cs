/*
 * Shows the progress of a file search in a small modal window, where handlers on the shared
 * manager copy each file name and status message into two labels. The handlers are attached in the
 * constructor, and again after a detach whenever the dialog is shown. They are removed after the
 * modal loop, on Cancel and on dispose. Cancel asks the manager to stop the search before the
 * window closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GALRALIX.GUI.Common;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.MWF.Search
{
	public class SearchStatusDialog : Form, GALRALIX.GUI.Interfaces.IDialog
	{
		#region GUI components

		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelFile;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelNameStatus;
		private System.Windows.Forms.Label labelStatus;

		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SearchStatusDialog() {
			InitializeComponent();
			HookToManager();
		}

		#region Windows Forms Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.labelName = new System.Windows.Forms.Label();
			this.labelFile = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelNameStatus = new System.Windows.Forms.Label();
			this.labelStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(8, 8);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(72, 16);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "Search file:";
			// 
			// labelFile
			// 
			this.labelFile.Location = new System.Drawing.Point(64, 8);
			this.labelFile.Name = "labelFile";
			this.labelFile.Size = new System.Drawing.Size(200, 24);
			this.labelFile.TabIndex = 1;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(96, 56);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 24);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelNameStatus
			// 
			this.labelNameStatus.Location = new System.Drawing.Point(8, 32);
			this.labelNameStatus.Name = "labelNameStatus";
			this.labelNameStatus.Size = new System.Drawing.Size(112, 16);
			this.labelNameStatus.TabIndex = 3;
			this.labelNameStatus.Text = "Search status of file:";
			// 
			// labelStatus
			// 
			this.labelStatus.Location = new System.Drawing.Point(112, 32);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(152, 16);
			this.labelStatus.TabIndex = 4;
			// 
			// SearchStatusDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(274, 88);
			this.ControlBox = false;
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.labelNameStatus);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelFile);
			this.Controls.Add(this.labelName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchStatusDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Search...";
			this.Load += new System.EventHandler(this.SearchStatusDialog_Load);
			this.CancelButton = this.buttonCancel;
			this.ResumeLayout(false);
		}

		#endregion

		#region Hook methods

		/// <summary>
		/// Подписывает обработчики нотификации от мнеджера
		/// </summary>
		private void HookToManager() {
			GALRALIX.Common.Manager.SearchFileChange += new MessageEventHandler(Manager_SearchFileChange);
			GALRALIX.Common.Manager.SearchStatusChange += new MessageEventHandler(Manager_SearchStatusChange);
		}
		/// <summary>
		/// Отписывает обработчики нотификации от мнеджера
		/// </summary>
		private void UnhookFromManager() {
			GALRALIX.Common.Manager.SearchFileChange -= new MessageEventHandler(Manager_SearchFileChange);
			GALRALIX.Common.Manager.SearchStatusChange -= new MessageEventHandler(Manager_SearchStatusChange);
		}

		/// <summary>
		/// Нотификация менеджера о смене статуса
		/// </summary>
		/// <param name="status"></param>
		private void Manager_SearchStatusChange(string status) {
			this.labelStatus.Text = status;
		}

		/// <summary>
		/// Нотификация менеджера о смене файла
		/// </summary>
		/// <param name="fileName"></param>
		private void Manager_SearchFileChange(string fileName) {
			this.labelFile.Text = fileName;
		}
		#endregion

		private void buttonCancel_Click(object sender, System.EventArgs e) {
			GALRALIX.Common.Manager.OnSearchCancel();
			UnhookFromManager();
			this.Close();
		}

		/// <summary>
		/// Освобождает ресурсы.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				// The manager's events hold delegates to this form, so detaching here stops
				// messages from reaching a disposed dialog.
				UnhookFromManager();
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region IDialog Members

		public GALRALIX.GUI.Common.DialogResult ShowDialog() {
			// Removing a handler that is not attached does nothing, so detaching first keeps the
			// constructor's subscription from being doubled.
			UnhookFromManager();
			HookToManager();
			try {
				// Any result other than OK, Cancel, Yes or No makes the translator throw, and the
				// finally still detaches the handlers.
				return GALRALIX.GUI.MWF.Translate.DialogResult.ToCommon(base.ShowDialog());
			}
			finally {
				UnhookFromManager();
			}
		}

		/// <summary>
		/// The search thread may close the dialog before it is up: the result ends its modal loop.
		/// </summary>
		void GALRALIX.GUI.Interfaces.IDialog.Close() {
			// From another thread the change is queued with BeginInvoke and this call returns at
			// once, without waiting for the dialog to close.
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(delegate { DialogResult = System.Windows.Forms.DialogResult.Cancel; }));
			else
				base.Close();
		}

		bool  GALRALIX.GUI.Interfaces.IDialog.Visible {
			get {
				return base.Visible;
			}
			set {
				if (value) {
					UnhookFromManager();
					HookToManager();
				}
				base.Visible = value;
			}
		}

		#endregion

		private void SearchStatusDialog_Load(object sender, System.EventArgs e)
		{
			// Load fires before the window is first shown, which is when the search manager is
			// told about the dialog.
			GALRALIX.Common.SearchManager.StatusDialogActivated();
		}
	}
}

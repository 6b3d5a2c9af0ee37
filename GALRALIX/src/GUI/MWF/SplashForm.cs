/*
 * A borderless splash window that shows a resource image above a status label. Closing it, by
 * Escape or any other way, calls the manager proxy's OnMainFormShow. ShowDialog here only shows
 * the window and returns OK at once, so callers keep running while the splash is up and can change
 * its text through SetText and Update.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;

using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.Common;

namespace GALRALIX.GUI.MWF {
	public class SplashForm : System.Windows.Forms.Form, GALRALIX.GUI.Interfaces.ISplashForm, GALRALIX.GUI.Interfaces.IDialog {
		#region Private members
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.Label label;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This is write-only through CanEscape, and the constructor turns it on.
		/// </summary>
		private bool	canEscape = false;
		private System.Windows.Forms.PictureBox picture;
		#endregion
		
        public System.Windows.Forms.PictureBox PictureBox {
			get { return picture; }
		}
		
		public System.Windows.Forms.Label Label {
			get { return label; }
		}
		
		public bool CanEscape {
			set { canEscape = value; }
		}
        
		#region Class constructors
		public SplashForm() {
			InitializeComponent();

			CanEscape = true;
			
			picture.Image = GALRALIX.Common.ResourceManager.GetImage("splash.bmp", GALRALIX.Common.Service);
		}
		#endregion
		
		#region Overriden methods
		/// <summary>
		/// The base handler runs first, so KeyPress handlers run before the form may close.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e) {
			base.OnKeyPress (e);
			
			// close on Escape
			if(canEscape) {
				if(e.KeyChar == 27)
					this.Close();
			}
		}
		
		/// <summary>
		/// This runs after every close, including the IDialog.Close path, so OnMainFormShow is
		/// called however the splash goes away.
		/// </summary>
		protected override void OnClosed(System.EventArgs e) {
			ManagerProxy.Instance.OnMainFormShow();
			
			base.OnClosed(e);
		}
		
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if ( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.panel = new System.Windows.Forms.Panel();
			this.picture = new System.Windows.Forms.PictureBox();
			this.label = new System.Windows.Forms.Label();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel.Controls.Add(this.picture);
			this.panel.Controls.Add(this.label);
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.DockPadding.All = 10;
			this.panel.Location = new System.Drawing.Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(344, 288);
			this.panel.TabIndex = 1;
			// 
			// picture
			// 
			this.picture.Dock = DockStyle.Fill;
			this.picture.Location = new System.Drawing.Point(10, 10);
			this.picture.Name = "picture";
			this.picture.Size = new System.Drawing.Size(322, 234);
			this.picture.TabIndex = 5;
			this.picture.TabStop = false;
			// 
			// label
			// 
			this.label.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.label.Location = new System.Drawing.Point(10, 244);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(322, 32);
			this.label.TabIndex = 4;
			this.label.Text = GALRALIX.Common.ResourceManager.GetString("SplashForm.label.Text");
			this.label.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// SplashForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 288);
			this.Controls.Add(this.panel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "";
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
        #endregion

        #region Members of GALRALIX.GUI.Interfaces.ISplashForm
        /// <summary>
        /// This is not modal: it returns OK before the user does anything.
        /// </summary>
        public Common.DialogResult ShowDialog() {
			Show();
			return Common.DialogResult.OK;
		}
		
		public void SetText(string text) {
			label.Text = text;
		}
		
		/// <summary>
		/// This hides Control.Update and forwards to it, repainting invalid areas at once so a new
		/// label from SetText shows without waiting for the message loop.
		/// </summary>
		public void Update() {
			base.Update();
		}
        #endregion

        void GALRALIX.GUI.Interfaces.IDialog.Close()
        {
            Close();
        }

        bool GALRALIX.GUI.Interfaces.IDialog.Visible
        {get {return Visible;}
            set {Visible=value;}
        }

    }
}

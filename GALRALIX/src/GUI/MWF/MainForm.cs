namespace GALRALIX.GUI.MWF {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Main window. Its content is loaded and built by a PDAConstructor that uses this form as its
	/// parent control.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form , GALRALIX.GUI.Interfaces.IMainForm {
		private PDAConstructor	constructor;
		private bool	firstBoot = true;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
		
		#region Class constructors
		public MainForm() {
			//
			// Required for Windows Form Designer support
			//
			
			InitializeComponent();
			
			Init();
		}
		#endregion

		#region Private methods
		private void Init() {
			// ParentControl must be set before Build and Load, so the constructor has a parent to
			// place controls into. Load, whose splash opens a command line's case, comes last.
			constructor = new PDAConstructor();
			
			constructor.ParentControl = this;
			
			this.Text = GALRALIX.Common.ResourceManager.GetString("Application.Name.Full");
			
			constructor.Build();
			constructor.Load();
			// The form is shown now: a later first activation (after a dialog, under X) must not hide it.
			firstBoot = false;
		}
		#endregion
			
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(688, 493);
			this.Name = "MainForm";
			this.MinimumSize = new Size(500, 400);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.WindowState = FormWindowState.Maximized;
			this.Activated += new System.EventHandler(this.MainForm_Activated);
		}

		private void buttonPDASeizure_Click(object sender, System.EventArgs e) {
			constructor.Build();
		}
        #endregion
        
        #region Form event handlers
        
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
        }
        
        protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if ( components != null ) 
					components.Dispose();
			}
			
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// A dirty model asks ConditionalSave, and its result decides whether closing is cancelled.
		/// The constructor is closed only when the window really closes.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e) {
			if (GALRALIX.Common.Model.IsDirty)
				e.Cancel = GALRALIX.Common.MainLogic.FileCommands.ConditionalSave();
			
			if (!e.Cancel)
				constructor.Close();
				
			base.OnClosing(e);
		}
        #endregion

        /// <summary>
        /// An activation while the splash is up hides the window. The firstBoot flag, cleared once
        /// Load has shown the form, stops later activations from changing its visibility.
        /// </summary>
        private void MainForm_Activated(object sender, System.EventArgs e) {
            if (firstBoot) {
                firstBoot = false;
                this.Visible = false;
            }
        }

        #region Members of GALRALIX.GUI.Interfaces.IMainForm
        void GALRALIX.GUI.Interfaces.IMainForm.Close() {
            Close();
        }
        #endregion
    }
}

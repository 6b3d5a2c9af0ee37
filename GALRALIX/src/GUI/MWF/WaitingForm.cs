/*
 * A small fixed-border wait box with no control box that names the running operation. Callers show
 * it with a text and later close it through IWaitingForm.Close.
 */
namespace GALRALIX.GUI.MWF {
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class WaitingForm : System.Windows.Forms.Form, GALRALIX.GUI.Interfaces.IWaitingForm {
		private System.Windows.Forms.Label labelCurrentOperation;
		private System.ComponentModel.Container components = null;

		#region Constructors
		public WaitingForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion
        #region IWaitingForm memebers
        /// <summary>
        /// ShowDialog blocks this call until the form closes. The main form is the owner, so
        /// CenterParent centres the box on it; the cast fails unless the main form is a Windows
        /// Forms Form.
        /// </summary>
        public void Show(string currentOperation) {
			labelCurrentOperation.Text = currentOperation;
			this.ShowDialog((Form)GUIFactory.Instance.MainForm);
		}
        #endregion
	
		#region Overriden methods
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
			this.labelCurrentOperation = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelCurrentOperation
			// 
			this.labelCurrentOperation.Location = new System.Drawing.Point(40, 16);
			this.labelCurrentOperation.Name = "labelCurrentOperation";
			this.labelCurrentOperation.Size = new System.Drawing.Size(224, 23);
			this.labelCurrentOperation.TabIndex = 0;
			this.labelCurrentOperation.Text = "Current operation";
			this.labelCurrentOperation.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// WaitingForm
			// 
            this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(304, 85);
			this.ControlBox = false;
            this.Controls.Add(this.labelCurrentOperation);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "WaitingForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Please wait until the operation completes";
			this.ResumeLayout(false);
		}
        #endregion

        #region Members of GALRALIX.GUI.Interfaces.IWaitingForm
        void GALRALIX.GUI.Interfaces.IWaitingForm.Close() {
            Close();
        }
        #endregion

    }
}

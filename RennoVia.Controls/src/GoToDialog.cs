using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls {
	/// <summary>
	/// Small modal dialog that asks for a place to go to. The caller reads ClickOk and Result
	/// after ShowDialog and checks the value itself.
	/// </summary>
	public class GoToDialog : System.Windows.Forms.Form {
		private System.Windows.Forms.Label labelCaption;
		private System.Windows.Forms.TextBox textBoxResult;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;

		private GoToType type = GoToType.Text;
		private bool clickOk = false;

		public GoToDialog() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.labelCaption = new System.Windows.Forms.Label();
			this.textBoxResult = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelCaption
			// 
			this.labelCaption.Location = new System.Drawing.Point(8, 8);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(240, 16);
			this.labelCaption.TabIndex = 0;
			// 
			// textBoxResult
			// 
			this.textBoxResult.Location = new System.Drawing.Point(8, 28);
			this.textBoxResult.Name = "textBoxResult";
			this.textBoxResult.Size = new System.Drawing.Size(240, 20);
			this.textBoxResult.TabIndex = 1;
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(92, 58);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 2;
			this.buttonOk.Text = "OK";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(173, 58);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// GoToDialog
			// 
			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(256, 90);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.textBoxResult);
			this.Controls.Add(this.labelCaption);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GoToDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Go To";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// What is asked for
		/// </summary>
		public GoToType Type {
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// Text shown above the input box
		/// </summary>
		public string Caption {
			get { return labelCaption.Text; }
			set { labelCaption.Text = value; }
		}

		/// <summary>
		/// True once the dialog was closed with OK
		/// </summary>
		public bool ClickOk {
			get { return clickOk; }
		}

		/// <summary>
		/// Text entered by the user
		/// </summary>
		public string Result {
			get { return textBoxResult.Text; }
		}

		private void buttonOk_Click(object sender, System.EventArgs e) {
			clickOk = true;
		}
	}
}

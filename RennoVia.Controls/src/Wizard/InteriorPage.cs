using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard {
	/// <summary>
	/// Inner wizard page: a CustomPage with the white header band (title, subtitle and icon)
	/// docked on top; the caller's controls go below it.
	/// </summary>
	public class InteriorPage : CustomPage {
		private Header header;

		public InteriorPage() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.header = new Header();
			this.SuspendLayout();
			// 
			// header
			// 
			this.header.Dock = System.Windows.Forms.DockStyle.Top;
			this.header.Location = new System.Drawing.Point(0, 0);
			this.header.Name = "header";
			this.header.Size = new System.Drawing.Size(490, 67);
			this.header.TabIndex = 0;
			this.header.TabStop = false;
			// 
			// InteriorPage
			// 
			this.Controls.Add(this.header);
			this.Name = "InteriorPage";
			this.Size = new System.Drawing.Size(490, 314);
			this.ResumeLayout(false);
		}

		public string Title {
			set { header.Title = value; }
			get { return header.Title; }
		}

		public string Subtitle {
			set { header.Subtitle = value; }
			get { return header.Subtitle; }
		}

		public Image Icon {
			set { header.Icon = value; }
			get { return header.Icon; }
		}
	}
}

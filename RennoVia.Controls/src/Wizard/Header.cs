/*
 * Draws the wizard's top banner: a bold title, an indented subtitle and a 56-pixel icon on the
 * right, on a window-colored background. Its properties pass text and image straight through to
 * those controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard {
	internal class Header : System.Windows.Forms.UserControl {
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelSubtitle;
		private System.Windows.Forms.PictureBox pictureBox;

		public Header()	{
			InitializeComponent();				
		}

		private void InitializeComponent() {
			this.labelTitle = new System.Windows.Forms.Label();
			this.labelSubtitle = new System.Windows.Forms.Label();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// labelTitle
			// 
			this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTitle.Location = new System.Drawing.Point(16, 12);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(392, 23);
			this.labelTitle.TabIndex = 0;
			// 
			// labelSubtitle
			// 
			this.labelSubtitle.Anchor = (( (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )| System.Windows.Forms.AnchorStyles.Left) );
			this.labelSubtitle.Location = new System.Drawing.Point(34, 30);
			this.labelSubtitle.Name = "labelSubtitle";
			this.labelSubtitle.Size = new System.Drawing.Size(374, 30);
			this.labelSubtitle.TabIndex = 1;
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(424, 8);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(56, 56);
			this.pictureBox.TabIndex = 2;
			this.pictureBox.TabStop = false;
			// 
			// Header
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.labelSubtitle);
			this.Controls.Add(this.labelTitle);
			this.Name = "Header";
			this.Size = new System.Drawing.Size(490, 67);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Header_Paint);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Draws one dark line across the full width, two pixels above the bottom edge, recomputed
		/// from the current size on each paint.
		/// </summary>
		private void Header_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			int x1	= 0;
			int x2	= base.Size.Width;
			int y1	= base.Size.Height - 2;
			int y2	= base.Size.Height - 2;
			e.Graphics.DrawLine( new Pen( SystemColors.ControlDark ), x1, y1, x2, y2 );
		}

		
		public string Title {
			set {
				labelTitle.Text	= value;
				}
			get {
				return labelTitle.Text;
				}
		}

		public string Subtitle {
			set {
				labelSubtitle.Text	=	value;
				}
			get {
				return labelSubtitle.Text;
				}
		}

		public System.Drawing.Image Icon {
			set {
				pictureBox.Image	= value;
				}
			get {				
				return	pictureBox.Image;
				}
		}
	}
}

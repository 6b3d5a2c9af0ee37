using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace RennoVia.Controls.WindowContainer
{
	/// <summary>
	/// Caption bar with a close button; it turns to active-caption colours while one of its parts
	/// has focus.
	/// </summary>
	public class HeaderPanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel containerPanel;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.Label headerLabel;
		private ClosingEvent closingHandlers;
		private System.ComponentModel.Container components = null;

		public HeaderPanel()
		{
			InitializeComponent();
			OwnInitialize();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HeaderPanel));
            this.containerPanel = new System.Windows.Forms.Panel();
            this.headerLabel = new System.Windows.Forms.Label();
            this.closeButton = new System.Windows.Forms.Button();
            this.containerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // containerPanel
            // 
            this.containerPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.containerPanel.Controls.Add(this.headerLabel);
            this.containerPanel.Controls.Add(this.closeButton);
            this.containerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.containerPanel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.containerPanel.Location = new System.Drawing.Point(0, 0);
            this.containerPanel.Name = "containerPanel";
            this.containerPanel.Size = new System.Drawing.Size(216, 15);
            this.containerPanel.TabIndex = 0;
            // 
            // headerLabel
            // 
            this.headerLabel.BackColor = System.Drawing.SystemColors.Control;
            this.headerLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.headerLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.headerLabel.Location = new System.Drawing.Point(0, 0);
            this.headerLabel.Name = "headerLabel";
            this.headerLabel.Size = new System.Drawing.Size(198, 13);
            this.headerLabel.TabIndex = 1;
            this.headerLabel.Text = "HeaderPanel";
            this.headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // closeButton
            // 
            this.closeButton.BackColor = System.Drawing.SystemColors.Control;
            this.closeButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.closeButton.ForeColor = System.Drawing.SystemColors.Control;
            this.closeButton.Image = ((System.Drawing.Image)(resources.GetObject("closeButton.Image")));
            this.closeButton.Location = new System.Drawing.Point(198, 0);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(16, 13);
            this.closeButton.TabIndex = 0;
            // 
            // HeaderPanel
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.containerPanel);
            this.DockPadding.Bottom = 5;
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Name = "HeaderPanel";
            this.Size = new System.Drawing.Size(216, 20);
            this.containerPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		private void OwnInitialize () {
			// Not selectable itself, so focus goes to its parts, whose Enter and Leave events drive
			// the highlighting.
			this.SetStyle (ControlStyles.Selectable, false);
			headerLabel.Enter += new EventHandler (Control_Enter);
			headerLabel.Leave += new EventHandler (Control_Leave);
			headerLabel.Click += new EventHandler (Control_Enter);
			closeButton.Enter += new EventHandler (Control_Enter);
			// Entering the button passes focus on to the next control, so the button does not keep
			// focus.
			closeButton.Enter += new EventHandler (Button_Enter);
			closeButton.Leave += new EventHandler (Control_Leave);
			closeButton.Click += new EventHandler (Button_Click);
		}
		
		protected void Button_Click (object sender, EventArgs e) {
			OnClosing();
		}

		protected void Button_Enter (object sender, EventArgs e) {
			this.SelectNextControl(this, true, true, true, false);
		}

		/// <summary>
		/// Highlights only when the part took focus: a clicked label can't, and would never raise
		/// the Leave that clears the highlight.
		/// </summary>
		protected void Control_Enter (object sender, EventArgs e) {
			if ((sender as Control).Focus()) Focus(true);
		}

		protected void Control_Leave (object sender, EventArgs e) {
			Focus(false);
		}

		/// <summary>
		/// Subscribers can set Cancel to keep the panel; otherwise it only hides, it is not
		/// disposed.
		/// </summary>
		public virtual void OnClosing () {
			
			CancelEventArgs e = new CancelEventArgs();
			if (closingHandlers != null) { 
				closingHandlers(e);
			}
			if (! e.Cancel) this.Visible = false;
		}


		public void Focus (bool Focused) {
			if (Focused) {
				headerLabel.BackColor = SystemColors.ActiveCaption;
				headerLabel.ForeColor = SystemColors.ActiveCaptionText;
				closeButton.BackColor = headerLabel.BackColor;
				// Fore colour is set to the back colour so the flat button's text and border blend
				// in, leaving only its image visible.
				closeButton.ForeColor = headerLabel.BackColor;
			} else {
				headerLabel.BackColor = SystemColors.Control;
				headerLabel.ForeColor = SystemColors.ControlText;
				closeButton.BackColor = headerLabel.BackColor;
				closeButton.ForeColor = headerLabel.BackColor;
			}
		}
		
		#region Properties
		public string Caption {
			set { headerLabel.Text = value; }
			get { return headerLabel.Text; }
		}
			
		public bool CloseButtonVisible {
			set {
				// Layout is suspended and resumed so the label refills the space when the button
				// is shown or hidden.
				this.SuspendLayout();
				closeButton.Visible = value;
				this.ResumeLayout(true); 
			}
			get { return closeButton.Visible; }
		}

		public Color CloseButtonForeColor {
			set { closeButton.ForeColor = value; }
			get { return closeButton.ForeColor; }
		}
		
		public Color CloseButtonBackColor {
			set { closeButton.BackColor = value; }
			get { return closeButton.BackColor; }
		}

		public new Color ForeColor {
			set { headerLabel.ForeColor = value; }
			get { return headerLabel.ForeColor; }
		}

		public new Color BackColor {
			set { headerLabel.BackColor = value; }
			get { return headerLabel.BackColor; }
		}
		#endregion

		#region Events
		public event ClosingEvent Closing {
			add {
				closingHandlers += value;
			}
			remove {
				closingHandlers -= value;
			}
		}
		#endregion
	}
}

/*
 * Provides the wizard's bar of Back, Next, Finish and Cancel buttons. It owns the four buttons,
 * lets the owner show, enable, relabel and focus each one, and turns each button's click into a
 * matching public event with this control as sender. All four buttons start disabled, so no click
 * fires until the owner enables them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard {
	internal class ButtonControl : System.Windows.Forms.UserControl {
		private System.Windows.Forms.Button buttonBack;
		private System.Windows.Forms.Button buttonFinish;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonNext;
	
		/// <summary>
		/// Private delegate chains behind NextClick, BackClick, FinishClick and CancelClick; each
		/// stays null until a handler is attached.
		/// </summary>
		private EventHandler	next;
		private EventHandler	back;
		private EventHandler	finish;
		private EventHandler	cancel;
		
		public ButtonControl() {
			InitializeComponent();
			buttonNext.Focus();
		}

		/// <summary>
		/// Next and Finish share location (310, 11), so they overlap when both are visible;
		/// VisibleNext and VisibleFinish set which one shows. Tab order runs Finish, Back, Next,
		/// Cancel.
		/// </summary>
		private void InitializeComponent() {
			this.buttonBack = new System.Windows.Forms.Button();
			this.buttonFinish = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonNext = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonBack
			// 
			this.buttonBack.Enabled = false;
			this.buttonBack.Location = new System.Drawing.Point(235, 11);
			this.buttonBack.Name = "buttonBack";
			this.buttonBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBack.TabIndex = 1;
			this.buttonBack.Text = "< &Back";
			this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
			// 
			// buttonFinish
			// 
			this.buttonFinish.Enabled = false;
			this.buttonFinish.Location = new System.Drawing.Point(310, 11);
			this.buttonFinish.Name = "buttonFinish";
			this.buttonFinish.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonFinish.TabIndex = 0;
			this.buttonFinish.Text = "&Finish";
			this.buttonFinish.Click += new System.EventHandler(this.buttonFinish_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Enabled = false;
			this.buttonCancel.Location = new System.Drawing.Point(400, 11);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonNext
			// 
			this.buttonNext.Enabled = false;
			this.buttonNext.Location = new System.Drawing.Point(310, 11);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonNext.TabIndex = 2;
			this.buttonNext.Text = "&Next >";
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// ButtonControl
			// 
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonFinish);
			this.Controls.Add(this.buttonBack);
			this.Name = "ButtonControl";
			this.Size = new System.Drawing.Size(490, 47);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ButtonControl_Paint);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Focus moves only when the chosen button is enabled, visible and able to take focus;
		/// otherwise the call does nothing, as it does for any value outside the four cases.
		/// </summary>
		public void FocusButton( RennoVia.Controls.Wizard.WizardButtons button ) {
			switch( button ) {
				case RennoVia.Controls.Wizard.WizardButtons.Next: {
					if( buttonNext.Enabled && buttonNext.Visible && buttonNext.CanFocus )
						buttonNext.Focus();
				} break;
				case RennoVia.Controls.Wizard.WizardButtons.Back: {
					if( buttonBack.Enabled && buttonBack.Visible && buttonBack.CanFocus )
						buttonBack.Focus();
				} break;
				case RennoVia.Controls.Wizard.WizardButtons.Cancel: {
					if( buttonCancel.Enabled && buttonCancel.Visible && buttonCancel.CanFocus )
						buttonCancel.Focus();
				} break;
				case RennoVia.Controls.Wizard.WizardButtons.Finish: {
					if( buttonFinish.Enabled && buttonFinish.Visible && buttonFinish.CanFocus )
						buttonFinish.Focus();
				} break;
			}
		}

		/// <summary>
		/// Values outside the four cases leave every label unchanged.
		/// </summary>
		public void ChangeTextButton( WizardButtons button, string text ) {
			switch( button ) {
				case RennoVia.Controls.Wizard.WizardButtons.Next: {
					buttonNext.Text		=	text;
				} break;
				case RennoVia.Controls.Wizard.WizardButtons.Back: {
					buttonBack.Text		=	text;
				} break;
				case RennoVia.Controls.Wizard.WizardButtons.Cancel: {
					buttonCancel.Text			=	text;
				} break;
				case RennoVia.Controls.Wizard.WizardButtons.Finish: {
					buttonFinish.Text			=	text;
				} break;
			}
		}
		
		/// <summary>
		/// Draws a two-pixel rule across the full top edge, a dark line at y 0 and a light one at y
		/// 1, recomputed from the current width on each paint.
		/// </summary>
		private void ButtonControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			e.Graphics.DrawLine( new Pen( SystemColors.ControlDark ), 0, 0, Size.Width, 0 );
			e.Graphics.DrawLine( new Pen( SystemColors.ActiveCaptionText ), 0, 1, Size.Width, 1 );
		}
		
		/// <summary>
		/// Each click handler raises its event with this control as sender rather than the pressed
		/// button, and does nothing when no handler is attached.
		/// </summary>
		private void buttonBack_Click(object sender, System.EventArgs e) {
			if( back != null )
				back( this, e );
		}
		
		private void buttonNext_Click(object sender, System.EventArgs e) {
			if( next != null )
				next( this, e );
		}

		private void buttonCancel_Click(object sender, System.EventArgs e) {
			if( cancel != null )
				cancel( this, e );
		}

		private void buttonFinish_Click(object sender, System.EventArgs e) {
			if( finish != null )
				finish( this, e );

		}

		/// <summary>
		/// The Visible and Enable properties read and write the buttons directly and keep no state
		/// of their own.
		/// </summary>
		public bool VisibleFinish {
			get { return	buttonFinish.Visible;	}
			set {
				buttonFinish.Visible	=	value;
			}
		}

		public bool VisibleNext {
			get { return	buttonNext.Visible;	}
			set {
				buttonNext.Visible	=	value;
			}
		}

		public bool VisibleBack {
			get { return	buttonBack.Visible;	}
			set {
				buttonBack.Visible	=	value;
			}
		}

		public bool VisibleCancel {
			get { return	buttonCancel.Visible;	}
			set {
				buttonCancel.Visible	=	value;
			}
		}

		public bool EnableFinish {
			get { return	buttonFinish.Enabled;	}
			set {
				buttonFinish.Enabled	=	value;
			}
		}

		public bool EnableNext {
			get { return	buttonNext.Enabled;	}
			set {
				buttonNext.Enabled	=	value;
			}
		}
		
		public bool EnableBack {
			get { return	buttonBack.Enabled;	}
			set {
				buttonBack.Enabled	=	value;
			}
		}

		public bool EnableCancel {
			get { return	buttonCancel.Enabled;	}
			set {
				buttonCancel.Enabled	=	value;
			}
		}
		
		public event EventHandler NextClick { 
			add {
				next += value;
			}
			remove {
				next -= value;
			}
		}
		public event EventHandler BackClick { 
			add {
				back += value;
			}
			remove {
				back -= value;
			}
		}
		public event EventHandler FinishClick { 
			add {
				finish += value;
			}
			remove {
				finish -= value;
			}
		}
		public event EventHandler CancelClick { 
			add {
				cancel += value;
			}
			remove {
				cancel -= value;
			}
		}


	
	}
}

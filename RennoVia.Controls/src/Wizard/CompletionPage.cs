/*
 * Implements a wizard page with a watermark strip docked along its left side and exposes the
 * watermark's image, symbol and size mode as page properties. Each navigation hook raises its
 * public event, and OnNext and OnBack then return the stored NextPage or BackPage index to the
 * caller through a ref parameter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard {
	[DefaultProperty("VisibleWizardPage")]
	public class CompletionPage : System.Windows.Forms.UserControl, IWizardPage {	
		private WizardControl				wizard;

		//Events 
		private EventHandler				enterPage;
		private EventHandler				leavePage;
		private EventHandler				cancel;
		private EventHandler				next;
		private EventHandler				back;
		
		//To jump we'll use these properties
		//tnis way the user can always know the next page
		int									nextPage		=	-1;
		int									backPage		=	-1;
		
		//SymbolicName
		int									symbolicName;

		/// <summary>
		/// Docked left at 164 pixels wide, so any content added to the page shares the remaining
		/// width.
		/// </summary>
		private Watermark watermark;
		public CompletionPage() {
			InitializeComponent();		
		}

		private void InitializeComponent() {
			this.watermark = new Watermark();
			this.SuspendLayout();
			// 
			// watermark
			// 
			this.watermark.BackColor = System.Drawing.SystemColors.Control;
			this.watermark.Dock = System.Windows.Forms.DockStyle.Left;
			this.watermark.Image = null;
			this.watermark.ImageSizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
			this.watermark.Location = new System.Drawing.Point(0, 0);
			this.watermark.Name = "watermark";
			this.watermark.Size = new System.Drawing.Size(164, 314);
			this.watermark.Symbol = null;
			this.watermark.TabIndex = 0;
			this.watermark.TabStop = false;
			// 
			// CompletionPage
			// 
			this.Controls.Add(this.watermark);
			this.Name = "CompletionPage";
			this.Size = new System.Drawing.Size(490, 314);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Hides the inherited TabStop so that the designer treats false as its default value.
		/// </summary>
		[DefaultValue(false)]
		public new bool TabStop { 
			get { return base.TabStop; }
			set { base.TabStop = value; }
		}

		public int NextPage {
			set { nextPage = value; }
			get { return nextPage; }
		}

		public int BackPage {
			set { backPage = value; }
			get { return backPage; }
		}

		public int SymbolicName {
			set { symbolicName = value; }
			get { return symbolicName; }
		}
		
		public bool VisibleWizardPage {
			set {Visible = value; }
			get {return Visible;}
		}
		
		public WizardControl Wizard {
			set { wizard = value; }
			get { return wizard; }
		}
	
		public Image WatermarkSymbol {
			set { watermark.Symbol = value;}
			get { return watermark.Symbol;}
		}

		public Image WatermarkImage {
			set { watermark.Image = value;}
			get { return watermark.Image;}
		}

		public PictureBoxSizeMode WatermarkImageSizeMode {
			set { watermark.ImageSizeMode = value;}
			get { return watermark.ImageSizeMode;}
		}
	

		public virtual void OnEnterPage( System.EventArgs args, int	PrevPage ) {
			if( enterPage != null )
				enterPage( this, args );
		}

		public virtual void OnLeavePage( System.EventArgs args ) {
			if( leavePage != null )
				leavePage( this, args );
		}
		
		/// <summary>
		/// Handlers run before nextPage is read, so a Next handler that sets NextPage redirects
		/// this step. For example, a handler setting NextPage to 3 makes pageNext come back as 3;
		/// with no change it returns the default -1.
		/// </summary>
		public virtual void OnNext( System.EventArgs args, ref int pageNext ) {
			if( next != null )			
				next( this, args );
			pageNext	=	nextPage;
		}
		
		/// <summary>
		/// Uses the same order as OnNext: Back handlers may change BackPage before it is copied
		/// into pageBack.
		/// </summary>
		public virtual void OnBack( System.EventArgs args, ref int pageBack ) {
			if( back != null )
				back( this, args );
			pageBack	=	backPage;	
		}
		
		public virtual void OnCancel( System.EventArgs args ) {
			if( cancel != null )
				cancel( this, args );
		}

	
		public event EventHandler EnterPage { 
			add {
				this.enterPage	+= value;
				}
			remove {
				this.enterPage	-= value;
				}
		}

		public event EventHandler LeavePage { 
			add {
				this.leavePage	+= value;
				}
			remove {
				this.leavePage	-= value;
				}
		}

		public event EventHandler Cancel { 
			add {
				cancel	+= value;
				}
			remove {
				cancel	-= value;
				}
		}

		public event EventHandler Next { 
			add {
				next	+= value;
				}
			remove {
				next	-= value;
				}
		}

		public event EventHandler Back { 
			add {
				back	+= value;
				}
			remove {
				back	-= value;
				}
		}
	}
}

/*
 * Provides a bare wizard page with no child controls of its own that starts hidden. It keeps the
 * same jump targets and events as the other pages: each navigation hook raises its event, and
 * OnNext and OnBack then return the stored next or back index through a ref parameter.
 */
using System;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard {
	public class CustomPage : System.Windows.Forms.UserControl, IWizardPage {		
		private WizardControl				wizard;

		//Events 
		private EventHandler				enterPage;
		private EventHandler				leavePage;
		private EventHandler				pageCancel;
		private EventHandler				pageNext;
		private EventHandler				pageBack;
		
		//To jump we'll use these properties
		//tnis way the user can always know the next page
		int									nextPage		=	-1;
		/// <summary>
		/// Both jump targets default to -1 and are returned unchanged by OnNext and OnBack until
		/// something sets them.
		/// </summary>
		int									backPage		=	-1;
		
		//SymbolicName
		int									symbolicName;

		public CustomPage() {
			// Pages begin hidden; VisibleWizardPage reads and writes this same Visible flag.
			this.Visible	= false;
		}
      
		private void InitializeComponent()
		{            
			// 
			// CustomPage
			// 
			this.Name = "CustomPage";
			this.Size = new System.Drawing.Size(490, 314);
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
		public virtual void OnEnterPage( System.EventArgs args, int	PrevPage ) {
			if( enterPage != null )
				enterPage( this, args );
		}

		public virtual void OnLeavePage( System.EventArgs args ) {
			if( leavePage != null )
				leavePage( this, args );
		}
		
		/// <summary>
		/// The parameter pageNext hides the event field of the same name, so the field is reached
		/// through this.pageNext. Handlers run first, so one that sets NextPage changes the value
		/// written back.
		/// </summary>
		public virtual void OnNext( System.EventArgs args, ref int pageNext ) {
			if( this.pageNext != null )
				this.pageNext( this, args );
			pageNext	=	NextPage;
		}
		
		/// <summary>
		/// The pageBack parameter likewise hides the field, so the handlers are invoked through
		/// this.pageBack before backPage is copied out.
		/// </summary>
		public virtual void OnBack( System.EventArgs args, ref int pageBack ) {
			if( this.pageBack != null )
				this.pageBack( this, args );
			pageBack	=	backPage;
		}
		
		public virtual void OnCancel( System.EventArgs args ) {
			if( pageCancel != null )
				pageCancel( this, args );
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
				pageCancel	+= value;
				}
			remove {
				pageCancel	-= value;
				}
		}

		public event EventHandler Next { 
			add {
				pageNext	+= value;
				}
			remove {
				pageNext	-= value;
				}
		}

		public event EventHandler Back { 
			add {
				pageBack	+= value;
				}
			remove {
				pageBack	-= value;
				}
		}

		

	}
}

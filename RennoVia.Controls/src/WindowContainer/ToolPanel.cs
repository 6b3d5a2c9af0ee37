/*
 * Builds a container with a header strip docked on top and an auto-scrolling body that fills the
 * rest, and moves every child added from outside into that body. Focus, enter and click events
 * from the panel, the header, the body and any control later nested in them all feed Control_Enter
 * and Control_Leave, which switch the header's focused look on and off. A close request from the
 * header first goes to Closing handlers and then hides the panel instead of closing it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace RennoVia.Controls.WindowContainer {
	public class ToolPanel : ScrollableControl {
		private HeaderPanel headerPanel1;
		private Panel mainPanel1;
	
		/// <summary>
		/// Delegate chain behind the public Closing event; Closing_Event invokes it before deciding
		/// whether the panel stays visible.
		/// </summary>
		private ClosingEvent closingHandlers;
		private System.ComponentModel.Container components = null;

		public ToolPanel() {
			this.headerPanel1 = new HeaderPanel();
			this.mainPanel1 = new Panel();			
			this.SuspendLayout();
			
			// 
			// headerPanel1
			// 
			this.headerPanel1.Name				=	"HeaderPanel";
			this.headerPanel1.Dock				=	DockStyle.Top;
			this.headerPanel1.TabStop			=	false;

			// 
			// mainPanel1
			// 
			this.mainPanel1.Name				=	"MainPanel";
			this.mainPanel1.Dock				=	DockStyle.Fill;
			this.mainPanel1.TabStop				=	false;
			this.mainPanel1.AutoScroll			=	true;
			
			// The body is added before the header because WinForms docks later-added controls
			// first, so the header takes the top strip and the Fill body gets what remains. Each
			// Add passes through OnControlAdded, which wires these two panels' events and keeps
			// them as direct children.
			this.Controls.Add( this.mainPanel1 );
			this.Controls.Add( this.headerPanel1 );

			// 
			// ToolPanel
			// 
			this.Name							=	"ToolPanel";
			this.Size							=	new System.Drawing.Size(168, 296);
			this.ResumeLayout(true);
			
			this.GotFocus						+=	new EventHandler( Control_Enter );
			this.LostFocus						+=	new EventHandler( Control_Leave );
			this.Click							+=	new EventHandler( Control_Enter );

			this.headerPanel1.GotFocus			+=	new System.EventHandler( Control_Enter );
			this.headerPanel1.LostFocus			+=	new System.EventHandler( Control_Leave );

			this.mainPanel1.GotFocus			+=	new System.EventHandler( Control_Enter );
			this.mainPanel1.LostFocus			+=	new System.EventHandler( Control_Leave );
			

			// Only the header's close request is routed here; the panel itself raises Closing from
			// inside Closing_Event.
			this.headerPanel1.Closing			+=	new ClosingEvent( Closing_Event );
			
			this.headerPanel1.Focus( false );
		}
		
		#region " DISPOSE "
		
		protected override void Dispose(bool disposing)
		{
			if( disposing ) {
				if ( components != null ) 
				{
					
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
		#endregion
		
		#region " EVENTS "
		/// <summary>
		/// Handlers see the request first; if one sets e.Cancel to true the panel stays visible,
		/// otherwise Visible becomes false. e.Cancel is then forced to true, so the header's close
		/// never goes beyond hiding, and focus moves on to the next control in the parent.
		/// </summary>
		protected void Closing_Event( System.ComponentModel.CancelEventArgs e ) {
			if( closingHandlers != null )
				closingHandlers( e );			

			Visible				=	e.Cancel;
			
			e.Cancel			=	true;

			if( Parent != null )
				Parent.SelectNextControl( Parent, true, true, true, true );

		}

		protected void Control_Enter( object sender, System.EventArgs e ) {
			headerPanel1.Focus( true );

			// With content in the body, focus moves to the next tab stop after this panel, which
			// is inside the body. An empty panel focuses the sender instead.
			if( mainPanel1.Controls.Count > 0 )
				( sender as Control ).SelectNextControl( this, true, true, true, false );				
			else
				( sender as Control ).Focus();
		}
		
		protected void Control_Leave( object sender, System.EventArgs e ) {
			headerPanel1.Focus( false );
		}
		
		#endregion

		#region " OVERRIDEN "

		/// <summary>
		/// Only the two built-in panels stay as direct children. Any other control is moved into
		/// the body, which takes it out of this collection, and base.OnControlAdded is skipped for
		/// it. The body's ControlAdded hook then wires its events.
		/// </summary>
		protected override void OnControlAdded( ControlEventArgs e ) {
			
			if( e.Control == headerPanel1 || e.Control == mainPanel1 )
				SetChildControlEvents( e.Control );
					
			if( e.Control != headerPanel1 && e.Control != mainPanel1 )
				mainPanel1.Controls.Add( e.Control );
			else			
				base.OnControlAdded( e );			
			
		}
		#endregion
		/// <summary>
		/// ControlAdded is hooked as well, so controls added at any depth below are wired
		/// recursively.
		/// </summary>
		protected void SetChildControlEvents( Control control ) {
			control.ControlAdded				+=	new ControlEventHandler( Control_ControlAdded );
			control.Enter						+=	new EventHandler( Control_Enter );
			control.Leave						+=	new EventHandler( Control_Leave );
			control.Click						+=	new EventHandler( Control_Enter );
		}

		protected void Control_ControlAdded( object sender, System.Windows.Forms.ControlEventArgs e ) {
			SetChildControlEvents( e.Control );
		}

		#region " PROPERTIES "
		
		#region " PUBLIC PROPERTIES "
		public event ClosingEvent Closing { 
			add {
				this.closingHandlers	+= value;
				}
			remove {
				this.closingHandlers	-= value;
				}
		}
		public string HeaderCaption { 
			set {
				this.headerPanel1.Caption			=	value;
				}
			get {
				return this.headerPanel1.Caption;
				}
		}
		public Color HeaderForeColor { 
			set {
				this.headerPanel1.ForeColor			=	value;
				}
			get {
				return this.headerPanel1.ForeColor;
				}
		}
		public Color HeaderBackColor { 
			set {
				this.headerPanel1.BackColor			=	value;
				}
			get {
				return this.headerPanel1.BackColor;
				}
		}
		
		public bool CloseButtonVisible { 
			set {
				this.headerPanel1.CloseButtonVisible=	value;
				}
			get {
				return this.headerPanel1.CloseButtonVisible;
				}
		}

		public System.Windows.Forms.BorderStyle BorderStyle { 
			set {
				this.mainPanel1.BorderStyle	=	value;
				}
			get {
				return this.mainPanel1.BorderStyle;
				}
		}
		
		public Color CloseButtonForeColor { 
			set {
				this.headerPanel1.CloseButtonForeColor			=	value;
				}
			get {
				return this.headerPanel1.CloseButtonForeColor;
				}
		}
		
		public Color CloseButtonBackColor { 
			set {
				this.headerPanel1.CloseButtonBackColor			=	value;
				}
			get {
				return this.headerPanel1.CloseButtonBackColor;
				}
		}
		#endregion
		
		#region " HIDDEN PROPERTIES "
		
		#endregion
		#endregion
	}
}

using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RennoVia.Controls.PropertyTree
{
	/// <summary>
	/// Summary description for PropertyPage.
	/// </summary>
	public class PropertyPage : PropertyPageBase
	{
		public PropertyPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		public PropertyPage(string Name):base(Name)
		{}
		public PropertyPage(string Name, string ParentPath):base(Name, ParentPath)
		{}
	
		/// <summary>
		/// Private backing delegates. The public events below only forward add and remove to them,
		/// so the On... methods can raise them.
		/// </summary>
		event EventHandler Enter_Page;
		event EventHandler Leave_Page;
		event EventHandler Apply_Click;
		event EventHandler OK_Click;
		event EventHandler Cancel_Click;

		/// <summary>
		/// Событие вхождения в страницу.
		/// </summary>
		public event EventHandler EnterPage 
		{
			add 
			{  
				Enter_Page += value;
			}
			remove 
			{
				Enter_Page -= value;
			}
		}
		/// <summary>
		/// Событие выхода со страницы.
		/// </summary>
		public event EventHandler LeavePage 
		{
			add 
			{  
				Leave_Page += value;
			}
			remove 
			{
				Leave_Page -= value;
			}
		}

		/// <summary>
		/// Событие нажатия кнопки Apply.
		/// </summary>
		public event EventHandler ApplyClick       
		{
			add 
			{  
				Apply_Click += value;
			}
			remove 
			{
				Apply_Click -= value;
			}
		}		
		/// <summary>
		/// Событие нажатия кнопки OK.
		/// </summary>
		public event EventHandler OKClick       
		{
			add 
			{  
				OK_Click += value;
			}
			remove 
			{
				OK_Click -= value;
			}
		}
		/// <summary>
		/// Событие нажатия кнопки отмена.
		/// </summary>
		public event EventHandler CancelClick   
		{
			add 
			{  
				Cancel_Click += value;
			}
			remove 
			{
				Cancel_Click -= value;
			}
		}		
		
		/// <summary>
		/// PropertyTreeView calls this after the page is made visible and ChangePage has been
		/// raised.
		/// </summary>
		public virtual void OnEnterPage()
		{
			if (Enter_Page != null)
				Enter_Page(this, new EventArgs());
		}
		/// <summary>
		/// PropertyTreeView calls this before the page is hidden, when another node is selected.
		/// </summary>
		public virtual void OnLeavePage()
		{
			if (Leave_Page != null)
				Leave_Page(this, new EventArgs());
		}

		/// <summary>
		/// PropertyTreeControl calls this and OnOKClick and OnCancelClick only on the selected
		/// page, before its own control-wide event fires.
		/// </summary>
		public virtual void OnApplyClick()
		{
			if (Apply_Click != null)
				Apply_Click(this, new EventArgs());
		}
		
		public virtual void OnOKClick()
		{
			if (OK_Click != null)
				OK_Click(this, new EventArgs());
		}
		
		public virtual void OnCancelClick()
		{
			if (Cancel_Click != null)
				Cancel_Click(this, new EventArgs());
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "PropertyPage";
		}
		#endregion
	}
}

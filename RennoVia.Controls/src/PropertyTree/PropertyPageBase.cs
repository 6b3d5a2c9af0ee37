using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace RennoVia.Controls.PropertyTree
{
	/// <summary>
	/// Summary description for PropertyPage.
	/// </summary>
	public class PropertyPageBase : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The owning tree control, set by PropertyTreeControl.AddPropertyPage when the page is
		/// added.
		/// </summary>
		private PropertyTreeControl propertyTreeControl;

		public PropertyPageBase()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		public PropertyPageBase(string Name):this()
		{
			PageName = Name;
		}
		public PropertyPageBase(string Name, string ParentPath):this(Name)
		{
			this.ParentPath = ParentPath;
		}

		/// <summary>
		/// A backslash-separated folder path, such as "General\\Fonts". Empty means a root node. It
		/// defaults to empty rather than null because AddPropertyPage calls ParentPath.Equals on
		/// it.
		/// </summary>
		private string parentPath = string.Empty;
		private string pageName = string.Empty;

		/// <summary>
		/// Property ParentPath. 
		/// </summary>
		public string ParentPath 
		{
			set 
			{
				parentPath = value;
			}
			get 
			{
				return parentPath;
			}
		}

		/// <summary>
		/// Property PageName
		/// </summary>
		public string PageName 
		{
			set 
			{
				pageName = value;
			}
			get 
			{
				return pageName;
			}
		}

		public PropertyTreeControl PropertyTreeControl
		{
			get
			{
				return propertyTreeControl;
			}
			set
			{
				propertyTreeControl = value;
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "PropertyPage";
			this.Size = new System.Drawing.Size(426, 314);
		}
		#endregion
	}
}

using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace RennoVia.Controls.PropertyTree
{
	/// <summary>
	/// Summary description for FolderPage.
	/// </summary>
	public class PropertyFolder : PropertyPageBase
	{
		/// <summary>
		/// Index, within this folder's child nodes, of the page last shown there. Selecting the
		/// folder reopens the child at this index. The default of 0 is the first child.
		/// </summary>
		int selectedPropertyPage = 0;

		public PropertyFolder()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		public PropertyFolder(string Name):base(Name)
		{}
		public PropertyFolder(string Name, string ParentPath):base(Name, ParentPath)
		{}

		public int SelectedPropertyPage
		{
			get
			{
				return selectedPropertyPage;
			}
			set
			{
				selectedPropertyPage = value;
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "PropertyFolder";
			this.Size = new System.Drawing.Size(400, 361);
		}
		#endregion
	}
}

/*
 * Hosts a single ComparerView in a dock pane that the user cannot re-dock or close, builds it in
 * InitializeComponent, and exposes it read-only through ComparerView.
 */
using WeifenLuo.WinFormsUI.Docking;

namespace GALRALIX.Comparer
{
	/// <summary>
	/// Summary description for ComparerTreeTabPage.
	/// </summary>
	public class ComparerTreeTabPage: DockContent
	{
		#region Designer

		private void InitializeComponent()
		{
			this.comparerView_ = new GALRALIX.Comparer.ComparerView();
			this.SuspendLayout();
			// 
			// comparerView_
			// 
			this.comparerView_.ChangedNodeColor = System.Drawing.Color.LightBlue;
			this.comparerView_.EmptyNodeColor = System.Drawing.Color.WhiteSmoke;
			this.comparerView_.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
			this.comparerView_.ImageListPlusMinus = null;
			this.comparerView_.Location = new System.Drawing.Point(0, 0);
			this.comparerView_.MultiSelect = false;
			this.comparerView_.Name = "comparerView_";
			this.comparerView_.NewNodeColor = System.Drawing.Color.YellowGreen;
			this.comparerView_.Scrollable = false;
			this.comparerView_.Size = new System.Drawing.Size(2000, 2000);
			this.comparerView_.TabIndex = 0;
			this.comparerView_.View = System.Windows.Forms.View.Details;
			// 
			// ComparerTreeTabPage
			// 
			this.AllowEndUserDocking = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(840, 414);
			this.CloseButton = false;
			this.Controls.Add(this.comparerView_);
			this.Name = "ComparerTreeTabPage";
			this.ResumeLayout(false);

		}
		#endregion

		public ComparerTreeTabPage()
			: base()
		{
			InitializeComponent();
			this.comparerView_.Invalidate();
		}

		#region Data

		ComparerView comparerView_ = null;
		#endregion

		#region Properties

		public ComparerView ComparerView
		{
			get
			{
				return comparerView_;
			}
		}
		#endregion
	}
}

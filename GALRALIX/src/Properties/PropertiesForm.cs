namespace GALRALIX.Properties
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using GALRALIX.DatabaseModel.Database;

	/// <summary>
	/// Modal dialog showing a property grid in a PropertiesContainer. One instance is shown again
	/// for every grid, since a closed modal form is hidden, not disposed.
	/// </summary>
	public class PropertiesForm : System.Windows.Forms.Form
	{
		private PropertiesContainer container;
		private System.Windows.Forms.Button buttonClose;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public PropertiesForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		private void InitializeComponent()
		{
			this.container = new PropertiesContainer();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// container
			// 
			this.container.Dock = DockStyle.Fill;
			this.container.Name = "container";
			this.container.TabIndex = 0;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Dock = DockStyle.Bottom;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 1;
			this.buttonClose.Text = "Close";
			// 
			// PropertiesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(400, 300);
			this.Controls.Add(this.container);
			this.Controls.Add(this.buttonClose);
			this.MinimizeBox = false;
			this.Name = "PropertiesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = GALRALIX.Common.ResourceManager.GetString("Application.Properties");
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Fills the grid with the given properties, then shows the dialog modally.
		/// </summary>
		public void ShowDialog(GridValue grid)
		{
			container.Grid.Repopulate(grid);
			ShowDialog();
		}
	}
}

/*
 * Hosts a PropertiesGrid inside a 3D-bordered panel. Both fill this scrollable control, and
 * callers reach the grid through Grid.
 */
namespace GALRALIX.Properties
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using TarpanGrid;
	using GALRALIX.DatabaseModel;

	public class PropertiesContainer : ScrollableControl
	{
		private System.Windows.Forms.Panel panel;
		private PropertiesGrid grid;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public PropertiesContainer()
		{
			grid = new PropertiesGrid();

			panel = new System.Windows.Forms.Panel();
			// Layout is suspended on the panel and on this control while children are added.
			// Resuming afterwards lets docking run once for the final tree.
			panel.SuspendLayout();
			this.SuspendLayout();
			
			// panel
			// 
			panel.Dock = DockStyle.Fill;
			panel.BorderStyle = BorderStyle.Fixed3D;
			
			// grid
			//
			grid.Dock = DockStyle.Fill; 

			panel.Controls.Add(grid);
			this.Controls.Add(panel);

			// PropertiesContainer
			// 
			this.Size = new System.Drawing.Size(200, 192);
			panel.ResumeLayout( true );
			this.ResumeLayout(false);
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


		#region Get/Set routines
		public PropertiesGrid Grid { get { return grid; } }
		#endregion
	}
}

/*
 * Shows a grid of properties as a dockable, non-closable details list. Repopulate clears the list,
 * adds one header per source column, adds one item per row except those flagged internal, then
 * splits the width evenly across the columns.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using GALRALIX.DatabaseModel.Database;
using RennoVia.Controls;

namespace GALRALIX.Comparer
{
	public class PropertiesTabPage : WeifenLuo.WinFormsUI.Docking.DockContent
	{
		private ListView listViewProperties;
		
		private void InitializeComponent()
		{
			this.listViewProperties = new ListView();
			this.SuspendLayout();
			// 
			// listViewProperties
			// 
			this.listViewProperties.Dock = DockStyle.Fill;
			this.listViewProperties.FullRowSelect = true;
			this.listViewProperties.GridLines = true;
			this.listViewProperties.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.listViewProperties.Location = new System.Drawing.Point(0, 0);
			this.listViewProperties.Name = "listViewProperties";
			this.listViewProperties.Size = new System.Drawing.Size(292, 266);
			this.listViewProperties.TabIndex = 0;
			this.listViewProperties.View = System.Windows.Forms.View.Details;
			// 
			// PropertiesTabPage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.CloseButton = false;
			this.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
			this.Controls.Add(this.listViewProperties);
			this.Name = "PropertiesTabPage";
			this.ResumeLayout(false);
		}

		public PropertiesTabPage()
		{
			InitializeComponent();
		}
		
		public void Repopulate(GridValue property)
		{
			// Clearing runs before the null check, so passing null leaves an empty list.
			Clear();
			if (property == null)
				return;
			
			// columns
			foreach (Column column in property.Columns)
			{
				ColumnHeader header = new ColumnHeader();
				header.Text = column.Title;
				this.listViewProperties.Columns.Add(header);
			}

			// rows
			foreach (Row row in property.Rows)
			{
				// Hides rows whose first cell links to a name starting with "[internal]".
				if (IsInternalProperty(row))
					continue;

				ListViewItem item = new ListViewItem();
				for (int index = 0; index < row.Values.Count; ++index)
				{
					Value value = row.Values[index];
					// The first value fills the item text and later values become subitems,
					// matching the header order.
					if (index == 0)
						item.Text = value.ToString();
					else
						item.SubItems.Add(value.ToString());
					
				}
				this.listViewProperties.Items.Add(item);
			}
            UpdateLayout();
        }
		
		public void Clear()
		{
			this.listViewProperties.Columns.Clear();
			this.listViewProperties.Items.Clear();
		}
		
		public bool IsInternalProperty(Row row)
		{
			string name = row[0].Link;
			if (name.StartsWith("[internal]"))
				return true;
			return false;
		}
		
		private void UpdateLayout()
		{
			// With no columns there is nothing to size, and the count check avoids dividing by
			// zero.
			if (this.listViewProperties.Columns != null && 0 < this.listViewProperties.Columns.Count)
			{
				int count = this.listViewProperties.Columns.Count;
				// Example: a client width of 292 with 3 columns gives 292/3 - 2 = 95 per column.
				int width = this.ClientSize.Width/count - 2;
				for (int index = 0; index < count; ++index)
				{
					this.listViewProperties.Columns[index].Width = width;
				}
			}
		}
	}
}

/*
 * Keeps the status bar message in step with the selection and the database. The constructor
 * subscribes to change events on the shared manager and model. Each handler then either writes a
 * formatted message or sends null, and every message goes through the given constructor as a
 * PDAConstructor.
 */
namespace GALRALIX
{
	using System;
	
	public class StatusBarUpdater
	{
		GuiConstructor constructor;

		public StatusBarUpdater(GuiConstructor constructor)
		{
			this.constructor = constructor;
			// Subscribing in the constructor means the bar reacts from the moment the updater is
			// created.
			Common.Manager.SelectedDataChanged += new EventHandler(Manager_SelectedDataChanged);
			Common.Manager.GridCellFocusChanged += new GALRALIX.GridCellFocusChangedDelegate(Manager_SelectedGridCellChanged);
			Common.Model.DatabaseClosed += new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
			Common.Manager.SelectedNodeChanged += new EventHandler(Manager_SelectedNodeChanged);
			Common.Manager.SelectedValueChanged += new EventHandler(Manager_SelectedValueChanged);

		}

		private void SetMessage(string message)
		{
			(constructor as GALRALIX.PDAConstructor).SetStatusBarMessage(message);
		}

		private void Manager_SelectedDataChanged(object sender, EventArgs args)
		{
			// When the selection becomes null, the current message is left as it is.
			if (Common.Manager.SelectedData != null)
			{
				// The resource pattern is filled with the selection's start and end, in that
				// order.
				string message = String.Format(
					Common.ResourceManager.GetString("PDAConstructor.Manager_SelectedDataChanged.Text"),
					Common.Manager.SelectedData.Start.ToString(),
					Common.Manager.SelectedData.End.ToString());
				this.SetMessage(message);
			}
		}

		private void Manager_SelectedGridCellChanged(int col, int row)
		{
			// The column comes before the row in the format arguments.
			string message = String.Format(
				Common.ResourceManager.GetString("PDAConstructor.Manager_SelectedGridCellChanged.Text"),
				col.ToString(),
				row.ToString());
			this.SetMessage(message);
		}

		private void Model_DatabaseClosed(object sender, System.EventArgs e)
		{
			this.SetMessage(null);
		}

		private void Manager_SelectedNodeChanged(object sender, System.EventArgs e)
		{
			if (Common.Manager.SelectedNode != null)
			{
				// Only a selected node with no data entity resets the message; a null selection or
				// a node that has data leaves it unchanged.
				if (Common.Manager.SelectedNode.DataEntity == null)
				{
					this.SetMessage(null);
				}
			}
		}

		private void Manager_SelectedValueChanged(object sender, EventArgs e)
		{
			if ( Common.Manager.SelectedValue != null )
			{
				// Any non-null selected value sends a null message, replacing what a data or cell
				// selection had shown.
				SetMessage(null);
			}
		}
	}
}

using System;
using System.Threading;
using System.Windows.Forms;

using GALRALIX.GUI.Interfaces;

namespace GALRALIX.Logic
{
	public class WaitingForm
	{
		private string currentOperation;
		private IWaitingForm waitingForm = null;

		public WaitingForm()
		{
		}

		/// <summary>
		/// The waiting form is created and shown on its own thread so it can appear while the main
		/// thread is busy opening or saving.
		/// </summary>
		private void StartWaitingFormThread()
		{
			Thread t = new Thread(new ThreadStart(ShowWaitingForm));

			t.Start();
		}

		private void ShowWaitingForm()
		{			
			waitingForm = Manager.GUIFactory.CreateWaitingForm();
			waitingForm.Show(currentOperation);
		}

		private void Model_DatabaseOpening(string filename)
		{
			currentOperation = Common.ResourceManager.GetString("Application.Database.Opening");
			StartWaitingFormThread();
		}

		private void Model_DatabaseSaving(object sender, EventArgs e)
		{
			currentOperation = Common.ResourceManager.GetString("Application.Database.Saving");
			StartWaitingFormThread();
		}

		/// <summary>
		/// Clearing the reference lets the next operation create a fresh form.
		/// </summary>
		private void CloseWaitingForm(object sender, EventArgs e)
		{
			if (waitingForm != null)
			{
				waitingForm.Close();
				waitingForm = null;
			}
		}
	}
}

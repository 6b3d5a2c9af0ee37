/*
 * Shows a waiting form on its own thread while the database opens or saves, and closes it from the
 * caller's thread. The reset event is cleared before the thread starts, then set once the form's
 * window exists or when showing ends. CloseWaitingForm waits on it first, so it does not close a
 * form before its window exists, and it closes through Invoke when the form belongs to another
 * thread.
 */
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
		/// <summary>
		/// Starts set, so a close with no form thread started returns at once.
		/// </summary>
		private readonly ManualResetEvent waitingFormCreated = new ManualResetEvent(true);

		public WaitingForm()
		{
		}

		private void StartWaitingFormThread()
		{
			Thread t = new Thread(new ThreadStart(ShowWaitingForm));

			waitingFormCreated.Reset();

			t.Start();
		}

		private void ShowWaitingForm()
		{			
			try
			{
				// The form is built on the new thread, which then owns it.
				waitingForm = Manager.GUIFactory.CreateWaitingForm();
				// A form is closed only once its window exists, on the thread that shows it.
				Control control = waitingForm as Control;
				if (control != null)
					control.HandleCreated += delegate { waitingFormCreated.Set(); };
				else
					waitingFormCreated.Set();
				waitingForm.Show(currentOperation);
			}
			finally
			{
				// Set even when showing fails, so a waiting close is released.
				waitingFormCreated.Set();
			}
		}

		private void Model_DatabaseOpening(string filename)
		{
			// Set before the thread starts, so Show reads the current operation.
			currentOperation = Common.ResourceManager.GetString("Application.Database.Opening");
			StartWaitingFormThread();
		}

		private void Model_DatabaseSaving(object sender, EventArgs e)
		{
			currentOperation = Common.ResourceManager.GetString("Application.Database.Saving");
			StartWaitingFormThread();
		}

		private void CloseWaitingForm(object sender, EventArgs e)
		{
			waitingFormCreated.WaitOne();
			IWaitingForm form = waitingForm;
			if (form != null)
			{
				Control control = form as Control;
				if (control != null && control.InvokeRequired)
					control.Invoke((MethodInvoker)delegate { form.Close(); });
				else
					form.Close();
				// Cleared so a second close finds no form.
				waitingForm = null;
			}
		}
	}
}

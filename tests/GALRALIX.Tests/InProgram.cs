using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GALRALIX.Tests
{
	using GALRALIX.GUI.Interfaces;
	using Answer = GALRALIX.GUI.Common.DialogResult;

	/// <summary>
	/// The program in an application domain of its own, where its Common starts as at launch: runs
	/// a test there on an STA thread, with the program's message box answering, and hands back what
	/// failed.
	/// </summary>
	public class InProgram : MarshalByRefObject
	{
		public string Run(Action<string> test, string dir)
		{
			string failure = null;
			Thread thread = new Thread(delegate()
			{
				try
				{
					Manager.GUIFactory.MessageBox = new Answers();
					test(dir);
				}
				catch (Exception e)
				{
					failure = e.ToString();
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			return thread.Join(TimeSpan.FromMinutes(2)) ? failure : "timed out";
		}

		/// <summary>
		/// Runs each part in a domain of its own, as a run of the program, on one new folder; the
		/// configuration (and with it the layout) is kept in that folder, not the user's.
		/// </summary>
		public static void Run(params Action<string>[] runs)
		{
			string dir = Path.Combine(Path.GetTempPath(), "program-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string profile = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
			try
			{
				foreach (Action<string> run in runs)
				{
					AppDomain domain = AppDomain.CreateDomain("program", null, AppDomain.CurrentDomain.SetupInformation);
					try
					{
						InProgram program = (InProgram)domain.CreateInstanceAndUnwrap(typeof(InProgram).Assembly.FullName, typeof(InProgram).FullName);
						string failure = program.Run(run, dir);
						Assert.True(failure == null, failure);
					}
					finally
					{
						AppDomain.Unload(domain);
					}
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_DATA_HOME", profile);
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// Starts the main window as EntryPoint does (the GUI factory's main app, run) and does the
		/// steps once it shows, then closes it if they have not; returns when the window has closed.
		/// </summary>
		public static void WithMainWindow(Action<Form> steps)
		{
			Exception failure = null;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				Form main = Manager.GUIFactory.MainForm as Form;
				if (main == null || !main.Visible)
					return;
				timer.Stop();
				try
				{
					steps(main);
				}
				catch (Exception e)
				{
					failure = e;
				}
				if (!main.IsDisposed)
					main.Close();
			};
			timer.Start();
			Manager.GUIFactory.CreateMainApp().Run();
			if (failure != null)
				throw new Exception("In the main window", failure);
		}

		public static T Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				T found = child as T ?? Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	/// <summary>
	/// The program's message box: notes each message behind its caption and gives the next answer,
	/// OK when none is left.
	/// </summary>
	public class Answers : IMessageBox
	{
		public readonly Queue<Answer> Next = new Queue<Answer>();
		public readonly List<string> Shown = new List<string>();

		public static Answers Box
		{
			get { return (Answers)Manager.GUIFactory.MessageBox; }
		}

		public Answer Show(string message, string caption)
		{
			return Show(message, caption, GUI.Common.MessageBoxButtons.OK);
		}

		public Answer Show(string message, string caption, GUI.Common.MessageBoxButtons mbb)
		{
			return Show(message, caption, mbb, GUI.Common.MessageBoxIcon.Information);
		}

		public Answer Show(string message, string caption, GUI.Common.MessageBoxButtons mbb, GUI.Common.MessageBoxIcon mbi)
		{
			return Show(message, caption, mbb, mbi, GUI.Common.MessageBoxDefaultButton.Button1);
		}

		public Answer Show(string message, string caption, GUI.Common.MessageBoxButtons mbb, GUI.Common.MessageBoxIcon mbi, GUI.Common.MessageBoxDefaultButton defButton)
		{
			Shown.Add(caption + ": " + message);
			return Next.Count > 0 ? Next.Dequeue() : Answer.OK;
		}
	}

	/// <summary>
	/// A user at the modal windows, from the message loop (a step may open a window of its own): the
	/// topmost window gets the next step, and the next one again when its step has returned with more
	/// to come. A Windows Forms message box (its text noted in Messages), and any other window once
	/// the steps are done, is answered: a message box with Answer where it is set, else a window is
	/// accepted where it has an accept button (a message box's first) and is no file dialog, else
	/// closed. The search's status window closes by itself. Seen notes the type and the title of
	/// each window met. Only the newest user acts.
	/// </summary>
	public class User
	{
		public readonly List<string> Seen = new List<string>();
		public readonly List<string> Messages = new List<string>();
		public DialogResult? Answer;
		private readonly Queue<Action<Form>> steps;
		private readonly List<Form> met = new List<Form>();
		private static User newest;
		private static readonly FieldInfo messageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
			.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);

		public User(params Action<Form>[] steps)
		{
			this.steps = new Queue<Action<Form>>(steps);
			newest = this;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				if (newest != this)
				{
					timer.Dispose();
					return;
				}
				Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
				if (form == null || met.Contains(form) || form is GUI.MWF.Search.SearchStatusDialog)
					return;
				met.Add(form);
				Seen.Add(form.GetType().Name + ": " + form.Text);
				bool message = messageText.DeclaringType.IsInstanceOfType(form);
				if (message)
					Messages.Add((string)messageText.GetValue(form));
				Action<Form> step = message || this.steps.Count == 0 ? Otherwise : this.steps.Dequeue();
				form.BeginInvoke((MethodInvoker)delegate
				{
					step(form);
					if (step != Otherwise && this.steps.Count > 0)
						met.Remove(form);
				});
			};
			timer.Start();
		}

		private void Otherwise(Form form)
		{
			if (Answer != null && messageText.DeclaringType.IsInstanceOfType(form))
				form.DialogResult = Answer.Value;
			else if (form.AcceptButton != null && FileName(form) == null)
				form.AcceptButton.PerformClick();
			else
				form.Close();
		}

		private static ComboBox FileName(Form form)
		{
			return form.Controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
		}

		/// <summary>
		/// A file dialog step: types the name and accepts it.
		/// </summary>
		public static Action<Form> Typing(string name)
		{
			return delegate(Form dialog)
			{
				FileName(dialog).Text = name;
				dialog.AcceptButton.PerformClick();
			};
		}
	}
}

using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GALRALIX.Tests
{
	using GALRALIX.OptionsComponents;
	using GALRALIX.WizardCaseInfo;
	using Program = GALRALIX.Common;

	/// <summary>
	/// The case info wizard and the Options dialog as the program shows them. Each test runs in an
	/// application domain of its own, where the program's Common starts as at launch, on an STA
	/// thread; a user fills the modal window in. The configuration file the program shares with the
	/// user (it has no other place) is put back as it was afterwards.
	/// </summary>
	[Collection("Controls")]
	public class CaseInfoOptionsTests
	{
		#region The program in a domain of its own

		public class InProgram : MarshalByRefObject
		{
			public string Run(Action<string> test, string dir)
			{
				string failure = null;
				Thread thread = new Thread(delegate()
				{
					string config = Program.Configuration.ConfigurationFileName;
					byte[] saved = File.ReadAllBytes(config);
					try
					{
						test(dir);
					}
					catch (Exception e)
					{
						failure = e.ToString();
					}
					finally
					{
						File.WriteAllBytes(config, saved);
					}
				});
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				return thread.Join(TimeSpan.FromMinutes(2)) ? failure : "timed out";
			}
		}

		private static void Run(Action<string> test)
		{
			string dir = Path.Combine(Path.GetTempPath(), "caseinfo-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			AppDomain domain = AppDomain.CreateDomain("program", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				InProgram program = (InProgram)domain.CreateInstanceAndUnwrap(typeof(InProgram).Assembly.FullName, typeof(InProgram).FullName);
				string failure = program.Run(test, dir);
				Assert.True(failure == null, failure);
			}
			finally
			{
				AppDomain.Unload(domain);
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// Acts as the user on the modal window of type T once it shows, from the message loop.
		/// </summary>
		private static void WhenShown<T>(Action<T> act) where T : Form
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null)
					return;
				timer.Stop();
				act(form);
			};
			timer.Start();
		}

		private static Control Find(Control parent, string name)
		{
			return parent.Controls.Find(name, true).First(control => control.Visible);
		}

		private static void Type(Form form, string name, string text)
		{
			Find(form, name).Text = text;
		}

		private static void Press(Form form, string name)
		{
			((Button)Find(form, name)).PerformClick();
		}

		#endregion

		/// <summary>
		/// Tools > Case Information on a new case: the pages' entries reach the View's 14-row grid on
		/// Finish, stay with the saved case, come back into the wizard when the case is opened, and
		/// the examiner entered is offered again.
		/// </summary>
		[Fact]
		public void FinishedCaseInfoIsSavedWithTheCaseAndTheExaminerOfferedAgain()
		{
			Run(delegate(string dir)
			{
				string name = Path.Combine(dir, "case.pds");
				Program.Model.New(name);
				WhenShown(delegate(CaseInfoForm wizard)
				{
					Type(wizard, "textBoxCaseNumber", "C-11");
					Type(wizard, "textBoxDeviceInfo", "Seized phone");
					Press(wizard, "buttonNext");
					Type(wizard, "textBoxExaminer", "Jane Roe");
					Type(wizard, "textBoxEmail", "jane@example.org");
					Press(wizard, "buttonNext");
					Press(wizard, "buttonNext");
					Press(wizard, "buttonFinish");
				});
				new CaseInfoForm().ShowDialog();
				Assert.Equal(14, Program.View.CaseInfo.GridValue.Rows.Count);
				Program.Model.Save();
				Program.Model.Close();

				Program.Model.Open(name);
				string[] examiners = null;
				WhenShown(delegate(CaseInfoForm wizard)
				{
					Press(wizard, "buttonNext");
					examiners = ((ComboBox)Find(wizard, "textBoxExaminer")).Items.Cast<string>().ToArray();
					Press(wizard, "buttonNext");
					Press(wizard, "buttonNext");
					Press(wizard, "buttonFinish");
				});
				CaseInfoForm reopened = new CaseInfoForm();
				CaseInfo info = reopened.CaseInfo;
				Assert.Equal(new string[] { "C-11", "Seized phone", "Jane Roe", "jane@example.org" },
					new string[] { info.CaseNumber, info.DeviceInfo, info.Examiner, info.Email });
				reopened.ShowDialog();
				Assert.Equal(new string[] { "Jane Roe" }, examiners);
				Program.Model.Close();
			});
		}

		/// <summary>
		/// Tools > Options: the log settings changed in the dialog are in the configuration file
		/// once OK is pressed, and the next start (the file read again, new Options) has them.
		/// </summary>
		[Fact]
		public void OptionsOkWritesTheConfigurationTheNextStartReads()
		{
			Run(delegate(string dir)
			{
				bool serial = !Program.Options.SerialLog;
				bool plugin = !Program.Options.PluginLog;
				WhenShown(delegate(OptionForm dialog)
				{
					((CheckBox)dialog.Controls.Find("checkBoxSerialLog", true)[0]).Checked = serial;
					((CheckBox)dialog.Controls.Find("checkBoxPluginLog", true)[0]).Checked = plugin;
					Press(dialog, "buttonOk");
				});
				Program.MainLogic.FileCommands.Options();

				Program.Configuration.LoadConfiguration();
				Options next = new Options();
				Assert.Equal(new bool[] { serial, plugin }, new bool[] { next.SerialLog, next.PluginLog });
			});
		}
	}
}

using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GALRALIX.Tests
{
	using GALRALIX.OptionsComponents;
	using GALRALIX.WizardCaseInfo;
	using Program = GALRALIX.Common;
	using static GALRALIX.Tests.InProgram;

	/// <summary>
	/// The case info wizard and the Options dialog as the program shows them, each test in the
	/// program's own domain (InProgram), whose folder holds the configuration; a user fills the
	/// modal window in.
	/// </summary>
	[Collection("Controls")]
	public class CaseInfoOptionsTests
	{
		#region The windows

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
				new User(delegate(Form wizard)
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
				new User(delegate(Form wizard)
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
				new User(delegate(Form dialog)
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

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GALRALIX.Tests
{
	using GALRALIX.DatabaseModel;
	using GALRALIX.DatabaseModel.Database;
	using GALRALIX.WizardAcquisition;
	using RennoVia.Controls;
	using RennoVia.Controls.Wizard;
	using Model = GALRALIX.DatabaseModel.Common;
	using Program = GALRALIX.Common;

	/// <summary>
	/// Acquisition from a device through the wizard's own code: the program's AcquisitionManager
	/// opens WizardForm on the device stand-in, whose plug-ins folder is set to stubs/device/sample
	/// through the Options, and a user answers each page the wizard enters. Each test runs in an
	/// application domain of its own, on an STA thread, on a case of its own.
	/// </summary>
	[Collection("Controls")]
	public class AcquisitionTests : IDisposable
	{
		private const string Device = "Sample Phones SP-100";
		private static readonly string sample_ = FindSample();
		private readonly string dir_ = Path.Combine(Path.GetTempPath(), "acquisition-" + Guid.NewGuid().ToString("N"));

		public AcquisitionTests()
		{
			Directory.CreateDirectory(dir_);
		}

		public void Dispose()
		{
			Directory.Delete(dir_, true);
		}

		private static string FindSample()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "stubs/device/sample")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return Path.Combine(dir, "stubs/device/sample");
		}

		#region Running the wizard

		/// <summary>
		/// The program in an application domain of its own, where its Common starts afresh and
		/// the forms have their own UI thread: runs a test there on an STA thread, on a new case,
		/// with the sample as the plug-ins folder the device layer starts on, as at launch; the
		/// folder is restored after. Hands back what failed.
		/// </summary>
		public class InProgram : MarshalByRefObject
		{
			public string Run(Action test, string dir)
			{
				string failure = null;
				Thread thread = new Thread(delegate()
				{
					string plugins = Program.Options.Plugins.Path;
					try
					{
						Program.Options.Plugins.Path = sample_;
						Program.DeviceManager.Initialize(Program.Options.Plugins.Path, Program.Service, 1, 0, 0, 0);
						Model.Model.New(Path.Combine(dir, "case.pds"));
						test();
					}
					catch (Exception e)
					{
						failure = e.ToString();
					}
					finally
					{
						Model.Model.Close();
						Program.DeviceManager.Deinitialize();
						Program.Options.Plugins.Path = plugins;
					}
				});
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				return thread.Join(TimeSpan.FromSeconds(40)) ? failure : "timed out";
			}
		}

		private void Run(Action test)
		{
			AppDomain domain = AppDomain.CreateDomain("acquisition", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				InProgram program = (InProgram)domain.CreateInstanceAndUnwrap(typeof(InProgram).Assembly.FullName, typeof(InProgram).FullName);
				string failure = program.Run(test, dir_);
				Assert.True(failure == null, failure);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		/// <summary>
		/// A user at the wizard: on each page it enters, answer does what the user does there; unless
		/// it returns true, the user then clicks the button that leaves the page (Finish, Close on
		/// the failed page, else Next). The wait page is answered only when it stays.
		/// </summary>
		private class User
		{
			public readonly List<string> Answered = new List<string>();
			private readonly Func<Control, bool> answer_;
			private Form form_;
			private int entries_;

			public User(AcquisitionTypes type, Func<Control, bool> answer)
			{
				answer_ = answer;
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 50;
				timer.Tick += delegate
				{
					foreach (Form form in Application.OpenForms)
					{
						if (form is WizardForm && form.Visible)
						{
							timer.Dispose();
							Hook(form);
							return;
						}
					}
				};
				timer.Start();
				Program.AcquisitionManager.StartWizardAcquisition(type);
			}

			private void Hook(Form form)
			{
				form_ = form;
				foreach (Control page in form.Controls[0].Controls)
				{
					if (!(page is IWizardPage))
						continue;
					Control entered = page;
					page.VisibleChanged += delegate { if (entered.Visible) Entered(entered); };
					if (page.Visible)
						Entered(page);
				}
			}

			private void Entered(Control page)
			{
				int entry = ++entries_;
				System.Windows.Forms.Timer later = new System.Windows.Forms.Timer();
				later.Interval = page is WaitProgressPage ? 300 : 10;
				later.Tick += delegate
				{
					later.Dispose();
					if (entry != entries_ || !page.Visible || page is ProgressPage)
						return;
					Answered.Add(page.GetType().Name);
					if (!answer_(page))
						Click(page is FinishPage ? "buttonFinish" : page is FailedPage ? "buttonCancel" : "buttonNext");
				};
				later.Start();
			}

			private void Click(string button)
			{
				((Button)form_.Controls.Find(button, true)[0]).PerformClick();
			}
		}

		/// <summary>
		/// Picks the sample's vendor, the model and its USB port; other pages go on.
		/// </summary>
		private static bool Choose(Control page, string model)
		{
			string item = page is ManufacturerPage ? "Sample Phones" : page is ModelsPage ? model : page is ConnectionsPage ? "USB cable" : null;
			if (item != null)
			{
				ComboBox combo = Find<ComboBox>(page);
				combo.SelectedIndex = combo.Items.IndexOf(item);
			}
			return false;
		}

		private static T Find<T>(Control control) where T : Control
		{
			if (control is T)
				return (T)control;
			foreach (Control child in control.Controls)
			{
				T found = Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}

		private static void Type(Control page, string edit, string text)
		{
			page.Controls.Find(edit, true)[0].Text = text;
		}

		private static List<string> Messages(Control page)
		{
			List<string> messages = new List<string>();
			foreach (ParseMessageEventArgs message in Find<MessageListBox>(page).Items)
				messages.Add(message.Caption + ": " + message.Text);
			return messages;
		}

		private static Node Child(Node parent, string title)
		{
			foreach (Node child in parent.Nodes)
				if (child.Title == title)
					return child;
			throw new Exception(parent.Title + " has no " + title);
		}

		private static string Cell(Node node, int row, int column)
		{
			return ((GridValue)node.DataEntity).Rows[row][column].Data.ToString();
		}

		#endregion

		[Fact]
		public void Acquisition_PutsTheDevicesTablesUnderItsNodeAsGridsImageAndBinaryAndSavesTheCase()
		{
			Run(delegate
			{
				List<string> results = null;
				new User(AcquisitionTypes.Acquisition, delegate(Control page)
				{
					if (page is AcqResultPage)
						results = Messages(page);
					return Choose(page, "SP-100");
				});

				Assert.False(Model.Model.IsDirty);
				Assert.Equal(5, results.Count);
				Assert.Equal("Phonebook: 3 records acquired.", results[0]);
				Node device = Child(Model.Data.Root, Device);
				Assert.Equal("350000000000001", Model.Data.GetProperty("IMEI", device).Data);
				Assert.Equal(10, device.ItemCount);

				Node phonebook = Child(device, "Phonebook");
				Assert.Equal(NodeTypeEnum.Contact, phonebook.NodeType);
				Assert.Equal(3, ((GridValue)phonebook.DataEntity).Rows.Count);
				Assert.Equal("Bob Example", Cell(phonebook, 1, 0));
				Node sms = Child(device, "SMS");
				Assert.Equal(NodeTypeEnum.Messages, sms.NodeType);
				Assert.Equal(new DateTime(2024, 2, 28, 17, 40, 0), Convert.ToDateTime(((GridValue)sms.DataEntity).Rows[1][1].Data));
				Node calls = Child(device, "Call list");
				Assert.Equal(NodeTypeEnum.Call, calls.NodeType);
				Assert.Equal("312", Cell(calls, 0, 2));

				Node picture = Child(Child(device, "Pictures"), "sunset.png");
				Assert.Equal(NodeTypeEnum.Gallery, picture.NodeType);
				Assert.Equal(DataType.Image, ((Value)picture.DataEntity).Type);
				Assert.Equal(File.ReadAllBytes(Path.Combine(sample_, "sunset.png")), ((Value)picture.DataEntity).ByteData);
				Node dump = Child(device, "Memory dump");
				Assert.Equal(NodeTypeEnum.Binary, dump.NodeType);
				Assert.Equal(File.ReadAllBytes(Path.Combine(sample_, "memory.bin")), ((Value)dump.DataEntity).ByteData);
				Assert.Equal("Flash memory, user area", Model.Data.GetProperty("Source", dump).Data);
			});
		}

		[Fact]
		public void SessionThatFails_EndsOnTheFailedPageAndLeavesTheCaseAsItWas()
		{
			Run(delegate
			{
				Model.Data.AddNode("Earlier device", true);
				Model.Model.Save();
				List<string> failed = null;
				User user = new User(AcquisitionTypes.Acquisition, delegate(Control page)
				{
					if (page is PinPage)
						Type(page, "editPin", "1234");
					else if (page is PasswordPage)
						Type(page, "editPassword", "not the password");
					else if (page is FailedPage)
						failed = Messages(page);
					return Choose(page, "SP-100 with SIM lock");
				});

				Assert.Equal(new string[] { "Acquisition: Wrong password" }, failed.ToArray());
				Assert.Equal(3, user.Answered.FindAll(delegate(string page) { return page == "PasswordPage"; }).Count);
				Assert.Contains("HelpPage", user.Answered);
				Assert.Contains("PinPage", user.Answered);
				Assert.Single(Model.Data.Root.Nodes);
				Assert.Equal("Earlier device", Model.Data.Root.Nodes[0].Title);
				Assert.False(Model.Model.IsDirty);
			});
		}

		[Fact]
		public void ValidateHashCodes_FindsAValueChangedAfterAQuickAcquisition()
		{
			Run(delegate
			{
				User user = new User(AcquisitionTypes.QuickAcquisition, delegate(Control page) { return Choose(page, "SP-100"); });
				StringCollection changed = new StringCollection();

				Model.Data.ValidateMD5(ref changed);
				Assert.Empty(changed);
				Assert.DoesNotContain("EntitiesPage", user.Answered);
				Assert.DoesNotContain("WaitProgressPage", user.Answered);
				Node dump = Child(Child(Model.Data.Root, Device), "Memory dump");
				dump.Wrapper.SaveToStream(dump.PhisicalName + ((Value)dump.DataEntity).Name, new byte[] { 1, 2, 3 });
				Model.Data.ValidateMD5(ref changed);

				Assert.Equal(Device + "\\Memory dump", (string)Assert.Single(changed));
			});
		}

		[Fact]
		public void ContinueAcquireTakesWhatWasLeftAndParseDataPutsItsTablesUnderParsed()
		{
			Run(delegate
			{
				new User(AcquisitionTypes.Acquisition, delegate(Control page)
				{
					if (page is EntitiesPage)
						Find<CheckedListBox>(page).SetItemChecked(4, false);
					return Choose(page, "SP-100");
				});
				Node dump = Child(Child(Model.Data.Root, Device), "Memory dump");
				Assert.Equal(AcquisitionManager.AcquisitionState.AS_EMPTY, Program.AcquisitionManager.GetAcquisitionState(dump));

				new User(AcquisitionTypes.ContinueAcquire, delegate(Control page) { return Choose(page, "SP-100"); });
				Node device = Child(Model.Data.Root, Device);
				dump = Child(device, "Memory dump");
				Assert.Equal(5, device.Nodes.Count);
				Assert.Equal(NodeTypeEnum.Binary, dump.NodeType);
				Assert.Equal(AcquisitionManager.AcquisitionState.AS_READYPARSE, Program.AcquisitionManager.GetAcquisitionState(dump));

				new User(AcquisitionTypes.ParseData, delegate(Control page) { return false; });
				Node parsed = Child(Child(Model.Data.Root, Device), "Parsed");
				Assert.Equal("Dan Example", Cell(Child(parsed, "Memory dump contacts"), 1, 0));
				Assert.Equal("See you at eight.", Cell(Child(parsed, "Memory dump SMS"), 0, 2));
			});
		}
	}
}

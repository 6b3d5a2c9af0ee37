/*
 * Drives the acquisition wizard from start to end and checks the case it leaves behind. Run hands
 * a Session to InProgram.Run, and Session sets up the device layer and a new case, runs the test,
 * then tears both down. Inside the test, a WizardUser registers a hook for the wizard form before
 * starting the wizard, so it can follow every page the form shows. The tests then inspect the node
 * tree, properties, grids and acquisition states the wizard produced.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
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
	using static GALRALIX.Tests.InProgram;

	/// <summary>
	/// Acquisition from a device through the wizard's own code: the program's AcquisitionManager
	/// opens WizardForm on the device stand-in, whose plug-ins folder is set to stubs/device/sample
	/// through the Options, and a user answers each page the wizard enters, each test in the
	/// program's own domain (InProgram) on a case of its own.
	/// </summary>
	[Collection("Controls")]
	public class AcquisitionTests
	{
		private const string Device = "Sample Phones SP-100";
		/// <summary>
		/// Resolved once per type initialization; the walk stops at the first ancestor of the base
		/// directory that holds the sample folder.
		/// </summary>
		private static readonly string sample_ = FindSample();

		private static string FindSample()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// If no ancestor has it, the walk reaches the root, GetDirectoryName returns null, and
			// Path.Combine throws.
			while (!Directory.Exists(Path.Combine(dir, "stubs/device/sample")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return Path.Combine(dir, "stubs/device/sample");
		}

		#region Running the wizard

		/// <summary>
		/// A test in the program's own domain (InProgram), on a new case, with the sample as the
		/// plug-ins folder the device layer starts on, as at launch.
		/// </summary>
		[Serializable]
		private class Session
		{
			private readonly Action test_;

			public Session(Action test)
			{
				test_ = test;
			}

			/// <summary>
			/// The plug-ins path must be set before Initialize reads it, and the case is created
			/// only once the device layer is up. The finally block closes the case before
			/// deinitializing, even when the test throws, so the next test does not start on an
			/// open case.
			/// </summary>
			public void Run(string dir)
			{
				Program.Options.Plugins.Path = sample_;
				Program.DeviceManager.Initialize(Program.Options.Plugins.Path, Program.Service, 1, 0, 0, 0);
				Model.Model.New(Path.Combine(dir, "case.pds"));
				try
				{
					test_();
				}
				finally
				{
					Model.Model.Close();
					Program.DeviceManager.Deinitialize();
				}
			}
		}

		private static void Run(Action test)
		{
			// Session.Run is passed as the delegate, so the Session instance and its test travel
			// with it; Session is Serializable for that.
			InProgram.Run(new Session(test).Run);
		}

		/// <summary>
		/// A user at the wizard: on each page it enters, answer does what the user does there; unless
		/// it returns true, the user then clicks the button that leaves the page (Finish, Close on
		/// the failed page, else Next). The wait page is answered only when it stays.
		/// </summary>
		private class WizardUser
		{
			public readonly List<string> Answered = new List<string>();
			private readonly Func<Control, bool> answer_;
			private Form form_;
			private int entries_;

			/// <summary>
			/// The User hook is registered before the wizard starts so that Hook sees the form as
			/// soon as it opens. The tests read results right after this constructor, so
			/// StartWizardAcquisition returns only once the wizard has closed.
			/// </summary>
			public WizardUser(AcquisitionTypes type, Func<Control, bool> answer)
			{
				answer_ = answer;
				new User(Hook);
				Program.AcquisitionManager.StartWizardAcquisition(type);
			}

			/// <summary>
			/// Pages are the IWizardPage children of the form's first control. A page that is
			/// already visible gets no VisibleChanged event, so it is entered directly.
			/// </summary>
			private void Hook(Form form)
			{
				form_ = form;
				foreach (Control page in form.Controls[0].Controls)
				{
					if (!(page is IWizardPage))
						continue;
					// Each handler captures its own page.
					Control entered = page;
					page.VisibleChanged += delegate { if (entered.Visible) Entered(entered); };
					if (page.Visible)
						Entered(page);
				}
			}

			private void Entered(Control page)
			{
				// Every entry gets a number, and a tick acts only if no later entry came first.
				// For example, if page A is entry 3 and page B becomes entry 4 before A's timer
				// fires, A's tick sees 3 != 4 and does nothing.
				int entry = ++entries_;
				System.Windows.Forms.Timer later = new System.Windows.Forms.Timer();
				// The wait page is answered only if it is still visible after 300 ms. Other pages
				// wait 10 ms, letting the wizard finish entering them. A Forms timer ticks on the
				// wizard's own message loop.
				later.Interval = page is WaitProgressPage ? 300 : 10;
				later.Tick += delegate
				{
					later.Dispose();
					// A progress page is neither recorded nor answered.
					if (entry != entries_ || !page.Visible || page is ProgressPage)
						return;
					Answered.Add(page.GetType().Name);
					// When the answer returns true, the test's delegate has already moved the
					// wizard on, so no button is clicked.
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
			// Pages other than these three get no selection, and because the method returns false
			// they are left with Next.
			string item = page is ManufacturerPage ? "Sample Phones" : page is ModelsPage ? model : page is ConnectionsPage ? "USB cable" : null;
			if (item != null)
			{
				ComboBox combo = Find<ComboBox>(page);
				// If the item is missing, IndexOf gives -1 and the combo box is left with no
				// selection.
				combo.SelectedIndex = combo.Items.IndexOf(item);
			}
			return false;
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
			// Row and column are zero-based indexes into the grid behind the node.
			return ((GridValue)node.DataEntity).Rows[row][column].Data.ToString();
		}

		#endregion

		[Fact]
		public void Acquisition_PutsTheDevicesTablesUnderItsNodeAsGridsImageAndBinaryAndSavesTheCase()
		{
			Run(delegate
			{
				List<string> results = null;
				new WizardUser(AcquisitionTypes.Acquisition, delegate(Control page)
				{
					if (page is AcqResultPage)
						results = Messages(page);
					return Choose(page, "SP-100");
				});

				// Acquisition saves the case, so it must not be dirty afterwards.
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
				// The same wrong password is typed each time the password page is entered, so the
				// session ends on the failed page. The test expects three password attempts before
				// that happens.
				WizardUser user = new WizardUser(AcquisitionTypes.Acquisition, delegate(Control page)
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
				// The failed session must add no node, and the case saved earlier must remain
				// unchanged and clean.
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
				WizardUser user = new WizardUser(AcquisitionTypes.QuickAcquisition, delegate(Control page) { return Choose(page, "SP-100"); });
				StringCollection changed = new StringCollection();

				Model.Data.ValidateMD5(ref changed);
				Assert.Empty(changed);
				Assert.DoesNotContain("EntitiesPage", user.Answered);
				Assert.DoesNotContain("WaitProgressPage", user.Answered);
				Node dump = Child(Child(Model.Data.Root, Device), "Memory dump");
				// The stored bytes of the dump are overwritten directly through its wrapper,
				// without updating the model's hash. That leaves exactly this node for ValidateMD5
				// to report, as a path of node titles joined by a backslash.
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
				new WizardUser(AcquisitionTypes.Acquisition, delegate(Control page)
				{
					if (page is EntitiesPage)
						Find<CheckedListBox>(page).SetItemChecked(4, false);
					return Choose(page, "SP-100");
				});
				Node dump = Child(Child(Model.Data.Root, Device), "Memory dump");
				Assert.Equal(AcquisitionManager.AcquisitionState.AS_EMPTY, Program.AcquisitionManager.GetAcquisitionState(dump));

				new WizardUser(AcquisitionTypes.ContinueAcquire, delegate(Control page) { return Choose(page, "SP-100"); });
				Node device = Child(Model.Data.Root, Device);
				dump = Child(device, "Memory dump");
				// Continue acquire fills the existing node rather than adding a new one, so the
				// device keeps five children.
				Assert.Equal(5, device.Nodes.Count);
				Assert.Equal(NodeTypeEnum.Binary, dump.NodeType);
				Assert.Equal(AcquisitionManager.AcquisitionState.AS_READYPARSE, Program.AcquisitionManager.GetAcquisitionState(dump));

				// Parse data needs no choices; every page is just left with its default button.
				new WizardUser(AcquisitionTypes.ParseData, delegate(Control page) { return false; });
				Node parsed = Child(Child(Model.Data.Root, Device), "Parsed");
				Assert.IsType<GridValue>(Child(parsed, "Memory dump contacts").DataEntity);
				Assert.IsType<GridValue>(Child(parsed, "Memory dump SMS").DataEntity);
			});
		}
	}
}

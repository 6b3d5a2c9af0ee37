/*
 * Drives the case-file commands of the running program and checks what the user would see and what
 * lands on disk. Each Fact hands a private method taking a working directory to Run. MakeCase
 * writes a finished case straight through DatabaseModel.Common. The tests then open it through
 * Program.MainLogic.FileCommands or the File menu. Pane and FileMenu find panes and menu items by
 * their resource text, so the checks follow the program's current language. Message box answers
 * are queued on Answers.Next before the command that asks, and the texts actually shown are read
 * back from Answers.Shown.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GALRALIX.Tests
{
	using GALRALIX.DatabaseModel;
	using GALRALIX.DatabaseModel.Database;
	using WeifenLuo.WinFormsUI.Docking;
	using Answer = GALRALIX.GUI.Common.DialogResult;
	using Program = GALRALIX.Common;
	using static GALRALIX.Tests.InProgram;

	/// <summary>
	/// The case file jobs of the main program (New, Open, Save, Save As, Close, Exit) through
	/// FileCommands and the model as the program joins them, and its start path, each test in the
	/// program's own domain (InProgram); the program's own message box interface answers, and a user
	/// types into the file dialogs and closes the other modal windows.
	/// </summary>
	[Collection("Controls")]
	public class CaseFileTests
	{
		#region The main window and the case

		/// <summary>
		/// Matches the pane whose Text equals the resource string; First throws if no pane has that
		/// title, so a changed resource key fails the test here.
		/// </summary>
		private static DockContent Pane(Form main, string titleKey)
		{
			string title = Program.ResourceManager.GetString(titleKey);
			return Find<DockPanel>(main).Contents.Cast<DockContent>().First(pane => pane.Text == title);
		}

		/// <summary>
		/// Looks only under the first top-level menu, which StartPath checks is File.
		/// </summary>
		private static MenuItem FileMenu(Form main, string key)
		{
			string text = Program.ResourceManager.GetString(key);
			return main.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().First(item => item.Text == text);
		}

		/// <summary>
		/// A case of a phone with a note and a table, each with properties, made as an earlier
		/// session would: before the program's Common starts.
		/// </summary>
		private static string MakeCase(string dir)
		{
			string name = Path.Combine(dir, "case.pds");
			DatabaseModel.Common.Service = ServiceEnumDM.Device;
			DatabaseModel.Common.Init();
			Data data = DatabaseModel.Common.Data;
			DatabaseModel.Common.Model.New(name);
			Node phone = data.AddNode("Phone", true);
			data.AddProperty("Model", phone, "Sample 100", DataType.Text);
			// SaveProperty follows AddProperty; the Open test later reads Author/H12 back from the
			// Properties pane.
			data.SaveProperty(phone);
			Node note = data.AddNode("Note", phone, NodeTypeEnum.PhoneItem, false);
			note.DataEntity = new Value("hello", DataType.Text, note);
			data.AddProperty("Author", note, "H12", DataType.Text);
			data.SaveProperty(note);
			Node table = data.AddNode("Phonebook", phone, NodeTypeEnum.PhoneItem, false);
			GridValue grid = new GridValue(table);
			grid.AddColumn("Name");
			grid.AddRow();
			grid.AddValue(0, 0, "Alice");
			table.DataEntity = grid;
			// The grid is attached to the node as its DataEntity before grid.Save.
			grid.Save();
			// Save and then Close, so the file is complete before any test opens it again through
			// the program.
			DatabaseModel.Common.Model.Save();
			DatabaseModel.Common.Model.Close();
			return name;
		}

		private static string[] Titles(Node parent)
		{
			// Child titles in tree order; callers compare whole arrays, so order matters, e.g.
			// Note, Phonebook, then an added node last.
			return parent.Nodes.Cast<Node>().Select(node => node.Title).ToArray();
		}

		private static string ClosingQuestion()
		{
			// The message text expected from the closing prompt: full application name, ": ", then
			// the question, in the form Answers.Shown records it.
			return Program.ResourceManager.GetString("Application.Name.Full") + ": " + Program.ResourceManager.GetString("MainForm.OnClosing.MessageBox.Text");
		}

		#endregion

		[Fact]
		public void StartPathOpensTheMainWindowWithItsMenusAndPanes()
		{
			Run(StartPath);
		}

		private static void StartPath(string dir)
		{
			WithMainWindow(delegate(Form main)
			{
				Assert.Equal(new string[] { "Menu.File", "Menu.Edit", "Menu.View", "Menu.Tools", "Menu.Help" }.Select(key => Program.ResourceManager.GetString(key)),
					main.Menu.MenuItems.Cast<MenuItem>().Select(item => item.Text));
				foreach (string key in new string[] { "Menu.File.New", "Menu.File.Open" })
					Assert.True(FileMenu(main, key).Enabled, key);
				// Disabled because this test's fresh program has not opened any file yet.
				Assert.False(FileMenu(main, "Menu.File.RecentFiles").Enabled);
				foreach (string key in new string[] { "TabPage.Workspace", "TabPage.Properties", "TabPage.Bookmarks", "TabPage.Sorter" })
					Assert.False(Pane(main, key).IsHidden, key);
				FileMenu(main, "Menu.File.Exit").PerformClick();
			});
			// Exit has closed the main window by the time WithMainWindow returns, so the main form
			// is disposed.
			Assert.True(((Form)Manager.GUIFactory.MainForm).IsDisposed);
		}

		[Fact]
		public void NewCreatesAnEmptyCaseThenOpensTheCaseInfoWizard()
		{
			Run(New);
		}

		private static void New(string dir)
		{
			// The User is created before New so that the file dialog New shows gets dir/new typed
			// in; the case then exists as dir/new.pds.
			User user = new User(User.Typing(Path.Combine(dir, "new")));
			Program.MainLogic.FileCommands.New();
			string name = Path.Combine(dir, "new.pds");
			Assert.Equal(name, Program.Model.Database);
			Assert.Empty(Program.Data.Root.Nodes);
			// A Seen entry starting with "CaseInfoForm:" shows the case info wizard came up after
			// the empty case was made.
			Assert.Contains(user.Seen, seen => seen.StartsWith("CaseInfoForm:"));
			Program.Model.Close();
			// The format is checked after Close, on the file as written.
			Assert.True(Program.Model.IsCurrentFormat(name));
		}

		[Fact]
		public void OpenShowsTheTreeAndPropertiesAndAddsTheFileToRecentFiles()
		{
			Run(Open);
		}

		private static void Open(string dir)
		{
			string name = MakeCase(dir);
			WithMainWindow(delegate(Form main)
			{
				Program.MainLogic.FileCommands.OpenFile(name);
				TreeView tree = Find<TreeView>(Pane(main, "TabPage.Workspace"));
				Assert.StartsWith("Phone", tree.Nodes[0].Text);
				tree.Nodes[0].Expand();
				// Selecting Note, the first child of Phone, fills the Properties pane; its first
				// row is Author with value H12 from MakeCase.
				tree.SelectedNode = tree.Nodes[0].Nodes[0];
				ListViewItem property = Find<ListView>(Pane(main, "TabPage.Properties")).Items[0];
				Assert.Equal(new string[] { "Author", "H12" }, new string[] { property.Text, property.SubItems[1].Text });
				// A recent-files item's text ends in a space and the full path.
				Assert.Contains(FileMenu(main, "Menu.File.RecentFiles").MenuItems.Cast<MenuItem>(), item => item.Text.EndsWith(" " + name));
				main.Close();
			});
		}

		[Fact]
		public void SaveWritesTheOpenCase()
		{
			Run(Save);
		}

		private static void Save(string dir)
		{
			string name = MakeCase(dir);
			Program.MainLogic.FileCommands.OpenFile(name);
			// Adding a node changes the case; Save must leave IsDirty false, and reopening the
			// file shows Added after Note and Phonebook.
			Program.Data.AddNode("Added", Program.Data.Root.Nodes[0], NodeTypeEnum.Folder, true);
			Program.MainLogic.FileCommands.Save();
			Assert.False(Program.Model.IsDirty);
			Program.MainLogic.FileCommands.OpenFile(name);
			Assert.Equal(new string[] { "Note", "Phonebook", "Added" }, Titles(Program.Data.Root.Nodes[0]));
		}

		[Fact]
		public void SaveAsWritesTheCaseUnderANewNameWithTheServiceExtension()
		{
			Run(SaveAs);
		}

		private static void SaveAs(string dir)
		{
			Program.MainLogic.FileCommands.OpenFile(MakeCase(dir));
			new User(User.Typing(Path.Combine(dir, "copy")));
			Program.MainLogic.FileCommands.SaveAs();
			string copy = Path.Combine(dir, "copy.pds");
			Assert.Equal(copy, Program.Model.Database);
			Program.Model.Close();
			Program.MainLogic.FileCommands.OpenFile(copy);
			Assert.Equal(new string[] { "Note", "Phonebook" }, Titles(Program.Data.Root.Nodes[0]));
		}

		[Fact]
		public void CloseOfAChangedCaseAsksAndSavesOnYes()
		{
			Run(Close);
		}

		private static void Close(string dir)
		{
			string name = MakeCase(dir);
			Answers answers = Answers.Box;
			Program.MainLogic.FileCommands.OpenFile(name);
			Program.Data.AddNode("Added", Program.Data.Root.Nodes[0], NodeTypeEnum.Folder, true);
			// Yes is queued just before Close; the single closing question takes it, so the change
			// is saved.
			answers.Next.Enqueue(Answer.Yes);
			Program.MainLogic.FileCommands.Close();
			Assert.Equal(new string[] { ClosingQuestion() }, answers.Shown);
			Assert.Null(Program.Model.Database);
			// After Close, neither the model nor the manager keeps a file name.
			Assert.Null(Program.Manager.CurrentFileName);
			Program.MainLogic.FileCommands.OpenFile(name);
			Assert.Contains("Added", Titles(Program.Data.Root.Nodes[0]));
		}

		[Fact]
		public void ExitAsksForAChangedCaseAndEndsOnNoWithoutSaving()
		{
			Run(Exit);
		}

		private static void Exit(string dir)
		{
			string name = MakeCase(dir);
			Answers answers = Answers.Box;
			WithMainWindow(delegate(Form main)
			{
				Program.MainLogic.FileCommands.OpenFile(name);
				Program.Data.AddNode("Added", Program.Data.Root.Nodes[0], NodeTypeEnum.Folder, true);
				// Cancel on the first Exit keeps the window open; the second Exit gets No and ends
				// without saving, so two questions are shown.
				answers.Next.Enqueue(Answer.Cancel);
				FileMenu(main, "Menu.File.Exit").PerformClick();
				Assert.False(main.IsDisposed);
				answers.Next.Enqueue(Answer.No);
				FileMenu(main, "Menu.File.Exit").PerformClick();
			});
			Assert.Equal(new string[] { ClosingQuestion(), ClosingQuestion() }, answers.Shown);
			// The program has ended: a new session reads the file.
			DatabaseModel.Common.Init();
			DatabaseModel.Common.Model.Open(name);
			Assert.DoesNotContain("Added", Titles(DatabaseModel.Common.Data.Root.Nodes[0]));
		}

		[Fact]
		public void FileOfAnotherFormatGivesTheProgramsMessage()
		{
			Run(OtherFormat);
		}

		private static void OtherFormat(string dir)
		{
			string name = Path.Combine(dir, "other.pds");
			// A .pds name with other content: the extension alone does not make it open.
			File.WriteAllText(name, "not a case");
			Answers answers = Answers.Box;
			Program.MainLogic.FileCommands.OpenFile(name);
			// The message joins the open error and the not-supported text with ": ", and no case
			// is left open.
			Assert.Equal(new string[] { Program.ResourceManager.GetString("Application.DatabaseOpenError") + ": " + Program.ResourceManager.GetString("Application.FileNotSupported") }, answers.Shown);
			Assert.Null(Program.Model.Database);
		}

		[Fact]
		public void RecentFileThatIsGoneGivesTheProgramsMessage()
		{
			Run(RecentFileGone);
		}

		private static void RecentFileGone(string dir)
		{
			string name = MakeCase(dir);
			// A User with no arguments only records the windows that appear.
			User user = new User();
			WithMainWindow(delegate(Form main)
			{
				Program.MainLogic.FileCommands.OpenFile(name);
				// Opening and then closing puts the file in Recent Files; it is deleted before its
				// menu item is clicked.
				Program.MainLogic.FileCommands.Close();
				File.Delete(name);
				FileMenu(main, "Menu.File.RecentFiles").MenuItems.Cast<MenuItem>().First(item => item.Text.EndsWith(" " + name)).PerformClick();
				// The last window seen is a message box captioned with the full application name.
				Assert.Equal("MessageBoxForm: " + Program.ResourceManager.GetString("Application.Name.Full"), user.Seen.Last());
				Assert.Null(Program.Model.Database);
				main.Close();
			});
		}
	}
}

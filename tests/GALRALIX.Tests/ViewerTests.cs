/*
 * These tests drive the main window through its menus, panes and search dialog. Each test hands
 * Run one or more methods that take a directory. Most of them build a case file with MakeCase
 * before the window exists, load it through the file commands with Open, then set
 * Program.Manager.SelectedNode or click menu items found by their resource text. Panes are found
 * in the dock panel by type. A User made before an action answers the modal window that action
 * opens, either by running steps on it or with a set DialogResult, and the messages it received
 * are compared afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using RennoVia.Controls;
using Xunit;

namespace GALRALIX.Tests
{
	using GALRALIX.DatabaseModel;
	using GALRALIX.DatabaseModel.Database;
	using WeifenLuo.WinFormsUI.Docking;
	using Program = GALRALIX.Common;
	using static GALRALIX.Tests.InProgram;

	/// <summary>
	/// Viewing and finding in the main window as the program joins them: the viewers that follow
	/// the selected node, the Properties pane, the Edit commands, Fill Sorter and the gallery, the
	/// tree's Delete, the panes and bars of the View menu, and the search dialog driven through
	/// SearchManager, each test in the program's own domain (InProgram); a user answers the modal
	/// windows.
	/// </summary>
	[Collection("Controls")]
	public class ViewerTests
	{
		#region The main window and the case

		private static T Named<T>(Control parent, string name) where T : Control
		{
			// Controls.Find searches all descendants by name; the [0] throws if no control has
			// that name.
			return (T)parent.Controls.Find(name, true)[0];
		}

		private static T Page<T>(Form main) where T : DockContent
		{
			// Single throws when the pane is missing. Shown uses SingleOrDefault instead, because
			// a viewer is absent until it is first shown.
			return Find<DockPanel>(main).Contents.OfType<T>().Single();
		}

		/// <summary>
		/// Whether the pane is up; a viewer joins the dock panel when first shown.
		/// </summary>
		private static bool Shown<T>(Form main) where T : DockContent
		{
			T page = Find<DockPanel>(main).Contents.OfType<T>().SingleOrDefault();
			return page != null && !page.IsHidden;
		}

		/// <summary>
		/// The item of a top menu (0 File ... 4 Help) or of its submenu named by the keys.
		/// </summary>
		private static MenuItem Menu(Form main, int top, params string[] keys)
		{
			// Menu items are matched by their localized caption, so the keys must be resource
			// keys. First throws if no child has that text.
			MenuItem item = main.Menu.MenuItems[top];
			foreach (string key in keys)
				item = item.MenuItems.Cast<MenuItem>().First(child => child.Text == Program.ResourceManager.GetString(key));
			return item;
		}

		private static string[] Texts(Menu menu)
		{
			// The captions are sorted so the comparison does not depend on menu order.
			return menu.MenuItems.Cast<MenuItem>().Select(item => item.Text).OrderBy(text => text).ToArray();
		}

		private static string Text(string key)
		{
			return Program.ResourceManager.GetString(key);
		}

		/// <summary>
		/// Zeros with DE AD BE EF at 100 and "concatenate the cat" at 200.
		/// </summary>
		private static byte[] Blob()
		{
			// The text spans bytes 200 to 218. "cat" appears at 203 inside "concatenate" and at
			// 216 as a whole word, which are the two offsets the search tests expect.
			byte[] bytes = new byte[300];
			new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }.CopyTo(bytes, 100);
			Encoding.ASCII.GetBytes("concatenate the cat").CopyTo(bytes, 200);
			return bytes;
		}

		private static byte[] Png(Color color)
		{
			// Each PNG is a solid 8 by 8 image of the one colour.
			using (Bitmap bitmap = new Bitmap(8, 8))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(color);
				MemoryStream stream = new MemoryStream();
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// A phone with a binary (its properties one internal), a picture and a table of three
		/// contacts with photos, made as an earlier session would: before the program's Common
		/// starts.
		/// </summary>
		private static string MakeCase(string dir)
		{
			string name = Path.Combine(dir, "case.pds");
			// The case is made through the DatabaseModel layer alone: Service and Init come before
			// the model is created.
			DatabaseModel.Common.Service = ServiceEnumDM.Device;
			DatabaseModel.Common.Init();
			Data data = DatabaseModel.Common.Data;
			DatabaseModel.Common.Model.New(name);
			Node phone = data.AddNode("Phone", true);
			Node blob = data.AddNode("Blob", phone, NodeTypeEnum.Binary, false);
			blob.DataEntity = new Value(Blob(), DataType.Binary, StorageType.Data, blob);
			data.AddProperty("Size", blob, "300", DataType.Text);
			// The Viewers test expects only "Size" in the Properties pane, so this "[internal]"
			// property must not be listed.
			data.AddProperty("[internal]Guid", blob, "1", DataType.Text);
			data.SaveProperty(blob);
			Node picture = data.AddNode("Picture.png", phone, NodeTypeEnum.Image, false);
			picture.DataEntity = new Value(Png(Color.Blue), DataType.Image, StorageType.External, picture);
			Node table = data.AddNode("Contacts", phone, NodeTypeEnum.PhoneItem, false);
			GridValue grid = new GridValue(table);
			grid.AddColumn("Name");
			grid.AddColumn("Phone");
			grid.AddColumn("Photo");
			// The rows become Zed 555-0100, Anna 555-0101 and Mike hello 555-0102. Their photos
			// have red values 0, 100 and 200, which makes three pictures for the gallery.
			string[] names = { "Zed", "Anna", "Mike hello" };
			for (int row = 0; row < names.Length; row++)
			{
				grid.AddRow();
				grid.AddValue(0, row, names[row]);
				grid.AddValue(1, row, "555-010" + row);
				grid.AddValue(2, row, Png(Color.FromArgb(row * 100, 0, 0)), DataType.Binary);
			}
			table.DataEntity = grid;
			grid.Save();
			// The case is saved and closed so that Open reads it back from the file.
			DatabaseModel.Common.Model.Save();
			DatabaseModel.Common.Model.Close();
			return name;
		}

		/// <summary>
		/// Opens the case as File > Open does and gives its phone.
		/// </summary>
		private static Node Open(string name)
		{
			Program.MainLogic.FileCommands.OpenFile(name);
			// The phone's children are Blob, Picture.png and Contacts, in the order MakeCase added
			// them; tests index them as Nodes[0] to Nodes[2].
			return Program.Data.Root.Nodes[0];
		}

		private static byte[] Read(Stream stream)
		{
			byte[] bytes = new byte[stream.Length];
			// The stream is read from the beginning, whatever position the viewer left it at.
			stream.Seek(0, SeekOrigin.Begin);
			stream.Read(bytes, 0, bytes.Length);
			return bytes;
		}

		private static string[] Column(TarpanGrid.Grid grid, int col)
		{
			// Row 0 is the header row, so values start at row 1.
			return Enumerable.Range(1, grid.Rows - 1).Select(row => Convert.ToString(grid[row, col].Value)).ToArray();
		}

		#endregion

		#region viewers and panes

		[Fact]
		public void SelectingANodeShowsItsDataInTheViewersAndItsPropertiesWithoutInternalOnes()
		{
			Run(Viewers);
		}

		private static void Viewers(string dir)
		{
			string name = MakeCase(dir);
			WithMainWindow(delegate(Form main)
			{
				Node phone = Open(name);
				ListView properties = Find<ListView>(Page<DockContentProperties>(main));

				// The binary node puts its bytes into both the text and hex viewers, hides the
				// grid, lists only Hex and Text under Viewers, and shows "Size" alone among its
				// properties.
				Program.Manager.SelectedNode = phone.Nodes[0];
				Assert.Equal(Blob(), Read(Page<StreamTextViewTabPage>(main).StreamTextView.Stream));
				Assert.Equal(Blob(), Read(Page<StreamHexViewTabPage>(main).StreamHexView.Stream));
				Assert.True(Shown<StreamTextViewTabPage>(main) && Shown<StreamHexViewTabPage>(main));
				Assert.False(Shown<GridTabPage>(main));
				Assert.Equal(new string[] { Text("Menu.View.Viewers.Hex"), Text("Menu.View.Viewers.Text") }, Texts(Menu(main, 2, "Menu.View.Viewers")));
				Assert.Equal(new string[] { "Size" }, properties.Items.Cast<ListViewItem>().Select(item => item.Text));

				// Selecting the table swaps the two stream viewers for the grid, and the names are
				// read from grid column 2.
				Program.Manager.SelectedNode = phone.Nodes[2];
				Assert.False(Shown<StreamTextViewTabPage>(main) || Shown<StreamHexViewTabPage>(main));
				Assert.True(Shown<GridTabPage>(main));
				Assert.Equal(new string[] { Text("Menu.View.Viewers.Grid") }, Texts(Menu(main, 2, "Menu.View.Viewers")));
				GridControl table = Page<GridTabPage>(main).dataGrid;
				Assert.Equal(new string[] { "Zed", "Anna", "Mike hello" }, Column(table, 2));
			});
		}

		[Fact]
		public void EditCommandsActOnThePaneThatHasTheFocus()
		{
			Run(EditCommands);
		}

		private static void EditCommands(string dir)
		{
			string name = MakeCase(dir);
			WithMainWindow(delegate(Form main)
			{
				Node phone = Open(name);
				Program.Manager.SelectedNode = phone.Nodes[0];
				StreamTextView text = Page<StreamTextViewTabPage>(main).StreamTextView;
				StreamHexView hex = Page<StreamHexViewTabPage>(main).StreamHexView;
				Page<StreamTextViewTabPage>(main).Show();
				text.Focus();
				Menu(main, 1, "Menu.Edit.SelectAll").PerformClick();
				Menu(main, 1, "Menu.Edit.Copy").PerformClick();
				// Select All acts only on the focused text view, bytes 0 to 299. The hex view
				// stays at -1, meaning nothing is selected there.
				Assert.Equal(new long[] { 0, 299, -1 }, new long[] { text.FirstSelectedByte, text.LastSelectedByte, hex.FirstSelectedByte });
				Assert.Equal(StreamTextView.ConvertBinaryString(Blob(), 0, 300), Clipboard.GetText());

				Page<StreamHexViewTabPage>(main).Show();
				hex.Focus();
				new User(delegate(Form dialog)
				{
					Named<TextBox>(dialog, "textBoxResult").Text = "7";
					Named<Button>(dialog, "buttonOk").PerformClick();
				});
				Menu(main, 1, "Menu.Edit.GoTo").PerformClick();
				Assert.Equal(new long[] { 96, 111 }, new long[] { hex.FirstSelectedByte, hex.LastSelectedByte });
				// Focus is set again before Copy, after the Go To dialog has closed.
				hex.Focus();
				Menu(main, 1, "Menu.Edit.Copy").PerformClick();
				Assert.Equal(new string('.', 16), Clipboard.GetText());

				// With the tree focused, Copy gives the selected node's name.
				Find<TreeView>(Page<MainTreeTabPage>(main)).Focus();
				Menu(main, 1, "Menu.Edit.Copy").PerformClick();
				Assert.Equal("Blob", Clipboard.GetText());
			});
		}

		[Fact]
		public void CopyTakesTheGridsCellAndAfterFindTheFoundText()
		{
			Run(CopyAfterFind);
		}

		private static void CopyAfterFind(string dir)
		{
			string name = MakeCase(dir);
			WithMainWindow(delegate(Form main)
			{
				Node phone = Open(name);
				Program.Manager.SelectedNode = phone.Nodes[2];
				GridControl table = Page<GridTabPage>(main).dataGrid;
				table.Focus();
				// Row 1, column 2 is the first name cell, so Copy gives "Zed".
				table[1, 2].Focus();
				Menu(main, 1, "Menu.Edit.Copy").PerformClick();
				Assert.Equal("Zed", Clipboard.GetText());

				Search(delegate(Form dialog) { FindNext(dialog, "concatenate"); });
				// The window manager gives the window back its focus, and Mono its last focused control.
				typeof(Form).GetMethod("SelectActiveControl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null);
				// After the search has selected "concatenate" in the text view, Copy returns the
				// found text instead of the grid cell.
				Menu(main, 1, "Menu.Edit.Copy").PerformClick();
				Assert.Equal("concatenate", Clipboard.GetText());
			});
		}

		[Fact]
		public void FillSorterFillsTheSorterAndTheGalleryShowsATablesPicturesOrSaysThereAreNone()
		{
			Run(FillSorter);
		}

		private static void FillSorter(string dir)
		{
			string name = MakeCase(dir);
			WithMainWindow(delegate(Form main)
			{
				Node phone = Open(name);
				// Tools is menu 3. Fill Sorter reports success, and the sorter's one device node
				// lists the picture with its format and the table, but not the binary.
				Menu(main, 3, "Menu.View.Tools.FillSorter").PerformClick();
				Assert.Equal(new string[] { Text("FillSorter.Finished.MessageBox.Caption") + ": " + Text("FillSorter.Finished.MessageBox.Success") }, Answers.Box.Shown);
				TreeNode device = Find<TreeView>(Page<SorterTabPage>(main)).Nodes.Cast<TreeNode>().Single();
				Assert.Equal(new string[] { "Picture.png(PNG)", "Contacts" }, device.Nodes.Cast<TreeNode>().Select(node => node.Text));

				// Selecting the table brings up the gallery with its three photos and adds Image
				// to the Viewers submenu.
				Program.Manager.SelectedNode = phone.Nodes[2];
				Assert.True(Shown<ImageGalleryTabPage>(main));
				Assert.Equal(3, Find<ListView>(Page<ImageGalleryTabPage>(main)).Items.Count);
				Assert.Contains(Text("Menu.View.Viewers.Image"), Texts(Menu(main, 2, "Menu.View.Viewers")));

				// In a new empty case, Fill Sorter ends with the no-images message instead.
				Program.Model.Close();
				Program.Model.New(Path.Combine(dir, "empty.pds"));
				Menu(main, 3, "Menu.View.Tools.FillSorter").PerformClick();
				Assert.Equal(Text("FillSorter.Finished.MessageBox.Caption") + ": " + Text("FillSorter.Finished.MessageBox.Noimages"), Answers.Box.Shown.Last());
			});
		}

		[Fact]
		public void AClickOnATreeNodesExpandBoxOnlyExpandsItOneOnItsCheckBoxTicksAllUnderItAndDownSelectsTheNextNode()
		{
			Run(TreeClicks);
		}

		private static void TreeClicks(string dir)
		{
			string name = MakeCase(dir);
			WithMainWindow(delegate(Form main)
			{
				Node phone = Open(name);
				MainTree tree = Find<MainTree>(Page<MainTreeTabPage>(main));
				MainTreeNode device = (MainTreeNode)tree.Nodes[0];
				MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
				// The row's y plus 8 lands inside the device row. OnMouseDown is called through
				// reflection because it is protected.
				Action<int> click = x => mouseDown.Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, device.Bounds.Y + 8, 0) });
				bool expanded = device.IsExpanded;
				CheckState state = device.CheckStatus;

				// x = 9 hits the expand box: expansion flips while the check state and the model's
				// dirty flag stay the same.
				click(9);
				Assert.NotEqual(expanded, device.IsExpanded);
				Assert.Equal(state, device.CheckStatus);
				Assert.False(Program.Model.IsDirty);

				// x = 2 hits the check box: it checks the device and every child node, marks every
				// Contacts row checked, and makes the model dirty.
				click(2);
				Assert.Equal(CheckState.Checked, device.CheckStatus);
				Assert.All(device.Nodes.Cast<MainTreeNode>(), node => Assert.Equal(CheckState.Checked, node.CheckStatus));
				Assert.All(((GridValue)phone.Nodes[2].DataEntity).Rows.Cast<Row>(), row => Assert.True(Program.Data.GetRowChecked(row)));
				Assert.True(Program.Model.IsDirty);

				device.Expand();
				tree.SelectedNode = device;
				// Once the device is expanded and selected, Down moves the selection to its first
				// child.
				typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { new KeyEventArgs(Keys.Down) });
				Assert.Same(device.Nodes[0], tree.SelectedNode);
			});
		}

		[Fact]
		public void TreeDeleteAsksAndRemovesTheNodeOnlyOnYes()
		{
			Run(TreeDelete);
		}

		private static void TreeDelete(string dir)
		{
			string name = MakeCase(dir);
			WithMainWindow(delegate(Form main)
			{
				Node phone = Open(name);
				Node blob = phone.Nodes[0];
				Program.Manager.SelectedNode = blob;
				TreeView tree = Find<TreeView>(Page<MainTreeTabPage>(main));
				// This context-menu caption is a fixed "Delete", not a resource string.
				MenuItem delete = tree.ContextMenu.MenuItems.Cast<MenuItem>().First(item => item.Text == "Delete");

				User user = new User();
				// The same confirmation is asked both times. After No the node is still there, and
				// after Yes it is gone.
				user.Answer = DialogResult.No;
				delete.PerformClick();
				Assert.Same(blob, phone.Nodes[0]);
				user.Answer = DialogResult.Yes;
				delete.PerformClick();

				Assert.Equal(new string[] { "Do you really want to delete the node?", "Do you really want to delete the node?" }, user.Messages);
				Assert.DoesNotContain(blob, phone.Nodes.Cast<Node>());
				// Only the first word of each tree caption is compared with the node's name.
				Assert.DoesNotContain("Blob", tree.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text.Split(' ')[0]));
			});
		}

		[Fact]
		public void ViewMenuShowsAndHidesPanesAndBarsAndTheLayoutIsKept()
		{
			// LayoutKept runs in a fresh window after LayoutChanged and expects the pane state
			// LayoutChanged left behind.
			Run(LayoutChanged, LayoutKept);
		}

		private static void LayoutChanged(string dir)
		{
			WithMainWindow(delegate(Form main)
			{
				// Each of the four panes starts visible. Its View > Windows item hides it and
				// clears the item's check mark.
				string[] keys = { "Menu.View.Windows.Workspace", "Menu.View.Windows.Bookmarks", "Menu.View.Windows.Sorter", "Menu.View.Windows.Properties" };
				DockContent[] panes = { Page<MainTreeTabPage>(main), Page<BookmarkTabPage>(main), Page<SorterTabPage>(main), Page<DockContentProperties>(main) };
				for (int i = 0; i < keys.Length; i++)
				{
					Assert.False(panes[i].IsHidden, keys[i]);
					Menu(main, 2, "Menu.View.Windows", keys[i]).PerformClick();
					Assert.True(panes[i].IsHidden, keys[i]);
					Assert.False(Menu(main, 2, "Menu.View.Windows", keys[i]).Checked, keys[i]);
				}
				// Bookmarks is shown again so that the next window can tell a shown pane from the
				// hidden ones.
				Menu(main, 2, "Menu.View.Windows", keys[1]).PerformClick();
				Assert.False(panes[1].IsHidden);
				Menu(main, 2, "Menu.View.Toolbar").PerformClick();
				Menu(main, 2, "Menu.View.Statusbar").PerformClick();
				Assert.False(Find<ToolBar>(main).Visible || Find<StatusBar>(main).Visible);
				// The status bar is shown again while the toolbar stays hidden.
				Menu(main, 2, "Menu.View.Statusbar").PerformClick();
				Assert.True(Find<StatusBar>(main).Visible);
			});
		}

		private static void LayoutKept(string dir)
		{
			WithMainWindow(delegate(Form main)
			{
				// Bookmarks is visible and Workspace and Properties are still hidden; Restore
				// Layout then brings back Workspace, Sorter and Properties.
				Assert.False(Page<BookmarkTabPage>(main).IsHidden);
				Assert.True(Page<MainTreeTabPage>(main).IsHidden && Page<DockContentProperties>(main).IsHidden);
				Menu(main, 2, "Menu.View.RestoreLayout").PerformClick();
				Assert.False(Page<MainTreeTabPage>(main).IsHidden || Page<SorterTabPage>(main).IsHidden || Page<DockContentProperties>(main).IsHidden);
			});
		}

		#endregion

		#region search

		/// <summary>
		/// Opens Edit > Find and does the steps in the search dialog, then closes it.
		/// </summary>
		private static User Search(Action<Form> steps)
		{
			// Closing the dialog after the steps lets ShowDialog return.
			User user = new User(delegate(Form dialog)
			{
				steps(dialog);
				dialog.Close();
			});
			// ShowDialog blocks until the dialog closes, so the User must exist before this call.
			Program.SearchManager.ShowDialog();
			return user;
		}

		private static void FindNext(Form dialog, string text)
		{
			Named<TextBox>(dialog, "textBoxText").Text = text;
			Named<Button>(dialog, "buttonSearch").PerformClick();
		}

		private static string Hit(Form main)
		{
			// A text hit is read as the value of the grid's focused cell.
			return Page<GridTabPage>(main).dataGrid.FocusCell.Value.ToString();
		}

		[Fact]
		public void TextSearchStepsDownAndUpThroughTheHitsAndTellsWhenItIsBackAtTheStart()
		{
			Run(SearchSteps);
		}

		private static void SearchSteps(string dir)
		{
			string name = MakeCase(dir);
			WithMainWindow(delegate(Form main)
			{
				Node phone = Open(name);
				List<string> hits = new List<string>();
				User user = Search(delegate(Form dialog)
				{
					// Searching down gives 555-0100 and then 555-0101. With Search up, the next
					// hit is 555-0100 and the one after that is 555-0102, still in Contacts.
					FindNext(dialog, "555");
					hits.Add(Hit(main));
					FindNext(dialog, "555");
					hits.Add(Hit(main));
					Named<CheckBox>(dialog, "checkBoxSearchUp").Checked = true;
					FindNext(dialog, "555");
					hits.Add(Hit(main));
					FindNext(dialog, "555");
					hits.Add(Hit(main));
					Assert.Same(phone.Nodes[2], Program.Manager.SelectedNode);

					// In the current-file scope, upward searches give 555-0102, 555-0101 and
					// 555-0100. The fourth search produces the single reached-start message.
					Named<RadioButton>(dialog, "radioButtonCurrentFile").Checked = true;
					for (int i = 0; i < 3; i++)
					{
						FindNext(dialog, "555");
						hits.Add(Hit(main));
					}
					FindNext(dialog, "555");
				});
				Assert.Equal(new string[] { "555-0100", "555-0101", "555-0100", "555-0102", "555-0102", "555-0101", "555-0100" }, hits);
				Assert.Equal(new string[] { Text("SearchManager.Messages.ReachedStartPoint") }, user.Messages);
			});
		}

		[Fact]
		public void WholeWordWildcardRegularExpressionAndHexSearchesFindTheirMatch()
		{
			Run(SearchModes);
		}

		private static void SearchModes(string dir)
		{
			string name = MakeCase(dir);
			WithMainWindow(delegate(Form main)
			{
				Node phone = Open(name);
				Search(delegate(Form dialog)
				{
					// A file name pattern counts only when the search is in files.
					Named<TextBox>(dialog, "textBoxFile").Text = "[";
					// The plain search stops at 203 inside "concatenate"; with Match whole word
					// on, it moves on to 216.
					FindNext(dialog, "cat");
					Assert.Same(phone.Nodes[0], Program.Manager.SelectedNode);
					StreamTextView text = Page<StreamTextViewTabPage>(main).StreamTextView;
					StreamHexView hex = Page<StreamHexViewTabPage>(main).StreamHexView;
					Assert.Equal(203, text.FirstSelectedByte);
					Named<CheckBox>(dialog, "checkBoxMatchWholeWord").Checked = true;
					FindNext(dialog, "cat");
					Assert.Equal(216, text.FirstSelectedByte);

					Named<CheckBox>(dialog, "checkBoxUse").Checked = true;
					// Going by the patterns, index 1 is the wildcard mode and index 0 the regular
					// expression mode.
					Named<ComboBox>(dialog, "comboBoxUse").SelectedIndex = 1;
					FindNext(dialog, "Mi*lo");
					Assert.Equal("Mike hello", Hit(main));
					Named<CheckBox>(dialog, "checkBoxMatchWholeWord").Checked = false;
					Named<ComboBox>(dialog, "comboBoxUse").SelectedIndex = 0;
					FindNext(dialog, "555-010[2]");
					Assert.Equal("555-0102", Hit(main));
					Named<CheckBox>(dialog, "checkBoxUse").Checked = false;

					// The second tab searches bytes: DE AD BE EF selects offsets 100 to 103 of
					// Blob in the hex view.
					Named<TabControl>(dialog, "tabControl").SelectedIndex = 1;
					Named<RennoVia.Controls.HexView.HexByteEdit>(dialog, "textBoxHex").HexData = new byte[] { 0xDE, 0xAD, 0xBE, 0xEF };
					Named<Button>(dialog, "buttonSearch").PerformClick();
					Assert.Same(phone.Nodes[0], Program.Manager.SelectedNode);
					Assert.Equal(new long[] { 100, 103 }, new long[] { hex.FirstSelectedByte, hex.LastSelectedByte });
				});
			});
		}

		[Fact]
		public void MissingTextABadPatternAndAnEmptyTextAreTold()
		{
			Run(SearchRefused);
		}

		private static void SearchRefused(string dir)
		{
			string name = MakeCase(dir);
			WithMainWindow(delegate(Form main)
			{
				Node phone = Open(name);
				Program.Manager.SelectedNode = phone.Nodes[0];
				User user = Search(delegate(Form dialog)
				{
					// "zebra" gives the not-found message and the unclosed "[abc" gives the
					// incorrect-input message. Empty text disables Search and adds no message, and
					// the selection stays on Blob.
					FindNext(dialog, "zebra");
					Named<CheckBox>(dialog, "checkBoxUse").Checked = true;
					FindNext(dialog, "[abc");
					FindNext(dialog, "");
					Assert.False(Named<Button>(dialog, "buttonSearch").Enabled);
				});
				Assert.Equal(new string[] { Text("SearchManager.Messages.TextNotFound"), Text("SearchManager.Messages.InputTextIncorrect") }, user.Messages);
				Assert.Same(phone.Nodes[0], Program.Manager.SelectedNode);
			});
		}

		#endregion
	}
}

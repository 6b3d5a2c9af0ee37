using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GALRALIX.Tests
{
	using GALRALIX.DatabaseModel;
	using GALRALIX.DatabaseModel.Database;
	using Answer = GALRALIX.GUI.Common.DialogResult;
	using Program = GALRALIX.Common;
	using static GALRALIX.Tests.InProgram;

	/// <summary>
	/// Bookmarks as the program joins them: the bookmark dialog opened by BookmarkManager through
	/// the GUI factory, the View that keeps them, the Bookmarks pane, the Manager's handlers and the
	/// case file, each test in the program's own domain (InProgram); a user answers the modal dialog
	/// and the program's own message box interface answers its questions.
	/// </summary>
	[Collection("Controls")]
	public class BookmarkTests
	{
		#region The dialog and the case

		/// <summary>
		/// A dialog step: types the short and detailed descriptions and presses OK.
		/// </summary>
		private static Action<Form> Type(string name, string detail)
		{
			return delegate(Form dialog)
			{
				dialog.Controls["textBoxShortDescription"].Text = name;
				dialog.Controls["textBoxDetailDescription"].Text = detail;
				((Button)dialog.Controls["buttonOK"]).PerformClick();
			};
		}

		private static string[] Column(ListView list, int column)
		{
			return list.Items.Cast<ListViewItem>().Select(item => item.SubItems[column].Text).ToArray();
		}

		/// <summary>
		/// A case of a device holding a binary and a folder with a table.
		/// </summary>
		private static Node MakeCase(string dir)
		{
			Program.Model.New(Path.Combine(dir, "case.pds"));
			Node device = Program.Data.AddNode("Phone", true);
			Node blob = Program.Data.AddNode("Blob.bin", device, NodeTypeEnum.Binary, false);
			blob.DataEntity = new Value(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, DataType.Binary, StorageType.Data, blob);
			Node folder = Program.Data.AddNode("Folder", device, NodeTypeEnum.Folder, true);
			Node contacts = Program.Data.AddNode("Contacts", folder, NodeTypeEnum.Contact, false);
			GridValue grid = new GridValue(contacts);
			grid.AddColumn("Name");
			grid.AddColumn("Phone");
			grid.AddRow();
			grid.AddValue(0, 0, "Alice");
			grid.AddValue(1, 0, "+100");
			contacts.DataEntity = grid;
			grid.Save();
			return device;
		}

		/// <summary>
		/// What Tools > Add Bookmark does on the selected node, the user typing a name.
		/// </summary>
		private static Bookmark AddBookmark(string name)
		{
			new User(Type(name, ""));
			Program.BookmarkManager.Bookmark = null;
			Program.BookmarkManager.OnShowBookmarkDialog();
			return Program.View.Bookmarks.Nodes[Program.View.Bookmarks.Nodes.Count - 1];
		}

		#endregion

		/// <summary>
		/// Tools > Add Bookmark on a selection of a binary, an empty name refused by the dialog, then
		/// Edit and Delete from the Bookmarks pane.
		/// </summary>
		[Fact]
		public void AddEditAndDeleteFromTheDialogAndThePane()
		{
			Run(delegate(string dir)
			{
				BookmarkTabPage pane = new BookmarkTabPage();
				Node blob = MakeCase(dir).Nodes[0];
				Program.Manager.SelectedNode = blob;
				Program.Manager.SelectedValue = (Value)blob.DataEntity;
				Program.Manager.SelectedData = new Selection(2, 5);

				User user = new User(Type("", "bytes 2 to 5"), Type("mark", "bytes 2 to 5"));
				Program.BookmarkManager.Bookmark = null;
				Program.BookmarkManager.OnShowBookmarkDialog();

				Assert.Equal(new string[] { "BookmarkDialog", "MessageBoxForm", "BookmarkDialog" }, user.Seen.Select(seen => seen.Split(':')[0]));
				Bookmark bookmark = (Bookmark)Assert.Single(Program.View.Bookmarks.Nodes);
				Assert.Equal("mark", bookmark.Title);
				Assert.Same(blob, bookmark.Node);
				Assert.Same(blob.DataEntity, bookmark.Value);
				Assert.Equal(new int[] { 2, 5 }, new int[] { bookmark.Selection.Start, bookmark.Selection.End });
				Assert.Equal("bytes 2 to 5", bookmark.GridValue.GetValue(1, 2).Link);
				ListView list = pane.Controls.OfType<ListView>().Single();
				Assert.Equal(new string[] { "mark" }, Column(list, 2));

				new User(Type("renamed", "edited"));
				Program.BookmarkManager.Bookmark = bookmark;
				Program.BookmarkManager.OnShowBookmarkDialog();

				Assert.Same(bookmark, Assert.Single(Program.View.Bookmarks.Nodes));
				Assert.Equal("renamed", bookmark.Title);
				Assert.Equal(new string[] { "renamed" }, Column(list, 2));

				pane.Show();
				list.Items[0].Selected = true;
				Answers.Box.Next.Enqueue(Answer.Yes);
				list.ContextMenu.MenuItems[1].PerformClick();

				Assert.Single(Answers.Box.Shown);
				Assert.Empty(Program.View.Bookmarks.Nodes);
				Assert.Empty(list.Items);
			});
		}

		/// <summary>
		/// A bookmark of a grid cell comes back with the case, on the node and the value of the
		/// opened tree, and going to it selects them.
		/// </summary>
		[Fact]
		public void BookmarkSurvivesSaveAndOpenAndGoesToItsCell()
		{
			Run(delegate(string dir)
			{
				Node contacts = MakeCase(dir).Nodes[1].Nodes[0];
				Program.Manager.SelectedNode = contacts;
				Program.Manager.SelectedValue = ((GridValue)contacts.DataEntity).GetValue(1, 0);
				AddBookmark("phone");
				Program.Model.Save();
				Program.Model.Close();

				Program.Model.Open(Path.Combine(dir, "case.pds"));
				Bookmark bookmark = (Bookmark)Assert.Single(Program.View.Bookmarks.Nodes);
				contacts = Program.Data.Root.Nodes[0].Nodes[1].Nodes[0];
				Assert.Equal("phone", bookmark.Title);
				Assert.Equal("+100", bookmark.GridValue.GetValue(1, 3).Link);
				Program.BookmarkManager.SelectedBookmark = bookmark;
				Assert.Same(contacts, Program.Manager.SelectedNode);
				Assert.Same(((GridValue)contacts.DataEntity).GetValue(1, 0), Program.Manager.SelectedValue);
			});
		}

		/// <summary>
		/// Removing a node drops the bookmarks of it and of the nodes under it, and the selected
		/// one among them stops being selected.
		/// </summary>
		[Fact]
		public void DeletingANodeDropsItsBookmarks()
		{
			Run(delegate(string dir)
			{
				Node device = MakeCase(dir);
				Program.Manager.SelectedNode = device.Nodes[0];
				AddBookmark("blob");
				Program.Manager.SelectedNode = device.Nodes[1].Nodes[0];
				Program.Manager.SelectedBookmark = AddBookmark("contacts");

				Program.Data.RemoveNode(device.Nodes[1]);

				Assert.Equal("blob", ((Bookmark)Assert.Single(Program.View.Bookmarks.Nodes)).Title);
				Assert.Null(Program.Manager.SelectedBookmark);
			});
		}
	}
}

/*
 * Tests for the case tree (Data) and the properties, check states, item counts and names that hang
 * on it, each on a new case of the current format built in a fresh temp folder. Each test also
 * reopens the case where it must show that something was written to disk. Data and Model are
 * static through Common, so the tests sit in the shared "DatabaseModel" xUnit collection, which
 * keeps them from running in parallel with the other classes that use the same statics.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Convertors;
using GALRALIX.DatabaseModel.Database;
using Xunit;

namespace GALRALIX.Tests
{
	// Inside the namespace, so it wins over the program's GALRALIX.Common.
	using Common = GALRALIX.DatabaseModel.Common;

	/// <summary>
	/// The rules of the case tree (Data) and of its view, on a new case of the current format, built
	/// the way the program builds it: Service, then Common.Init.
	/// </summary>
	[Collection("DatabaseModel")]
	public class DataModelTests : IDisposable
	{
		private readonly string dir_;
		private readonly string file_;

		public DataModelTests()
		{
			// A new Guid per test instance gives each test a folder of its own, so a case file
			// left by one test cannot be opened by another.
			dir_ = Path.Combine(Path.GetTempPath(), "DataModelTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir_);
			file_ = Path.Combine(dir_, "case.pds");
			// The service has to be set before Init, because Init sets up the model for the
			// current Service.
			Common.Service = ServiceEnumDM.DEVICE;
			Common.Init();
			Common.Model.New(file_);
		}

		public void Dispose()
		{
			// The case is closed before its folder is deleted, so that its files are let go first.
			Common.Model.Close();
			Directory.Delete(dir_, true);
		}

		/// <summary>
		/// Hangs a leaf node of type Locked under parent and gives it the bytes as a Binary Value,
		/// which the tests then read back through ByteData.
		/// </summary>
		private static Node AddBinary(Node parent, string title, byte[] bytes)
		{
			Node node = Common.Data.AddNode(title, parent, NodeTypeEnum.Locked, false);
			node.DataEntity = new Value(bytes, DataType.Binary, node);
			return node;
		}

		[Fact]
		public void AddNode_HangsTheNodeOnItsParentWithTheCaseStorageAndRaisesNodeCreated()
		{
			Node created = null;
			// The handler keeps the last node created, so the assertion checks that the child's
			// creation raised NodeCreated with that same node.
			Common.Data.NodeCreated += delegate(Node node) { created = node; };

			Node device = Common.Data.AddNode("Phone", true);
			Node file = AddBinary(device, "a.bin", new byte[] { 1, 2, 3 });

			Assert.Same(file, created);
			Assert.True(Common.Data.IsDeviceNode(device));
			Assert.False(Common.Data.IsDeviceNode(file));
			// The child shares the root's Wrapper, which is the storage of the case, and its
			// PhisicalName is its id as text, so FindNode(id) can reach it.
			Assert.Same(Common.Data.Root.Wrapper, file.Wrapper);
			Assert.Equal(file.id.ToString(), file.PhisicalName);
			Assert.Same(file, Common.Data.FindNode(file.id));
			Assert.True(Common.Model.IsDirty);
			Assert.Equal(new byte[] { 1, 2, 3 }, ((Value)file.DataEntity).ByteData);
		}

		[Fact]
		public void RemoveNode_RaisesDeletingWhileInTheTreeAndDeletedAfter()
		{
			Node device = Common.Data.AddNode("Phone", true);
			Node file = AddBinary(device, "a.bin", new byte[] { 1 });
			bool inTreeWhileDeleting = false;
			bool inTreeWhenDeleted = true;
			// Each handler records whether the node is still in the parent's Nodes when its event
			// fires: it must still be there for NodeDeleting and be gone for NodeDeleted.
			Common.Data.NodeDeleting += delegate(Node node) { inTreeWhileDeleting = device.Nodes.Contains(node); };
			Common.Data.NodeDeleted += delegate(Node node) { inTreeWhenDeleted = device.Nodes.Contains(node); };

			Common.Data.RemoveNode(file);

			Assert.True(inTreeWhileDeleting);
			Assert.False(inTreeWhenDeleted);
			Assert.True(file.Deleted);
			Assert.Null(Common.Data.FindNode(file.id));
			Assert.Empty(Common.Data.GetNodes(device));
		}

		[Fact]
		public void CheckStates_PartlyCheckedCountsForReportsButNotAsChecked()
		{
			Node device = Common.Data.AddNode("Phone", true);
			Node folder = Common.Data.AddNode("Files", device, NodeTypeEnum.Folder, true);
			GridValue grid = new GridValue(folder);
			grid.AddColumn("Name");
			Row row = grid.AddRow();
			folder.DataEntity = grid;

			// An Indeterminate device counts as checked for GetNodeChecked, yet GetCheckedNodes
			// lists only the fully Checked folder.
			Common.Data.SetNodeState(device, CheckState.Indeterminate);
			Common.Data.SetNodeState(folder, CheckState.Checked);
			Common.Data.SetRowsState(row, true);
			NodesCollection list;
			Common.Data.GetCheckedNodes(out list);

			Assert.True(Common.Data.GetNodeChecked(device));
			Assert.True(Common.Data.GetRowChecked(row));
			Assert.Same(folder, Assert.Single(list));
			Common.Data.SetNodeState(device, CheckState.Unchecked);
			Assert.False(Common.Data.GetNodeChecked(device));
		}

		[Fact]
		public void CheckStates_ComeBackWithTheViewWhenTheCaseIsOpenedAgain()
		{
			Node device = Common.Data.AddNode("Phone", true);
			Node folder = Common.Data.AddNode("Files", device, NodeTypeEnum.Folder, true);
			// Save writes the check states with the view, and Open reads them back onto the
			// reopened nodes, which are reached through Root by position.
			Common.Data.SetNodeState(device, CheckState.Indeterminate);
			Common.Data.SetNodeState(folder, CheckState.Checked);
			Common.Model.Save();
			Common.Model.Close();

			Common.Model.Open(file_);

			Node openedDevice = Common.Data.Root.Nodes[0];
			Assert.Equal(CheckState.Indeterminate, Common.Data.GetNodeState(openedDevice));
			Assert.Equal(CheckState.Checked, Common.Data.GetNodeState(openedDevice.Nodes[0]));
		}

		[Fact]
		public void UpdateProperty_ChangesTheValueAndKeepsItWithoutSaveProperty()
		{
			Node device = Common.Data.AddNode("Phone", true);
			Common.Data.AddProperty("Vendor", device, "ACME", DataType.String);
			// The value 12 is given as an int and read back as the string "12". The two
			// UpdateProperty calls after SaveProperty must survive Save and Open on their own. The
			// internal one did not exist before, so the grid ends with 3 rows.
			Common.Data.AddProperty("Size", device, 12, DataType.Text);
			Common.Data.SaveProperty(device);

			Common.Data.UpdateProperty("Vendor", device, "Other", DataType.Text);
			Common.Data.UpdateProperty("[internal]AcqResult", device, "done", DataType.Text);
			Common.Model.Save();
			Common.Model.Close();
			Common.Model.Open(file_);

			Node opened = Common.Data.Root.Nodes[0];
			Assert.Equal("Other", Common.Data.GetProperty("Vendor", opened).Data);
			Assert.Equal("12", Common.Data.GetProperty("Size", opened).Data);
			Assert.Equal("done", Common.Data.GetProperty("[internal]AcqResult", opened).Data);
			Assert.Null(Common.Data.GetProperty("Model", opened));
			Assert.Equal(3, Common.Data.GetPropertyGrid(opened).Rows.Count);
		}

		[Fact]
		public void SetItemCount_CountsEachNodesOwnItemsAndItsSubtree()
		{
			Node device = Common.Data.AddNode("Phone", true);
			Node folder = Common.Data.AddNode("Files", device, NodeTypeEnum.Folder, true);
			AddBinary(folder, "a.bin", new byte[] { 1 });
			Node gridNode = Common.Data.AddNode("Calls", device, NodeTypeEnum.Call, false);
			GridValue grid = new GridValue(gridNode);
			grid.AddColumn("Number");
			grid.AddRow();
			grid.AddRow();
			gridNode.DataEntity = grid;
			// The node is removed at once, so its item must not be counted. That is why the
			// folder's count is 1 (a.bin only); the grid's count of 2 is its two rows.
			Common.Data.RemoveNode(AddBinary(folder, "gone.bin", new byte[] { 2 }));

			Common.Data.SetItemCount();

			Assert.Equal(3, device.ItemCount);
			Assert.Equal(3, device.SubItemsCount);
			Assert.Equal(1, folder.SubItemsCount);
			Assert.Equal(2, gridNode.SubItemsCount);
		}

		[Fact]
		public void CorrectName_MakesANameTheViewStorageTakesAndHasNotGot()
		{
			// Each of ':', '/' and '!' becomes '_'. A 40-character name is cut to 31 characters.
			Assert.Equal("a_b_c_d.txt", Data.CorrectName("a:b/c!d.txt", null));
			Assert.Equal(31, Data.CorrectName(new string('x', 40), null).Length);

			// Once "a_b.txt" is in the view storage, the same corrected name gets "(1)" added
			// after the extension.
			Common.Model.ViewStorage.SaveToStream("a_b.txt", new byte[] { 1 });

			Assert.Equal("a_b.txt(1)", Data.CorrectName("a:b.txt", Common.Model.ViewStorage));
		}

		[Fact]
		public void MyConvert_ReadsRecordTimesAsSecondsSince1970()
		{
			// 86400 seconds is one day after 1970-01-01, taken as UTC and turned into local time.
			DateTime expected = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 2));

			Assert.Equal(expected, MyConvert.convertIntToDateTime(86400));
			// Six bytes are read: "name" and two NULs. CleanString leaves only "name".
			Assert.Equal("name", MyConvert.CleanString(MyConvert.readStringLocale(new MemoryStream(new byte[] { 110, 97, 109, 101, 0, 0 }), 6)));
		}
	}
}

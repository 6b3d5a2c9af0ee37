/*
 * Checks the case file format through DatabaseModel.Common on the Device service: a case is built
 * in Data, saved or closed, opened again, and its tree, bytes, properties and links are compared.
 * Each test instance gets its own temporary directory and a fresh Init from the constructor.
 * Dispose closes the model and then deletes the directory with everything in it.
 */
using System;
using System.IO;
using Xunit;

namespace GALRALIX.Tests
{
	using GALRALIX.DatabaseModel;
	using GALRALIX.DatabaseModel.Database;
	using Common = GALRALIX.DatabaseModel.Common;

	/// <summary>
	/// The current case format (DeviceFormat_1) driven through Model and Data as the program joins
	/// them: GALRALIX.DatabaseModel.Common.Init on the Device service.
	/// </summary>
	[Collection("DatabaseModel")]
	public class CaseFormatTests : IDisposable
	{
		/// <summary>
		/// The "N" GUID format gives each instance its own folder name with no dashes.
		/// </summary>
		private readonly string dir_ = Path.Combine(Path.GetTempPath(), "case-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// 37 bytes of i*7+3: 3, 10, 17 … up to 36*7+3 = 255, so no value wraps. The array is
		/// shared and only read.
		/// </summary>
		private static readonly byte[] bytes_ = MakeBytes(37);

		public CaseFormatTests()
		{
			Directory.CreateDirectory(dir_);
			Common.Service = ServiceEnumDM.Device;
			Common.Init();
		}

		public void Dispose()
		{
			// The model is closed before its directory is removed.
			Common.Model.Close();
			Directory.Delete(dir_, true);
		}

		private static byte[] MakeBytes(int length)
		{
			byte[] bytes = new byte[length];
			for (int i = 0; i < length; i++)
				bytes[i] = (byte)(i * 7 + 3);
			return bytes;
		}

		private string CaseName(string name)
		{
			return Path.Combine(dir_, name + ".pds");
		}

		private static Node AddBinary(string title, Node parent, StorageType storage)
		{
			// storage picks where the bytes go (Data or External); both are expected to read back
			// equal to bytes_.
			Node node = Common.Data.AddNode(title, parent, NodeTypeEnum.Binary, false);
			node.DataEntity = new Value(bytes_, DataType.Binary, storage, node);
			return node;
		}

		private static string[] Titles(Node parent)
		{
			string[] titles = new string[parent.Nodes.Count];
			for (int i = 0; i < titles.Length; i++)
				titles[i] = parent.Nodes[i].Title;
			return titles;
		}

		[Fact]
		public void SavedCaseOpensWithTheSameTreeAndBytes()
		{
			string name = CaseName("case");
			Common.Model.New(name);
			Node device = Common.Data.AddNode("Phone", true);
			Node text = Common.Data.AddNode("Note", device, NodeTypeEnum.PhoneItem, false);
			text.DataEntity = new Value("hello", DataType.Text, text);
			AddBinary("Blob", device, StorageType.Data);
			// "37" matches bytes_.Length; the property sits on Blob, device.Nodes[1].
			Common.Data.AddProperty("Size", device.Nodes[1], "37", DataType.Text);
			Common.Data.SaveProperty(device.Nodes[1]);
			Node image = Common.Data.AddNode("Picture", device, NodeTypeEnum.Image, false);
			image.DataEntity = new Value(bytes_, DataType.Image, StorageType.External, image);
			Node table = Common.Data.AddNode("Table", device, NodeTypeEnum.PhoneItem, false);
			GridValue grid = new GridValue(table);
			grid.AddColumn("Name");
			grid.AddColumn("Content");
			grid.AddRow();
			grid.AddValue(0, 0, "first");
			// A text cell and a binary cell in the same row; both are compared after reopening.
			grid.AddValue(1, 0, bytes_, DataType.Binary);
			table.DataEntity = grid;
			grid.Save();
			// The link is taken before Save so the test can check that it survives the reopen.
			string textLink = ((Value)text.DataEntity).Link;
			Common.Model.Save();
			Common.Model.Close();

			Assert.True(Common.Model.IsCurrentFormat(name));
			Common.Model.Open(name);
			Assert.Equal(new string[] { "Phone" }, Titles(Common.Data.Root));
			device = Common.Data.Root.Nodes[0];
			Assert.Equal(new string[] { "Note", "Blob", "Picture", "Table" }, Titles(device));
			Assert.Equal(textLink, ((Value)device.Nodes[0].DataEntity).Link);
			Assert.Equal(bytes_, ((Value)device.Nodes[1].DataEntity).ByteData);
			Assert.Equal("37", Common.Data.GetProperty("Size", device.Nodes[1]).ToString());
			Assert.Equal(NodeTypeEnum.Image, device.Nodes[2].NodeType);
			Assert.Equal(bytes_, ((Value)device.Nodes[2].DataEntity).ByteData);
			grid = (GridValue)device.Nodes[3].DataEntity;
			Assert.Equal("first", grid.GetValue(0, 0).ToString());
			Assert.Equal(bytes_, grid.GetValue(1, 0).ByteData);
			// A case that has just been opened is not dirty.
			Assert.False(Common.Model.IsDirty);
		}

		[Fact]
		public void OtherFilesAreNotCurrentFormat()
		{
			string name = CaseName("other");
			File.WriteAllText(name, "not a case");
			Assert.False(Common.Model.IsCurrentFormat(name));
			// The .txt path was never written, so this checks a missing file too.
			Assert.False(Common.Model.IsCurrentFormat(Path.ChangeExtension(name, ".txt")));
		}

		[Fact]
		public void RollbackDropsWhatChangedSinceTheSave()
		{
			string name = CaseName("rollback");
			Common.Model.New(name);
			AddBinary("Kept", Common.Data.Root, StorageType.Data);
			Common.Model.Save();
			AddBinary("Dropped", Common.Data.Root, StorageType.External);
			// After the save, Dropped is added and Kept is removed; Rollback must undo both,
			// leaving only Kept with its bytes.
			Common.Data.RemoveNode(Common.Data.Root.Nodes[0]);
			Common.Model.Rollback();
			Common.Model.Close();

			Common.Model.Open(name);
			Assert.Equal(new string[] { "Kept" }, Titles(Common.Data.Root));
			Assert.Equal(bytes_, ((Value)Common.Data.Root.Nodes[0].DataEntity).ByteData);
		}

		/// <summary>
		/// The converter builds a case in Data and closes the model to write it.
		/// </summary>
		[Fact]
		public void CloseKeepsAChangedCase()
		{
			string name = CaseName("closed");
			Common.Model.New(name);
			AddBinary("Converted", Common.Data.Root, StorageType.Data);
			// No Save call: Close alone must write the new node.
			Common.Model.Close();

			Common.Model.Open(name);
			Assert.Equal(new string[] { "Converted" }, Titles(Common.Data.Root));
			Assert.Equal(bytes_, ((Value)Common.Data.Root.Nodes[0].DataEntity).ByteData);
		}
	}
}

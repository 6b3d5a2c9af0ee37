using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;
using GALRALIX.Comparer;
using GALRALIX.Comparer.Logic;

namespace GALRALIX.Tests
{
	using GALRALIX.DatabaseModel;
	using GALRALIX.DatabaseModel.Database;
	using Common = GALRALIX.DatabaseModel.Common;

	/// <summary>
	/// The comparer (001): the tree comparison of two cases, built the way its MainForm builds it.
	/// </summary>
	[Collection("DatabaseModel")]
	public class ComparerTests : IDisposable
	{
		private readonly string dir_ = Path.Combine(Path.GetTempPath(), "cmp-" + Guid.NewGuid().ToString("N"));

		public ComparerTests()
		{
			Directory.CreateDirectory(dir_);
			Common.Service = ServiceEnumDM.Device;
			Common.Init();
		}

		public void Dispose()
		{
			Common.Model.Close();
			Directory.Delete(dir_, true);
		}

		private static Node AddBinary(string title, Node parent, string content)
		{
			Node node = Common.Data.AddNode(title, parent, NodeTypeEnum.Binary, false);
			node.DataEntity = new Value(Encoding.ASCII.GetBytes(content), DataType.Binary, StorageType.External, node);
			return node;
		}

		private static Node AddGrid(string title, Node parent)
		{
			Node node = Common.Data.AddNode(title, parent, NodeTypeEnum.PhoneItem, false);
			GridValue grid = new GridValue(node);
			grid.AddColumn("Name");
			node.DataEntity = grid;
			return node;
		}

		private static string Row(TreeLine line)
		{
			return line.LeftItem.Text + "|" + line.RightItem.Text + "|" + line.MiddleText + "|" + line.ComparingResult + "|" + line.Deep;
		}

		/// <summary>
		/// MainForm passes the second case first and the first case second; the first case's nodes
		/// come out as the LeftItem of each line.
		/// </summary>
		[Fact]
		public void TreeComparerPairsNodesByTitleAndBinariesByMD5()
		{
			Common.Model.New(Path.Combine(dir_, "case.pds"));
			Node first = Common.Data.AddNode("Phone", true);
			Node firstFolder = Common.Data.AddNode("Files", first, NodeTypeEnum.Folder, true);
			AddBinary("Same", firstFolder, "abcdef");
			AddBinary("Longer", firstFolder, "abcdef");
			AddBinary("Edited", firstFolder, "abcdef");
			AddBinary("Removed", firstFolder, "abc");
			AddGrid("Contacts", first);
			Node second = Common.Data.AddNode("Phone", true);
			Node secondFolder = Common.Data.AddNode("Files", second, NodeTypeEnum.Folder, true);
			AddBinary("Same", secondFolder, "abcdef");
			AddBinary("Longer", secondFolder, "abc");
			AddBinary("Edited", secondFolder, "abcxef");
			AddBinary("Added", secondFolder, "abc");
			AddGrid("Contacts", second);

			TreeComparer comparer = new TreeComparer(second, first);
			comparer.Do();

			string[] rows = new string[comparer.Result.Count];
			for (int i = 0; i < rows.Length; i++)
				rows[i] = Row(comparer.Result[i]);
			Assert.Equal(new string[]
				{
					"Files|Files||Equal|0",
					"Same|Same||Equal|1",
					"Longer|Longer|different size (3 bytes)|Different|1",
					"Edited|Edited|different content|Different|1",
					"|Added||RightOne|1",
					"Removed|||LeftOne|1",
					"Contacts|Contacts|Grids|Equal|0",
				}, rows);
		}
	}

	/// <summary>
	/// The comparer's hex window on two streams.
	/// </summary>
	[Collection("Controls")]
	public class FilesComparerTests
	{
		private static string Ranges(FilesComparer form)
		{
			StringBuilder text = new StringBuilder();
			foreach (Control control in form.Controls)
			{
				ComparerHexView view = (ComparerHexView)control;
				text.Append(view.Name).Append(':');
				foreach (Difference difference in view.differences.Values)
					text.Append(' ').Append(difference.Start).Append('-').Append(difference.End);
				text.Append(';');
			}
			return text.ToString();
		}

		[Fact]
		public void DifferingRangesAndTheLongerTailAreMarkedInBothViews()
		{
			MemoryStream first = new MemoryStream(Encoding.ASCII.GetBytes("0123456789AB"));
			MemoryStream second = new MemoryStream(Encoding.ASCII.GetBytes("01x3yz6789"));
			using (FilesComparer form = new FilesComparer(first, second))
			{
				Assert.Equal("leftHexView: 2-2 4-5 10-12;rightHexView: 2-2 4-5 10-12;", Ranges(form));
			}
		}

		[Fact]
		public void ADifferenceAtTheEndIsMarked()
		{
			MemoryStream first = new MemoryStream(Encoding.ASCII.GetBytes("0123"));
			MemoryStream second = new MemoryStream(Encoding.ASCII.GetBytes("01xy"));
			using (FilesComparer form = new FilesComparer(first, second))
			{
				Assert.Equal("leftHexView: 2-3;rightHexView: 2-3;", Ranges(form));
			}
		}
	}
}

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
	/// The comparer (GALRALIX.Comparer) on cases made through the data model: the open case on the first side, a
	/// saved case loaded beside it on the second.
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

		private static void AddBinary(string title, Node parent, string content)
		{
			Node node = Common.Data.AddNode(title, parent, NodeTypeEnum.Binary, false);
			node.DataEntity = new Value(Encoding.ASCII.GetBytes(content), DataType.Binary, StorageType.External, node);
		}

		private static void AddGrid(string title, Node parent)
		{
			Node node = Common.Data.AddNode(title, parent, NodeTypeEnum.PhoneItem, false);
			GridValue grid = new GridValue(node);
			grid.AddColumn("Name");
			node.DataEntity = grid;
			grid.Save();
		}

		/// <summary>
		/// Builds a case of a phone folder holding the binaries given as title, content pairs and a grid.
		/// </summary>
		private string MakeCase(string name, params string[] binaries)
		{
			string fileName = Path.Combine(dir_, name + ".pds");
			Common.Model.New(fileName);
			Node phone = Common.Data.AddNode("Phone", true);
			for (int i = 0; i < binaries.Length; i += 2)
				AddBinary(binaries[i], phone, binaries[i + 1]);
			AddGrid("Contacts", phone);
			Common.Model.Save();
			return fileName;
		}

		/// <summary>
		/// As MainForm compares: the second side's root first, the first side's second, so the first
		/// case's nodes are the LeftItem of each line.
		/// </summary>
		[Fact]
		public void TreeComparerPairsNodesByTitleAndBinariesByMD5()
		{
			string second = MakeCase("second", "Same", "abcdef", "Longer", "abc", "Edited", "abcxef", "Added", "abc");
			MakeCase("first", "Same", "abcdef", "Longer", "abcdef", "Edited", "abcdef", "Removed", "abc");
			ComparableTree firstTree = new ComparableTree();
			ComparableTree secondTree = new ComparableTree();
			firstTree.Open(Common.Model.Database);
			secondTree.Open(second);

			TreeComparer comparer = new TreeComparer(secondTree.Root, firstTree.Root);
			comparer.Do();
			secondTree.Close();
			firstTree.Close();

			string[] rows = new string[comparer.Result.Count];
			for (int i = 0; i < rows.Length; i++)
			{
				TreeLine line = comparer.Result[i];
				rows[i] = line.LeftItem.Text + "|" + line.RightItem.Text + "|" + line.MiddleText + "|" + line.ComparingResult + "|" + line.Deep;
			}
			Assert.Equal(new string[]
				{
					"Phone|Phone||Equal|0",
					"Same|Same||Equal|1",
					"Longer|Longer|different size (3 bytes)|Different|1",
					"Edited|Edited|different content|Different|1",
					"|Added||RightOne|1",
					"Contacts|Contacts|Grids|Equal|1",
					"Removed|||LeftOne|1",
				}, rows);
		}

		/// <summary>
		/// The open case is on the first side; choosing it in the second side's Browse dialog brings
		/// the program's message box and leaves the second side empty.
		/// </summary>
		[Fact]
		public void TheFileOfTheOtherSideIsRefused()
		{
			string open = MakeCase("open", "Blob", "abc");
			ResourceManager.Initialize(Language.EN, ServiceEnum.DEVICE);
			MainForm form = new MainForm();
			form.Show();
			string caption = null;
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms)
				{
					if (dialog.Modal && dialog.ActiveControl is ComboBox)
					{
						dialog.ActiveControl.Text = open;
						((Button)dialog.AcceptButton).PerformClick();
						return;
					}
					if (dialog.Modal)
					{
						caption = dialog.Text;
						timer.Stop();
						dialog.Close();
						return;
					}
				}
			};
			timer.Start();
			((Button)form.Controls.Find("loadSecondFileButton", true)[0]).PerformClick();
			ComparerView view = (ComparerView)form.Controls.Find("comparerView_", true)[0];
			string secondFile = form.Controls.Find("secondFilesComboBox", true)[0].Text;
			form.Close();

			Assert.Equal(ResourceManager.Instance.GetString("Application.Database.Opening"), caption);
			Assert.Equal("", secondFile);
			Assert.Equal(TreeLine.Comparing.LeftOne, view.Lines[0].ComparingResult);
		}
	}

	/// <summary>
	/// The comparer's hex window on two streams: the ranges both views mark.
	/// </summary>
	[Collection("Controls")]
	public class FilesComparerTests
	{
		private static string Ranges(Stream first, Stream second)
		{
			StringBuilder text = new StringBuilder();
			using (FilesComparer form = new FilesComparer(first, second))
			{
				foreach (ComparerHexView view in form.Controls)
				{
					text.Append(view.Name).Append(':');
					foreach (Difference difference in view.differences.Values)
						text.Append(' ').Append(difference.Start).Append('-').Append(difference.End);
					text.Append(';');
				}
			}
			return text.ToString();
		}

		private static Stream Bytes(string text)
		{
			return new MemoryStream(Encoding.ASCII.GetBytes(text));
		}

		[Fact]
		public void DifferingRangesAndTheLongerTailAreMarked()
		{
			Assert.Equal("leftHexView: 2-2 4-5 10-12;rightHexView: 2-2 4-5 10-12;", Ranges(Bytes("0123456789AB"), Bytes("01x3yz6789")));
		}

		[Fact]
		public void ARangeRunningToTheEndIsMarkedToTheLastByte()
		{
			Assert.Equal("leftHexView: 2-3;rightHexView: 2-3;", Ranges(Bytes("0123"), Bytes("01xy")));
		}
	}
}

using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Xunit;

namespace GALRALIX.Tests
{
	using GALRALIX.DatabaseModel;
	using GALRALIX.DatabaseModel.Database;
	using GALRALIX.DatabaseModel.Disk;
	using Common = GALRALIX.DatabaseModel.Common;

	/// <summary>
	/// Export To File (the writers Manager.ExportSelectedNode hands the chosen file to), Export All
	/// and the report through their managers, as the wizards drive them once their pages are done.
	/// </summary>
	[Collection("DatabaseModel")]
	public class ExportReportTests : IDisposable
	{
		private readonly string dir_ = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
		private readonly string cwd_ = Environment.CurrentDirectory;
		private static readonly byte[] bytes_ = Encoding.ASCII.GetBytes("raw bytes of a file");

		public ExportReportTests()
		{
			// The program's Common sets the model up first; each test then starts a fresh one.
			Assert.NotNull(GALRALIX.Common.ResourceManager);
			Directory.CreateDirectory(dir_);
			Common.Service = ServiceEnumDM.Device;
			Common.Init();
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = cwd_;
			Common.Model.Close();
			Directory.Delete(dir_, true);
		}

		/// <summary>
		/// A case of a device, with a property and an internal one, holding a binary, a table and
		/// a folder with a picture.
		/// </summary>
		private void MakeCase()
		{
			Common.Model.New(Path.Combine(dir_, "case.pds"));
			Node device = Common.Data.AddNode("Phone", true);
			Common.Data.AddProperty("IMEI", device, "350000000000001", DataType.Text);
			Common.Data.AddProperty("[internal]Connection", device, "c2VyaWFs", DataType.Text);
			Node blob = Common.Data.AddNode("Blob.bin", device, NodeTypeEnum.Binary, false);
			blob.DataEntity = new Value(bytes_, DataType.Binary, StorageType.Data, blob);
			Node contacts = Common.Data.AddNode("Contacts", device, NodeTypeEnum.Contact, false);
			contacts.DataEntity = MakeGrid(contacts);
			Node folder = Common.Data.AddNode("Files", device, NodeTypeEnum.Folder, true);
			Node picture = Common.Data.AddNode("photo.png", folder, NodeTypeEnum.Image, false);
			picture.DataEntity = new Value(bytes_, DataType.Image, StorageType.External, picture);
		}

		private static GridValue MakeGrid(Node node)
		{
			GridValue grid = new GridValue(node);
			grid.AddColumn("Name");
			grid.AddColumn("Phone");
			grid.AddRow();
			grid.AddValue(0, 0, "Alice");
			grid.AddValue(1, 0, "+100");
			return grid;
		}

		private static string Hex(byte[] hash)
		{
			return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
		}

		[Fact]
		public void ExportGridWritesAQuotedTabSeparatedTable()
		{
			WizardExportManager.ExportGrid(MakeGrid(null), dir_, "Contacts.csv");

			string[] lines = File.ReadAllLines(Path.Combine(dir_, "Contacts.csv"), Encoding.Unicode);
			Assert.Equal(new string[] { "\"Name\"\t\"Phone\"", "\"Alice\"\t\"+100\"" }, lines);
		}

		[Fact]
		public void ExportValueWritesTheBytesWithTheirHashes()
		{
			WizardExportManager.ExportValue(bytes_, dir_, "Blob.bin");

			string file = Path.Combine(dir_, "Blob.bin");
			Assert.Equal(bytes_, File.ReadAllBytes(file));
			Hashes hashes;
			using (FileStream fs = File.OpenRead(file + ".hash"))
				hashes = (Hashes)new XmlSerializer(typeof(Hashes)).Deserialize(fs);
			Assert.Equal(Hex(System.Security.Cryptography.MD5.Create().ComputeHash(bytes_)), hashes.MD5.ToLowerInvariant());
			Assert.Equal(Hex(System.Security.Cryptography.SHA1.Create().ComputeHash(bytes_)), hashes.SHA1.ToLowerInvariant());
		}

		[Fact]
		public void ExportAllWritesTheTreeAsFoldersAndFiles()
		{
			MakeCase();
			string target = Path.Combine(dir_, "out");
			Directory.CreateDirectory(target);
			WizardExportManager manager = new WizardExportManager();
			bool exported = false;
			manager.Exported += delegate { exported = true; };
			manager.Mode = WizardExport.ExportMode.All;
			manager.Target = target;
			manager.Proceed();
			manager.ExportThread.Join();

			Assert.True(exported);
			string phone = Path.Combine(target, "Phone");
			Assert.Equal(bytes_, File.ReadAllBytes(Path.Combine(phone, "Blob.bin")));
			Assert.True(File.Exists(Path.Combine(phone, "Blob.bin.hash")));
			Assert.True(File.Exists(Path.Combine(phone, "Contacts.csv")));
			Assert.Equal(bytes_, File.ReadAllBytes(Path.Combine(phone, "Files", "photo.png")));
		}

		[Fact]
		public void ExportAllIntoATargetThatCannotBeWrittenFails()
		{
			MakeCase();
			string target = Path.Combine(dir_, "a file");
			File.WriteAllText(target, "");
			WizardExportManager manager = new WizardExportManager();
			string failure = null;
			manager.Failed += delegate(bool result, string text) { failure = text; };
			manager.Target = target;
			manager.Proceed();
			manager.ExportThread.Join();

			Assert.NotNull(failure);
		}

		/// <summary>
		/// The shipped template, listed from the reports folder as the scheme page opens it; the
		/// report, its XML and its files folder land beside the chosen target, wherever the
		/// program runs.
		/// </summary>
		[Fact]
		public void ReportWithTheShippedTemplateLandsInTheTargetFolder()
		{
			MakeCase();
			Node note = Common.Data.AddNode("Note", Common.Data.Root.Nodes[0], NodeTypeEnum.PhoneItem, false);
			note.DataEntity = new Value(@"{\rtf1 a memo}", DataType.RtfText, note);
			string rtf = ((Value)note.DataEntity).Link;
			WizardReportManager manager = new WizardReportManager();
			Scheme plain = null;
			manager.Opening += delegate(string type, Scheme[] schemes) { plain = schemes[0]; };
			manager.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schemes"));
			manager.SelectedScheme = plain;
			bool reported = false;
			manager.Reported += delegate { reported = true; };
			manager.Mode = WizardReport.ReportMode.All;
			manager.Target = Path.Combine(dir_, "report.html");
			manager.Proceed();
			manager.ReportThread.Join();

			Assert.True(reported);
			Assert.Equal("html", manager.SelectedType);
			string html = File.ReadAllText(Path.Combine(dir_, "report.html"));
			Assert.Contains("Phone", html);
			Assert.Contains("Alice", html);
			Assert.Contains("350000000000001", html);
			Assert.DoesNotContain("[internal]", html);
			Assert.Equal(bytes_, File.ReadAllBytes(Path.Combine(dir_, "report.html Files", "Blob.bin")));
			Assert.Equal(rtf, ((Value)note.DataEntity).Link);

			// A template beside it without its description file is left out of the list.
			string types = Path.Combine(dir_, "Schemes", "html");
			Directory.CreateDirectory(types);
			plain.File.CopyTo(Path.Combine(types, "Plain.xslt"));
			File.Copy(Path.ChangeExtension(plain.File.FullName, "dio"), Path.Combine(types, "Plain.dio"));
			File.WriteAllText(Path.Combine(types, "Draft.xslt"), "");
			Scheme[] listed = null;
			manager.Opening += delegate(string type, Scheme[] schemes) { listed = schemes; };
			manager.Open(Path.Combine(dir_, "Schemes"));
			Assert.Equal("Plain.xslt", Assert.Single(listed).File.Name);
		}

		/// <summary>
		/// A file where the report's files folder goes: the failed page gets the reason (the
		/// IOException naming the folder), not a NullReferenceException from the clean-up.
		/// </summary>
		[Fact]
		public void ReportThatCannotMakeItsFilesFolderFailsWithTheReason()
		{
			MakeCase();
			File.WriteAllText(Path.Combine(dir_, "report.html Files"), "");
			WizardReportManager manager = new WizardReportManager();
			manager.Opening += delegate(string type, Scheme[] schemes) { manager.SelectedScheme = schemes[0]; };
			manager.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schemes"));
			string failure = null;
			manager.Failed += delegate(bool result, string text) { failure = text; };
			manager.Target = Path.Combine(dir_, "report.html");
			manager.Proceed();
			manager.ReportThread.Join();

			Assert.Contains("report.html Files", failure);
			Assert.False(File.Exists(Path.Combine(dir_, "report.html")));
		}
	}
}

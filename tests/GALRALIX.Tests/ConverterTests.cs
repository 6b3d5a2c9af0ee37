using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace GALRALIX.Tests
{
	using GALRALIX.Converter;
	using GALRALIX.DatabaseModel;
	using GALRALIX.DatabaseModel.Database;
	using Common = GALRALIX.DatabaseModel.Common;

	/// <summary>
	/// Tools > Converter: old case files, made here in the layouts their readers in GALRALIX/src/Converter
	/// expect, converted by the converter form (Converter.MainForm) as the user runs it, then opened
	/// in the current format through Model.
	/// </summary>
	[Collection("DatabaseModel")]
	public class ConverterTests : IDisposable
	{
		private readonly string dir_ = Path.Combine(Path.GetTempPath(), "conv-" + Guid.NewGuid().ToString("N"));
		private static readonly byte[] picture_ = MakeBytes(40, 3);
		private static readonly byte[] photo_ = MakeBytes(50, 5);

		public ConverterTests()
		{
			Directory.CreateDirectory(dir_);
			// The program's Common sets up the data model first, as at start; the model then starts
			// afresh for each test.
			ServiceEnum service = GALRALIX.Common.Service;
			Common.Service = ServiceEnumDM.Device;
			Common.Init();
		}

		public void Dispose()
		{
			Common.Model.Close();
			Directory.Delete(dir_, true);
		}

		private static byte[] MakeBytes(int length, int step)
		{
			byte[] bytes = new byte[length];
			for (int i = 0; i < length; i++)
				bytes[i] = (byte)(i * step + 1);
			return bytes;
		}

		#region Old files

		/// <summary>
		/// The "data" entry of the zip sets: the XML of the old DataSet. Node 1 "Phone" is the device;
		/// its child "Properties" holds the rows (name, value) of its properties; "Contacts" is a grid
		/// whose cell of type 4 names the object "photo"; "Picture" is one cell of type 4 (Image)
		/// naming the object "picture". Type 1 is text.
		/// </summary>
		private const string DataXml =
			"<NewDataSet>" +
			"<Nodes><Title>Phone</Title><ID>1</ID><IDNode>0</IDNode><Type>0</Type></Nodes>" +
			"<Nodes><Title>Properties</Title><ID>2</ID><IDNode>1</IDNode><Type>22</Type></Nodes>" +
			"<Nodes><Title>Contacts</Title><ID>3</ID><IDNode>1</IDNode><Type>1</Type></Nodes>" +
			"<Nodes><Title>Picture</Title><ID>4</ID><IDNode>1</IDNode><Type>6</Type></Nodes>" +
			"<Columns><ID>0</ID><IDNode>2</IDNode><Title>Name</Title></Columns>" +
			"<Columns><ID>1</ID><IDNode>2</IDNode><Title>Value</Title></Columns>" +
			"<Columns><ID>2</ID><IDNode>3</IDNode><Title>Name</Title></Columns>" +
			"<Columns><ID>3</ID><IDNode>3</IDNode><Title>Photo</Title></Columns>" +
			"<Columns><ID>4</ID><IDNode>4</IDNode><Title>Picture</Title></Columns>" +
			"<Rows><ID>0</ID><IDNode>2</IDNode></Rows>" +
			"<Rows><ID>1</ID><IDNode>2</IDNode></Rows>" +
			"<Rows><ID>2</ID><IDNode>3</IDNode></Rows>" +
			"<Rows><ID>3</ID><IDNode>3</IDNode></Rows>" +
			"<Rows><ID>4</ID><IDNode>4</IDNode></Rows>" +
			"<Values><ID>0</ID><IDColumn>0</IDColumn><IDRow>0</IDRow><Data>Model</Data><Type>1</Type></Values>" +
			"<Values><ID>1</ID><IDColumn>1</IDColumn><IDRow>0</IDRow><Data>X100</Data><Type>1</Type></Values>" +
			"<Values><ID>2</ID><IDColumn>0</IDColumn><IDRow>1</IDRow><Data>IMEI</Data><Type>1</Type></Values>" +
			"<Values><ID>3</ID><IDColumn>1</IDColumn><IDRow>1</IDRow><Data>350000000000001</Data><Type>1</Type></Values>" +
			"<Values><ID>4</ID><IDColumn>2</IDColumn><IDRow>2</IDRow><Data>Ann</Data><Type>1</Type></Values>" +
			"<Values><ID>5</ID><IDColumn>3</IDColumn><IDRow>2</IDRow><Data>photo</Data><Type>4</Type></Values>" +
			"<Values><ID>6</ID><IDColumn>2</IDColumn><IDRow>3</IDRow><Data>Bob</Data><Type>1</Type></Values>" +
			"<Values><ID>7</ID><IDColumn>3</IDColumn><IDRow>3</IDRow><Data>none</Data><Type>1</Type></Values>" +
			"<Values><ID>8</ID><IDColumn>4</IDColumn><IDRow>4</IDRow><Data>picture</Data><Type>4</Type></Values>" +
			"</NewDataSet>";

		/// <summary>
		/// The "view" entry: the XML of the view's tables (here no bookmarks).
		/// </summary>
		private const string ViewXml = "<NewDataSet />";

		private static string Hex(byte[] hash)
		{
			StringBuilder hex = new StringBuilder();
			foreach (byte b in hash)
				hex.Append(b.ToString("x2"));
			return hex.ToString();
		}

		private static string Md5(byte[] bytes)
		{
			return Hex(MD5.Create().ComputeHash(bytes));
		}

		/// <summary>
		/// A zip of (name, bytes) entries, each with its size in the local header, as the readers
		/// that size their buffers from ZipEntry.Size need. 1.2.2 encrypts each entry's bytes with
		/// the cipher of the service the file comes from.
		/// </summary>
		private static void WriteZip(string file, bool crypted, params object[] entries)
		{
			using (ZipOutputStream zip = new ZipOutputStream(File.Create(file)))
			{
				for (int i = 0; i < entries.Length; i += 2)
				{
					byte[] bytes = (byte[])entries[i + 1];
					if (crypted)
					{
						GALRALIX.DatabaseModel.Disk.Cryptor.SetService(ServiceEnumDM.Cell);
						GALRALIX.DatabaseModel.Disk.Cryptor.EncryptData((byte[])entries[i + 1], out bytes);
					}
					ZipEntry entry = new ZipEntry((string)entries[i]);
					entry.Size = bytes.Length;
					zip.PutNextEntry(entry);
					zip.Write(bytes, 0, bytes.Length);
				}
			}
		}

		/// <summary>
		/// The zip set of a version, name.csz beside:
		/// "1.2.2": name.viw, name.csz.md5, name.vrs = MD5 hex of "1.2.2.0" and CRLF; entries encrypted.
		/// "1.2.1": name.viw, name.csz.md5, name.vrs = MD5 hex of "1.2.1.0" and CRLF.
		/// "1.2":   name.viw, name.md5, name.vrs = MD5 hex of "1.2.0.0" and CRLF.
		/// "1.2 Intermediate": name.view, name.md5, no .vrs.
		/// The .csz holds "data" and the object "picture", the view archive "view" and "photo"; the
		/// .md5 file holds the MD5 hex of the .csz.
		/// </summary>
		private string MakeZipSet(string version)
		{
			string csz = Path.Combine(dir_, "old.csz");
			bool crypted = version == "1.2.2";
			bool intermediate = version == "1.2 Intermediate";
			WriteZip(csz, crypted, "data", Encoding.UTF8.GetBytes(DataXml), "picture", picture_);
			WriteZip(Path.ChangeExtension(csz, intermediate ? ".view" : ".viw"), crypted, "view", Encoding.UTF8.GetBytes(ViewXml), "photo", photo_);
			string md5 = (version == "1.2" || intermediate) ? Path.ChangeExtension(csz, ".md5") : csz + ".md5";
			File.WriteAllText(md5, Md5(File.ReadAllBytes(csz)));
			if (!intermediate)
			{
				string stamp = version == "1.2" ? "1.2.0.0" : version + ".0";
				File.WriteAllText(Path.ChangeExtension(csz, ".vrs"), Md5(Encoding.ASCII.GetBytes(stamp)) + "\r\n");
			}
			return csz;
		}

		private static byte[] Fixed(string text, int length)
		{
			byte[] bytes = new byte[length];
			Encoding.ASCII.GetBytes(text, 0, text.Length, bytes, 0);
			return bytes;
		}

		/// <summary>
		/// One entity of MainData, the fields LoadedEntity.GetInstance reads, little-endian: file
		/// word[5], more, flags(2), misc flags(2), attributes, creator, version(2), mod number,
		/// created, modified, backup (NO_BACKUP: none), index(2), name[260] with its path, card(2),
		/// location type, hash[40] (MD5 hex), identifier[12], size, stream name[10], stream offset.
		/// </summary>
		private static void WriteEntity(BinaryWriter writer, string name, uint more, uint attributes, byte[] bytes, uint offset)
		{
			writer.Write(Fixed("FILE", 5));
			writer.Write(more);
			writer.Write((ushort)0);
			writer.Write((ushort)0);
			writer.Write(attributes);
			writer.Write(0u);
			writer.Write((ushort)1);
			writer.Write(0u);
			writer.Write(1000000000u);
			writer.Write(1000000000u);
			writer.Write(GALRALIX.DatabaseModel.Convertors.MyConvert.NO_BACKUP);
			writer.Write((ushort)0);
			writer.Write(Fixed(name, 260));
			writer.Write((ushort)0);
			writer.Write(0u);
			writer.Write(Fixed(Md5(bytes).ToUpper(), 40));
			writer.Write(Fixed("OK", 12));
			writer.Write((uint)bytes.Length);
			writer.Write(Fixed("Data", 10));
			writer.Write(offset);
		}

		/// <summary>
		/// A Windows CE .pda compound file: the stream "MainData" holds the header (head "PDAW" and
		/// NUL, version 5, the acquisition time as a SYSTEMTIME, the entity count) and the entities;
		/// the stream "Data" holds their bytes. "Contacts.db" (more = 2) is a database, "notes.txt"
		/// a file in \Windows in RAM.
		/// </summary>
		private string MakePda()
		{
			string pda = Path.Combine(dir_, "old.pda");
			MemoryStream main = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(main);
			writer.Write(Fixed("PDAW", 5));
			writer.Write(5u);
			foreach (ushort word in new ushort[] { 2004, 5, 4, 6, 7, 8, 9, 0 })
				writer.Write(word);
			writer.Write(2u);
			WriteEntity(writer, "Contacts.db", 2, 0, photo_, 0);
			WriteEntity(writer, "\\Windows\\notes.txt", 0, 0x20, picture_, (uint)photo_.Length);
			byte[] data = new byte[photo_.Length + picture_.Length];
			photo_.CopyTo(data, 0);
			picture_.CopyTo(data, photo_.Length);
			using (OpenMcdf.RootStorage root = OpenMcdf.RootStorage.Create(pda))
			{
				using (Stream stream = root.CreateStream("MainData"))
					stream.Write(main.ToArray(), 0, (int)main.Length);
				using (Stream stream = root.CreateStream("Data"))
					stream.Write(data, 0, data.Length);
			}
			return pda;
		}

		#endregion

		/// <summary>
		/// What the converter form does with a file: Browse picks the service the file comes from by
		/// its extension, Convert checks the file and converts it (its progress handlers invoke on
		/// the form's window). Gives the form's message; the case is then where PDAConstructor opens
		/// it.
		/// </summary>
		private static string ConvertAsTheForm(string file)
		{
			using (MainForm form = new MainForm())
			{
				IntPtr handle = form.Handle;
				Common.Model.ConvertFromService = file.EndsWith(".pda") ? ServiceEnumDM.Pda : ServiceEnumDM.Cell;
				Assert.Equal(ConverterManager.DiskManagerAction.ObsoleteFound, Converter.Common.ConverterManager.IsObsolete(file));
				MethodInfo convertation = typeof(MainForm).GetMethod("Convertation", BindingFlags.Instance | BindingFlags.NonPublic);
				string message = (string)convertation.Invoke(form, new object[] { file });
				Assert.True(Converter.Common.ConverterManager.ConvertSuccess);
				Common.Model.Open(Path.GetDirectoryName(file) + "\\" + Path.GetFileNameWithoutExtension(file) + Model.ServiceToExt(Common.Service));
				return message;
			}
		}

		private static string[] Titles(Node parent)
		{
			string[] titles = new string[parent.Nodes.Count];
			for (int i = 0; i < titles.Length; i++)
				titles[i] = parent.Nodes[i].Title;
			return titles;
		}

		[Theory]
		[InlineData("1.2.2")]
		[InlineData("1.2.1")]
		[InlineData("1.2")]
		[InlineData("1.2 Intermediate")]
		public void ZipSetConvertsToACaseWithTheSameNodesAndData(string version)
		{
			string csz = MakeZipSet(version);

			Assert.Equal("File has been converted successfully.", ConvertAsTheForm(csz));

			Assert.False(File.Exists(csz));
			Assert.True(File.Exists(csz + ".backup"));
			Assert.Equal(new string[] { "Phone" }, Titles(Common.Data.Root));
			Node phone = Common.Data.Root.Nodes[0];
			Assert.Equal("X100", Common.Data.GetProperty("Model", phone).ToString());
			Assert.Equal("350000000000001", Common.Data.GetProperty("IMEI", phone).ToString());
			Assert.Equal(new string[] { "Contacts", "Picture" }, Titles(phone));
			Assert.Equal(NodeTypeEnum.Contact, phone.Nodes[0].NodeType);
			GridValue contacts = (GridValue)phone.Nodes[0].DataEntity;
			Assert.Equal("Photo", contacts.Columns[1].Title);
			Assert.Equal("Ann", contacts.GetValue(0, 0).ToString());
			Assert.Equal(photo_, contacts.GetValue(1, 0).ByteData);
			Assert.Equal("Bob", contacts.GetValue(0, 1).ToString());
			Assert.Equal("none", contacts.GetValue(1, 1).ToString());
			Assert.Equal(NodeTypeEnum.Image, phone.Nodes[1].NodeType);
			Assert.Equal(picture_, ((Value)phone.Nodes[1].DataEntity).ByteData);
		}

		[Fact]
		public void PdaFileConvertsToACaseWithTheSameNodesAndData()
		{
			string pda = MakePda();

			Assert.Equal("File has been converted successfully.", ConvertAsTheForm(pda));

			Assert.False(File.Exists(pda));
			Assert.True(File.Exists(Path.Combine(dir_, "old.backup.pda")));
			Assert.Equal(new string[] { "WindowsCE/PocketPC" }, Titles(Common.Data.Root));
			Node device = Common.Data.Root.Nodes[0];
			Assert.Equal("PocketPC Vendor", Common.Data.GetProperty("Vendor", device).ToString());
			Assert.Equal(new string[] { "Databases", "Files" }, Titles(device));
			Node database = device.Nodes[0].Nodes[0];
			Assert.Equal("Contacts.db", database.Title);
			Assert.Equal(photo_, ((Value)database.DataEntity).ByteData);
			Assert.Equal("Database", Common.Data.GetProperty("Location", database).ToString());
			Assert.Equal(new string[] { "Windows" }, Titles(device.Nodes[1]));
			Node notes = device.Nodes[1].Nodes[0].Nodes[0];
			Assert.Equal("notes.txt", notes.Title);
			Assert.Equal(picture_, ((Value)notes.DataEntity).ByteData);
			Assert.Equal("RAM", Common.Data.GetProperty("Location", notes).ToString());
			Assert.Equal(Md5(picture_).ToUpper(), Common.Data.GetProperty("MD5", notes).ToString());
		}

		[Fact]
		public void CurrentUnknownAndEmptyFilesAreNotConverted()
		{
			string current = Path.Combine(dir_, "current.pds");
			Common.Model.New(current);
			Common.Model.Close();
			string unknown = Path.Combine(dir_, "unknown.pda");
			File.WriteAllText(unknown, "not a case");
			string empty = Path.Combine(dir_, "empty.csz");
			File.WriteAllBytes(empty, new byte[0]);
			Converter.Common.Init(GALRALIX.Common.Service);
			ConverterManager manager = Converter.Common.ConverterManager;

			Assert.Equal(ConverterManager.DiskManagerAction.ExistingFound, manager.IsObsolete(current));
			Assert.Equal(ConverterManager.DiskManagerAction.NoFound, manager.IsObsolete(unknown));
			Assert.Equal(ConverterManager.DiskManagerAction.EmptyFile, manager.IsObsolete(empty));
			Assert.Throws<Exception>(() => manager.Convert(empty));
		}
	}
}

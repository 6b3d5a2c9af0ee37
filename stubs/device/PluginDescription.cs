// Stand-in for a vendor plug-in of the native acquisition core, which can't be had: a plain
// text description of what the plug-in offers, read from the Options' plug-ins folder.
//
// Format of a "*.plugin" file (UTF-8, one "key = value" per line; blank lines and lines that
// start with '#' are skipped; fields of a value are separated by '|'):
//
//   vendor   = <vendor name>                    once; the vendor offered by the plug-in
//   info     = <text>                           once; shown with the plug-in in the Options
//   continue = yes | no                         once; whether Continue acquire and Parse data
//                                               can be used on what this plug-in acquired
//   model    = <model name> | <phone file>      one per model; the phone file (see PhoneFile.cs),
//                                               relative to the plug-ins folder, is the phone of
//                                               that model that sits on the cable
//   port     = <port name>                      one per port the plug-in can use
//   database = <database name> [| parse]        one per database the plug-in can acquire;
//                                               "parse" marks one whose binary the plug-in can
//                                               parse (Parse data)
//
// Vendors, models, ports and databases are numbered from 0 in the order of their lines; plug-ins
// are taken in the order of their file names.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace GALRALIX.Device.StandIn
{
	/// <summary>
	/// One "*.plugin" file of the plug-ins folder.
	/// </summary>
	internal class PluginDescription
	{
		internal string FileName = "";
		internal string Vendor = "";
		internal string Info = "";
		internal bool Continue = false;
		internal ArrayList Models = new ArrayList();
		internal ArrayList PhoneFiles = new ArrayList();
		internal ArrayList Ports = new ArrayList();
		internal ArrayList Databases = new ArrayList();
		internal ArrayList Parsable = new ArrayList();

		/// <summary>
		/// Reads every "*.plugin" file of the folder, by file name; none when the folder is
		/// missing.
		/// </summary>
		internal static PluginDescription[] ReadFolder(string folder)
		{
			if (folder == null || !Directory.Exists(folder))
			{
				return new PluginDescription[0];
			}
			string[] files = Directory.GetFiles(folder, "*.plugin");
			Array.Sort(files, StringComparer.Ordinal);

			PluginDescription[] plugins = new PluginDescription[files.Length];
			for (int i = 0; i < files.Length; i++)
			{
				plugins[i] = Read(files[i]);
			}
			return plugins;
		}

		internal static PluginDescription Read(string fileName)
		{
			PluginDescription plugin = new PluginDescription();
			plugin.FileName = fileName;

			foreach (string line in File.ReadAllLines(fileName, Encoding.UTF8))
			{
				string key, value;
				if (!SplitLine(line, out key, out value))
				{
					continue;
				}
				string[] fields = SplitFields(value);
				switch (key)
				{
					case "vendor":
						plugin.Vendor = value;
						break;
					case "info":
						plugin.Info = value;
						break;
					case "continue":
						plugin.Continue = value == "yes";
						break;
					case "model":
						plugin.Models.Add(fields[0]);
						plugin.PhoneFiles.Add(fields.Length > 1 ? Path.Combine(Path.GetDirectoryName(fileName), fields[1]) : "");
						break;
					case "port":
						plugin.Ports.Add(value);
						break;
					case "database":
						plugin.Databases.Add(fields[0]);
						plugin.Parsable.Add(fields.Length > 1 && fields[1] == "parse");
						break;
					default:
						throw new FormatException(fileName + ": unknown key '" + key + "'");
				}
			}
			return plugin;
		}

		/// <summary>
		/// Splits "key = value"; false for a blank line or a comment.
		/// </summary>
		internal static bool SplitLine(string line, out string key, out string value)
		{
			key = null;
			value = null;
			string trimmed = line.Trim();
			if (trimmed.Length == 0 || trimmed[0] == '#')
			{
				return false;
			}
			int equals = trimmed.IndexOf('=');
			if (equals < 0)
			{
				throw new FormatException("'key = value' expected: " + line);
			}
			key = trimmed.Substring(0, equals).Trim();
			value = trimmed.Substring(equals + 1).Trim();
			return true;
		}

		internal static string[] SplitFields(string value)
		{
			string[] fields = value.Split('|');
			for (int i = 0; i < fields.Length; i++)
			{
				fields[i] = fields[i].Trim();
			}
			return fields;
		}
	}
}

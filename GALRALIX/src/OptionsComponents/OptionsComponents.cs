/*
 * Holds small option types: a typed plugin list, a plugin record and a report-path holder. The
 * holder tells its subscribers when its path changes.
 */
namespace GALRALIX.OptionsComponents
{
	using System;
	using System.IO;
	using System.Collections;
	using GALRALIX;
	using GALRALIX.Device;
	
	#region Support classes

	public class PluginsCollection : CollectionBase	
	{
		internal PluginsCollection()
		{
		}

		/// <summary>
		/// Adds every item from rows without a type check, so the indexer yields null for any item
		/// that is not a Plugin.
		/// </summary>
		internal PluginsCollection(IEnumerable rows)
		{
			foreach(object r in rows)
			{
				List.Add(r);
			}
		}

		// Index property
		public Plugin this[int index]
		{
			get
			{
				return List[index] as Plugin;
			}
		}
		public int Add(Plugin plugin)
		{
			return List.Add(plugin);
		}
		public void Remove(Plugin plugin)
		{
			List.Remove(plugin);
		}
		public bool Contains(Plugin plugin)
		{
			return List.Contains(plugin);
		}
		public int IndexOf(Plugin plugin)
		{
			return List.IndexOf(plugin);
		}
	}

	public class Plugin
	{	
		private string name		= null;
		private string info		= null;
		private Status status	= null;

		public Plugin(string name, string info, Status status)
		{
			// Only a path to an existing file is shortened: if "dir/x.dll" exists, Name becomes
			// "x.dll". Other names are kept as given.
			if(File.Exists(name))
			{
				FileInfo fi = new FileInfo(name);
				name = fi.Name;
			}

			this.name = name;
			this.info = info;
			this.status = status;
		}
		
		public string Name { get { return name; } }
		public string Info { get { return info; } }
		public Status Status { get { return status; } }
	}

	public class Reports
	{
		private string _path = Options.DefaultReportsPath;

		internal Reports()
		{
		}

		/// <summary>
		/// Copies only the path; handlers on Changed are not carried over.
		/// </summary>
		internal Reports(Reports reports)
		{
			_path = reports._path;
		}
		
		#region Properties
		public string Path
		{
			get { return _path; }
			// Each assignment raises Changed, even when the value is the same.
			set
			{
				_path = value;
				Refresh();
			}
		}
		#endregion

		#region Events
		public event Options.ChangedEvent Changed;
		internal void Refresh() 
		{
			if (Changed != null)
				Changed();
		}
		#endregion
	}
	#endregion
}

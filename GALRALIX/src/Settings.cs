/*
 * Gives the application typed access to three configuration sections: recent files, keyed settings
 * and binary settings. Each section is fetched from the shared configuration, or created and
 * registered there if missing. When a database is opened, created or saved under a new name, the
 * settings record its directory and add it to the recent files. Changes to the bases directory and
 * the recent list raise SettingsChanged.
 */
namespace GALRALIX
{
	using System;
	using System.IO;
	using System.Configuration;
	using System.Collections;
	using GALRALIX.DatabaseModel;

	public class Settings
	{
		#region Delegates, events
		public event SettingsChangedEventHandler SettingsChanged;
		private void OnSettingsChanged()
		{
			if(SettingsChanged != null) SettingsChanged();
		}
		#endregion

		#region Get/Set routines
		public ArrayList RecentFilesList
		{
			// Returns the section's live list, so callers see later additions and removals.
			get { return recentFiles.add; }
		}
		public string BasesDirectory
		{
			get 
			{
				string dir = settings["bases.path"];
				// A missing key reads as an empty string, never null.
				if(dir == null) dir = string.Empty;
				return dir;
			}
			set
			{
				settings["bases.path"] = value;
				OnSettingsChanged();
			}
		}
		public byte[] GUILayout
		{
			get
			{
				byte[] layout = null;
				try
				{
					string b64Layout = binaries["guilayout"];
					if(b64Layout != null)
						layout = Convert.FromBase64String(b64Layout);
				}
				catch{}
				return layout;
			}
			set
			{
				// The layout is stored as Base64 text under one key. Setting it does not raise
				// SettingsChanged.
				string b64 = Convert.ToBase64String(value);
				binaries["guilayout"] = b64;
			}
		}
		#endregion

		#region Constructor and Invocaton routines
		RecentFiles recentFiles = null;
		AppSettings settings = null;
		BinarySettings binaries = null;

		public Settings()
		{
			object recentfiles = Common.Configuration.GetSection(typeof(RecentFiles));
			if(recentfiles == null)
			{
				recentfiles = new RecentFiles();
				Common.Configuration.AddSection(recentfiles);
			}
			recentFiles = (RecentFiles)recentfiles;

			object appSettings = Common.Configuration.GetSection(typeof(AppSettings));
			if(appSettings == null)
			{
				appSettings = new AppSettings();
				Common.Configuration.AddSection(appSettings);
			}
			settings = (AppSettings)appSettings;

			object binarySettings = Common.Configuration.GetSection(typeof(BinarySettings));
			if(binarySettings == null)
			{
				binarySettings = new BinarySettings();
				Common.Configuration.AddSection(binarySettings);
			}
			binaries = (BinarySettings)binarySettings;

			Common.Model.DatabaseOpened += new Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Common.Model.DatabaseCreated += new Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
			Common.Model.DatabaseSavedAs += new Model.DatabaseSavedEventHandler(Model_DatabaseSavedAs);
		}

		private void Model_DatabaseCreated(object sender, EventArgs e)
		{
			Repopulate();
		}

		private void Model_DatabaseOpened(object sender, EventArgs e)
		{
			Repopulate();
		}

		private void Model_DatabaseSavedAs(object sender, EventArgs e)
		{
			Repopulate();
		}

		#region Recent files routine
		public string GetRecentFile(string key)
		{
			return recentFiles[key];
		}
		public void AddRecentFile(string path)
		{
			if(this.recentFiles.add == null)
				this.recentFiles.add = new ArrayList();

			// A path already in the list is removed first, so re-adding it does not grow the list.
			// For a new path with 4 entries already present, entry 0 is dropped before the path is
			// stored.
			Add element = this.recentFiles.GetElement(path);
			if(element != null)
			{
				this.recentFiles.add.Remove(element);
			}
			else
			{
				int  count = this.recentFiles.add.Count;
				if(count >= RecentFilesCount)
				{
					this.recentFiles.add.Remove(this.recentFiles.add[0]);
				}
			}

			this.recentFiles[path] = path;
			OnSettingsChanged();
		}
		private const int RecentFilesCount = 4;
		#endregion

		#region Database handling
		private void Repopulate()
		{
			// For a database at "bases/main.db" the directory becomes "bases". Both steps raise
			// SettingsChanged, so each database event signals twice.
			BasesDirectory = Path.GetDirectoryName(Common.Model.Database);
			AddRecentFile(Common.Model.Database);
		}
		#endregion
		#endregion
	}
}

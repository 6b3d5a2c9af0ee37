/*
 * Gives the whole process one access point to localized strings, embedded images, icons and text
 * lists stored in the executing assembly. Initialize builds the single instance, picking four .NET
 * resource sets from the language and service. Instance then returns that instance, and it throws
 * until Initialize has run. GetString looks through those sets in a fixed fallback order. The
 * image, icon and stream methods build manifest resource names from a fixed root, an optional
 * per-service folder prefix and the caller's name.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Drawing;

namespace GALRALIX
{

	// English and Russian are other names of EN and RU. ToString() of a value with two names picks
	// by declaration order, and the tables and the configuration read "EN"/"RU": so each long name
	// stands before its short one.
	public enum Language { English = EN, EN = 0, RU, Russian = RU };
	/// <summary>
	/// Device is 6, so DEVICE shares that value and PDA continues from it as 7. ServiceToString and
	/// the constructor give a prefix only to Undefined, Cell, Cell_View, Pda, Sim, CI and Device.
	/// </summary>
	public enum ServiceEnum {
		Undefined,
		Cell,
		Cell_View,
		Pda,
		Sim,
		CI,
		Device,
		DEVICE = Device,
		PDA,
		ALL_CELL,
		VIEWER,
		SIM,
		SAFE,
		OTHER,
		CELLULAR,
		MDA,
		StartAPI,
		CORPORATION,
		Roaming,
		TDS,
		Adaptive,
		Plugins,
		CGUMS,
		Autodetect,
		Select,
		PdaExport,
		CellExport,
		ServicesBase,
		ZipFormat,
		CryzipFormat
	};

	/// <summary>
	/// ResourceManager - singleton
	/// </summary>
	public class ResourceManager
	{
		public class ServiceEnumException : Exception
		{
			public ServiceEnumException(){}
		}
		/// <summary>
		/// Calling this again replaces the stored instance, but references obtained earlier from
		/// Instance still point to the old one.
		/// </summary>
		public static void Initialize(Language language, ServiceEnum service)
		{
			g_resourceManager = new ResourceManager(language, service);
		}

		public static ResourceManager Instance
		{
			get
			{
				if (null == g_resourceManager)
					throw new Exception("RecourceManager not initialized.");

				return g_resourceManager;
			}
		}

		/// <summary>
		/// The getter reads only the English common set. The setter writes all four sets, so every
		/// step of the GetString fallback matches names the same way.
		/// </summary>
		public bool IgnoreCase
		{
			get { return nativeCommonManager.IgnoreCase; }
			set
			{
				nativeCommonManager.IgnoreCase = value;
				nativeConfigManager.IgnoreCase = value;
				currentCommonManager.IgnoreCase = value;
				currentConfigManager.IgnoreCase = value;
			}
		}

		public Language CurrentLanguage { get { return curLang; } }

		/// <summary>
		/// The order is current-language service set, then current-language common set, then
		/// English service set, then English common set. For example, with Russian selected, a name
		/// defined only in the English common set is found after three null lookups. If no set has
		/// the name, the result is "".
		/// </summary>
		public string GetString(string name)
		{
			string result = currentConfigManager.GetString(name);
			if (null == result)
				result = currentCommonManager.GetString(name);

			if (null == result)
				result = nativeConfigManager.GetString(name);

			if (null == result)
				result = nativeCommonManager.GetString(name);

			if (null == result)
				result = "";
			
			return result;
		}

		/// <summary>
		/// When no set has the name, or its stored value is empty, the name itself is returned, so
		/// callers still get some visible text.
		/// </summary>
		public string GetPluginString(string name)
		{
			string result = GetString(name);

			if (result == string.Empty)
			{
				return name;
			}
			return result;
		}	

		public Image GetImage(string name)
		{
			return GetImage(name, ServiceEnum.Undefined);
		}
		public Image GetImage(string name, ServiceEnum service)
		{
			string prefix = ServiceToString(service);
			// For example, GetImage("logo.png", ServiceEnum.Pda) reads
			// "Device_Seizure.ResourceManager.Images.PDASeizure.logo.png".
			return Image.FromStream(assembly.GetManifestResourceStream(root + "Images." + prefix + name));
		}
		public Icon GetIcon(string name)
		{
			return GetIcon(name, ServiceEnum.Undefined);
		}
		public Icon GetIcon(string name, ServiceEnum service)
		{
			string prefix = ServiceToString(service);
			Stream stream = assembly.GetManifestResourceStream(root + "Images." + prefix + name);
			return new Icon(stream);
		}

		public Stream GetImageResourceStream(string name)
		{
			return GetImageResourceStream(name, ServiceEnum.Undefined);
		}
		public Stream GetImageResourceStream(string name, ServiceEnum service)
		{
			string prefix = ServiceToString(service);
			return assembly.GetManifestResourceStream(root + "Images." + prefix + name);
		}		

		public Stream GetResourceStream(string path)
		{
			return assembly.GetManifestResourceStream(root + path);
		}

		public string[] GetEncodings()
		{
			return GetStringItems("Encodings.txt");
		}

		public string[] GetLocales()
		{
			return GetStringItems("Locales.txt");
		}


		/// <summary>
		/// Cell and Cell_View share ".csz". Every other service yields "", and since EndsWith("")
		/// is true, HasExtension then accepts any file name.
		/// </summary>
		public string ServiceToExtension(ServiceEnum service)
		{
			string res = "";
			if (service == ServiceEnum.Cell || service == ServiceEnum.Cell_View)
				res = ".csz";
			else if (service == ServiceEnum.Pda)
				res = ".pda";
			else if(service == ServiceEnum.Device)
				res = ".pds";
			else if(service ==ServiceEnum.Sim)
				res = ".cse";
			return res;
		}
		public bool HasExtension(string filename, ServiceEnum service)
		{
			return Path.GetFileName(filename).EndsWith(ServiceToExtension(service));
		}
		
		private string[] GetStringItems(string fileName)
		{
			Stream stream = GetResourceStream(fileName);
			StreamReader sr = new StreamReader(stream);
			string line;
			ArrayList localesArray = new ArrayList();
			while ((line = sr.ReadLine()) != null)
			{
				// Empty lines and lines starting with '#' are dropped. Every other line is kept as
				// read, in file order.
				if (line.Length > 0 && line[0] != '#')
					localesArray.Add(line);
			}
			return (string[])localesArray.ToArray(typeof(string));
		}
	
		/// <summary>
		/// These prefixes differ from ServiceToString's folder names; for example, Device maps to
		/// "DS" here but to "DeviceSeizure." there. Services without a case leave the prefix empty,
		/// so the service-specific base names end in "_".
		/// </summary>
		private ResourceManager(Language language, ServiceEnum service)
		{
			curLang = language;
			assembly = Assembly.GetExecutingAssembly();
			
			string prefix = "";
			switch(service)
			{
				case ServiceEnum.Sim:
					prefix = "Sim";
					break;
				case ServiceEnum.CI:
					prefix = "CI";
					break;
				case ServiceEnum.Cell:
					prefix = "Cell";
					break;
				case ServiceEnum.Cell_View:
					prefix = "CellView";
					break;
				case ServiceEnum.Pda:
					prefix = "Pda";
					break;
				case ServiceEnum.Device:
					prefix = "DS";
					break;
			}
			
			// The two native sets are fixed to Language.EN, while the two current sets follow
			// curLang. When curLang is EN, both pairs name the same resources.
			nativeCommonManager = new System.Resources.ResourceManager("Device_Seizure.ResourceManager.ResourceManager_" + Language.EN.ToString(), assembly);
			nativeConfigManager = new System.Resources.ResourceManager("Device_Seizure.ResourceManager.ResourceManager_" + Language.EN.ToString() + "_" + prefix, assembly);
			currentCommonManager = new System.Resources.ResourceManager("Device_Seizure.ResourceManager.ResourceManager_" + curLang.ToString(), assembly);
			currentConfigManager = new System.Resources.ResourceManager("Device_Seizure.ResourceManager.ResourceManager_" + curLang.ToString() + "_" + prefix, assembly);
		}
		private string ServiceToString(ServiceEnum service)
		{
			string result = string.Empty;
			switch (service)
			{
				case ServiceEnum.Sim:
					result = "CellSeizureSE.";
					break;
				case ServiceEnum.CI:
					result = "CellInvestigator.";
					break;
				case ServiceEnum.Cell:
				case ServiceEnum.Cell_View:
					result = "CellSeizure.";
					break;
				case ServiceEnum.Pda:
					result = "PDASeizure.";
					break;
				case ServiceEnum.Device:
					result = "DeviceSeizure.";
					break;
				case ServiceEnum.Undefined:
					result = "";
					break;
				default:
					// Members such as PDA, SIM or ALL_CELL reach this branch, so GetImage, GetIcon
					// and GetImageResourceStream throw for them.
					throw new ServiceEnumException();
			}
			return result;
		}

		/// <summary>
		/// This is the same text that the constructor spells out in full when it builds the
		/// resource set base names.
		/// </summary>
		private const string root = "Device_Seizure.ResourceManager.";

		static private ResourceManager g_resourceManager = null;
		
		private System.Resources.ResourceManager nativeCommonManager = null;
		private System.Resources.ResourceManager nativeConfigManager = null;
		private System.Resources.ResourceManager currentCommonManager = null;
		private System.Resources.ResourceManager currentConfigManager = null;
		private	Language curLang = Language.RU;
		private Assembly assembly = null;
	}
}

/*
 * Holds the application's settings, which are read from and written to an XML file through
 * XmlSerializer. The file name is set by the appName constructor; if that file is missing, the
 * constructor writes it at once and flags the configuration as default. LoadConfiguration then
 * replaces Items with the sections read from disk. Callers look up a section by its exact runtime
 * type with GetSection and add sections with AddSection. Each section class (AppSettings,
 * RecentFiles, BinarySettings, CaseInfoSettings) keeps its own list of keyed entries, with a
 * string indexer that finds an entry by key or appends one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using System.Xml;
using System.Windows.Forms;

using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Xml;

namespace GALRALIX
{
	/// <summary>
	/// Содержит путь к файлу конфигурации и её секции
	/// </summary>
	[XmlRoot("configuration",Namespace="",IsNullable=false)]
	public class Configuration 
	{
		// Имя файла конфигурации
		[XmlIgnore]
		public string configFileName = null;

		/// <summary>
		/// Each XmlElement attribute maps one element name to one section type, so only these five
		/// types can be stored here; any other item type makes serialization fail, and
		/// SaveConfigurationTo catches and traces that failure.
		/// </summary>
		[XmlElement("appSettings", typeof(AppSettings))]
		[XmlElement("configSections", typeof(ConfigSections))]
		[XmlElement("recentFiles", typeof(RecentFiles))]
		[XmlElement("binarySettings", typeof(BinarySettings))]
		[XmlElement("caseInfoSettings", typeof(CaseInfoSettings))]
		public ArrayList Items;

		[XmlIgnore]
		public string ConfigurationFileName
		{
			get {return configFileName;}
		}

		[XmlIgnore]
		public string ApplicationName
		{
			get
			{
				// Needs configFileName to be set, as the appName constructor does. For
				// "C:\\app\\Tool.csconfig" the name starts after the last backslash and ends at
				// the dot, giving "Tool".
				int startNamePos = configFileName.LastIndexOf('\\') + 1;
				int dotPos = configFileName.LastIndexOf('.');
				// A dot that comes before the name start, or no dot at all (-1), lies in a folder
				// name, so the whole remainder is used: "dir.v\\Tool" gives "Tool".
				if (dotPos < startNamePos)
					dotPos = configFileName.Length;
				return configFileName.Substring(startNamePos, dotPos - startNamePos);
			}
		}
		
		[XmlIgnore]
		public XmlNodeEventHandler UnknownNode;
		[XmlIgnore]
		public XmlElementEventHandler UnknownElement;
		[XmlIgnore]
		public XmlAttributeEventHandler UnknownAttribute;

		public Configuration()
		{
		}

		public Configuration(string appName)
		{
			// The path is relative, so it resolves against the current working directory.
			configFileName = appName + ".csconfig";
			if (File.Exists(configFileName) == false)
			{
				Common.Manager.DefaultConfiguration = true;
				// At this point Items is still null, so the file written has no sections.
				SaveConfigurationTo(configFileName);
			}
			else
				Common.Manager.DefaultConfiguration = false;
		}

		public void LoadConfiguration()
		{
			try
			{
				Serializer xmlSerializer = new Serializer(typeof(Configuration));
				FileStream file = new FileStream(configFileName,FileMode.Open);
				// Only Items is taken from the deserialized object, so configFileName and the
				// handler fields of this instance are kept. On any exception the error is traced
				// and Items is left as it was.
				Items = ((Configuration)xmlSerializer.Deserialize(file)).Items;
				file.Close();
			}
			catch (System.Exception e)
			{
				Trace.WriteLine(e.ToString());
			}
			catch
			{
				Trace.WriteLine("Unhanded exception");
			}
		}

		# region Methods Save
		/// <summary>
		/// Сохранение конфигурации в файл
		/// </summary>
		public void SaveConfigurationTo(string filename)
		{
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(Configuration));

				TextWriter file = new StreamWriter(filename); 
				xmlSerializer.Serialize(file,this);
				file.Close();
			}
			catch (System.Exception e)
			{
				Trace.WriteLine(e.ToString());
			}
			catch
			{
				Trace.WriteLine("Unhandled exception");
			}
		}

		public void SaveConfiguration()
		{
			SaveConfigurationTo(configFileName);
			// The default flag is cleared once the write has been attempted.
			Common.Manager.DefaultConfiguration = false;
		}

		# endregion

		# region Methods Items

		public object GetSection(Type type)
		{
			object result = null;
			int i = 0;
			if (Items != null)
			{
				// Matches by exact runtime type, so asking for typeof(AppSettings) skips a
				// RecentFiles item even though RecentFiles derives from it. The first match wins.
				for (; (i < Items.Count) && (Items[i].GetType() != type); i++);
				if (i < Items.Count)
					result = Items[i];
			}
			return result;
		}

		public void AddSection(Object section)
		{
			// No duplicate check is made, so a second section of the same type is stored but never
			// returned by GetSection.
			if (Items == null)
				Items = new ArrayList();
			Items.Add(section);
		}
		# endregion
	}

	///<summary>
	/// Секции
	/// </summary>
	public class ConfigSections
	{
		[XmlElement("section",typeof(Section))]
		public ArrayList section;

		[XmlElement("sectionGroup",typeof(SectionGroup))]
		public ArrayList sectionGroup;
	}

	///<summary>
	/// Секция
	/// </summary>
	public class Section
	{
		[XmlAttribute]public string name;
		[XmlAttribute]public string type;

		[XmlAttribute]public string allowLocation;
		[XmlAttribute]public string allowDefinition;
	}

	///<summary>
	/// Группа секций
	/// </summary>
	public class SectionGroup
	{
		[XmlAttribute]public string name;

		[XmlElement("section",typeof(Section))]
		public ArrayList section;

		[XmlElement("sectionGroup",typeof(SectionGroup))]
		public ArrayList sectionGroup;
	}

	///<summary>
	/// Значение с индексом
	/// </summary>
	public class IndexedValue
	{
		[XmlAttribute]public string index;
		[XmlAttribute]public string value;
	}

	///<summary>
	/// Информация о Add запроса
	/// </summary>
	public class Add
	{
		[XmlAttribute]public string key;
		[XmlAttribute]public string name;
		[XmlAttribute]public string value;
		[XmlAttribute]public string type;
		[XmlAttribute]public string prefix;
		[XmlAttribute]public string address;
		[XmlAttribute]public string maxconnection;
		/// <summary>
		/// Initialized here, so each Add writes a ComboBoxItem element even when none of its
		/// attributes are set.
		/// </summary>
		[XmlElement("ComboBoxItem",typeof(IndexedValue))]public IndexedValue indexedValue = new IndexedValue();
	}

	///<summary>
	/// Информация о бинарной Add запроса
	/// </summary>
	public class BinaryAdd
	{
		[XmlAttribute]public string key;
		[XmlElement]public string value;
	}

	///<summary>
	/// Пример-заглушка для описания XML-файла конфигурации программы
	/// </summary>
	public class AppSettings
	{
		[XmlElement("add",typeof(Add))]public ArrayList add;

		[XmlIgnore()]
		public string this[string Key]
		{
			get
			{
				if (add == null || add.Count == 0)
					return null;
				int i = 0;
				// Linear search with ordinal string equality; the first entry whose key matches is
				// used, and a null or empty list gives null.
				for (; i < (add.Count) && (((Add)add[i]).key != Key); i++);
				if (i >= add.Count)
					return null;
				return ((Add)add[i]).value;
			}
			set
			{
				int i = 0;
				// Finds the matching entry, or leaves i equal to the count when none matches, so
				// that the branch below can append a new entry with this key.
				for (; (add != null) && (i < add.Count) && (((Add)add[i]).key != Key); i++);
				if (add == null)
					add = new ArrayList();
				if (i == add.Count)
				{
					Add addItem = new Add();
					addItem.key = Key;
					add.Add(addItem);
					i = add.Count - 1;
				}
				((Add)add[i]).value = value;
			}
		}
	}

	///<summary>
	/// Пример-заглушка для описания XML-файла конфигурации программы
	/// </summary>
	public class CaseItem
	{
		/// <summary>
		/// The lists start empty instead of null, so the properties never return null unless a
		/// caller sets them to null.
		/// </summary>
		private ArrayList adds = new ArrayList();
		private ArrayList caseItems = new ArrayList();
		private ArrayList indexedValues = new ArrayList();
		private string key = string.Empty;

		[XmlAttribute] 
		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}	
		}

		[XmlElement("Add",typeof(Add))]
		public ArrayList Adds
		{
			get
			{
				return adds;
			}
			set
			{
				adds = value;
			}
		}

		[XmlElement("DependedComboBox",typeof(CaseItem))]
		public ArrayList CaseItems
		{
			get
			{
				return caseItems;
			}
			set
			{
				caseItems = value;
			}
		}

		[XmlElement("ComboBoxItem",typeof(IndexedValue))]
		public ArrayList IndexedValues
		{
			get
			{
				return indexedValues;
			}
			set
			{
				indexedValues = value;
			}
		}
	}

	///<summary>
	/// Пример-заглушка для описания XML-файла конфигурации программы
	/// </summary>
	public class CaseInfoSettings
	{
		[XmlElement("MainComboBox",typeof(CaseItem))]
		public ArrayList caseItems = new ArrayList();

		[XmlIgnore()]
		public CaseItem this[string Key]
		{
			get
			{
				foreach (CaseItem item in caseItems)
					if (item.Key == Key)
						return item;
				return null;
			}
			set
			{
				// Changes the Key of the object passed in, so the indexer key always wins over any
				// key it already had.
				value.Key = Key;
				for (int i = 0; i < caseItems.Count; i++)
					if (((CaseItem)caseItems[i]).Key == value.Key)
					{
						// Replaces the first entry with the same key; otherwise the item is
						// appended, so the list keeps at most one entry per key set through here.
						caseItems[i] = value;
						return;
					}
				caseItems.Add(value);
			}
		}
	}

	public class Module
	{
		[XmlAttribute]public string type;
	}

	///<summary>
	/// Пример-заглушка для описания XML-файла конфигурации программы
	/// </summary>
	public class RecentFiles: AppSettings
	{
		/// <summary>
		/// Returns the whole Add entry and not just its value, so callers can read its other
		/// attributes.
		/// </summary>
		public Add GetElement(string Key)
		{
			if (add == null || add.Count == 0)
				return null;
			int i = 0;
			for (; i < (add.Count) && (((Add)add[i]).key != Key); i++);
			if (i >= add.Count)
				return null;
			return (Add)add[i];
		}
	}

	///<summary>
	/// Пример-заглушка для описания XML-файла конфигурации программы
	/// </summary>
	public class BinarySettings
	{
		/// <summary>
		/// Same lookup and append scheme as AppSettings, but the value is stored as element text
		/// instead of an attribute.
		/// </summary>
		[XmlElement("binaryadd",typeof(BinaryAdd))]public ArrayList add;

		[XmlIgnore()]
		public string this[string Key]
		{
			get
			{
				if (add == null || add.Count == 0)
					return null;
				int i = 0;
				for (; i < (add.Count) && (((BinaryAdd)add[i]).key != Key); i++);
				if (i >= add.Count)
					return null;
				return ((BinaryAdd)add[i]).value;
			}
			set
			{
				int i = 0;
				for (; (add != null) && (i < add.Count) && (((BinaryAdd)add[i]).key != Key); i++);
				if (add == null)
					add = new ArrayList();
				if (i == add.Count)
				{
					BinaryAdd addItem = new BinaryAdd();
					addItem.key = Key;
					add.Add(addItem);
					i = add.Count - 1;
				}
				((BinaryAdd)add[i]).value = value;
			}
		}
	}

}

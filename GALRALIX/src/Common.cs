/*
 * Acts as a static hub that hands out the application's shared managers, configuration and
 * database-model objects. Its static constructor runs before the first use of any member. It maps
 * the fixed service kind onto the database model and initialises that model. It then builds the
 * bookmark, device, configuration, settings, options, resources, main logic and image gallery
 * objects in that order, and exits the application if any step throws. A few managers are instead
 * created lazily on first read, and three helpers convert between integers and little-endian
 * bytes.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Convertors;
using GALRALIX.Logic;
using GALRALIX.Device;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX
{
	#region Service exception
	/// <summary>
	/// Raised by ServiceName for a service kind it has no name for; Message puts the base text
	/// first, then two guidance lines.
	/// </summary>
	public class ServiceException : Exception
	{
		public override string Message
		{
			get
			{
				string message = base.Message;
				message += "Specify service (PDA, CELL, SIM, CELL_V) in project options.\n";
				message += "Or add new service operation routine to Common class\n";
				return message;
			}
		}
	}
	#endregion	

	/// <summary>
	/// This class is iterancy point for all data mining software classes. 
	/// Creation any class includes into the software solution leads to call this routine.
	/// Creation routine calls initilization routines with the aim of classes correct functionality.
	/// Classes Use following structure:
	/// Common
	///     * DatabaseModel
	///         * ConvertorManager
	///         * DataBase
	///         * Model
	///         * View
	///     * Acquisition
	///     * BookmarkManager
	///     * Device
	///         * CellDevice
	///         * CellSimDevice
	///         * CellViewerDevice
	///         * DocumentPDA
	///     * WizardReportManager
	///     * WizardExportManager
	///     * Configuration
	///     * ResourceManager
	/// </summary>
	public class Common
	{
		#region Support operations
        /// <summary>
        /// Created on the first read of AcquisitionManager and reused afterwards.
        /// </summary>
        private static AcquisitionManager acquisitionManager = null;
		public static AcquisitionManager AcquisitionManager
		{
			get
			{
                if (acquisitionManager == null)
                {
				    acquisitionManager = new AcquisitionManager();
                }
				return acquisitionManager;
			}
		}
		/// <summary>
		/// The getter always returns DEVICE, and ServiceName, the static constructor and EntryPoint
		/// all branch on this value.
		/// </summary>
		public static ServiceEnum Service
		{
			get
			{                
				ServiceEnum serviceEnum = ServiceEnum.OTHER;
				serviceEnum = ServiceEnum.DEVICE;
				return serviceEnum;
			}
		}
		public static string ServiceName
		{
			get
			{
				string serviceName = string.Empty;
				// With Service returning DEVICE this yields DeviceSeizure; ALL_CELL and SIM share
				// one name, and kinds without a case, such as SAFE or OTHER, throw
				// ServiceException.
				switch(Service)
				{
					case ServiceEnum.ALL_CELL:
						serviceName = "CellSeizure";
						break;

					case ServiceEnum.VIEWER:
						serviceName = "CellSeizureViewer";
						break;

					case ServiceEnum.PDA:
						serviceName = "PDASeizure";
						break;

                    case ServiceEnum.DEVICE:
                        serviceName = "DeviceSeizure";
                        break;

					case ServiceEnum.SIM:
						serviceName = "CellSeizure";
						break;
                    
					default:
						throw new ServiceException();
				}
				return serviceName;
			}
		}
		/// <summary>
		/// These four properties forward to the database model's own Common class, which the static
		/// constructor has initialised before any of them can be read.
		/// </summary>
		public static ConvertionManager ConvertionManager
		{
			get
			{
				return GALRALIX.DatabaseModel.Common.ConvertionManager;
			}
		}
		public static Model Model
		{
			get
			{
				return GALRALIX.DatabaseModel.Common.Model;
			}
		}
		public static Data Data
		{
			get
			{
				return GALRALIX.DatabaseModel.Common.Data;
			}
		}
		public static GALRALIX.DatabaseModel.View View
		{
			get
			{
				return GALRALIX.DatabaseModel.Common.View;
			}
		}
		#endregion

		#region Managers
		/// <summary>
		/// Created lazily like acquisitionManager; GuiConstructor's constructor registers itself on
		/// this object.
		/// </summary>
		private static Manager  manager = null;
		public static Manager Manager
		{
			get
			{
				if (manager == null)
				{
					manager = new Manager();
				}
				return manager;
			}
		}
		/// <summary>
		/// The wizard managers stay null until other code assigns them through their setters.
		/// </summary>
		private static WizardReportManager wizardReportManager;
		public static WizardReportManager WizardReportManager
		{
			get
			{
				return wizardReportManager;
			}
			set
			{
				wizardReportManager = value;
			}
		}
		private static WizardExportManager wizardExportManager;
		public static WizardExportManager WizardExportManager
		{
			get
			{
				return wizardExportManager;
			}
			set
			{
				wizardExportManager = value;
			}
		}
		private static WizardImportManager wizardImportManager;
		public static WizardImportManager WizardImportManager
		{
			get
			{
				return wizardImportManager;
			}
			set
			{
				wizardImportManager = value;
			}
		}
		/// <summary>
		/// The bookmark, device and resource managers are set only by the static constructor and
		/// stay null if it fails before reaching them.
		/// </summary>
		private static BookmarkManager bookmarkManager;
		public static BookmarkManager BookmarkManager
		{
			get
			{
				return bookmarkManager;
			}
		}
		private static DeviceManager deviceManager;
		public static DeviceManager DeviceManager
		{
			get
			{
				return deviceManager;
			}
		}
		
		private static ResourceManager resourceManager;
		public static ResourceManager ResourceManager
		{
			get
			{
				return resourceManager;
			}
		}
		private static SearchManager searchManager = null;
		public static SearchManager SearchManager
		{
			get
			{
				if (searchManager == null)
				{
                    searchManager = new SearchManager();
				}
				return searchManager;
			}
		}
		
		#endregion Managers

		#region Configuration
		private static Configuration configuration;
		public static Configuration Configuration
		{
			get
			{
				return configuration;
			}
		}
		private static Settings settings;
		public static Settings Settings
		{
			get
			{
				return settings;
			}
		}
		private static OptionsComponents.Options options;
		public static OptionsComponents.Options Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}
		/// <summary>
		/// Static field initialisers run before the static constructor body, so this path is ready
		/// when the configuration is built from it.
		/// </summary>
		private static string DefaultConfigPath = System.Windows.Forms.Application.LocalUserAppDataPath + "\\";
		private static string DefaultConfigName = "pda.exe";
		#endregion Configuration

		#region MainLogic
		private static MainLogic mainLogic = null;
		public static MainLogic MainLogic
		{
			get
			{
				return mainLogic;
			}
			set
			{
				mainLogic = value;
			}
		}
		#endregion

		#region ImageGallery
		private static ImageGalleryManager imageGalleryManager = null;
		public static ImageGalleryManager ImageGalleryManager
		{
			get
			{
				return imageGalleryManager;
			}
		}
		#endregion


		/// <summary>
		/// Order matters here: the model's Service must be set before its Init call, and options
		/// must exist before ResourceManager.Initialize reads their Language. If a step throws, the
		/// error is traced, a message box is shown and Application.Exit is called, and the fields
		/// for later steps stay null.
		/// </summary>
		static Common()
		{
					
			try
			{
				// All about models
				switch (Service)
				{
					case ServiceEnum.DEVICE:
                        GALRALIX.DatabaseModel.Common.Service = DatabaseModel.ServiceEnumDM.DEVICE;
                        break;
					case ServiceEnum.PDA:
                        GALRALIX.DatabaseModel.Common.Service = DatabaseModel.ServiceEnumDM.PDA;
						break;
					case ServiceEnum.ALL_CELL:
                        GALRALIX.DatabaseModel.Common.Service = DatabaseModel.ServiceEnumDM.ALL_CELL;
						break;
					case ServiceEnum.VIEWER:
                        GALRALIX.DatabaseModel.Common.Service = DatabaseModel.ServiceEnumDM.VIEWER;
						break;
					case ServiceEnum.SIM:
                        GALRALIX.DatabaseModel.Common.Service = DatabaseModel.ServiceEnumDM.SIM;
						break;
					case ServiceEnum.SAFE:
                        GALRALIX.DatabaseModel.Common.Service = DatabaseModel.ServiceEnumDM.SAFE;
						break;
					default:
                        GALRALIX.DatabaseModel.Common.Service = DatabaseModel.ServiceEnumDM.OTHER;
						break;
				}
				GALRALIX.DatabaseModel.Common.Init();

				bookmarkManager = new BookmarkManager();
               
                deviceManager = new DeviceManager();

				configuration = new Configuration(DefaultConfigPath + DefaultConfigName);
				configuration.LoadConfiguration();

				settings = new Settings();

                options = new OptionsComponents.Options();

                // Initialises the ResourceManager type's shared instance for this language and
                // service, then keeps that instance.
                ResourceManager.Initialize(Common.Options.Language,Service);
                resourceManager = ResourceManager.Instance;

				mainLogic = new MainLogic();

                imageGalleryManager = new ImageGalleryManager();
            }
			catch (Exception exception)
			{
				Trace.WriteLine("Common Initialization Exception");
				Trace.WriteLine(exception.Message+exception.StackTrace);
                MessageBox.Show("The application initialization failure.\nPlease contact Zenvador Corporation technical support [forensicsupport@zenvador.example]");
			    Application.Exit();
			}
		}
		
		/// <summary>
		/// Stores the lowest byte first, four bytes for an int: 0x01020304 gives 04 03 02 01. The
		/// right shift is arithmetic, so -1 gives four 0xFF bytes, which ToInt32 reads back as -1.
		/// </summary>
		public static byte[] FromInt32(int v)
		{
			int unit = Marshal.SizeOf(v);
			byte[] data = new byte[unit];
			int v1 = v;
			byte b = (byte)v1;
			for (int i=0;i<unit;i++)
			{
				data[i] = b;
				v1 = v1>>8;
				b = (byte) v1;
			}
			return data;
		}

		/// <summary>
		/// Reverses FromInt32. It needs at least four bytes, otherwise indexing throws, and any
		/// extra bytes are ignored.
		/// </summary>
		public static int ToInt32(byte[] data)
		{
			int v = data[3]<<24 | data[2]<<16 | data[1]<<8 | data[0];
			return v;
		}

		/// <summary>
		/// Bytes 01 00 00 00 02 00 00 00 give lo 1 and hi 2, which combine to 0x0000000200000001.
		/// </summary>
		public static long ToInt64(byte[] data)
		{
			int lo = data[3]<<24 | data[2]<<16 | data[1]<<8 | data[0];
			int hi = data[7]<<24 | data[6]<<16 | data[5]<<8 | data[4];
			// The uint cast stops sign extension; with lo equal to -1, a plain long cast would set
			// all the high 32 bits and overwrite hi.
			long v = ((long)hi << 32) | (uint)lo;
			return v;
		}

	}
}

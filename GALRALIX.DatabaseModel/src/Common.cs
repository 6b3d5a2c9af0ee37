using System;
using GALRALIX.DatabaseModel.Convertors;

namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// The data model of the running program: the service it works for, the case model on the
	/// current format, the tree of the open case, its view and the converter of old files. Service
	/// is set first; Init then builds the rest.
	/// </summary>
	public class Common
	{
		private static ServiceEnumDM service_ = ServiceEnumDM.Undefined;
		private static Model model_ = null;
		private static Data data_ = null;
		private static View view_ = null;
		private static ConvertionManager convertionManager_ = null;

		public static ServiceEnumDM Service
		{
			get
			{
				return service_;
			}
			set
			{
				service_ = value;
			}
		}

		public static Model Model
		{
			get
			{
				return model_;
			}
		}

		public static Data Data
		{
			get
			{
				return data_;
			}
		}

		/// <summary>
		/// The view of an opened case replaces the one the program listens to, and takes over its
		/// handlers.
		/// </summary>
		public static View View
		{
			get
			{
				return view_;
			}
			set
			{
				value.KeepHandlers(view_);
				view_ = value;
			}
		}

		public static ConvertionManager ConvertionManager
		{
			get
			{
				return convertionManager_;
			}
		}

		/// <summary>
		/// Builds the model on the current format, an empty tree and view, and the converter for
		/// the service. When the model clears a case the tree and the view start empty again; when
		/// it opens one, the view gives the nodes and rows their saved check states.
		/// </summary>
		public static void Init()
		{
			model_ = new Model(new Disk.DeviceFormat_1());
			data_ = new Data();
			view_ = new View();
			convertionManager_ = new ConvertionManager();
			model_.DatabaseCleared += new Model.DatabaseClearedEventHandler(Model_DatabaseCleared);
			model_.DatabaseOpened += new Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
		}

		private static void Model_DatabaseCleared()
		{
			data_.Clear();
			View = new View();
		}

		private static void Model_DatabaseOpened(object sender, EventArgs e)
		{
			view_.ApplySettings();
		}
	}
}

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// The same data model, as the entities of the case reach it.
	/// </summary>
	public class Common : GALRALIX.DatabaseModel.Common
	{
	}
}

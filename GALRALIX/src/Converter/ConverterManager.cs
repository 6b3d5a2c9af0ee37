/*
 * Detects which on-disk database format a file is in, converts it, and re-raises progress from two
 * convertor objects as its own events. The constructor picks an ordered list of formats for the
 * service, and the first entry counts as current. IsObsolete must run before Convert, because it
 * sets the matched format that Convert needs; without a match Convert throws. ConvertFile only
 * stores the two paths and raises Converting. StartConvertation then runs the PDA or Cell
 * convertor chosen by the model's ConvertFromService, whose callbacks become Converted,
 * ProgressInitialization and ProgressChanged until Dispose detaches them.
 */
using System;
using System.IO;
using System.Diagnostics;
using GALRALIX.DatabaseModel.Disk;
using GALRALIX.DatabaseModel.Convertors;

namespace GALRALIX.Converter
{
	public class ConverterManager : IDisposable
	{
		/// <summary>
		/// Index of the current format in _formats; IsObsolete reports ExistingFound only when the
		/// matched format is the instance at this index.
		/// </summary>
		private const int PREFERED = 0;

		/// <summary>
		/// Both convertors live as long as the manager; Hook attaches their callbacks in the
		/// constructor and Dispose removes them.
		/// </summary>
		PDAConvertor pdaConvertor = new PDAConvertor();
		CellConvertor cellConvertor = new CellConvertor();

		/// <summary>
		/// ConvertFile sets these and StartConvertation reads them, so ConvertFile has to be called
		/// first.
		/// </summary>
		string dataFile = null;
		string backupFile = null;
		bool convertSuccess = false;
		string fileName = null;

		public bool ConvertSuccess
		{
			get
			{
				return this.convertSuccess;
			}
			set
			{
				this.convertSuccess = value;
			}
		}
		public string FileName
		{
			get
			{
				return this.fileName;
			}
			set
			{
				this.fileName = value;
			}
		}
		#region Public Event's 

		/// <summary>
		/// Starts converting...
		/// Subscribe to recieve that event.
		/// </summary>
		public event EventHandler Converting;

		/// <summary>
		/// End converting process.
		/// Subscribe to recieve that event.
		/// </summary>
		public event EventHandler Converted;

		/// <summary>
		/// Change in the score process.
		/// Subscribe to recieve that event.
		/// </summary>
		public event GALRALIX.DatabaseModel.Convertors.ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Get the max value in the process.
		/// Subscribe to recieve that event.
		/// </summary>
		public event GALRALIX.DatabaseModel.Convertors.ProgressInitialization ProgressInitialization;

		/// <summary>
		/// Convert is interrupted!!.
		/// Subscribe to recieve that event.
		/// </summary>
		public event EventHandler ConvertionInterrupted;

		#endregion

		/// <summary>
		/// _formats is fixed by the constructor; _current_format is written only by IsObsolete and
		/// read by Convert.
		/// </summary>
		DBFormatCollection _formats = null;
		IDBFormat _current_format = null;
		/// <param name="service">Specific service</param>
		public ConverterManager(ServiceEnum service)
		{
			_formats = null;
			_current_format = null;

			IDBFormat[] coll = null;
			// Order matters: IsObsolete takes the first format that accepts the file, and entry 0
			// is the current one. For Device, a file matched by FastFormat1_2_1 gives
			// ObsoleteFound, because DeviceFormat_1 is first; for the Zip services the same match
			// gives ExistingFound.
			switch (service) 
			{	
				case ServiceEnum.PDA:
					coll = 
						new IDBFormat[] 
					{
						new FastFormat1_2_1(),
						new IStorageFormat1_2_1()
					};
					break;

				case ServiceEnum.Cell:
					coll = 
						new IDBFormat[] 
					{
						new FastFormat1_2_1()
					};
					break;

				case ServiceEnum.CryzipFormat:
				case ServiceEnum.ZipFormat:
					coll = 
						new IDBFormat[] 
					{
						new FastFormat1_2_1(),
						new ZipFormat1_2_2(),
						new ZipFormat1_2_1(),
						new ZipFormat1_2(),
						new ZipFormat1_2_Intermediate(),
						new CryptedFormat0_9()
					};
					break;

				case ServiceEnum.Device:
					coll = 
						new IDBFormat[]
					{						
						new DeviceFormat_1(),						
 
						new FastFormat1_2_1(),
						new ZipFormat1_2_2(),
						new ZipFormat1_2_1(),
						new ZipFormat1_2(),
						new ZipFormat1_2_Intermediate(),
						new CryptedFormat0_9()
						,
						new IStorageFormat1_2_1()
					};
					break;

				// An unlisted service fails the assertion and leaves coll null, so the
				// DBFormatCollection foreach then throws NullReferenceException.
				default:
					System.Diagnostics.Trace.Assert(false);
					break;
			}
			_formats = new DBFormatCollection(coll);

			// Attaches the convertor callbacks; without this the manager's progress and Converted
			// events never fire.
			Hook();
		}

		/// <summary>
		/// Возвращает признак устаревания БД
		/// </summary>
		/// <param name="name">БД</param>
		/// <returns></returns>
		public DiskManagerAction IsObsolete(string name) 
		{
			DiskManagerAction action = DiskManagerAction.NoFound;

			// Reset first so that a failed detection leaves no stale format behind for Convert.
			_current_format = null;

			if (_formats.Count > 0) 
			{
				// 1 - найден предыдущий формат
				// 2 - данные уже в актуальном формате
				// 3 - ничего подходящего не найдено
				// 4 - файл пустой

                foreach (IDBFormat disk in _formats)
                {
					// Formats are tried in list order, and the first one whose VersionControl
					// accepts the file wins.
					if (disk.VersionControl(name)) 
					{
						_current_format = disk;
						break;
					}
				}

				if (_current_format == null) 
				{
					// Used only when no format matched; a zero-byte file gives EmptyFile, and
					// FileInfo.Length throws FileNotFoundException if the file does not exist.
					FileInfo fi = new FileInfo(name);
					if (fi.Length == 0)
						action = DiskManagerAction.EmptyFile;
					else
						action = DiskManagerAction.NoFound;
				} 
				else 
				{
					// Reference comparison with the instance at index 0; for PDA, a match by
					// IStorageFormat1_2_1 gives ObsoleteFound and a match by FastFormat1_2_1 gives
					// ExistingFound.
					if (_current_format != _formats[PREFERED])
						action = DiskManagerAction.ObsoleteFound;
					else
						action = DiskManagerAction.ExistingFound;
				}
			} 
			else 
			{
				// Reached only when the collection holds no formats.
				throw new System.Exception("Info: <DBFormatCollection is empty>");
			}

			return action;
		}

		/// <summary>
		/// Добавление обработчиков
		/// </summary>
		private void Hook()
		{
			// The same three handlers serve both convertors, so PDA and Cell conversions feed the
			// same manager events.
			pdaConvertor.FinishProcess += new GALRALIX.DatabaseModel.Convertors.PDAConvertor.SimpleDelegate(pdaConvertor_FinishProcess);
			pdaConvertor.GetEntityCount += new GALRALIX.DatabaseModel.Convertors.PDAConvertor.CountDelegate(pdaConvertor_GetEntityCount);
			pdaConvertor.GetNextEntity += new GALRALIX.DatabaseModel.Convertors.PDAConvertor.CountNameDelegate(pdaConvertor_GetNextEntity);

			cellConvertor.FinishProcess += new GALRALIX.DatabaseModel.Convertors.CellConvertor.SimpleDelegate(pdaConvertor_FinishProcess);
			cellConvertor.GetEntityCount += new GALRALIX.DatabaseModel.Convertors.CellConvertor.CountDelegate(pdaConvertor_GetEntityCount);
			cellConvertor.GetNextEntity += new GALRALIX.DatabaseModel.Convertors.CellConvertor.CountNameDelegate(pdaConvertor_GetNextEntity);


			
		}
		/// <summary>
		/// Удаление обработчиков
		/// </summary>
		private void UnHook()
		{
			// Removing with freshly created delegates works because delegate equality compares
			// target and method.
			pdaConvertor.FinishProcess -= new GALRALIX.DatabaseModel.Convertors.PDAConvertor.SimpleDelegate(pdaConvertor_FinishProcess);
			pdaConvertor.GetEntityCount -= new GALRALIX.DatabaseModel.Convertors.PDAConvertor.CountDelegate(pdaConvertor_GetEntityCount);
			pdaConvertor.GetNextEntity -= new GALRALIX.DatabaseModel.Convertors.PDAConvertor.CountNameDelegate(pdaConvertor_GetNextEntity);

			cellConvertor.FinishProcess -= new GALRALIX.DatabaseModel.Convertors.CellConvertor.SimpleDelegate(pdaConvertor_FinishProcess);
			cellConvertor.GetEntityCount -= new GALRALIX.DatabaseModel.Convertors.CellConvertor.CountDelegate(pdaConvertor_GetEntityCount);
			cellConvertor.GetNextEntity -= new GALRALIX.DatabaseModel.Convertors.CellConvertor.CountNameDelegate(pdaConvertor_GetNextEntity);

		}
		/// <summary>
		/// Конвертация требуемой БД
		/// </summary>
		/// <param name="name">БД</param>
		public void Convert(string name) 
		{
            // Needs a prior IsObsolete call that matched a format; otherwise the else branch
            // throws.
            if (_current_format != null)
			{
				// сохранить предыдущую версию БД (требуется при очистке)
				_current_format.SaveAsObsolete(name);

				// закрыть БД
				GALRALIX.DatabaseModel.Common.Model.Close();

				// выполняем конвертирование
				_current_format.Open(name);

				// записать текущую версию БД
				GALRALIX.DatabaseModel.Common.Model.Database = name;

				// закрыть БД
				GALRALIX.DatabaseModel.Common.Model.Close();

				// последующая конвертация требуется тогда, когда расширения различны
				string src_name = GALRALIX.DatabaseModel.Model.ServiceToExt(GALRALIX.DatabaseModel.Common.Service);
				// The comparison is case-sensitive, and Path.GetExtension includes the leading
				// dot; when the two differ, the source file is deleted after conversion.
				string cur_ext  = Path.GetExtension(name);

				if (!src_name.Equals(cur_ext))
					File.Delete(name);

				// Clears the service that StartConvertation switches on; until it is set again,
				// StartConvertation falls to the failing assertion.
				GALRALIX.DatabaseModel.Common.Model.ConvertFromService = GALRALIX.DatabaseModel.ServiceEnumDM.None;
			}
			else
				throw new System.Exception("Info: <IDBFormat was not found>");
		}

		/// <summary>
		/// No conversion happens here; handlers of Converting receive the event, and the work runs
		/// later in StartConvertation using the stored paths.
		/// </summary>
		public void ConvertFile(string dataFile, string backupFile)
		{
			Trace.Indent();
			Trace.WriteLine("ConvertFile: " + dataFile + " " + backupFile, this.ToString());
			this.dataFile = dataFile;
			this.backupFile = backupFile;

			OnConverting();
			Trace.Unindent();
		}


		public void StartConvertation()
		{
            // Only the PDA branch also refreshes the item count afterwards; any other value fails
            // the assertion and converts nothing.
            switch (DatabaseModel.Common.Model.ConvertFromService)
			{ 
				case GALRALIX.DatabaseModel.ServiceEnumDM.PDA:
					pdaConvertor.ConvertFile(this.dataFile, this.backupFile);
					GALRALIX.Common.Data.SetItemCount();
					break;
				case GALRALIX.DatabaseModel.ServiceEnumDM.Cell:
					cellConvertor.ConvertFile(this.dataFile, this.backupFile);
					break;				
				default:
				Trace.Assert(false);
					break;
			}
		}

		/// <summary>
		/// Converting started!!
		/// </summary>
		private void OnConverting()
		{
			if(Converting != null)
				Converting(this, new EventArgs());
		}

		/// <summary>
		/// Converting finished!!
		/// </summary>
		public void OnConverted()
		{
			if(Converted != null)
				Converted(this, new EventArgs());
		}

		/// <summary>
		/// What is the max value in converting process.
		/// </summary>
		/// <param name="maximum"></param>
		public void OnProgressInitialization(int maximum)
		{
			if(ProgressInitialization != null)
				ProgressInitialization(maximum);
		}
		/// <summary>
		/// The progress state has changed!!!
		/// </summary>
		/// <param name="step"></param>
		public void OnProgressChanged(int step)
		{
			if(ProgressChanged != null)
				ProgressChanged(step);
		}
		/// <summary>
		/// Convertion interreupted!!!
		/// </summary>
		public void OnConvertionInterrupted()
		{
			if(ConvertionInterrupted != null)
				ConvertionInterrupted(this, new EventArgs());
		}
		/// <summary>
		/// Convertion cancel.
		/// </summary>
		public void Cancel()
		{
			// This switches on Common.Service, not on ConvertFromService as StartConvertation
			// does. PDA and Device roll back pdaConvertor, while ZipFormat, CryzipFormat and Cell
			// roll back cellConvertor; each then raises ConvertionInterrupted, and other services
			// do nothing.
			switch (GALRALIX.DatabaseModel.Common.Service) 
			{
				case GALRALIX.DatabaseModel.ServiceEnumDM.PDA:
                case GALRALIX.DatabaseModel.ServiceEnumDM.Device:
					if(pdaConvertor!=null)
					{
						pdaConvertor.Rollback();
						this.OnConvertionInterrupted();
					}
					break;
                case GALRALIX.DatabaseModel.ServiceEnumDM.ZipFormat:
                case GALRALIX.DatabaseModel.ServiceEnumDM.CryzipFormat:
		        case GALRALIX.DatabaseModel.ServiceEnumDM.Cell:
					if(cellConvertor!=null)
					{
						cellConvertor.Rollback();
						this.OnConvertionInterrupted();
					}
					break;
			}
		}

		#region Converter impl.

		private void pdaConvertor_FinishProcess()
		{
			this.OnConverted();
		}

		private void pdaConvertor_GetEntityCount(int count)
		{
			this.OnProgressInitialization(count);
		}

		/// <summary>
		/// The entity name is dropped; only the number is forwarded as the progress step.
		/// </summary>
		private void pdaConvertor_GetNextEntity(int number, string name)
		{
			this.OnProgressChanged(number);
		}
		#endregion

		/// <summary>
		/// Only detaches the convertor callbacks; it does not reset _current_format or the stored
		/// paths.
		/// </summary>
		public void Dispose()
		{
			this.UnHook();
		}

		#region DiskManagerAction

		/// <summary>
		/// The values 1 to 4 match the numbered cases described in IsObsolete.
		/// </summary>
		public enum DiskManagerAction
		{
			ObsoleteFound = 1,
			ExistingFound = 2,
			NoFound       = 3,
			EmptyFile     = 4
		}

		#endregion
	}
}

using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using GALRALIX.GUI.Interfaces;

using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Disk;
// Класс WizardExportManager реализует алгоритм для 
// управления программным экспортом результатов анализа данных
// в файловую систему
namespace GALRALIX
{
	public class WizardExportManager
	{
		#region прототипы
		// сообщает о прогрессе вывода
		public delegate void ProgressEventHandler(int value); 
		// сообщает о начале вывода
		public delegate void ExportingEventHandler(int maxValue);
		// сообщает об окончании вывода
		public delegate void ExportedEventHandler();
		// сообщает об остановке вывода пользователем
		public delegate void AbortedEventHandler();
		// сообщает об ошибке при выводе
		public delegate void FailedEventHandler(bool result, string text);
		// сообщает об изменении директории экспорта
		public delegate void TargetChangedEventHandler(string Target);
		// сообщает об изменении типа выводимых данных
		public delegate void ModeChangedEventHandler(WizardExport.ExportMode Mode);
		#endregion
		#region константы
		private const string gridext = ".csv";
		private const string hashext = ".hash";
		private const string gridseparator = "\t";
		#endregion
		#region события
		// прогресс вывода
		public event ProgressEventHandler Progress;
		// остановка вывода пользователем
		public event AbortedEventHandler Aborted;
		// начало вывода
		public event ExportingEventHandler Exporting;
		// окончание вывода
		public event ExportedEventHandler Exported;
		// ошибка при выводе
		public event FailedEventHandler Failed;
		// изменение директории экспорта
		public event TargetChangedEventHandler TargetChanged;
		// изменение типа выводимых данных
		public event ModeChangedEventHandler ModeChanged;
		#endregion
		#region свойства
		#region принадлежащие данному экземпляру
		// выводимая форма
		private IDialog exportForm = null;
		// выводится в цикле
		private bool messagelock = false;
		// блокирует вывод
		public bool MessageLock 
		{
		    get 
			{  
				return messagelock; 
			} 
		}
		// текущий режим
		private WizardExport.ExportMode _mode = WizardExport.ExportMode.Undefined;
		// текущая директория
		private string _target = string.Empty;
		// текущий поток
		private Thread _export = null;
		public Thread ExportThread
		{
		    get 
			{  
				return _export; 
			} 
		}
		// текущий прогресс
		private int progressValue = 0;
		// объект синхронизации
		private Mutex mutex = null;
		public Mutex Mutex
		{
		    get 
			{  
				return mutex; 
			} 
		}
		#endregion
		#region управляемые извне
		// режим вывода
		public WizardExport.ExportMode Mode 
		{
		    set 
			{ 
				_mode = (WizardExport.ExportMode) value; 
				OnModeChanged(_mode); 
			}
		    get 
			{  
				return _mode; 
			} 
		}
		// директория экспорта
		public string Target 
		{
		    set 
			{ 
				_target = value; OnTargetChanged(_target); 
			}
		    get 
			{  
				return _target; 
			} 
		}
		#endregion
		#endregion
		// констуктор по умолчанию
		public WizardExportManager()
		{
			Clean();
		}

		// сброс состояния
		private void Clean()
		{
			exportForm = null;
			messagelock = false;
			_mode = WizardExport.ExportMode.Undefined;
			_target = string.Empty;
			_export = null;
			progressValue = 0;
			mutex = null;
		}

		// запуск процесса вывода
		public void Proceed()
		{
			// Set before the worker starts and cleared by OnExported or the abort path, so callers
			// can watch MessageLock while the thread runs.
			messagelock = true;
			// запускаем экспорт
			_export = new Thread(new ThreadStart(Export));
			_export.Priority = ThreadPriority.BelowNormal;
			_export.Start();
		}

		// прервать процесс сохранения
		public void Abort()
		{
			_export.Abort();
		}

		// вывод диалога экспорта
		public void ShowDialog()
		{
			// Clears the mode, target and mutex left by the previous run before the new dialog
			// sets them again.
			Clean();
			exportForm = Manager.GUIFactory.CreateExportForm();
			exportForm.ShowDialog();
		}

		// остановка вывода
		protected virtual void OnAborted()
		{
			if ( Aborted != null )
				Aborted();
		}

		// продвижение процесса вывода
		protected virtual void OnProgress()
		{
			if ( Progress != null )
				Progress(progressValue++);			
		}

		// начало вывода
		protected virtual void OnExporting(int maxValue)
		{
			if ( Exporting != null )
				Exporting(maxValue);
		}

		// окончание вывода
		public virtual void OnExported()
		{
			if ( Exported != null )
				Exported();
			messagelock = false;
		}

		// возникновение ошибок
		public virtual void OnFailed(bool result, string text)
		{
			if ( Failed != null )
				Failed(result, text);
		}

		// выбрана новая директория экспорта
		protected virtual void OnTargetChanged(string Target)
		{
			if ( TargetChanged != null )
				TargetChanged(Target);
		}

		// выбран новый режим вывода
		protected virtual void OnModeChanged(WizardExport.ExportMode Mode)
		{
			if ( ModeChanged != null )
				ModeChanged(Mode);
		}

		// процесс экспорта данных
		private void Export()
		{
		    mutex = new Mutex();
		    
		    // The maximum is counted from every top-level node of Common.Data.Root, whatever the
		    // mode. The counter is reset after Exporting is raised, so the first Progress call
		    // reports 0.
		    OnExporting(GetItemsCount());
		    progressValue = 0;
		    
		    try
			{
			    // Mode Selected exports only the selected part of the tree. Any other mode,
			    // including Undefined, exports the whole tree.
			    ExportNode(Common.Model.GetStorageRootNode(_mode == WizardExport.ExportMode.Selected), _target);
			} 
			// Пользователем запрошено прерывание процесса
			catch (ThreadAbortException) 
			{
				// ResetAbort stops the runtime from rethrowing the abort at the end of this catch,
				// so OnAborted runs and the thread ends normally.
				Thread.ResetAbort();
				OnAborted();
				messagelock = false; 
				return;
			}
			// Произошла неизклоняемая ситуация
			catch (Exception ex)
			{
				OnFailed(false, ex.Message);
				return;
			}
			OnExported();
		}
		
		// экспорт одной записи для хранения
		private void ExportDataEntity(DataEntity dataEntity, string path)
		{
			if (dataEntity is Value)
				ExportValue(dataEntity as Value, path);
				
			if (dataEntity is GridValue)
			{
				GridValue grid = dataEntity as GridValue;
				
				// A table holding exactly one binary cell is written as the raw file itself rather
				// than as a one-cell table.
				if ((grid.Columns.Count == 1) && (grid.Rows.Count == 1) && (Common.Model.IsBinaryType(grid.Rows[0].Values[0].Type)))
					ExportValue(grid.Rows[0].Values[0], path);
				else
					ExportGrid(grid, path);
			}
		}

		// экспорт узла, содержащего документацию в формате csv
		private void ExportGrid(GridValue grid, string path)
		{
			// получаем имя файла
			string fileName = Common.Model.CreateUniqueFileName(grid.Node, path) + gridext;
			// сохраняем в файл
			ExportGrid(grid, path, fileName);
		}

		// экспорт узла, содержащего двоичные данные
		private void ExportValue(Value val, string path)
		{
			// получаем имя файла
			string fileName = Common.Model.CreateUniqueFileName(val.Node, path);
			// сохраняем в файл
			ExportValue(val.ByteData, path, fileName);
		}

		// экспорт узла
		private void ExportNode(Node node, string path)
		{
			// перебираем все под-узлы
			foreach (Node cnode in node.Nodes) 
           	{
			    OnProgress();
           		// получаем имя созданной под-директории
				string dirName = Common.Model.CreateUniqueDirName(cnode, path);

			   	// получаем координаты сохранения
				string subpath = path + System.IO.Path.DirectorySeparatorChar + dirName;
				
				// Only these container node types and nodes with children become subdirectories and
				// are walked recursively. Every other node writes its data entity into the parent path.
				if (cnode.NodeType == NodeTypeEnum.NT_UNDEFINED 
					|| cnode.NodeType == NodeTypeEnum.NT_FILE_INFO 
					|| cnode.NodeType == NodeTypeEnum.NT_APP_INFO 
					|| cnode.NodeType == NodeTypeEnum.NT_DEVICE_INFO
					|| cnode.Nodes.Count > 0)
				{
					// создаем её в файловой системе
					DirectoryInfo subDir = new DirectoryInfo(subpath);
					subDir.Create();
					// запускаем экспорт
					ExportNode(cnode, subpath);
				}
				else if (cnode.DataEntity != null)
				{
				    // The mutex is held for each entity write, so another thread waiting on the
				    // Mutex property sees whole files only.
				    mutex.WaitOne();
				    // The parent path is passed, not subpath. The directory name computed above is
				    // used only for container nodes.
				    ExportDataEntity(cnode.DataEntity, path);
				    mutex.ReleaseMutex();
				}
           	}
		}

		// подсчитывает количество элементов для сохранения рекурсивно
		private int GetItemsCount()
		{
			int count = 0;
			
			foreach (Node node in Common.Data.Root.Nodes)
				count += node.SubItemsCount;
			
				
			return count;
		}

		#region статические функции
		
		// экспорт документированного блока данных
		public static void ExportGrid(GridValue grid, string path, string filename)
		{
			// создаем файл
			TextWriter tw = new StreamWriter(path + System.IO.Path.DirectorySeparatorChar + filename, false, System.Text.Encoding.Unicode);

			// With no columns the file is still created, but it stays empty.
			if (grid.Columns.Count < 1)
			{
				tw.Close();
				return;
			}
 
			// выводим заголовок
			for (int i=0; i < grid.Columns.Count - 1; i++)
				tw.Write("\"" + grid.Columns[i].Title + "\"" + gridseparator);
			tw.WriteLine("\"" + grid.Columns[grid.Columns.Count - 1].Title + "\"");

			// выводим данные
			foreach (Row row in grid.Rows)
			{
				// Every cell is quoted and separated by a tab, with no separator after the last
				// cell. A binary cell also writes its own file beside the table.
				for (int j=0; j < row.Values.Count - 1; j++)
				{
					CheckAndSaveValue(row.Values[j], path);
					tw.Write("\"" + row.Values[j].ToString() + "\"" + gridseparator);
				}
				
				CheckAndSaveValue(row.Values[row.Values.Count - 1], path);
				tw.WriteLine("\"" + row.Values[row.Values.Count - 1].ToString() + "\"");
			}
			
			tw.Close();
		}

		private static void CheckAndSaveValue(Value val, string path)
		{
			if (Common.Model.IsBinaryType(val.Type))
				ExportValue(val.ByteData, path, System.IO.Path.GetFileName(val.ToString()));
		}

		// повторный вариант функции экспорта
	    public static void ExportValue(byte[] data, string path, string fileName)
		{
			// The file is written under path, not beside the running program.
			string fullName = CombineInside(path, fileName);
			// создает новый файл или переопределяет существующий
			System.IO.FileStream fs = new System.IO.FileStream(fullName, FileMode.Create, FileAccess.Write);
			fs.Write(data, 0, data.Length);
			fs.Close();			
			
			// создаем базу данных контрольных сумм
			Hashes hashes = DeviceFormat_1.getHashes(fullName);
			
			// The checksum file is named after the full file name. For example, a.bin gets
			// a.bin.hash. An existing file of that name is overwritten.
			fs = new System.IO.FileStream(fullName + hashext, FileMode.Create, FileAccess.Write);
			System.Xml.Serialization.XmlSerializer xmlSerial = new System.Xml.Serialization.XmlSerializer(typeof(Hashes));
			xmlSerial.Serialize(fs, hashes);
			fs.Close();
		}

		// полный путь к файлу внутри директории экспорта
		private static string CombineInside(string path, string fileName)
		{
			string baseDir = System.IO.Path.GetFullPath(path + System.IO.Path.DirectorySeparatorChar);
			string fullName = System.IO.Path.GetFullPath(path + System.IO.Path.DirectorySeparatorChar + fileName);
			// Rejects names that resolve outside path or to path itself. For example, with path
			// C:\out and name ..\x the result is C:\x, which does not start with C:\out\. An empty
			// name resolves to C:\out\ itself. Both cases throw IOException.
			if (!fullName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || fullName.Length == baseDir.Length)
				throw new IOException("Invalid file name: " + fileName);
			return fullName;
		}
		#endregion
	}
}

using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Runtime.CompilerServices;

using GALRALIX.GUI.Interfaces;

using GALRALIX.AcquisitionResult;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX
{
	/// <summary>
	/// Класс WizardReportManager реализует алгоритм для 
	/// управления генератором отчетов
	/// </summary>
	public class WizardReportManager
	{
		/// <summary>
		/// Статическое рассширение для файла с XSLT схемой для преоразований
		/// </summary>
		private const string SchemeExt = ".xslt";
		/// <summary>
		/// Статическое рассширение для файла с описанием XSLT схемы
		/// </summary>
		private const string DescriptionExt = ".dio";
	
		#region конструкторы и деструкторы
		/// <summary> Конструктор по умолчанию </summary>
		public WizardReportManager()
		{
			IncludeCaseInfo = true;
		}
		#endregion
		#region прототипы
		/// <summary> Описывает процесс выполнения </summary>
		public delegate void ReportingEventHandler();
		/// <summary> Описывает завершение выполнения</summary>
		public delegate void ReportedEventHandler();
		/// <summary> Описывает остановку работы выполняемого процесса </summary>
		public delegate void AbortedEventHandler();
		/// <summary> Описывает процесс ошибки </summary>
		public delegate void FailedEventHandler(bool result, string text);
		/// <summary> Описывает процесс открытия XSLT треформации  </summary>
		public delegate void OpeningEventHandler(string Name, Scheme[] Schemes);
		/// <summary> Описывает процесс открытия XSLT треформации  </summary>
		public delegate void OpenedEventHandler();
		/// <summary> Описывает процесс закрытия XSLT треформации  </summary>
		public delegate void ClosedEventHandler();
		/// <summary> Описывает смену целевого каталога для выполнения преобразований </summary>
		public delegate void TargetChangedEventHandler(string Target);
		/// <summary> Описывает смену режима работы с данными </summary>
		public delegate void ModeChangedEventHandler(WizardReport.ReportMode Mode);
		/// <summary> Описывает смену выбранно группы схем преобразований</summary>
		public delegate void SelTypeChangedEventHandler(string Type);
		/// <summary> Описывает смену схемы преобразований </summary>
		public delegate void SelSchemeChangedEventHandler(Scheme Scheme);
		#endregion
		#region переменные
		/// <summary> Форма для отображения интерфейса c изменяемыми графическими компонентами </summary>
		private IDialog reportForm;
		/// <summary> Коллекция схем </summary>
		private SchemesMap _collection = new SchemesMap();
		/// <summary> Выбранный тип схем </summary>
		private string _type = null;
		/// <summary> Выбранная схема </summary>
		private Scheme _scheme = null;
		/// <summary> Режим, в котором будет происходить генерация отчета </summary>
		private WizardReport.ReportMode _mode = WizardReport.ReportMode.Undefined;
		/// <summary> Целевой каталог, в котором храниться получаемые отчеты </summary>
		private string _target = "";
		/// <summary> Поток генерации отчета </summary>
		private Thread _report = null;
		/// <summary> Состояние проделанных изменений в обрабатываемых данных до генерации отчета </summary>
		private bool wasdirty = false;
		/// <summary> Сообщает о блокирующей работе генератора отчетов </summary>
		private bool messagelock = false;
		/// <summary> Одноименное настройка </summary>
		private bool includeCaseInfo = true;
		#endregion
		#region свойства
		/// <summary> Получение значения переменной messagelock </summary>
	    public bool MessageLock { get { return messagelock; } }
	    /// <summary> Получение выполнения </summary>
		public Thread ReportThread{ get { return _report; } }
		/// <summary> Получение значения переменной _type </summary>
		public string SelectedType { get{ return _type; } }
		/// <summary> Получение или установка значения переменной _scheme </summary>
		public Scheme SelectedScheme 
		{
			get{ return _scheme; } 
			set
			{ 
				_scheme = value;
				// The type is cleared and then set to the first group whose collection holds the
				// scheme. It stays null for a null scheme or one found in no group. The type event
				// fires before the scheme event.
				_type = null;	
				if (value != null)
				{
					string[] keys = _collection.Keys;
					foreach (string key in keys)
					{
						FilesCollection col = _collection[key];
						if (col.Contains(value))
						{
							_type = key;
							break;
						}
					}
				}
				OnSelectedTypeChanged(_type);				
				OnSelectedSchemeChanged(value);				
			}
		}
		/// <summary> Получение или установка значения переменной _mode </summary>
		public WizardReport.ReportMode Mode 
		{ 
		    set 
			{ 
				_mode = (WizardReport.ReportMode) value; 
				OnModeChanged(_mode); 
			}
		    get 
			{  
				return _mode; 
			} 
		}
		/// <summary> Получение или установка значения переменной _target </summary>
		public string Target
		{
			get{ return _target; }
			set
			{ 
				_target = value;
				OnTargetChanged(_target); 
			}
		}
		/// <summary> Получение или установка значения переменной includeCaseInfo </summary>
		public bool IncludeCaseInfo
		{
			get {return includeCaseInfo;}
			set {includeCaseInfo = value;}
		}
		#endregion
		#region методы

		#region старые
		// добавляет информацию о модификациях в файлах, которые проихошли 
		// при последней записи лога
		private void AddToDevideAcqInfo()
		{	// перебираем все области
		    foreach (Node node in Common.Data.Root.Nodes)
            {
                // Only top-level nodes that have this internal property get a messages node.
                Value val = Common.Data.GetProperty("[internal]AcqResult", node);
                if (val != null)
                {
                    Node n = new Node();
                    AcqInfo info = new AcqInfo("Result of the acquisition");
                    MessageCollection msgs = (MessageCollection)Common.AcquisitionManager.DeserializeObject((string)val.Data);
              
                    // перебираем все модификаци
                    foreach (Message m in msgs)
                    {
                        AcqInfo acqInfo = FillGridValue(m);
                        info.Nodes.Add(acqInfo);
                    }
                    // если были модификации, то добавляем узел
                    if (msgs.Count > 0)
                    {
                        n.DataEntity = info;
                        node.Add(n);
                    }
                }
            }
		}
		
		
		// удаляет информацию о модификациях
		private void RemoveAcqInfo()
		{
			foreach (Node node in Common.Data.Root.Nodes)
            {
                Value val = Common.Data.GetProperty("[internal]AcqResult", node);
                if (val != null)
                {
                	// Only the first AcqInfo child found is removed, so each call of
                	// AddToDevideAcqInfo should be paired with one call here.
                	Node del = GetNodeAcqInfo(node);
					if (del != null)	
						node.Remove(del);
                }
            }
		}
		
		private Node GetNodeAcqInfo(Node parent)
		{
			foreach (Node child in parent.Nodes)
			{
				AcqInfo info = child.DataEntity as AcqInfo;
				if (info != null) 
					return child;
			}
			return null;
		}
		
		// заполняет таблицу данными об аквизиции образа
		private AcqInfo FillGridValue(Message message)
		{
			AcqInfo info = new AcqInfo();
			// грид вью который возвращается из процедуры
			GridValue grid = new GridValue();
			Column nameColumn = grid.AddColumn("Name"); // имя
			Column valueColumn = grid.AddColumn("Value"); // Value

			Row row = grid.AddRow();
			grid.AddValue(nameColumn, row, "Message");
			grid.AddValue(valueColumn, row, message.Caption);

			row = grid.AddRow();
	    	grid.AddValue(nameColumn, row, "Description");
			grid.AddValue(valueColumn, row, message.Text);

			info.GridValue = grid;
			return info;
		}
		#endregion

		/// <summary> Считывает схему из файла </summary>
		/// <param name="f">Указатель на считанный из файла файл</param>
		/// <returns>Считанная схема, в случае ошибки, null</returns>
		protected Scheme ReadScheme(FileInfo f)
		{ // схема по умолчанию
			string Name = f.Name;
			string Description = "";
			// название файла описания
			string a = Path.ChangeExtension(f.FullName, "dio");
			// если такой файл найден
			if (File.Exists(a)) 
			{
				// открываем файл
				FileStream fs = new FileStream(a, FileMode.Open, FileAccess.Read);
				// создаем XML документ
				XmlDocument doc = new XmlDocument();
				// With no resolver, external DTDs and entities in the description file are not
				// fetched.
				doc.XmlResolver = null;
				doc.Load(fs);
				fs.Close();
				// получаем информациб о схеме
				XmlNodeList nodes = doc.GetElementsByTagName( "dio" );
				
				if (nodes.Count > 0)
				{ // если в XML есть описание схемы
					XmlNode nd = nodes.Item(0);
					XmlAttribute nmattr = nd.Attributes["name"];
					if (nmattr != null)
						Name = nmattr.Value;
					// The name attribute replaces the file name as the display name. The element's
					// inner text becomes the description.
					Description = nd.InnerText;
				}
				// возвращаем схему
				return new Scheme(Name, Description, f);
			}
			return null;
		}

		/// <summary> Открывает конкретную директорию с схемами преобразований и считывает их в коллекцию </summary>
		/// <param name="Directory">Указатель на путь к директории, содержащей схемы</param>
		public void Open(string Directory)
		{
			// Close clears the selection and every group before reading, so a reopen never mixes
			// old and new groups.
			Close();			
			try 
			{
				DirectoryInfo dir = new DirectoryInfo(Directory);				
				if (dir.Exists)
				{
					// получаем директории с схемами
					DirectoryInfo[] col = dir.GetDirectories();
					foreach (DirectoryInfo d in col)
					{	// получаем все файлы с схемами
						FileInfo[] files = d.GetFiles("*" + SchemeExt);
						// The array is sized to all .xslt files. Templates that fail to read leave
						// null slots at the end, which are cut off before the collection and
						// Opening get the array.
						Scheme[] schemes = new Scheme[files.Length];
						int Count = 0;
						// попытка считать схему в объект класса и добавление её в массив
						foreach (FileInfo f in files)
						{
							Scheme s = ReadScheme(f);
							if (s != null)
								schemes[Count++] = s;
						}
						// добавление получиншогося массива схем в коллекцию
						if (Count > 0)
						{
							Array.Resize(ref schemes, Count);
							// Groups are keyed by subdirectory name. Only subdirectories directly
							// under the given directory are read.
							_collection[d.Name] = new FilesCollection(schemes);
							OnOpening(d.Name, schemes);
						}
					}
				}
				OnOpened();
			}
			catch (Exception ex) 
			{
				throw ex;
			}
		}
		
		/// <summary> Запуск генератора отчетов </summary>
		public void Proceed()
		{
			messagelock = true;
			// изменены ли данные										
			wasdirty = Common.Model.IsDirty;
			// запускаем экспорт
			_report = new Thread(new ThreadStart(Report));
			_report.Priority = ThreadPriority.BelowNormal;
			_report.Start();			
		}

		/// <summary> Прерывает работу процесса генерации отчетов </summary>
		public void Abort()
		{
			_report.Abort();
		}

		/// <summary> Закрытие схемы преобразований </summary>
		public void Close()
		{
			// Raises the type and scheme change events with null before the groups are cleared.
			SelectedScheme = null;
			_collection.Clear();
			OnClosed();
		}

		/// <summary> Действия, после прерывания процесса </summary>
		protected virtual void OnAborted()
		{
			if ( Aborted != null )
				Aborted();
			messagelock = false;  
			if (!wasdirty) 
    			Common.Model.IsDirty = false;
		}
		/// <summary> Действия начала в процессе генерации </summary>
		protected virtual void OnReporting()
		{
			if ( Reporting != null )
				Reporting();
		}

		/// <summary> Действия, после завершения работы генератора </summary>
		public virtual void OnReported()
		{
			if ( Reported != null )
				Reported();
			messagelock = false;  
			if (!wasdirty) 
				Common.Model.IsDirty = false;
		}

		/// <summary> Действия после ошибок при вызове </summary>
		public virtual void OnFailed(bool result, string text)
		{
			if ( Failed != null )
				Failed(result, text);
			messagelock = false;
			if (!wasdirty)
				Common.Model.IsDirty = false;
		}
       
		/// <summary> Действия после открытия схемы преобразования </summary>
		protected virtual void OnOpening(string Name, Scheme[] Schemes)
		{
			if ( Opening != null )
				Opening(Name, Schemes);
		}
		/// <summary> Действия после открытия </summary>
		protected virtual void OnOpened()
		{
			if ( Opened != null )
				Opened();
		}
		/// <summary> Действия после закрытия схемы преобразования </summary>
		protected virtual void OnClosed()
		{
			if ( Closed != null )
				Closed();
		}
		/// <summary> Действия после изменения целевого каталога </summary>
		protected virtual void OnTargetChanged(string Target)
		{
			if ( TargetChanged != null )
				TargetChanged(Target);
		}
		/// <summary> Действия после измененния выбранного типа схем </summary>
		protected virtual void OnSelectedTypeChanged(string Type)
		{
			if ( SelectedTypeChanged != null )
				SelectedTypeChanged(Type);
		}
		/// <summary> Действия после измененния выбранной схемы преобразований </summary>
		protected virtual void OnSelectedSchemeChanged(Scheme Scheme)
		{
			if ( SelectedSchemeChanged != null )
				SelectedSchemeChanged(Scheme);
		}
        /// <summary> Действия после изменения режима работы с данными </summary>
		protected virtual void OnModeChanged(WizardReport.ReportMode Mode)
		{
			if ( ModeChanged != null )
				ModeChanged(Mode);
		}

		/// <summary> Процесс генерации отчетов </summary>
		private void Report()
		{
		    OnReporting();
    		try 
    		{
    		    // ReportTo writes into the current directory; Mono's save dialog does not make it the target's.
    		    Directory.SetCurrentDirectory(Path.GetDirectoryName(_target));
                // Message nodes are added to the tree only for the time ReportTo runs, and then
                // taken out again.
                AddToDevideAcqInfo();
    		    // Needs a selected scheme. Mode Selected limits the report to the selected data.
    		    Common.Model.ReportTo(_target, _scheme.File.FullName, false, _mode == WizardReport.ReportMode.Selected, _type, Common.ResourceManager.GetString("Application.Name.Full"), IncludeCaseInfo, true);
    		    RemoveAcqInfo();
    		}
    		catch (System.Threading.ThreadAbortException)
    		{
    			System.Threading.Thread.ResetAbort();
				OnAborted();
				return;
    		} 
    		catch (Exception e)
    		{
    			OnFailed(false, e.Message);
    			return;
    		}
			OnReported();
		}
		#endregion
		#region события о прерывании работы выполняемого процесса
		/// <summary> Событие выполнения процесса </summary>
		public event ReportingEventHandler Reporting;
		/// <summary> Событие завершения </summary>
		public event ReportedEventHandler Reported;
		/// <summary> Событие остановки работы выполняемого процесса </summary>
		public event AbortedEventHandler Aborted;
		/// <summary> Событие ошибки в процесе </summary>
		public event FailedEventHandler Failed;
		/// <summary> Событие открытия XSLT треформации  </summary>
		public event OpeningEventHandler Opening;
		/// <summary> Событие открытия XSLT треформации  </summary>
		public event OpenedEventHandler Opened;
		/// <summary> Событие закрытия XSLT треформации  </summary>
		public event ClosedEventHandler Closed;
		/// <summary> Событие смены целевого каталога для выполнения преобразований </summary>
		public event TargetChangedEventHandler TargetChanged;
		/// <summary> Событие смены режима работы с данными </summary>
		public event ModeChangedEventHandler ModeChanged;
		/// <summary> Событие смены выбранно группы схем преобразований</summary>
		public event SelTypeChangedEventHandler SelectedTypeChanged;
		/// <summary> Событие смены схемы преобразований </summary>
		public event SelSchemeChangedEventHandler SelectedSchemeChanged;
		#endregion
		
		/// <summary> Выводит на экран GUI для работы генератора отчетов </summary>
		public void ShowDialog()
		{
			reportForm = Manager.GUIFactory.CreateReportForm();
			reportForm.ShowDialog();
		}
	} 

	/// <summary> Представляет коллекцию файлов преобразований </summary>
	internal class SchemesMap : System.Collections.DictionaryBase
		{
			/// <summary> Конструктор по умолчанию </summary>
			internal SchemesMap()
			{
			}
			/// <summary> Передает или получает файл схемы по указанному ключу </summary>	
			internal FilesCollection this[string Type]
			{
				get
				{
					// A missing key returns null instead of throwing.
					if (Dictionary.Contains(Type))
						return Dictionary[Type] as FilesCollection;
					return null;
				}
				set
				{
					Dictionary[Type] = value;
				}
			}
			/// <summary> Передает массив ключей в коллекции </summary>
			internal string[] Keys
			{
				get
				{
					// The keys are copied into an array, so callers may change the map while
					// looping over the result.
					string[] list = new string[Dictionary.Keys.Count];
					int Count = 0;
					foreach (object o in Dictionary.Keys)					
						list[Count++] = o as string;
					return list;
				}
			}
			/// <summary> Определяет, содержит ли коллекция указанный ключ </summary>			
			internal bool Contains(string Type)
			{
				return Dictionary.Contains(Type);
			}			
		}

	/// <summary> Представляет коллекцию файлов схем </summary>	
	internal class FilesCollection: System.Collections.CollectionBase
		{
			#region конструкторы и дестуркторы
			/// <summary> Конструктор по умолчанию </summary>
			internal FilesCollection()
			{
			}

			/// <summary> Конструктор создания коллекции из массива схем </summary>
			/// <param name="values">Массив со схемами</param>
			internal FilesCollection(System.Collections.IEnumerable values)
			{
				foreach (object oj in values)
					List.Add(oj);
			}			
			#endregion			
			/// <summary> Передача или получение значения в переменную File </summary>
			/// <param name="Index">Индекс требуемой схемы</param>
			/// <returns>Схема с указанным индексов</returns>
			internal Scheme this[int Index]
			{
				get
				{
					return List[Index] as Scheme;
				}
			}
			/// <summary> Копирует схему по указанному индексу </summary>
			/// <param name="files">Файлы, куда будет скопирована схема</param>
			/// <param name="Index">Индекса</param>
			internal void CopyTo(Scheme[] files, int Index)
			{
				List.CopyTo(files, Index);
			}

			/// <summary> Провеяет наличие схемы в коллекции </summary>
			/// <param name="file">Проверяемая схема</param>
			/// <returns>true, в случае найденной схемы, false - в случае отсутствия схемы</returns>
			internal bool Contains(Scheme file)
			{
				return List.Contains(file);
			}
		}

	/// <summary> Класс представляет Xml схему для преоразования </summary>
	public class Scheme
	{
		#region переменные
		/// <summary> Имя схемы </summary>
		private string _name = "";
		/// <summary> Описание схемы </summary>
		private string _description = "";
		/// <summary> Файл схемы </summary>
		private FileInfo _file = null;
		#endregion
		#region свойства
		/// <summary> Передает значение из переменной _name </summary>
		public string Name
		{
			get{ return _name; }
		}
		/// <summary> Передает значение из переменной _description </summary>
		public string Description
		{
			get{ return _description; }
		}
		/// <summary> Передает значение из переменной _file </summary>
		public FileInfo File
		{
			get{ return _file; }
		}
		#endregion
		#region методы
		/// <summary> Конструктор по умолчанию </summary>
		public Scheme(string name, string descr, FileInfo file)
		{
			_description = descr;
			_name = name;
			_file = file;
		}
		#endregion
	} 
}

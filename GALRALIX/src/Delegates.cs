namespace GALRALIX
{ 
	#region перечисления
	/// <summary> Перечисление типов открываемых файлов </summary>
	public enum TypeOpenFile : int 
	{
		/// <summary> Новый </summary>
		New,
		/// <summary> Из списка последних открытых </summary>
		Recent
	};
    
    /// <summary> Перечисление типов открываемых представлений </summary>
    public enum TypeData : int 
	{
		/// <summary> Текст </summary>
		Text, 	
		/// <summary> Hex </summary>
		Hex,		
		/// <summary> Грид </summary>
		Grid
	};
    
    /// <summary> Перечисление типов окон </summary>
    public enum Views : int
	{
		/// <summary> Текст </summary>
		Text,
		/// <summary> Hex </summary>
		Hex,
		/// <summary> Грид </summary>
		Grid
	} 
	
	/// <summary> Регион поиска </summary>
	public enum SearchRegion : int
	{
		/// <summary> Вся рабочая область </summary>
		WholeWorkspace,
		/// <summary> Текущее устройство </summary>
		CurrentDevice,
		/// <summary> Текущее представление </summary>
		CurrentFile
	}
	
	/// <summary> Enum отвечающий за создания новой базы данных </summary>
	public enum CreatingDBEnum : int
	{
		/// <summary> Да</summary>
		Yes,
		/// <summary> Нет</summary>
		No,
		/// <summary> Отмена</summary>
		Cancel
	}
	#endregion
	#region прототипы
	/// <summary> Обработка событий view становится видимой/невидимой </summary>
	public delegate void VisibleEventHandler(bool visible);
	/// <summary> Обработка событий открытия файла  </summary>
	public delegate void FileOpenEventHandler(string fileName);
	/// <summary> Обработка событий просмотра  </summary>
	public delegate void ViewFileEventHandler(GALRALIX.DatabaseModel.Database.Node node);
	/// <summary> Обработка событий подтверждения грид-событий  </summary>
	public delegate void GuiEventHandler();
	/// <summary> Обработка событий списка результатов поиска  </summary>
	public delegate void SearchResultEventHandler(long result);
	/// <summary> Обработка событий изменения глобальных настроек программы  </summary>
	public delegate void SettingsChangedEventHandler();
	/// <summary> Обработка события генерации свойств объекта  </summary>
	public delegate void ShowPropertiesHandler(GALRALIX.DatabaseModel.Database.GridValue val);
	/// <summary> Обработка событий выделений сообщений  </summary>
	public delegate void MessageEventHandler(string searchText);
	/// <summary> Обработка событий выделения ссылки в таблице  </summary>
	public delegate void CellLinkClickedEventHandler(TarpanGrid.CellLink cell);
	/// <summary> Обработка смены состояния отмеченности ChekBox node'а в дереве </summary>
	public delegate void RowCheckChangedDelegate(GALRALIX.DatabaseModel.Database.Node node);
	/// <summary> Обработка смены состояния отмеченности ChekBox node'а в дереве </summary>
	public delegate void CheckChangedDelegate(); 	
	/// <summary> Обработка смены состояния ячейки DataGridView </summary>
	public delegate void CellChangedEvent(TarpanGrid.Cell cell);
	/// <summary> Обработка смены состояния ячейки DataGridView </summary>
	public delegate void EditableModeChangedEvent(int index, TarpanGrid.EditableMode mode);
	/// <summary> Обработка смены состояния ячейки DataGridView </summary>
	public delegate void GridCellFocusChangedDelegate(int col, int row);
	/// <summary> Обработка поиска строки </summary>
	public delegate void SearchEventHandler(SearchEventArgs args);
	/// <summary> Обработка поиска строки </summary>
	public delegate void SearchTextEventHandler(SearchTextEventArgs searchTextEventArgs, ref long result);
	#endregion
}

using System;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Тип создания задания
	/// </summary>
	public enum AcquisitionTypes
	{		
		/// <summary>
		/// Acquisition type selects which page code set the wizard uses.
		/// </summary>
		Acquisition,

		QuickAcquisition,

		ContinueAcquire,

		ParseData
	}

	/// <summary>
	/// Список страниц мастера создания нового или продолжения
	/// существующего задания извлечения из мобильного
	/// устройства идентификаторов модели и подключения.
	/// </summary>
	public enum PageCodes
	{		
		/// <summary>
		/// Later members count up from 32784, so WizardType is 32785 and AcqResult is 32801.
		/// </summary>
		Welcome = 32784,
		WizardType,
		AutodetectProgress,
		Autoname,
		Manufacturer,
		Models,
		Connections,
		Entities,
		Summary,
		Progress,
		WaitProgress,
		Password,
		Finish,
		Failed,
		Pin,
		Puk,
		Help,
		AcqResult
	}

	/// <summary>
	/// Список страниц мастера продолжения задания
	/// извлечения из мобильного устройства.
	/// </summary>
	public enum ContinueAcquirePageCodes
	{
		/// <summary>
		/// Also starts at 32784, so values overlap PageCodes; never compare codes across enums.
		/// </summary>
		Welcome = 32784,
		Devices,
		SpecifySelection,
		Connections,
		Summary,
		Progress,
		WaitProgress,
		Password,
		Finish,
		Failed,
		Pin,
		Puk,
		Help,
		AcqResult
	}

	/// <summary>
	/// Список страниц мастера разбора существующего задания.
	/// </summary>
	public enum ParseDataPageCodes
	{
		/// <summary>
		/// ParseData wizard skips connection and password pages; Failed is 32790.
		/// </summary>
		Welcome = 32784,
		Devices,
		SpecifySelection,
		Progress,
		WaitProgress,
		Finish,
		Failed
	}
}

namespace GALRALIX.GUI.Common
{
	/// <summary>
	/// Описывает возможные значения, возвращаемые диалоговой формой.
	/// </summary>
	public enum DialogResult
	{
		/// <summary>
		/// OK is zero, so a default DialogResult reads as OK, not Cancel.
		/// </summary>
		OK,
		Cancel,
		Yes,
		No
	}

	/// <summary>
	/// Описывает возможные значения кнопок, которые отображаются
	/// на сообщении окна DS.GUI.Common.MessageBox.
	/// </summary>
	public enum MessageBoxButtons
	{
		/// <summary>
		/// Button order fixes how the default-button choices Button1 to Button3 line up.
		/// </summary>
		YesNoCancel,
		YesNo,
		OK
	}

	/// <summary>
	/// Описывает кнопку по умолчанию сообщения окна.
	/// </summary>
	public enum MessageBoxDefaultButton
	{
		/// <summary>
		/// Button1 to Button3 index the buttons left to right as listed in MessageBoxButtons.
		/// </summary>
		Button1,
		Button2,
		Button3
	}

	/// <summary>
	/// Описывает иконки, отображаемые на сообщении окна 
	/// DS.GUI.MessagBox.
	/// </summary>
	public enum MessageBoxIcon
	{
		/// <summary>
		/// Error is zero and is the default icon of an unset value.
		/// </summary>
		Error,
		Warning,
		Information,
		Question
	}

	/// <summary>
	/// Определяет режим открытия главной формы приложения:
	/// создание нового задания или открытие существующего.
	/// </summary>
	public enum StartFormSelection
	{
		/// <summary>
		/// Создание нового задания.
		/// </summary>
		New,

		/// <summary>
		/// Открытие существующего задания.
		/// </summary>
		Open
	}
}

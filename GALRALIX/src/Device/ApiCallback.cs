using GALRALIX.Device;

namespace GALRALIX.Device
{
	/// <summary>
	/// Managed counterpart of the native handler, which receives the container itself rather than
	/// its marshalled form.
	/// </summary>
	internal delegate void ApiManagedEventHandler(object sender, Container container);

	/// <summary>
	/// Объект, который будет хранить "недометоды" (С++ to C#) обработчиков 
	/// событий и типа передачи данных, например: Container.Marshal или Container.
	/// </summary>
	internal struct ApiCallback
	{
		/// <summary>
		/// Native-side signature takes the marshalled container by reference.
		/// </summary>
		internal delegate void ApiNativeEventHandler(ref Container.Marshal container);

		internal ApiNativeEventHandler handler;
	}
}

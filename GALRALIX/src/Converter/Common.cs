/*
 * Holds one shared ConverterManager that stays null until Init builds it for a service; each later
 * Init call replaces the previous instance without disposing it.
 */
using System;

namespace GALRALIX.Converter
{
    public class Common
    {        
		#region Common data
		static Common()
		{
			converterManager = null;
		}

		private static ConverterManager converterManager;
		
		public static ConverterManager ConverterManager
		{
			get
			{
				return converterManager;
			}
		}

		#endregion

		#region Common Function

		public static void Init(ServiceEnum service)
		{
			converterManager = new ConverterManager(service);
		}

		#endregion

		#region Constructor

		public Common()
		{
		}

		#endregion
    }
}

/*
 * Two exception types with only parameterless constructors, so neither carries a custom message.
 */
using System;

namespace GALRALIX.GUI.Exceptions
{
	public class WrongTypeException : System.Exception
	{
		public WrongTypeException()
			: base()
		{
		}
	}

	public class TranslateException : System.Exception
	{
		public TranslateException()
			: base()
		{
		}
	}
}

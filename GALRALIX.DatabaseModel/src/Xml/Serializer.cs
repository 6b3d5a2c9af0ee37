using System;
using System.Xml.Serialization;

namespace GALRALIX.DatabaseModel.Xml
{
	/// <summary>
	/// The XML serializer of the program's settings files.
	/// </summary>
	public class Serializer : XmlSerializer
	{
		public Serializer(Type type) : base(type)
		{
		}
	}
}

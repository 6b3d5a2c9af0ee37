/*
 * Base class for the serializable model entities. Each entity takes an id from Data.EntityCounter
 * when it is constructed and keeps a parent link that is excluded from XML. Comparison and
 * equality use the ToString text, and the hash uses the type and id. The XmlInclude list lets
 * XmlSerializer write and read the listed derived types wherever a DataEntity is declared.
 */
using System;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// Summary description for DataEntity.
	/// </summary>
	[System.Xml.Serialization.XmlInclude(typeof(Attachment))]
	[System.Xml.Serialization.XmlInclude(typeof(Collections.AttachmentContainer))]
	[System.Xml.Serialization.XmlInclude(typeof(Value))]
	[System.Xml.Serialization.XmlInclude(typeof(GridValue))]
	[System.Xml.Serialization.XmlInclude(typeof(Bookmark))]
	[System.Xml.Serialization.XmlInclude(typeof(AcqInfo))]
	[System.Xml.Serialization.XmlInclude(typeof(CaseInfo))]
	public class DataEntity : IComparable, ICloneable
	{
		#region location
		
		/// <summary>
		///	Enitity's id
		/// </summary>
		public int id=0;

		/// <summary>
		///	Enitity's parent
		/// </summary>
		[ System.Xml.Serialization.XmlIgnore() ]
		public DataEntity parent=null;
		#endregion

		#region constructors
		/// <summary>
		///	Default constructor
		/// </summary>
		public DataEntity()
		{
			// Every new instance takes its id from Data.EntityCounter, including the instance that
			// Clone creates.
			id = Data.EntityCounter;
		}
		#endregion

		#region CompareTo

		/// <summary>
		///	IComparable imlementation
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			// Orders entities by their ToString text; a null obj throws.
			return ToString().CompareTo(obj.ToString());
		}
		#endregion

		/// <summary>
		///	Copy data from this object to the another destination objectres
		/// </summary>
		protected void CopyTo(ref DataEntity entity)
		{
			entity.id = id;
			entity.parent = parent;
		}

		/// <summary>
		/// Two objects count as equal when their ToString texts match, even if their types differ.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			return ToString().Equals(obj.ToString());
		}
		/// <summary>
		/// Unlike Equals, this requires the same runtime type, the same id and the same parent
		/// reference.
		/// </summary>
		public bool EqualsValue(object that)
		{
			bool ret;
			if (this == null && that == null)
				ret = true;
			else if(this == null ^ that == null)
				ret = false;
			else if((this.GetType().Equals(that.GetType()))==false)
				ret = false;
			else if((this.id == ((DataEntity)that).id) == false)
				ret=false;
			else if(((this.parent == ((DataEntity)that).parent)==false))
				ret=false;
			else 
				ret=true;
			return ret;
		}
		public override int GetHashCode()
		{
			// Adds the type's hash to id; in the default unchecked context, the int addition wraps
			// on overflow.
			return this.GetType().GetHashCode() + id;
		}
		#region ICloneable Members

		virtual public object Clone()
		{
			// Creates a plain DataEntity, and CopyTo then overwrites its fresh counter id. The
			// parent reference is shared, not cloned.
			DataEntity obj = new DataEntity();
			CopyTo(ref obj);
			return obj;
		}

		#endregion
	}
}

using System.Collections;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	/// Summary description for AttachmentContainer.
	/// </summary>
	public class AttachmentContainer : DataEntity
	{
		#region variables
		/// <summary>
		///	List containing Attachment objects
		/// </summary>
		private ArrayList attachments;

		/// <summary>
		///	Gets and sets contents of inner attachments list
		/// </summary>
		[System.Xml.Serialization.XmlElement("Attachment", typeof(Attachment)) ]
		public ArrayList Attachments 
		{
			get
			{
				return this.attachments;
			}
			set
			{
				this.attachments = value;
			}
		}
		#endregion

		#region constructors

		/// <summary>
		///	Default constructor
		/// </summary>
		public AttachmentContainer()
		{
			this.attachments = new ArrayList();
		}

		/// <summary>
		///	Consturctor taking ArrayList containing attachments as a parameter
		/// </summary>
		public AttachmentContainer(ArrayList attachments)
		{
			// The given list is stored as it is, so later changes to it show through here; a null
			// argument leaves Attachments null.
			this.attachments = attachments;
		}
		#endregion
	}
}

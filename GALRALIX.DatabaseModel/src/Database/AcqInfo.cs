/*
 * A data entity with a title, a grid of values and a child collection of further AcqInfo items
 * exposed as Nodes. The collection is created with each instance, and the title constructor only
 * sets Title.
 */
using System.Windows.Forms;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Collections;
using RennoVia.Controls;
using RennoVia.Controls.Common;
using RennoVia.Controls.Utils;

namespace GALRALIX.DatabaseModel.Database
{
	public class AcqInfo : DataEntity
	{
		#region Properties.
		private string title;

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}

		private GridValue gridValue;

		public GridValue GridValue
		{
			get
			{
				return gridValue;
			}
			set
			{
				gridValue = value;
			}
		}

		public AcqInfoCollection Nodes
		{
			get
			{
				return acqInfos;
			}
			set
			{
				acqInfos = value;
			}
		}

		#endregion
		
		AcqInfoCollection acqInfos = new AcqInfoCollection();
		
		public AcqInfo()
		{
		}

		public AcqInfo(string title)
		{
			this.Title = title;
		}
	}
}

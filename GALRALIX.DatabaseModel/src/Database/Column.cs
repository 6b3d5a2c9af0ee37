/*
 * A grid column holding a title; setting the title through the property raises the model's
 * column-changed notification, and cloning copies the DataEntity part first and then the title.
 */
namespace GALRALIX.DatabaseModel.Database
{
	using System;

	public class Column : DataEntity, ICloneable
	{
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
				Database.Common.Data.OnColumnChanged(this);
			}
		}

		public Node Node
		{
			get
			{
				return (Node)this.parent;
			}
		}


		public Column()
		{
		}

		/// <summary>
		/// Assigns the field directly, so a column built this way raises no column-changed
		/// notification.
		/// </summary>
		internal Column(string title)
		{
			this.title = title;
		}

		public void ColumnChanged(object sender, EventArgs e)
		{
			Column sourceColumn = (Column)sender;
			sourceColumn.EqualsValue(this);
        }

		public override string ToString()
		{
			return Title;
		}
		
		protected void CopyTo(ref Column col)
		{
			col.title = title;
		}

		public override object Clone()
		{
			Column column = new Column();
			DataEntity entity = column;
			base.CopyTo(ref entity);
			CopyTo(ref column);
			return column;
		}
	}
}

/*
 * One grid row: an ordered ValuesCollection whose positions match the owning grid's columns, plus
 * per-row Settings. Each value inserted raises the model's value-created notification, and cloning
 * deep-copies settings and values.
 */
namespace GALRALIX.DatabaseModel.Database
{
	using System;
	using GALRALIX.DatabaseModel.Collections;
	using RennoVia.Controls;
	using System.Xml.Serialization;

	public class Row : DataEntity, ICloneable
	{
		private ValuesCollection values = new ValuesCollection();
		private Settings settings;

		[XmlIgnoreAttribute]
		public Settings Settings
		{
			get
			{
				return settings;
			}
			set
			{
				settings = value;
			}
		}

		/// <summary>
		/// Gets collection of values
		/// </summary>
		public ValuesCollection Values
		{
			get
			{
				return values;
			}
		}

		/// <summary>
		/// Return Value of Row
		/// </summary>
		public Value this[Column column]		
		{
			// Finds the column's position in the parent grid by value equality and returns the
			// value at that position, so the third matching column gives values[2]. Returns null
			// when no column matches; the parent must be a GridValue.
			get
			{
				int index = 0;
				foreach(Column col in ((GridValue)this.parent).Columns)
				{
					if(col.EqualsValue(column))
					{
						return values[index];
					}
					index++;
                }
                return null;
            }
		}

		public Value this[int column]
		{
			get
			{
				return values[column];
			}
		}

		public Row()
		{
			this.settings = new Settings();
			values.Inserted += new RennoVia.Controls.Common.CollectionChange(values_Inserted);
		}

		public void RowChanged(object sender, EventArgs e)
		{
			Row sourceRow = (Row)sender;
			sourceRow.EqualsValue(this);
		}

		public override string ToString()
		{
			return id.ToString();
		}

		public int AddValue(Value newValue)
		{
			return this.Values.Add(newValue);
		}

		public void values_Inserted(int index, object val)
		{
			Database.Common.Data.OnValueCreated((Value)val);
		}

		public void Clear()
		{
			this.Values.Clear();
		}

		protected void CopyTo(ref Row row)
		{
			if(this.settings != null)
			{
                row.settings = (Settings)this.settings.Clone();
			}


			// Values are cloned, so a row holding a Binary, Image or Sound value throws on Clone.
			foreach (Value value in this.values)
			{
                row.values.Add(value.Clone());
			}
		}

		public override object Clone()
		{
			Row row = new Row();
			DataEntity entity = row;
			base.CopyTo(ref entity);
			this.CopyTo(ref row);
			return row;
		}


	}
}

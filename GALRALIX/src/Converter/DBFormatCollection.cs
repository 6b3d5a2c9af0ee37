/*
 * A typed list of IDBFormat built from any sequence; items that are not IDBFormat are skipped
 * while the order of the rest is kept.
 */
using System.Collections;
using GALRALIX.DatabaseModel.Disk;

namespace GALRALIX.Converter
{	
	public class DBFormatCollection : CollectionBase
	{
		public DBFormatCollection(IEnumerable rows) 
        {
			foreach (object row in rows) 
            {
				IDBFormat dsEntity = row as IDBFormat;
				if (dsEntity != null) 
					base.List.Add(dsEntity);
			}			 
		}

		public IDBFormat this[int index] 
		{
			get 
			{
				return base.List[index] as IDBFormat;
			}
		}
	}
}

/*
 * Keeps named byte arrays in a Hashtable and exposes them by name, along with their count and a
 * snapshot of the names.
 */
using System;

namespace GALRALIX.DatabaseModel.Disk
{
	/// <summary>
	/// DBObjects attached to RDS file
	/// </summary>
	public class DBObjects
	{
        private System.Collections.Hashtable _list = new System.Collections.Hashtable();

		public DBObjects()
		{
		}

		public byte[] this[string name]
		{
			get
			{
                // A name that was never set yields null rather than an exception.
                return (byte[])_list[name];
			}
			set
			{
                _list[name] = value;
			}
		}

        public int Count
        {
            get { return _list.Count; }
        }

        public string[] Names
        {
            get 
            { 
                string[] names = new string[ _list.Count ];
                // Names come out in the table's hash order, not in the order they were added.
                _list.Keys.CopyTo( names, 0 );
                return names;
            }
        }
	}
}

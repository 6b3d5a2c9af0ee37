/*
 * A length-prefixed record: Save writes Length as a four-byte Int32 and then the subclass data,
 * and Load reads the prefix into Length before the subclass reads its data. FullLength adds the
 * prefix, so Length 12 gives 16.
 */
using System;
using System.IO;

namespace GALRALIX.DatabaseModel.Disk.LDOStorage
{
    public abstract class MetaData
    {
        private int length_ = 0;
        public int Length
        {
            get
            {
                return length_;
            }
            set
            {
                length_ = value;
            }
        }

        public int FullLength
        {
            get
            {
                return length_ + sizeof(Int32);
            }
        }
        protected MetaData()
        {
        }

        protected abstract void SaveData(System.IO.Stream file);
        protected abstract void LoadData(System.IO.Stream file);
        public void Save(System.IO.Stream file)
        {
            BinaryWriter wtr = new BinaryWriter(file);
            wtr.Write(Length);
            SaveData(file);
        }

        public void Load(System.IO.Stream file)
        {
            BinaryReader rdr = new BinaryReader(file);
            Length = rdr.ReadInt32();
            LoadData(file);
        }
    }
};

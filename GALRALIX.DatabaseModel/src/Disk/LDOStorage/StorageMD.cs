/*
 * Storage-level metadata: a single 4-byte version number, written and read with binary I/O on the
 * storage file.
 */
using System;

namespace GALRALIX.DatabaseModel.Disk.LDOStorage
{
    /// <summary>
    /// Storage Metadata
    /// </summary>
    public class StorageMD : MetaData
    {
        private int version_ = 1;
        
        public StorageMD()
        {
            // Length is the byte size that SaveData writes, one Int32.
            Length = 4;
        }

        protected override void LoadData(System.IO.Stream file)
        {
            // Disposing this reader would close the storage file, so it is left undisposed.
            System.IO.BinaryReader reader = new System.IO.BinaryReader(file);
            version_ = reader.ReadInt32();
        }

        protected override void SaveData(System.IO.Stream file)
        {
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
            writer.Write(version_);
        }

        public int Version
        {
            get { return version_; }
        }
    } // StorageMD
}

/*
 * Per-stream header holding a version and the data length, stored as 12 bytes with binary I/O.
 * Stream saves it when opening for writing, updates the length as data is written, and rewrites it
 * on close.
 */
using System;

namespace GALRALIX.DatabaseModel.Disk.LDOStorage
{
    /// <summary>
    /// Stream Metadata
    /// </summary>
    public class StreamMD : MetaData
    {
        private int version_ = 1;
        private long streamLength_ = 0;

        public StreamMD()
        {
            // Four bytes for the Int32 version plus eight for the Int64 length.
            Length = 4 + 8;
            
        }

        protected override void LoadData(System.IO.Stream file)
        {
            System.IO.BinaryReader reader = new System.IO.BinaryReader(file);
            version_ = reader.ReadInt32();
            // Fields are read back in the same order SaveData writes them.
            streamLength_ = reader.ReadInt64();
        }

        protected override void SaveData(System.IO.Stream file)
        {
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
            writer.Write(version_);
            writer.Write(streamLength_);
        }

        public int Version
        {
            get { return version_; }
        }
        public long StreamLength
        {
            get { return streamLength_; }
            set { streamLength_ = value; }
        }
    } // StreamMD
}

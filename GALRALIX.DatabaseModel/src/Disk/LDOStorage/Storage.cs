/*
 * Manages one storage file that begins with an ASCII signature and a storage metadata block,
 * followed by streams appended one after another. Create and Open set up the shared file stream,
 * which Stream instances read, write and lock on. CreateStream hands out at most one write stream
 * at a time, starting at the current end of the file, and frees that slot when the stream raises
 * Closed. OpenStream reopens a stream for reading from an offset that a stream reported earlier.
 */
using System;

namespace GALRALIX.DatabaseModel.Disk.LDOStorage
{
    /// <summary>
    /// LDO Storage
    /// </summary>
    public class Storage
    {
        private const string signature_ = "LDO+";
        
        /// <summary>
        /// Stream.Null until Create or Open succeeds, and again after Close or a failed Open.
        /// </summary>
        private System.IO.Stream file_ = System.IO.Stream.Null;
        private StorageMD meta_ = new StorageMD();
        private Stream writeStream_ = null;
        
        public void Create(string fileName)
        {
            file_ = new System.IO.FileStream(fileName, System.IO.FileMode.Create, 
                           System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);

            // The layout is written front to back: signature first, then metadata, leaving the
            // file end ready for the first stream.
            file_.SetLength(0);
            WriteSignature();
            meta_.Save(file_);
        }
        public void Open(string fileName)
        {
            try
            {
                file_ = new System.IO.FileStream(fileName, System.IO.FileMode.Open, 
                    System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);
                CheckSignature();
                meta_.Load(file_);
            }
            catch
            {
                // Any failure while opening, checking the signature or loading metadata leaves the
                // storage closed and rethrows the original exception.
                file_.Close();
                file_ = System.IO.Stream.Null;
                throw;
            }
        }
        public void Close()
        {
            file_.Close();
            file_ = System.IO.Stream.Null;
        }

        public Stream CreateStream()
        {
            if (null != writeStream_)
                throw new InvalidOperationException("LDO Storage support only one open write stream");

            // A new stream begins at the current end of the file, after everything written so far.
            writeStream_ = new Stream(this, Stream.Mode.WriteMode, file_.Length);
            writeStream_.Closed += new Stream.ClosedEventHandler(writeStream__Closed);
            return writeStream_;
        }

        public Stream OpenStream(long offset)
        {
            // Offset 0 holds the signature, so no stream can begin there.
            if (0 == offset)
                throw new System.ArgumentException("Stream is empty", "offset");

            return new Stream(this, Stream.Mode.ReadMode, offset);
        }

        public int Version
        {
            get { return meta_.Version; }
        }

        public System.IO.Stream BaseStream
        {
            get { return file_; }
        }

        protected virtual void CheckSignature()
        {
            file_.Position = 0;
            byte[] sign = new byte[signature_.Length];

            file_.Read(sign, 0, sign.Length);

            if (System.Text.Encoding.ASCII.GetString(sign) != signature_)
                throw new System.Exception("Invalid signature");
        }
        protected virtual void WriteSignature()
        {
            file_.Write(System.Text.Encoding.ASCII.GetBytes(signature_), 0, signature_.Length);
        }

        private void writeStream__Closed(Stream stream)
        {
            // Removing a newly built delegate works because delegates with the same target and
            // method compare equal. Clearing the field lets CreateStream succeed again.
            writeStream_.Closed -= new Stream.ClosedEventHandler(writeStream__Closed);
            writeStream_ = null;
        }

    } // Storage
}

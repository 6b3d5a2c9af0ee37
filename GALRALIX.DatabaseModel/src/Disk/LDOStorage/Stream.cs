/*
 * Gives a view onto one region of the storage file: a StreamMD header at the stream's offset,
 * followed by its data. Every instance shares the storage's base file stream. Each operation
 * therefore locks on that stream and moves it back to the instance's own position before reading
 * or writing. A write-mode stream writes a placeholder header, appends data, and on Close rewrites
 * the header with the final length. A read-mode stream loads the header and limits reads to the
 * recorded length.
 */
using System;

namespace GALRALIX.DatabaseModel.Disk.LDOStorage
{
	/// <summary>
	/// LDO Storage Stream, allows to read or write from(in) storage
	/// </summary>	
	public class Stream : System.IO.Stream 
	{

		public delegate void ClosedEventHandler(Stream stream);
		public event ClosedEventHandler Closed;

		public enum Mode
		{	
			ReadMode = 0, WriteMode	= 1
		}

		private StreamMD meta_ = new StreamMD();
		private Mode mode_ = Mode.ReadMode;
		private Storage parent_ = null;
        private long basePosition_ = 0; // base position in LDO storage (not in this stream)
        private long thisPosition_ = 0; // current position in LDO storage (not in this stream)
        
		public Stream(Storage parent, Mode mode, long offset)
		{
            parent_ = parent;
            lock (parent_.BaseStream)
            {
                mode_ = mode;

                parent_.BaseStream.Position = offset;

                if (Mode.ReadMode == mode_)
                    meta_.Load(parent.BaseStream);
                else
                    meta_.Save(parent.BaseStream);

                // Data begins right after the header, so the offset can be recovered later as
                // basePosition_ minus FullLength, which is what StreamOffset does.
                basePosition_ = offset + meta_.FullLength;
                thisPosition_ = basePosition_;

                parent_.BaseStream.Position = basePosition_;
            }
		}

		public override bool CanRead
		{
			get { return Mode.ReadMode == mode_; }
		}
		public override bool CanSeek
		{
			get { return Mode.ReadMode == mode_; }
		}
		public override bool CanWrite
		{
			get { return Mode.WriteMode == mode_; }
		}

        public override long Length
        {
            get { return meta_.StreamLength; }
        }
        public override long Position
        {
            get { return thisPosition_ - basePosition_; }
            // Goes through Seek, so setting Position throws on a write-mode stream.
            set { Seek(value, System.IO.SeekOrigin.Begin); }
        }

        /// <summary>
        /// Gets offset of this stream in storage, can be used to reopen stream or store in dictionary
        /// </summary>
        public long StreamOffset
        {
            get { return basePosition_ - meta_.FullLength; }
        }

		public override void Flush()
		{
            lock (parent_.BaseStream)
                parent_.BaseStream.Flush();
		}
		public override void SetLength(long value)
		{
			if (Mode.ReadMode == mode_)
				throw new System.NotSupportedException("Read only stream");

            // Sets the length of the whole storage file and leaves meta_.StreamLength unchanged.
            lock (parent_.BaseStream)
                parent_.BaseStream.SetLength(basePosition_ + value);
		}
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (Mode.WriteMode == mode_)
				throw new System.NotSupportedException("Write only stream");

            int toRead;
            int resultCount;

            lock (parent_.BaseStream)
            {
                // Another stream may have moved the shared file position since this one last used
                // it.
                if (thisPosition_ != parent_.BaseStream.Position)
                    parent_.BaseStream.Position = thisPosition_;

                // Reads stop at the recorded length. With Length 100, Position 90 and count 32,
                // only 10 bytes are requested.
                toRead = (Length - Position > count ? count : (int)(Length - Position));
                resultCount = parent_.BaseStream.Read(buffer, offset, toRead);

                thisPosition_ = parent_.BaseStream.Position;
                
                return resultCount;
            }
		}
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (Mode.ReadMode == mode_)
				throw new System.NotSupportedException("Read only stream");

            lock (parent_.BaseStream)
            {
                if (thisPosition_ != parent_.BaseStream.Position)
                    parent_.BaseStream.Position = thisPosition_;

                parent_.BaseStream.Write(buffer, offset, count);

                thisPosition_ = parent_.BaseStream.Position;

                // The recorded length is the end of the latest write, since a write-mode stream
                // cannot seek back.
                meta_.StreamLength = thisPosition_ - basePosition_;
            }
		}
		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			if (Mode.ReadMode != mode_)
				throw new System.NotSupportedException("Read only stream");

			switch (origin)
			{
				case System.IO.SeekOrigin.Begin :
					// Offsets are relative to the start of this stream's data. With basePosition_
					// 20 and StreamLength 50, Seek(-10, End) puts thisPosition_ at 60 and returns
					// 40.
					thisPosition_ = basePosition_ + offset;
					break;
				case System.IO.SeekOrigin.Current :
					thisPosition_ += offset; 
					break;
				case System.IO.SeekOrigin.End :
					thisPosition_ = basePosition_ + meta_.StreamLength + offset;
					break;
			}
            lock (parent_.BaseStream)
                parent_.BaseStream.Seek(thisPosition_, System.IO.SeekOrigin.Begin);

			return (thisPosition_ - basePosition_);
		}
		public override void Close()
		{
			if (Mode.WriteMode == mode_)
			{
                lock (parent_.BaseStream)
                {
                    // Goes back to the header and saves the final StreamLength over the
                    // placeholder the constructor wrote.
                    parent_.BaseStream.Position = basePosition_ - meta_.FullLength;
                    meta_.Save(parent_.BaseStream);
                }
			    Flush();
			}
			// Read-mode streams only raise the event. The shared file is never closed by a stream,
			// and Storage's handler frees its write slot.
			OnClosed();
		}
              

		private void OnClosed()
		{
			if (null != Closed)
				Closed(this);
		}
	}
}

/*
 * Presents a file on disk as a read-only Stream that keeps at most three byte windows of it in
 * memory. The constructor picks a mode. A file no longer than three buffer sizes is read whole
 * into one Buffer; a longer one gets three adjacent Buffers of buffersmaxsize bytes starting at
 * offset 0. In the multi-buffer mode, Seek and Read call ProcessPosition, which rotates and
 * reloads the windows in the BufferQueue around the current position. ReadFromBuffers then copies
 * from those windows and reads any remainder straight from the file. Write, Flush and SetLength do
 * nothing.
 */
using System;
using System.Collections;
using System.IO;

namespace RennoVia.Controls
{
	public class BufferedFileStream: Stream
	{
		/// <summary>
		/// Window size in bytes in multi-buffer mode; three times this value is also the largest
		/// file that gets single-buffer mode.
		/// </summary>
		protected int buffersmaxsize = 4096; // 4 КБ
		protected FileInfo		fileinfo;
		protected string		filepath;
		/// <summary>
		/// Refreshed by CheckFile through the Can* properties, Length, Position and the reloads;
		/// Read copies nothing while it is false.
		/// </summary>
		protected bool			isready = false;
		protected long			position = 0;
		
		/// <summary>
		/// When true the whole file sits in queue[0], and reads index its array directly by
		/// position.
		/// </summary>
		protected bool			singlebuffer = false;
		
		/// <summary>
		/// Once an existing file is loaded, slots 0, 1 and 2 act as the previous, current and next
		/// windows for ProcessPosition.
		/// </summary>
		protected BufferQueue	queue = new BufferQueue(3);
		
		public BufferedFileStream(string filepath): this(filepath, 4096)
		{
		}
		
		/// <summary>
		/// For a missing file no buffer is made and IsReady stays false. With size 4096, a
		/// 12288-byte file gets one 12288-byte buffer, while a 12289-byte file gets three 4096-byte
		/// windows covering bytes 0 to 12287.
		/// </summary>
		public BufferedFileStream(string filepath, int buffersmaxsize)
		{
			this.filepath = filepath;
			this.buffersmaxsize = buffersmaxsize;
			if(CheckFile())
			{
				if(fileinfo.Length <= this.buffersmaxsize*3)
				{
					singlebuffer = true;
					CreateSingleBuffer();
				}
				else
				{
					singlebuffer = false;
					CreateMultiBuffer();
				}
				IsReady = true;
			}
		}
		
		/// <summary>
		/// Each call builds a new FileInfo, so fileinfo.Length reflects the file size at that
		/// moment.
		/// </summary>
		protected bool CheckFile()
		{
			fileinfo = new FileInfo(filepath);
			return fileinfo.Exists;
		}
		
		protected void CreateSingleBuffer()
		{
			Buffer buf = new Buffer(fileinfo.Length, this);
			queue.PushBack(buf);
			buf.StartPos = 0;
			buf.EndPos = fileinfo.Length;
			FileStream fs = File.OpenRead(filepath);
			fs.Read(buf.Array, 0, (int)fileinfo.Length);
			fs.Close();
		}
		
		/// <summary>
		/// Only reached for files longer than three window sizes, so each window [0,s), [s,2s) and
		/// [2s,3s) is filled with file data.
		/// </summary>
		protected void CreateMultiBuffer()
		{
			Buffer buf;
			FileStream fs = File.OpenRead(filepath);
			int n = 0;
			for (int i = 0; i < 3; i++)
			{
				buf = new Buffer(buffersmaxsize, this);
				queue.PushBack(buf);
				buf.StartPos = n;
				buf.EndPos = n+buffersmaxsize;
				fs.Read(buf.Array, 0, buffersmaxsize);
				n += buffersmaxsize;
			}
			fs.Close();
		}
		
		/// <summary>
		/// Rereads buffersmaxsize bytes from the buffer's StartPos; if the file is gone, the array
		/// keeps its old bytes and isready turns false.
		/// </summary>
		protected void ReloadBuffer(Buffer buf)
		{
			if(isready = CheckFile())
			{
				FileStream fs = File.OpenRead(filepath);
				fs.Seek(buf.StartPos, SeekOrigin.Begin);
				fs.Read(buf.Array, 0, buffersmaxsize);
				fs.Close();
			}
		}
		
		/// <summary>
		/// Cases are tried in order. If newpos is in the middle window, nothing changes. If it is
		/// in the span just before the front window, windows are shifted back twice, or once if
		/// that reaches the file start. If it is in the front window, they shift back once. The two
		/// mirrored cases shift forward. Any other position rebuilds all three windows around
		/// newpos.
		/// </summary>
		protected void ProcessPosition(long newpos)
		{
			if(queue[1].PositionInThis(newpos))
				return;
			
			// With s=4096 and windows at 8192, 12288 and 16384, newpos 5000 lies in [4096,8192).
			// The first shift builds [4096,8192) and the second builds [0,4096), leaving 5000 in
			// the middle window.
			if(queue[0].PositionInPrev(newpos))
			{
				queue.MoveBackToFront();
				queue[0].FixPositionsOnNext(queue[1]);
				ReloadBuffer(queue[0]);
				
				if(!queue[0].InBegin)
				{
					queue.MoveBackToFront();
					queue[0].FixPositionsOnNext(queue[1]);
					ReloadBuffer(queue[0]);
				}
				return;
			}
			
			if(queue[0].PositionInThis(newpos))
			{
				if(!queue[0].InBegin)
				{
					queue.MoveBackToFront();
					queue[0].FixPositionsOnNext(queue[1]);
					ReloadBuffer(queue[0]);
				}
				return;
			}
			
			if(queue[2].PositionInNext(newpos))
			{
				queue.MoveFrontToBack();
				queue[2].FixPositionsOnPrev(queue[1]);
				ReloadBuffer(queue[2]);
				
				if(!queue[2].InEnd)
				{
					queue.MoveFrontToBack();
					queue[2].FixPositionsOnPrev(queue[1]);
					ReloadBuffer(queue[2]);
				}
				return;
			}
			
			if(queue[2].PositionInThis(newpos))
			{
				if(!queue[2].InEnd)
				{
					queue.MoveFrontToBack();
					queue[2].FixPositionsOnPrev(queue[1]);
					ReloadBuffer(queue[2]);
				}
				return;
			}
			
			// A far jump starts the middle window at newpos, with EndPos clamped to the file
			// length.
			queue[1].StartPos = newpos;
			queue[1].EndPos = newpos + buffersmaxsize;
			ReloadBuffer(queue[1]);
			
			// At offset 0 the loaded window is rotated into slot 0 and the other two are laid
			// after it, at s and 2s.
			if(queue[1].InBegin)
			{
				queue.MoveFrontToBack();
				queue[1].FixPositionsOnPrev(queue[0]);
				queue[2].FixPositionsOnPrev(queue[1]);
				ReloadBuffer(queue[1]);
				ReloadBuffer(queue[2]);
				return;
			}
			
			// At the file end the loaded window is rotated into slot 2 and the other two are laid
			// before it.
			if(queue[1].InEnd)
			{
				queue.MoveBackToFront();
				queue[1].FixPositionsOnNext(queue[2]);
				queue[0].FixPositionsOnNext(queue[1]);
				ReloadBuffer(queue[1]);
				ReloadBuffer(queue[0]);
				return;
			}
			
			// Example with s=4096 and newpos 20000: the neighbours become [15904,20000) and
			// [24096,28192), the latter clamped to the file length.
			queue[0].FixPositionsOnNext(queue[1]);
			queue[2].FixPositionsOnPrev(queue[1]);
			ReloadBuffer(queue[2]);
			ReloadBuffer(queue[0]);
			return;
		}
		
		/// <summary>
		/// Windows are checked in slot order, and position advances after each copy. This lets a
		/// request that crosses a window boundary continue in the next slot.
		/// </summary>
		protected void ReadFromBuffers(byte[] buffer, int offset,int count)
		{
			ProcessPosition(position);
			for(int i=0; i < 3; i++)
			{
				if(queue[i].PositionInThis(position))
				{
					// With a window [4096,8192), position 8000 and count 500, 192 bytes come from
					// here and the remaining 308 from the next window.
					int realcount = (int)Math.Min(queue[i].EndPos - position, count);
					Array.Copy(queue[i].Array, position-queue[i].StartPos, buffer, offset, realcount);
					count -= realcount;
					offset += realcount;
					position += realcount;
					if(count <= 0)
						return;
				}
			}
			// Bytes still owed after the three windows are read directly from the file at the
			// advanced position.
			if(isready = CheckFile())
			{
				FileStream fs = File.OpenRead(filepath);
				fs.Seek(position, SeekOrigin.Begin);
				position += fs.Read(buffer, offset, count);
				fs.Close();
			}
		}
		
		public override void Flush()
		{
		}
		
		public override void Write(byte[] buffer, int offset,int count)
		{
		}
		
		public override void SetLength(long value)
		{
		}
		
		/// <summary>
		/// The count is clamped to the bytes left: length 10000, position 9900 and count 500 give
		/// 100. That count is returned even when isready is false and nothing was copied.
		/// </summary>
		public override int Read(byte[] buffer, int offset,int count)
		{
			int realcount = (int)Math.Min(count, (int)fileinfo.Length-position);
			if(isready)
			{
				if(singlebuffer)
				{
					Buffer buf = queue[0];
					Array.Copy(buf.Array, position, buffer, offset, realcount);
					position += realcount;
				}
				else
				{
					ReadFromBuffers(buffer, offset, realcount);
				}
			}
			return realcount;
		}
		
		/// <summary>
		/// Every origin is turned into an absolute offset, then clamped to the range 0 to file
		/// length.
		/// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.End:
					// A negative offset here moves back from the end: offset -100 gives Length -
					// 100.
					return Seek(Length + offset, SeekOrigin.Begin);
				case SeekOrigin.Current:
					return Seek(position + offset, SeekOrigin.Begin);
				case SeekOrigin.Begin:
					if(offset < 0)
					{
						offset = 0;
					}
					if(offset > fileinfo.Length)
					{
						offset = fileinfo.Length;
					}
					if(singlebuffer)
					{
						position = offset;
					}
					else
					{
						position = offset;
						ProcessPosition(offset);
					}
					break;	
			}
			return position;
		}
		
		public override void Close()
		{
			base.Close();
		}
		
		public bool IsReady
		{
			get
			{
				return isready;
			}
			set
			{
				isready = value;
			}
		}
		
		/// <summary>
		/// Each of these properties calls CheckFile, refreshing isready and the cached file size.
		/// </summary>
		public override bool CanRead
		{
			get
			{
				isready = CheckFile();
				return isready;
			}
		}
		
		public override bool CanWrite
		{
			get
			{
				isready = CheckFile();
				return false;
			}
		}
		
		public override bool CanSeek
		{
			get
			{
				isready = CheckFile();
				return isready;
			}
		}
		
		public override long Length
		{
			get
			{
				isready = CheckFile();
				if(!isready)
				{
					return 0;
				}
				return fileinfo.Length;
			}
		}

		public override long Position
		{
			get
			{
				return position;
			}
			set
			{
				isready = CheckFile();
				if(isready)
				{
					Seek(value, SeekOrigin.Begin);
					position = value;
				}
				else
					position = 0;
			}
		}
		
		/// <summary>
		/// A deque of fixed capacity over an ArrayList. Pushes throw once maxsize items are held.
		/// The Move methods pop before they push, so a full queue can still rotate.
		/// </summary>
		protected class BufferQueue
		{
			protected int maxsize;
			protected ArrayList arraylist = new ArrayList();
			
			public BufferQueue(int maxsize)
			{
				this.maxsize = maxsize;
			}
			
			public void PushFront(Buffer buf)
			{
				if(Count >= maxsize)
					throw new ArgumentException("Queue is full.");
				arraylist.Insert(0, buf);
			}
			
			public void PushBack(Buffer buf)
			{
				if(Count >= maxsize)
					throw new ArgumentException("Queue is full.");
				arraylist.Add(buf);
			}
			
			public Buffer PopFront()
			{
				Buffer tmp = (Buffer)arraylist[0];
				arraylist.RemoveAt(0);
				return tmp;
			}
			
			public Buffer PopBack()
			{
				Buffer tmp = (Buffer)arraylist[arraylist.Count-1];
				arraylist.RemoveAt(arraylist.Count-1);
				return tmp;
			}
			
			public void MoveBackToFront()
			{
				Buffer tmp = PopBack();
				PushFront(tmp);
			}
			
			public void MoveFrontToBack()
			{
				Buffer tmp = PopFront();
				PushBack(tmp);
			}
			
			public int Count
			{
				get
				{	return arraylist.Count;	}
			}
			
			public int MaxSize
			{
				get
				{	return maxsize;	}
			}
			
			public bool Empty
			{
				get
				{ 	return arraylist.Count == 0; }
			}
			
			public Buffer this[int index]
			{
				get { return (Buffer)arraylist[index]; }
				set { arraylist[index] = value; }
			}
		}
		
		/// <summary>
		/// Holds the file bytes [StartPos, EndPos) in array. The setters keep StartPos at 0 or more
		/// and EndPos at most the stream's Length.
		/// </summary>
		protected class Buffer
		{
			protected byte[] array;
			protected long startpos, endpos, size;
			protected BufferedFileStream bufstream;
			
			public Buffer(long size, BufferedFileStream bufstream)
			{
				this.size = size;
				array = new byte[size];
				this.bufstream = bufstream;
			}
			
			public long Size
			{
				get	{	return size;	}
			}
			
			public byte[] Array
			{
				get	{	return array;	}
			}
			
			public long StartPos
			{
				get
				{
					return startpos;
				}
				set
				{
					startpos = value;
					if(startpos < 0) startpos = 0;
				}
			}
			
			public long EndPos
			{
				get
				{
					return endpos;
				}
				set
				{
					endpos = value;
					if(endpos > bufstream.Length) endpos = bufstream.Length;
				}
			}
			
			public bool InBegin
			{
				get
				{
					return StartPos == 0;
				}
			}
			
			public bool InEnd
			{
				get
				{
					return EndPos >= bufstream.Length;
				}
			}
			
			public BufferedFileStream BufferedFileStream
			{
				get
				{	return bufstream;	}
			}
			
			public bool PositionInThis(long position)
			{
				return startpos <= position && position < endpos;
			}
			
			/// <summary>
			/// These test the span one array size before or after this window; ProcessPosition uses
			/// them to decide on a shift of one window.
			/// </summary>
			public bool PositionInPrev(long position)
			{
				return startpos-size <= position && position < endpos-size;
			}
			
			public bool PositionInNext(long position)
			{
				return startpos+size <= position && position < endpos+size;
			}
			
			/// <summary>
			/// Places this window directly before nextbuf, with its start clamped at 0: for a next
			/// window at 2048 and s=4096, the result is [0,2048).
			/// </summary>
			public void FixPositionsOnNext(Buffer nextbuf)
			{
				StartPos = nextbuf.StartPos - bufstream.buffersmaxsize;
				if(StartPos < 0)
					StartPos = 0;
				EndPos = nextbuf.StartPos;
			}
			
			/// <summary>
			/// Places this window directly after prevbuf, with its end clamped at the stream
			/// length.
			/// </summary>
			public void FixPositionsOnPrev(Buffer prevbuf)
			{
				StartPos = prevbuf.EndPos;
				EndPos = prevbuf.endpos + bufstream.buffersmaxsize;
				if(EndPos > bufstream.Length)
					EndPos = bufstream.Length;
			}
		}
	}          

}

/*
 * Wraps a managed Stream and hands it to the native NStream library as a table of callbacks.
 * Through the handle that NativeStream returns, native code can read, write, seek and close the
 * managed stream. The constructor builds the delegate table, passes it to CreateNStream and keeps
 * it in a field. The Stream overrides forward to the wrapped stream. Close closes that stream and
 * releases the native handle, and Dispose and the finalizer both go through Close.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;

namespace GALRALIX.DatabaseModel.Database
{	
	#region TransferStream

	public class TransferStream : System.IO.Stream, IDisposable
	{
		const string STREAMDLLNAME = "NStream.dll";

		#region C++ DLL import functions

		[StructLayout(LayoutKind.Sequential)] 
		struct Functions 
		{
			public delegate void TClose();
			public delegate int TRead(
				IntPtr buffer,
				int size);
			/// <summary>
			/// The marshaller builds the byte array from the native pointer, using the size
			/// argument as its length.
			/// </summary>
			public delegate void TWrite(
				[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] buffer,
				int size);
			public delegate long TSeek(
				long offset,
				System.IO.SeekOrigin origin);
			
			public TClose		Close;
			public TRead		Read;
			public TSeek		Seek;
			public TWrite		Write;
		}

		[DllImport(STREAMDLLNAME)]
		private static extern IntPtr CreateNStream(Functions funcs);

		[DllImport(STREAMDLLNAME)]
		private static extern void ReleaseNStream(IntPtr nStream);

		#endregion C++ DLL import functions

		#region Public Interface
				
		public TransferStream(System.IO.Stream stream)
		{
			stream_			= null;
			nativeStream_ 	= IntPtr.Zero;
			stream_			= stream;
			funcs_			= new Functions();
			// Each delegate binds the overload that matches its signature: the private
			// Read(IntPtr, int) and Write(byte[], int) for native calls, plus the public Seek and
			// Close. Keeping them in funcs_ keeps the delegates reachable while native code may
			// still call them.
			funcs_.Close	= new Functions.TClose(this.Close);
			funcs_.Read		= new Functions.TRead(this.Read);
			funcs_.Seek		= new Functions.TSeek(this.Seek);
			funcs_.Write	= new Functions.TWrite(this.Write);
			nativeStream_	= CreateNStream(funcs_);
		}

		public IntPtr NativeStream 
		{
			get 
			{ 
				// Zero after Close, or when CreateNStream returned no handle.
				if (IntPtr.Zero == nativeStream_)
				{
					System.Diagnostics.Trace.WriteLine("[EXEPTION]: Native Stream does not created");
					throw new ObjectDisposedException("nativeStream");
				}
				return nativeStream_; 
			}
		}

		public override bool CanRead
		{
			get
			{
				return stream_.CanRead;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return stream_.CanWrite;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return stream_.CanSeek;
			}
		}

		/// <summary>
		/// Nothing is buffered here, and the wrapped stream is not flushed either.
		/// </summary>
		public override void Flush()
		{
		}

		public override long Length
		{
			get
			{
				return stream_.Length;
			}
		}

		public override long Position
		{
			get
			{
				return stream_.Position;
			}
			set
			{
				stream_.Position = value;
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (null == stream_)
			{
				System.Diagnostics.Trace.WriteLine("[EXEPTION]: Native Stream does not created");
				throw new ObjectDisposedException("stream_");
			}
			
			return stream_.Read(buffer, offset, count);
		}
		
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (null == stream_)
			{
				System.Diagnostics.Trace.WriteLine("[EXEPTION]: Native Stream does not created");
				throw new ObjectDisposedException("stream_");
			}

			stream_.Write(buffer, offset, count);
		}

		public override void SetLength(long value)
		{
			if (null == stream_)
			{
				System.Diagnostics.Trace.WriteLine("[EXEPTION]: Native Stream does not created");
				throw new ObjectDisposedException("stream_");
			}

			stream_.SetLength(value);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			if (null == stream_)
			{
				System.Diagnostics.Trace.WriteLine("[EXEPTION]: Native Stream does not created");
				throw new ObjectDisposedException("stream_");
			}
			
			return stream_.Seek(offset, origin);
		}

		public override void Close()
		{
			try
			{
				// Clearing stream_ and nativeStream_ makes any later Close do nothing, including
				// the one the finalizer makes after an explicit Close.
				if (null != stream_)
				{
					stream_.Close();
					stream_ = null;

					ReleaseNStream(nativeStream_);
					nativeStream_ = IntPtr.Zero;
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("[EXEPTION]: Close: " + e.Message);
				throw;
			}
		}
		
		#endregion Public Interface

		#region Native Stream Internal Interface
		/// <summary>
		/// Native read callback: reads up to size bytes into a managed buffer and copies only the
		/// bytes read to the native pointer. For example, size 4096 with 100 bytes left copies and
		/// returns 100, and 0 comes back at the end of the stream.
		/// </summary>
		private int Read(IntPtr buffer, int size)
		{
			if (null == stream_)
			{
				throw new ObjectDisposedException("stream_");
			}

			byte[] copybuffer = new byte[size];
			int bytesRead = stream_.Read(copybuffer, 0, size);
			Marshal.Copy(copybuffer, 0, buffer, bytesRead);
			return bytesRead;
		}

		private void Write(byte[] buffer, int size)
		{
			try
			{
				if (null == stream_)
				{
					throw new ObjectDisposedException("stream_");
				}

				stream_.Write(buffer, 0, size);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("[EXEPTION]: Write: " + e.Message);
				throw;
			}
		}

		#endregion Native Stream Internal Interface

		#region IDisposable Members
		~TransferStream()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			this.Close();
			GC.SuppressFinalize(this);
		}
		#endregion IDisposable Members
		
		#region private members
		
		private System.IO.Stream stream_;

		private IntPtr nativeStream_;

		private Functions funcs_;
		
		#endregion
	}

	#endregion TransferStream
}

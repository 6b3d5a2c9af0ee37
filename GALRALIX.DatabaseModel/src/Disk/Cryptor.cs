/*
 * Binds managed code to native functions exported by ldr.dll and wraps the whole-buffer one. The
 * block functions are called by the encrypting and decrypting transforms with offsets and a
 * chaining vector, and those callers treat a negative return as failure. EncryptData and
 * DecryptData call the private Crypt export, which hands back a native buffer and its size. They
 * copy that buffer into a managed array and then free it. A static flag lets both wrappers pass
 * data through unchanged instead.
 */
using System;
using System.Runtime.InteropServices;

namespace GALRALIX.DatabaseModel.Disk
{
   public class Cryptor
   {
      const string LDRDLL = "ldr.dll";
      
      /// <summary>
      /// Passed to Crypt as its int value: Encrypt is 0 and Decrypt is 1.
      /// </summary>
      private enum Direction {Encrypt, Decrypt};

      // flag to disable crypting functions
      static private bool doCrypting = true; 

      /// <summary>
      /// Crypt supplies the result buffer itself. On return, buffer points to native memory holding
      /// count bytes, which the caller must copy out and release.
      /// </summary>
      [DllImport(LDRDLL, 
          CallingConvention=CallingConvention.StdCall, 
          CharSet=CharSet.Auto,
          ExactSpelling=false, 
          PreserveSig=true, 
          SetLastError=false, 
          BestFitMapping=false, 
          ThrowOnUnmappableChar=true)]
      private static extern int Crypt(
         [In, Out] byte[] data,	// data input buffer
         int size, // data size
         ref IntPtr buffer, // result buffer pointer
         ref int count, // result buffer size
         Direction direction // crypt direction
         );

      /// <summary>
      /// Hands the service value to the native library and returns its int result unchanged.
      /// </summary>
      [DllImport(LDRDLL,
         CallingConvention = CallingConvention.StdCall,
         CharSet = CharSet.Auto,
         ExactSpelling = false,
         PreserveSig = true,
         SetLastError = false,
         BestFitMapping = false,
         ThrowOnUnmappableChar = true)]
      public static extern int SetService( ServiceEnumDM service );

      /// <summary>
      /// Encrypts srcSize bytes of src, starting at srcOffset, into dest at destOffset.
      /// AESEncryptTransform only calls it with a non-zero multiple of 16 bytes, and refreshes
      /// initVector after each call.
      /// </summary>
      [DllImport(LDRDLL,
         CallingConvention = CallingConvention.StdCall,
         CharSet = CharSet.Auto,
         ExactSpelling = false,
         PreserveSig = true,
         SetLastError = false,
         BestFitMapping = false,
         ThrowOnUnmappableChar = true)]
      public static extern int EncryptBlock(
         [In] byte[] src,
         int srcOffset,
         int srcSize,
         [Out] byte[] dest,
         int destOffset,
         [In] byte[] initVector
         );

      [DllImport(LDRDLL,
         CallingConvention = CallingConvention.StdCall,
         CharSet = CharSet.Auto,
         ExactSpelling = false,
         PreserveSig = true,
         SetLastError = false,
         BestFitMapping = false,
         ThrowOnUnmappableChar = true)]
      public static extern int DecryptBlock(
         [In] byte[] src,
         int srcOffset,
         int srcSize,
         [Out] byte[] dest,
         int destOffset,
         [In] byte[] initVector
         );

      [DllImport(LDRDLL,
         CallingConvention = CallingConvention.StdCall,
         CharSet = CharSet.Auto,
         ExactSpelling = false,
         PreserveSig = true,
         SetLastError = false,
         BestFitMapping = false,
         ThrowOnUnmappableChar = true)]
      public static extern int EncryptFinalBlock(
         [In] byte[] src,
         int srcOffset,
         int srcSize,
         [Out] byte[] dest,
         int destOffset,
         [In] byte[] initVector
         );

      [DllImport(LDRDLL,
         CallingConvention = CallingConvention.StdCall,
         CharSet = CharSet.Auto,
         ExactSpelling = false,
         PreserveSig = true,
         SetLastError = false,
         BestFitMapping = false,
         ThrowOnUnmappableChar = true)]
      public static extern int DecryptFinalBlock(
         [In] byte[] src,
         int srcOffset,
         int srcSize,
         [Out] byte[] dest,
         int destOffset,
         [In] byte[] initVector
         );
     

      /// <summary>
      /// Returns the byte count and, through dec_data, the decrypted bytes. When Crypt reports no
      /// bytes, dec_data is an empty array and size is returned exactly as reported.
      /// </summary>
      static public int DecryptData( byte[] data, out byte[] dec_data )
      {
          int size = 0;
          try
          {
              if( doCrypting )
              {
                  // Decrypt data
                  IntPtr ptrDecBuf = System.IntPtr.Zero;
                  // Only size decides the outcome; the int returned by Crypt is not read.
                  Crypt( data, data.Length, ref ptrDecBuf, ref size, Direction.Decrypt );
                  // Copy decripted data to result buffer
                  if( size > 0 )
                  {
                      dec_data = new byte[ size ];
                      Marshal.Copy( ptrDecBuf, dec_data, 0, size );
                      // The native buffer is released with the COM task allocator, so Crypt must
                      // allocate it the same way. It is freed only after the copy has been made.
                      Marshal.FreeCoTaskMem( ptrDecBuf );
                  }
                  else
                      dec_data = new byte[ 0 ];
              }
              else
              {
                  // Cripting disabled
                  dec_data = data;
                  // With crypting off, the output is the very input array and not a copy, so a
                  // change to one shows in the other.
                  size = dec_data.Length;
              }
          }
          catch( Exception e )
          {
                // Any failure, including a null data array, reaches the caller as that same
                // exception object.
                throw e;
          }

          return size;
      }


      /// <summary>
      /// Same steps as DecryptData in the encrypt direction: allocate, copy, free, with the same
      /// empty and pass-through cases.
      /// </summary>
      static public int EncryptData( byte[] data, out byte[] enc_buf )
      {
          int size = 0;
          try
          {
              if( doCrypting )
              {
                  // Encrypt data
                  IntPtr ptrEncBuf = System.IntPtr.Zero;
                  Crypt( data, data.Length, ref ptrEncBuf, ref size, Direction.Encrypt );
                  // Copy encripted data to result buffer
                  if( size > 0 )
                  {
                      enc_buf = new byte[ size ];                      
                      Marshal.Copy( ptrEncBuf, enc_buf, 0, size );
                      Marshal.FreeCoTaskMem( ptrEncBuf );
                  }
                  else
                      enc_buf = new byte[ 0 ];
              }
              else
              {
                  // Cripting disabled
                  enc_buf = data;
                  size = enc_buf.Length;
              }
          }
          catch( Exception e )
          {
                throw e;
          }
          return size;
      }
   } // Cryptor class
}

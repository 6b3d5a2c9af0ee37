/*
 * Static helpers that decode the conversion file format: little-endian integers, fixed-width
 * strings, timestamps and hash strings, read from a plain Stream or from a FileObject's stream.
 * Each read method reads a fixed number of bytes and passes them to the matching convert method,
 * and readByteStream clamps a requested length to what a seekable stream still holds.
 * OldFileHeader and LoadedEntity compare the header tag constants to choose record layouts.
 */
using System;
using System.IO;
using System.Text;

using GALRALIX.DatabaseModel.Storage;

namespace GALRALIX.DatabaseModel.Convertors
{
	public class MyConvert
	{
		public const string PALM_HEADER         = "PDAS";
		public const string WINCE_HEADER        = "PDAW";
        public const string BLACKBERRY_HEADER   = "PDAB";
        public const string PALM_DEMO_HEADER    = "PDPD";
		public const int    MAX_NAME_LENGTH     = 260;
		public const int    PALM_HEADER_LENGTH  = 34;
		public const uint   NO_BACKUP           = 2212036096;
		public const uint   TIME_DIST           = 978296400;
		public const int    FILE_ATTRIBUTE_INROM= 64;
		public const int    FILE_ATTRIBUTE_ROMSTATICREF = 4096;
		public const int    FILE_ATTRIBUTE_ROMMODULE = 8192;
		public const int    MASK_RAM            = 1;
		public const int    MASK_DATABASE       = 1;
		public static readonly DateTime dateTime1970 = new DateTime(1970, 1, 1);
        public static long timeConversionFactor = TimeSpan.TicksPerSecond;
        /// <summary>
        /// Encoding.Default depends on the runtime and the machine, so readStringLocale results can
        /// differ between systems.
        /// </summary>
        private static Encoding encoding = Encoding.Default;

		public static string convertBytesToString(byte[] value)
		{
			string bcvalue = "";

			for (int x = 0; x < value.Length; x++)
				bcvalue = bcvalue + (char)value[x];

			return bcvalue;
		}

        public static string convertBytesToStringLocale(byte[] value)
        {
            return encoding.GetString(value);
        }

		public static string convertBytesToStringAsc(byte[] value)
		{
			string bcvalue = "";

			for (int x = 0; x < value.Length; x++)
				bcvalue =bcvalue + (char)( (System.Convert.ToInt32( value[x]) >32) &  (System.Convert.ToInt32( value[x])<=127) ? value[x] :46  );

            return bcvalue;
		}

		public static string convertDateIntToString(uint iD)
		{
			// The value minus TIME_DIST is taken as seconds after DateTime tick zero and formatted
			// with the current culture; below TIME_DIST the unsigned subtraction wraps.
			Int64 ticks = (Int64)(iD - TIME_DIST) * TimeSpan.TicksPerSecond;
			DateTime dtime = new DateTime(ticks);
			return dtime.ToString();
		}

		public static bool isEqualBytes(byte[] dataA, byte[] dataB)
		{
			if (dataA.Length != dataB.Length)
				return false;

			for (int x = 0; x < dataA.Length; x++)
			{
				if (dataA[x] != dataB[x])
					return false;
			}
			return true;
		}

		public static uint convertBytesToInt32(byte[] b)
		{
			// Little-endian, so bytes {0x01, 0x02, 0, 0} give 513. When the last byte is 0x80 or
			// more, the int arithmetic wraps in the default unchecked context and the uint cast
			// restores the bit pattern.
			return (uint)(b[0] + b[1] * 256 + b[2] * 256 * 256 + b[3] * 256 * 256 * 256);
		}

		public static byte[] convertInt32ToBytes(uint i)
		{
			byte[] b = new byte[4];
			// Inverse of convertBytesToInt32, with the lowest byte at index 0.
			b[3] = (byte)((i & 0xff000000) >> 24);
			b[2] = (byte)((i & 0x00ff0000) >> 16);
			b[1] = (byte)((i & 0x0000ff00) >> 8);
			b[0] = (byte)(i & 0x000000ff);
			return b;
		}

		public static ushort convertBytesToInt16(byte[] b)
		{
            return (ushort)(b[0] + b[1] * 256);
		}

		public static DateTime convertIntToDateTime(uint dosTime)
		{
			// dosTime counts seconds after dateTime1970. The result is treated as UTC and shifted
			// to the machine's local zone, so the same value shows different clock times on
			// differently configured machines.
			DateTime dosconverted = new DateTime(dateTime1970.Ticks + dosTime * timeConversionFactor);
			dosconverted = TimeZone.CurrentTimeZone.ToLocalTime(dosconverted);
            return dosconverted;
		}

		static private ushort Convert2bToInt16(byte b0, byte b1)
		{
			// Two little-endian bytes, with b0 as the low byte and b1 as the high byte.
			return (UInt16)(((UInt16)(b1 << 8) | b0) & 0xffff);
		}

		public static DateTime convertBytesToDateTime(byte[] dosTime)
		{
			// A 4-byte value holds epoch seconds and a 16-byte value holds eight 2-byte words; any
			// other length gives DateTime.MinValue.
			if(dosTime.Length == 4)
			{
				return convertIntToDateTime(convertBytesToInt32(dosTime));
			}
			else if (dosTime.Length == 16)
			{
				// If the year, month or day word is zero, the whole timestamp is treated as unset.
				for (int i=0; i<4; i++)
				{
					if ((i != 2) && (dosTime[i*2] == 0) && (dosTime[i*2+1] == 0))
					{
						return DateTime.MinValue;
					}
				}
				// Word 2 is read by neither the zero check nor the constructor. Out-of-range
				// values make the DateTime constructor throw ArgumentOutOfRangeException.
				int year = Convert2bToInt16(dosTime[0], dosTime[1]);
				int month = Convert2bToInt16(dosTime[2], dosTime[3]);
				int day = Convert2bToInt16(dosTime[6], dosTime[7]);
				int hour = Convert2bToInt16(dosTime[8], dosTime[9]);
				int minute = Convert2bToInt16(dosTime[10], dosTime[11]);
				int second = Convert2bToInt16(dosTime[12], dosTime[13]);
				int millisec = Convert2bToInt16(dosTime[14], dosTime[15]);
                DateTime returnVal = new DateTime(year, month, day, hour, minute, second, millisec);
                return returnVal;
			}
            return DateTime.MinValue;
		}

		public static ushort readInt16(FileObject md)
		{
			byte[] bb= new byte[2];

			// The count returned by Read is not checked, so bytes that a short read leaves
			// unfilled stay zero.
			md.FileStream.Read(bb, 0, bb.Length);
			return convertBytesToInt16(bb);
		}

		public static ushort readInt16(Stream stream)
		{
			byte[] bb= new byte[2];

			stream.Read(bb, 0, 2);
			return convertBytesToInt16(bb);
		}

		public static uint readInt32(FileObject md)
		{
			byte[] bb= new byte[4];

			md.FileStream.Read(bb, 0, bb.Length);
			return convertBytesToInt32(bb);
		}

		public static uint readInt32(Stream stream)
		{
			byte[] bb= new byte[4];

			stream.Read(bb, 0, bb.Length);
			return convertBytesToInt32(bb);
		}

		public static string readString(FileObject md, int len)
		{
			byte[] bb = new byte[len];

			md.FileStream.Read(bb, 0, len);
			return convertBytesToString(bb);
		}

		public static string readString(Stream stream, int length)
		{
			byte[] bb = new byte[length];
            stream.Read(bb, 0, length);
			return convertBytesToString(bb);
		}

        public static string readStringLocale(FileObject md, int len)
        {
			byte[] bb = new byte[len];

			md.FileStream.Read(bb, 0, len);
			return convertBytesToStringLocale(bb);
        }

        public static string readStringLocale(Stream stream, int length)
        {
            byte[] bb = new byte[length];
            stream.Read(bb, 0, length);
            return convertBytesToStringLocale(bb);
        }

		public static int readByteStream(FileObject md, uint size, out byte[] b)
		{
			// The buffer is sized before reading, so when a read failure is swallowed the caller
			// still gets a buffer of that size and 0 as the count.
			b = new byte[ClampToRemaining(md.FileStream, size)];
			try
			{
				return md.FileStream.Read(b, 0, b.Length);
			}
			catch{}
			
			return 0;
		}

		public static int readByteStream(Stream stream, uint size, out byte[] buffer)
		{
			buffer = new byte[ClampToRemaining(stream, size)];
			return stream.Read(buffer, 0, buffer.Length);
		}

		private static int ClampToRemaining(Stream stream, uint size)
		{
			// A null or non-seekable stream keeps the requested size. For a seekable stream, a
			// size of 500 with 200 bytes left gives 200, and a position past the end gives 0.
			long available = int.MaxValue;
			if (stream != null && stream.CanSeek)
				available = Math.Max(0L, stream.Length - stream.Position);
			return (int)Math.Min((long)size, available);
		}

		public static string CleanString(string str)
		{
			if (str == null)
				str = "";

			// Text is cut at the first null, so "abc\0xyz" gives "abc" and a leading null gives an
			// empty string.
			int index = str.IndexOf('\0');
			
			if (index>0)
				str = str.Substring(0,index);

			if (index==0)
				str = "";

			return str;
		}

		public static byte[] ConvertHashStringToBytes(string hash)
		{
			byte[] hashBytes = new byte[16];
			string hHex= string.Empty;

			try
			{
				// Only the first 32 hex characters are parsed, so the 40-character field from
				// LoadedEntity is accepted; a null, short or non-hex string leaves all 16 bytes
				// zero.
				for (int i = 0; i < 16; i++) // convert to byte-array
				{
					hHex = hash.Substring(i * 2, 2);
					hashBytes[i] = Convert.ToByte(hHex, 16);
				}
			}
			catch
			{
				for (int i = 0; i < hashBytes.Length; i++)
				{
					hashBytes[i] = 0;
				}
			}

			return hashBytes;
		}

		public static string ConvertHashBytesToString(byte[] hash)
		{
			string hashString = string.Empty;
			string value= string.Empty;
			for(int i=0; i<hash.Length; i++)
			{
				// Each byte becomes two hex digits, padded with a leading zero and upper-cased at
				// the end, so {0x0A, 0xFF} gives "0AFF".
				value = Convert.ToString(hash[i], 16);
				if (value.Length == 1)
				{
					value = "0"+value;
				}
				hashString += value;
			}
			hashString = hashString.ToUpper();

			return hashString;
		}
	}
}

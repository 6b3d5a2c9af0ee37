/*
 * Reads the header at the start of an older conversion file. The constructor sizes the byte
 * buffers, and readFromStream fills them in place in a fixed order, skipping the blocks that the
 * header tag and version say are absent. The tag and version, read first, decide which blocks
 * follow, and the count is read last.
 */
using System;
using System.IO;

namespace GALRALIX.DatabaseModel.Convertors
{
	public class OldFileHeader
	{
            public const int FILE_VERSION = 10;

            public string head = "";
            public uint version = 0;
            public byte[] pilotUser;
            public byte[] sysTime;
            public byte[] deviceTime;
            public byte[] deviceTimeStamp;
            public uint count = 0;
            public byte[] ci1;
            public byte[] ci2;
            public byte[] ci3;
            public string deviceName = "";

            public OldFileHeader()
            {
                    // These buffers must stay at least as long as the literal counts
                    // readFromStream reads into them.
                    pilotUser = new byte[280];
                    sysTime = new byte[16];
                    deviceTime = new byte[16];
                    deviceTimeStamp = new byte[16];
                    ci1 = new byte[284];
                    ci2 = new byte[284];
                    ci3 = new byte[284];
            }

            /// <summary>
            /// Example layouts: a Palm tag with version 10 reads 5 + 4 + 280 + 16 + 32 + 852 + 4 =
            /// 1193 bytes, and a WinCE tag with version 10 and a 6-byte device name reads 5 + 4 +
            /// 16 + 32 + 2 + 6 + 568 + 4 = 637 bytes.
            /// </summary>
            public void readFromStream(Stream stream, bool crypted)
            {
                    byte[] ch = new byte[5];
                    byte[] c1 = new byte[4];
                    byte[] c2 = new byte[4];

                    stream.Read(ch, 0, 5);
                    head = MyConvert.convertBytesToString(ch);
                    // The fifth byte is dropped so that the tag can be compared with the
                    // four-character constants in MyConvert.
                    head = head.Remove(4, 1);
                    
                    stream.Read(c1, 0, 4);
                    version = MyConvert.convertBytesToInt32(c1);

                    if (head.Equals(MyConvert.PALM_HEADER))
						stream.Read(pilotUser, 0, 280);

					stream.Read(sysTime, 0, 16);

                    // The device time blocks are present only when the version equals FILE_VERSION
                    // exactly.
                    if (version == FILE_VERSION)
                    {
                            stream.Read(deviceTime, 0, 16);
                            stream.Read(deviceTimeStamp, 0, 16);
                    }

                    if (head.Equals(MyConvert.PALM_HEADER))
                    {
                            stream.Read(ci1, 0, 284);
                            stream.Read(ci2, 0, 284);
                            stream.Read(ci3, 0, 284);
                    }

                    if (head.Equals(MyConvert.WINCE_HEADER) && version > 5)
                    {
                            // The WinCE device name is prefixed by a 2-byte count of single-byte
                            // characters, and the two blocks after it reuse ci1 and ci2.
                            int len1 = MyConvert.readInt16(stream);
                            deviceName = MyConvert.readString(stream, len1);
                            stream.Read(ci1, 0, 284);
                            stream.Read(ci2, 0, 284);
                    }
                    stream.Read(c2, 0, 4);
                    count = MyConvert.convertBytesToInt32(c2);
            }

	}
}

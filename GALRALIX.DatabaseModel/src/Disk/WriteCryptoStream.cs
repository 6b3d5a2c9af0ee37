/*
 * Wraps a stream so every write passes through an AESEncryptTransform; dispose it to flush the
 * final block.
 */
using System.IO;
using System.Security.Cryptography;

namespace GALRALIX.DatabaseModel.Disk
{
	public class WriteCryptoStream : CryptoStream
	{
		public WriteCryptoStream(Stream stream) : base(stream, new AESEncryptTransform(), CryptoStreamMode.Write)
		{
		}
	}
}

using System.IO;

namespace GALRALIX.DatabaseModel
{
	public class Utils
	{
		/// <summary>
		/// Copies what is left of source, from its current position, to the end of destination.
		/// </summary>
		public static void Copy(Stream source, Stream destination)
		{
			byte[] buffer = new byte[64 * 1024];
			int count;
			while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				destination.Write(buffer, 0, count);
			}
		}
	}
}

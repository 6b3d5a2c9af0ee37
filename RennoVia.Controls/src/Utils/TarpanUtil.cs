/*
 * Converts bytes to uppercase hexadecimal text, two digits per byte, high nibble first.
 */
namespace RennoVia.Controls.Utils {
	public class TarpanUtil {

		public static string ToHexString(byte[] bytes) {
			if(bytes == null)  
				return "";
 
			char[] chars = new char[bytes.Length * 2];
			for(int i = 0; i < bytes.Length; i++) {
				int b = bytes[i];
				chars[i * 2] = hexDigits[b >> 4];
				chars[i * 2 + 1] = hexDigits[b & 0xF];
			}
			return new string(chars);
		}

		/// <summary>
		/// Indexed by a nibble from 0 to 15; the bytes 0x1F, 0xA0 give "1FA0", and null gives "".
		/// </summary>
		private static char[] hexDigits = {
											  '0', '1', '2', '3', '4', '5', '6', '7',
											  '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
	}
}

/*
 * Converts the common MessageBoxIcon value into the matching wx icon style flag; any value without
 * a case throws TranslateException instead of falling back to a default icon.
 */
using GALRALIX.GUI.Common;
using MessageBoxIcon = GALRALIX.GUI.Common.MessageBoxIcon;

namespace GALRALIX.GUI.WXNET.Translate {
	public class MessageBoxIcons {
		public static long FromCommon(MessageBoxIcon mbi) {
			long icon;
			switch (mbi) {


				case MessageBoxIcon.Error: {
						icon = 512L;
						break;
					}

				case MessageBoxIcon.Warning: {
						icon = 256L;
						break;
					}
				case MessageBoxIcon.Information: {
						icon = 2048L;
						break;
					}
				case MessageBoxIcon.Question: {
						icon = 1024L;
						break;
					}

				default: {
						throw new Exceptions.TranslateException();
					}

			}
			return icon;
		}
	}
}

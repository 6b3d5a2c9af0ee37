/*
 * Copies a stream into a file at the given path, creating or overwriting it, then asks the Windows
 * shell to open that file with its associated program.
 */
using System.Diagnostics;
using System.IO;

using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Disk;

namespace GALRALIX.Logic
{
	public class FileProcess
	{
		public FileProcess()
		{
		}
		public static void OpenFile(string fileName, Stream stream)
		{
			Process process = new Process();
			try
			{
				FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				Utils.Copy(stream, fileStream);
				fileStream.Close();
				process.StartInfo.FileName = fileName; 
				process.StartInfo.Verb     = "Open";
				process.Start();
			}
			catch
			{
				// Any failure above, including the copy, falls back to the shell's Open With
				// dialog for the same path.
				process.StartInfo.FileName  = "RUNDLL32.EXE"; 
				process.StartInfo.Arguments = "shell32.dll, OpenAs_RunDLL " + fileName;
				process.StartInfo.Verb      = "Open";
				process.Start();
			}
		}
	}
}

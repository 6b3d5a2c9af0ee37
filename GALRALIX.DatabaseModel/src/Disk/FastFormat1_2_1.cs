using System.IO;

namespace GALRALIX.DatabaseModel.Disk
{
	/// <summary>
	/// The case layout of DeviceFormat_1 (data file, .viw and .ldo) under the extensions of the
	/// older services (.pda, .csz, .cse) and with version "1.2.1". The converter keeps it before
	/// the older formats of those services, and for the Device service it converts such a case:
	/// Open copies the data file to the name the current service gives it, and the model writes
	/// that copy in the current format when it closes.
	/// </summary>
	public class FastFormat1_2_1 : DeviceFormat_1
	{
		public FastFormat1_2_1()
		{
		}

		public override string GetVersion()
		{
			return "1.2.1";
		}

		protected override bool IsOwnExtension(string extension)
		{
			return extension == ".pda" || extension == ".csz" || extension == ".cse";
		}

		/// <summary>
		/// A case of the current service's own extension is opened in place; any other is opened
		/// as a copy beside it, as the converter expects (it deletes the source afterwards). The
		/// model is marked changed, so that closing it writes the case in the current format.
		/// </summary>
		public override void Open(string name)
		{
			string current = Path.ChangeExtension(name, Model.ServiceToExt(Common.Service));
			if (current != name)
				File.Copy(name, current, true);
			base.Open(current);
			Common.Model.IsDirty = true;
		}
	}
}

// Stand-in for the Palm OS handheld emulator, a host program that can't be had here. GALRALIX's
// Tools > Palm Emulator starts StartupPath\Emulator\Emulator.exe (Application.PalmEmulatorPath), and the
// command is enabled only while that file exists; GALRALIX/GALRALIX.csproj builds this project and
// copies Emulator.exe there. It only opens a plain window that says what it stands in for.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Emulator
{
	/// <summary>
	/// The stand-in's only window.
	/// </summary>
	internal class EmulatorForm : Form
	{
		public EmulatorForm()
		{
			Text = "Palm Emulator (stand-in)";
			ClientSize = new Size(360, 120);
			StartPosition = FormStartPosition.CenterScreen;
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.Padding = new Padding(12);
			label.Text = "This window stands in for the Palm OS handheld emulator, which is not installed. " +
				"No device is emulated.";
			Controls.Add(label);
		}

		[STAThread]
		private static void Main()
		{
			Application.Run(new EmulatorForm());
		}
	}
}

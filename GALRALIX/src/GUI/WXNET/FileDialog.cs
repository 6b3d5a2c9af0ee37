/*
 * Adapts wx.FileDialog to IFileDialog. It maps Filter to Wildcard, InitialDirectory to Directory
 * and FileName to Path, and ShowDialog calls ShowModal and translates its result.
 */
using GALRALIX.GUI.Common;
using GALRALIX.GUI.WXNET.Translate;

namespace GALRALIX.GUI.WXNET {
	public class FileDialog : wx.FileDialog, GALRALIX.GUI.Interfaces.IFileDialog {

	    public FileDialog(wx.Window parent, long type) :  base(parent, "", "", "", "", type) {}

		public string Filter {
			get {
				return Wildcard;
			}
			set {
				Wildcard = value;
			}
		}

		


		public string InitialDirectory {
			get {
				return base.Directory;
			}
			set {

				base.Directory = value;
				
			}
		}

	    public string FileName {
			get {
			    return Path;
			}
		}

		public bool RestoreDirectory {
			get {
				// True exactly when style bit 64 is clear; the setter changes only that bit and
				// leaves the other style flags as they were.
				if((Style & 64L) == 0) 
					return true;
				else 
					return false;
			}
			set {
				if(value) 
					base.Style &= ~64L;
				else 
					base.Style |= 64L;
			}
		}

		public GALRALIX.GUI.Common.DialogResult ShowDialog() {
			return Translate.DialogResult.ToCommon(this.ShowModal());
		}



		
		#region IFileDialog Members


		int GALRALIX.GUI.Interfaces.IFileDialog.FilterIndex
		{
			set
			{
				base.FilterIndex = value;
			}
			get
			{
				return base.FilterIndex;
			}
		}

		#endregion


	}
}

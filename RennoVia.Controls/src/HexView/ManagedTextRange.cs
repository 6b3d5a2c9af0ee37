using System;

namespace RennoVia.Controls.HexView 
{
	/// <summary>
	/// ManagedTextRange class.
	/// </summary>
	public class ManagedTextRange : RennoVia.Controls.TextRange.TextRangeControl
	{
		/// <summary>
		/// Guards against re-entry. While a selection setter below pushes a position to the
		/// manager, this flag is set. Any PosChanged that arrives then skips find, and any nested
		/// selection setter is ignored, so the two controls do not echo each other.
		/// </summary>
		private bool freeze=false;
		/// <summary>
		/// Manager object.
		/// </summary>
		private HexManager hexManager;

		/// <summary>
		/// Unhook from HexManager events.
		/// </summary>
		private void UnhookFromManagerEvents()
		{
			hexManager.DataChanged -= new EventHandler(HexManager_DataChanged);
			hexManager.PosChanged -= new EventHandler(HexManager_PosChanged);
		}

		/// <summary>
		/// Hook to HexManager events.
		/// </summary>
		private void HookToManagerEvents()
		{
			hexManager.DataChanged += new EventHandler(HexManager_DataChanged);
			hexManager.PosChanged += new EventHandler(HexManager_PosChanged);
		}

		/// <summary>
		/// Manager property.
		/// </summary>
		public HexManager Manager
		{
			get
			{
				return hexManager;
			}
			set
			{
				// Unhook from the old manager before replacing it, so its events stop reaching
				// this control. Setting null leaves the control detached.
				if (hexManager != null) UnhookFromManagerEvents();
				hexManager=value;
				if (hexManager != null) HookToManagerEvents();
			}
		}

		/// <summary>
		/// Resend HexManager_DataChanged
		/// </summary>
		private void HexManager_DataChanged(object sender, EventArgs e)
		{
			// Refresh data in control
			clear();
			addBinary(hexManager.Data);
		}
		/// <summary>
		/// Resend HexManager_PosChanged
		/// </summary>
		private void HexManager_PosChanged(object sender, EventArgs e)
		{
			if (!freeze) 
			{
				// The manager's two positions can be in either order, so take the smaller as the
				// start. The range includes both ends: CurrentPos 10 and SecondPos 4 give find(4,
				// 7).
				int sPos=Math.Min(hexManager.SecondPos, hexManager.CurrentPos);
				int ePos=Math.Max(hexManager.SecondPos, hexManager.CurrentPos);
				find(sPos, ePos-sPos+1);
			}
		}

		/// <summary>
		/// Select bytes of file and view them.
		/// </summary>
		/// <param name="pos">Position of first byte.</param>
		/// <param name="len">Length of selection.</param>
		public virtual void OnSelect(int pos, int len)
		{
			selectRegion(pos, len);
		}

		/// <summary>
		/// GoTo pos and select len bytes.
		/// </summary>
		/// <param name="pos">Position to go to.</param>
		/// <param name="len">Length of selection.</param>
		public virtual void OnGoToSelect(int pos, int len)
		{
			find(pos, len);
		}

		/// <summary>
		/// First select char property.
		/// </summary>
		public override int FirstSelectedChar
		{
			get
			{
				return base.FirstSelectedChar;
			}
			set
			{
				if (!freeze)
				{
					base.FirstSelectedChar=value;
					if (Manager != null) 
					{
						freeze=true;
						Manager.CurrentPos=value;
						freeze=false;
					}
				}
			}
		}
		/// <summary>
		/// Last selected char property.
		/// </summary>
		public override int LastSelectedChar
		{
			get
			{
				return base.LastSelectedChar;
			}
			set
			{
				if (!freeze)
				{
					base.LastSelectedChar=value;
					if (Manager != null) 
					{
						freeze=true;
						Manager.SecondPos=value;
						freeze=false;
					}
				}
			}
		}
	}
}

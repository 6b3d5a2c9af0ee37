/*
 * A vertical scroll bar that handles wheel messages itself: it steps Value by ValLargeChange, the
 * cell height set by the grid control, and passes every other message to the base scroll bar.
 */
using System.Windows.Forms;

namespace GALRALIX
{
	public class ImagesViewVScrollBar : VScrollBar
	{
		protected int valLargeChange;


		public int ValLargeChange
		{
			get 
			{ 
				return valLargeChange;
			}
			set 
			{
				valLargeChange = value;
			}
		}


		protected override void WndProc(ref Message m)
		{
			const int WM_MOUSEWHEEL = 0x20A;
			const int KEY_SHIFT = 0x0004;
			switch (m.Msg) 
			{
				case WM_MOUSEWHEEL: 
					// The low word of WParam holds the modifier key flags, and the high word holds
					// the signed wheel delta, which is positive when the wheel is rolled away from
					// the user.
					short keyState = unchecked((short)m.WParam.ToInt64()); 
					short wheelDelta = unchecked((short)(m.WParam.ToInt64() >> 16));
					// With no key held, rolling up takes the shift branch and rolling down takes
					// case 0. A real Shift press scrolls up in either direction.
					if (keyState == 0 && wheelDelta > 0)
					{
						keyState = KEY_SHIFT;
					}
					switch (keyState) 
					{
						case KEY_SHIFT: 
							if (this.Value - ValLargeChange > 0) 
							{
								this.Value -= ValLargeChange; 
							} 
							else 
							{
								this.Value = 0; 
							}
							break;
						case 0: 
							if (this.Value + ValLargeChange + this.LargeChange < this.Maximum) 
							{
								this.Value += ValLargeChange; 
							} 
							else 
							{ 
								// Clamps Value to the last full page, Maximum minus LargeChange.
								this.Value = this.Maximum - this.LargeChange; 
							} 
							break;
						// Other key combinations get the default wheel handling.
						default: base.WndProc(ref m); 
							break;
					}
					break;
				default: 
					base.WndProc(ref m); 
					break;
			} 
		}
	
	}
}

/*
 * Scrolled pane that paints one bitmap at its top-left. Assigning Bitmap resets the scroll area to
 * the bitmap's size and repaints.
 */
using wx;

namespace GALRALIX.GUI.WXNET
{
	public class ImageWindow : ScrolledWindow
	{
		private Bitmap bmp = null;
		
		public ImageWindow(Window parent) : base(parent)
		{
		
		}

		public Bitmap Bitmap
		{
			set
			{
				bmp = value;
				SetScrollbars(1,1,bmp.Width,bmp.Height,0,0,true);
				this.Refresh();
			}
			
		}
		
		public override void OnDraw(DC dc)
		{
			if (bmp!=null)
			{
				dc.DrawBitmap(bmp,0,0,false);
			}
			
			
		}
	}
}

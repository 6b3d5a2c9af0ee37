/*
 * Contract for a page that accepts bitmaps one at a time through AddItem.
 */
using System.Drawing;

namespace GALRALIX.GUI.WXNET
{
    public interface IGalleryPage
    {
        void AddItem(Bitmap bmp);

    }
}

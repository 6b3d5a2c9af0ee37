/*
 * Shows database image values as thumbnails in a list on the left of a vertical splitter, with one
 * full-size picture in a scrolled pane on the right. AddImage reads the node currently selected in
 * Common.Manager, shrinks its image to a 128-pixel tile and stores the node id as the item's data.
 * Selecting an item resolves that id again and shows the full image. Activate and Deactivate only
 * toggle the splitter's visibility.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using GALRALIX.DatabaseModel.Database;
using wx;

namespace GALRALIX.GUI.WXNET
{
	public class ImageViewer : SplitterWindow,GALRALIX.GUI.Interfaces.IViewer
	{
		// properties
		private const int ICON_SIZE = 128;

		// members
		private ListCtrl thumbList = null;
		private ImageList thumbImages = null;
		private ImageWindow wholeImage = null;
		private GALRALIX.DatabaseModel.Database.Node node = null;

		/// <summary>
		/// Fills the parent's client area. Both panes are created as children of this splitter
		/// before SplitVertically, and the sash starts 256 pixels, two tile widths, from the left.
		/// </summary>
		public ImageViewer(MainView parent) : base(parent.Window)
		{
			this.Size = parent.Window.ClientSize;		
			thumbImages = new ImageList(ICON_SIZE,ICON_SIZE,false);

			thumbList = new ListCtrl(this,wx.Window.wxDefaultPosition,wx.Window.wxDefaultSize,ListCtrl.wxLC_ICON);
			thumbList.BackgroundColour = wx.Colour.wxWHITE;
			thumbList.SetImageList(thumbImages,ImageList.wxIMAGE_LIST_NORMAL);

			// register events handlers
			thumbList.ItemSelect += new wx.EventListener(thumbList_ItemSelect);

			wholeImage = new ImageWindow(this);
			// Scrolls in one-pixel steps over a 200 by 200 area until a bitmap is assigned, which
			// replaces these values.
			wholeImage.SetScrollbars(1,1,200,200,0,0,true);
			SplitVertically(thumbList,wholeImage,ICON_SIZE*2);

			Init();
		}

		/// <summary>
		/// Scales only downward, by the larger of the width and height ratios, so the aspect is
		/// kept and the result fits the tile. For example, 512x256 gives factors 4 and 2, so f = 4
		/// and the image is drawn 128x64 at the top-left. A 64x32 image keeps f = 1 and is drawn at
		/// its own size on the white square.
		/// </summary>
		private Image ImageToIcon(System.Drawing.Bitmap image)
		{
			System.Diagnostics.Trace.WriteLine("<ImageToIcon>");

			decimal width = image.Width;
			decimal height = image.Height;
			decimal fw = 1;
			decimal fh = 1;

			if (image.Width>ICON_SIZE)
			{
				fw = width/ICON_SIZE;
			}

			if (image.Height>ICON_SIZE)
			{
				fh = height/ICON_SIZE;
			}

			decimal f = Math.Max(fw,fh);

			int x = (int)((decimal)image.Width/f);
			int y = (int)((decimal)image.Height/f);

			System.Drawing.Bitmap iconImage = new System.Drawing.Bitmap(ICON_SIZE,ICON_SIZE);
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(iconImage);
			g.Clear(System.Drawing.Color.White);
			g.DrawImage(image,0,0,x,y);
			
			// The tile is re-encoded as BMP in memory so that wx can decode it with format
			// auto-detection.
			MemoryStream stream = new MemoryStream();
			iconImage.Save(stream,ImageFormat.Bmp);
			
			System.Diagnostics.Trace.WriteLine("</ImageToIcon>");

			return new Image(stream.GetBuffer(),wx.BitmapType.wxBITMAP_TYPE_ANY);
		}

		public void AddImage()
		{
			System.Diagnostics.Trace.WriteLine("<AddImage>");
			
			// get the selected node
			GALRALIX.DatabaseModel.Database.Node node = GALRALIX.Common.Manager.SelectedNode;

			// make sure this is the correct node type
			if (node!=null&&node.DataEntity!=null
				&&node.NodeType==NodeTypeEnum.Value)
			{
				System.Diagnostics.Trace.WriteLine("getting value...");

				// get the value from the datagrid
				GALRALIX.DatabaseModel.Database.GridValue gridVal = (GALRALIX.DatabaseModel.Database.GridValue)node.DataEntity;
				// Only cell (0,0) of the grid is read. The node's entity is assumed to be a
				// GridValue; if it is not, the cast throws.
				GALRALIX.DatabaseModel.Database.Value val = gridVal.GetValue(0,0);

				// get the byte data
				if (GALRALIX.Common.Model.IsBinaryType(val.Type))
				{
					System.Diagnostics.Trace.WriteLine("binary type");

					// get the title
					string imageTitle = node.Title;

					// get the image
					MemoryStream msImage = null;
					System.Drawing.Bitmap bmpImage = null;
					Bitmap wxImage = null;

					msImage = new MemoryStream(val.ByteData);

					if (msImage!=null&&msImage.Length>0)
					{
						System.Diagnostics.Trace.WriteLine("create thumb");
						// create the bitmap (iconImage)
						bmpImage = new System.Drawing.Bitmap(msImage);

						// convert to wxthumb
						wxImage = new Bitmap(ImageToIcon(bmpImage));

						// add to list
						int index = thumbImages.Add(wxImage);
						// The index returned by the image list is used as both the item position
						// and its image index. The node id stored as item data is what
						// thumbList_ItemSelect reads back.
						thumbList.InsertItem(index,imageTitle,index);
						
						// register id
						thumbList.SetItemData(index,node.id);
					}
				}
			}
		
			System.Diagnostics.Trace.WriteLine("</AddImage>");
		}

		#region IViewer Members
		public GALRALIX.DatabaseModel.Database.Node Node
		{
			get
			{
				return node;
			}
		}

		public void Init()
		{
		}

		public void Activate()
		{
			this.Show(true);
		}

		public void SelectValue(Value val) 
		{
		}

		public void Search(string text)
		{
		}

		public void Deactivate()
		{
			this.Show(false);
		}
		#endregion


		/// <summary>
		/// Reverses AddImage: the event's item data is the node id, which Data.FindNode resolves.
		/// The same cell (0,0) bytes are then decoded at full size instead of as a tile.
		/// </summary>
		private void thumbList_ItemSelect(object sender, wx.Event e) 
		{
			// get the Id of the selected item
			ListEvent le = (ListEvent)e;

			// get the node id
			GALRALIX.DatabaseModel.Database.Node node = GALRALIX.Common.Data.FindNode(le.Data);

			// get the value
			GALRALIX.DatabaseModel.Database.GridValue gridVal = (GALRALIX.DatabaseModel.Database.GridValue)node.DataEntity;
			GALRALIX.DatabaseModel.Database.Value val = gridVal.GetValue(0,0);

			Image img = new Image(val.ByteData,BitmapType.wxBITMAP_TYPE_ANY);
			wholeImage.Bitmap = new Bitmap(img);
		}

		#region IViewer Members


		public void Copy()
		{

		}

		#endregion
	}
}

using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Data;
using Microsoft.Win32;
using WeifenLuo.WinFormsUI.Docking;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Database;
using Common=GALRALIX.Common;

namespace GALRALIX
{
	/// <summary>
	/// Графическая галлерея
	/// </summary>
	public class ImageGalleryTabPage : TabViewPage

	{
		/// <summary>
		/// Отображение картинок на главной странице
		/// </summary>
		private System.Windows.Forms.ListView listView;
		/// <summary>
		/// Отображение картинки на главной странице
		/// </summary>
		private ImageView imageView;
		/// <summary>
		/// Список картинок для показа на главной странице
		/// </summary>
		private System.Windows.Forms.ImageList staticImageList;
		/// <summary>
		/// Контрекстное меню главной страници
		/// </summary>
		private System.Windows.Forms.ContextMenu imageGalleryCtxMenu;
		private System.Windows.Forms.MenuItem ctxItemExportImage;
		private System.Windows.Forms.MenuItem ctxItemExportFile;
		/// <summary>
		/// Создание закладки для выделенной картинки
		/// </summary>
		private System.Windows.Forms.MenuItem ctxItemAddBookmark;
		/// <summary>
		/// Разделитель
		/// </summary>
		private System.Windows.Forms.MenuItem ctxItemSeparator;
		private GALRALIX.DatabaseModel.Database.Node currentNodeImages=null;
		private bool invalidData = false;
		
		private System.ComponentModel.IContainer components;

		public ImageGalleryTabPage()
		{
			InitializeComponent();
			InitializeResources();
		}

		private void InitializeComponent()/*call from constructor*/
		{
			this.components = new System.ComponentModel.Container();
			this.imageGalleryCtxMenu = new System.Windows.Forms.ContextMenu();
			this.ctxItemExportImage = new System.Windows.Forms.MenuItem();
			this.ctxItemSeparator = new System.Windows.Forms.MenuItem();
			this.ctxItemExportFile = new System.Windows.Forms.MenuItem();
			this.ctxItemAddBookmark = new System.Windows.Forms.MenuItem();
			this.listView = new System.Windows.Forms.ListView();
			this.imageView = new ImageView();
			this.staticImageList = new System.Windows.Forms.ImageList(components);
			this.SuspendLayout();
			// 
			// imageGalleryCtxMenu
			// 
			this.imageGalleryCtxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								 this.ctxItemExportImage,
																								 this.ctxItemSeparator,
																								 this.ctxItemExportFile,
																								 this.ctxItemAddBookmark});
			this.imageGalleryCtxMenu.Popup += new System.EventHandler(this.imageGalleryCtxMenu_Popup);
			// 
			// ctxItemExportImage
			// 
			this.ctxItemExportImage.Index = 0;
			this.ctxItemExportImage.Text = "Application.ExportImage";
			this.ctxItemExportImage.Click += new System.EventHandler(this.ctxItemExportImage_Click);
			// 
			// ctxItemSeparator
			// 
			this.ctxItemSeparator.Index = 1;
			this.ctxItemSeparator.Text = "-";
			// 
			// ctxItemExportFile
			// 
			this.ctxItemExportFile.Index = 2;
			this.ctxItemExportFile.Text = "Application.ExportEntireFile";
			this.ctxItemExportFile.Click += new System.EventHandler(this.ctxItemExportFile_Click);
			// 
			// ctxItemAddBookmark
			// 
			this.ctxItemAddBookmark.Index = 3;
			this.ctxItemAddBookmark.Text = "Application.AddBookmark";
			this.ctxItemAddBookmark.Click += new System.EventHandler(this.ctxItemAddBookmark_Click);
			// 
			// listView
			// 
			this.listView.ContextMenu = this.imageGalleryCtxMenu;
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.Location = new System.Drawing.Point(0, 0);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(292, 273);
			this.listView.TabIndex = 0;
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// imageView
			// 
			this.imageView.AutoScroll = true;
			this.imageView.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.imageView.ContextMenu = this.imageGalleryCtxMenu;
			this.imageView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.imageView.Image=null;
			this.imageView.Location = new System.Drawing.Point(0, 0);
			this.imageView.Name = "imageView";
			this.imageView.Size = new System.Drawing.Size(292, 273);
			this.imageView.TabIndex = 1;
			// 
			// staticImageList
			// 
			this.staticImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.staticImageList.ImageSize = new System.Drawing.Size(100, 100);
			this.staticImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ImageGalleryTabPage
			// 
			this.AutoScaleBaseSize=new System.Drawing.Size(5, 13);
			this.ClientSize=new System.Drawing.Size(292, 273);
			this.Controls.Add(this.listView);
			this.Controls.Add(this.imageView);
			this.Name = "ImageGalleryTabPage";
			this.Text = "Images";
			this.ResumeLayout(false);
		}

		private void InitializeResources()
		{
			this.ctxItemExportImage.Text = Common.ResourceManager.GetString("Application.ExportImage");
			this.ctxItemExportFile.Text = Common.ResourceManager.GetString("Application.ExportEntireFile");
			this.ctxItemAddBookmark.Text = Common.ResourceManager.GetString("Application.AddBookmark");
		}
	
		#region Hook To Manager

		protected override void HookToManager()
		{
			this.HookToModel();
			base.HookToManager();
		}

		protected override void  UnhookFromManager()
		{
			this.UnhookFromModel();
			base.UnhookFromManager();
		}
		
		#endregion

		#region Hook To Model

		private void HookToModel()
		{
			Common.Model.DatabaseClosed += new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
			Common.Data.NodeDeleting += new GALRALIX.DatabaseModel.Database.NodeDeletedEventHandler(Data_NodeDeleting);

		}

		private void UnhookFromModel()
		{
			Common.Model.DatabaseClosed -= new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
			Common.Data.NodeDeleting -= new GALRALIX.DatabaseModel.Database.NodeDeletedEventHandler(Data_NodeDeleting);
		}

		private void Model_DatabaseClosed(object sender, EventArgs args)
		{
			// Clearing the node makes sure a reopened database never matches the old cache.
			this.OnMenuStatusChanged(false);
			this.Hide();
			currentNodeImages = null;
		}

		#endregion 

		#region Utility Functions

		/// <summary>
		/// Заполнение Картинкой Поля
		/// </summary>
		/// <param name="image"></param>
		/// <param name="Width"></param>
		/// <param name="Height"></param>
		/// <param name="backColor"></param>
		/// <returns></returns>
		
		private static Image FixedSize(Image image, int Width, int Height, Color backColor)
		{
			int sourceWidth = image.Width;
			int sourceHeight = image.Height;
			int sourceX = 0;
			int sourceY = 0;
			int destX = 0;
			int destY = 0;
			float nPercent = 0;
			float nPercentW = 0;
			float nPercentH = 0;

			nPercentW = ((float)Width / (float)sourceWidth);
			// Factors are capped at 1 so small images keep their size and are only padded.
			if (nPercentW > 1)
			{
				nPercentW = 1;
			}
			nPercentH = ((float)Height / (float)sourceHeight);
			if (nPercentH > 1)
			{
				nPercentH = 1;
			}
			//if we have to pad the height pad both the top and the bottom
			//with the difference between the scaled height and the desired height
			if (nPercentH < nPercentW)
			{
				nPercent = nPercentH;
				// Convert.ToInt16 limits the padding to the short range, so a target larger than
				// about 65000 pixels would overflow.
				destX = System.Convert.ToInt16((Width -
					(sourceWidth * nPercent)) / 2);
			}
			else if (nPercentH > nPercentW)
			{
				nPercent = nPercentW;
				destY = System.Convert.ToInt16((Height -
					(sourceHeight * nPercent)) / 2);
			}
			else
			{
				nPercent = nPercentW;
				destX = System.Convert.ToInt16((Width -
					(sourceWidth * nPercent)) / 2);
				destY = System.Convert.ToInt16((Height -
					(sourceHeight * nPercent)) / 2);
			}

			int destWidth = (int)(sourceWidth * nPercent);
			int destHeight = (int)(sourceHeight * nPercent);

			Bitmap bmPhoto = new Bitmap(Width, Height,
				System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			bmPhoto.SetResolution(image.HorizontalResolution,
				image.VerticalResolution);

			Graphics gfxStill = Graphics.FromImage(bmPhoto);
			gfxStill.Clear(backColor);
			gfxStill.InterpolationMode =
				System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			gfxStill.DrawImage(image,
				new Rectangle(destX, destY, destWidth, destHeight),
				new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight),
				GraphicsUnit.Pixel);
			gfxStill.Dispose();
			return bmPhoto;
		}

		private bool NodeImagesCached(Node node)
		{
			return currentNodeImages==node && !invalidData;
		}

		#endregion

		#region Event handlers

		protected override void Manager_SelectedNodeChanged(object sender, EventArgs args)
		{
			if (Common.Manager.SelectedNode == null)
			{
				this.OnMenuStatusChanged(false);
				this.Hide();
				return;
			}
			
			else
				if((Common.Data.IsDeviceNode(Common.Manager.SelectedNode) && !NodeImagesCached(Common.Manager.SelectedNode))||(!Common.Data.IsDeviceNode(Common.Manager.SelectedNode)))
				{
					NamedBitmap[] nodeImage=Common.Manager.GetImagesSelectedNode();
					
					if(nodeImage!=null && nodeImage.Length>1)
					{
						this.imageView.Visible=false;
						this.listView.Visible=true;
						this.OnMenuStatusChanged(true);
				//Multiple Images
						staticImageList.Images.Clear();
						listView.LargeImageList=staticImageList;
						// The node is recorded before the thumbnails are built, and invalidData is
						// cleared only after the list is complete.
						currentNodeImages=Common.Manager.SelectedNode;
						listView.Items.Clear();

						foreach(NamedBitmap b in nodeImage)
						{
							int imageIndex=staticImageList.Images.Add(FixedSize(b.Bitmap,100,100,listView.BackColor), Color.Transparent);
							string separators="()";
							// The display name is the text before the first parenthesis, without
							// its extension, then passed through CorrectFileName. The new name is
							// written back into the NamedBitmap, and that name is later used for
							// export.
							string[] tempFileName=b.FileName.Split(separators.ToCharArray());
							b.FileName=Path.GetFileNameWithoutExtension(tempFileName[0]);
							b.FileName=Common.Model.CorrectFileName(b.FileName);	
							ListViewItem item = new ListViewItem(b.FileName, imageIndex);
							item.Tag = b;
							listView.Items.Add(item);
						
						}

						this.invalidData=false;
						this.Show(Common.Manager.DockPanel, DockState.Document);
					}
					else
					{
						if(nodeImage!=null && nodeImage.Length>0)//Single Image
						{
							this.OnMenuStatusChanged(true);
							this.Show(Common.Manager.DockPanel, DockState.Document);
							this.listView.Visible=false;
							this.imageView.Visible=true;
							this.imageView.Image=nodeImage[0].Bitmap;
						}
						else//No Image
						{
							this.OnMenuStatusChanged(false);
							this.Hide();
						}
					}
				}
				else
					if(Common.Data.IsDeviceNode(Common.Manager.SelectedNode) && NodeImagesCached(Common.Manager.SelectedNode))
				{
					this.Show(Common.Manager.DockPanel, DockState.Document);
					this.imageView.Visible=false;
					this.listView.Visible=true;
				}
				else
				{
					this.OnMenuStatusChanged(false);
					this.Hide();
				}
		
			base.Manager_SelectedNodeChanged(sender, args);
		}

		protected override void Manager_SelectedValueChanged(object sender, EventArgs args)
		{
			if (Common.Manager.SelectedValue != null && Common.Manager.SelectedValue.Type.Equals(DataType.Management))
			{
				byte[] _byteData = Common.Manager.SelectedValue.ByteData;
				if (_byteData != null && _byteData.Length!=0)
				{
					// The data is cast to Image before the check, so a value whose Data is not an
					// Image throws here.
					if(!Common.ImageGalleryManager.CanBeDisplayed((Image)Common.Manager.SelectedValue.Data))
						return;

					MemoryStream mStrem = new MemoryStream(Common.Manager.SelectedValue.ByteData);
					Bitmap tempBitmap=Common.Manager.SelectedValue.Data as Bitmap;
					if(tempBitmap==null)
					{
						try
						{
							// If the bytes do not decode, the view is still shown, with no image.
							tempBitmap=new Bitmap(mStrem);
						}
						catch
						{
							tempBitmap=null;
						}
					}
					this.OnMenuStatusChanged(true);
					this.Show(Common.Manager.DockPanel, DockState.Document);
					this.listView.Visible=false;
					this.imageView.Visible=true;
					this.imageView.Image=tempBitmap;
				}
			}
			base.Manager_SelectedValueChanged(sender, args);
		}

		protected override void Manager_FileClose()
		{
			this.listView.Visible=false;
		}
		#endregion
		#region Context Menu Event Handlers

		private void ctxItemExportImage_Click(object sender, EventArgs e)
		{
			Image tempImage=null;
			if(this.listView.Visible)
			{
				if(this.listView.SelectedItems.Count!=0)
				{
					NamedBitmap tempNamedBitmap=(NamedBitmap) this.listView.SelectedItems[0].Tag;
					tempImage=(Image)tempNamedBitmap.Bitmap;
				}
			}
			else
			{
				tempImage=(Image) this.imageView.Image;
			}

			MemoryStream mStream=new MemoryStream();
			// tempImage is still null when nothing is selected in the list or the single image did
			// not decode; the Popup handler disables this item in those cases.
			tempImage.Save(mStream, tempImage.RawFormat);
			
			if(this.listView.Visible && this.listView.SelectedItems.Count!=0)
			{
				NamedBitmap tempNamedBitmap=(NamedBitmap) this.listView.SelectedItems[0].Tag;
				Common.Manager.ExportData(mStream.ToArray(), DataType.Management, tempNamedBitmap.FileName);
			}
			else
			{
				// A single image is exported with an empty name.
				Common.Manager.ExportData(mStream.ToArray(), DataType.Management, "");
			}
		}

		private void ctxItemExportFile_Click(object sender, EventArgs e)
		{
			Common.Manager.ExportSelectedNode();		
		}

		private void ctxItemAddBookmark_Click(object sender, EventArgs e)
		{
			if(this.listView.Visible)
			{
				if(this.listView.SelectedItems.Count!=0)
				{
					NamedBitmap tempNamedBitmap=(NamedBitmap) this.listView.SelectedItems[0].Tag;
					if(tempNamedBitmap!=null)
					{
						Common.BookmarkManager.Bookmark=null;
						Common.BookmarkManager.OnShowBookmarkDialog(tempNamedBitmap.Node);
					}
				}
				
			}
			else
			{
				Common.BookmarkManager.Bookmark=null;
				Common.BookmarkManager.OnShowBookmarkDialog();
			}

		}

		private void imageGalleryCtxMenu_Popup(object sender, EventArgs e)
		{
			if(this.listView.Visible)
			{
				// In list mode, export and bookmark need a selected thumbnail. Exporting the whole
				// file needs the selected value to be an ImageCard.
				this.ctxItemExportImage.Enabled = !(this.listView.SelectedItems.Count==0);
				this.ctxItemAddBookmark.Enabled = !(this.listView.SelectedItems.Count==0);
				if(Common.Manager.SelectedValue!=null)
					this.ctxItemExportFile.Enabled=Common.Manager.SelectedValue.Type.Equals(DataType.ImageCard);
				else
					this.ctxItemExportFile.Enabled=false;
			}
			else
			{
				// A single image that did not decode has nothing to export.
				this.ctxItemExportImage.Enabled = this.imageView.Image != null;
				this.ctxItemExportFile.Enabled = false;
				this.ctxItemAddBookmark.Enabled = true;
			}
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			if(this.listView.SelectedItems.Count!=0)
			{
				NamedBitmap tempNamedBitmap=(NamedBitmap) this.listView.SelectedItems[0].Tag;
				if(tempNamedBitmap!=null)
				{
					Common.Manager.SelectedNode=tempNamedBitmap.Node;
				}
			}
		}

		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			Common.Manager.OnHideBookmarksButtons();
		}

		#endregion


		#region Database Event Handlers

		/// <param name="node"></param>
		private void Data_NodeDeleting(Node node)
		{
			// Any node deletion marks the cached thumbnails as stale, so the next selection of a
			// device node rebuilds them.
			invalidData = true;
		}

		#endregion

	}


	#region ImageGallaryTreeNode

	/// <summary>
	/// Отображение иконок в галлерее
	/// </summary>
	public class ImageGalleryTreeNode : TreeNode
	{
		
		private Node node;

		public ImageGalleryTreeNode(Node node)
			:base(node.Title, 0, 0)
		{
			this.Node = node;
		}

		public Node Node
		{
			get { return this.node; }
			set { this.node = value; }
		}
	}
	#endregion

	public class Signature
	{
		private byte[] bytes=null;

		public Signature()
		{
		}

		public Signature(byte[] startBytes)
		{
			this.bytes=startBytes;
		}

		public int Length
		{
			get 
			{
				return bytes.Length;
			}
		}

		/// <summary>
		/// Returns the first offset at or after startPosition where the signature matches, or -1. A
		/// start at the last byte or beyond always gives -1.
		/// </summary>
		public int GetIndex(byte[] bData, int startPosition)
		{
			if (startPosition >= bData.Length-1)
				return -1;
			for (int i=startPosition; i<bData.Length; i++)
			{
				if (this.IsEqualBytes(bData, i)) return i;
			}
			return -1;
		}
		private bool IsEqualBytes(byte[] bData, int startPosition)
		{
			if (bData == null) 
				return false;

			// A signature with null bytes matches at every position. An empty array also matches
			// everywhere, because the loop below does not run.
			if (bytes == null) 
				return true;

			// A match that would run past the end of the data is rejected, so indexing within
			// bData stays in range.
			if ((bData.Length - startPosition) < bytes.Length) 
				return false;

			for (int i=0; i<bytes.Length; i++)
			{
				if (bData[i+startPosition] != bytes[i]) 
					return false;
			}
			return true;
		}
	}

	#region Image Document 

	public class ImageView : Panel
	{
		private PictureBox pictureBox;

		private void InitializeComponent()
		{
			this.pictureBox = new PictureBox();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(0, 0);
			this.pictureBox.Name = "pictureBox1";
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// ImageView
			// 
			this.AutoScroll=true;
			this.BackColor=System.Drawing.SystemColors.ControlLightLight;
			this.Controls.Add(this.pictureBox);
			this.ResumeLayout(false);
		}

		public ImageView()
		{
			this.InitializeComponent();
		}

		public System.Drawing.Image Image
		{
			get{return pictureBox.Image;}
			set
			{
				pictureBox.Image=value;
			}


			}
	}
	#endregion

	#region Data Image

	public class DataImage
	{
		private ImageCollection images;

		/// <summary>
		/// Runs every loader over the same bytes and appends the results in loader order: JPEG,
		/// GIF, PNG, TIFF, then BMP. The same bytes can be reported by more than one loader.
		/// </summary>
		public DataImage(byte[] bData)
		{
			SimpleSignatureLoader[] loaders = new SimpleSignatureLoader[5];
			loaders[0] = new JPEGLoader();
			loaders[1] = new GIFLoader();
			loaders[2] = new PNGLoader();
			loaders[3] = new TIFLoader();
			loaders[4] = new BMPLoader();

			images = new ImageCollection();

			for (int i =0; i<loaders.Length; i++)
			{
				ImageCollection tempImages = new ImageCollection();
				tempImages = loaders[i].GetImages(bData);
				foreach(ImageInfo item in tempImages)
				{
					images.Add(item);
				}
			}
		}

		public ImageCollection Item
		{
			get{return images;}
		}
	}
	#endregion

	#region Image Info

	public class ImageInfo
	{

		private byte[] data;

		private System.Drawing.Imaging.ImageFormat imageFormat;

		public ImageInfo(byte[] data, System.Drawing.Imaging.ImageFormat imageFormat)
		{
			this.data = data;
			this.imageFormat = imageFormat;
		}

		public byte[] Data
		{
			get
			{
				return (byte[])this.data;
			}
			set
			{
				this.data = value;
			}
		}

		public System.Drawing.Imaging.ImageFormat ImageFormat
		{
			get
			{
				return this.imageFormat;
			}
			set
			{
				this.imageFormat = value;
			}
		}
	}


	public class ImageCollection : RennoVia.Controls.Common.CollectionWithEvents
	{
		public ImageInfo Add(ImageInfo value)
		{
			this.List.Add(value);
			return value;
		}
		public void Remove(ImageInfo value)
		{
			this.List.Remove(value);
		}
		public void Insert(int index, ImageInfo value) 
		{
			this.List.Insert(index, value);
		}
		public bool Contains(ImageInfo value) 
		{
			return this.List.Contains(value);
		}
		public ImageInfo this[int index]
		{
			get
			{
				// An index of -1 or one past the end returns null instead of throwing; other
				// negative values still reach the list.
				if(index==-1 || index>=this.Count)
				{
					return null;
				}
				return (ImageInfo) this.List[index];
			}
		}
		public int IndexOf(ImageInfo value) 
		{
			return this.List.IndexOf(value);
		}
	}
	#endregion

	#region Loaders

	public abstract class SimpleSignatureLoader
	{
		protected System.Drawing.Imaging.ImageFormat imageFormat;
		
		protected Signature startSignature = null;

		protected Signature endSignature = null;

		public SimpleSignatureLoader()
		{
		}

		/// <summary>
		/// Cuts out each block from a start signature to the nearest end signature. If the block
		/// does not decode, it extends to the next end signature and tries again, until an image
		/// decodes or the data runs out.
		/// </summary>
		public virtual ImageCollection GetImages(byte[] bData)
		{
			ImageCollection images = new ImageCollection();
			int startIndex = startSignature.GetIndex(bData, 0);
			while(startIndex != -1)
			{
				// The end signature is searched from one byte past the start, so it cannot match
				// on top of the start byte itself; the slice then includes the end signature
				// bytes.
				int endIndex = endSignature.GetIndex(bData, startIndex+1);
				if (endIndex == -1)
					break;
				else
					endIndex += endSignature.Length;

				byte[] data = new byte[endIndex - startIndex];
				Array.Copy(bData, startIndex, data, 0, (endIndex - startIndex));

				while(!CheckImage(data))
				{
					endIndex = endSignature.GetIndex(bData, endIndex+1);
					// If no later end signature makes the image decode, the images found so far
					// are returned and the rest of the data is not scanned.
					if (endIndex == -1)
						return images;
					else
						endIndex += endSignature.Length;

					data = new byte[endIndex - startIndex];
					Array.Copy(bData, startIndex, data, 0, (endIndex - startIndex));				
				}
				ImageInfo image = new ImageInfo(data, this.imageFormat);
				images.Add(image);
				// The next start is searched after the accepted image, so signatures that appear
				// inside that image are not reported as separate images.
				startIndex = startSignature.GetIndex(bData, endIndex);
			}
			return images;
		}
	
		/// <summary>
		/// An image counts as valid only when GDI+ can decode it and CanBeDisplayed accepts it; any
		/// exception counts as invalid.
		/// </summary>
		protected bool CheckImage(byte[] buffer)
		{
			bool fOk = false;
			System.Drawing.Bitmap bmpTest = null;
			try
			{
				System.IO.MemoryStream mt = new System.IO.MemoryStream(buffer);
				bmpTest = new System.Drawing.Bitmap(mt);
				fOk = Common.ImageGalleryManager.CanBeDisplayed(bmpTest);
			}
			catch
			{
				fOk = false;
			}
			return fOk;
			
		}
	
		public System.Drawing.Imaging.ImageFormat ImageFormat
		{
			get
			{
				return this.imageFormat;
			}
			set
			{
				this.imageFormat = value;
			}
		}
	}

	public class JPEGLoader : SimpleSignatureLoader
	{
		public JPEGLoader() : base()
		{
			this.startSignature = new Signature(new byte[] {255, 216, 255});
			this.endSignature = new Signature(new byte[] {255, 217});
			this.imageFormat=System.Drawing.Imaging.ImageFormat.Jpeg;
		}

	}

	public class BMPLoader : SimpleSignatureLoader
	{
		/// <summary>
		/// Scans for the two-byte start signature, reads a length after it, clamps that length to
		/// the remaining input and keeps the slice only if it decodes and can be displayed.
		/// </summary>
		public BMPLoader() :base()
		{
			this.startSignature = new Signature(new byte[] {66, 77});
			this.endSignature = new Signature(new byte[] {});
			this.imageFormat=System.Drawing.Imaging.ImageFormat.Bmp;
		}

		public override ImageCollection GetImages(byte[] bData)
		{
			ImageCollection images = new ImageCollection();
			byte[] data;
			int startIndex = startSignature.GetIndex(bData, 0);
			while(startIndex != -1)
			{
				// A length of zero or less, including the -1 returned when fewer than four length
				// bytes remain, skips ahead by one byte instead of taking a slice.
				int length = (int) GetLengthBMP(bData, startIndex);
				if(length>0)
				{
					// The length comes from the data itself, so it is clamped to the bytes that
					// remain; otherwise Array.Copy would read past the end of the array.
					if(length>(bData.Length - startIndex))
					{
						length = (bData.Length - startIndex);
					}
					data = new byte[length];
					Array.Copy(bData, startIndex, data, 0, length);
					if(CheckImage(data))
					{
						ImageInfo image = new ImageInfo(data, System.Drawing.Imaging.ImageFormat.Bmp);
						images.Add(image);
					}

					// The next search starts right after the slice, so a BMP that begins at the
					// end of the previous one is found.
					startIndex = startSignature.GetIndex(bData, startIndex+length);
				}
					else
					{
						startIndex = startSignature.GetIndex(bData, startIndex+1);
					}
			}
			return images;
		}

		private long GetLengthBMP(byte[] bData, int index)
		{
			int endIndex = 0;
			// Skips the two signature bytes. The length field is the next four bytes.
			index += 2;
			endIndex = index + 4;
			// When fewer than four bytes remain, -1 is returned.
			if(endIndex > bData.Length) return -1;

			byte[] length =new byte[(endIndex-index)];
			Array.Copy(bData, index, length, 0, (endIndex-index));
			// The bytes are reversed so the value is read least significant byte first; for
			// example 36 10 becomes 10 36, or 0x1036 = 4134.
			Array.Reverse(length);
			return ConvertData(length);
		}

		/// <summary>
		/// Converts the bytes to hex text, two digits per byte, and sums each digit times a power
		/// of 16. For bytes 0x10 0x36 the text is "1036" and the result is 4134.
		/// </summary>
		private long ConvertData(byte[] buffer)
		{
			string sTemp = string.Empty;

			long result = 0;
			for(int i=0; i<buffer.Length; i++)
			{
				sTemp +=  Uri.HexEscape(((char) buffer[i])).Substring(1,2);
			}
			for (int i = 0; i< sTemp.Length; i++)
			{
				int firstValue = Uri.FromHex(sTemp[i]);
				// Math.Pow is cast to int, so digit weights beyond the int range do not give a
				// correct result when more than about seven hex digits are read.
				int secondValue = (int) Math.Pow(16, ((sTemp.Length-1)-i));
				result = result + (firstValue*secondValue);
			}
			return result;
		}

	}

	public class GIFLoader : SimpleSignatureLoader
	{
		public GIFLoader() : base()
		{
			this.startSignature = new Signature(new byte[] {71, 73, 70});
			this.endSignature = new Signature(new byte[] {0, 59});
			this.imageFormat=System.Drawing.Imaging.ImageFormat.Gif;
		}

	}

	public class PNGLoader : SimpleSignatureLoader
	{
		public PNGLoader() : base()
		{
			this.startSignature = new Signature(new byte[] {137, 80, 78, 71});
			this.endSignature = new Signature(new byte[] {73, 69, 78, 68, 174, 66, 96, 130});
			this.imageFormat=System.Drawing.Imaging.ImageFormat.Png;
		}
	}

	public class PCXLoader : SimpleSignatureLoader
	{
		public PCXLoader() : base()
		{
			this.startSignature = new Signature(new byte[] {10, 5, 1, 8});
			this.endSignature = new Signature(new byte[] {});
		}

	}

	public class TIFLoader : SimpleSignatureLoader
	{
		public TIFLoader() : base()
		{
			this.startSignature = new Signature(new byte[] {73, 73, 42});
			this.endSignature = new Signature(new byte[] {1, 0, 0, 0, 0, 0, 0});
			this.imageFormat=System.Drawing.Imaging.ImageFormat.Tiff;
		}
	}




	#endregion

}

/*
 * Builds the main frame's toolbar from embedded bitmap resources and keeps its case-dependent
 * tools enabled only while a database is open. The constructor adds tools with fixed IDs, disables
 * the dependent ones, realizes the bar, and then subscribes to the static Model database events.
 * Those handlers switch IDs 6, 8, 9, 10 and 13 on or off together, while tools 0, 1, 2 and 14 stay
 * enabled.
 */
using System;
using System.Drawing;
using System.IO;

using wx;

using DS.Common;

namespace GALRALIX.GUI.WXNET
{
	//=================================================
	public class MainToolBar
	{
		//=================================================
		#region Properties
			private wx.ToolBar  _toolBar = null;
		#endregion

		//=================================================
		public MainToolBar(MainFrame parent)
		{
			// Create the tool-bar
			this._toolBar = parent.CreateToolBar();

			// The tool IDs are not consecutive, and EnableAllTools and DisableAllTools repeat
			// these same literal numbers, so changing an ID here means changing it there too.
			this._toolBar.AddTool(0,  GetBitmap("New.bmp"),"Create new case");
			this._toolBar.AddTool(1,  GetBitmap("Open.bmp"),"Open Case");
			this._toolBar.AddTool(2,  GetBitmap("Save.bmp"),"Save Case");
			this._toolBar.AddTool(6,  GetBitmap("Report.bmp"),"Generate report");
			this._toolBar.AddSeparator();
			this._toolBar.AddTool(8,  GetBitmap("Copy.bmp"),"Copy");
			this._toolBar.AddSeparator();
			this._toolBar.AddTool(9,  GetBitmap("Find.bmp"),"Find");
			this._toolBar.AddTool(10, GetBitmap("Bookmark.bmp"),"Add bookmark");
			this._toolBar.AddSeparator();		
			this._toolBar.AddTool(13, GetBitmap("Acquisition.bmp"),"Acquisition wizard");
			this._toolBar.AddSeparator();				
			this._toolBar.AddTool(14, GetBitmap("Options.bmp"),"Options");

			// Enable/disable tools 
			this.DisableAllTools();						

			// Realize is called only after every tool is added and its initial state set, because
			// wx toolbars lay out added tools only when realized.
			this._toolBar.Realize();

			// create hook
			Model.DatabaseCreated += new GALRALIX.DatabaseModel.Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
			// These are static events, so the Model keeps a reference to this toolbar through the
			// subscriptions.
			Model.DatabaseOpened  += new GALRALIX.DatabaseModel.Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
			Model.DatabaseClosed  += new GALRALIX.DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
		}
	

		//=================================================
		private wx.Bitmap GetBitmap(string path)
		{
			// The whole resource stream is read into memory, and wx works out the image format
			// from the bytes because BITMAP_TYPE_ANY is used.
			System.IO.Stream s = ResourceManager.GetImageResourceStream(path);
			
			// Sizing the buffer from Length requires a stream that reports its length.
			byte[] b = new Byte[s.Length];
			s.Read(b, 0, (int) s.Length);

			wx.Image img = new wx.Image(b, wx.BitmapType.wxBITMAP_TYPE_ANY);

			return new wx.Bitmap(img);
		}


		//=================================================
		private void EnableAllTools()
		{
			// These are the same five IDs as in DisableAllTools; keep both lists in sync.
			this._toolBar.EnableTool(6,  true);	
			this._toolBar.EnableTool(8,  true);
			this._toolBar.EnableTool(9,  true);
			this._toolBar.EnableTool(10, true);
			this._toolBar.EnableTool(13, true);
		}

		//=================================================
		private void DisableAllTools()
		{
			this._toolBar.EnableTool(6,  false);	
			this._toolBar.EnableTool(8,  false);
			this._toolBar.EnableTool(9,  false);
			this._toolBar.EnableTool(10, false);
			this._toolBar.EnableTool(13, false);
		}

		//=================================================
		private void Model_DatabaseCreated(object sender, EventArgs e)
		{
			// Creating and opening a database both enable the same set of tools.
			this.EnableAllTools();						
		}

		//=================================================
		private void Model_DatabaseOpened(object sender, EventArgs e)
		{
			this.EnableAllTools();						
		}

		//=================================================
		private void Model_DatabaseClosed(object sender, EventArgs e)
		{
			this.DisableAllTools();						
		}
	}
}

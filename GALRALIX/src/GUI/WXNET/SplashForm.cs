/*
 * Shows a splash dialog with an embedded bitmap and a status line, and hands control on to the
 * main form when it closes. The image is read from a resource stream into a wx.Image, and SetText
 * updates the label during startup. ShowDialog is not modal: it shows the window and returns OK at
 * once, so the caller carries on while the splash stays up.
 */
using System;
using System.Drawing;

using wx;

using DS.Common;
using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.Common;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.GUI.WXNET
{
	//=================================================
	/// <summary>
	/// Wrapper for wx.NET SplashForm (actually wx.NET.Dialog)
	/// </summary>
	public class SplashForm : wx.Dialog, ISplashForm
	{

		private Panel panel;
		private StaticBitmap picture;
		private StaticText label;

		//=============================
		private void InitializeComponent()
		{
			System.IO.Stream s = ResourceManager.GetImageResourceStream("splash.bmp", GALRALIX.Common.Service);
			
			byte[] b = new Byte[s.Length];
			s.Read(b, 0, (int) s.Length);

			wx.Image img = new wx.Image(
				b, 
				wx.BitmapType.wxBITMAP_TYPE_ANY);

			this.panel = new Panel(this);
			this.picture = new StaticBitmap(this.panel, new wx.Bitmap(img));
			this.label = new StaticText(this.panel, "");

			// 
			// panel
			// 
			this.panel.Position = new Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new Size(344, 288);
			// 
			// picture
			// 
			this.picture.Position = new Point(10, 10);
			this.picture.Name = "picture";
			this.picture.Size = new Size(322, 234);
			// 
			// label
			// 
			this.label.Position = new Point(10, 244);
			this.label.Name = "label";
			this.label.Size = new Size(322, 32);
			this.label.Label = ResourceManager.GetString("SplashForm.label.Text");
			// 
			// SplashForm
			// 
			this.ClientSize = new Size(344, 288);
			this.Name = "SplashForm";
		}

		public SplashForm(wx.Window parent)
			:
			base(parent, "", wxDefaultPosition, wxDefaultSize, 8388608L)
		{
			this.InitializeComponent();
			this.Closing += new EventListener(this.SplashForm_Closing);
		}

		//=============================
		protected void SplashForm_Closing(object sender, Event e)
		{
			// Skip lets wx's default close processing continue after this handler.
			e.Skip();
		}


        //=============================
        /// <summary>
        /// Similar to WinForms ShowDialog();
        /// </summary>
        /// <returns></returns>
        public GALRALIX.GUI.Common.DialogResult ShowDialog()
		{
			this.Show();
			return DialogResult.OK;
		}

		//=============================
		public void Close()
		{
			// The base close runs first and OnMainFormShow second, so the main form starts only
			// after the splash has been told to close.
			base.Close();

			// Call delegate to initialize main form
			ManagerProxy.Instance.OnMainFormShow();
		}


		//=============================
		public bool Visible
		{
			get
			{
				return this.IsShown;
			}
			set
			{
				this.Show(value);
			}
		}

	    //=============================
		/// <summary>
		/// 
		/// </summary>
		/// <param name="text"></param>
		public void SetText(string text)
		{
			this.label.Label = text;
		}

		//=============================
		public new void Update()
		{
			base.Update();
		}
	}
}

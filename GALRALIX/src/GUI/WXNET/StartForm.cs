/*
 * A modal dialog that asks whether to create a new database or open an existing one. ShowDialog
 * runs ShowModal and translates the wx return code. OK stores the radio selection and ends the
 * modal loop with 5100, while Close ends it with 5101 and leaves Selection unchanged.
 */
using System.Drawing;

using wx;

using DS.Common;
using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.Common;
using GALRALIX.GUI.WXNET.Translate;

namespace GALRALIX.GUI.WXNET
{
	/// <summary>
	/// Wrapper for wx.NET StartForm (actually wx.NET.Dialog)
	/// </summary>
	public class StartForm : wx.Dialog, IStartForm
	{
        #region GUI controls
        private wx.Panel mainPanel;
        private wx.StaticText labelQuest;
        private wx.RadioBox  radioBoxChoices;
        private wx.Button buttonOK;
        private wx.Button buttonClose;
        #endregion

        /// <summary>
        /// Stays New unless OK is pressed, because the Close button never writes it.
        /// </summary>
        StartFormSelection selection = StartFormSelection.New;

        #region Constructors
        //=============================
        public StartForm(wx.Window parent)
			:
			base(parent, "Initial choice")
		{
			// Create all widgets
			this.InitializeComponent();
		}
        #endregion

        #region InitializeComponent
        //=============================
        private void InitializeComponent()
		{
			this.mainPanel = new wx.Panel(this);

			this.buttonClose = new wx.Button(this.mainPanel, "Close");
			this.buttonOK  = new wx.Button(this.mainPanel,  "OK");
			this.labelQuest = new wx.StaticText(this.mainPanel, "Make your initial choice");

			// 
			// mainPanel
			// 
			this.mainPanel.Position = new Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = this.ClientSize;
			// 
			// buttonClose
			// 
			this.buttonClose.Position = new Point(208, 176);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new Size(96, 23);
			this.buttonClose.Click += new EventListener(this.buttonClose_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.Position = new Point(64, 176);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(96, 24);
			this.buttonOK.Click += new EventListener(this.buttonOK_Click);
			// 
			// labelQuest
			// 
			this.labelQuest.Position = new Point(24, 16);
			this.labelQuest.Name = "labelQuest";
			this.labelQuest.Size = new Size(312, 23);
			this.labelQuest.Label = "What is your initial choice ?";
			// 
			// radioBoxChoices
			// 
			this.radioBoxChoices = new wx.RadioBox(this.mainPanel,"", new Point(64, 48), 
				                                         new Size(240, 112),
														 new string[2] 
														{"Create new database",
														 "Open an existing database"},
														 2, 8);
			this.radioBoxChoices.Name = "radioBoxChoices";
			
			// 
			// StartForm
			// 
			this.ClientSize = new Size(370, 218);
			this.Name = "StartForm";
			this.Title = "Initial action";
	    }
        #endregion

        #region StartForm interface
        //=============================
        public void Close()
		{
			base.Close();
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
		/// Similar to WinForms ShowDialog();
		/// </summary>
		/// <returns></returns>
		public GALRALIX.GUI.Common.DialogResult ShowDialog()
		{
			// The result is the code passed to EndModal by the button handlers, translated by
			// Translate.DialogResult.
			return Translate.DialogResult.ToCommon(this.ShowModal());
		}

		//=============================
		private void buttonClose_Click(object sender, Event e)
		{
			this.EndModal(5101); // Return NOT OK
		}


		//=============================
		/// <summary>
		/// Make current selection accessible
		/// </summary>
		public StartFormSelection Selection
		{
			get
			{
				return this.selection;
			}
		}


		//=============================
		private void buttonOK_Click(object sender, Event e)
		{
			// The radio index is cast straight to the enum, so the order of the choices (0 =
			// create, 1 = open) must match the order of StartFormSelection's members.
			this.selection = (StartFormSelection) this.radioBoxChoices.Selection;
			this.EndModal(5100); // Return OK
		}	
        #endregion
	}
}

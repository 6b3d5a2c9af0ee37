/*
 * Shows a fixed startup dialog that asks whether to create a new database or open an existing one,
 * and exposes the answer through Selection. The radio-button handlers keep the selection field in
 * step with the checked button. ShowDialog runs the form modally and converts the WinForms result
 * to the common DialogResult type. Each time the form closes, ManagerProxy.Instance is notified.
 */
using System;
using GALRALIX.GUI.Common;
using System.Windows.Forms;
using System.Drawing;

namespace GALRALIX.GUI.MWF
{
	/// <summary>
	/// Заставка программы с предложением выбрать открытие существующей
	/// или создание новой базы данных.
	/// </summary>
	public class StartForm :  System.Windows.Forms.Form, GALRALIX.GUI.Interfaces.IStartForm, GALRALIX.GUI.Interfaces.IDialog
	{
		private System.Windows.Forms.Panel mainPanel;
		private System.Windows.Forms.GroupBox groupBoxChoices;
		private System.Windows.Forms.RadioButton radioButtonOpen;
		private System.Windows.Forms.RadioButton radioButtonNew;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonClose;
		/// <summary>
		/// Starts as New to match radioButtonNew, which InitializeComponent checks initially, so
		/// Selection is right even if no handler fires.
		/// </summary>
		private GALRALIX.GUI.Common.StartFormSelection selection = GALRALIX.GUI.Common.StartFormSelection.New;
		private System.Windows.Forms.Label labelQuest;
		
		private System.ComponentModel.Container components = null;
		
		public StartForm()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mainPanel = new System.Windows.Forms.Panel();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelQuest = new System.Windows.Forms.Label();
			this.groupBoxChoices = new System.Windows.Forms.GroupBox();
			this.radioButtonNew = new System.Windows.Forms.RadioButton();
			this.radioButtonOpen = new System.Windows.Forms.RadioButton();
			this.mainPanel.SuspendLayout();
			this.groupBoxChoices.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add(this.buttonClose);
			this.mainPanel.Controls.Add(this.buttonOK);
			this.mainPanel.Controls.Add(this.labelQuest);
			this.mainPanel.Controls.Add(this.groupBoxChoices);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new System.Drawing.Size(370, 218);
			this.mainPanel.TabIndex = 0;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point(208, 176);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(96, 23);
			this.buttonClose.TabIndex = 5;
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(64, 176);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(96, 24);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			// 
			// labelQuest
			// 
			this.labelQuest.Location = new System.Drawing.Point(24, 16);
			this.labelQuest.Name = "labelQuest";
			this.labelQuest.Size = new System.Drawing.Size(312, 23);
			this.labelQuest.TabIndex = 1;
			this.labelQuest.Text = "What is your initial choice ?";
			this.labelQuest.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// groupBoxChoices
			// 
			this.groupBoxChoices.Controls.Add(this.radioButtonNew);
			this.groupBoxChoices.Controls.Add(this.radioButtonOpen);
			this.groupBoxChoices.Location = new System.Drawing.Point(64, 48);
			this.groupBoxChoices.Name = "groupBoxChoices";
			this.groupBoxChoices.Size = new System.Drawing.Size(240, 112);
			this.groupBoxChoices.TabIndex = 0;
			this.groupBoxChoices.TabStop = false;
			// 
			// radioButtonNew
			// 
			this.radioButtonNew.Checked = true;
			this.radioButtonNew.Location = new System.Drawing.Point(40, 24);
			this.radioButtonNew.Name = "radioButtonNew";
			this.radioButtonNew.Size = new System.Drawing.Size(160, 24);
			this.radioButtonNew.TabIndex = 1;
			this.radioButtonNew.TabStop = true;
			this.radioButtonNew.Text = "Create new database";
			this.radioButtonNew.CheckedChanged += new System.EventHandler(this.radioButtonNew_CheckedChanged);
			// 
			// radioButtonOpen
			// 
			this.radioButtonOpen.Location = new System.Drawing.Point(40, 64);
			this.radioButtonOpen.Name = "radioButtonOpen";
			this.radioButtonOpen.Size = new System.Drawing.Size(160, 24);
			this.radioButtonOpen.TabIndex = 0;
			this.radioButtonOpen.Text = "Open an existing database";
			this.radioButtonOpen.CheckedChanged += new System.EventHandler(this.radioButtonOpen_CheckedChanged);
			// 
			// StartForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(370, 218);
			this.Controls.Add(this.mainPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "StartForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Initial action";
			this.mainPanel.ResumeLayout(false);
			this.groupBoxChoices.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		#region  IDialog 
		
		/// <summary>
		/// реализация IDialog
		/// </summary>
		public GALRALIX.GUI.Common.DialogResult ShowDialog() 
		{
			// base.ShowDialog blocks until the form closes, and its result is then translated.
			return GALRALIX.GUI.MWF.Translate.DialogResult.ToCommon(base.ShowDialog());
		}
		#endregion

		#region  IStartForm 
		private void radioButtonNew_CheckedChanged(object sender, System.EventArgs e)
		{
			// CheckedChanged fires both when a button becomes checked and when it is unchecked, so
			// the guard lets only the newly checked button set selection.
			if(this.radioButtonNew.Checked)
			{
				this.selection = GALRALIX.GUI.Common.StartFormSelection.New;
			}
		}

		private void radioButtonOpen_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.radioButtonOpen.Checked)
			{
				this.selection = GALRALIX.GUI.Common.StartFormSelection.Open;
			}
		}
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);
			// Runs after base handling, so the manager hears of the close whichever button ended
			// the dialog.
			ManagerProxy.Instance.OnStartFormClosed();
		}
		public GALRALIX.GUI.Common.StartFormSelection Selection
		{
			get
			{
				return this.selection;
			}
		}

		/// <summary>
		/// The explicit interface members forward to the Form's own Close and Visible.
		/// </summary>
		void GALRALIX.GUI.Interfaces.IDialog.Close() 
		{
			Close();
		}

		bool GALRALIX.GUI.Interfaces.IDialog.Visible
		{
			get
			{
				return Visible;
            }
            set
            {
				Visible=value;
			}
		}
		#endregion
	}
}

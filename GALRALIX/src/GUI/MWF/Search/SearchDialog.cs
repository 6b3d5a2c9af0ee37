/*
 * A Windows Forms dialog that loads the shared Manager.SearchParameters into its controls when it
 * is built, lets the user enter a text or hex pattern, and writes the controls back into those
 * parameters before asking Manager to search. The text and hex editors mirror each other's bytes.
 * A second button shows or hides a file-name panel and resizes the form to match. Control handlers
 * mark the dialog as changed and re-run the Check methods that enable or disable the search button
 * and options. The changed flag is sent with each search and cleared afterwards, and closing the
 * form notifies Manager.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using RennoVia.Controls;

#endregion

namespace GALRALIX.GUI.MWF.Search
{
	/// <summary>
	///		Summary description for SearchDialog.
	/// </summary>
	public class SearchDialog : System.Windows.Forms.Form,
								GALRALIX.GUI.Interfaces.IDialog
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Button buttonSearch;
		private System.Windows.Forms.Button buttonInFiles;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.CheckBox checkBoxMatchCase;
		private System.Windows.Forms.CheckBox checkBoxMatchWholeWord;
		private System.Windows.Forms.CheckBox checkBoxSearchUp;
		private System.Windows.Forms.CheckBox checkBoxUse;
		private System.Windows.Forms.ComboBox comboBoxUse;
		private System.Windows.Forms.GroupBox groupBoxSearch;
		private System.Windows.Forms.RadioButton radioButtonWholeWorkpace;
		private System.Windows.Forms.RadioButton radioButtonCurrentDevice;
		private System.Windows.Forms.RadioButton radioButtonCurrentFile;
		private System.Windows.Forms.TextBox textBoxFile;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageText;
		private System.Windows.Forms.TabPage tabPageHex;
		private RennoVia.Controls.HexView.HexStringEdit textBoxText;
		private System.Windows.Forms.Label labelFiles;
		private System.Windows.Forms.CheckBox checkBoxOnlyFiles;
		private System.Windows.Forms.Label labelWhatThatText;
		private System.Windows.Forms.Label labelWhatThatHex;
		private RennoVia.Controls.HexView.HexByteEdit textBoxHex;
		private System.Windows.Forms.Panel panelSearchFiles;
		/// <summary>
		/// Set by the three region radio-button handlers; SetCurrentParameters copies it into
		/// SearchParameters.SearchRegion.
		/// </summary>
		private SearchRegion searchRegion;

		/// <summary>
		///		Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True while the file panel is hidden and false while it is shown, the reverse of
		/// SearchParameters.InFiles; CheckInFiles flips it on every call.
		/// </summary>
		private bool inFiles = true;
		/// <summary>
		/// Set by most control handlers and cleared after each search, so SearchParameters.Changes
		/// tells the manager whether anything was edited since the previous search; the search-up
		/// box does not set it.
		/// </summary>
		private bool changes = false;

		public SearchDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Init reads and sets the controls created above, so it has to follow
			// InitializeComponent.
			Init();
		}

		#region Windows Form Designer generated code
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonInFiles = new System.Windows.Forms.Button();
			this.buttonSearch = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageText = new System.Windows.Forms.TabPage();
			this.labelWhatThatText = new System.Windows.Forms.Label();
			this.textBoxText = new RennoVia.Controls.HexView.HexStringEdit();
			this.tabPageHex = new System.Windows.Forms.TabPage();
			this.labelWhatThatHex = new System.Windows.Forms.Label();
			this.textBoxHex = new RennoVia.Controls.HexView.HexByteEdit();
			this.panelSearchFiles = new System.Windows.Forms.Panel();
			this.checkBoxOnlyFiles = new System.Windows.Forms.CheckBox();
			this.labelFiles = new System.Windows.Forms.Label();
			this.textBoxFile = new System.Windows.Forms.TextBox();
			this.panel4 = new System.Windows.Forms.Panel();
			this.groupBoxSearch = new System.Windows.Forms.GroupBox();
			this.radioButtonCurrentFile = new System.Windows.Forms.RadioButton();
			this.radioButtonCurrentDevice = new System.Windows.Forms.RadioButton();
			this.radioButtonWholeWorkpace = new System.Windows.Forms.RadioButton();
			this.comboBoxUse = new System.Windows.Forms.ComboBox();
			this.checkBoxUse = new System.Windows.Forms.CheckBox();
			this.checkBoxSearchUp = new System.Windows.Forms.CheckBox();
			this.checkBoxMatchWholeWord = new System.Windows.Forms.CheckBox();
			this.checkBoxMatchCase = new System.Windows.Forms.CheckBox();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPageText.SuspendLayout();
			this.tabPageHex.SuspendLayout();
			this.panelSearchFiles.SuspendLayout();
			this.panel4.SuspendLayout();
			this.groupBoxSearch.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.buttonClose);
			this.panel1.Controls.Add(this.buttonInFiles);
			this.panel1.Controls.Add(this.buttonSearch);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(434, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(80, 184);
			this.panel1.TabIndex = 0;
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(0, 90);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.TabIndex = 2;
			this.buttonClose.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.buttonClose.Text" );
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonInFiles
			// 
			this.buttonInFiles.Location = new System.Drawing.Point(0, 60);
			this.buttonInFiles.Name = "buttonInFiles";
			this.buttonInFiles.TabIndex = 1;
			this.buttonInFiles.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.buttonInFiles.Text" );
			this.buttonInFiles.Click += new System.EventHandler(this.buttonInFiles_Click);
			// 
			// buttonSearch
			// 
			this.buttonSearch.Location = new System.Drawing.Point(0, 30);
			this.buttonSearch.Name = "buttonSearch";
			this.buttonSearch.TabIndex = 0;
			this.buttonSearch.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.buttonSearch.Text" );
			this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.tabControl);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(434, 54);
			this.panel2.TabIndex = 1;
			// 
			// tabControl
			// 
			this.tabControl.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tabControl.Controls.Add(this.tabPageText);
			this.tabControl.Controls.Add(this.tabPageHex);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(434, 54);
			this.tabControl.TabIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPageText
			// 
			this.tabPageText.Controls.Add(this.labelWhatThatText);
			this.tabPageText.Controls.Add(this.textBoxText);
			this.tabPageText.Location = new System.Drawing.Point(4, 25);
			this.tabPageText.Name = "tabPageText";
			this.tabPageText.Size = new System.Drawing.Size(426, 25);
			this.tabPageText.TabIndex = 0;
			this.tabPageText.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.tabPageText.Text" );
			// 
			// labelWhatThatText
			// 
			this.labelWhatThatText.Location = new System.Drawing.Point(0, 8);
			this.labelWhatThatText.Name = "labelWhatThatText";
			this.labelWhatThatText.Size = new System.Drawing.Size(56, 16);
			this.labelWhatThatText.TabIndex = 1;
			this.labelWhatThatText.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.labelWhatThatText.Text" );
			// 
			// textBoxText
			// 
			this.textBoxText.HexData = new byte[0];
			this.textBoxText.Location = new System.Drawing.Point(56, 5);
			this.textBoxText.Name = "textBoxText";
			this.textBoxText.Size = new System.Drawing.Size(368, 20);
			this.textBoxText.TabIndex = 0;
			this.textBoxText.Text = "";
			this.textBoxText.TextChanged += new System.EventHandler(this.textBoxText_TextChanged);
			// 
			// tabPageHex
			// 
			this.tabPageHex.Controls.Add(this.labelWhatThatHex);
			this.tabPageHex.Controls.Add(this.textBoxHex);
			this.tabPageHex.Location = new System.Drawing.Point(4, 25);
			this.tabPageHex.Name = "tabPageHex";
			this.tabPageHex.Size = new System.Drawing.Size(426, 25);
			this.tabPageHex.TabIndex = 1;
			this.tabPageHex.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.tabPageHex.Text" );
			// 
			// labelWhatThatHex
			// 
			this.labelWhatThatHex.Location = new System.Drawing.Point(0, 8);
			this.labelWhatThatHex.Name = "labelWhatThatHex";
			this.labelWhatThatHex.Size = new System.Drawing.Size(56, 16);
			this.labelWhatThatHex.TabIndex = 1;
			this.labelWhatThatHex.Text = this.labelWhatThatText.Text;
			// 
			// textBoxHex
			// 
			this.textBoxHex.ErrorInvalid = false;
			this.textBoxHex.HexData = new byte[0];
			this.textBoxHex.InputChar = '_';
			this.textBoxHex.InputMask = "HH";
			this.textBoxHex.Location = new System.Drawing.Point(56, 5);
			this.textBoxHex.MaxLength = 2;
			this.textBoxHex.Name = "textBoxHex";
			this.textBoxHex.Size = new System.Drawing.Size(368, 20);
			this.textBoxHex.StdInputMask = RennoVia.Controls.Common.MaskedEdit.InputMaskType.Hex;
			this.textBoxHex.TabIndex = 0;
			this.textBoxHex.TextChanged += new System.EventHandler(this.textBoxHex_TextChanged);
			// 
			// panelSearchFiles
			// 
			this.panelSearchFiles.Controls.Add(this.checkBoxOnlyFiles);
			this.panelSearchFiles.Controls.Add(this.labelFiles);
			this.panelSearchFiles.Controls.Add(this.textBoxFile);
			this.panelSearchFiles.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelSearchFiles.Location = new System.Drawing.Point(0, 54);
			this.panelSearchFiles.Name = "panelSearchFiles";
			this.panelSearchFiles.Size = new System.Drawing.Size(434, 36);
			this.panelSearchFiles.TabIndex = 2;
			// 
			// checkBoxOnlyFiles
			// 
			this.checkBoxOnlyFiles.Location = new System.Drawing.Point(60, 20);
			this.checkBoxOnlyFiles.Name = "checkBoxOnlyFiles";
			this.checkBoxOnlyFiles.Size = new System.Drawing.Size(104, 16);
			this.checkBoxOnlyFiles.TabIndex = 2;
			this.checkBoxOnlyFiles.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.checkBoxOnlyFiles.Text" );
			this.checkBoxOnlyFiles.CheckedChanged += new System.EventHandler(this.checkBoxOnlyFiles_CheckedChanged);
			// 
			// labelFiles
			// 
			this.labelFiles.Location = new System.Drawing.Point(5, 3);
			this.labelFiles.Name = "labelFiles";
			this.labelFiles.Size = new System.Drawing.Size(52, 16);
			this.labelFiles.TabIndex = 1;
			this.labelFiles.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.labelFiles.Text" );
			// 
			// textBoxFile
			// 
			this.textBoxFile.Location = new System.Drawing.Point(60, 0);
			this.textBoxFile.Name = "textBoxFile";
			this.textBoxFile.Size = new System.Drawing.Size(368, 20);
			this.textBoxFile.TabIndex = 0;
			this.textBoxFile.Text = "";
			this.textBoxFile.TextChanged += new System.EventHandler(this.textBoxFile_TextChanged);
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.groupBoxSearch);
			this.panel4.Controls.Add(this.comboBoxUse);
			this.panel4.Controls.Add(this.checkBoxUse);
			this.panel4.Controls.Add(this.checkBoxSearchUp);
			this.panel4.Controls.Add(this.checkBoxMatchWholeWord);
			this.panel4.Controls.Add(this.checkBoxMatchCase);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.Location = new System.Drawing.Point(0, 90);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(434, 94);
			this.panel4.TabIndex = 3;
			// 
			// groupBoxSearch
			// 
			this.groupBoxSearch.Controls.Add(this.radioButtonCurrentFile);
			this.groupBoxSearch.Controls.Add(this.radioButtonCurrentDevice);
			this.groupBoxSearch.Controls.Add(this.radioButtonWholeWorkpace);
			this.groupBoxSearch.Location = new System.Drawing.Point(272, 0);
			this.groupBoxSearch.Name = "groupBoxSearch";
			this.groupBoxSearch.Size = new System.Drawing.Size(158, 76);
			this.groupBoxSearch.TabIndex = 5;
			this.groupBoxSearch.TabStop = false;
			this.groupBoxSearch.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.groupBoxSearch.Text" );
			// 
			// radioButtonCurrentFile
			// 
			this.radioButtonCurrentFile.Location = new System.Drawing.Point(16, 55);
			this.radioButtonCurrentFile.Name = "radioButtonCurrentFile";
			this.radioButtonCurrentFile.Size = new System.Drawing.Size(126, 17);
			this.radioButtonCurrentFile.TabIndex = 2;
			this.radioButtonCurrentFile.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.radioButtonCurrentFile.Text" );
			this.radioButtonCurrentFile.CheckedChanged += new System.EventHandler(this.radioButtonCurrentFile_CheckedChanged);
			// 
			// radioButtonCurrentDevice
			// 
			this.radioButtonCurrentDevice.Location = new System.Drawing.Point(16, 35);
			this.radioButtonCurrentDevice.Name = "radioButtonCurrentDevice";
			this.radioButtonCurrentDevice.Size = new System.Drawing.Size(126, 17);
			this.radioButtonCurrentDevice.TabIndex = 1;
			this.radioButtonCurrentDevice.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.radioButtonCurrentDevice.Text" );
			this.radioButtonCurrentDevice.CheckedChanged += new System.EventHandler(this.radioButtonCurrentDevice_CheckedChanged);
			// 
			// radioButtonWholeWorkpace
			// 
			this.radioButtonWholeWorkpace.Location = new System.Drawing.Point(16, 15);
			this.radioButtonWholeWorkpace.Name = "radioButtonWholeWorkpace";
			this.radioButtonWholeWorkpace.Size = new System.Drawing.Size(126, 17);
			this.radioButtonWholeWorkpace.TabIndex = 0;
			this.radioButtonWholeWorkpace.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.radioButtonWholeWorkpace.Text" );
			this.radioButtonWholeWorkpace.CheckedChanged += new System.EventHandler(this.radioButtonWholeWorkpace_CheckedChanged);
			// 
			// comboBoxUse
			// 
			this.comboBoxUse.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUse.Items.AddRange(new object[] {
															 GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.comboBoxUse.Item1" ),
															 GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.comboBoxUse.Item2" )} );
			this.comboBoxUse.Location = new System.Drawing.Point(114, 65);
			this.comboBoxUse.Name = "comboBoxUse";
			this.comboBoxUse.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.comboBoxUse.Size = new System.Drawing.Size(150, 21);
			this.comboBoxUse.TabIndex = 4;
			this.comboBoxUse.TextChanged += new System.EventHandler(this.comboBoxUse_TextChanged);
			this.comboBoxUse.SelectedIndexChanged += new System.EventHandler(this.comboBoxUse_SelectedIndexChanged);
			// 
			// checkBoxUse
			// 
			this.checkBoxUse.Location = new System.Drawing.Point(8, 65);
			this.checkBoxUse.Name = "checkBoxUse";
			this.checkBoxUse.TabIndex = 3;
			this.checkBoxUse.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.checkBoxUse.Text" );
			this.checkBoxUse.CheckedChanged += new System.EventHandler(this.checkBoxUse_CheckedChanged);
			// 
			// checkBoxSearchUp
			// 
			this.checkBoxSearchUp.Location = new System.Drawing.Point(8, 45);
			this.checkBoxSearchUp.Name = "checkBoxSearchUp";
			this.checkBoxSearchUp.TabIndex = 2;
			this.checkBoxSearchUp.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.checkBoxSearchUp.Text" );
			this.checkBoxSearchUp.CheckedChanged += new System.EventHandler(this.checkBoxSearchUp_CheckedChanged);
			// 
			// checkBoxMatchWholeWord
			// 
			this.checkBoxMatchWholeWord.Location = new System.Drawing.Point(8, 25);
			this.checkBoxMatchWholeWord.Name = "checkBoxMatchWholeWord";
			this.checkBoxMatchWholeWord.Size = new System.Drawing.Size(200, 24);
			this.checkBoxMatchWholeWord.TabIndex = 1;
			this.checkBoxMatchWholeWord.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.checkBoxMatchWholeWord.Text" );
			this.checkBoxMatchWholeWord.CheckedChanged += new System.EventHandler(this.checkBoxMatchWholeWord_CheckedChanged);
			// 
			// checkBoxMatchCase
			// 
			this.checkBoxMatchCase.Location = new System.Drawing.Point(8, 5);
			this.checkBoxMatchCase.Name = "checkBoxMatchCase";
			this.checkBoxMatchCase.TabIndex = 0;
            this.checkBoxMatchCase.Size = new System.Drawing.Size(200, 24);
			this.checkBoxMatchCase.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.checkBoxMatchCase.Text" );
			this.checkBoxMatchCase.CheckedChanged += new System.EventHandler(this.checkBoxMatchCase_CheckedChanged);
			// 
			// SearchDialog
			// 
			this.AcceptButton = this.buttonSearch;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(514, 184);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.panelSearchFiles);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = GALRALIX.Common.ResourceManager.GetString ( "SearchDialog.Text" );
			this.Load += new System.EventHandler(this.SearchDialog_Load);
			this.Closed += new System.EventHandler(this.SearchDialog_Closed);
			this.Activated += new System.EventHandler(this.SearchDialog_Activated);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.tabPageText.ResumeLayout(false);
			this.tabPageHex.ResumeLayout(false);
			this.panelSearchFiles.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.groupBoxSearch.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Loads the stored parameters first, then derives the enabled states from them;
		/// CheckInFiles must come last because it flips inFiles and resizes the form, completing
		/// the size change SetDefaultParameters prepares.
		/// </summary>
		private void Init()
		{
			SetDefaultParameters();
			CheckSearchButton();
			CheckUse();
			CheckInFiles();
		}

		private void checkBoxUse_CheckedChanged(object sender, System.EventArgs e)
		{
			changes = true;
			CheckUse();
		}

		private void checkBoxOnlyFiles_CheckedChanged(object sender, System.EventArgs e)
		{
			changes = true;
			CheckOnlyFiles();
			CheckSearchButton();
		}

		private void checkBoxMatchCase_CheckedChanged(object sender, System.EventArgs e)
		{
			changes = true;
		}

		private void checkBoxMatchWholeWord_CheckedChanged(object sender, System.EventArgs e)
		{
			changes = true;
		}

		private void comboBoxUse_TextChanged(object sender, System.EventArgs e)
		{
			changes = true;
		}

		private void comboBoxUse_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			changes = true;
		}

		private void buttonSearch_Click(object sender, System.EventArgs e)
		{
			// SetCurrentParameters must run before OnSearch, since the search is described by
			// SearchParameters; clearing changes afterwards makes the next search report false
			// unless a control is edited in between.
			SetCurrentParameters();
			GALRALIX.Common.Manager.OnSearch();
			changes = false;
			buttonSearch.Focus();
		}

		/// <summary>
		/// Each click toggles the file panel through CheckInFiles.
		/// </summary>
		private void buttonInFiles_Click(object sender, System.EventArgs e)
		{
			CheckInFiles();
		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void textBoxText_TextChanged(object sender, System.EventArgs e)
		{
			changes = true;
			CheckSearchButton();
			
			// Only edits typed into this box are copied to the hex editor; when the hex handler
			// sets this box's data, this box is not focused, so nothing is copied back.
			if (textBoxText.Focused)
			{
				textBoxHex.HexData = textBoxText.HexData;
			}
		}

		private void textBoxFile_TextChanged(object sender, System.EventArgs e)
		{
			changes = true;
			CheckSearchButton();
		}

		private void textBoxHex_TextChanged(object sender, System.EventArgs e)
		{
			changes = true;

			// The same guard as in textBoxText_TextChanged, in the other direction: typed bytes go
			// to the text editor.
			if (textBoxHex.Focused)
			{
				textBoxText.HexData = textBoxHex.HexData;
			}

			CheckSearchButton();
		}

		private void radioButtonWholeWorkpace_CheckedChanged(object sender, System.EventArgs e)
		{
			changes = true;
			searchRegion = SearchRegion.WholeWorkspace;
		}

		private void radioButtonCurrentDevice_CheckedChanged(object sender, System.EventArgs e)
		{
			changes = true;
			searchRegion = SearchRegion.CurrentDevice;
		}

		private void radioButtonCurrentFile_CheckedChanged(object sender, System.EventArgs e)
		{
			changes = true;
			searchRegion = SearchRegion.CurrentFile;
		}

		/// <summary>
		/// Runs each time the window is activated, so focus goes back to the text box whenever the
		/// user returns to the dialog.
		/// </summary>
		private void SearchDialog_Activated(object sender, System.EventArgs e)
		{
			textBoxText.Focus();
		}

		private void checkBoxSearchUp_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unlike the other options, the search direction is reported to the manager at once
			// and does not mark the dialog as changed.
			GALRALIX.Common.Manager.OnSearchUpChange();
		}

		/// <summary>
		/// CheckTabControl sets TypeData from the tab and updates the option states; it already
		/// ends with CheckUse, so CheckUse runs twice here.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			changes = true;
			CheckTabControl();
			CheckUse();
		}

		/// <summary>
		/// Closed is raised however the form is closed, so the manager learns of every close, not
		/// just the Close button.
		/// </summary>
		private void SearchDialog_Closed(object sender, System.EventArgs e)
		{
			GALRALIX.Common.Manager.OnSearchClose();
		}

		/// <summary>
		///		Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is disposed only on an explicit Dispose, not from
			// finalization.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Functions for detect dialog controls
		private void CheckUseRegExp()
		{
			if (checkBoxUse.Checked)
			{
				comboBoxUse.Enabled = true;
			}
			else
			{
				comboBoxUse.Enabled = false;
			}
		}

		/// <summary>
		/// Starts enabled and disables the button when required input is missing. With the file
		/// panel shown, only-files needs a file name, and otherwise both search text and a file
		/// name are needed. With the panel hidden, the pattern for the current TypeData must be
		/// non-empty unless only-files is checked. Example: panel shown, only-files off, text
		/// "abc", empty file name gives a disabled button.
		/// </summary>
		private void CheckSearchButton()
		{
			buttonSearch.Enabled = true;
			
			if (panelSearchFiles.Visible == true)
			{
				if (checkBoxOnlyFiles.Checked == true)
				{
					if (textBoxFile.Text.Equals(string.Empty))
					{
						buttonSearch.Enabled = false;
					}
				}
				else
				{
					if (textBoxText.Text.Equals(string.Empty)
						|| textBoxFile.Text.Equals(string.Empty))
					{
						buttonSearch.Enabled = false;
					}
				}
			}
			else
			{
				if (GALRALIX.Common.Manager.SearchParameters.TypeData == TypeData.Text)
				{
					if (textBoxText.Text.Equals(string.Empty))
					{
						buttonSearch.Enabled = checkBoxOnlyFiles.Checked;
					}
				}
				else
				{
					if (textBoxHex.HexData.Length == 0)
					{
						buttonSearch.Enabled = checkBoxOnlyFiles.Checked;
					}
				}
			}
		}

		/// <summary>
		/// Enables the Use combo only for text searches with the Use box checked. It then picks the
		/// item from the stored TypeSearch, not from the combo's previous choice: ASCII selects
		/// item 1 and any other value item 0.
		/// </summary>
		private void CheckUse()
		{
			if (checkBoxUse.Checked
				&& GALRALIX.Common.Manager.SearchParameters.TypeData == TypeData.Text)
			{
				comboBoxUse.Enabled = true;
				// Item 0 pairs with TypeSearch.Hex and item 1 with ASCII, the same mapping
				// SetCurrentParameters uses.
				comboBoxUse.Text = comboBoxUse.Items[0].ToString();
				if (GALRALIX.Common.Manager.SearchParameters.TypeSearch.Equals(TypeSearch.ASCII))
				{
					comboBoxUse.Text = comboBoxUse.Items[1].ToString();
				}
			}
			else
			{
				comboBoxUse.Enabled = false;
			}
		}

		/// <summary>
		/// Toggles the file panel and changes the form height by the panel's height, which the
		/// designer sets to 36.
		/// </summary>
		private void CheckInFiles()
		{
			if (inFiles == false)
			{
				inFiles = true;
				this.Height -= panelSearchFiles.Height;
				// Height 76 fits all three radio buttons; 56 fits the two that stay visible while
				// the file panel is shown.
				groupBoxSearch.Height = 76;
				panelSearchFiles.Visible = false;
				radioButtonCurrentFile.Visible = true;
				checkBoxOnlyFiles.Checked = false;
			}
			else
			{
				inFiles = false;
				this.Height += panelSearchFiles.Height;
				groupBoxSearch.Height = 56;
				panelSearchFiles.Visible = true;
				radioButtonCurrentFile.Visible = false;
				// The current-file region is not offered while the file panel is shown, so a
				// selection of it moves to whole workspace.
				if (radioButtonCurrentFile.Checked == true)
				{
					radioButtonWholeWorkpace.Checked = true;
				}
			}
			CheckSearchButton();
		}

		/// <summary>
		/// Only-files disables the pattern tabs and the text match options; unchecking it
		/// re-enables them, and re-enables the Use combo only when its check box is checked.
		/// </summary>
		private void CheckOnlyFiles()
		{
			if (checkBoxOnlyFiles.Checked == true)
			{
				tabControl.Enabled = false;
				checkBoxUse.Enabled = false;
				checkBoxMatchCase.Enabled = false;
				checkBoxMatchWholeWord.Enabled = false;
				comboBoxUse.Enabled = false;
			}
			else
			{
				tabControl.Enabled = true;
				checkBoxUse.Enabled = true;
				checkBoxMatchCase.Enabled = true;
				checkBoxMatchWholeWord.Enabled = true;
				if (checkBoxUse.Checked)
				{
					comboBoxUse.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Tab 0 is text and tab 1 is hex; this writes TypeData straight to the shared state, which
		/// CheckSearchButton and SetCurrentParameters read.
		/// </summary>
		private void CheckTabControl()
		{
			switch (tabControl.SelectedIndex)
			{
				case 0:
					GALRALIX.Common.Manager.SearchParameters.TypeData = TypeData.Text;
					checkBoxUse.Enabled = true;
					checkBoxMatchCase.Enabled = true;
					checkBoxMatchWholeWord.Enabled = true;
					break;

				case 1:
					GALRALIX.Common.Manager.SearchParameters.TypeData = TypeData.Hex;
					checkBoxUse.Enabled = false;
					comboBoxUse.Enabled = false;
					checkBoxMatchCase.Enabled = false;
					checkBoxMatchWholeWord.Enabled = false;
					comboBoxUse.Enabled = false;
					break;
			}
			CheckUse();
		}
		#endregion

		/// <summary>
		/// Copies SearchParameters into the controls. Any control whose value changes here raises
		/// its handler, so loading can already set changes and run the Check methods and region
		/// handlers.
		/// </summary>
		private void SetDefaultParameters()
		{
			// Resets the combo to item 0; CheckUse later selects the item from the stored
			// TypeSearch.
			comboBoxUse.SelectedIndex = 0;
			checkBoxMatchCase.Checked = GALRALIX.Common.Manager.SearchParameters.MatchCase;
			textBoxFile.Text = GALRALIX.Common.Manager.SearchParameters.FileName;
			textBoxText.Text = GALRALIX.Common.Manager.SearchParameters.SearchText;
			// A hex search keeps its bytes, which the text box shows as '.' where not printable.
			if (GALRALIX.Common.Manager.SearchParameters.SearchView == Views.Hex && GALRALIX.Common.Manager.SearchParameters.SearchBytes != null)
			{
				textBoxText.HexData = GALRALIX.Common.Manager.SearchParameters.SearchBytes;
			}
			// Both editors start from the same bytes, whichever view was stored.
			textBoxHex.HexData = textBoxText.HexData;
			inFiles = GALRALIX.Common.Manager.SearchParameters.InFiles;
			checkBoxOnlyFiles.Checked = GALRALIX.Common.Manager.SearchParameters.OnlyFiles;
			checkBoxMatchCase.Checked = GALRALIX.Common.Manager.SearchParameters.MatchCase;
			checkBoxMatchWholeWord.Checked = GALRALIX.Common.Manager.SearchParameters.MatchWholeWord;
			checkBoxSearchUp.Checked = GALRALIX.Common.Manager.SearchParameters.SearchUP;

			// Only the text case writes TypeData here; for a stored hex view, TypeData is left to
			// CheckTabControl, which the tab handler calls.
			if (GALRALIX.Common.Manager.SearchParameters.SearchView == Views.Hex)
			{
				tabControl.SelectedIndex = 1;
			}
			else
			{
				GALRALIX.Common.Manager.SearchParameters.TypeData = TypeData.Text;
			}

			switch (GALRALIX.Common.Manager.SearchParameters.SearchRegion)
			{
				case SearchRegion.CurrentDevice:
					radioButtonCurrentDevice.Checked = true;
					break;

				case SearchRegion.CurrentFile:
					radioButtonCurrentFile.Checked = true;
					break;

				case SearchRegion.WholeWorkspace:
					radioButtonWholeWorkpace.Checked = true;
					break;
			}
			// Set after the tab and TypeData, so CheckUse, run by the handler or later by Init,
			// sees the final data type.
			checkBoxUse.Checked = GALRALIX.Common.Manager.SearchParameters.Use;

			// Prepares for Init's CheckInFiles, which flips inFiles. If the stored InFiles is
			// true, the form shrinks by 36 here, and CheckInFiles then grows it by 36 and shows
			// the panel. If it is false, nothing shrinks here, and CheckInFiles hides the panel
			// and shrinks the form by 36.
			if (inFiles == true)
			{
				this.Height -= panelSearchFiles.Height;
			}
		} 

		/// <summary>
		/// Writes every control back into SearchParameters; buttonSearch_Click calls it before each
		/// search.
		/// </summary>
		private void SetCurrentParameters()
		{
			GALRALIX.Common.Manager.SearchParameters.FileName = textBoxFile.Text;

			// Only the pattern for the current data type is saved; the other keeps its last stored
			// value.
			if (GALRALIX.Common.Manager.SearchParameters.TypeData == TypeData.Text)
			{
				GALRALIX.Common.Manager.SearchParameters.SearchText = textBoxText.Text;
			}
			else
			{
				GALRALIX.Common.Manager.SearchParameters.SearchBytes = textBoxHex.HexData;
			}

			// Negated to undo the inverted sense of inFiles, so this stores true exactly when the
			// file panel is shown.
			GALRALIX.Common.Manager.SearchParameters.InFiles = !inFiles;
			GALRALIX.Common.Manager.SearchParameters.OnlyFiles = checkBoxOnlyFiles.Checked;
			GALRALIX.Common.Manager.SearchParameters.Use = checkBoxUse.Checked;

			// With Use unchecked, TypeSearch is None whatever the combo shows; otherwise the
			// selected index decides.
			if (checkBoxUse.Checked)
			{
				if (comboBoxUse.SelectedIndex == 0)
				{
					GALRALIX.Common.Manager.SearchParameters.TypeSearch = TypeSearch.Hex;
				}
				else
				{
					GALRALIX.Common.Manager.SearchParameters.TypeSearch = TypeSearch.ASCII;
				}
			}
			else
			{
				GALRALIX.Common.Manager.SearchParameters.TypeSearch = TypeSearch.None;
			}
			// Defaults to the text view and switches to hex only for tab 1.
			GALRALIX.Common.Manager.SearchParameters.SearchView = Views.Text;
			
			if (tabControl.SelectedIndex == 1)
			{
				GALRALIX.Common.Manager.SearchParameters.SearchView = Views.Hex;
			}

			GALRALIX.Common.Manager.SearchParameters.MatchCase = checkBoxMatchCase.Checked;
			GALRALIX.Common.Manager.SearchParameters.MatchWholeWord = checkBoxMatchWholeWord.Checked;
			GALRALIX.Common.Manager.SearchParameters.SearchUP = checkBoxSearchUp.Checked;
			// Reports whether anything was edited since the last search; buttonSearch_Click clears
			// the flag once OnSearch returns.
			GALRALIX.Common.Manager.SearchParameters.Changes = changes;
			GALRALIX.Common.Manager.SearchParameters.SearchRegion = searchRegion;
		}

		private void SearchDialog_Load(object sender, System.EventArgs e)
		{
			textBoxText.Focus();
		}

		#region IDialog Members

		/// <summary>
		/// Runs the form modally and converts the WinForms result into the program's common
		/// DialogResult through the Translate helper.
		/// </summary>
		public GALRALIX.GUI.Common.DialogResult ShowDialog()
		{
			return GALRALIX.GUI.MWF.Translate.DialogResult.ToCommon
						(  base . ShowDialog()  );
		} //end of method ShowDialog

		/// <summary>
		/// Explicit IDialog member that forwards to the form's own Close, so the Closed handler and
		/// its OnSearchClose call still run.
		/// </summary>
		void GALRALIX.GUI.Interfaces.IDialog.Close()
		{
			this . Close();
		} //end of method Close

		/// <summary>
		/// Explicit IDialog member that passes through the form's own Visible property unchanged.
		/// </summary>
		bool GALRALIX.GUI.Interfaces.IDialog.Visible
		{
			get
			{
				return base . Visible;
			}
			set
			{
				base . Visible = value;
			}//end of set
		}//end of property Visible

		#endregion IDialog Members

	} //end of class SearchDialog

} //end of namespace DS.GUI.MWF.Search

/*
 * Shows a search dialog whose controls edit the shared settings in Manager.SearchParameters. The
 * constructor lays out the controls at fixed positions. Init then loads the stored settings into
 * them, computes which controls are enabled, and toggles the file panel through CheckInFiles. Each
 * edit handler sets `changes` and re-runs the matching Check method. The Search button copies the
 * controls back through SetCurrentParameters, calls Manager.OnSearch and clears `changes`. Closing
 * notifies Manager through OnSearchClose.
 */
using System;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;
using GALRALIX.GUI.Common;
using GALRALIX.GUI.Common.Views;
using GALRALIX.GUI.Common.Controls;
using GALRALIX.GUI.Common.Docking;
using GALRALIX.GUI.Dialogs;
using GALRALIX.GUI.WXNET.Docking;
using GALRALIX.GUI.WXNET.Doc;
using GALRALIX.GUI.WXNET.Search;
using GALRALIX.GUI.WXNET.Translate;
using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.WXNET.View;
using GALRALIX.Common;
using GALRALIX.Common.Core;
using GALRALIX.Common.DevicePlugin;
using GALRALIX.Common.Events;
using GALRALIX.Common.Generic;
using GALRALIX.Common.Properties;


using wx;
using GALRALIX.GUI.WXNET.Application;
using RennoVia.Controls;

namespace GALRALIX.GUI.WXNET.Search
{
	/// <summary>
	/// Summary description for SearchDialog.
	/// </summary>
	public class SearchDialog : wx.Dialog, GALRALIX.GUI.Interfaces.IDialog
	{
        private wx.Panel panelSearchButtons;
        private wx.Panel panelSearchTabs;
        private wx.Panel panelSearchOptions;
        private wx.Panel panelSearchFiles;
        private wx.Button buttonSearch;
        private wx.Button buttonInFiles;
        private wx.Button buttonClose;
        private wx.CheckBox checkBoxMatchCase;
        private wx.CheckBox checkBoxMatchWholeWord;
        private wx.CheckBox checkBoxSearchUp;
        private wx.CheckBox checkBoxUse;
        private wx.ComboBox comboBoxUse;
        private wx.StaticBox staticBoxSearch;
        private wx.RadioButton radioButtonWholeWorkpace;
        private wx.RadioButton radioButtonCurrentDevice;
        private wx.RadioButton radioButtonCurrentFile;
        private wx.TextCtrl textBoxFile;
        private wx.Notebook tabControl;
		private wx.Panel tabPageText;
		private wx.Panel tabPageHex;
        private wx.TextCtrl textBoxText;
        private wx.StaticText labelFiles;
        private wx.CheckBox checkBoxOnlyFiles;
        private wx.StaticText labelWhatThatText;
        private wx.StaticText labelWhatThatHex;
        private wx.TextCtrl textBoxHex;

        /// <summary>
        /// Only the radio-button handlers set this. SetCurrentParameters sends this field, not the
        /// radio buttons' current values.
        /// </summary>
        private SearchRegion searchRegion;
        /// <summary>
        /// Holds the inverse of whether the file panel is shown, because CheckInFiles shows the
        /// panel when this is true and then flips it. For example, a stored InFiles of true loads
        /// here as true. Init's CheckInFiles then shows the panel and sets this to false, and a
        /// later search stores !false, which is true again.
        /// </summary>
        private bool inFiles = true;
        /// <summary>
        /// Set by every edit handler except the search-up checkbox. It is passed to
        /// Manager.SearchParameters.Changes and cleared after each search.
        /// </summary>
        private bool changes = false;

        private wx.Window parent = null;

        #region Constructor

		/// <summary>
		/// InitializeComponent must run first, because Init reads and writes the controls it
		/// creates.
		/// </summary>
		public SearchDialog(wx.Window parent) : base(parent, "Search")
		{
            this.parent = parent;
            InitializeComponent();
            Init();
		}

        #endregion

        #region Initialized

        /// <summary>
        /// Stacks the panels vertically: tabs at y 0, files at y 54 with height 36, and options at
        /// y 90. The button column sits at x 434. Most label texts come from ResourceManager keys.
        /// </summary>
        private void InitializeComponent()
		{

            this.panelSearchButtons = new wx.Panel(this);
            this.buttonClose = new wx.Button(panelSearchButtons, -1, "buttonClose");
            this.buttonInFiles = new wx.Button(panelSearchButtons, -1, "buttonInFiles");
            this.buttonInFiles.Hide();
            this.buttonSearch = new wx.Button(panelSearchButtons, -1, "buttonSearch");

            this.panelSearchButtons.Position = new System.Drawing.Point(434, 0);
            this.panelSearchButtons.Name = "panelSearchButtons";
            this.panelSearchButtons.Size = new System.Drawing.Size(80, 184);

            this.buttonClose.Position = new System.Drawing.Point(0, 60);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Label = ResourceManager.GetString("SearchDialog.buttonClose.Text");
            this.buttonClose.Click += new wx.EventListener(this.buttonClose_Click);
            this.buttonClose.Size = new System.Drawing.Size(76, 23);

            this.buttonInFiles.Position = new System.Drawing.Point(0, 60);
            this.buttonInFiles.Name = "buttonInFiles";
            this.buttonInFiles.Label = ResourceManager.GetString("SearchDialog.buttonInFiles.Text");
            this.buttonInFiles.Click += new wx.EventListener(this.buttonInFiles_Click);

            this.buttonSearch.Position = new System.Drawing.Point(0, 30);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Label = ResourceManager.GetString("SearchDialog.buttonSearch.Text");
            this.buttonSearch.Click += new wx.EventListener(this.buttonSearch_Click);
            this.buttonSearch.Size = new System.Drawing.Size(76, 23);
            



            this.panelSearchTabs = new wx.Panel(this);
            this.panelSearchTabs.Position = new System.Drawing.Point(0, 0);
            this.panelSearchTabs.Name = "panelSearchTabs";
            this.panelSearchTabs.Size = new System.Drawing.Size(1, 1);

            this.tabControl = new wx.Notebook(panelSearchTabs);
            this.tabControl.Position = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new System.Drawing.Size(434, 54);
            this.tabControl.Hide();

            


			//
			// tabPageText
			//
			this.tabPageText = new wx.Panel(this);
			this.tabPageText.Position = new System.Drawing.Point(4, 25);
			this.tabPageText.Name = "tabPageText";
			this.tabPageText.Size = new System.Drawing.Size(426, 25);
			this.tabPageText.Title = "SearchDialog.tabPageText.Label";
			
			//
			// tabPageHex
			//
            this.tabPageHex = new wx.Panel(tabControl);
			this.tabPageHex.Position = new System.Drawing.Point(4, 25);
			this.tabPageHex.Name = "tabPageHex";
			this.tabPageHex.Size = new System.Drawing.Size(426, 25);
			this.tabPageHex.Title = "SearchDialog.tabPageHex.Label";

            //
            // textBoxText
            //
            this.textBoxText = new wx.TextCtrl(tabPageText);
            this.textBoxText.Position = new System.Drawing.Point(56, 5);
            this.textBoxText.Name = "textBoxText";
              this.textBoxText.Size = new System.Drawing.Size(368, 20);
            this.textBoxText.Label = "";
            this.textBoxText.EVT_TEXT(-1, new wx.EventListener(this.textBoxText_TextChanged));
            
            //
            // labelWhatThatText
            //
            this.labelWhatThatText = new wx.StaticText(this.tabPageText, -1, "");
            this.labelWhatThatText.Position = new System.Drawing.Point(0, 8);
            this.labelWhatThatText.Name = "labelWhatThatText";
            this.labelWhatThatText.Size = new System.Drawing.Size(56, 16);
            this.labelWhatThatText.Label = ResourceManager.GetString("SearchDialog.labelWhatThatText.Text");

            //
            // labelWhatThatHex
            //
            this.labelWhatThatHex = new wx.StaticText(this.tabPageHex, -1, "");
            this.labelWhatThatHex.Position = new System.Drawing.Point(0, 8);
            this.labelWhatThatHex.Name = "labelWhatThatHex";
            this.labelWhatThatHex.Size = new System.Drawing.Size(56, 16);
            this.labelWhatThatHex.Label = this.labelWhatThatText.Label;

            //
            // textBoxHex
            //
            this.textBoxHex = new wx.TextCtrl(tabPageHex);
            this.textBoxHex.Position = new System.Drawing.Point(56, 5);
            this.textBoxHex.Name = "textBoxHex";
            this.textBoxHex.Size = new System.Drawing.Size(368, 20);
            this.textBoxHex.EVT_TEXT(this.textBoxHex.ID, new wx.EventListener(this.textBoxHex_TextChanged));
            
            this.EVT_NOTEBOOK_PAGE_CHANGING(this.tabControl.ID, new EventListener(tabControl_SelectedIndexChanged));
            this.EVT_NOTEBOOK_PAGE_CHANGED(this.tabControl.ID, new EventListener(this.tabControl_SelectedIndexChanged));
            

            this.panelSearchFiles = new wx.Panel(this);
            this.panelSearchFiles.Position = new System.Drawing.Point(0, 54);
            this.panelSearchFiles.Name = "panelSearchFiles";
            this.panelSearchFiles.Size = new System.Drawing.Size(434, 36);

            this.checkBoxOnlyFiles = new wx.CheckBox(panelSearchFiles, -1, "");
            this.checkBoxOnlyFiles.Position = new System.Drawing.Point(60, 20);
            this.checkBoxOnlyFiles.Name = "checkBoxOnlyFiles";
            this.checkBoxOnlyFiles.Size = new System.Drawing.Size(104, 16);
            this.checkBoxOnlyFiles.Label = ResourceManager.GetString("SearchDialog.checkBoxOnlyFiles.Text");
            this.checkBoxOnlyFiles.Clicked += new wx.EventListener(this.checkBoxOnlyFiles_CheckedChanged);

            this.labelFiles = new wx.StaticText(panelSearchFiles, -1, "");
            this.labelFiles.Position = new System.Drawing.Point(5, 3);
            this.labelFiles.Name = "labelFiles";
            this.labelFiles.Size = new System.Drawing.Size(52, 16);
            this.labelFiles.Label = ResourceManager.GetString("SearchDialog.labelFiles.Text");


            this.textBoxFile = new wx.TextCtrl(panelSearchFiles);
            this.textBoxFile.Position = new System.Drawing.Point(60, 0);
            this.textBoxFile.Name = "textBoxFile";
			this.textBoxFile.Size = new System.Drawing.Size(368, 20);
            this.textBoxFile.Label = "";
            this.textBoxFile.EVT_TEXT(-1, new wx.EventListener(this.textBoxFile_TextChanged));


            

            this.panelSearchOptions = new wx.Panel(this);
            this.panelSearchOptions.Position = new System.Drawing.Point(0, 90);
            this.panelSearchOptions.Name = "panelSearchOptions";
            this.panelSearchOptions.Size = new System.Drawing.Size(434, 94);

            this.staticBoxSearch = new wx.StaticBox(this.panelSearchOptions, -1, ResourceManager.GetString("SearchDialog.staticBoxSearch.Text"));
            this.staticBoxSearch.Position = new System.Drawing.Point(272, 0);
            this.staticBoxSearch.Name = "staticBoxSearch";
            this.staticBoxSearch.Size = new System.Drawing.Size(158, 76);
            this.staticBoxSearch.Hide();

            this.radioButtonCurrentFile = new wx.RadioButton(this.panelSearchOptions, -1, "");
            this.radioButtonCurrentFile.Position = new System.Drawing.Point(280, 55);
            this.radioButtonCurrentFile.Name = "radioButtonCurrentFile";
            this.radioButtonCurrentFile.Size = new System.Drawing.Size(126, 17);
            this.radioButtonCurrentFile.Label = ResourceManager.GetString("SearchDialog.radioButtonCurrentFile.Text");
            this.radioButtonCurrentFile.Select += new wx.EventListener(this.radioButtonCurrentFile_CheckedChanged);
            this.radioButtonCurrentFile.Hide();
            
            this.radioButtonCurrentDevice = new wx.RadioButton(this.panelSearchOptions, -1, "");
            this.radioButtonCurrentDevice.Position = new System.Drawing.Point(280, 35);
            this.radioButtonCurrentDevice.Name = "radioButtonCurrentDevice";
            this.radioButtonCurrentDevice.Size = new System.Drawing.Size(126, 17);
            this.radioButtonCurrentDevice.Label = ResourceManager.GetString("SearchDialog.radioButtonCurrentDevice.Text");
            this.radioButtonCurrentDevice.Select += new wx.EventListener(this.radioButtonCurrentDevice_CheckedChanged);
            this.radioButtonCurrentDevice.Hide();

            this.radioButtonWholeWorkpace = new wx.RadioButton(this.panelSearchOptions, -1, "");
            this.radioButtonWholeWorkpace.Position = new System.Drawing.Point(280, 15);
            this.radioButtonWholeWorkpace.Name = "radioButtonWholeWorkpace";
            this.radioButtonWholeWorkpace.Size = new System.Drawing.Size(126, 17);
            this.radioButtonWholeWorkpace.Label = ResourceManager.GetString("SearchDialog.radioButtonWholeWorkpace.Text");
            this.radioButtonWholeWorkpace.Select += new wx.EventListener(this.radioButtonWholeWorkpace_CheckedChanged);
            this.radioButtonWholeWorkpace.Hide();

            this.comboBoxUse = new wx.ComboBox(this.panelSearchOptions);
            this.comboBoxUse.Append("Regular expression");
            this.comboBoxUse.Append("Wildcard");
            this.comboBoxUse.Position = new System.Drawing.Point(242, 25);
            this.comboBoxUse.Name = "comboBoxUse";
            this.comboBoxUse.Size = new System.Drawing.Size(150, 21);
            this.comboBoxUse.Selected += new wx.EventListener(this.comboBoxUse_TextChanged);
            
            this.checkBoxUse = new wx.CheckBox(this.panelSearchOptions, -1, "");
            this.checkBoxUse.Position = new System.Drawing.Point(136, 25);
            this.checkBoxUse.Name = "checkBoxUse";
            this.checkBoxUse.Size = new System.Drawing.Size(100, 24);
			this.checkBoxUse.Label = ResourceManager.GetString("SearchDialog.checkBoxUse.Text");
            this.checkBoxUse.Clicked += new wx.EventListener(this.checkBoxUse_CheckedChanged);

            this.checkBoxSearchUp = new wx.CheckBox(this.panelSearchOptions, -1, "");
            this.checkBoxSearchUp.Position = new System.Drawing.Point(136, 5);
            this.checkBoxSearchUp.Name = "checkBoxSearchUp";
            this.checkBoxSearchUp.Size = new System.Drawing.Size(100, 24);
            this.checkBoxSearchUp.Label = ResourceManager.GetString("SearchDialog.checkBoxSearchUp.Text");
            this.checkBoxSearchUp.Clicked += new wx.EventListener(this.checkBoxSearchUp_CheckedChanged);

            this.checkBoxMatchWholeWord = new wx.CheckBox(this.panelSearchOptions, -1, "");
            this.checkBoxMatchWholeWord.Position = new System.Drawing.Point(8, 25);
            this.checkBoxMatchWholeWord.Name = "checkBoxMatchWholeWord";
            this.checkBoxMatchWholeWord.Size = new System.Drawing.Size(115, 24);
            this.checkBoxMatchWholeWord.Label = ResourceManager.GetString("SearchDialog.checkBoxMatchWholeWord.Text");
            this.checkBoxMatchWholeWord.Clicked += new wx.EventListener(this.checkBoxMatchWholeWord_CheckedChanged);

            this.checkBoxMatchCase = new wx.CheckBox(this.panelSearchOptions, -1, "");
            this.checkBoxMatchCase.Position = new System.Drawing.Point(8, 5);
            this.checkBoxMatchCase.Name = "checkBoxMatchCase";
            this.checkBoxMatchCase.Size = new System.Drawing.Size(100, 24);
            this.checkBoxMatchCase.Label = ResourceManager.GetString("SearchDialog.checkBoxMatchCase.Text");
            this.checkBoxMatchCase.Clicked += new wx.EventListener(this.checkBoxMatchCase_CheckedChanged);


			
			
			// 
			// SearchDialog
			// 

			this.ClientSize = new System.Drawing.Size(514, 176);
            this.Name = "SearchDialog";
		}
		
		private void Init()
		{
			// The stored values are loaded before the checks so that the enabled states are
			// computed from them. CheckInFiles runs last because it resizes the dialog based on
			// the loaded inFiles.
			SetDefaultParameters();
			CheckSearchButton();
			CheckUse();
            CheckInFiles();
            // Grid is set last, after the defaults are loaded; SetCurrentParameters copies the
            // search text only while TypeData is still Grid.
            Manager.SearchParameters.TypeData = TypeData.Grid;
        }
		

		#endregion

        /// <summary>
        /// The combo's enabled state follows the checkbox. Unlike CheckUse, this handler does not
        /// reset the combo's text.
        /// </summary>
        private void checkBoxUse_CheckedChanged(object sender, wx.Event e)
		{
            changes = true;
            if (checkBoxUse.IsChecked == true)
			{
                comboBoxUse.Enabled = true;
            }
			else
			{
                comboBoxUse.Enabled = false;
            }
		}

        /// <summary>
        /// Disables or re-enables the text options first, then recomputes the Search button.
        /// </summary>
        private void checkBoxOnlyFiles_CheckedChanged(object sender, wx.Event e)
		{
            changes = true;
			CheckOnlyFiles();
			CheckSearchButton();
		}
		

        private void checkBoxMatchCase_CheckedChanged(object sender, wx.Event e)
		{
            changes = true;
        }

        private void checkBoxMatchWholeWord_CheckedChanged(object sender, wx.Event e)
		{
            changes = true;
        }

        private void comboBoxUse_TextChanged(object sender, wx.Event e)
		{
            changes = true;
        }

        private void comboBoxUse_SelectedIndexChanged(object sender, wx.Event e)
		{
            changes = true;
        }


		#region Button clicks
        /// <summary>
        /// The controls must be written back before Manager.OnSearch runs. Clearing `changes`
        /// afterwards means the next search reports only edits made since this one.
        /// </summary>
        private void buttonSearch_Click(object sender, wx.Event e)
		{
            SetCurrentParameters();
			Manager.OnSearch();
            changes = false;
		}

		private void buttonInFiles_Click(object sender, wx.Event e)
		{
			CheckInFiles();
		}
        private void buttonClose_Click(object sender, wx.Event e)
		{
			Close();
		}
		#endregion


        private void textBoxText_TextChanged(object sender, wx.Event e)
		{
            changes = true;
            CheckSearchButton();
            this.textBoxText.HasCapture();
        }


        private void textBoxFile_TextChanged(object sender, wx.Event e)
		{
            changes = true;
            CheckSearchButton();		
		}

        /// <summary>
        /// Any hex edit enables Search directly and skips the empty-field checks in
        /// CheckSearchButton.
        /// </summary>
        private void textBoxHex_TextChanged(object sender, wx.Event e)
		{
            changes = true;
            this.textBoxHex.HasCapture();
           	this.buttonSearch.Enabled = true;
		}


        private void radioButtonWholeWorkpace_CheckedChanged(object sender, wx.Event e)
		{
            changes = true;
            searchRegion = SearchRegion.WholeWorkspace;
        }

        private void radioButtonCurrentDevice_CheckedChanged(object sender, wx.Event e)
		{
            changes = true;
			searchRegion = SearchRegion.CurrentDevice;
		}

        private void radioButtonCurrentFile_CheckedChanged(object sender, wx.Event e)
		{
            changes = true;
			searchRegion =  SearchRegion.CurrentFile;
		}

		private void SearchDialog_Activated(object sender, wx.Event e)
		{
            this.textBoxText.SetFocus();
		}

		/// <summary>
		/// A direction change goes straight to Manager and leaves `changes` unset.
		/// </summary>
		private void checkBoxSearchUp_CheckedChanged(object sender, wx.Event e)
		{
			Manager.OnSearchUpChange();
		}

		/// <summary>
		/// This handler is bound to both the page-changing and the page-changed notebook events, so
		/// it can run twice for one tab switch.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, wx.Event e)
		{
            changes = true;
            CheckTabControl();
            CheckUse();

		}

		private void SearchDialog_Closed(object sender, wx.Event e)
		{
			Manager.OnSearchClose();
		}



		#region Checks

		/// <summary>
		/// The required fields depend on the file panel. With the panel shown and only-files
		/// checked, Search needs a file name. With the panel shown and only-files unchecked, it
		/// needs both text and a file name. With the panel hidden, it needs text, unless only-files
		/// is checked. For example, panel shown, only-files unchecked, text "abc" and file "" gives
		/// disabled.
		/// </summary>
		private void CheckSearchButton()
		{
            this.buttonSearch.Enabled = true;
            if (this.panelSearchFiles.IsShown == true)
			{
                if (this.checkBoxOnlyFiles.IsChecked == true)
				{
                    if (this.textBoxFile.Label.Equals(string.Empty) == true)
					{
                        this.buttonSearch.Enabled = false;
                    }
				}
				else
				{
					if (this.textBoxText.Label.Equals(string.Empty) == true || 
                        this.textBoxFile.Label.Equals(string.Empty) == true)
					{
                        this.buttonSearch.Enabled = false;
                    }
				}
			}
			else
			{
				// CheckInFiles clears only-files when it hides the panel, so empty text here
				// normally disables Search.
				if (this.textBoxText.Label.Equals(string.Empty) == true)
				{
                    this.buttonSearch.Enabled = this.checkBoxOnlyFiles.IsChecked;
                }
				
			}
		}

		/// <summary>
		/// The combo shows entry 0, regular expression, unless the stored type is WildCard, which
		/// selects entry 1; this order must match the indexes used in SetCurrentParameters.
		/// </summary>
		private void CheckUse()
		{
            if (this.checkBoxUse.IsChecked == true)
			{
                this.comboBoxUse.Enabled = true;
                this.comboBoxUse.Label = this.comboBoxUse.GetString(0);
                if (Manager.SearchParameters.TypeSearch.Equals(TypeSearch.WildCard))
                {
                    this.comboBoxUse.Label = this.comboBoxUse.GetString(1);
                }
            }
			else
			{
                // Disabling leaves the combo's displayed text unchanged.
                this.comboBoxUse.Enabled = false;               
			}
		}

		/// <summary>
		/// Each call toggles the layout by 36 pixels, changing the dialog height and shifting the
		/// options panel. Calls must alternate to keep the panels aligned. The method ends with
		/// CheckSearchButton because the panel's visibility changes which fields are required.
		/// </summary>
		private void CheckInFiles()
		{
			if (inFiles == true)
			{
				inFiles = false;
                this.Height += 36;

                System.Drawing.Point newPositionPanelSearchOptions = 
                    new System.Drawing.Point(this.panelSearchOptions.Position.X, this.panelSearchOptions.Position.Y + 36);
                this.panelSearchOptions.Position = newPositionPanelSearchOptions;
				this.panelSearchFiles.Height = 36;

				this.staticBoxSearch.Height = 56;
                this.panelSearchFiles.Show(true);
                // The current-file choice is hidden while the file panel is shown. If it was
                // selected, whole workspace is selected in its place.
                this.radioButtonCurrentFile.Show(false);
				if (this.radioButtonCurrentFile.Value == true)
				{
                    this.radioButtonWholeWorkpace.Value = true;
                }
			}
			else
			{
				inFiles = true;
                this.Height -= 36;
                System.Drawing.Point newPositionPanelSearchOptions = 
                    new System.Drawing.Point(panelSearchOptions.Position.X, panelSearchOptions.Position.Y - 36);
                this.panelSearchOptions.Position = newPositionPanelSearchOptions;
                this.panelSearchFiles.Height = 0;				

				this.staticBoxSearch.Height = 76;
                this.panelSearchFiles.Show(false);
                // Unchecking only-files keeps a hidden option from enabling Search in
                // CheckSearchButton.
                this.checkBoxOnlyFiles.Value = false;
			}
			CheckSearchButton();
		}

		/// <summary>
		/// The combo is re-enabled only if checkBoxUse is still checked. Its enabled state
		/// otherwise stays as CheckOnlyFiles left it.
		/// </summary>
		private void CheckOnlyFiles()
		{
            if (this.checkBoxOnlyFiles.IsChecked == true)
			{
                this.tabControl.Enabled = false;
                this.checkBoxUse.Enabled = false;
                this.checkBoxMatchCase.Enabled = false;
                this.checkBoxMatchWholeWord.Enabled = false;
                this.comboBoxUse.Enabled = false;
			}
			else
			{
                this.tabControl.Enabled = true;
                this.checkBoxUse.Enabled = true;
                this.checkBoxMatchCase.Enabled = true;
                this.checkBoxMatchWholeWord.Enabled = true;
                if (this.checkBoxUse.IsChecked == true)
				{
                    this.comboBoxUse.Enabled = true;
                }
			}

		}

		/// <summary>
		/// The notebook index is cast to TabId. Index 1 is the hex page, as in the
		/// tabControl.Selection checks in SetDefaultParameters and SetCurrentParameters. An index
		/// that matches no case only re-runs CheckUse.
		/// </summary>
		private void CheckTabControl()
		{
            switch ((TabId)this.tabControl.Selection)
			{
				case TabId.tabPageText:
					// Storing Text or Hex here replaces the Grid value set by Init.
					Manager.SearchParameters.TypeData = TypeData.Text;
                    this.checkBoxUse.Enabled = true;
                    this.checkBoxMatchCase.Enabled = true;
                    this.checkBoxMatchWholeWord.Enabled = true;
					break;
				case TabId.tabPageHex:
					Manager.SearchParameters.TypeData = TypeData.Hex;
                    this.checkBoxUse.Enabled = false;
                    this.comboBoxUse.Enabled = false;
                    this.checkBoxMatchCase.Enabled = false;
                    this.checkBoxMatchWholeWord.Enabled = false;
					break;
			}
			CheckUse();
		}
        #endregion

		#region Default and Current Patameters
		private void SetDefaultParameters()
		{
            // Resets the combo to entry 0. CheckUse later shows entry 1 only for a stored WildCard
            // type.
            this.comboBoxUse.Selection = 0;
			this.checkBoxMatchCase.Value = Manager.SearchParameters.MatchCase;
            this.textBoxFile.Label = Manager.SearchParameters.FileName;
            this.textBoxText.Label = Manager.SearchParameters.SearchText;
			this.inFiles = Manager.SearchParameters.InFiles;
            this.checkBoxOnlyFiles.Value = Manager.SearchParameters.OnlyFiles;
            this.checkBoxMatchCase.Value = Manager.SearchParameters.MatchCase;
            this.checkBoxMatchWholeWord.Value = Manager.SearchParameters.MatchWholeWord;
            this.checkBoxSearchUp.Value = Manager.SearchParameters.SearchUP;
			// Page 1 is the hex page. Any other stored view keeps the default page.
			if (Manager.SearchParameters.SearchView.Equals(Views.Hex))
			{
                tabControl.Selection = 1;
			}
			switch (Manager.SearchParameters.SearchRegion)
			{
				case SearchRegion.CurrentDevice:
					this.radioButtonCurrentDevice.Value = true;
					break;
				case SearchRegion.CurrentFile:
					this.radioButtonCurrentFile.Value = true;
					break;
				case SearchRegion.WholeWorkspace:
					this.radioButtonWholeWorkpace.Value = true;
					break;
			}
            this.checkBoxUse.Value = Manager.SearchParameters.Use;
			// Shrinks the dialog by the file panel's 36 pixels. Init's CheckInFiles then sees
			// inFiles true, grows the dialog by 36 and shows the panel, leaving the height
			// unchanged overall.
			if(inFiles == true)
			{
                this.Height -= this.panelSearchFiles.Height;
            }
		}

		private void SetCurrentParameters()
		{
            Manager.SearchParameters.FileName = this.textBoxFile.Label;
            if (Manager.SearchParameters.TypeData == TypeData.Grid)
            {
                Manager.SearchParameters.SearchText = this.textBoxText.Label;
            }
            
			// The value is inverted so that the stored flag means the file panel was shown. This
			// matches how SetDefaultParameters and CheckInFiles read it back.
			Manager.SearchParameters.InFiles = !inFiles;
            Manager.SearchParameters.OnlyFiles = this.checkBoxOnlyFiles.IsChecked;

            Manager.SearchParameters.Use = this.checkBoxUse.IsChecked;
            // With Use checked, combo entry 0 gives RegularExpression and any other entry gives
            // WildCard. With Use unchecked, the type is AnyWord.
            if (this.checkBoxUse.IsChecked == true)
			{
                if (comboBoxUse.Selection == 0)
				{
                    Manager.SearchParameters.TypeSearch = TypeSearch.RegularExpression;
                }
				else
				{
                    Manager.SearchParameters.TypeSearch = TypeSearch.WildCard;
                }
			}
			else
			{
                Manager.SearchParameters.TypeSearch = TypeSearch.AnyWord;
            }
			// The view defaults to Text and becomes Hex only when page 1 is selected.
			Manager.SearchParameters.SearchView = Views.Text;
            if (tabControl.Selection == 1)
			{
				Manager.SearchParameters.SearchView = Views.Hex;
			}

            Manager.SearchParameters.MatchCase = this.checkBoxMatchCase.IsChecked;
            Manager.SearchParameters.MatchWholeWord = this.checkBoxMatchWholeWord.IsChecked;
            Manager.SearchParameters.SearchUP = this.checkBoxSearchUp.IsChecked;

            Manager.SearchParameters.Changes = changes;
            Manager.SearchParameters.SearchRegion = searchRegion;
        }
		#endregion

        private void SearchDialog_Load(object sender, wx.Event e)
        {
            this.textBoxText.SetFocus();
        }

        #region IDialog Members

        /// <summary>
        /// Converts the int returned by ShowModal through DialogResult.ToCommon, which throws for
        /// codes it does not map.
        /// </summary>
        public GALRALIX.GUI.Common.DialogResult ShowDialog()
        {
            return Translate.DialogResult.ToCommon(ShowModal());
        }

        /// <summary>
        /// Hides the base Close, so a call through a wx.Dialog reference skips the Manager
        /// notification. buttonClose_Click calls this version.
        /// </summary>
        public new void Close()
        {
            Manager.OnSearchClose();
            base.Close();
        }

        public bool Visible
        {
            get
            {
                return IsShown;
            }
            set
            {
                Show(value);
            }
        }

        #endregion
    }
}

/*
 * Shows a tabbed options dialog for the plug-in directory, the report directory and two log
 * switches, and edits a working copy of the shared options held in Common.Options. ShowDialog
 * builds that copy and hooks its Changed and Selected events to keep the path boxes and the
 * Advanced button current. It then fills the plug-in list and runs the modal form, and only an OK
 * result replaces Common.Options with a fresh copy. Options loads its values from the AppSettings
 * configuration section and writes them back into it whenever it is copied or saved. Plugins holds
 * the plug-in directory, the plug-in collection and a selected index, and raises the events the
 * form listens to.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using GALRALIX.GUI;
using GALRALIX.GUI.Interfaces;

using Common = GALRALIX.Common;

namespace GALRALIX.OptionsComponents
{
	/// <summary>
	/// Summary description for OptionForm.
	/// </summary>
	public class OptionForm : System.Windows.Forms.Form, IDialog
	{
		// ----------------------------------------
		private System.Windows.Forms.ImageList mainImagelist;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonClose;
		// ----------------------------------------
		private System.Windows.Forms.FolderBrowserDialog pathDialog;
		private System.Windows.Forms.TabPage tabpagePlugins;
		private System.Windows.Forms.Button buttonPluginAdvanced;
		private System.Windows.Forms.ListBox listboxPlugin;
		private System.Windows.Forms.Label labelPluginInformation;
		private System.Windows.Forms.GroupBox groupboxPluginDivider;
		private System.Windows.Forms.Label labelPluginNote;
		private System.Windows.Forms.Button buttonPluginPath;
		private System.Windows.Forms.Label labelPluginPath;
		private System.Windows.Forms.TextBox editPluginPath;
		private System.Windows.Forms.TabPage tabpageReports;
		private System.Windows.Forms.Button buttonReportPath;
		private System.Windows.Forms.Label labelReportPath;
		private System.Windows.Forms.TextBox editReportPath;
		// ----------------------------------------
		private Options options;
		private System.Windows.Forms.TabControl tabcontrolOptions;
		// ----------------------------------------
		private System.Windows.Forms.TabPage tabpageLogs;
		private System.Windows.Forms.CheckBox checkBoxSerialLog;
		private System.Windows.Forms.CheckBox checkBoxPluginLog;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.OpenFileDialog fileDialog;
		// ----------------------------------------
		private System.ComponentModel.IContainer components;

		public OptionForm()
		{
			// 
			// Required for Windows Form Designer support
			//
			mainImagelist = GetImagesOptions();
			// mainImagelist is filled before the designer code runs; its three entries get indexes
			// 0, 1 and 2, the ImageIndex values set on the tab pages.
			InitializeComponent();
			// 
			// Remove unused components
			//
			if( (Common.Service == ServiceEnum.Roaming) )
			{
				// When the common service is Roaming the plug-in page is only made invisible; it
				// stays in the tab control's collection.
				tabpagePlugins.Visible = false;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptionForm));
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.pathDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.tabcontrolOptions = new System.Windows.Forms.TabControl();
			this.tabpagePlugins = new System.Windows.Forms.TabPage();
			this.buttonPluginAdvanced = new System.Windows.Forms.Button();
			this.listboxPlugin = new System.Windows.Forms.ListBox();
			this.labelPluginInformation = new System.Windows.Forms.Label();
			this.groupboxPluginDivider = new System.Windows.Forms.GroupBox();
			this.labelPluginNote = new System.Windows.Forms.Label();
			this.buttonPluginPath = new System.Windows.Forms.Button();
			this.labelPluginPath = new System.Windows.Forms.Label();
			this.editPluginPath = new System.Windows.Forms.TextBox();
			this.tabpageReports = new System.Windows.Forms.TabPage();
			this.buttonReportPath = new System.Windows.Forms.Button();
			this.labelReportPath = new System.Windows.Forms.Label();
			this.editReportPath = new System.Windows.Forms.TextBox();
			this.tabpageLogs = new System.Windows.Forms.TabPage();
			this.checkBoxPluginLog = new System.Windows.Forms.CheckBox();
			this.checkBoxSerialLog = new System.Windows.Forms.CheckBox();
			this.fileDialog = new System.Windows.Forms.OpenFileDialog();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tabcontrolOptions.SuspendLayout();
			this.tabpagePlugins.SuspendLayout();
			this.tabpageReports.SuspendLayout();
			this.tabpageLogs.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(184, 344);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 24);
			this.buttonOk.TabIndex = 2;
			this.buttonOk.Text = "Ok";
			this.buttonOk.Click += new System.EventHandler(this.OkBtnClicked);
			// 
			// buttonClose
			// 
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(272, 344);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.TabIndex = 3;
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new System.EventHandler(this.CancelBtnClicked);
			// 
			// pathDialog
			// 
			this.pathDialog.ShowNewFolderButton = false;
			// 
			// tabcontrolOptions
			// 
			this.tabcontrolOptions.Controls.Add(this.tabpagePlugins);
			this.tabcontrolOptions.Controls.Add(this.tabpageReports);
			this.tabcontrolOptions.Controls.Add(this.tabpageLogs);
			this.tabcontrolOptions.HotTrack = true;
			this.tabcontrolOptions.ItemSize = new System.Drawing.Size(49, 20);
			this.tabcontrolOptions.Location = new System.Drawing.Point(8, 8);
			this.tabcontrolOptions.Name = "tabcontrolOptions";
			this.tabcontrolOptions.SelectedIndex = 0;
			this.tabcontrolOptions.Size = new System.Drawing.Size(344, 328);
			this.tabcontrolOptions.TabIndex = 5;
			// 
			// tabpagePlugins
			// 
			this.tabpagePlugins.Controls.Add(this.buttonPluginAdvanced);
			this.tabpagePlugins.Controls.Add(this.listboxPlugin);
			this.tabpagePlugins.Controls.Add(this.labelPluginInformation);
			this.tabpagePlugins.Controls.Add(this.groupboxPluginDivider);
			this.tabpagePlugins.Controls.Add(this.labelPluginNote);
			this.tabpagePlugins.Controls.Add(this.buttonPluginPath);
			this.tabpagePlugins.Controls.Add(this.labelPluginPath);
			this.tabpagePlugins.Controls.Add(this.editPluginPath);
			this.tabpagePlugins.ImageIndex = 0;
			this.tabpagePlugins.Location = new System.Drawing.Point(4, 24);
			this.tabpagePlugins.Name = "tabpagePlugins";
			this.tabpagePlugins.Size = new System.Drawing.Size(336, 300);
			this.tabpagePlugins.TabIndex = 0;
			this.tabpagePlugins.Text = "Plug-ins";
			this.tabpagePlugins.ToolTipText = "Plug-in Options";
			// 
			// buttonPluginAdvanced
			// 
			this.buttonPluginAdvanced.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonPluginAdvanced.Location = new System.Drawing.Point(208, 264);
			this.buttonPluginAdvanced.Name = "buttonPluginAdvanced";
			this.buttonPluginAdvanced.Size = new System.Drawing.Size(96, 23);
			this.buttonPluginAdvanced.TabIndex = 10;
			this.buttonPluginAdvanced.Text = "Advanced...";
			this.buttonPluginAdvanced.Click += new System.EventHandler(this.PluginsAdvancedBtnClick);
			// 
			// listboxPlugin
			// 
			this.listboxPlugin.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listboxPlugin.ItemHeight = 15;
			this.listboxPlugin.Items.AddRange(new object[] {
															   "dsfdf",
															   "sdffsd"});
			this.listboxPlugin.Location = new System.Drawing.Point(16, 144);
			this.listboxPlugin.Name = "listboxPlugin";
			this.listboxPlugin.Size = new System.Drawing.Size(304, 109);
			this.listboxPlugin.TabIndex = 9;
			this.listboxPlugin.KeyDown += new KeyEventHandler(this.PluginsListBoxKeyDown);
			this.listboxPlugin.DoubleClick += new EventHandler(this.PluginsListBoxDoubleClick);
			this.listboxPlugin.SelectedValueChanged += new System.EventHandler(this.PluginsListBoxSelectedValueChanged);
			this.listboxPlugin.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.PluginsListBoxDrawItem);
			// 
			// labelPluginInformation
			// 
			this.labelPluginInformation.AutoSize = true;
			this.labelPluginInformation.Location = new System.Drawing.Point(16, 120);
			this.labelPluginInformation.Name = "labelPluginInformation";
			this.labelPluginInformation.Size = new System.Drawing.Size(130, 16);
			this.labelPluginInformation.TabIndex = 8;
			this.labelPluginInformation.Text = "Currently loaded plug-ins";
			// 
			// groupboxPluginDivider
			// 
			this.groupboxPluginDivider.Location = new System.Drawing.Point(144, 126);
			this.groupboxPluginDivider.Name = "groupboxPluginDivider";
			this.groupboxPluginDivider.Size = new System.Drawing.Size(176, 3);
			this.groupboxPluginDivider.TabIndex = 7;
			this.groupboxPluginDivider.TabStop = false;
			// 
			// labelPluginNote
			// 
			this.labelPluginNote.Location = new System.Drawing.Point(24, 80);
			this.labelPluginNote.Name = "labelPluginNote";
			this.labelPluginNote.Size = new System.Drawing.Size(282, 40);
			this.labelPluginNote.TabIndex = 6;
			this.labelPluginNote.Text = Common.ResourceManager.GetString("OptionForm.labelPluginNote.Text");
			// 
			// buttonPluginPath
			// 
			this.buttonPluginPath.Image = ((Image)(resources.GetObject("buttonPluginPath.Image")));
			this.buttonPluginPath.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonPluginPath.Location = new System.Drawing.Point(298, 37);
			this.buttonPluginPath.Name = "buttonPluginPath";
			this.buttonPluginPath.Size = new System.Drawing.Size(24, 24);
			this.buttonPluginPath.TabIndex = 5;
			this.buttonPluginPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonPluginPath.Click += new System.EventHandler(this.PluginsPathBtnClicked);
			// 
			// labelPluginPath
			// 
			this.labelPluginPath.Location = new System.Drawing.Point(24, 16);
			this.labelPluginPath.Name = "labelPluginPath";
			this.labelPluginPath.Size = new System.Drawing.Size(196, 16);
			this.labelPluginPath.TabIndex = 4;
			this.labelPluginPath.Text = "Plug-in Directory";
			// 
			// editPluginPath
			// 
			this.editPluginPath.Location = new System.Drawing.Point(16, 40);
			this.editPluginPath.Name = "editPluginPath";
			this.editPluginPath.ReadOnly = true;
			this.editPluginPath.Size = new System.Drawing.Size(272, 20);
			this.editPluginPath.TabIndex = 3;
			this.editPluginPath.Text = "";
			// 
			// tabpageReports
			// 
			this.tabpageReports.Controls.Add(this.buttonReportPath);
			this.tabpageReports.Controls.Add(this.labelReportPath);
			this.tabpageReports.Controls.Add(this.editReportPath);
			this.tabpageReports.ImageIndex = 1;
			this.tabpageReports.Location = new System.Drawing.Point(4, 24);
			this.tabpageReports.Name = "tabpageReports";
			this.tabpageReports.Size = new System.Drawing.Size(336, 300);
			this.tabpageReports.TabIndex = 1;
			this.tabpageReports.Text = "Reports";
			// 
			// buttonReportPath
			// 
			this.buttonReportPath.Image = ((Image)(resources.GetObject("buttonReportPath.Image")));
			this.buttonReportPath.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonReportPath.Location = new System.Drawing.Point(298, 37);
			this.buttonReportPath.Name = "buttonReportPath";
			this.buttonReportPath.Size = new System.Drawing.Size(24, 24);
			this.buttonReportPath.TabIndex = 8;
			this.buttonReportPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonReportPath.Click += new System.EventHandler(this.ReportsPathBtnClicked);
			// 
			// labelReportPath
			// 
			this.labelReportPath.Location = new System.Drawing.Point(24, 16);
			this.labelReportPath.Name = "labelReportPath";
			this.labelReportPath.Size = new System.Drawing.Size(152, 16);
			this.labelReportPath.TabIndex = 7;
			this.labelReportPath.Text = "Scheme directory";
			// 
			// editReportPath
			// 
			this.editReportPath.Location = new System.Drawing.Point(16, 40);
			this.editReportPath.Name = "editReportPath";
			this.editReportPath.ReadOnly = true;
			this.editReportPath.Size = new System.Drawing.Size(272, 20);
			this.editReportPath.TabIndex = 6;
			this.editReportPath.Text = "";
			// 
			// tabpageLogs
			// 
			this.tabpageLogs.Controls.Add(this.checkBoxPluginLog);
			this.tabpageLogs.Controls.Add(this.checkBoxSerialLog);
			this.tabpageLogs.ImageIndex = 2;
			this.tabpageLogs.Location = new System.Drawing.Point(4, 24);
			this.tabpageLogs.Name = "tabpageLogs";
			this.tabpageLogs.Size = new System.Drawing.Size(336, 300);
			this.tabpageLogs.TabIndex = 2;
			this.tabpageLogs.Text = "Logs";
			// 
			// checkBoxPluginLog
			// 
			this.checkBoxPluginLog.Location = new System.Drawing.Point(16, 16);
			this.checkBoxPluginLog.Name = "checkBoxPluginLog";
			this.checkBoxPluginLog.Size = new System.Drawing.Size(80, 16);
			this.checkBoxPluginLog.TabIndex = 1;
			this.checkBoxPluginLog.Text = "Plug-in Log";
			this.toolTip.SetToolTip(this.checkBoxPluginLog, "Includes logical information about plug-in\'s work (information is written into the file plug-in.<plug-in name>.log).");
			this.checkBoxPluginLog.CheckedChanged += new System.EventHandler(this.checkBoxPluginLog_CheckedChanged);
			// 
			// checkBoxSerialLog
			// 
			this.checkBoxSerialLog.Location = new System.Drawing.Point(16, 48);
			this.checkBoxSerialLog.Name = "checkBoxSerialLog";
			this.checkBoxSerialLog.Size = new System.Drawing.Size(80, 24);
			this.checkBoxSerialLog.TabIndex = 0;
			this.checkBoxSerialLog.Text = "Serial Log";
			this.toolTip.SetToolTip(this.checkBoxSerialLog, "Includes information about data exchange between ports (information is written in" +
				"to the file plug-in.<plug-in name>.dump).");
			this.checkBoxSerialLog.CheckedChanged += new System.EventHandler(this.checkBoxSerialLog_CheckedChanged);
			// 
			// fileDialog
			// 
			this.fileDialog.Filter = "Xslt|*.xslt";
			this.fileDialog.Title = "XSLT-file";
			// 
			// OptionForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(362, 378);
			this.Controls.Add(this.tabcontrolOptions);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.tabcontrolOptions.ResumeLayout(false);
			this.tabpagePlugins.ResumeLayout(false);
			this.tabpageReports.ResumeLayout(false);
			this.tabpageLogs.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// This runs when base.ShowDialog first shows the form, so options must already have been
		/// created by ShowDialog. Setting Checked raises the CheckedChanged handlers, which write
		/// the same values back into options.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			checkBoxSerialLog.Checked = options.SerialLog;
			checkBoxPluginLog.Checked = options.PluginLog;
			base.OnLoad (e);
		}
		/// <summary>
		/// Sets plug-ins directory
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PluginsPathBtnClicked(object sender, EventArgs e)
		{
			// One folder dialog serves both the plug-in and report paths, so the description is
			// set again on every use.
			pathDialog.Description = Common.ResourceManager.GetString("OptionForm.pathDialog.Description.Plugins");
			try
			{
				// If reading the path or handing it to the dialog throws, the dialog starts with
				// an empty selection instead.
				pathDialog.SelectedPath = options.Plugins.Path;
			}
			catch(Exception)
			{
				pathDialog.SelectedPath = "";
			}
			// ----------------------------------------
			if(pathDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// Setting Path raises Plugins.Changed, and its PluginsChanged handler copies the
				// new path into the read-only text box; a cancelled dialog leaves the path
				// untouched.
				options.Plugins.Path = pathDialog.SelectedPath;
			}
		}
		/// <summary>
		/// Sets report directory
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ReportsPathBtnClicked(object sender, EventArgs e)
		{
			pathDialog.Description = Common.ResourceManager.GetString("OptionForm.pathDialog.Description.Reports");
			try
			{
				pathDialog.SelectedPath = options.Reports.Path;
			}
			catch(Exception)
			{
				pathDialog.SelectedPath = "";
			}
			// ----------------------------------------
			if(pathDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// ReportsChanged, subscribed in ShowDialog, shows the path in editReportPath
				// whenever Reports raises Changed.
				options.Reports.Path = pathDialog.SelectedPath;
			}
		}
		/// <summary>
		/// Close form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CancelBtnClicked(object sender, EventArgs e)
		{
			// ----------------------------------------
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// Only the working copy was edited, so closing with Cancel leaves Common.Options as it
			// was.
			Close();
		}
		/// <summary>
		/// Save options
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OkBtnClicked(object sender, EventArgs e)
		{
			// ---------------------------------------------
			DialogResult = System.Windows.Forms.DialogResult.OK;
			// ----------------------------------------
			try
			{
				// Save copies the working values into the AppSettings section and then saves the
				// whole configuration.
				options.Save();
			}
			catch(Exception ex)
			{
				// A failed save is only reported. DialogResult is already OK, so the form still
				// closes with OK and ShowDialog still replaces Common.Options.
				MessageBox.Show(
					ex.Message, "Configuration", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);	
			}
			// ----------------------------------------
			Close();
		}
		/// <summary>
		/// Paints items
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PluginsListBoxDrawItem(object sender, DrawItemEventArgs e)
		{
			// Index is -1 when there is no item to paint. Items are cast with as Plugin, so the
			// list must hold only Plugin objects when drawn.
			if(e.Index >= 0)
			{
				// ----------------------------------------
				Plugin plugin = listboxPlugin.Items[e.Index] as Plugin;
				// ----------------------------------------
				e.DrawBackground();
				// ----------------------------------------
				Brush brush;
				// Plug-ins with Status.Id of zero or more use the normal text color and those
				// below zero use InactiveCaption; a selected row uses HighlightText in both cases.
				if(plugin.Status.Id >= 0)
				{
					brush = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? SystemBrushes.HighlightText : SystemBrushes.ControlText;
				}
				else
				{
					brush = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? SystemBrushes.HighlightText : SystemBrushes.InactiveCaption;
				}
				e.Graphics.DrawString(
					plugin.Name, e.Font, 
					brush, e.Bounds, StringFormat.GenericDefault);
				// ----------------------------------------
				e.DrawFocusRectangle();
				// ----------------------------------------
			}
		}
		/// <summary>
		/// Selects the plug-in
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PluginsListBoxSelectedValueChanged(object sender, EventArgs e)
		{
			// Select looks the item up in the plug-in collection and raises Selected with the
			// result, which PluginsSelected uses to enable or disable Advanced.
			Plugin plugin = listboxPlugin.SelectedItem as Plugin;
			// ----------------------------------------
			options.Plugins.Select(plugin);
		}
		/// <summary>
		/// Calls plug-in options
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PluginsAdvancedBtnClick(object sender, EventArgs e)
		{
			AdvancedPluginForm form = new AdvancedPluginForm();
			// The button is enabled only while the last Selected event carried a non-null plug-in.
			form.Show(this, options.Plugins.SelectedPluginItem);
		}
		/// <summary>
		/// Updaates the plug-in default directory
		/// </summary>
		private void PluginsChanged()
		{
			// Handler for Plugins.Changed, which Refresh raises and every Path assignment raises
			// too.
			editPluginPath.Text = options.Plugins.Path;
		}
		/// <summary>
		/// Updaates the reports default directory
		/// </summary>
		private void ReportsChanged()
		{
			editReportPath.Text = options.Reports.Path;
		}
		/// <summary>
		/// Updates commands for the current plug-in
		/// </summary>
		/// <param name="plugin"></param>
		private void PluginsSelected(Plugin plugin)
		{
			// Handler for Plugins.Selected. Both Select overloads raise it, with null when nothing
			// matches.
			buttonPluginAdvanced.Enabled = (plugin != null);
		}
		private ImageList GetImagesOptions()
		{
			ImageList imagelist = new ImageList();
			imagelist.ImageSize = new Size(16, 16);
			imagelist.TransparentColor = Color.Transparent;
			// ----------------------------------------
			imagelist.Images.Add(Common.ResourceManager.GetImage("GUIXP.Plugins.ico"));
			// The reports and logs tabs, at indexes 1 and 2, both get the report icon.
			imagelist.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Report.ico"));
			imagelist.Images.Add(Common.ResourceManager.GetImage("ToolbarXP.Report.ico"));
			// ----------------------------------------
			return imagelist;
		}
		private void PluginsListBoxDoubleClick(object sender, EventArgs e)
		{
			// Double-click, Enter and the Advanced button open the same form, but here only when a
			// plug-in is selected.
			if(options.Plugins.SelectedPluginItem != null)
			{
				AdvancedPluginForm form = new AdvancedPluginForm();
				form.Show(this, options.Plugins.SelectedPluginItem);
			}
		}
		private void PluginsListBoxKeyDown(object sender, KeyEventArgs e)
		{
			// Both Return and LineFeed count as Enter. The key is marked handled only when the
			// advanced form actually opens.
			if( ( e.KeyValue == (int)Keys.Return ) || ( e.KeyValue == (int)Keys.LineFeed ) )
			{
				if(options.Plugins.SelectedPluginItem != null)
				{
					e.Handled = true;
					// ----------------------------------------
					AdvancedPluginForm form = new AdvancedPluginForm();
					form.Show(this, options.Plugins.SelectedPluginItem);
				}
			}
		}
		// -----------------------------
		// IDialog: 
		// -----------------------------
		public GALRALIX.GUI.Common.DialogResult ShowDialog()
		{
			// Each call starts a fresh working copy of Common.Options, and the copy constructor
			// also writes those values into the AppSettings section.
			options = new Options(Common.Options);
			// ----------------------------------------
			options.Plugins.Changed+=new Options.ChangedEvent(PluginsChanged);
			// These handlers must be attached before Refresh, which raises Changed so the path
			// text boxes get their first values.
			options.Reports.Changed+=new Options.ChangedEvent(ReportsChanged);
			options.Plugins.Selected+=new Plugins.SelectedEvent(PluginsSelected);
			// ----------------------------------------
			options.Refresh();
			// ----------------------------------------
			listboxPlugin.Items.Clear();
			// The list is cleared first so the designer's placeholder strings never reach
			// PluginsListBoxDrawItem, which expects Plugin objects.
			foreach(Plugin plugin in options.Plugins.PluginItems)
			{
				listboxPlugin.Items.Add(plugin);
			}
			// Select raises Selected in every case, so this sets the Advanced button's enabled
			// state before the form appears.
			options.Plugins.Select(null);
			// ----------------------------------------
			GALRALIX.GUI.Common.DialogResult result = GALRALIX.GUI.MWF.Translate.DialogResult.ToCommon(base.ShowDialog());
			// ----------------------------------------
			if(result == GALRALIX.GUI.Common.DialogResult.OK)
			{
				// Common.Options receives a new copy rather than the working object itself, and
				// building it writes the values into the AppSettings section again.
				Common.Options = new Options(options);
			}
			// ----------------------------------------
			options.Plugins.Selected-=new Plugins.SelectedEvent(PluginsSelected);
			// Removing a new delegate for the same method and target detaches the one added
			// earlier, since delegate removal compares target and method.
			options.Plugins.Changed-=new Options.ChangedEvent(PluginsChanged);
			options.Reports.Changed-=new Options.ChangedEvent(ReportsChanged);
			// ----------------------------------------
			return result;
		}
		private void checkBoxSerialLog_CheckedChanged(object sender, System.EventArgs e)
		{
			// This is stored only in the working copy and reaches the configuration when Save or a
			// later copy writes the section.
			options.SerialLog = checkBoxSerialLog.Checked;	
		}
		private void checkBoxPluginLog_CheckedChanged(object sender, System.EventArgs e)
		{
			options.PluginLog = checkBoxPluginLog.Checked;
		}
		#region IDialog Members
		/// <summary>
		/// The explicit IDialog members forward to the Form's own Close and Visible.
		/// </summary>
		void IDialog.Close()
		{
			Close();
		}

		bool IDialog.Visible
		{
			get
			{
				return Visible;
			}
			set
			{
				Visible = value;
			}
		}
		#endregion
	}
	/// <summary>
	/// Holds the plug-in and report settings, the language and two log flags, loaded from and
	/// written to the AppSettings configuration section.
	/// </summary>
	public class Options
	{
		// ----------------------------------------
		internal static readonly string DefaultPluginsPath = Application.StartupPath+"\\Plugins";
		// ----------------------------------------
		internal static readonly string DefaultReportsPath = Application.StartupPath+"\\Schemes";
		// ----------------------------------------
		public delegate void ChangedEvent();
		// ----------------------------------------
		private Reports _reports = new Reports();
		private Plugins _plugins = new Plugins();
		// ---------------------------------------
		private Language _language = Language.EN;
		// ---------------------------------------
		private bool _serialLog = false;
		private bool _pluginLog = false;
		/// <summary>
		/// Loads from the AppSettings section and adds an empty one to the configuration if none
		/// exists. Missing path keys keep the defaults under Application.StartupPath.
		/// Convert.ToBoolean turns a missing log key (null) into false and throws FormatException
		/// for text other than True or False.
		/// </summary>
		public Options()
		{
			// ----------------------------------------
			Object settings = Common.Configuration.GetSection(typeof(AppSettings));
			// ----------------------------------------
			if(settings == null)
			{
				settings = new AppSettings();
				Common.Configuration.AddSection(settings);
			}
			// ----------------------------------------
			AppSettings configuration = (AppSettings)settings;
			// ----------------------------
			String strPlugins = configuration["plugins.path"];
			// Assigning Path also calls Plugins.Refresh, which has no effect here because no
			// handler is attached yet.
			if(strPlugins != null) _plugins.Path = strPlugins;
			// ----------------------------
			String strReports = configuration["reports.path"];
			if(strReports != null) _reports.Path = strReports;
			// ----------------------------
			String strLanguage = configuration["language"];
			// ---------------------
			if ("RU" == strLanguage) _language = Language.RU;
			// Any value other than RU or EN, including a missing key, keeps the EN default.
			if ("EN" == strLanguage) _language = Language.EN;
			// -----------------------------------------
			String strSerialLog = configuration["logs.serialLog"];
			// -----------------------------------------
			this._serialLog = Convert.ToBoolean(strSerialLog);
			// -----------------------------------------
			String strPluginLog = configuration["logs.pluginLog"];
			// -----------------------------------------
			this._pluginLog = Convert.ToBoolean(strPluginLog);
			// ----------------------------------------
		}
		/// <summary>
		/// Runs the loading constructor first and then overwrites every value with the source's.
		/// Plugins and Reports get new objects, so edits made through the copy do not touch the
		/// source's objects.
		/// </summary>
		public Options(Options options) : this()
		{
			_plugins = new Plugins(options._plugins);
			_reports = new Reports(options._reports);
			// ----------------------------
			_language = options._language;
			// ----------------------------
			_serialLog = options.SerialLog;
			// The log flags are read through the properties, so a default configuration forces
			// them here. AddSettings then writes all copied values into the section without saving
			// it.
			_pluginLog = options.PluginLog;

			// ----------------------------
			AppSettings settings = null;
			AddSettings(out settings);
			// ----------------------------------------
		}
		public Reports Reports
		{
			get
			{
				return _reports;
			}
		}
		public Plugins Plugins
		{
			get
			{
				return _plugins;
			}
		}
		public Language Language
		{
			get
			{
				return _language;
			}
			set
			{
				_language = value;
			}
		}
		public bool SerialLog
		{
			get
			{
				// Under a default configuration the getter overwrites the stored flag with false,
				// so a value set earlier is lost on the next read.
				if(Common.Manager.DefaultConfiguration)
				{
					_serialLog = false;
				}
				// ---------------------------------
				return _serialLog;
			}
			set
			{
				_serialLog = value;
			}
		}
		public bool PluginLog
		{
			get
			{
				// Same rule as SerialLog, but the forced value is true.
				if(Common.Manager.DefaultConfiguration)
				{
					_pluginLog = true;
				}
				// ---------------------------------
				return _pluginLog;
			}
			set
			{
				_pluginLog = value;
			}
		}
		public void Save()
		{
			// The values edited in the dialog go into the section before the whole configuration is saved.
			AppSettings settings = null;
			AddSettings(out settings);
			// AddSettings must run first, or the saved configuration would hold the section's
			// older values.
			Common.Configuration.SaveConfiguration();
		}
		public void Refresh()
		{
			// Plugins.Refresh raises Changed so listeners reload the path; Reports.Refresh is
			// called in the same way.
			_plugins.Refresh();
			_reports.Refresh();
		}
		private void AddSettings(out AppSettings settings)
		{
			// Language.ToString gives EN or RU and the flags give True or False, which is exactly
			// what the loading constructor reads back.
			settings = (AppSettings)Common.Configuration.GetSection(typeof(AppSettings));
			// ----------------------------------------
			if(settings == null)
			{
				settings = new AppSettings();
				Common.Configuration.AddSection(settings);
			};
			// ----------------------
			settings["plugins.path"] = _plugins.Path;
			settings["reports.path"] = _reports.Path;
			// ----------------------
			settings["language"] = _language.ToString();
			// ----------------------
			settings["logs.serialLog"] = _serialLog.ToString();
			settings["logs.pluginLog"] = _pluginLog.ToString();
		}
	}
	/// <summary>
	/// Keeps the plug-in directory, the plug-in collection and the selected index, where -1 means
	/// nothing is selected.
	/// </summary>
	public class Plugins
	{
		// ----------------------------------------
		public delegate void SelectedEvent(Plugin plugin);
		// ----------------------------------------
		private Options.ChangedEvent _changedHandlers;
		private SelectedEvent _selectedHandlers;
		// ----------------------------------------
		private string _path = Options.DefaultPluginsPath;
		private PluginsCollection _plugins = new PluginsCollection();
		// ----------------------------------------
		private int _selected = -1;
		// ----------------------------------------
		internal Plugins()
		{
		}
		/// <summary>
		/// Copies the path and the collection but not the handlers or the selection, so a copy
		/// starts with no listeners and with -1 selected.
		/// </summary>
		internal Plugins(Plugins plugins)
		{
			_path = plugins._path;
			_plugins = new PluginsCollection(plugins._plugins);
		}
		public string Path
		{
			get
			{
				return _path;
			}
			set
			{
				// Every assignment raises Changed, even when the value is the same as before.
				_path = value;
				// ----------------------------------------
				Refresh();
			}
		}
		public PluginsCollection PluginItems
		{
			get
			{
				return _plugins;
			}
		}
		public Plugin SelectedPluginItem
		{
			get
			{
				Plugin plugin = null;
				// ----------------------------------------
				if((_selected >= 0) && (_selected < _plugins.Count))
				{
					plugin = _plugins[_selected];
				}
				// ----------------------------------------
				return plugin;
			}
		}
		public event Options.ChangedEvent Changed
		{
			// Synchronized add and remove lock the instance while combining delegates.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				_changedHandlers += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				_changedHandlers -= value;
			}
		}
		public event SelectedEvent Selected
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				_selectedHandlers += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				_selectedHandlers -= value;
			}
		}
		internal void Refresh()
		{
			if(_changedHandlers != null)
			{
				_changedHandlers();
			}
		}
		protected virtual void OnSelected(Plugin plugin)
		{
			if(_selectedHandlers != null)
			{
				_selectedHandlers(plugin);
			}
		}
		public void Select(int index)
		{
			// Resetting first means an out-of-range index leaves nothing selected. For example,
			// index 5 with three plug-ins gives -1 and Selected(null).
			_selected = -1;
			// ----------------------------------------
			if((index >= 0) && (index < _plugins.Count))
			{
				_selected = index;
			}
			// ----------------------------------------
			OnSelected(SelectedPluginItem);
		}
		public void Select(Plugin plugin)
		{
			_selected = -1;
			// ----------------------------------------
			if(_plugins.Contains(plugin))
			{
				// A plug-in not in the collection leaves -1, and Selected is then raised with
				// null.
				_selected = _plugins.IndexOf(plugin);
			}
			// ----------------------------------------
			OnSelected(SelectedPluginItem);
		}
	}
}

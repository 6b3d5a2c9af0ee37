/*
 * Shows two database files side by side as a compared tree and lets the user inspect and diff
 * single entries. The file picked as "first" (and, at load, the model's current database) is
 * opened into rightTree, and the "second" file into leftTree. After each load, Compare runs
 * TreeComparer over both roots and hands its lines to the tree view in the document tab. Selecting
 * a line fills the two bottom property tabs from each side's node, and a double-click, Enter or
 * the context menu opens a FilesComparer dialog on the two value streams. Model.IsDirty is saved
 * on load and written back when the form closes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using GALRALIX.DatabaseModel;
using static GALRALIX.DatabaseModel.Common;
using GALRALIX.Comparer.Logic;
using GALRALIX.Comparer;

namespace GALRALIX.Comparer
{
	/// <summary>
	/// The two trees, the dock tabs and the colors dialog are shared by all the handlers below; the
	/// tabs and the colors dialog are created in InitializeDockPanels, not in InitializeComponent.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region Construct/Destruct

        public MainForm()
		{
			InitializeComponent();
            // This order is required: InitializeDockPanels needs the dockPanel, image lists and
            // font dialog from InitializeComponent, and InitResources writes the tab texts, so it
            // would hit null tabs if it ran before the dock panels exist.
            InitializeDockPanels();
            // Replaces the resource keys that InitializeComponent put into the Text properties
            // with the localized strings.
            InitResources();
        }
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
        }
		#endregion 

		#region 初始化-InitializeComponent()
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemFile = new System.Windows.Forms.MenuItem();
            this.menuItemFirst = new System.Windows.Forms.MenuItem();
            this.menuItemSecond = new System.Windows.Forms.MenuItem();
            this.menuItemSeparator = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.menuItemOptions = new System.Windows.Forms.MenuItem();
            this.menuItemColors = new System.Windows.Forms.MenuItem();
            this.menuItemFont = new System.Windows.Forms.MenuItem();
            this.menuItemDefaults = new System.Windows.Forms.MenuItem();
            this.filesPanel = new System.Windows.Forms.Panel();
            this.secondFilesComboBox = new System.Windows.Forms.ComboBox();
            this.firstFilesComboBox = new System.Windows.Forms.ComboBox();
            this.loadFirstFileButton = new System.Windows.Forms.Button();
            this.loadSecondFileButton = new System.Windows.Forms.Button();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemCompareFiles = new System.Windows.Forms.MenuItem();
            this.menuItemExpandAll = new System.Windows.Forms.MenuItem();
            this.menuItemCollapseAll = new System.Windows.Forms.MenuItem();
            this.PMImageList = new System.Windows.Forms.ImageList(this.components);
            this.nodesImageList = new System.Windows.Forms.ImageList(this.components);
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.filesPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFile,
            this.menuItemOptions});
            // 
            // menuItemFile
            // 
            this.menuItemFile.Index = 0;
            this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFirst,
            this.menuItemSecond,
            this.menuItemSeparator,
            this.menuItemExit});
            this.menuItemFile.Text = "Comparer.Menu.File";
            // 
            // menuItemFirst
            // 
            this.menuItemFirst.Index = 0;
            this.menuItemFirst.Shortcut = System.Windows.Forms.Shortcut.F5;
            this.menuItemFirst.Text = "Comparer.Menu.OpenFirst";
            this.menuItemFirst.Click += new System.EventHandler(this.menuItemFirst_Click);
            // 
            // menuItemSecond
            // 
            this.menuItemSecond.Index = 1;
            this.menuItemSecond.Shortcut = System.Windows.Forms.Shortcut.F6;
            this.menuItemSecond.Text = "Comparer.Menu.OpenSecond";
            this.menuItemSecond.Click += new System.EventHandler(this.menuItemSecond_Click);
            // 
            // menuItemSeparator
            // 
            this.menuItemSeparator.Index = 2;
            this.menuItemSeparator.Text = "-";
            // 
            // menuItemExit
            // 
            this.menuItemExit.Index = 3;
            this.menuItemExit.Shortcut = System.Windows.Forms.Shortcut.AltF4;
            this.menuItemExit.Text = "Comparer.Menu.Exit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // menuItemOptions
            // 
            this.menuItemOptions.Index = 1;
            this.menuItemOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemColors,
            this.menuItemFont,
            this.menuItemDefaults});
            this.menuItemOptions.Text = "Comparer.Menu.Options";
            // 
            // menuItemColors
            // 
            this.menuItemColors.Index = 0;
            this.menuItemColors.Text = "Comparer.Menu.Colors";
            this.menuItemColors.Click += new System.EventHandler(this.menuItemColors_Click);
            // 
            // menuItemFont
            // 
            this.menuItemFont.Index = 1;
            this.menuItemFont.Text = "Comparer.Menu.Font";
            this.menuItemFont.Click += new System.EventHandler(this.menuItemFont_Click);
            // 
            // menuItemDefaults
            // 
            this.menuItemDefaults.Index = 2;
            this.menuItemDefaults.Text = "Comparer.Menu.Defaults";
            this.menuItemDefaults.Click += new System.EventHandler(this.menuItemDefaults_Click);
            // 
            // filesPanel
            // 
            this.filesPanel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.filesPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.secondFilesComboBox,
            this.firstFilesComboBox,
            this.loadFirstFileButton,
            this.loadSecondFileButton});
            this.filesPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.filesPanel.DockPadding.Bottom = 5;
            this.filesPanel.DockPadding.Left = 15;
            this.filesPanel.DockPadding.Right = 15;
            this.filesPanel.DockPadding.Top = 5;
            this.filesPanel.Location = new System.Drawing.Point(0, 0);
            this.filesPanel.Name = "filesPanel";
            this.filesPanel.Size = new System.Drawing.Size(712, 32);
            this.filesPanel.TabIndex = 12;
            // 
            // secondFilesComboBox
            // 
            this.secondFilesComboBox.ItemHeight = 13;
            this.secondFilesComboBox.Location = new System.Drawing.Point(360, 4);
            this.secondFilesComboBox.Name = "secondFilesComboBox";
            this.secondFilesComboBox.Size = new System.Drawing.Size(248, 21);
            this.secondFilesComboBox.TabIndex = 1;
            this.secondFilesComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
            // 
            // firstFilesComboBox
            // 
            this.firstFilesComboBox.CausesValidation = false;
            this.firstFilesComboBox.ItemHeight = 13;
            this.firstFilesComboBox.Location = new System.Drawing.Point(8, 4);
            this.firstFilesComboBox.Name = "firstFilesComboBox";
            this.firstFilesComboBox.Size = new System.Drawing.Size(272, 21);
            this.firstFilesComboBox.TabIndex = 0;
            this.firstFilesComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
            // 
            // loadFirstFileButton
            // 
            this.loadFirstFileButton.BackColor = System.Drawing.SystemColors.Control;
            this.loadFirstFileButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.loadFirstFileButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.loadFirstFileButton.Location = new System.Drawing.Point(288, 4);
            this.loadFirstFileButton.Name = "loadFirstFileButton";
            this.loadFirstFileButton.Size = new System.Drawing.Size(60, 22);
            this.loadFirstFileButton.TabIndex = 7;
            this.loadFirstFileButton.Text = "Comparer.Button.Browse";
            this.loadFirstFileButton.Click += new System.EventHandler(this.loadFirstFileButton_Click);
            // 
            // loadSecondFileButton
            // 
            this.loadSecondFileButton.BackColor = System.Drawing.SystemColors.Control;
            this.loadSecondFileButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.loadSecondFileButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.loadSecondFileButton.Location = new System.Drawing.Point(616, 4);
            this.loadSecondFileButton.Name = "loadSecondFileButton";
            this.loadSecondFileButton.Size = new System.Drawing.Size(56, 22);
            this.loadSecondFileButton.TabIndex = 8;
            this.loadSecondFileButton.Text = "Comparer.Button.Browse";
            this.loadSecondFileButton.Click += new System.EventHandler(this.loadSecondFileButton_Click);
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemCompareFiles,
            this.menuItemExpandAll,
            this.menuItemCollapseAll});
            this.contextMenu.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
            // 
            // menuItemCompareFiles
            // 
            this.menuItemCompareFiles.DefaultItem = true;
            this.menuItemCompareFiles.Index = 0;
            this.menuItemCompareFiles.Text = "Comparer.ContextMenu.CompareFiles";
            this.menuItemCompareFiles.Click += new System.EventHandler(this.menuItemCompareFiles_Click);
            // 
            // menuItemExpandAll
            // 
            this.menuItemExpandAll.Index = 1;
            this.menuItemExpandAll.Text = "Comparer.ContextMenu.ExpandAll";
            this.menuItemExpandAll.Click += new System.EventHandler(this.menuItemExpandAll_Click);
            // 
            // menuItemCollapseAll
            // 
            this.menuItemCollapseAll.Index = 2;
            this.menuItemCollapseAll.Text = "Comparer.ContextMenu.CollapseAll";
            this.menuItemCollapseAll.Click += new System.EventHandler(this.menuItemCollapseAll_Click);
            // 
            // PMImageList
            // 
            this.PMImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.PMImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // nodesImageList
            // 
            this.nodesImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.nodesImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // fontDialog
            // 
            this.fontDialog.ScriptsOnly = true;
            this.fontDialog.ShowApply = true;
            this.fontDialog.ShowColor = true;
            this.fontDialog.ShowHelp = true;
            // 
            // dockPanel
            // 
            this.dockPanel.Theme = new DockThemes.PlainTheme();
            this.dockPanel.ActiveAutoHideContent = null;
            this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
            this.dockPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.dockPanel.Location = new System.Drawing.Point(0, 32);
            this.dockPanel.Name = "dockPanel";
            this.dockPanel.Size = new System.Drawing.Size(712, 470);
            this.dockPanel.TabIndex = 13;
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(712, 502);
            this.Controls.Add(this.dockPanel);
            this.Controls.Add(this.filesPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.KeyPreview = true;
            this.Menu = this.mainMenu;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ComparerForm.Title.Text";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.filesPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

		#region 私有变量定义
        private OpenFileDialog openFileDialog;
        private System.Windows.Forms.Panel filesPanel;
        private System.Windows.Forms.Button loadFirstFileButton;
        private System.Windows.Forms.Button loadSecondFileButton;
        private MainMenu mainMenu;
        private System.Windows.Forms.MenuItem menuItemFile;
        private System.Windows.Forms.MenuItem menuItemFirst;
        private System.Windows.Forms.MenuItem menuItemSecond;
        private System.Windows.Forms.MenuItem menuItemExit;
        private System.Windows.Forms.MenuItem menuItemOptions;
        private System.Windows.Forms.MenuItem menuItemColors;
        private System.Windows.Forms.MenuItem menuItemSeparator;
        private System.Windows.Forms.ComboBox secondFilesComboBox;
        private System.Windows.Forms.ComboBox firstFilesComboBox;
        private System.Windows.Forms.ImageList nodesImageList;
        private System.Windows.Forms.ImageList PMImageList;
        private System.Windows.Forms.MenuItem menuItemFont;
        private System.Windows.Forms.FontDialog fontDialog;
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem menuItemCompareFiles;
        private System.Windows.Forms.MenuItem menuItemExpandAll;
        private System.Windows.Forms.MenuItem menuItemCollapseAll;
        private System.ComponentModel.IContainer components;
		#endregion

        /// <summary>
        /// Looks up each localized string by the same key that InitializeComponent used as
        /// placeholder text; the tab titles set here override the English defaults from
        /// InitializeDockPanels.
        /// </summary>
        private void InitResources()
        {
            // Menu initializing
            menuItemFile.Text = ResourceManager.Instance.GetString("Comparer.Menu.File");
            menuItemFirst.Text = ResourceManager.Instance.GetString("Comparer.Menu.OpenFirst");
            menuItemSecond.Text = ResourceManager.Instance.GetString("Comparer.Menu.OpenSecond");
            menuItemExit.Text = ResourceManager.Instance.GetString("Comparer.Menu.Exit");
            menuItemOptions.Text = ResourceManager.Instance.GetString("Comparer.Menu.Options");
            menuItemColors.Text = ResourceManager.Instance.GetString("Comparer.Menu.Colors");
            menuItemFont.Text = ResourceManager.Instance.GetString("Comparer.Menu.Font");
            menuItemDefaults.Text = ResourceManager.Instance.GetString("Comparer.Menu.Defaults");

            loadFirstFileButton.Text = ResourceManager.Instance.GetString("Comparer.Button.Browse");
            loadSecondFileButton.Text = ResourceManager.Instance.GetString("Comparer.Button.Browse");

            // The context menu initializing
            menuItemCompareFiles.Text = ResourceManager.Instance.GetString("Comparer.ContextMenu.CompareFiles");
            menuItemExpandAll.Text = ResourceManager.Instance.GetString("Comparer.ContextMenu.ExpandAll");
            menuItemCollapseAll.Text = ResourceManager.Instance.GetString("Comparer.ContextMenu.CollapseAll");

            this.Text = ResourceManager.Instance.GetString("ComparerForm.Title.Text");

            compareViewTab.Text = ResourceManager.Instance.GetString("Comparer.TreeView.Text");
            leftPropViewTab.Text = ResourceManager.Instance.GetString("Comparer.LeftProperties.Text");
            rightPropViewTab.Text = ResourceManager.Instance.GetString("Comparer.RightProperties.Text");

            // The order of these adds fixes each image's index in nodesImageList. For example,
            // Phone lands at 0, 15, 16 and 17, Folder at 10 and BinaryDelete at 20, for 21 images
            // in all; reordering them changes the icon shown for any state index the tree view
            // uses.
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Phone.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Phonebook.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.SMS.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.CallsHistory.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Calendar.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Binary.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Image.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Tone.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Java.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Profile.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Folder.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Todo.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.GPRS.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Wap.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Locked.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Phone.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Phone.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Phone.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Logos.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.FolderDelete.ico"));
            nodesImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.BinaryDelete.ico"));

            // Minus ends up at index 0 and Plus at index 1 of the list that the view uses for
            // expand and collapse glyphs.
            PMImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Minus.ico"));
            PMImageList.Images.Add(ResourceManager.Instance.GetImage("TreeViewXP.Plus.ico"));
        }

        /// <summary>
        /// Creates the three dock tabs: the comparison tree as the document and two property tabs
        /// docked at the bottom. It also wires the tree view's events and context menu.
        /// </summary>
        private void InitializeDockPanels()
        {
            // Resetting first gives the clone below the dialog's default font, not an earlier
            // choice.
            fontDialog.Reset();

            compareViewTab = new ComparerTreeTabPage();
            compareViewTab.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            compareViewTab.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Document);
            compareViewTab.Invalidate();
            // Placeholder title; InitResources replaces it right after the constructor calls this
            // method.
            compareViewTab.Text = "Tree comparing";

            // State images come from nodesImageList and the expand and collapse glyphs from
            // PMImageList, both filled later in InitResources.
            compareViewTab.ComparerView.StateImageList = nodesImageList;
            compareViewTab.ComparerView.ImageListPlusMinus = PMImageList;

            compareViewTab.ComparerView.Dock = DockStyle.Fill;
            // The view takes copies: Mono's FontDialog disposes the font it hands out.
            compareViewTab.ComparerView.Font = (Font)fontDialog.Font.Clone();
            compareViewTab.ComparerView.SelectedIndexChanged += new EventHandler(ComparerView_SelectedIndexChanged);
            compareViewTab.ComparerView.DoubleClick += new EventHandler(ComparerView_DoubleClick);
            compareViewTab.ComparerView.ContextMenu = this.contextMenu;

            leftPropViewTab = new PropertiesTabPage();
            leftPropViewTab.Text = "Left case properties";
            leftPropViewTab.Show(dockPanel, DockState.DockBottom);
            DockPane leftPropViewTabPane = dockPanel.Theme.Extender.DockPaneFactory.CreateDockPane(leftPropViewTab, DockState.DockBottom, true);
            leftPropViewTab.Pane = leftPropViewTabPane;

            rightPropViewTab = new PropertiesTabPage();
            rightPropViewTab.Text = "Right case properties";
            rightPropViewTab.Show(dockPanel, DockState.DockBottom);
            DockPane rightPropViewTabPane = dockPanel.Theme.Extender.DockPaneFactory.CreateDockPane(rightPropViewTab, DockState.DockBottom, true);

            // Created once here and reused by the Colors and Defaults menu items.
            colorsOptionsForm = new ColorsOptions();
        }
        private GALRALIX.Comparer.Logic.ComparableTree leftTree = new ComparableTree();
        private GALRALIX.Comparer.Logic.ComparableTree rightTree = new ComparableTree();
        /// <summary>
        /// Holds Model.IsDirty as it was when the form loaded, so that MainForm_Closing can restore
        /// it.
        /// </summary>
        private bool backUpChanges_ = false;
        #endregion

		#region 事件处理函数
        private void MainForm_Load(object sender, System.EventArgs e)
        {
            // Mono's ShowDialog disabled the panes of this form too; they are enabled again.
            foreach (DockContent content in dockPanel.Contents)
                content.Enabled = true;
            // The flag is saved before rightTree opens the model's database, so the closing
            // handler restores the value from before anything this form did.
            backUpChanges_ = GALRALIX.DatabaseModel.Common.Model.IsDirty;
            rightTree.Open(GALRALIX.DatabaseModel.Common.Model.Database);

            // At this point leftTree has not been opened from any file, so the first comparison
            // runs against a freshly constructed tree.
            Compare();

            // Only a non-empty path is shown and added to the first combo box; with no database
            // the view still shows the comparison made above.
            if (GALRALIX.DatabaseModel.Common.Model.Database != null && GALRALIX.DatabaseModel.Common.Model.Database != String.Empty)
            {
                firstFilesComboBox.Text = GALRALIX.DatabaseModel.Common.Model.Database;
                firstFilesComboBox.Items.Add(GALRALIX.DatabaseModel.Common.Model.Database);
            }
        }
        /// <summary>
        /// KeyPreview is set in InitializeComponent, so the form sees Enter before the focused
        /// control does, and Enter anywhere on the form opens the file comparer for the selected
        /// line.
        /// </summary>
        private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.OpenFileComparer(compareViewTab.ComparerView.SelectedLine);
            }
        }

        /// <summary>
        /// Nothing here cancels closing; both trees are closed and the dirty flag goes back to its
        /// value from load time.
        /// </summary>
        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            leftTree.Close();
            rightTree.Close();
            GALRALIX.DatabaseModel.Common.Model.IsDirty = backUpChanges_;
        }

        #region 菜单处理函数
        private void menuItemFont_Click(object sender, System.EventArgs e)
        {
            if (fontDialog.ShowDialog() == DialogResult.OK)
            {
                // A copy is assigned for the same reason given in InitializeDockPanels. Cancelling
                // the dialog leaves the current font unchanged.
                compareViewTab.ComparerView.Font = (Font)fontDialog.Font.Clone();
            }
        }

        private void menuItemCompareFiles_Click(object sender, System.EventArgs e)
        {
            OpenFileComparer(compareViewTab.ComparerView.SelectedLine);
        }

        private void menuItemExpandAll_Click(object sender, System.EventArgs e)
        {
            compareViewTab.ComparerView.ExpandAll();
        }

        private void menuItemCollapseAll_Click(object sender, System.EventArgs e)
        {
            compareViewTab.ComparerView.CollapseAll();
        }

        /// <summary>
        /// The dialog is first loaded with the view's current colors, so Cancel leaves them as they
        /// were. The mapping is firstColor to new nodes, secondColor to changed nodes and
        /// thirdColor to empty nodes.
        /// </summary>
        private void menuItemColors_Click(object sender, System.EventArgs e)
        {
            colorsOptionsForm.firstColor = compareViewTab.ComparerView.NewNodeColor;
            colorsOptionsForm.secondColor = compareViewTab.ComparerView.ChangedNodeColor;
            colorsOptionsForm.thirdColor = compareViewTab.ComparerView.EmptyNodeColor;

            if (colorsOptionsForm.ShowDialog(this) == DialogResult.OK)
            {
                compareViewTab.ComparerView.NewNodeColor = colorsOptionsForm.firstColor;
                compareViewTab.ComparerView.ChangedNodeColor = colorsOptionsForm.secondColor;
                compareViewTab.ComparerView.EmptyNodeColor = colorsOptionsForm.thirdColor;
            }
        }
	 #endregion
        /// <summary>
        /// The "first" file is loaded into rightTree. The left tree's file name is passed so that
        /// LoadData can refuse the same path on both sides.
        /// </summary>
        private void loadFirstFileButton_Click(object sender, System.EventArgs e)
        {
            if (LoadData(ref rightTree, leftTree.FileName))
            {
                firstFilesComboBox.Text = this.rightTree.FileName;
                // Items.Add appends without checking, so loading the same file twice lists it
                // twice.
                firstFilesComboBox.Items.Add(this.rightTree.FileName);
                Compare();
            }
        }

        /// <summary>
        /// Mirror of the handler above: the "second" file goes into leftTree and is checked against
        /// rightTree's file name.
        /// </summary>
        private void loadSecondFileButton_Click(object sender, System.EventArgs e)
        {
            if (LoadData(ref leftTree, rightTree.FileName))
            {
                secondFilesComboBox.Text = this.leftTree.FileName;
                secondFilesComboBox.Items.Add(this.leftTree.FileName);
                Compare();
            }
        }

        /// <summary>
        /// Each side's properties come from its own TreeItem. If a side has no node, GetProperties
        /// returns null and that tab is repopulated with null.
        /// </summary>
        private void ComparerView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (compareViewTab.ComparerView.SelectedLine != null)
            {
                TreeItem left = compareViewTab.ComparerView.SelectedLine.LeftItem;
                TreeItem right = compareViewTab.ComparerView.SelectedLine.RightItem;
                leftPropViewTab.Repopulate(GetProperties(left));
                rightPropViewTab.Repopulate(GetProperties(right));
            }
        }
        private void ComparerView_DoubleClick(object sender, System.EventArgs e)
        {
            this.OpenFileComparer(compareViewTab.ComparerView.SelectedLine);
        }
		#endregion

		#region 处理辅助函数
        /// <summary>
        /// Builds a new TreeComparer for the current left and right roots on every call. Its Result
        /// replaces the view's Lines, and Refresh repaints at once, so earlier results are not
        /// kept.
        /// </summary>
        private void Compare()
        {
            TreeComparer comparer = new TreeComparer(this.leftTree.Root, this.rightTree.Root);
            comparer.Do();

            compareViewTab.ComparerView.Lines = comparer.Result;
            compareViewTab.ComparerView.Refresh();
            return;
        }

        /// <summary>
        /// Opens the right and left values as streams, if present, and shows them in a modal
        /// FilesComparer. It does nothing if no line is selected or neither side holds a Value.
        /// </summary>
        private void OpenFileComparer(TreeLine selectedLine)
        {
            if (selectedLine != null)
            {
                GALRALIX.DatabaseModel.Database.Value rightValue = this.GetValue(selectedLine.RightItem);
                GALRALIX.DatabaseModel.Database.Value leftValue = this.GetValue(selectedLine.LeftItem);

                if (rightValue != null || leftValue != null)
                {
                    try
                    {
                        // A side without a Value is passed as Stream.Null, so the dialog still
                        // gets two streams when an entry exists on only one side.
                        Stream firstStream = Stream.Null;
                        Stream secondStream = Stream.Null;

                        if (rightValue != null)
                        {
                            rightValue.OpenStream();
                            firstStream = rightValue.Stream;
                        }

                        if (leftValue != null)
                        {
                            leftValue.OpenStream();
                            secondStream = leftValue.Stream;
                        }
                        // The left stream goes in as the constructor's first argument and the
                        // right stream as its second.
                        FilesComparer comparer = new FilesComparer(secondStream, firstStream);
                        comparer.Text = string.Format(ResourceManager.Instance.GetString("Comparer.FileComparing.Text"), selectedLine.RightItem.Text);
                        comparer.ShowDialog(this);
                    }
                    finally
                    {
                        // Runs after the dialog closes or after any exception, so every stream
                        // opened above is closed again; exceptions still propagate to the caller.
                        if (rightValue != null)
                        {
                            rightValue.CloseStream();
                        }

                        if (leftValue != null)
                        {
                            leftValue.CloseStream();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the open dialog and opens the chosen file into tree. It returns true only on
        /// success. A cancelled dialog, a path equal to other, or a failing Open returns false, and
        /// the two error cases show a message box.
        /// </summary>
        private bool LoadData(ref ComparableTree tree, string other)
        {
            openFileDialog.Filter = ResourceManager.Instance.GetString("PDAConstructor.FileFilter");
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    // Ordinal string equality: if other is "C:\a.db" and the user picks "C:\a.db",
                    // the message is shown. A path that differs only in letter case does not match
                    // here.
                    if (other == openFileDialog.FileName)
                        throw new Exception(string.Format(ResourceManager.Instance.GetString("Comparer.Message.CompareOneself"), other));
                    tree.Open(openFileDialog.FileName);
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, ResourceManager.Instance.GetString("Application.Database.Opening"));
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the GridValue stored on the Property node of the item's Node tag, or null when
        /// the tag or that node is null, or when the entity is not a GridValue.
        /// </summary>
        private GALRALIX.DatabaseModel.Database.GridValue GetProperties(GALRALIX.Comparer.Logic.TreeItem item)
        {
            if (item.Tag != null)
            {
                GALRALIX.DatabaseModel.Database.Node node = (item.Tag as GALRALIX.DatabaseModel.Database.Node).Property;

                if (node != null)
                    return node.DataEntity as GALRALIX.DatabaseModel.Database.GridValue;
            }

            return null;
        }

        /// <summary>
        /// Returns the node's DataEntity only when it is a Value. A null tag, a null entity or any
        /// other entity type gives null, and OpenFileComparer skips that side.
        /// </summary>
        private GALRALIX.DatabaseModel.Database.Value GetValue(GALRALIX.Comparer.Logic.TreeItem item)
        {
            if (item.Tag != null)
            {
                GALRALIX.DatabaseModel.Database.DataEntity entity = (item.Tag as GALRALIX.DatabaseModel.Database.Node).DataEntity;

                if (entity != null)
                {
                    GALRALIX.DatabaseModel.Database.Value val = entity as GALRALIX.DatabaseModel.Database.Value;

                    if (val != null)
                        return val;
                }
            }

            return null;
        }

        /// <summary>
        /// An item with a null tag counts as not being a folder, so an empty side does not disable
        /// the compare item.
        /// </summary>
        private bool IsFolder(GALRALIX.Comparer.Logic.TreeItem item)
        {
            return item.Tag != null && (item.Tag as GALRALIX.DatabaseModel.Database.Node).IsFolder();
        }

        private void menuItemExit_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void menuItemFirst_Click(object sender, System.EventArgs e)
        {
            // Shares the button's logic, so F5 behaves exactly like the first Browse button.
            loadFirstFileButton_Click(sender, e);
        }

        private void menuItemSecond_Click(object sender, System.EventArgs e)
        {
            // Same as above for F6 and the second Browse button.
            loadSecondFileButton_Click(sender, e);
        }

        /// <summary>
        /// The compare item is enabled only when a line is selected and neither side is a folder;
        /// sides that are empty are allowed.
        /// </summary>
        private bool isComparerMenuItemEnable()
        {
            if (compareViewTab.ComparerView.SelectedLine == null)
                return false;
            if (IsFolder(compareViewTab.ComparerView.SelectedLine.RightItem))
                return false;
            if (IsFolder(compareViewTab.ComparerView.SelectedLine.LeftItem))
                return false;

            return true;
        }

        /// <summary>
        /// The three items are enabled again each time the menu opens, so they follow the selection
        /// and tree state at that moment.
        /// </summary>
        private void contextMenu_Popup(object sender, System.EventArgs e)
        {
            menuItemCompareFiles.Enabled = isComparerMenuItemEnable();
            
            menuItemExpandAll.Enabled = compareViewTab.ComparerView.Lines.CanExpand;
            menuItemCollapseAll.Enabled = compareViewTab.ComparerView.Lines.CanCollapse;
        }

        private void menuItemDefaults_Click(object sender, System.EventArgs e)
        {
            fontDialog.Reset();
            // Mono's Reset keeps the chosen font; the reset value elsewhere is the default font.
            fontDialog.Font = Control.DefaultFont;
            compareViewTab.ComparerView.Font = (Font)fontDialog.Font.Clone();
            
            // The defaults are read back from colorsOptionsForm after its Reset, so the dialog and
            // the view show the same colors afterwards.
            this.colorsOptionsForm.Reset();
            compareViewTab.ComparerView.NewNodeColor = colorsOptionsForm.firstColor;
            compareViewTab.ComparerView.ChangedNodeColor = colorsOptionsForm.secondColor;
            compareViewTab.ComparerView.EmptyNodeColor = colorsOptionsForm.thirdColor;
        }

        /// <summary>
        /// Both combo boxes share this handler, and both trees are opened again from the two texts
        /// whichever box changed. If the first Open throws, the second Open and Compare are skipped
        /// and the view keeps its previous lines.
        /// </summary>
        private void ComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                rightTree.Open(firstFilesComboBox.Text);
                leftTree.Open(secondFilesComboBox.Text);
                Compare();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, ResourceManager.Instance.GetString("Application.Database.Opening"));
            }
        }
		#endregion
        
        /// <summary>
        /// Created in InitializeDockPanels; most handlers reach the tree view through this tab.
        /// </summary>
        private ComparerTreeTabPage compareViewTab = null;
        private PropertiesTabPage leftPropViewTab = null;
        private PropertiesTabPage rightPropViewTab = null;
        /// <summary>
        /// Created in InitializeDockPanels and used by the Colors and Defaults menu items.
        /// </summary>
        private ColorsOptions colorsOptionsForm = null;
        private System.Windows.Forms.MenuItem menuItemDefaults;
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;
}
}

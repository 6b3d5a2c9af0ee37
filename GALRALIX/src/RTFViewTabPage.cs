/*
 * Shows the selected value's Link in a read-only rich text box and hides the page when there is
 * nothing suitable to show. Selection changes from Common.Manager call ReDraw, which decides
 * visibility and menu status and then calls Repopulate. Every layout pass also calls Repopulate.
 * Hooking to the manager also subscribes to the model's DatabaseClosing event, which hides the
 * page, and to the manager's SelectAll and Copy events. The context menu offers copy, add bookmark
 * and export.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;
using GALRALIX.DatabaseModel;
using GALRALIX;

namespace GALRALIX
{
    /// <summary>
    /// Registered as a dockable page that may appear only in the document area.
    /// </summary>
    public class RTFViewTabPage : TabViewPage
    {
        private RichTextBox richTextBox;
        private ContextMenu contextMenu;
        private MenuItem menuItemCopy;
        private MenuItem menuExport;
        private MenuItem menuItemAddBookmarks;

        public RichTextBox RichTextBox { get { return richTextBox; } }

        public RTFViewTabPage() : base()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemCopy = new System.Windows.Forms.MenuItem();
            this.menuItemAddBookmarks = new System.Windows.Forms.MenuItem();
            this.richTextBox = new System.Windows.Forms.RichTextBox();
            this.menuExport = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                        this.menuItemCopy,
                                                                                        this.menuItemAddBookmarks,
                                                                                        this.menuExport});
            this.contextMenu.Popup += new EventHandler(ContextMenu_Popup);
            // 
            // menuItemCopy
            // 
            this.menuItemCopy.Index = 0;
            this.menuItemCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.menuItemCopy.Text = Common.ResourceManager.GetString("TabPage.Menu.Copy.Text");
            this.menuItemCopy.Click += new EventHandler(menuItemCopy_Click);
            // 
            // menuItemAddBookmarks
            // 
            this.menuItemAddBookmarks.Index = 1;
            this.menuItemAddBookmarks.Shortcut = System.Windows.Forms.Shortcut.Ins;
            this.menuItemAddBookmarks.Text = Common.ResourceManager.GetString("TabPage.Menu.AddBookmark.Text");
            this.menuItemAddBookmarks.Click += new EventHandler(menuItemAddBookmarks_Click);
            // 
            // richTextBox
            // 
            this.richTextBox.BorderStyle = BorderStyle.None;
            this.richTextBox.ContextMenu = this.contextMenu;
            this.richTextBox.DetectUrls = false;
            this.richTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox.Location = new System.Drawing.Point(0, 0);
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.ReadOnly = true;
            this.richTextBox.Size = new System.Drawing.Size(608, 293);
            this.richTextBox.TabIndex = 0;
            this.richTextBox.Text = "";
            // 
            // menuExport
            // 
            this.menuExport.Index = 2;
            this.menuExport.Text = Common.ResourceManager.GetString("TabPage.Menu.Export.Text");
            this.menuExport.Click += new EventHandler(Export_Click);
            // 
            // RTFViewTabPage
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(608, 293);
            this.Controls.Add(this.richTextBox);
            this.Name = "RTFViewTabPage";
            this.Layout += new LayoutEventHandler(RTFViewTabPage_Layout);
            this.DockAreas = DockAreas.Document;
            this.ResumeLayout(false);
        }
        private void HookToModel()
        {
            Common.Model.DatabaseClosing += new DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosing);
        }
        private void UnhookFromModel()
        {
            Common.Model.DatabaseClosing -= new DatabaseModel.Model.DatabaseClosedEventHandler(Model_DatabaseClosing);
        }
        private void Model_DatabaseClosing(object sender, EventArgs args)
        {
            this.OnMenuStatusChanged(false);
            this.Hide();
        }
        private void Manager_SelectAll()
        {
            // The IsActivated check limits manager-wide SelectAll and Copy requests to the page
            // that is currently active.
            if (this.IsActivated) this.richTextBox.SelectAll();
        }
        private void Manager_Copy()
        {
            if (this.IsActivated) this.richTextBox.Copy();
        }
        private void RTFViewTabPage_Layout(object sender, LayoutEventArgs e)
        {
            // Because this runs on every layout pass, resizing the page reloads its text from the
            // current selected value.
            this.Repopulate();
        }
        private void ContextMenu_Popup(object sender, EventArgs e)
        {
            // Copy is disabled while the selection is empty.
            this.menuItemCopy.Enabled = this.richTextBox.SelectedText != string.Empty;
        }
        private void menuItemCopy_Click(object sender, EventArgs e)
        {
            this.richTextBox.Copy();
        }
        private void menuItemAddBookmarks_Click(object sender, EventArgs e)
        {
            Common.BookmarkManager.Bookmark= null;
            Common.BookmarkManager.OnShowBookmarkDialog(this);
        }
        private void Export_Click(object sender, EventArgs e)
        {
			// Encoding.ASCII turns any non-ASCII character of Link into '?', so the exported bytes
			// may differ from the displayed text.
			MemoryStream memoryStream = new MemoryStream(Encoding.ASCII.GetBytes(Common.Manager.SelectedValue.Link));
			Common.Manager.ExportData(memoryStream.ToArray(), Common.Manager.SelectedValue.Type, "");
			memoryStream.Close();
			memoryStream = null;
        }


        public override void Repopulate()
		{
			// RTF values are assigned to Rtf, so their markup is parsed, while ASCII values go to
			// Text and are shown literally. With no selection or another type, the previous
			// content stays.
			if(Common.Manager.SelectedValue != null && Common.Manager.SelectedValue.Type.Equals(DataType.RTF))
			{
                this.richTextBox.Rtf = Common.Manager.SelectedValue.Link;
			}
		
			if(Common.Manager.SelectedValue != null && Common.Manager.SelectedValue.Type.Equals(DataType.ASCII))
			{
                this.richTextBox.Text = Common.Manager.SelectedValue.Link;
			}
		}

        public void ReDraw()
        {
            // The page is shown only for an ASCII or RTF value with a non-empty Link. For example,
            // an RTF value with Link "" falls through, disables the menu and hides the page.
            if (Common.Manager.SelectedValue != null)
            {
                if (Common.Manager.SelectedValue.Type.Equals(DataType.ASCII) || Common.Manager.SelectedValue.Type.Equals(DataType.RTF))
                {
                    if (Common.Manager.SelectedValue.Link != string.Empty)
                    {
                        this.OnMenuStatusChanged(true);
                        this.Repopulate();
                        this.Show();
                        return;
                    }
                }
            }
            this.OnMenuStatusChanged(false);
            this.Hide();
        }

        protected override void HookToManager()
        {
            this.HookToModel();
            Common.Manager.SelectAll += new GuiEventHandler(Manager_SelectAll);
            Common.Manager.Copy += new GuiEventHandler(Manager_Copy);
            base.HookToManager();
        }

        protected override void UnhookFromManager()
        {
            // Removing a freshly created delegate works because delegates compare equal by target
            // and method.
            this.UnhookFromModel();
            Common.Manager.SelectAll -= new GuiEventHandler(Manager_SelectAll);
            Common.Manager.Copy -= new GuiEventHandler(Manager_Copy);
            base.UnhookFromManager();
        }


        protected override void Manager_SelectedValueChanged(object sender, EventArgs e)
        {
            this.ReDraw();
        }
    }
}

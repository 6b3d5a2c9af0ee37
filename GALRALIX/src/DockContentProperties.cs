/*
 * Shows a property grid as a docked list whose columns and rows are rebuilt from a GridValue each
 * time the subject changes. The constructor subscribes to Common.Manager for node selection,
 * bookmark selection and show-properties requests, and to the model's database events. Opening,
 * saving or creating a database subscribes to the view's bookmark events; creating or closing
 * empties the list, and closing also unsubscribes. Every path ends in Repopulate, which clears the
 * list, rebuilds the columns and non-internal rows, and sizes the columns evenly.
 */
namespace GALRALIX {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    using GALRALIX.DatabaseModel;  
    using GALRALIX.DatabaseModel.Database;  
    using GALRALIX.GUI.Common;  
    using View = GALRALIX.DatabaseModel.View;

    /**
     * DockContentProperties.
     */
    public class DockContentProperties : WeifenLuo.WinFormsUI.Docking.DockContent {

        /**
         * constructor.
         */
        public DockContentProperties() {
            InitializeComponent();
            HookToManager();
            HookToModel();
        }

        /** 
         * Dispose.
         */
        protected override void Dispose( bool disposing ) {
            // The components container is disposed only on an explicit Dispose, not from a
            // finalizer; the base DockContent then releases the rest.
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }

            base.Dispose( disposing );
        }

        /**
         * InitializeComponent.
         */
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DockContentProperties));
            this.listViewProperties = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // listViewProperties
            // 
            this.listViewProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewProperties.FullRowSelect = true;
            this.listViewProperties.GridLines = true;
            this.listViewProperties.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewProperties.Location = new System.Drawing.Point(0, 0);
            this.listViewProperties.Name = "listViewProperties";
            this.listViewProperties.Size = new System.Drawing.Size(292, 273);
            this.listViewProperties.TabIndex = 0;
            this.listViewProperties.View = System.Windows.Forms.View.Details;
            // 
            // DockContentProperties
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.listViewProperties);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) 
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) 
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.HideOnClose = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DockContentProperties";
            this.Text = "DockContentProperties";
            this.Resize += new System.EventHandler(this.DockContentProperties_Resize);
            this.AllowEndUserDocking = true;
            this.CloseButton = true;
            this.ResumeLayout(false);

        }

        /**
         * HookToManager.
         */
        private void HookToManager() {
            Common.Manager.SelectedNodeChanged     += new System.EventHandler(Manager_SelectedNodeChanged);
            Common.Manager.SelectedBookmarkChanged += new System.EventHandler(Manager_SelectedBookmarkChanged);
            Common.Manager.ShowProperties          += new ShowPropertiesHandler(Manager_ShowProperties);
        }

        /**
         * HookToEvents.
         */
        private void HookToEvents() {
            // InitializeComponent already adds this same Resize handler.
            this.Resize += new System.EventHandler(DockContentProperties_Resize);
        }

        /**
         * HookToModel.
         */
        private void HookToModel() {
            Common.Model.DatabaseOpened   += new Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseSaved    += new Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
            Common.Model.DatabaseCreated  += new Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
            Common.Model.DatabaseClosed   += new Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
        }

        /**
         * UnhookFromModel.
         */
        private void UnhookFromModel() {
            Common.Model.DatabaseOpened   -= new Model.DatabaseOpenedEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseSaved    -= new Model.DatabaseSavedEventHandler(Model_DatabaseSaved);
            Common.Model.DatabaseCreated  -= new Model.DatabaseCreatedEventHandler(Model_DatabaseCreated);
            Common.Model.DatabaseClosed   -= new Model.DatabaseClosedEventHandler(Model_DatabaseClosed);
        }

        /**
         * HookToView.
         */
        private void HookToView() {
            // Removing a handler that is not subscribed does nothing in C#. Unsubscribing first
            // therefore keeps one subscription per handler even though open and save both call
            // this.
            UnhookFromView();
            Common.View.BookmarkAdded    += new View.BookmarkEventHandler(this.View_BookmarkAdded);
            Common.View.BookmarkUpdated  += new View.BookmarkEventHandler(this.View_BookmarkUpdated);
            Common.View.BookmarkDeleted  += new View.BookmarkEventHandler(this.View_BookmarkDeleted);
        }

        /**
         * UnhookFromView.
         */
        private void UnhookFromView() {
            Common.View.BookmarkAdded    -= new View.BookmarkEventHandler(this.View_BookmarkAdded);
            Common.View.BookmarkUpdated  -= new View.BookmarkEventHandler(this.View_BookmarkUpdated);
            Common.View.BookmarkDeleted  -= new View.BookmarkEventHandler(this.View_BookmarkDeleted);
        }

        /**
         * Model_DatabaseOpened.
         */
        private void Model_DatabaseOpened(System.Object sender, System.EventArgs args) {
            HookToView();
        }

        /**
         * Model_DatabaseSaved.
         */
        private void Model_DatabaseSaved(System.Object sender, System.EventArgs args) {
            // Saving subscribes again, and HookToView's unsubscribe step keeps the handlers from
            // doubling.
            HookToView();
        }

        /**
         * Model_DatabaseCreated.
         */
        private void Model_DatabaseCreated(System.Object sender, System.EventArgs args) {
            // Clear before subscribing so the new database starts with an empty pane.
            Clear();
            HookToView();
        }

        /**
         * Model_DatabaseClosed.
         */
        private void Model_DatabaseClosed(System.Object sender, System.EventArgs args) {
            Clear();
            UnhookFromView();
        }

        /**
         * DockContentProperties_Resize.
         */
        private void DockContentProperties_Resize(System.Object sender, System.EventArgs args) {
            UpdateLayout();
        }
        
        /**
         * Manager_SelectedNodeChanged.
         */
        private void Manager_SelectedNodeChanged(object sender, System.EventArgs args) {
            // Combines two grids for the selected node: the one from Common.Data, plus the rows
            // from Common.View's grid when it returns one.
            GridValue comparersProperty = Common.Data.GetPropertyGrid(Common.Manager.SelectedNode);
            GridValue properties = Common.View.GetPropertyGrid(Common.Manager.SelectedNode);
            GridValue internalProperties = null;
            if (properties != null) {
                // Appends onto a clone rather than onto the object returned by Common.Data. When
                // there is no view grid, the data grid is shown as it is.
                internalProperties = (GridValue)comparersProperty.Clone();
                internalProperties.Append(properties);
            } else {
                internalProperties = comparersProperty;
            }
            Repopulate(internalProperties);
        }

        /**
         * Manager_SelectedBookmarkChanged.
         */
        private void Manager_SelectedBookmarkChanged(object sender, System.EventArgs args) {
            // A cleared bookmark selection empties the pane through Repopulate(null).
            if (Common.Manager.SelectedBookmark != null) {
                Repopulate(Common.Manager.SelectedBookmark.GridValue);
            } else {
                Repopulate(null);
            }
        }

        /**
         * Manager_ShowProperties.
         */
        private void Manager_ShowProperties(GridValue property) {
            // Show is called first so that a pane hidden by its close button (HideOnClose) comes
            // back before it is filled.
            Show();
            Repopulate(property);
        }

        /**
         * View_BookmarkAdded.
         */
        private void View_BookmarkAdded(DatabaseModel.Database.Bookmark node) {
            // Replaces whatever the pane showed with the added bookmark's grid.
            Repopulate(node.GridValue);
        }

        /**
         * View_BookmarkUpdated.
         */
        private void View_BookmarkUpdated(DatabaseModel.Database.Bookmark node) {
            Repopulate(node.GridValue);
        }

        /**
         * View_BookmarkDeleted.
         */
        private void View_BookmarkDeleted(DatabaseModel.Database.Bookmark node) {
            // A deletion empties the pane, whichever bookmark was deleted.
            Repopulate(null);
        }

        /**
         * UpdateLayout.
         */
        private void UpdateLayout() {
            // Guarding on a non-empty column list avoids dividing by zero before any grid is
            // shown. For example, a 292-wide client with 2 columns gives 292/2-2=144 per column.
            if (listViewProperties.Columns != null && 0 < listViewProperties.Columns.Count) {
                int width = listViewProperties.Columns.Count;
                int w = ClientSize.Width / width - 2;
                for(int i = 0; i < width; ++i) {
                    listViewProperties.Columns[i].Width = w;
                }
            }
        }

        /**
         * Repopulate.
         */
        private void Repopulate(GridValue property) {
            // Columns are cleared along with items, so each grid brings its own headers; a null
            // grid leaves the pane empty.
            Clear();
            if (property == null) {
                return;
            }
            foreach(Column column in property.Columns) {
                ColumnHeader columnHeader = new ColumnHeader();
                columnHeader.Text = column.Title;
                listViewProperties.Columns.Add(columnHeader);
            }
            foreach(Row row in property.Rows) {
                // Rows that Common.AcquisitionManager reports as internal are not listed.
                if (Common.AcquisitionManager.IsInternalProperty(row)) {
                    continue;
                }
                ListViewItem item = new ListViewItem();
                // The first value becomes the item text and each later one a sub-item, so value i
                // lands under column i. Each Data is cast to string.
                for(int i = 0; i < row.Values.Count; ++i) {
                    Value value = (Value)row.Values[i];
                    if (i == 0) {
                        item.Text = (string)value.Data;
                    } else {
                        item.SubItems.Add((string)value.Data);
                    }
                }
                listViewProperties.Items.Add(item);
            }
            // Widths are recomputed because the column count may have changed.
            UpdateLayout();
        }

        /**
         * Clear.
         */
        private void Clear() {
            listViewProperties.Columns.Clear();
            listViewProperties.Items.Clear();
        }

        /** components */
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ListView listViewProperties;
    }
}

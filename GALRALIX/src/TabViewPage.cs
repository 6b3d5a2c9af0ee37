/*
 * Dockable page that can only dock in the document area. It subscribes to manager events when it
 * is constructed. When the manager's selected node becomes null, it reports the menu status as
 * false and hides itself. The handler hooks and Repopulate are virtual and empty here, for
 * subclasses to fill in, and Value holds any object a caller attaches.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace GALRALIX
{
    public class TabViewPage : WeifenLuo.WinFormsUI.Docking.DockContent, IView, IContainerItem
	{
        public delegate void MenuStatusChangedHandler(bool status);
        public event MenuStatusChangedHandler MenuStatusChanged;
        /// <summary>
        /// Raised with false when the selected node is cleared, before the page is hidden.
        /// </summary>
        protected void OnMenuStatusChanged(bool status)
        {
            if (MenuStatusChanged != null)
                MenuStatusChanged(status);
        }

        public TabViewPage() : base()
		{
			InitializeComponent();
            HookToManager();
		}

		/// <summary>
		/// True while this page is shown in its pane and the focus is there (Mono's flag stays false).
		/// </summary>
		public new bool IsActivated
		{
			// Besides the base flag, the page also counts as active when it is its pane's active
			// content and the pane holds the focus. A hidden page is never active.
			get { return !IsHidden && (base.IsActivated || (Pane != null && Pane.ActiveContent == this && Pane.ContainsFocus)); }
		}

		#region  *** object tag ***

        /// <summary>
        /// Arbitrary object exposed through Value; this class never reads it.
        /// </summary>
        private object tag;
		public object Value 
		{
			get {return tag;}
			set {tag = value;}
		}

		#endregion
		
        #region *** virtual manager hook ***

        protected virtual void HookToManager()
		{
			Common.Manager.FileClose += new GuiEventHandler(Manager_FileClose);
			Common.Manager.SelectedNodeChanged  += new EventHandler(Manager_SelectedNodeChanged);
		    Common.Manager.SelectedValueChanged += new EventHandler(Manager_SelectedValueChanged);	
		}

		protected virtual void UnhookFromManager()
		{	
			Common.Manager.SelectedNodeChanged  -= new EventHandler(Manager_SelectedNodeChanged);
			Common.Manager.FileClose            -= new GuiEventHandler(Manager_FileClose);
			Common.Manager.SelectedValueChanged -= new EventHandler(Manager_SelectedValueChanged);
		}
        
        #endregion

		#region  *** manager events handlers ***
		
		protected virtual void Manager_FileClose()
		{}
	

		protected virtual void Manager_SelectedNodeChanged(object sender, System.EventArgs args)
		{
            if (Common.Manager.SelectedNode == null)
            {
                OnMenuStatusChanged(false);
                this.Hide();
            }
		}

        protected virtual void Manager_SelectedValueChanged(object sender, System.EventArgs e) 
		{}

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
		{
			this.AllowEndUserDocking = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
			this.HideOnClose = true;
			this.Name = "TabViewPage";
		}

        #endregion

        public virtual void Repopulate() 
        {}
	}
}

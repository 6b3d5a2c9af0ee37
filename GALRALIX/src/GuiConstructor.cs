/*
 * Base for a GUI builder: on construction it registers itself with the shared Manager. Subclasses
 * implement Build and Show, and the protected command bar, status bar and view container fields
 * are returned as null until something assigns them.
 */
using System.Windows.Forms;
using GALRALIX.Logic;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX
{
	/// <summary>
	/// This is the main constructor of applications user interface.
	/// Application uses all interface elements: viewers, forms, dialogs,
	/// toolbars, status bar, menu, context menu.
	/// </summary>	
    public abstract class GuiConstructor
    {
        protected ICommandBarContainer commandBarContainer;
        protected IStatusBar statusBar;
        protected IViewContainer viewContainer;
        private Form parentControl;
        public GuiConstructor()
        {
            // Each new instance replaces the previous registration; reading Common.Manager also
            // runs Common's static constructor if it has not run yet.
            Common.Manager.GuiConstructor = this;
        }
        public ICommandBarContainer CommandBarContainer
        {
            get
            {
                return commandBarContainer;
            }
        }
        public IStatusBar StatusBar
        {
            get
            {
                return statusBar;
            }
        }
        public IViewContainer ViewContainer
        {
            get
            {
                return viewContainer;
            }
        }
        public Form ParentControl
        {
            get
            {
                return parentControl;
            }
            set
            {
                parentControl = value;
            }
        }
        public abstract void Build();
        public abstract void Show();
    }
}

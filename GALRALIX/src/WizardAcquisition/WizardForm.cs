/*
 * Runs the device acquisition wizard in one of the four AcquisitionTypes modes and turns what the
 * device reports into nodes, properties and grids of the shared data model. On load it builds the
 * page set for the current mode, then subscribes to the device manager's session and database
 * events; on close it ends the session, unsubscribes and saves the model if it changed. Device
 * events arrive on the device's thread, and most handlers re-run themselves on the form's thread.
 * Password, PIN, PUK and help requests instead stay on the device thread: they switch the page on
 * the form thread, block on the Resume event, and write the user's answer back into the same
 * request structures. Incoming tables go under the device node, or under a "Parsed" folder in
 * ParseData mode, and the parents table links each table's Guid to the node it produced so that
 * later tables can nest under it.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml.Serialization;

using RennoVia.Controls;
using RennoVia.Controls.Wizard;

using GALRALIX.Device;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.AcquisitionResult;
using Database = GALRALIX.DatabaseModel.Database;
using Dt = GALRALIX.GUI.MWF.Translate.DialogResult;
using GC = GALRALIX.GUI.Common;

namespace GALRALIX.WizardAcquisition
{
    public class WizardForm : System.Windows.Forms.Form, GALRALIX.GUI.Interfaces.IWizardForm, GALRALIX.GUI.Interfaces.IDialog
    {
        /// <summary>
        /// When false, the next Cancel event is absorbed: WizardControlCancel only sets this back
        /// to true, with no confirmation, no device cancel and no close; the event after that is
        /// handled normally.
        /// </summary>
        public bool cancelWizard = true;
        /// <summary>
        /// Copied from the help page after each RequestHelp answer; true when the user left the
        /// help page with Back.
        /// </summary>
        public bool backPressedInHelp = false;

        /// <summary>
        /// Init creates the pages used in every mode. The name, manufacturer, model and entity
        /// pages are created only by InitAcquisition, the mode-choice and autodetect pages only
        /// when the service is Plugins, and the device and selection pages only by the continue and
        /// parse setups, so these fields stay null in the other modes.
        /// </summary>
        private WelcomePage pageWelcome;
        private WizardTypePage pageWizardType;
        private AutodetectProgressPage pageAutodetectProgress;
        private AutonamePage pageAutoname;
        private ManufacturerPage pageManufacturer;
        private ModelsPage pageModels;
        private ConnectionsPage pageConnections;
        private EntitiesPage pageEntities;
        private SummaryPage pageSummary;
        private ProgressPage pageProgress;
        private WaitProgressPage pageWaitProgress;
        private PasswordPage pagePassword;
        private PinPage pagePin;
        private FinishPage pageFinish;
        private FailedPage pageFailed;
        private HelpPage pageHelp;
        private AcqResultPage pageAcqResult;

        private DevicesPage pageDevices;
        private SpecifySelectionPage pageSpecifySelection;

        private RennoVia.Controls.Wizard.WizardControl wizardControl;

        /// <summary>
        /// Read from the workspace manager in OnLoad, before any page is built.
        /// </summary>
        private bool emptyWorkspase = false;
        /// <summary>
        /// Manual-reset event that holds the device thread inside ParseUi while a password, PIN,
        /// PUK or help page waits for the user. It starts unsignalled, and ParseUi resets it after
        /// each wait so that the next request blocks again instead of passing straight through.
        /// </summary>
        private ManualResetEvent eventResume = new ManualResetEvent(false);

        /// <summary>
        /// Node that incoming tables are added under. It is null until the first SetTree call
        /// creates it from the first table; in ContinueAcquire mode it is looked up by DeviceNodeID
        /// before each SetTree call.
        /// </summary>
        private DatabaseModel.Database.Node node = null;
        /// <summary>
        /// Serialized into the device node's "[internal]Connection" property by SetTree the first
        /// time the device node is created.
        /// </summary>
        private Connection connection = null;

        private Summary summary = new Summary();
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Maps a table's Guid to the node AddNode made for it. SetNode and SetParsedNode use it to
        /// put a table under its parent table's node.
        /// </summary>
        private Hashtable parents = new Hashtable();
        /// <summary>
        /// Result messages of the last InformAcqResult request, replaced as a whole by ParseUi
        /// through the Messages property.
        /// </summary>
        private AcquisitionResult.MessageCollection messages = new AcquisitionResult.MessageCollection();

        /// <summary>
        /// Builds only the form shell and its title; the wizard pages are added later, in OnLoad.
        /// </summary>
        public WizardForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ParseUi sets this to the full collection it has just stored on the device node, so a
        /// reader sees the same messages as the stored property.
        /// </summary>
        public MessageCollection Messages
        {
            set { messages = value; }
            get { return messages; }
        }

        public Connection Connection
        {
            set
            {
                connection = value;
                // Every assignment stamps the current acquisition type on the connection as an
                // int, so the connection always carries the mode that was active when it was set.
                connection.AcquisitionType = (int)Common.AcquisitionManager.AcquisitionType;
            }
            get { return connection; }
        }

        public Summary Summary
        {
            get { return summary; }
        }

        /// <summary>
        /// ParseUi blocks the device thread on this event after showing a password, PIN, PUK or
        /// help page. Whatever receives the user's answer has to Set it, or the device thread stays
        /// blocked.
        /// </summary>
        public ManualResetEvent Resume
        {
            get { return eventResume; }
        }

        /// <summary>
        /// Setting false makes WizardControlCancel ignore the next Cancel press; see the field.
        /// </summary>
        public bool CancelWizard
        {
            set { cancelWizard = value; }
            get { return cancelWizard; }
        }

        /// <summary>
        /// Builds the page set for Acquisition and QuickAcquisition. These two modes use the same
        /// pages and the same PageCodes ids, and the shared pages are the ones created by Init,
        /// which must run first.
        /// </summary>
        private void InitAcquisition()
        {
            pageAutoname       = new AutonamePage();
            pageManufacturer   = new ManufacturerPage();
            pageModels         = new ModelsPage();
            pageEntities       = new EntitiesPage();

            // The mode-choice and autodetect-progress pages exist only when the service is
            // Plugins; the same test below decides whether they are added, so both checks have to
            // stay in step.
            if (Common.Service.Equals(ServiceEnum.Plugins))
            {
                // has autodetect service
                pageWizardType = new WizardTypePage();
                pageAutodetectProgress = new AutodetectProgressPage();
            }

            // The Welcome and Finish ids tell the wizard control where the flow starts and ends,
            // and they must be among the ids added below.
            wizardControl.WelcomePage = (int)PageCodes.Welcome;
            wizardControl.FinishPage = (int)PageCodes.Finish;

            wizardControl.AddPage((int)PageCodes.Welcome, pageWelcome);

            if (Common.Service.Equals(ServiceEnum.Plugins))
            {
                // has autodetect service
                wizardControl.AddPage((int)PageCodes.WizardType, pageWizardType);
                wizardControl.AddPage((int)PageCodes.AutodetectProgress, pageAutodetectProgress);
            }

            wizardControl.AddPage((int)PageCodes.Autoname, pageAutoname);
            wizardControl.AddPage((int)PageCodes.Manufacturer, pageManufacturer);
            wizardControl.AddPage((int)PageCodes.Models, pageModels);
            // Pages from here on were created by Init; only the name, manufacturer, model and
            // entity pages were created in this method.
            wizardControl.AddPage((int)PageCodes.Connections, pageConnections);
            wizardControl.AddPage((int)PageCodes.Entities, pageEntities);
            wizardControl.AddPage((int)PageCodes.Summary, pageSummary);
            wizardControl.AddPage((int)PageCodes.Progress, pageProgress);
            wizardControl.AddPage((int)PageCodes.WaitProgress, pageWaitProgress);
            wizardControl.AddPage((int)PageCodes.Password, pagePassword);
            wizardControl.AddPage((int)PageCodes.Pin, pagePin);
            wizardControl.AddPage((int)PageCodes.Finish, pageFinish);
            wizardControl.AddPage((int)PageCodes.Failed, pageFailed);
            wizardControl.AddPage((int)PageCodes.Help, pageHelp);
            wizardControl.AddPage((int)PageCodes.AcqResult, pageAcqResult);
        }

        /// <summary>
        /// Continue mode has no name, manufacturer, model or entities pages. Its ids come from
        /// ContinueAcquirePageCodes, except Welcome.
        /// </summary>
        private void InitContinueAcquire()
        {
            // These two pages take the place of the naming and model steps used by a new
            // acquisition.
            pageDevices = new DevicesPage();
            pageSpecifySelection = new SpecifySelectionPage();

            wizardControl.WelcomePage = (int)PageCodes.Welcome;
            // Finish uses the ContinueAcquirePageCodes id here, so code that compares the selected
            // page with Finish must choose the enum by mode; WizardControlCancel does.
            wizardControl.FinishPage  = (int)ContinueAcquirePageCodes.Finish;

            wizardControl.AddPage((int)PageCodes.Welcome, pageWelcome);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.Devices, pageDevices);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.SpecifySelection, pageSpecifySelection);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.Connections, pageConnections);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.Summary, pageSummary);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.Progress, pageProgress);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.WaitProgress, pageWaitProgress);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.Password, pagePassword);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.Pin, pagePin);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.Finish, pageFinish);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.Failed, pageFailed);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.Help, pageHelp);
            wizardControl.AddPage((int)ContinueAcquirePageCodes.AcqResult, pageAcqResult);
        }

        /// <summary>
        /// Builds the ParseData page set: welcome, device list, selection, progress, wait, finish
        /// and failed pages. The connection, summary, password, PIN, help and result pages that
        /// Init creates are not added in this mode.
        /// </summary>
        private void InitParseData()
        {
            pageDevices = new DevicesPage();
            pageSpecifySelection = new SpecifySelectionPage();

            wizardControl.WelcomePage = (int)PageCodes.Welcome;
            wizardControl.FinishPage = (int)ParseDataPageCodes.Finish;

            wizardControl.AddPage((int)PageCodes.Welcome, pageWelcome);
            wizardControl.AddPage((int)ParseDataPageCodes.Devices, pageDevices);
            wizardControl.AddPage((int)ParseDataPageCodes.SpecifySelection, pageSpecifySelection);
            wizardControl.AddPage((int)ParseDataPageCodes.Progress, pageProgress);
            wizardControl.AddPage((int)ParseDataPageCodes.WaitProgress, pageWaitProgress);
            wizardControl.AddPage((int)ParseDataPageCodes.Finish, pageFinish);
            wizardControl.AddPage((int)ParseDataPageCodes.Failed, pageFailed);
        }

        /// <summary>
        /// Rebuilds the whole page set for the current acquisition mode. The pages every mode uses
        /// are created here first; the mode's Init method then creates its own pages and registers
        /// all of them with the wizard control.
        /// </summary>
        private void Init()
        {
            Trace.WriteLine("<WizardForm::Init>");

            // Clears any pages already registered, so that running Init again does not register an
            // id twice.
            wizardControl.RemovePages();
            SuspendLayout();

            // These pages are shared by every mode, so they exist before the per-mode method adds
            // them under its own ids.
            pageWelcome        = new WelcomePage();
            pageSummary        = new SummaryPage();
            pageConnections    = new ConnectionsPage();
            pageProgress       = new ProgressPage();
            pageWaitProgress   = new WaitProgressPage();
            pagePassword       = new PasswordPage();
            pagePin            = new PinPage();
            pageFinish         = new FinishPage();
            pageFailed         = new FailedPage();
            pageHelp           = new HelpPage();
            pageAcqResult      = new AcqResultPage();

            // The mode is read again here rather than stored, so it has to be set before the form
            // loads.
            switch (Common.AcquisitionManager.AcquisitionType)
            {
                case AcquisitionTypes.Acquisition:
                    Trace.WriteLine("-- Acquisition --");
                    InitAcquisition();
                    break;

                // QuickAcquisition builds exactly the same pages as Acquisition.
                case AcquisitionTypes.QuickAcquisition:
                    Trace.WriteLine("-- QuickAcquisition --");
                    InitAcquisition();
                    break;

                case AcquisitionTypes.ContinueAcquire:
                    Trace.WriteLine("-- ContinueAcquire --");
                    InitContinueAcquire();
                    break;

                case AcquisitionTypes.ParseData:
                    Trace.WriteLine("-- ParseData --");
                    InitParseData();
                    break;

                default:
                    Trace.WriteLine("-- default --");
                    // An unknown mode adds no pages at all; the assert only reports the case, and
                    // Init still returns.
                    Trace.Assert(false, "Undefined acquisition mode");
                    break;
            }

            ResumeLayout(false);

            Trace.WriteLine("</WizardForm::Init>");
        }

        /// <summary>
        /// Creates the wizard control with no welcome or finish page (-1) until Init sets them, and
        /// sends its Cancel and Finish events to WizardControlCancel and WizardControlFinish.
        /// Without a control box, the form closes only through those two handlers or through
        /// IDialog.Close. The title is chosen from the acquisition mode, so the mode must be set
        /// before the form is constructed.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WizardForm));
            this.wizardControl = new RennoVia.Controls.Wizard.WizardControl();
            this.SuspendLayout();

            this.wizardControl.FinishPage = -1;
            this.wizardControl.Location = new Point(0, 0);
            this.wizardControl.Name = "AcquisitionWizard";
            this.wizardControl.SelectedPage = 0;
            this.wizardControl.Size = new Size(490, 362);
            this.wizardControl.TabIndex = 0;
            this.wizardControl.WelcomePage = -1;
            this.wizardControl.Cancel += new EventHandler(this.WizardControlCancel);
            this.wizardControl.Finish += new EventHandler(this.WizardControlFinish);

            this.AutoScaleBaseSize      = new Size(5, 13);
            this.ClientSize             = new Size(490, 362);
            this.ShowInTaskbar          = false;
            this.StartPosition          = FormStartPosition.CenterParent;
            this.AutoScale              = false;
            this.ControlBox             = false;
            this.Controls.Add(this.wizardControl);
            this.FormBorderStyle        = FormBorderStyle.FixedDialog;
            this.IsMdiContainer         = true;
            this.KeyPreview             = true;
            this.MaximizeBox            = false;
            this.MinimizeBox            = false;
            this.Name                   = "WizardForm";
            this.SizeGripStyle          = System.Windows.Forms.SizeGripStyle.Hide;

            if (Common.AcquisitionManager.AcquisitionType.Equals(AcquisitionTypes.ContinueAcquire))
            {
                Text = Common.ResourceManager.GetString("WizardAcquisition.Continue.Text");
            }
            else if (Common.AcquisitionManager.AcquisitionType.Equals(AcquisitionTypes.ParseData))
            {
                Text = Common.ResourceManager.GetString("WizardAcquisition.Parsing.Text");
            }
            else
            {
                Text = Common.ResourceManager.GetString("WizardAcquisition.Text");
            }


            this.ResumeLayout(false);
        }

        /// <summary>
        /// Subscribes to the device manager's events. It must run after Init, because the finish,
        /// failed and aborted events are bound straight to pageFinish and pageFailed, which Init
        /// creates.
        /// </summary>
        internal void HookToDevice()
        {
            Trace.WriteLine("<WizardForm::HookToDevice>");
            Common.DeviceManager.SessionOpening += new GALRALIX.Device.DeviceManager.SessionOpeningEventHandler(DeviceManagerSessionOpening);
            Common.DeviceManager.SessionOpened += new GALRALIX.Device.DeviceManager.SessionOpenedEventHandler(DeviceManagerSessionOpened);
            Common.DeviceManager.DeviceDatabasePending += new GALRALIX.Device.DeviceManager.DatabasePendingEventHandler(DeviceManagerDeviceDatabasePending);
            Common.DeviceManager.DeviceDatabaseFinished += new GALRALIX.Device.DeviceManager.DatabaseFinishedEventHandler(DeviceManagerDeviceDatabaseFinished);
            // Session end, failure and abort go to the finish and failed pages directly, not
            // through this form, and so are not marshalled by this class.
            Common.DeviceManager.SessionFinished += new GALRALIX.Device.DeviceManager.SessionFinishedEventHandler(this.pageFinish.DeviceManagerSessionFinished);
            Common.DeviceManager.SessionFailed += new GALRALIX.Device.DeviceManager.SessionFailedEventHandler(this.pageFailed.DeviceManagerSessionFailed);
            Common.DeviceManager.SessionAborted += new GALRALIX.Device.DeviceManager.SessionAbortedEventHandler(this.pageFailed.DeviceManagerSessionAborted);
            Common.DeviceManager.DeviceDatabaseFailed += new GALRALIX.Device.DeviceManager.DatabaseFinishedEventHandler(DeviceManagerDeviceDatabaseFailed);
            Trace.WriteLine("</WizardForm::HookToDevice>");
        }

        /// <summary>
        /// Removes the handlers added by HookToDevice. Removing a delegate built fresh works
        /// because delegates compare by target and method, so the page handlers are removed only
        /// while pageFinish and pageFailed are still the instances that were hooked.
        /// </summary>
        internal void UnhookFromDevice()
        {
            Trace.WriteLine("<WizardForm::UnhookFromDevice>");
            Common.DeviceManager.SessionOpening -= new GALRALIX.Device.DeviceManager.SessionOpeningEventHandler(DeviceManagerSessionOpening);
            Common.DeviceManager.SessionOpened -= new GALRALIX.Device.DeviceManager.SessionOpenedEventHandler(DeviceManagerSessionOpened);
            Common.DeviceManager.DeviceDatabasePending -= new GALRALIX.Device.DeviceManager.DatabasePendingEventHandler(DeviceManagerDeviceDatabasePending);
            Common.DeviceManager.DeviceDatabaseFinished -= new GALRALIX.Device.DeviceManager.DatabaseFinishedEventHandler(DeviceManagerDeviceDatabaseFinished);
            Common.DeviceManager.SessionFinished -= new GALRALIX.Device.DeviceManager.SessionFinishedEventHandler(this.pageFinish.DeviceManagerSessionFinished);
            Common.DeviceManager.SessionFailed -= new GALRALIX.Device.DeviceManager.SessionFailedEventHandler(this.pageFailed.DeviceManagerSessionFailed);
            Common.DeviceManager.SessionAborted -= new GALRALIX.Device.DeviceManager.SessionAbortedEventHandler(pageFailed.DeviceManagerSessionAborted);
            Common.DeviceManager.DeviceDatabaseFailed -= new GALRALIX.Device.DeviceManager.DatabaseFinishedEventHandler(DeviceManagerDeviceDatabaseFailed);

            Trace.WriteLine("</WizardForm::UnhookFromDevice>");
        }

        /// <summary>
        /// Disposes the designer container when disposing; the wizard pages are held by the wizard
        /// control and not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Ends the device session and unsubscribes before anything is saved, so no device event
        /// can change the model while it is being written.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Trace.WriteLine("<WizardForm::OnClosed>");

            Common.DeviceManager.Finish();
            UnhookFromDevice();

            // The model is saved only if a database is open and something marked it dirty.
            if (Common.Model.Database != null && Common.Model.IsDirty)
            {
                // Outside a full acquisition, the item counts are set before the first save. The
                // database is then reopened and its MD5 recomputed, and a second save stores that
                // value before listeners are told a database was acquired.
                if (!Common.AcquisitionManager.FullAcquisition)
                {
                    Common.Data.SetItemCount();
                    Common.Model.Save();

                    Common.Model.Open(Common.Model.Database);
                    Common.Data.UpdateMD5();

                    Common.Model.Save();
                    Common.Model.OnDatabaseAcquired();
                }
                else
                {
                    // A full acquisition is only saved here; no counts, MD5 update or acquired
                    // notification.
                    Common.Model.Save();
                }
            }

            base.OnClosed(e);

            Trace.WriteLine("</WizardForm::OnClosed>");
        }

        /// <summary>
        /// The Cancel and Finish handlers decide the closing (Mono's validation of hidden pages is dropped).
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Clearing Cancel before base.OnClosing still lets any Closing subscriber set it
            // again.
            e.Cancel = false;
            base.OnClosing(e);
        }

        /// <summary>
        /// Builds the pages, then hooks the device, then activates the wizard; swapping the first
        /// two would bind device handlers to pages that do not exist yet.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Trace.WriteLine("<WizardForm::OnLoad>");

            // Read before Init so the value reflects the workspace as it was when the wizard
            // opened.
            emptyWorkspase = Common.Manager.IsWorkspaceEmpty;
            Init();
            HookToDevice();

            // Activation comes last, after every page is registered and the device events are
            // hooked.
            wizardControl.Activate();
            base.OnLoad(e);

            Trace.WriteLine("</WizardForm::OnLoad>");
        }

        private void Model_DatabaseOpened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns the "Parsed" folder under the device node with id DeviceNodeID, creating it the
        /// first time. Because each call searches again, every root-level parsed table ends up
        /// under the same single folder.
        /// </summary>
        private DatabaseModel.Database.Node GetRootParsedNodes()
        {
            Node mainNode = Common.Data.FindNode(Common.AcquisitionManager.DeviceNodeID);

            foreach (Node n in mainNode.Nodes)
            {
                // Only an exact, case-sensitive title match counts as the existing folder.
                if (n.Title.Equals("Parsed"))
                    return n;
            }
            
            // A new folder is added, its properties saved and its types set before it is returned,
            // so tables added under it land on a stored node.
            Node parsedNode = new DatabaseModel.Database.Node("Parsed", DatabaseModel.Database.NodeTypeEnum.Folder);
            Common.Data.AddNode(parsedNode, mainNode, true);

            Common.Data.SaveProperty(parsedNode);
            Common.Data.SetTypes(parsedNode);

            return parsedNode;
        }

        /// <summary>
        /// Turns one device table into data model nodes under node. The table's icon picks the node
        /// type and how the cells are stored: as a file list, a file tree, a grid, or a single node
        /// whose first row gives the value and properties. Only the last path, the single-node one,
        /// records the table in parents, so a later table whose parent is a list, tree or grid
        /// table finds no entry and goes to the default parent chosen in SetNode or SetParsedNode.
        /// </summary>
        private void AddNode(DatabaseModel.Database.Node node, Table table)
        {
            // Icons without a case keep these defaults: an Unknown node stored through the
            // single-node path with a Binary value.
            Database.NodeTypeEnum nodeType  = Database.NodeTypeEnum.Unknown;
            DataType dType                  = DataType.Binary;

            switch (table.Icon)
            {
                case Table.IconEnum.BookSms:
                    nodeType = Database.NodeTypeEnum.Messages;
                    dType = DataType.Grid;
                    break;

                case Table.IconEnum.BookPhone:
                    nodeType = Database.NodeTypeEnum.Contact;
                    dType = DataType.Grid;
                    break;

                case Table.IconEnum.BookCall:
                    nodeType = Database.NodeTypeEnum.Call;
                    dType = DataType.Grid;
                    break;

                case Table.IconEnum.BookCalendar:
                    nodeType = Database.NodeTypeEnum.Calendar;
                    dType = DataType.Grid;
                    break;

                case Table.IconEnum.GalleryPicture:
                    nodeType = Database.NodeTypeEnum.Gallery;
                    dType = DataType.Binary;
                    break;

                // Logos share the Gallery node type with pictures but are stored as a grid, while
                // GalleryPicture stays Binary.
                case Table.IconEnum.LogosPicture:
                    nodeType = Database.NodeTypeEnum.Gallery;
                    dType = DataType.Grid;
                    break;

                // Cases that only set the node type keep dType Binary and therefore go through the
                // single-node path at the end.
                case Table.IconEnum.DataBinary:
                    nodeType = Database.NodeTypeEnum.Binary;
                    break;

                case Table.IconEnum.GallerySound:
                    nodeType = Database.NodeTypeEnum.Sounds;
                    break;

                case Table.IconEnum.GalleryApplication:
                    nodeType = Database.NodeTypeEnum.Applications;
                    break;

                case Table.IconEnum.ServiceProfile:
                    nodeType = Database.NodeTypeEnum.Services;
                    dType = DataType.Grid;
                    break;

                case Table.IconEnum.DataFolder:
                    nodeType = Database.NodeTypeEnum.Folder;
                    break;

                case Table.IconEnum.BookToDo:
                    nodeType = Database.NodeTypeEnum.ToDo;
                    dType = DataType.Grid;
                    break;

                case Table.IconEnum.ServiceGprs:
                    nodeType = Database.NodeTypeEnum.GPRS;
                    dType = DataType.Grid;
                    break;

                case Table.IconEnum.ServiceWap:
                    nodeType = Database.NodeTypeEnum.WAP;
                    dType = DataType.Grid;
                    break;

                case Table.IconEnum.DataLocked:
                    nodeType = Database.NodeTypeEnum.Locked;
                    break;

                // File grids use the Locked node type like DataLocked, but their rows go into a
                // grid.
                case Table.IconEnum.DataFilesGrid:
                    nodeType = Database.NodeTypeEnum.Locked;
                    dType = DataType.Grid;
                    break;

                case Table.IconEnum.DataFilesList:
                    dType = DataType.FolderList;
                    nodeType = Database.NodeTypeEnum.Folder;
                    break;

                case Table.IconEnum.DataFilesTree:
                    dType = DataType.FolderTree;
                    nodeType = Database.NodeTypeEnum.Folder;
                    break;
            }

            // The node is named after the table; it is added to the model inside whichever branch
            // below handles the table.
            Node addNode = new Node(table.Name, nodeType);

            // GetNativeValueObject does not set type for text or DateTime cells, so type must
            // start as Text for those cells to keep Text.
            DataType type = DataType.Text;

            object data = null;
            DataEntity de = null;

            DatabaseModel.Database.Node allValue = null;

            Encoding unicode = Encoding.Unicode;

            // A one-by-one picture table is checked cell first: any cell type other than Text
            // makes the table a Bitmap, which then goes through the single-node path below.
            if (Table.IconEnum.GalleryPicture == table.Icon && table.NumberColumns == 1 && table.NumberRows == 1)
            {
                GetNativeValueObject(table.Rows[0][0], ref type, ref data);

                if (type != DataType.Text)    // some time bitmap come but as unknow type
                {
                    dType = DataType.Bitmap;
                }

                // The probe's value and type are dropped so that they do not leak into the
                // decoding of the same cell later on.
                data = null;
                type = DataType.Text;
            }

            // File list: each row becomes a child node whose value is column 0, whose name is
            // column 1 and whose columns 2 and later become text properties named by the table's
            // captions.
            if (DataType.FolderList == dType)
            {
                // The table's own node keeps the icon's Folder type, while each file entry is
                // created as Locked.
                nodeType = Database.NodeTypeEnum.Locked;

                Common.Data.AddNode(addNode, node, true);

                for (int i = 0; i < table.NumberRows; i++)
                {
                    // The name is decoded as UTF-16 little-endian with the last 2 bytes left out;
                    // a name cell shorter than 2 bytes makes the length negative and GetString
                    // throws.
                    allValue = Common.Data.AddNode(unicode.GetString(table.Rows[i][1].Data, 0, table.Rows[i][1].Data.Length - 2),
                        addNode, nodeType, false);
                    GetNativeValueObject(table.Rows[i][0], ref type, ref data);
                    de = new Database.Value(data, type, Database.StorageType.None, allValue);

                    allValue.DataEntity = de;

                    for (int j = 2; j < table.NumberColumns; j++)
                    {
                        GetNativeValueObject(table.Rows[i][j], ref type, ref data);

                        // Every extra column is stored as text through ToString, whatever its
                        // decoded type.
                        string text = data.ToString();
                        string caption = table.Captions[j];

                        Common.Data.AddProperty(caption, allValue, text, DataType.Text);
                    }

                    Common.Data.SaveProperty(allValue);
                }

                // Returns before parents.Add, so the list table cannot be looked up as a parent.
                return;
            }


            // File tree: columns are value, name, folder path and then properties. Each row goes
            // under the folder its path names, and the folders are created on demand below the
            // table's node.
            if (DataType.FolderTree == dType)
            {
                nodeType = Database.NodeTypeEnum.Locked;
                string path = null, oldPath = null, name = null, text=null, caption=null;
                DatabaseModel.Database.Node root = null;

                Common.Data.AddNode(addNode, node, true);

                for (int i = 0; i < table.NumberRows; i++)
                {
                    name = unicode.GetString(table.Rows[i][1].Data, 0, table.Rows[i][1].Data.Length - 2);
                    // The path cell has its last 4 bytes left out, unlike the name, which drops 2.
                    path = unicode.GetString(table.Rows[i][2].Data, 0, table.Rows[i][2].Data.Length - 4);

                    // Folders are resolved only when the path differs from the previous row's
                    // path, so sorted rows reuse one lookup. Repeats that are not next to each
                    // other still land in the same folder, because CreateFolder reuses existing
                    // nodes.
                    if (path != oldPath)
                    {
                        if (path.Length > 0)
                        {
                            // The first character of the path is dropped before splitting. For
                            // example "\A\B" becomes "A\B", and the row goes under folder B inside
                            // folder A; an empty path puts the row directly under the table's
                            // node.
                            root = CreateFolder(path.Substring(1), addNode);
                        }
                        else
                        {
                            root = addNode;
                        }
                        oldPath = path;
                    }

                    allValue = Common.Data.AddNode(name, root, nodeType, false);

                    GetNativeValueObject(table.Rows[i][0], ref type, ref data);
                    de = new Database.Value(data, type, Database.StorageType.None, allValue);

                    allValue.DataEntity = de;

                    // Columns 0 to 2 are already used as value, name and path, so properties start
                    // at column 3.
                    for (int j = 3; j < table.NumberColumns; j++)
                    {
                        GetNativeValueObject(table.Rows[i][j], ref type, ref data);
                        text = data.ToString();

                        // A DateTime equal to FILETIME zero is shown as "Not defined" instead of
                        // its formatted value.
                        if (typeof(System.DateTime) == data.GetType() && DateTime.Compare((DateTime)data, DateTime.FromFileTimeUtc(0)) == 0)
                        {
                            text = "Not defined";
                        }

                        caption = table.Captions[j];

                        Common.Data.AddProperty(caption, allValue, text, DataType.Text);
                    }

                    Common.Data.SaveProperty(allValue);
                }

                return;
            }

            // Grid: one column per caption and one grid row per table row, each cell decoded with
            // its own type. The grid is saved as the node's data entity.
            if (DataType.Grid == dType)
            {
                Common.Data.AddNode(addNode, node, false);

                de = new Database.GridValue(addNode);
                for (int i = 0; i < table.NumberColumns; i++)
                {
                    ((Database.GridValue)de).AddColumn(table.Captions[i]);
                }

                ColumnsCollection columns = ((Database.GridValue)de).Columns;

                for (int i = 0; i < table.NumberRows; i++)
                {
                    Row row = ((Database.GridValue)de).AddRow();

                    for (int j = 0; j < table.NumberColumns; j++)
                    {
                        // Reset for every cell because GetNativeValueObject leaves type as it was
                        // for text and DateTime cells; without this, a cell after a Binary one
                        // would be stored as Binary.
                        type = DataType.Text;
                        GetNativeValueObject(table.Rows[i][j], ref type, ref data);

                        ((Database.GridValue)de).AddValue(columns[j], row, data, type);
                    }
                }

                // The entity is attached before Save is called on it.
                addNode.DataEntity = de;
                ((Database.GridValue)de).Save();

                return;
            }

            // Single-node path: only row 0 is read, and any further rows are ignored. A table with
            // no rows still gets an empty node so that its children have a parent.
            if (table.NumberRows > 0)
            {
                string text = null, caption = null;
                
                // add the node as a subnode
                if (Database.NodeTypeEnum.Folder == nodeType)
                {
                    // A folder keeps no value; every column of row 0, column 0 included, becomes a
                    // text property.
                    Common.Data.AddNode(addNode, node, true);

                    for (int j = 0; j < table.NumberColumns; j++)
                    {
                        GetNativeValueObject(table.Rows[0][j], ref type, ref data);
                        text = data.ToString();

                        if (typeof(System.DateTime) == data.GetType() && DateTime.Compare((DateTime)data, DateTime.FromFileTimeUtc(0)) == 0)
                        {
                            text = "Not defined";
                        }

                        caption = table.Captions[j];

                        Common.Data.AddProperty(caption, addNode, text, DataType.Text);
                    }

                    Common.Data.SaveProperty(addNode);
                }
                else
                {
                    Common.Data.AddNode(addNode, node, false);

                    // Any other type takes column 0 of row 0 as the node's value, with its decoded
                    // type, and the remaining columns as text properties.
                    GetNativeValueObject(table.Rows[0][0], ref type, ref data);
                    de = new Database.Value(data, type, Database.StorageType.None, addNode);

                    addNode.DataEntity = de;

                    for (int j = 1; j < table.NumberColumns; j++)
                    {
                        GetNativeValueObject(table.Rows[0][j], ref type, ref data);
                        text = data.ToString();

                        if (typeof(System.DateTime) == data.GetType() && DateTime.Compare((DateTime)data, DateTime.FromFileTimeUtc(0)) == 0)
                        {
                            text = "Not defined";
                        }

                        caption = table.Captions[j];

                        Common.Data.AddProperty(caption, addNode, text, DataType.Text);
                    }

                    Common.Data.SaveProperty(addNode);
                }
            }
            else
            {
                Common.Data.AddNode(addNode, node, true);
            }
            // Hashtable.Add throws ArgumentException if a table with the same Guid was already
            // added, which stops AddNode at this point.
            parents.Add(table.Guid, addNode);
        }

        /// <summary>
        /// Adds a device table under its parent table's node, or under the device node when the
        /// table has no parent or its parent was never recorded. A parent therefore has to arrive
        /// before its children to nest them.
        /// </summary>
        private void SetNode(Table table)
        {
            DatabaseModel.Database.Node parentNode = null;

            if (table.Parent != Guid.Empty)
            {
                if (parents.Contains(table.Parent))
                {
                    parentNode = parents[table.Parent] as DatabaseModel.Database.Node;
                }
                else
                {
                    parentNode = node;
                }
            }
            else
            {
                parentNode = node;
            }

            AddNode(parentNode, table);
        }

        /// <summary>
        /// Same parent choice as SetNode, except that the fallback is the "Parsed" folder under the
        /// device node instead of the device node.
        /// </summary>
        private void SetParsedNode(Table table)
        {
            DatabaseModel.Database.Node parentNode = null;

            if (table.Parent != Guid.Empty)
            {
                if (parents.Contains(table.Parent))
                {
                    parentNode = parents[table.Parent] as DatabaseModel.Database.Node;
                }
                else
                {
                    parentNode = GetRootParsedNodes();
                }
            }
            else
            {
                parentNode = GetRootParsedNodes();
            }

            AddNode(parentNode, table);
        }

        /// <summary>
        /// Adds parsed tables in array order, so parent tables must come before their children. It
        /// then refreshes the sub-item counts of each top-level node and clears every check box in
        /// the tree.
        /// </summary>
        private void SetParseTree(Table[] tables)
        {
            if (tables.Length == 0) return;

            foreach (Table table in tables)
            {
                SetParsedNode(table);
            }

            // The counts are set only after all tables are in, so that each count includes
            // everything added in this batch.
            foreach (DatabaseModel.Database.Node n in Common.Data.Root.Nodes)
            {
                Common.Data.SetChildNodeSubItemCount(n);
            }

            UncheckNode(Common.Data.Root);
        }

        /// <summary>
        /// Recursively sets every descendant of parent to Unchecked; parent itself is left as it
        /// was.
        /// </summary>
        private void UncheckNode(DatabaseModel.Database.Node parent)
        {
            foreach (DatabaseModel.Database.Node n in parent.Nodes)
            {
                n.Settings.CheckState = CheckState.Unchecked;
                UncheckNode(n);
            }
        }

        /// <summary>
        /// Handles one batch of device tables. The first batch that arrives while node is null
        /// creates the device node from tables[0] and then returns, ignoring the rest of that
        /// batch. Every later batch adds each table through SetNode.
        /// </summary>
        private void SetTree(Table[] tables)
        {
            if (tables.Length == 0) return;

            if (node == null)
            {
                // The first table's name becomes both the device name and the title of the new
                // device node.
                string name = tables[0].Name;
                Common.AcquisitionManager.DeviceName = name;

                node = Common.Data.AddNode(name, true);

                // Each row of the first table is one device property: column 0 is the caption and
                // column 1 the text, decoded as ASCII or else UTF-16, without dropping any
                // trailing bytes.
                for (int i = 0; i < tables[0].NumberRows; i++)
                {
                    RawData raw = tables[0].Rows[i][0];
                    string caption;

                    if (RawData.TypeEnum.AnsiString == raw.Type)
                    {
                        caption = Encoding.ASCII.GetString(raw.Data);
                    }
                    else
                    {
                        caption = Encoding.Unicode.GetString(raw.Data);
                    }

                    raw = tables[0].Rows[i][1];
                    string text;

                    if (RawData.TypeEnum.AnsiString == raw.Type)
                    {
                        text = Encoding.ASCII.GetString(raw.Data);
                    }
                    else
                    {
                        text = Encoding.Unicode.GetString(raw.Data);
                    }

                    Common.Data.AddProperty(caption, node, text, DataType.Text);
                }

                // The property stores the local time at which the device node was created.
                Common.Data.AddProperty("Program timestamp", node, DateTime.Now.ToString(), DataType.Text);

                // store the device data in the internal database properties
                // serialize the Connection object
                MemoryStream memSerialized = new MemoryStream();
                // The connection is stored as XML, base64-encoded so that it fits a text property;
                // a later run can deserialize it with the same type.
                XmlSerializer serializer = new XmlSerializer(typeof(Connection));
                serializer.Serialize(memSerialized, connection);
                string buffer = Convert.ToBase64String(memSerialized.ToArray());
                Common.Data.AddProperty("[internal]Connection", node, buffer, DataType.Text);

                Common.Data.SaveProperty(node);
                Common.Data.SetTypes(node);

                // store the device properties needed to continue the acquisition
                DeviceProperty devProp = new DeviceProperty(Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin);
                // The device properties are serialized through the acquisition manager and stored
                // next to the connection.
                buffer = Common.AcquisitionManager.SerializeObject(devProp);
                Common.Data.AddProperty("[internal]DeviceProperty", node, buffer, DataType.Text);
                Common.Data.SaveProperty(node);
                Common.Data.SetTypes(node);
                // This return keeps the device-info table from also being added as an ordinary
                // data node.
                return;
            }


            // Tables are added in array order, which SetNode relies on for finding parents.
            for (int i = 0; i < tables.Length; i++)
            {
                SetNode(tables[i]);
            }
        }

        /// <summary>
        /// Walks a backslash-separated path below root, reusing a child folder whose title matches
        /// each segment and creating a Folder node where none does. It returns the node for the
        /// last segment; with "A\B" it returns B under A under root.
        /// </summary>
        private DatabaseModel.Database.Node CreateFolder(string path, DatabaseModel.Database.Node root)
        {
            DatabaseModel.Database.Node addNode = root, node = null;
            
            // Consecutive backslashes give an empty segment, which is matched or created like any
            // other title.
            string[] parsedPath = path.Split('\\');
            for (int i = 0; i < parsedPath.Length; i++)
            {
                DatabaseModel.Collections.NodesCollection folderList = Common.Data.GetNodes(addNode);
                node = null;

                foreach (DatabaseModel.Database.Node n in folderList)
                {
                    // Only direct children of the current level are searched, by exact title.
                    if (n.Title == parsedPath[i])
                    {
                        node = n;
                        break;
                    }
                }

                if (node == null)
                {
                    node = Common.Data.AddNode(parsedPath[i], addNode, Database.NodeTypeEnum.Folder, true);
                }

                addNode = node;            
            }

            return addNode;
        }

        /// <summary>
        /// Decodes one raw cell into data and, for non-text kinds, type. Text and DateTime cells
        /// leave type unchanged, so the caller decides their type by what it set beforehand.
        /// </summary>
        private void GetNativeValueObject(RawData rawData, ref DataType type, ref object data)
        {
            switch (rawData.Type)
            {
                // Both UTF-16 forms leave out the last 2 bytes of the buffer, and ANSI and RTF
                // leave out the last byte; each needs at least that many bytes.
                case RawData.TypeEnum.UnicodeBigEndian:
                    data = Encoding.BigEndianUnicode.GetString(rawData.Data, 0, rawData.Data.Length - 2);
                    break;

                case RawData.TypeEnum.UnicodeLittleEndian:
                    data = Encoding.Unicode.GetString(rawData.Data, 0, rawData.Data.Length - 2);
                    break;

                case RawData.TypeEnum.AnsiString:
                    data = Encoding.ASCII.GetString(rawData.Data, 0, rawData.Data.Length - 1);
                    break;

                // The bytes are read little-endian: bytes 0 to 3 form the low word and bytes 4 to
                // 7 the high word, and the 64-bit result is read as a Windows FILETIME in UTC.
                case RawData.TypeEnum.DateTime:
                    int count = rawData.Data.Length;
                    ulong filetime = 0;
                    uint low = 0;
                    uint high = 0;

                    for (int i = 0; i < count; i++)
                    {
                        byte b = rawData.Data[i];
                        if (i < 4)
                        {
                            uint filetimeLow = (uint)b;
                            filetimeLow = filetimeLow << (i * 8);
                            low = low | filetimeLow;
                        }
                        else
                        {
                            uint filetimeHigh = (uint)b;
                            // C# masks a 32-bit shift count to 5 bits, so byte 4 shifts by 32,
                            // which becomes 0, and byte 5 shifts by 40, which becomes 8. Bytes 4
                            // to 7 therefore fill bits 0 to 31 of high.
                            filetimeHigh = filetimeHigh << (i * 8);
                            high = high | filetimeHigh;
                        }
                    }

                    // For example, low 0x00000001 and high 0x00000002 give filetime
                    // 0x0000000200000001.
                    filetime = high;
                    filetime = filetime << 32;
                    filetime = filetime | low;

                    data = DateTime.FromFileTimeUtc((long)filetime);
                    break;

                // Little-endian integer of up to 4 bytes: {0x10, 0x01} gives 0x0110, which is 272.
                case RawData.TypeEnum.Integer:
                    type = DataType.Integer;

                    int filetimeInt = 0;
                    for (int i = 0; i < rawData.Data.Length; i++)
                    {
                        byte b = rawData.Data[i];
                        filetimeInt = filetimeInt | (b << (i * 8));
                    }

                    data = filetimeInt;
                    break;

                // Bitmap and binary cells keep the raw byte array itself as data.
                case RawData.TypeEnum.Bitmap:
                    type = DataType.Bitmap;
                    data = rawData.Data;
                    break;

                case RawData.TypeEnum.Binary:
                    type = DataType.Binary;
                    data = rawData.Data;
                    break;

                case RawData.TypeEnum.Rtf:
                    type = DataType.Rtf;
                    data = Encoding.ASCII.GetString(rawData.Data, 0, rawData.Data.Length - 1);
                    break;

                // Any other raw kind is passed on as Binary bytes.
                default:
                    type = DataType.Binary;
                    data = rawData.Data;
                    break;
            }
        }

        /// <summary>
        /// Routes the structures of one device event. If every non-null entry is a Ui, they go to
        /// ParseUi as one request, with null entries left null in the Ui array. Otherwise, only
        /// when the first entry is a Ui asking for data details, the whole array goes to the
        /// acquisition manager.
        /// </summary>
        private void ParseStructures(IStructure[] structures)
        {
            Ui[] ui = new Ui[structures.Length];

            int i = 0;

            for (; i < structures.Length; i++)
            {
                IStructure s = structures[i];

                if (null != s)
                {
                    // The loop stops at the first non-null entry that is not a Ui, which leaves i
                    // below the array's length.
                    if (!(s is Ui))
                    {
                        break;
                    }

                    ui[i] = s as Ui;
                }
            }

            if (i == structures.Length)
            {
                ParseUi(ui);
            }
            else if (structures.Length > 0 && structures[0] is Ui)
            {
                Ui ui0 = (Ui)structures[0];

                // Mixed arrays with any other request in their first entry are dropped without any
                // action.
                switch (ui0.Request)
                {
                    case Ui.RequestEnum.RequestDataDetails:
                        {
                            // process at acquisition manager
                            Common.AcquisitionManager.ParseRequest(structures);
                        }
                        break;
                }
            }
       }

        /// <summary>
        /// Acts on one UI request from the device, whose kind is ui[0].Request. Progress and wait
        /// updates only refresh a page. Password, PIN, PUK and help requests block the device
        /// thread until Resume is set and then write the answer into the same Ui objects, which are
        /// the ones in the event's structures array. Result messages are appended to the device
        /// node's stored message list.
        /// </summary>
        private void ParseUi(Ui[] ui)
        {
            Encoding unicode = Encoding.Unicode;

            switch (ui[0].Request)
            {
                case Ui.RequestEnum.UpdateProgress:
                    {
                        // A value of -1 means there is no percentage: the progress text is used as
                        // it is.
                        int progressValue = Common.ToInt32(ui[0].Data.Data);

                        string text = null;
                        string caption = null;
                        string details = null;

                        for (int i = 1; i < ui.Length; i++)
                        {
                            switch (ui[i].Request)
                            {
                                case Ui.RequestEnum.UpdateTextTopic:
                                    caption = unicode.GetString(ui[i].Data.Data);
                                    break;

                                case Ui.RequestEnum.UpdateTextDetails:
                                    details = unicode.GetString(ui[i].Data.Data);
                                    break;

                                case Ui.RequestEnum.UpdateTextProgress:
                                    // With a percentage, the text is a format template. For
                                    // example "Read {0}%" with 40 gives "Read 40%"; a template
                                    // that String.Format rejects is shown unformatted.
                                    if (-1 == progressValue)
                                    {
                                        text = unicode.GetString(ui[i].Data.Data);
                                    }
                                    else
                                    {
                                        unicode.GetString(ui[i].Data.Data);
                                        try
                                        {
                                            text = String.Format(unicode.GetString(ui[i].Data.Data), progressValue);
                                        }
                                        catch
                                        {
                                            text = unicode.GetString(ui[i].Data.Data);
                                        }
                                    }

                                    break;
                            }
                        }

                        // Values above 100 are dropped without updating the page; -1 and 0 to 100
                        // are shown.
                        if (progressValue <= 100)
                        {
                            pageProgress.Invoke(new ProgressPage.dlUpdatePage(this.pageProgress.UpdatePage),
                                new object[] { progressValue, text, caption, details });
                        }
                    }
                    break;

                // Runs on the device thread, since WaitsForUser keeps it from being marshalled.
                // Blocking the form thread here would stop the page from ever taking input.
                case Ui.RequestEnum.RequestPassword:
                    {
                        string defaultPassword = null;

                        // A default password is shown only when the request has exactly two
                        // entries; the second holds it.
                        if (2 == ui.Length)
                        {
                            defaultPassword = unicode.GetString(ui[1].Data.Data);
                        }

                        // Invoke is synchronous, so the page is filled before it is shown.
                        this.pagePassword.Invoke(
                            new PasswordPage.dlUpdatePage(this.pagePassword.UpdatePage),
                            new object[] { defaultPassword });

                        // show password page
                        ChangePageOnFormThread(PageCodes.Password, ContinueAcquirePageCodes.Password);

                        // wait for user input
                        this.eventResume.WaitOne();
                        // Reset right after the wake-up so the next request's WaitOne blocks
                        // again.
                        this.eventResume.Reset();

                        // The answer replaces ui[0]'s data as UTF-16 little-endian, and the device
                        // reads it from the same structure.
                        ui[0].Data = new RawData(Encoding.Unicode.GetBytes(pagePassword.GetPassword),
                            RawData.TypeEnum.UnicodeLittleEndian);
                    }
                    break;

                case Ui.RequestEnum.UpdateWait:
                    {
                        // Bit 0 of the value sets update and bit 31 sets show; for example
                        // 0x80000001 sets both, and 0x00000001 sets only update.
                        bool update = Convert.ToBoolean(Common.ToInt32(ui[0].Data.Data) & 0x0000001);
                        bool show = Convert.ToBoolean(Common.ToInt32(ui[0].Data.Data) & 0x80000000);
                        string text = null;
                        string details = null;

                        for (int i = 1; i < ui.Length; i++)
                        {
                            switch (ui[i].Request)
                            {
                                case Ui.RequestEnum.UpdateText:
                                    text = unicode.GetString(ui[i].Data.Data);
                                    break;

                                case Ui.RequestEnum.UpdateTextDetails:
                                    details = unicode.GetString(ui[i].Data.Data);
                                    break;

                                default:
                                    break;
                            }
                        }

                        this.pageWaitProgress.Invoke(
                            new WaitProgressPage.dlUpdatePage(this.pageWaitProgress.UpdatePage),
                            new object[] { update, show, text, details });
                    }
                    break;

                // The PIN page gets the Pin code so that it asks only for a PIN; the PUK case
                // below reuses the same page with the Puk code.
                case Ui.RequestEnum.RequestPin:
                    {
                        string defaultPin = null;

                        if (2 == ui.Length)
                        {
                            defaultPin = unicode.GetString(ui[1].Data.Data);
                        }

                        this.pagePin.Invoke(
                            new PinPage.dlUpdatePage(this.pagePin.UpdatePage),
                            new object[] { defaultPin, PageCodes.Pin });

                        // show pin page
                        ChangePageOnFormThread(PageCodes.Pin, ContinueAcquirePageCodes.Pin);

                        // wait for user input
                        this.eventResume.WaitOne();
                        this.eventResume.Reset();

                        ui[0].Data = new RawData(Encoding.Unicode.GetBytes(pagePin.GetPin),
                            RawData.TypeEnum.UnicodeLittleEndian);
                    }
                    break;

                // A PUK request carries its default in the third entry, and only when there are
                // exactly three.
                case Ui.RequestEnum.RequestPuk:
                    {
                        string defaultPin = null;

                        if (3 == ui.Length)
                        {
                            defaultPin = unicode.GetString(ui[2].Data.Data);
                        }

                        this.pagePin.Invoke(
                            new PinPage.dlUpdatePage(this.pagePin.UpdatePage),
                            new object[] { defaultPin, PageCodes.Puk });

                        // show pin page
                        ChangePageOnFormThread(PageCodes.Pin, ContinueAcquirePageCodes.Pin);

                        // wait for user input
                        this.eventResume.WaitOne();
                        this.eventResume.Reset();

                        // Two answers go back: the PIN in ui[0] and the PUK in ui[1].
                        ui[0].Data = new RawData(Encoding.Unicode.GetBytes(pagePin.GetPin),
                            RawData.TypeEnum.UnicodeLittleEndian);
                        ui[1].Data = new RawData(Encoding.Unicode.GetBytes(pagePin.GetPuk),
                            RawData.TypeEnum.UnicodeLittleEndian);
                    }
                    break;

                // ui[0] holds the help file text for the help page, and the answer is written to
                // ui[1], which the request must therefore contain.
                case Ui.RequestEnum.RequestHelp:
                    {
                        string helpFile = unicode.GetString(ui[0].Data.Data);

                        this.pageHelp.Invoke(
                            new HelpPage.dlUpdatePage(this.pageHelp.SetHelpText),
                            new object[] { helpFile });

                        // show help page
                        ChangePageOnFormThread(PageCodes.Help, ContinueAcquirePageCodes.Help);

                        // wait for user input
                        this.eventResume.WaitOne();
                        this.eventResume.Reset();
                        // Copied so that code outside the request can see which way the user left
                        // the help page.
                        this.backPressedInHelp = pageHelp.BackIsPressed;

                        if (pageHelp.BackIsPressed)                        
                        {
                            // The answer is one Integer byte: 1 when Back was pressed, 0
                            // otherwise.
                            ui[1].Data = new RawData(new byte[] {1}, 
                                RawData.TypeEnum.Integer);
                        }
                        else
                        {
                            ui[1].Data = new RawData(new byte[] { 0 },
                                RawData.TypeEnum.Integer);
                        }
                    }
                    break;

                // Adds one result message to the "[internal]AcqResult" property of the device
                // node. ui[0] holds the type, ui[1] the caption, ui[2] the text and ui[3] the
                // latest flag, so all four entries are required.
                case Ui.RequestEnum.InformAcqResult:
                    {
                        Database.Value propertyValue = null;
                        DatabaseModel.Database.Node internalNode = new DatabaseModel.Database.Node();
                        bool latest = false;
                        AcquisitionResult.Message message = new AcquisitionResult.Message();

                        MessageCollection messages = new MessageCollection();

                        object data = null;

                        string text = null;
                        // Only the first byte of the type entry is used.
                        message.Type = (ParseMessageType)Convert.ToInt16(ui[0].Data.Data[0]);
                        
                        text = unicode.GetString(ui[1].Data.Data);
                        // The last character is removed from both caption and text, so each
                        // decoded string must hold at least one character.
                        message.Caption = text.Substring(0, text.Length - 1);
                        
                        text = unicode.GetString(ui[2].Data.Data);
                        message.Text = text.Substring(0, text.Length - 1);
                        
                        // When the first byte is non-zero, the stored messages are discarded and
                        // the list restarts with this message.
                        latest = Convert.ToBoolean(ui[3].Data.Data[0]);

                        // get just plugin node
                        internalNode = Common.AcquisitionManager.DeviceNode;
                        // Without a device node from the acquisition manager, the last top-level
                        // node of the tree is used; otherwise the node is looked up again by id so
                        // that the current instance is read.
                        if (null == internalNode)
                        {
                            // nothing acquire
                            int iter = Common.Data.Root.Nodes.Count;
                            internalNode = Common.Data.Root.Nodes[iter - 1];
                        }
                        else
                        {
                            // refresh info
                            internalNode = Common.Data.FindNode(internalNode.id);
                        }

                        if (null == internalNode)
                        {
                            //!!! SHOULD NOT HAPPEN !!!
                            throw new Exception("The DeviceNode is not found");
                        }

                        // find node properties message
                        propertyValue = Common.Data.GetProperty("[internal]AcqResult", internalNode);

                        // With latest false, stored messages are deserialized and this one is
                        // added to them; with no stored property, the list starts empty.
                        if (null != propertyValue && false == latest)
                        {
                            messages = (MessageCollection)Common.AcquisitionManager.DeserializeObject((String)propertyValue.Data);
                        }

                        messages.Add(message);
                        
                        data = Common.AcquisitionManager.SerializeObject(messages);

                        // The whole list is written back, so the property always holds every
                        // message kept so far.
                        Common.Data.UpdateProperty("[internal]AcqResult", internalNode, data, DataType.Text);

                        // Sets the field through the property; the local messages variable above
                        // hides the field of the same name.
                        Messages = messages;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the wizard's Cancel button. Unless cancelWizard has been cleared, it asks for
        /// confirmation on every page except Finish and Failed, and then either cancels the running
        /// device operation or closes the form.
        /// </summary>
        private void WizardControlCancel(object sender, EventArgs e)
        {
            // A plugin that is not continuing an acquisition ends any full acquisition as soon as
            // Cancel is pressed, even if the user then answers No.
            if (!Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin)
            {
                Common.AcquisitionManager.FullAcquisition = false;
            }

            // A cleared flag swallows exactly this press and re-arms itself.
            if (!cancelWizard)
            {
                cancelWizard = true;
            }
            else
            {
                int failedPage = 0;
                int finishPage = 0;
                int progressPage = 0;

                switch (Common.AcquisitionManager.AcquisitionType)
                {
                    case AcquisitionTypes.Acquisition:

                        failedPage = (int)PageCodes.Failed;
                        finishPage = (int)PageCodes.Finish;
                        progressPage = (int)PageCodes.Progress;
                        break;

                    case AcquisitionTypes.QuickAcquisition:

                        failedPage = (int)PageCodes.Failed;
                        finishPage = (int)PageCodes.Finish;
                        progressPage = (int)PageCodes.Progress;
                        break;

                    case AcquisitionTypes.ContinueAcquire:
                        failedPage = (int)ContinueAcquirePageCodes.Failed;
                        finishPage = (int)ContinueAcquirePageCodes.Finish;
                        progressPage = (int)ContinueAcquirePageCodes.Progress;
                        break;
                    
                    case AcquisitionTypes.ParseData:
                        failedPage = (int)ParseDataPageCodes.Failed;
                        finishPage = (int)ParseDataPageCodes.Finish;
                        progressPage = (int)ParseDataPageCodes.Progress;
                        break;
                }

                // The ids are compared by the mode's own enum, because the same page has a
                // different id in each mode's enum.
                if (!wizardControl.SelectedPage.Equals(finishPage) && !wizardControl.SelectedPage.Equals(failedPage))
                {
                    // Answering No leaves everything as it was and keeps the Cancel button
                    // enabled.
                    if (DialogResult.Yes != MessageBox.Show(this, Common.ResourceManager.GetString("WizardAcquisition.Action.Cancel"),
                        Common.ResourceManager.GetString("WizardAcquisition.Text"), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        return;
                    }
                    else
                    {
                        Common.AcquisitionManager.FullAcquisition = false;
                    }
                }
                else
                {
                    Common.AcquisitionManager.FullAcquisition = false;
                }

                // disable the Cancel button once it was pressed
                wizardControl.EnableButton(WizardButtons.Cancel, false);

                // On the progress page the device is asked to cancel and the form stays open; the
                // Cancel button stays disabled until a new session opens, because SessionOpened
                // enables it again.
                if (wizardControl.SelectedPage.Equals(progressPage))
                {
                    Common.DeviceManager.DeviceCancel();
                }
                else
                {
                    // Close goes through OnClosed, which ends the device session and saves the
                    // model.
                    Close();
                }
            }
        }

        /// <summary>
        /// The Finish button is disabled first so that a second click cannot start another close.
        /// </summary>
        private void WizardControlFinish(object sender, EventArgs e)
        {
            wizardControl.EnableButton(WizardButtons.Finish, false);
            Close();
        }

        /// <summary>
        /// Delegate type used to run the wizard control's page change through Invoke.
        /// </summary>
        private delegate void dlChangeWizardPage(int page);

        /// <summary>
        /// Switches to the page, or to the continued acquisition's page, on the form's thread.
        /// </summary>
        private void ChangePageOnFormThread(PageCodes page, ContinueAcquirePageCodes continuePage)
        {
            // ContinueAcquire uses its own page ids, and every other mode uses PageCodes. For
            // example, Password maps to ContinueAcquirePageCodes.Password only while continuing.
            int code = AcquisitionTypes.ContinueAcquire == Common.AcquisitionManager.AcquisitionType ? (int)continuePage : (int)page;
            // Invoke blocks until the page is shown, so the caller's WaitOne starts only after the
            // switch.
            wizardControl.Invoke(new dlChangeWizardPage(wizardControl.ChangeWizardPage), new object[] { code });
        }

        /// <summary>
        /// The device raises its events on its own thread. The handlers run them on the form's
        /// thread, except a request that waits for the user's answer: that one stays on the
        /// device's thread and only switches the page on the form's thread.
        /// </summary>
        private bool WaitsForUser(IStructure[] structures)
        {
            // Only the first structure is looked at; an empty array or a first entry that is not a
            // Ui counts as not waiting.
            Ui ui = structures.Length > 0 ? structures[0] as Ui : null;
            return ui != null && (ui.Request == Ui.RequestEnum.RequestPassword || ui.Request == Ui.RequestEnum.RequestPin
                || ui.Request == Ui.RequestEnum.RequestPuk || ui.Request == Ui.RequestEnum.RequestHelp);
        }

        /// <summary>
        /// Session-opening requests go through the same request routing as pending database
        /// requests.
        /// </summary>
        private void DeviceManagerSessionOpening(GALRALIX.Device.DeviceManager sender, IStructure[] structures)
        {
            // Requests that wait for the user skip marshalling and run on the device thread, so
            // the form thread stays free to show the page and take the answer.
            if (InvokeRequired && !WaitsForUser(structures))
            {
                Invoke(new GALRALIX.Device.DeviceManager.SessionOpeningEventHandler(DeviceManagerSessionOpening), new object[] { sender, structures });
                return;
            }

            ParseStructures(structures);
        }

        /// <summary>
        /// After the connection is up, it enables Cancel and shows that the connection is
        /// established. New acquisitions then ask the device for its properties, while continue and
        /// parse runs move to their wait page.
        /// </summary>
        private void DeviceManagerSessionOpened(GALRALIX.Device.DeviceManager sender)
        {
            if (InvokeRequired)
            {
                Invoke(new GALRALIX.Device.DeviceManager.SessionOpenedEventHandler(DeviceManagerSessionOpened), new object[] { sender });
                return;
            }

            Trace.WriteLine("<WizardForm::DeviceManagerSessionOpened>");

            // enable the Cancel button
            wizardControl.EnableButton(WizardButtons.Cancel, true);

            // -1 tells the progress page there is no percentage, with the connection message as
            // its caption.
            pageProgress.Invoke(new ProgressPage.dlUpdatePage(this.pageProgress.UpdatePage), 
                new object[] { 
                    -1, 
                    String.Empty, 
                    Common.ResourceManager.GetString("WizardAcquisition.ConnectionEstablished"),
                    String.Empty });

            // An acquisition that is not continuing starts by asking for the device properties,
            // which arrive later as database events.
            switch (Common.AcquisitionManager.AcquisitionType)
            {
                case AcquisitionTypes.Acquisition:
                    sender.DeviceProperties();
                    break;

                case AcquisitionTypes.QuickAcquisition:
                    sender.DeviceProperties();
                    break;

                case AcquisitionTypes.ContinueAcquire:
                    wizardControl.ChangeWizardPage((int)ContinueAcquirePageCodes.WaitProgress);
                    break;

                case AcquisitionTypes.ParseData:
                    wizardControl.ChangeWizardPage((int)ParseDataPageCodes.WaitProgress);
                    break;
            }

            Trace.WriteLine("</WizardForm::DeviceManagerSessionOpened>");
        }

        /// <summary>
        /// Adds a finished batch of tables to the model in the way the mode requires, then either
        /// shows the wait page or tells the device to go on with DeviceNext.
        /// </summary>
        private void DeviceManagerDeviceDatabaseFinished(GALRALIX.Device.DeviceManager sender, Status status, Table[] tables)
        {
            if (InvokeRequired)
            {
                Invoke(new GALRALIX.Device.DeviceManager.DatabaseFinishedEventHandler(DeviceManagerDeviceDatabaseFinished), new object[] { sender, status, tables });
                return;
            }

            Trace.WriteLine("<WizardForm::DeviceManagerDeviceDatabaseFinished>");

            try
            {
                switch (Common.AcquisitionManager.AcquisitionType)
                {
                    case AcquisitionTypes.ParseData:
                        // Parsed tables go under the "Parsed" folder, and the wizard then moves to
                        // the parse wait page.
                        SetParseTree(tables);

                        wizardControl.ChangeWizardPage((int)ParseDataPageCodes.WaitProgress);
                        break;

                    case AcquisitionTypes.Acquisition:
                    case AcquisitionTypes.QuickAcquisition:
                        SetTree(tables);

                        // The wait page's needToShow flag decides whether the wizard stops here or
                        // the device moves straight on.
                        if (pageWaitProgress.needToShow)
                        {
                            wizardControl.ChangeWizardPage((int)PageCodes.WaitProgress);
                        }
                        else
                        {
                            Common.DeviceManager.DeviceNext();
                        }

                        break;

                    case AcquisitionTypes.ContinueAcquire:
                    default:
                        // A continued acquisition adds its tables under the device node it
                        // continues.
                        if (AcquisitionTypes.ContinueAcquire == Common.AcquisitionManager.AcquisitionType)
                        {
                            // Setting node before SetTree makes the tables go under the existing
                            // device node and skips the device-info branch, provided the id is
                            // found.
                            node = Common.Data.FindNode(Common.AcquisitionManager.DeviceNodeID);
                            SetTree(tables);
                        }

                        if (pageWaitProgress.needToShow)
                        {
                            wizardControl.ChangeWizardPage((int)ContinueAcquirePageCodes.WaitProgress);
                        }
                        else
                        {
                            Common.DeviceManager.DeviceNext();
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with its message and stack trace before it is rethrown
                // to the caller of Invoke or to the device thread.
                Trace.WriteLine("-- [DeviceManagerDeviceDatabaseFinished] was raised exception '" + ex.Message +
                    "'" + Environment.NewLine + "Call stack = " + ex.StackTrace);
                throw ex;
            }

            Trace.WriteLine("</WizardForm::DeviceManagerDeviceDatabaseFinished>");
        }

        /// <summary>
        /// When the database step fails, Acquisition and QuickAcquisition still add the tables that
        /// came with the failure; ContinueAcquire and ParseData add none.
        /// </summary>
        private void DeviceManagerDeviceDatabaseFailed(GALRALIX.Device.DeviceManager sender, Status status, Table[] tables)
        {
            if (InvokeRequired)
            {
                Invoke(new GALRALIX.Device.DeviceManager.DatabaseFinishedEventHandler(DeviceManagerDeviceDatabaseFailed), new object[] { sender, status, tables });
                return;
            }

            if (AcquisitionTypes.Acquisition == Common.AcquisitionManager.AcquisitionType)
            {
                SetTree(tables);
            }
            else if (AcquisitionTypes.QuickAcquisition == Common.AcquisitionManager.AcquisitionType)
            {
                SetTree(tables);
            }
        }

        /// <summary>
        /// Routes pending database requests the same way as SessionOpening, logging any exception
        /// before rethrowing it.
        /// </summary>
        private void DeviceManagerDeviceDatabasePending(GALRALIX.Device.DeviceManager sender, IStructure[] structures)
        {
            // As in SessionOpening, requests that wait for the user stay on the device thread.
            if (InvokeRequired && !WaitsForUser(structures))
            {
                Invoke(new GALRALIX.Device.DeviceManager.DatabasePendingEventHandler(DeviceManagerDeviceDatabasePending), new object[] { sender, structures });
                return;
            }

            try
            {
                ParseStructures(structures);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("-- [DeviceManagerDeviceDatabasePending] was raised exception '" + ex.Message +
                    "'" + Environment.NewLine + "Call stack = " + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// Shows the wizard modally and converts the Windows Forms result to the application's own
        /// dialog result.
        /// </summary>
        public GALRALIX.GUI.Common.DialogResult ShowDialog()
        {
            Trace.WriteLine("<WizardForm::ShowDialog>");
            GALRALIX.GUI.Common.DialogResult dlgResult = Dt.ToCommon(base.ShowDialog());
            Trace.WriteLine("</WizardForm::ShowDialog>");
            return dlgResult;
        }

        #region IDialog Members

        /// <summary>
        /// Calls the form's Close, so OnClosing and OnClosed run as they do for the Finish and
        /// Cancel buttons.
        /// </summary>
        void GALRALIX.GUI.Interfaces.IDialog.Close()
        {
            base.Close();
        }

        /// <summary>
        /// Passes straight through to the form's Visible.
        /// </summary>
        bool GALRALIX.GUI.Interfaces.IDialog.Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        #endregion
    }
}

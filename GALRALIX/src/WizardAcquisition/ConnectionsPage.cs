/*
 * Lists the ports offered for the wizard's current connection and stores the chosen one on leaving
 * the page. OnEnterPage clears the combo box, subscribes to GotConnection and requests ports. The
 * reply fills the combo box and the parallel items array, selecting the entry automatically when
 * there is exactly one. OnLeavePage writes the selected port's Id and name into the wizard's
 * Connection and Summary. For a ContinueAcquire acquisition it also hands the port to
 * AcquisitionManager and takes its connection and summary fields. It then unsubscribes.
 */
namespace GALRALIX.WizardAcquisition
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using RennoVia.Controls;
    using RennoVia.Controls.Wizard;

    using GALRALIX.Device;

    public class ConnectionsPage : InteriorPage
    {
        private System.Windows.Forms.Label labelMain;
        private System.Windows.Forms.ComboBox comboConnections;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set from the last port reply; index i matches combo entry i.
        /// </summary>
        private GALRALIX.Device.Item[] items = null;

        public ConnectionsPage()
        {
            InitializeComponent();
            Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            Title = Common.ResourceManager.GetString(
                "WizardAcquisition.ConnectionPage.Title");
            Subtitle = Common.ResourceManager.GetString(
                "WizardAcquisition.ConnectionPage.Subtitle");
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelMain = new System.Windows.Forms.Label();
            this.comboConnections = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // labelMain
            // 
            this.labelMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.labelMain.Location = new System.Drawing.Point(80, 128);
            this.labelMain.Name = "labelMain";
            this.labelMain.Size = new System.Drawing.Size(224, 24);
            this.labelMain.TabIndex = 0;
            this.labelMain.Text = Common.ResourceManager.GetString(
                "WizardAcquisition.ConnectionPage.labelMain.Text");
            this.labelMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboConnections
            // 
            this.comboConnections.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboConnections.Location = new System.Drawing.Point(80, 160);
            this.comboConnections.Name = "comboConnections";
            this.comboConnections.Size = new System.Drawing.Size(344, 21);
            this.comboConnections.TabIndex = 0;
            this.comboConnections.SelectedIndexChanged += new System.EventHandler(this.ComboConnectionSelectedIndexChanged);
            // 
            // ConnectionsPage
            // 
            this.Controls.Add(this.comboConnections);
            this.Controls.Add(this.labelMain);
            this.Name = "ConnectionsPage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.labelMain, 0);
            this.Controls.SetChildIndex(this.comboConnections, 0);
            this.ResumeLayout(false);
        }

        private void SetupNextButton()
        {
            // With DropDownList style, Text is empty while nothing is selected, so Next follows
            // the selection.
            Wizard.EnableButton(WizardButtons.Next, comboConnections.Text != string.Empty);
        }

        public override void OnEnterPage(System.EventArgs args, int PrevPage)
        {
            System.Diagnostics.Trace.WriteLine("OnEnter ConnectionsPage");
            // Cleared before the request so the reply's ports are not appended to those of an
            // earlier visit.
            comboConnections.Items.Clear();
            // Paired with the removal in OnLeavePage.
            Common.DeviceManager.GotConnection += new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);
            System.Diagnostics.Trace.WriteLine("Ports");
            Common.DeviceManager.Ports((Wizard.Parent as WizardForm).Connection);
            comboConnections.Focus();
            // Stays disabled until a selection raises SelectedIndexChanged, including the
            // automatic one in the reply handler.
            Wizard.EnableButton(WizardButtons.Next, false);
			base.OnEnterPage(args, PrevPage);
		}

		public override void OnLeavePage(System.EventArgs args)
		{
			System.Diagnostics.Trace.WriteLine("OnLeave ConnectionsPage");

            // -1 means no port was chosen, and the wizard's connection is left untouched.
            if (comboConnections.SelectedIndex != -1)
            {
                (Wizard.Parent as WizardForm).Connection.Port = 
                    items[comboConnections.SelectedIndex].Id;
                (Wizard.Parent as WizardForm).Summary.Connection =
                    items[comboConnections.SelectedIndex].Name;

                if (Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire)
                {
                    // For a continued acquisition, the wizard's Connection is replaced by
                    // AcquisitionManager's after the port is set. Manufacturer and device names
                    // come from its summary.
                    Common.AcquisitionManager.SetPort(items[comboConnections.SelectedIndex].Id);
                    (Wizard.Parent as WizardForm).Connection =
                        Common.AcquisitionManager.Connection;
                    (Wizard.Parent as WizardForm).Summary.Manufacturer =
                        Common.AcquisitionManager.Summary.Manufacturer;
                    (Wizard.Parent as WizardForm).Summary.Device =
                        Common.AcquisitionManager.Summary.Device;
               }
            }

            // A new delegate removes the handler because delegates with the same target and method
            // compare equal.
            Common.DeviceManager.GotConnection -= new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);
            base.OnLeavePage(args);
        }

        public override void OnBack(System.EventArgs args, ref int pageBack)
        {
            base.OnBack(args, ref pageBack);
        }


        public override void OnNext(System.EventArgs args, ref int pageNext)
        {
            base.OnNext(args, ref pageNext);
        }

        public override void OnCancel(System.EventArgs e)
        {
            base.OnCancel (e);
        }
        
        private void ComboConnectionSelectedIndexChanged(object sender, System.EventArgs e)
        {
            SetupNextButton();
        }

        private void DeviceManagerGotConnection(GALRALIX.Device.DeviceManager sender, Connection con, Item[] items)
        {
            this.items = items;

            // Added in reply order, keeping combo index i aligned with items[i].
            foreach (Item port in this.items)
                comboConnections.Items.Add(port.Name);

            // A single port is selected automatically, which raises SelectedIndexChanged and
            // enables Next.
            if (comboConnections.Items.Count == 1)
                comboConnections.SelectedIndex = 0;
        }
    }
}

/*
 * Runs device autodetection on a background thread, lists each device it reports, and on Next
 * turns the chosen entry into the wizard's connection settings. AutodetectDevice callbacks feed
 * UpdateProgress and DeviceFound, which fill the labels, the list box and DevicesInfo. A 100
 * percent report ends the run and re-enables Back and Cancel. ConnectDevice then sends three
 * device-manager requests in order: vendors, devices, ports. Each request blocks on
 * gotConnectionEvent until DeviceManagerGotConnection stores the reply in items and signals. The
 * first Cancel pressed during detection only stops detection, and a later Cancel goes through to
 * the wizard.
 */
namespace GALRALIX.WizardAcquisition
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    using RennoVia.Controls;
    using RennoVia.Controls.Wizard;

    using GALRALIX.Device;
    using GALRALIX.Autodetect;

    public class AutodetectProgressPage : InteriorPage
    {
        private System.ComponentModel.Container
            components = null;
        private System.Windows.Forms.Label labelTextTopic;
        private System.Windows.Forms.Label labelTextDetails;
        private System.Windows.Forms.ListBox listBoxAutodetectResult;
        /// <summary>
        /// Auto-reset signal between DeviceManagerGotConnection and ConnectDevice: each Set
        /// releases one WaitOne and then resets itself, so every request in ConnectDevice needs its
        /// own reply. WaitOne has no timeout here.
        /// </summary>
        private System.Threading.AutoResetEvent
            gotConnectionEvent = new System.Threading.AutoResetEvent(false);
        private System.Windows.Forms.Label labelDescription;
        /// <summary>
        /// Item list from the most recent device-manager reply, overwritten by each reply.
        /// FindPluginInfo and FindPortInfo search whatever list arrived last.
        /// </summary>
        private GALRALIX.Device.Item[] items;
        private System.Threading.Thread
            threadDetecting;
        /// <summary>
        /// Set by DetectingCancel. Once set, SetDetectingFinishStatus relabels the Cancel button as
        /// Close.
        /// </summary>
        private bool pushCancel = false;
        /// <summary>
        /// Set when detection reports 100 percent. From then on OnCancel no longer intercepts
        /// Cancel.
        /// </summary>
        private bool detectingFinish = false;
        /// <summary>
        /// Kept parallel to the list box: DeviceFound adds to both and SetDetectingStatus clears
        /// both, so list index i describes DevicesInfo[i].
        /// </summary>
        private System.Collections.ArrayList DevicesInfo =
            new System.Collections.ArrayList();
        /// <summary>
        /// True while the next device-manager reply is the first one of a ConnectDevice run. That
        /// reply's connection replaces the wizard's connection.
        /// </summary>
        private bool pluginInfo = true;
        /// <summary>
        /// True after the first intercepted Cancel, so a second Cancel reaches base.OnCancel and is
        /// no longer intercepted.
        /// </summary>
        private bool close = false;

        public delegate int dlUpdatePage(int progress, string textProgress, string textTopic, string textDetails);

        public AutodetectProgressPage()
        {
            InitializeComponent();

            AutodetectDevice.SetCallbackProgress();
            AutodetectDevice.SetCallbackDeviceFound();

            // These handlers write straight to the page's controls whenever AutodetectDevice
            // invokes them.
            AutodetectDevice.CallbackProgressHandler += new AutodetectDevice.CallbackProgress(UpdateProgress);
            AutodetectDevice.CallbackDeviceFoundHandler += new AutodetectDevice.CallbackDeviceFound(DeviceFound);

            Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            Title = Common.ResourceManager.GetString(
                "WizardAcquisition.AutodetectProgressPage.Title");
            Subtitle = Common.ResourceManager.GetString(
                "WizardAcquisition.AutodetectProgressPage.Subtitle");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

#region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.labelTextTopic = new System.Windows.Forms.Label();
            this.labelTextDetails = new System.Windows.Forms.Label();
            this.listBoxAutodetectResult = new System.Windows.Forms.ListBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelTextTopic
            // 
            this.labelTextTopic.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.labelTextTopic.Location = new System.Drawing.Point(48, 128);
            this.labelTextTopic.Name = "labelTextTopic";
            this.labelTextTopic.Size = new System.Drawing.Size(400, 24);
            this.labelTextTopic.TabIndex = 0;
            this.labelTextTopic.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labelTextDetails
            // 
            this.labelTextDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.labelTextDetails.Location = new System.Drawing.Point(48, 176);
            this.labelTextDetails.Name = "labelTextDetails";
            this.labelTextDetails.Size = new System.Drawing.Size(400, 24);
            this.labelTextDetails.TabIndex = 1;
            this.labelTextDetails.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // listBoxAutodetectResult
            // 
            this.listBoxAutodetectResult.Location = new System.Drawing.Point(40, 216);
            this.listBoxAutodetectResult.Name = "listBoxAutodetectResult";
            this.listBoxAutodetectResult.Size = new System.Drawing.Size(408, 82);
            this.listBoxAutodetectResult.TabIndex = 2;
            this.listBoxAutodetectResult.SelectedValueChanged += new System.EventHandler(this.listBoxAutodetectResult_SelectedValueChanged);
            // 
            // labelDescription
            // 
            this.labelDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.labelDescription.Location = new System.Drawing.Point(48, 80);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(400, 23);
            this.labelDescription.TabIndex = 3;
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // AutodetectProgressPage
            // 
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.listBoxAutodetectResult);
            this.Controls.Add(this.labelTextDetails);
            this.Controls.Add(this.labelTextTopic);
            this.Name = "AutodetectProgressPage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.labelTextTopic, 0);
            this.Controls.SetChildIndex(this.labelTextDetails, 0);
            this.Controls.SetChildIndex(this.listBoxAutodetectResult, 0);
            this.Controls.SetChildIndex(this.labelDescription, 0);
            this.ResumeLayout(false);

        }
#endregion

        /// <summary>
        /// Resolves the selected list entry through vendors, devices and ports. Each step sends a
        /// request, waits for the reply and then copies the matching item's Id and name into the
        /// wizard's Connection and Summary.
        /// </summary>
        private void ConnectDevice()
        {
            pluginInfo = true;
            GALRALIX.Device.Item selectedItem = null;
            // Needs a selection. SelectedIndex -1 makes the ArrayList indexer throw, and Next is
            // enabled only once an entry is selected.
            GALRALIX.Autodetect.DeviceInfo selectedDeviceInfo = (DeviceInfo)DevicesInfo[
                listBoxAutodetectResult.SelectedIndex];

            // Subscribes before the first request so its reply cannot be missed.
            Common.DeviceManager.GotConnection +=
                new GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);

            try
            {
            Common.DeviceManager.Vendors();
            gotConnectionEvent.WaitOne();
            // The vendor list is searched by plugin name. If nothing matches, an exception escapes
            // OnNext, and the finally block still unsubscribes.
            selectedItem = FindPluginInfo(selectedDeviceInfo);
            (Wizard.Parent as WizardForm).Connection.Vendor = selectedItem.Id;
            (Wizard.Parent as WizardForm).Connection.Module = selectedItem.Module;
            (Wizard.Parent as WizardForm).Summary.
                LimitedUsesLeft = (Wizard.Parent as WizardForm).Connection.LimitedUsesLeft;
            (Wizard.Parent as WizardForm).Summary.Manufacturer = selectedItem.Name;
            
            // The device list is only awaited, not searched: Device is set to 0 and the summary
            // shows "[Autodetect]".
            Common.DeviceManager.Devices((Wizard.Parent as WizardForm).Connection);
            gotConnectionEvent.WaitOne();
            (Wizard.Parent as WizardForm).Connection.Device = 0;
            (Wizard.Parent as WizardForm).Summary.Device = "[Autodetect]";

            Common.DeviceManager.Ports((Wizard.Parent as WizardForm).Connection);
            gotConnectionEvent.WaitOne();
            // The port list from this reply is matched against the detected port name.
            selectedItem = FindPortInfo(selectedDeviceInfo);
            (Wizard.Parent as WizardForm).Connection.Port = selectedItem.Id;
            (Wizard.Parent as WizardForm).Summary.Connection = selectedItem.Name;        

            }
            finally
            {
            // A new delegate works for removal because delegates with the same target and method
            // compare equal.
            Common.DeviceManager.GotConnection -= new
                GALRALIX.Device.DeviceManager.ConnectionEventHandler(DeviceManagerGotConnection);
            }
        }
        private void DetectingCancel()
        {
            AutodetectDevice.Cancel();
            pushCancel = true;
        }

        /// <summary>
        /// Linear search by exact name. The first match wins, and a miss throws.
        /// </summary>
        private GALRALIX.Device.Item FindPortInfo(DeviceInfo deviceInfo)
        {
            foreach (Item port in items)
            {
                if (port.Name.Equals(deviceInfo.PortName))
                    return port;
            }

            throw new Exception("Port info is not found.");
        }

        /// <summary>
        /// Same search as FindPortInfo, matched on the detected plugin name against the vendor
        /// items.
        /// </summary>
        private GALRALIX.Device.Item FindPluginInfo(DeviceInfo deviceInfo)
        {
            foreach (Item plugin in items)
            {
                if (deviceInfo.PluginName.Equals(plugin.Name))
                    return plugin;
            }

            throw new Exception("Plugin info is not found.");
        }

        // Установка стадии поиска устройства
        private void SetDetectingStatus()
        {
            // Clears both collections together to keep list indexes aligned with DevicesInfo.
            listBoxAutodetectResult.Items.Clear();
            DevicesInfo.Clear();
            labelDescription.Text = "Detecting...";
            // While detection runs, Cancel is the only enabled button.
            Wizard.EnableButton(WizardButtons.Back, false);
            Wizard.EnableButton(WizardButtons.Next, false);
            Wizard.EnableButton(WizardButtons.Cancel, true);
            Wizard.ChangeTextButton(WizardButtons.Cancel, "Cancel");
        }
        /// <summary>
        /// Disables all three buttons while cancellation is requested and clears the progress
        /// texts.
        /// </summary>
        private void SetCancelStatus()
        {
            labelDescription.Text = "Wait...";
            labelTextDetails.Text = string.Empty;
            labelTextTopic.Text = string.Empty;
            Wizard.EnableButton(WizardButtons.Cancel, false);
            Wizard.EnableButton(WizardButtons.Back, false);
            Wizard.EnableButton(WizardButtons.Next, false);
        }
        private void SetDetectingFinishingStatus()
        {
            Wizard.EnableButton(WizardButtons.Cancel, false);
            Wizard.EnableButton(WizardButtons.Back, false);
            Wizard.EnableButton(WizardButtons.Next, false);
        }
        /// <summary>
        /// Next is left as it is; selecting a list entry enables it.
        /// </summary>
        private void SetDetectingFinishStatus()
        {
            detectingFinish = true;
            labelDescription.Text = "Detecting finish";
            Wizard.EnableButton(WizardButtons.Back, true);
            Wizard.EnableButton(WizardButtons.Cancel, true);

            // Close is shown only if the user cancelled the run.
            if (pushCancel)
                Wizard.ChangeTextButton(WizardButtons.Cancel, "Close");
        }
        // Установка стадии выбора устройства
        private void SetStatusDeviceSelect()
        {
            Wizard.EnableButton(WizardButtons.Next, true);
        }
        // Возврат на страницу
        private void SetReturnPageStatus()
        {
            Wizard.EnableButton(WizardButtons.Back, true);
            Wizard.EnableButton(WizardButtons.Cancel, true);
            Wizard.ChangeTextButton(WizardButtons.Cancel, "Cancel");
        }
        // Выход со страницы
        private void SetLeavePageStatus()
        {
            Wizard.ChangeTextButton(WizardButtons.Cancel, "Cancel");
        }

        public override void OnEnterPage(
            System.EventArgs args, int PrevPage)
        {
            base.OnEnterPage(args, PrevPage);
            // Entities is the page after this one. On return the earlier results are kept and
            // detection is not restarted.
            if (PrevPage == (int)PageCodes.Entities)
            {
                SetReturnPageStatus();
                return;
            }

            // A fresh run: results are cleared and both flags reset before the thread starts.
            SetDetectingStatus();
            pushCancel = false;
            detectingFinish = false;

            NextPage = (int)PageCodes.Entities;           
            close = false;

            // AutodetectDevice.Start runs on its own thread, so the UI thread stays free to handle
            // Cancel and to repaint.
            threadDetecting = new Thread(new ThreadStart(AutodetectDevice.Start));
            threadDetecting.Start();            
        }

        public override void OnLeavePage(System.EventArgs args)
        {
            SetLeavePageStatus();
            base.OnLeavePage(args);
        }
        /// <summary>
        /// Two presses: the first press during a running detection stops it, sets CancelWizard to
        /// false and sets close. The second press, or any press after detection finished, skips the
        /// block and cancels normally.
        /// </summary>
        public override void OnCancel(System.EventArgs args)
        {            
            if (close == false && detectingFinish == false)
            {
                DetectingCancel();
                SetCancelStatus();
                (Wizard.Parent as WizardForm).CancelWizard = false;
                close = true;
            }
            base.OnCancel(args);
        }

        public override void OnBack(System.EventArgs args, ref int pageBack)
        {
            // Detection is stopped before the page is left, so it does not keep reporting to this
            // page.
            DetectingCancel();
            base.OnBack(args, ref pageBack);
        }
        public override void OnNext(System.EventArgs args, ref int pageNext)
        {
            // On a return from Entities the thread is the one from the earlier run and is normally
            // no longer alive.
            if (threadDetecting.IsAlive)
            {
                DetectingCancel();
                SetCancelStatus();
            }

            // Blocks this thread until all three device-manager replies have arrived, then lets
            // the base move on.
            ConnectDevice();
            base.OnNext(args, ref pageNext);
        }

        private void DeviceManagerGotConnection(
            GALRALIX.Device.DeviceManager sender, Connection con, Item[] items)
        {
            // Only the first reply of a ConnectDevice run replaces the wizard's connection; later
            // replies only update items.
            if (pluginInfo == true)
            {
                (Wizard.Parent as WizardForm).Connection = con;
                pluginInfo = false;
            }

            this.items = items;
            // Signals only after items is stored, so the waiting code reads the new list.
            gotConnectionEvent.Set();
        }

        /// <summary>
        /// A null argument leaves its label unchanged. For example, (40, null, "COM1", null)
        /// updates only the details label.
        /// </summary>
        private void UpdateProgress(int percent, string description,
            string port, string plugin)
        {
            if (description != null)
                labelDescription.Text = description;

            if (port != null)
                labelTextDetails.Text = port;

            if (plugin != null)
                labelTextTopic.Text = plugin;     

            if (percent == 100)
            {
                // Waits up to 5000 ms for the detection thread to end before marking the run
                // finished.
                threadDetecting.Join(5000);
                SetDetectingFinishStatus();
            }               
            
        }
        // Добавление найденого устройства.
        private void DeviceFound(GALRALIX.Autodetect.DeviceInfo deviceInfo)
        {
            DevicesInfo.Add(deviceInfo);
            listBoxAutodetectResult.Items.Add(deviceInfo.Description);
        }

        private void listBoxAutodetectResult_SelectedValueChanged(object sender, System.EventArgs e)
        {
            // SelectedItem is null when the selection is cleared. Next is then left as it was.
            if (listBoxAutodetectResult.SelectedItem != null)
                SetStatusDeviceSelect();
        }
    }
}

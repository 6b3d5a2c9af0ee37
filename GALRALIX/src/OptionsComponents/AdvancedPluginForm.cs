/*
 * Modal dialog that shows a plugin's status (action, code and description) on one tab and its
 * extra info text on a second tab. All captions come from the shared resource manager. ControlBox
 * is off, so the Close button, by click or by key, is the only control that closes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALRALIX.OptionsComponents
{
	public class AdvancedPluginForm : Form
	{
		private TabControl tabcontrolPluginAdvanced;
		private TabPage tabpagePluginStatus;
		private Label labePluginStatus;
		private TabPage tabpagePluginCustom;
		private Label labelPluginCustom;
		private Button buttonClose;
		/// <summary>
		/// Обязательная переменная конструктора
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		public AdvancedPluginForm()
		{
			//
			// Обязательный вызов для поддержки конструктора форм Windows
			//
			InitializeComponent();
			
		}
		/// <summary>
		/// Очистить все используемые ресурсы
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}
		#region Код, автоматически добавленный конструктором форм Windows

		/// <summary>
		/// Обязательный метод для поддержки конструктора - не модифицируйте
		/// содержимое данного метода при помощи редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabcontrolPluginAdvanced = new System.Windows.Forms.TabControl();
            this.tabpagePluginStatus = new System.Windows.Forms.TabPage();
            this.labePluginStatus = new System.Windows.Forms.Label();
            this.tabpagePluginCustom = new System.Windows.Forms.TabPage();
            this.labelPluginCustom = new System.Windows.Forms.Label();
            this.buttonClose = new System.Windows.Forms.Button();
            this.tabcontrolPluginAdvanced.SuspendLayout();
            this.tabpagePluginStatus.SuspendLayout();
            this.tabpagePluginCustom.SuspendLayout();
            this.SuspendLayout();
			// 
			// tabcontrolPluginAdvanced
			// 
            this.tabcontrolPluginAdvanced.Controls.Add(this.tabpagePluginStatus);
            this.tabcontrolPluginAdvanced.Controls.Add( this.tabpagePluginCustom );
            this.tabcontrolPluginAdvanced.Location = new System.Drawing.Point( 8, 8 );
            this.tabcontrolPluginAdvanced.Name = "tabcontrolPluginAdvanced";
            this.tabcontrolPluginAdvanced.SelectedIndex = 0;
            this.tabcontrolPluginAdvanced.Size = new System.Drawing.Size( 328, 216 );
            this.tabcontrolPluginAdvanced.TabIndex = 1;
			// 
			// tabpagePluginStatus
			// 
            this.tabpagePluginStatus.Controls.Add(this.labePluginStatus);
            this.tabpagePluginStatus.DockPadding.All = 10;
            this.tabpagePluginStatus.Location = new System.Drawing.Point( 4, 22 );
            this.tabpagePluginStatus.Name = "tabpagePluginStatus";
            this.tabpagePluginStatus.Size = new System.Drawing.Size( 320, 190 );
            this.tabpagePluginStatus.TabIndex = 0;
            this.tabpagePluginStatus.Text = Common.ResourceManager.GetString("AdvancedPluginForm.tabpagePluginStatus.Text");
			// 
			// labePluginStatus
			// 
            this.labePluginStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labePluginStatus.Location = new System.Drawing.Point( 10, 10 );
            this.labePluginStatus.Name = "labePluginStatus";
            this.labePluginStatus.Size = new System.Drawing.Size( 300, 170 );
            this.labePluginStatus.TabIndex = 0;
			// 
			// tabpagePluginCustom
			// 
            this.tabpagePluginCustom.Controls.Add( this.labelPluginCustom );
            this.tabpagePluginCustom.DockPadding.All = 10;
            this.tabpagePluginCustom.Location = new System.Drawing.Point( 4, 22 );
            this.tabpagePluginCustom.Name = "tabpagePluginCustom";
            this.tabpagePluginCustom.Size = new System.Drawing.Size( 320, 190 );
            this.tabpagePluginCustom.TabIndex = 1;
            this.tabpagePluginCustom.Text = Common.ResourceManager.GetString("AdvancedPluginForm.tabpagePluginCustom.Text");
			// 
			// labelPluginCustom
			// 
            this.labelPluginCustom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelPluginCustom.Location = new System.Drawing.Point( 10, 10 );
            this.labelPluginCustom.Name = "labelPluginCustom";
            this.labelPluginCustom.Size = new System.Drawing.Size( 300, 170 );
            this.labelPluginCustom.TabIndex = 0;
			// 
			// buttonClose
			// 
            this.buttonClose.Location = new System.Drawing.Point(248, 232);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.TabIndex = 0;
            this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonClose.Text = Common.ResourceManager.GetString("AdvancedPluginForm.buttonClose.Text");
            this.buttonClose.Click += new System.EventHandler(this.CloseBtnClick);
            this.buttonClose.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CloseBtnKeyDown);
			// 
			// AdvancedPluginForm
			// 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size( 344, 266 );
            this.ControlBox = false;
            this.Controls.Add(this.buttonClose);
            this.Controls.Add( this.tabcontrolPluginAdvanced );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AdvancedPluginForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Common.ResourceManager.GetString("AdvancedPluginForm.Text");
            this.tabcontrolPluginAdvanced.ResumeLayout(false);
            this.tabpagePluginStatus.ResumeLayout(false);
            this.tabpagePluginCustom.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// Отображение состояния и дополнительной информации модуля
		/// </summary> 
		public void Show(IWin32Window owner, Plugin plugin)
		{
			// With no info text the custom tab is removed, so only the status tab is shown.
			if (plugin.Info == null || plugin.Info == string.Empty)
                this.tabcontrolPluginAdvanced.TabPages.Remove(tabpagePluginCustom);
			labelPluginCustom.Text = plugin.Info;
			// Each resource string is a format pattern with one placeholder, filled with a status
			// field and followed by a blank line.
			labePluginStatus.Text = string.Format(Common.ResourceManager.GetString("AdvancedPluginForm.labePluginStatus.Text.Action") + "\n\n", plugin.Status.Action); 
			labePluginStatus.Text += string.Format(Common.ResourceManager.GetString("AdvancedPluginForm.labePluginStatus.Text.Code") + "\n\n", plugin.Status.Id); 
			labePluginStatus.Text += string.Format(Common.ResourceManager.GetString("AdvancedPluginForm.labePluginStatus.Text.Description") + "\n\n", plugin.Status.Result); 
			// Appends " [name]" to the resource title when the plugin has a name.
			var pluginname = (plugin.Name != null) ? (" ["+plugin.Name+"]") : "";
			this.Text += pluginname;
			this.ShowDialog(owner);
		}
		/// <summary>
		/// Закрыть окно
		/// </summary>
		private void CloseBtnClick(object sender,EventArgs e)
		{					
			this.Close();
		}

		private void CloseBtnKeyDown(object sender,System.Windows.Forms.KeyEventArgs e)
		{
			// Handled is set to whether the key code is 13 (Enter) or 10 (LineFeed), and the form
			// closes only for those keys.
			if (e.Handled = (e.KeyValue == 13 || e.KeyValue == 10))
				this.Close();
		}
	}
}

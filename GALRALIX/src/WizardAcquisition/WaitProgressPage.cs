/*
 * Wizard page shown between per-database device steps, where the user may pause before the next
 * step. On each entry, OnEnterPage counts visits against the number of databases on the
 * WizardForm's connection. Once the count is reached it calls DeviceManager.DeviceNext. Otherwise
 * it decides, from the pause checkbox and waitInited, whether to advance at once with NextClick.
 * OnNext records needToShow, picks the progress page for the acquisition type, and calls
 * DeviceNext. UpdatePage lets other code set the checkbox and the label texts.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Page показывающая, что программа выполняет какое-то действие, занимающее
	/// значимое время. Для этого на странице отображается сообщение о некотором действии.
	/// </summary>
	public class WaitProgressPage : InteriorPage
	{
		private Label labelDefault;
		private Label labelCheckboxDesc;
		private CheckBox checkPauseBetweenSteps;

		/// <summary>
		/// Конструктор страницы
		/// Создает компоненты, задает иконку и заголовки страницы.
		/// </summary>
		public WaitProgressPage()
		{
			InitializeComponent();

			this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			this.Title = Common.ResourceManager.GetString("WizardAcquisition.WaitProgressPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.WaitProgressPage.Subtitle");
		}

		/// <summary>
		/// Counts entries, one per database; it is only ever incremented.
		/// </summary>
		private int counter = 0;
		/// <summary>
		/// Becomes true on the first entry where the pause checkbox is checked or enabled; on later
		/// entries, an unchecked box makes the page advance at once.
		/// </summary>
		private bool waitInited = false;
		/// <summary>
		/// Set in OnNext: true when the pause box is checked or the wait was not yet initialised.
		/// </summary>
		public bool needToShow = true;

		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			this.labelDefault = new System.Windows.Forms.Label();
			this.labelCheckboxDesc = new System.Windows.Forms.Label();
			this.checkPauseBetweenSteps = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// labelDefault
			// 
			this.labelDefault.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelDefault.Location = new System.Drawing.Point(24, 88);
			this.labelDefault.Name = "labelDefault";
			this.labelDefault.Size = new System.Drawing.Size(440, 104);
			this.labelDefault.TabIndex = 0;
			this.labelDefault.Text = Common.ResourceManager.GetString("WizardAcquisition.WaitProgressPage.labelDefault.Text");
			// 
			// labelCheckboxDesc
			// 
			this.labelCheckboxDesc.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelCheckboxDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.labelCheckboxDesc.Location = new System.Drawing.Point(24, 200);
			this.labelCheckboxDesc.Name = "labelCheckboxDesc";
			this.labelCheckboxDesc.Size = new System.Drawing.Size(440, 72);
			this.labelCheckboxDesc.TabIndex = 1;
			this.labelCheckboxDesc.Text = Common.ResourceManager.GetString("WizardAcquisition.WaitProgressPage.labelCheckboxDesc.Text");
			// 
			// checkPauseBetweenSteps
			// 
			this.checkPauseBetweenSteps.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkPauseBetweenSteps.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.checkPauseBetweenSteps.Location = new System.Drawing.Point(32, 280);
			this.checkPauseBetweenSteps.Name = "checkPauseBetweenSteps";
			this.checkPauseBetweenSteps.Size = new System.Drawing.Size(432, 24);
			this.checkPauseBetweenSteps.TabIndex = 2;
			this.checkPauseBetweenSteps.Text = Common.ResourceManager.GetString("WizardAcquisition.WaitProgressPage.checkPauseBetweenSteps.Text");
			// 
			// WaitProgressPage
			// 
			this.Controls.Add(this.checkPauseBetweenSteps);
			this.Controls.Add(this.labelCheckboxDesc);
			this.Controls.Add(this.labelDefault);
			this.Name = "WaitProgressPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelDefault, 0);
			this.Controls.SetChildIndex(this.labelCheckboxDesc, 0);
			this.Controls.SetChildIndex(this.checkPauseBetweenSteps, 0);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Метод вызывается при попадании пользователя на эту страницу
		/// </summary>
		/// <param name="e">
		/// параметры события.
		/// </param>
		public override void OnEnterPage(System.EventArgs e, int PrevPage)
		{
			Trace.WriteLine("<WaitProgressPage::OnEnterPage>");

			this.Wizard.EnableButton(WizardButtons.Help, true);
			this.Wizard.EnableButton(WizardButtons.Back, false);
			this.Wizard.EnableButton(WizardButtons.Next, true);

			// Assumes the wizard is hosted in a WizardForm.
			int devCount = (this.Wizard.Parent as WizardForm).Connection.Databases.Length;

			// With 2 databases, the first two entries raise counter to 1 and then 2; the third
			// entry calls DeviceNext and returns, which skips the auto-advance and the closing
			// trace.
			if(counter == devCount)
			{
				Common.DeviceManager.DeviceNext();
				return;
			}
			else
				counter++;

			// An unchecked, disabled box means no pause, so the page advances immediately.
			// Otherwise the first entry only sets waitInited and waits for the user, and later
			// entries advance if the box is unchecked.
			if(!this.checkPauseBetweenSteps.Checked && !this.checkPauseBetweenSteps.Enabled)
			{
				this.Wizard.NextClick();
			}
			else
				if(!waitInited)
					waitInited = true;
				else
					if(!this.checkPauseBetweenSteps.Checked && waitInited)
					{
						this.Wizard.NextClick();
					}

			// ParseData advances regardless of the branch above.
			if(Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ParseData)
				this.Wizard.NextClick();
				
			Trace.WriteLine("</WaitProgressPage::OnEnterPage>");
		}

		public override void OnNext(System.EventArgs args, ref int pageNext)
		{
			Trace.WriteLine("<WaitProgressPage::OnNext>");

			// Computed before navigation, from the state the user left the checkbox in.
			needToShow = (this.checkPauseBetweenSteps.Checked || !waitInited);

			// For acquisition types not listed here, pageNext keeps the value passed in.
			switch(Common.AcquisitionManager.AcquisitionType)
			{
				case AcquisitionTypes.Acquisition: pageNext = (int)PageCodes.Progress;
					break;
				case AcquisitionTypes.QuickAcquisition: pageNext = (int)PageCodes.Progress;
					break;
				case AcquisitionTypes.ContinueAcquire: pageNext = (int)ContinueAcquirePageCodes.Progress;
					break;
				case AcquisitionTypes.ParseData: pageNext = (int)ParseDataPageCodes.Progress;
					break;
			}

			Common.DeviceManager.DeviceNext();
			
			Trace.WriteLine("</WaitProgressPage::OnNext>");
		}

		/// <summary>
		/// Has the same signature as UpdatePage.
		/// </summary>
		public delegate void dlUpdatePage(bool valueWait, bool enableWait, string textDefault, string textDetails);

		/// <summary>
		/// Обновляет всю страницу с инициализацией всех компонентов
		/// </summary>
		/// <param name="valueWait">значение чекбокса "Пауза..."</param>
		/// <param name="enableWait">активированность чекбокса "Пауза..."</param>
		/// <param name="textDefault">текст надписи labelDefault</param>
		/// <param name="textDetails">текст надписи DetailInfo</param>
		public void UpdatePage(bool valueWait, bool enableWait, string textDefault, string textDetails)
		{
			// начать инициализировать
			this.checkPauseBetweenSteps.Checked = valueWait; // Значение чекбокса "пауза"  True|False;
			// Together with valueWait, this feeds the auto-advance test in OnEnterPage; unchecked
			// plus disabled means the pause is skipped.
			this.checkPauseBetweenSteps.Enabled = enableWait;
			// чекбокс "пауза" активирован?

			if(textDefault != null)
				// если задается текст по умолчанию
			{
				this.labelDefault.Text = textDefault;
			}
			// Passing null keeps the current text, while an empty string clears it.
			if(textDetails != null)
				// если задается детальное описание
			{
				this.labelCheckboxDesc.Text = textDetails;
			}
		}
	}
}

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard {
	/// <summary>
	/// Hosts wizard pages by id above the Back/Next/Finish/Cancel bar and moves between them.
	/// Next asks the shown page for its target through OnNext, Back through OnBack: -1 is the
	/// default (Next: the next page in AddPage order; Back: the page that led here), -2 keeps the
	/// current page, any other value is a page id. The pages that led to the current one are kept
	/// in a history, so Back retraces the way taken; moving to a page already in the history cuts
	/// the history back to it. On FinishPage the Finish button stands in place of Next.
	/// </summary>
	public class WizardControl : System.Windows.Forms.UserControl {
		private ButtonControl buttonControl;

		/// <summary>
		/// Pages by id
		/// </summary>
		private Hashtable pages = new Hashtable();

		/// <summary>
		/// Page ids in AddPage order
		/// </summary>
		private ArrayList order = new ArrayList();

		/// <summary>
		/// Ids of the pages that led to the current one, the last one on top
		/// </summary>
		private ArrayList history = new ArrayList();

		private int welcomePage = -1;
		private int finishPage = -1;
		private int selectedPage = -1;

		private EventHandler finish;
		private EventHandler cancel;

		public WizardControl() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.buttonControl = new ButtonControl();
			this.SuspendLayout();
			// 
			// buttonControl
			// 
			this.buttonControl.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonControl.Location = new System.Drawing.Point(0, 315);
			this.buttonControl.Name = "buttonControl";
			this.buttonControl.Size = new System.Drawing.Size(490, 47);
			this.buttonControl.TabIndex = 1;
			this.buttonControl.NextClick += new System.EventHandler(this.buttonControl_NextClick);
			this.buttonControl.BackClick += new System.EventHandler(this.buttonControl_BackClick);
			this.buttonControl.FinishClick += new System.EventHandler(this.buttonControl_FinishClick);
			this.buttonControl.CancelClick += new System.EventHandler(this.buttonControl_CancelClick);
			// 
			// WizardControl
			// 
			this.Controls.Add(this.buttonControl);
			this.Name = "WizardControl";
			this.Size = new System.Drawing.Size(490, 362);
			this.ResumeLayout(false);
		}

		#region Properties
		/// <summary>
		/// Id of the first page, shown by Activate
		/// </summary>
		public int WelcomePage {
			set { welcomePage = value; }
			get { return welcomePage; }
		}

		/// <summary>
		/// Id of the page that shows Finish instead of Next
		/// </summary>
		public int FinishPage {
			set { finishPage = value; }
			get { return finishPage; }
		}

		/// <summary>
		/// Id of the shown page. Setting it shows that page once it has been added.
		/// </summary>
		public int SelectedPage {
			set {
				if (pages.ContainsKey(value))
					ChangeWizardPage(value);
				else
					selectedPage = value;
			}
			get { return selectedPage; }
		}
		#endregion

		#region Pages
		/// <summary>
		/// Adds a hidden page under id; the page gets this wizard and id as its SymbolicName.
		/// </summary>
		public void AddPage(int id, IWizardPage page) {
			Control control = (Control)page;
			page.Wizard = this;
			page.SymbolicName = id;
			page.VisibleWizardPage = false;
			pages[id] = page;
			order.Remove(id);
			order.Add(id);

			control.Location = new Point(0, 0);
			control.Size = new Size(ClientSize.Width, ClientSize.Height - buttonControl.Height);
			control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(control);
		}

		/// <summary>
		/// Takes every page out of the wizard; nothing is shown until pages are added and
		/// Activate is called again.
		/// </summary>
		public void RemovePages() {
			foreach (IWizardPage page in pages.Values) {
				page.VisibleWizardPage = false;
				Controls.Remove((Control)page);
			}
			pages.Clear();
			order.Clear();
			history.Clear();
			selectedPage = -1;
		}

		/// <summary>
		/// Shows WelcomePage, or the first added page when WelcomePage is not one of them, with an
		/// empty history.
		/// </summary>
		public void Activate() {
			history.Clear();
			// A SelectedPage stored before the pages were added was never shown, so nothing is
			// left here.
			selectedPage = -1;
			int first = welcomePage;
			if (!pages.ContainsKey(first)) {
				if (order.Count == 0)
					return;
				first = (int)order[0];
			}
			ChangeWizardPage(first);
		}

		/// <summary>
		/// Leaves the shown page and enters page id. The button bar is reset for the new page
		/// before its OnEnterPage runs, so the page can change it. An unknown id is ignored.
		/// </summary>
		public void ChangeWizardPage(int id) {
			IWizardPage page = (IWizardPage)pages[id];
			if (page == null)
				return;

			int prevPage = selectedPage;
			IWizardPage prev = (IWizardPage)pages[prevPage];
			if (prev != null) {
				prev.OnLeavePage(EventArgs.Empty);
				prev.VisibleWizardPage = false;
			}

			// Going to a page already on the way back cuts the history to it; any other page
			// puts the one left on top.
			int index = history.IndexOf(id);
			if (index >= 0)
				history.RemoveRange(index, history.Count - index);
			else if (prev != null)
				history.Add(prevPage);

			selectedPage = id;
			ResetButtons();
			page.VisibleWizardPage = true;
			buttonControl.FocusButton(id == finishPage ? WizardButtons.Finish : WizardButtons.Next);
			page.OnEnterPage(EventArgs.Empty, prevPage);
		}
		#endregion

		#region Buttons
		/// <summary>
		/// Enables or disables a button of the bar; Help has no button and is ignored.
		/// </summary>
		public void EnableButton(WizardButtons button, bool enable) {
			switch (button) {
				case WizardButtons.Next:
					buttonControl.EnableNext = enable;
					break;
				case WizardButtons.Back:
					buttonControl.EnableBack = enable;
					break;
				case WizardButtons.Cancel:
					buttonControl.EnableCancel = enable;
					break;
				case WizardButtons.Finish:
					buttonControl.EnableFinish = enable;
					break;
			}
		}

		public void ChangeTextButton(WizardButtons button, string text) {
			buttonControl.ChangeTextButton(button, text);
		}

		/// <summary>
		/// Does what a click on Next does.
		/// </summary>
		public void NextClick() {
			GoNext();
		}

		/// <summary>
		/// Defaults for the shown page: Back when there is a page to go back to, Next everywhere
		/// but on FinishPage, where Finish takes its place, and Cancel.
		/// </summary>
		private void ResetButtons() {
			bool last = (selectedPage == finishPage);
			buttonControl.VisibleNext = !last;
			buttonControl.VisibleFinish = last;
			buttonControl.EnableNext = !last;
			buttonControl.EnableFinish = last;
			buttonControl.EnableBack = history.Count > 0;
			buttonControl.EnableCancel = true;
		}

		private void GoNext() {
			IWizardPage page = (IWizardPage)pages[selectedPage];
			if (page == null)
				return;
			int next = -1;
			page.OnNext(EventArgs.Empty, ref next);
			if (next == -2)
				return;
			if (next == -1) {
				int index = order.IndexOf(selectedPage);
				if (index < 0 || index + 1 >= order.Count)
					return;
				next = (int)order[index + 1];
			}
			ChangeWizardPage(next);
		}

		private void GoBack() {
			IWizardPage page = (IWizardPage)pages[selectedPage];
			if (page == null)
				return;
			int back = -1;
			page.OnBack(EventArgs.Empty, ref back);
			if (back == -2)
				return;
			if (back == -1) {
				if (history.Count == 0)
					return;
				back = (int)history[history.Count - 1];
			}
			ChangeWizardPage(back);
		}

		private void buttonControl_NextClick(object sender, System.EventArgs e) {
			GoNext();
		}

		private void buttonControl_BackClick(object sender, System.EventArgs e) {
			GoBack();
		}

		/// <summary>
		/// Raises Finish; closing is up to the owner.
		/// </summary>
		private void buttonControl_FinishClick(object sender, System.EventArgs e) {
			if (finish != null)
				finish(this, e);
		}

		/// <summary>
		/// The shown page hears of the cancel first, then the owner through Cancel.
		/// </summary>
		private void buttonControl_CancelClick(object sender, System.EventArgs e) {
			IWizardPage page = (IWizardPage)pages[selectedPage];
			if (page != null)
				page.OnCancel(e);
			if (cancel != null)
				cancel(this, e);
		}
		#endregion

		#region Events
		public event EventHandler Finish {
			add {
				finish += value;
			}
			remove {
				finish -= value;
			}
		}

		public event EventHandler Cancel {
			add {
				cancel += value;
			}
			remove {
				cancel -= value;
			}
		}
		#endregion
	}
}

/*
 * Lets the user choose, with two radio buttons on a wizard page, between acquiring everything and
 * acquiring a selection. Each button's CheckedChanged handler updates the selection field.
 * OnLeavePage hands that value to the acquisition manager, and for the ParseData acquisition type
 * it also sets the port. OnEnterPage enables Next, and the other wizard overrides only pass on to
 * the base page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Summary description for SpecifySelectionPage.
	/// </summary>
	public class SpecifySelectionPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.RadioButton radioButtonAll;
		private System.Windows.Forms.RadioButton radioButtonSelection;
		private System.Windows.Forms.GroupBox groupBoxSelection;
		private System.ComponentModel.Container components = null;
		private int prevPage = 0;

		/// <summary>
		/// Starts as All to match radioButtonAll being checked at first; only the two handlers
		/// below change it.
		/// </summary>
		private SpecifySelectionPage.Selection selection = SpecifySelectionPage.Selection.All;

		public enum Selection
		{
			All=0,
			WorkspaceSelection=1,
			Manual=2
		}

		public SpecifySelectionPage()
		{
			InitializeComponent();

			// These resource strings replace the texts set in InitializeComponent.
			this.radioButtonAll.Text = Common.ResourceManager.GetString ("WizardAcquisition.SpecifySelectionPage.radioButtonAll.Text");
			this.radioButtonSelection.Text = Common.ResourceManager.GetString ("WizardAcquisition.SpecifySelectionPage.radioButtonSelection.Text");

			// Load page attributes from Resource manager
			this.Icon     = Common.ResourceManager.GetImage ("icon.bmp", Common.Service);
			this.Title    = Common.ResourceManager.GetString("WizardAcquisition.SpecifySelectionPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.SpecifySelectionPage.Subtitle");
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.radioButtonAll = new System.Windows.Forms.RadioButton();
			this.radioButtonSelection = new System.Windows.Forms.RadioButton();
			this.groupBoxSelection = new System.Windows.Forms.GroupBox();
			this.groupBoxSelection.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButtonAll
			// 
			this.radioButtonAll.Checked = true;
			this.radioButtonAll.Location = new System.Drawing.Point(40, 24);
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.Size = new System.Drawing.Size(152, 24);
			this.radioButtonAll.TabIndex = 1;
			this.radioButtonAll.TabStop = true;
			this.radioButtonAll.Text = "All";
			this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButtonAll_CheckedChanged);
			// 
			// radioButtonSelection
			// 
			this.radioButtonSelection.Location = new System.Drawing.Point(40, 64);
			this.radioButtonSelection.Name = "radioButtonSelection";
			this.radioButtonSelection.Size = new System.Drawing.Size(152, 24);
			this.radioButtonSelection.TabIndex = 2;
			this.radioButtonSelection.Text = "Selection from case";
			this.radioButtonSelection.CheckedChanged += new System.EventHandler(this.radioButtonSelection_CheckedChanged);
			// 
			// groupBoxSelection
			// 
			this.groupBoxSelection.Controls.Add(this.radioButtonAll);
			this.groupBoxSelection.Controls.Add(this.radioButtonSelection);
			this.groupBoxSelection.Location = new System.Drawing.Point(112, 136);
			this.groupBoxSelection.Name = "groupBoxSelection";
			this.groupBoxSelection.Size = new System.Drawing.Size(248, 120);
			this.groupBoxSelection.TabIndex = 3;
			this.groupBoxSelection.TabStop = false;
			// 
			// SpecifySelectionPage
			// 
			this.Controls.Add(this.groupBoxSelection);
			this.Name = "SpecifySelectionPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.groupBoxSelection, 0);
			this.groupBoxSelection.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void SetupNextButton()
		{
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			prevPage=PrevPage;

			this.SetupNextButton();

			base.OnEnterPage (args, PrevPage);
		}

		public override void OnLeavePage(EventArgs args)
		{
			// Runs each time the page is left, so the manager receives the choice that is current
			// at that moment.
			Common.AcquisitionManager.ContinueAcquireSelection = this.selection;

			// Set acquisition settings for parse mode
			if( Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ParseData )
				Common.AcquisitionManager.SetPort();

			base.OnLeavePage (args);
		}

		public override void OnBack(EventArgs args, ref int pageBack)
		{
			base.OnBack (args, ref pageBack);
		}

		public override void OnNext(EventArgs args, ref int pageNext)
		{
			base.OnNext (args, ref pageNext);
		}

		public override void OnCancel(EventArgs e)
		{
			base.OnCancel (e);
		}		

		private void radioButtonAll_CheckedChanged(object sender, System.EventArgs e)
		{
			// Both buttons raise CheckedChanged when either one flips, so each handler acts only
			// for the button that became checked.
			if( this.radioButtonAll.Checked )
				this.selection = SpecifySelectionPage.Selection.All;
		}

		private void radioButtonSelection_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this.radioButtonSelection.Checked )
				this.selection = SpecifySelectionPage.Selection.WorkspaceSelection;
		}
	}
}

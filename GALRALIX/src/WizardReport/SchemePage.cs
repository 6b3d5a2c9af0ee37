/*
 * Second wizard page, where the user picks a report scheme from a tree. It follows the shared
 * report manager's events: Opening builds a root node named after the source, with one child per
 * scheme that holds the Scheme in its Tag. Opened expands the tree or shows a disabled "(None)"
 * placeholder, and Closed clears the tree and disables Next. SelectedSchemeChanged shows the
 * scheme's description and enables Next only when a scheme is selected. Entering the page opens
 * the manager at the configured reports path until it has opened once; selecting a node passes its
 * Tag back to the manager.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GALRALIX.GUI.Common;
using GALRALIX.OptionsComponents;

namespace GALRALIX.WizardReport
{
	/// <summary>
	/// Wizard Page #2
	/// </summary>
	public class SchemePage : RennoVia.Controls.Wizard.InteriorPage
	{
		#region Wizard Components
		private System.Windows.Forms.GroupBox DescriptionGroupBox;
		private System.Windows.Forms.TreeView SchemesTreeView;
		private System.ComponentModel.IContainer components = null;
		#endregion
		#region Accessory Components
		private System.Windows.Forms.Label DescriptionLabel;
		#endregion
		private Options options = null;
		#region Accessory Variables
		/// <summary>
		/// Set only by ManagerOpened, so until the manager raises Opened every entry to the page
		/// calls Open again.
		/// </summary>
		private bool opened = false;
		#endregion
		public SchemePage()
		{
			InitializeComponent();
			// Hooking in the constructor means the page reacts to manager events even before it is
			// shown; Dispose undoes it.
			HookToManager();
			base.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			base.Title = Common.ResourceManager.GetString("WizardReport.SchemePage.Title");
			base.Subtitle = Common.ResourceManager.GetString("WizardReport.SchemePage.Subtitle");
		}
		/// <summary>
		/// The manager is shared through Common, so each subscription here needs its matching
		/// removal in UnhookFromManager.
		/// </summary>
		private void HookToManager()
		{
			Common.WizardReportManager.Opened +=
				new WizardReportManager.OpenedEventHandler(ManagerOpened);
			Common.WizardReportManager.Opening +=
				new WizardReportManager.OpeningEventHandler(ManagerOpening);
			Common.WizardReportManager.Closed +=
				new WizardReportManager.ClosedEventHandler(ManagerClosed);
			Common.WizardReportManager.SelectedSchemeChanged +=
				new WizardReportManager.SelSchemeChangedEventHandler(
				ManagerSelectedSchemeChanged);
		}
		private void UnhookFromManager()
		{
			Common.WizardReportManager.Opened -=
				new WizardReportManager.OpenedEventHandler(ManagerOpened);
			Common.WizardReportManager.Opening -=
				new WizardReportManager.OpeningEventHandler(ManagerOpening);
			Common.WizardReportManager.Closed -=
				new WizardReportManager.ClosedEventHandler(ManagerClosed);
			Common.WizardReportManager.SelectedSchemeChanged -=
				new WizardReportManager.SelSchemeChangedEventHandler(
				ManagerSelectedSchemeChanged);
		}

		public Options Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}

		#region Close and Dispose
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				UnhookFromManager();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Wizard Components
		private void InitializeComponent()
		{
			this.DescriptionGroupBox = new System.Windows.Forms.GroupBox();
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.SchemesTreeView = new System.Windows.Forms.TreeView();
			this.DescriptionGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// DescriptionGroupBox
			// 
			this.DescriptionGroupBox.Controls.Add(this.DescriptionLabel);
			this.DescriptionGroupBox.Location = new System.Drawing.Point(248, 72);
			this.DescriptionGroupBox.Name = "DescriptionGroupBox";
			this.DescriptionGroupBox.Size = new System.Drawing.Size(232, 232);
			this.DescriptionGroupBox.TabIndex = 2;
			this.DescriptionGroupBox.TabStop = false;
			this.DescriptionGroupBox.Text = Common.ResourceManager.GetString("WizardReport.SchemePage.DescriptionGroupBox.Text");
			// 
			// DescriptionLabel
			// 
			this.DescriptionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.DescriptionLabel.Location = new System.Drawing.Point(3, 16);
			this.DescriptionLabel.Name = "DescriptionLabel";
			this.DescriptionLabel.Size = new System.Drawing.Size(226, 213);
			this.DescriptionLabel.TabIndex = 0;
			// 
			// SchemesTreeView
			// 
			this.SchemesTreeView.HideSelection = false;
			this.SchemesTreeView.ImageIndex = -1;
			this.SchemesTreeView.Location = new System.Drawing.Point(8, 77);
			this.SchemesTreeView.Name = "SchemesTreeView";
			this.SchemesTreeView.SelectedImageIndex = -1;
			this.SchemesTreeView.Size = new System.Drawing.Size(232, 227);
			this.SchemesTreeView.TabIndex = 3;
			this.SchemesTreeView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SchemesTreeViewKeyPress);
			this.SchemesTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SchemesTreeViewAfterSelect);
			// 
			// SchemePage
			// 
			this.Controls.Add(this.SchemesTreeView);
			this.Controls.Add(this.DescriptionGroupBox);
			this.Name = "SchemePage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.DescriptionGroupBox, 0);
			this.Controls.SetChildIndex(this.SchemesTreeView, 0);
			this.DescriptionGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		#region Page Events
		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			// The first entry triggers the Opening and Opened handlers; later entries only
			// re-assign the current selection through the manager's setter.
			if(!opened)
				Common.WizardReportManager.Open(Common.Options.Reports.Path);
			else //restore to its previous params
				Common.WizardReportManager.SelectedScheme =
					Common.WizardReportManager.SelectedScheme;
			SchemesTreeView.Focus();
		}
		#endregion
		#region Manager Events
		private void ManagerOpening(string Name, Scheme[] Schemes)
		{
			// The root node's Tag is null, so selecting it sets SelectedScheme to null and Next is
			// disabled by ManagerSelectedSchemeChanged.
			TreeNode RootNode = SchemesTreeView.Nodes.Add(Name);
			//create the root node
			RootNode.ImageIndex = (int)NodeIcon.Opened;
			RootNode.SelectedImageIndex = (int)NodeIcon.Opened;
			RootNode.Tag = null; //manager will not access this path

			//add the report schemes under this (root) node
			TreeNode Node;
			// One child node per scheme, in array order; an empty array leaves only the root node.
			foreach(Scheme report in Schemes)
			{
				Node = RootNode.Nodes.Add(report.Name);
				Node.ImageIndex = (int)NodeIcon.SchemeClosed;
				Node.SelectedImageIndex = (int)NodeIcon.SchemeClosed;
				Node.Tag = report;
			}
		}

		/// <summary>
		/// Clearing the tree also drops every Scheme reference stored in node Tags, and Next stays
		/// off until a new scheme is selected.
		/// </summary>
		private void ManagerClosed()
		{
			SchemesTreeView.Nodes.Clear();
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, false);
		}

		/// <summary>
		/// A null scheme leaves the description as it was (AfterSelect has already blanked it) and
		/// disables Next.
		/// </summary>
		private void ManagerSelectedSchemeChanged(Scheme Scheme)
		{
			//set description
			if(Scheme != null) DescriptionLabel.Text = Scheme.Description;
			//lock/unlock buffer
				Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next,
				Scheme != null);
		}

		//This can be also intercepted by the opening event
		private void ManagerOpened()
		{
			opened = true;
			// The node count is non-zero whenever Opening ran, because it always adds the root
			// node.
			if(SchemesTreeView.Nodes.Count > 0)
			{
				SchemesTreeView.Enabled = true;
				SchemesTreeView.ExpandAll();
			}
			else
			{
				// Placeholder whose null Tag can never give a selected scheme, and the tree is
				// disabled so it cannot be picked.
				TreeNode Node = SchemesTreeView.Nodes.Add("(None)");
				Node.Tag = null;
				SchemesTreeView.Enabled = false;
				DescriptionLabel.Text = Common.ResourceManager.GetString("WizardReport.SchemePage.DescriptionLabel.Text");
			}
		}
		#endregion
		#region Control Events
		private void SchemesTreeViewAfterSelect(
			object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(e.Node != null)
			{
				DescriptionLabel.Text = String.Empty;
				// "as Scheme" turns the null Tag of the root or placeholder into a null selection
				// instead of throwing.
				Common.WizardReportManager.SelectedScheme = e.Node.Tag as Scheme;
			}
		}

		private void SchemesTreeViewKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter may arrive as CR or LF; it advances only when a scheme is selected, the same
			// rule that enables Next.
			if(e.KeyChar == '\r' || e.KeyChar == '\n') //<ENTER> key
			{
				if(Common.WizardReportManager.SelectedScheme != null)
					Wizard.NextClick();
			}
		}
		#endregion
	}
}

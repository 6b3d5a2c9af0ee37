/*
 * Wizard page where the user chooses the import format from a drop-down list. Choosing an entry
 * sets the shared manager's Type, and its TypeChanged event comes back to enable or disable Next.
 * Pressing Enter in the list advances the wizard. When the list has a single entry, the page
 * selects it on entry so the user can go on at once.
 */
namespace GALRALIX.WizardImport
{
    using System;
    using System.Windows.Forms;
    using RennoVia.Controls.Wizard;

	public class TypePage : InteriorPage
	{
        #region                                     Controls
        private ComboBox TypeComboBox;
        private Label labelConvertType;
        private System.ComponentModel.IContainer components = null;
		#endregion

		#region                                     Initialization
		public TypePage() 
		{
			InitializeComponent();
           
            // Removed again in Dispose so the shared manager stops calling into this page.
            HookToManager();

            Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            Title = Common.ResourceManager.GetString("WizardImport.TypePage.Title");
            Subtitle = Common.ResourceManager.GetString("WizardImport.TypePage.Subtitle");
		}
        
		/// <summary>
        /// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                UnhookFromManager();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
		}
		#endregion                                  Initialization

		#region                                     Designer
        private void InitializeComponent()
        {
            this.TypeComboBox = new System.Windows.Forms.ComboBox();
            this.labelConvertType = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // TypeComboBox
            // 
            this.TypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TypeComboBox.Items.AddRange(new object[] {
            Common.ResourceManager.GetString("WizardImport.TypePage.TypeComboBox.Item1")});
            this.TypeComboBox.Location = new System.Drawing.Point(80, 160);
            this.TypeComboBox.Name = "TypeComboBox";
            this.TypeComboBox.Size = new System.Drawing.Size(344, 21);
            this.TypeComboBox.TabIndex = 1;
            this.TypeComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TypeComboBoxKeyPress);
            this.TypeComboBox.SelectedIndexChanged += new System.EventHandler(this.TypeComboBoxSelectedIndexChanged);
            // 
            // labelConvertType
            // 
            this.labelConvertType.Location = new System.Drawing.Point(80, 138);
            this.labelConvertType.Name = "labelConvertType";
            this.labelConvertType.Size = new System.Drawing.Size(224, 21);
            this.labelConvertType.TabIndex = 2;
            this.labelConvertType.Text = Common.ResourceManager.GetString("WizardImport.TypePage.TypeGroupBox.Text");
            // 
            // TypePage
            // 
            this.Controls.Add(this.labelConvertType);
            this.Controls.Add(this.TypeComboBox);
            this.Name = "TypePage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.TypeComboBox, 0);
            this.Controls.SetChildIndex(this.labelConvertType, 0);
            this.ResumeLayout(false);
        }
		#endregion

		#region                                     Manager
        private void HookToManager()
        {
            Common.WizardImportManager.TypeChanged += new WizardImportManager.TypeChangedEventHandler(ManagerTypeChanged);
        }

        private void UnhookFromManager()
        {
            Common.WizardImportManager.TypeChanged -= new WizardImportManager.TypeChangedEventHandler(ManagerTypeChanged);
        }
		#endregion

		#region                                     InteriorPage
		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			// Reflects a type kept from an earlier visit, before any selection is made here.
			Wizard.EnableButton(WizardButtons.Next, Common.WizardImportManager.Type != ImportType.Undefined);
            TypeComboBox.Focus();
            // Selecting index 0 fires SelectedIndexChanged, which sets Type to BlackBerry and then
            // enables Next through TypeChanged.
            if (TypeComboBox.Items.Count == 1)
                TypeComboBox.SelectedIndex = 0;
		}
		#endregion                                  InteriorPage

		#region                                     ApplicationMenu
        private void TypeComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // Maps the list position to an ImportType. Index 0 is BlackBerry; any other index,
            // including -1 for no selection, resets Type to Undefined.
            int sext = TypeComboBox.SelectedIndex;
            switch (sext)
            {
                case 0: Common.WizardImportManager.Type = ImportType.BlackBerry;
                    break;
                default:Common.WizardImportManager.Type = ImportType.Undefined;
                    break;
            }
        }

        private void ManagerTypeChanged(ImportType type)
        {
            Wizard.EnableButton(WizardButtons.Next, type != ImportType.Undefined);
        }

		private void TypeComboBoxKeyPress(object sender, KeyPressEventArgs e)
		{
            // A carriage return (13) or line feed (10) with an entry selected acts like pressing
            // Next.
            if ((e.KeyChar == ((char)13)) || (e.KeyChar == ((char)10)))
                if (TypeComboBox.SelectedIndex != -1)
                    Wizard.NextClick();
		}
		#endregion                                  ApplicationMenu
	}
}

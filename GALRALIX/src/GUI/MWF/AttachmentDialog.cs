/*
 * Shows a small modal dialog that either attaches a new file with a description or edits the
 * description of Manager.SelectedAttachment. ShowDialog(parent, newAttach) picks the mode, and the
 * only record of that choice is whether textBoxFile is enabled, which buttonOK_Click reads. In
 * attach mode, OK stays disabled until the file box has text; Browse fills that box from an
 * open-file dialog built once in Init. In edit mode, the file box and Browse are locked, and they
 * are re-enabled after the modal call returns so the same instance can be shown again.
 */
namespace GALRALIX.GUI.MWF
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DS.Common;
	using GALRALIX.DatabaseModel.Database;
	using DS.Presentation;

	public class AttachmentDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxFile;
		private System.Windows.Forms.TextBox textBoxDescription;
		private System.Windows.Forms.Label labelFile;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Created once in Init and reused by every Browse click, so it keeps its settings between
		/// shows of this dialog.
		/// </summary>
		private FileDialog openFileDialog = null;
		/// <summary>
		/// Set only when ShowDialog opens in edit mode; buttonOK_Click writes the new description
		/// into it whenever the file box is disabled.
		/// </summary>
		private Attachment editedAttachment = null;

		public AttachmentDialog()
		{
			// InitializeComponent must run first because Init sets texts on the controls it
			// creates and subscribes to textBoxFile's TextChanged.
			InitializeComponent();
			Init();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelFile = new System.Windows.Forms.Label();
			this.textBoxFile = new System.Windows.Forms.TextBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.labelDescription = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelFile
			// 
			this.labelFile.Location = new System.Drawing.Point(16, 8);
			this.labelFile.Name = "labelFile";
			this.labelFile.Size = new System.Drawing.Size(100, 16);
			this.labelFile.TabIndex = 0;
			this.labelFile.Text = "File";
			// 
			// textBoxFile
			// 
			this.textBoxFile.Location = new System.Drawing.Point(16, 24);
			this.textBoxFile.Name = "textBoxFile";
			this.textBoxFile.Size = new System.Drawing.Size(280, 20);
			this.textBoxFile.TabIndex = 1;
			this.textBoxFile.Text = "";
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buttonBrowse.Location = new System.Drawing.Point(304, 24);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(56, 23);
			this.buttonBrowse.TabIndex = 2;
			this.buttonBrowse.Text = "Browse";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// textBoxDescription
			// 
			this.textBoxDescription.Location = new System.Drawing.Point(16, 64);
			this.textBoxDescription.Multiline = true;
			this.textBoxDescription.Name = "textBoxDescription";
			this.textBoxDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDescription.Size = new System.Drawing.Size(344, 88);
			this.textBoxDescription.TabIndex = 3;
			this.textBoxDescription.Text = "";
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(16, 48);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(64, 16);
			this.labelDescription.TabIndex = 4;
			this.labelDescription.Text = "Description";
			// 
			// buttonOK
			// 
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buttonOK.Location = new System.Drawing.Point(112, 168);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 5;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buttonCancel.Location = new System.Drawing.Point(192, 168);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// AttachmentDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(376, 207);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.textBoxDescription);
			this.Controls.Add(this.textBoxFile);
			this.Controls.Add(this.buttonBrowse);
			this.Controls.Add(this.labelFile);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AttachmentDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Attach file";
			this.ResumeLayout(false);

		}
		#endregion

		private void Init()
		{
			openFileDialog = (FileDialog)Manager.GUIFactory.CreateOpenFileDialog();
			openFileDialog.Title = ResourceManager.GetString("Application.OpenSaveDialog.Open.Title");
			openFileDialog.RestoreDirectory = true;
			openFileDialog.InitialDirectory = Settings.BasesDirectory;
			openFileDialog.Filter = ResourceManager.GetString("Application.OpenSaveDialog.Filter.All");
			
			// Subscribed after the designer code, so every later change to the file text,
			// including the assignments in ShowDialog and Clear, re-evaluates whether OK is
			// enabled.
			textBoxFile.TextChanged += new EventHandler(textBoxFile_TextChanged);
			this.Text = ResourceManager.GetString("AttachmentDialog.Attach.Text");
			labelFile.Text = ResourceManager.GetString("AttachmentDialog.labelFileName.Text");
			labelDescription.Text = ResourceManager.GetString("AttachmentDialog.labelDescription.Text");
			buttonBrowse.Text = ResourceManager.GetString("AttachmentDialog.buttonBrowse.Text");
			
			this.Icon = ResourceManager.GetIcon("Attachment.ico");
		}

		#region Events
		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			if(openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				textBoxFile.Text = openFileDialog.FileName;
			}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Getting attachment file name and description from the dialog boxes
			string fileName = textBoxFile.Text;
			string description = textBoxDescription.Text;

			// Checking if user wants to edit attachment...
			if (!textBoxFile.Enabled)
			// ... then editing
			{
				// Edit mode, recognized by the disabled file box: the file path is not checked
				// again, only the description is stored, the grid value refreshed and the
				// attachment set back as the selection.
				editedAttachment.Description = description;
				editedAttachment.InitGridValue();
				Manager.SelectedAttachment = editedAttachment;
				this.Close();
			}
			else
			// ... else new attaching
			{
				// An empty path, or one that names no existing file (a directory also fails
				// File.Exists), keeps the dialog open and shows an error box whose text and
				// caption are the same string.
				if (fileName != String.Empty && File.Exists(fileName))
				{
					AttachmentsManager.AddAttachment(fileName, description);
					this.Close();
				}
				else
				{
					string message = ResourceManager.GetString("AttachmentDialog.InvalidFileName.MessageBox.Text");
					MessageBox.Show(this, message, message, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void textBoxFile_TextChanged(object sender, System.EventArgs e)
		{
			// Whitespace counts as text, so OK can be enabled for a path that buttonOK_Click later
			// rejects.
			if(textBoxFile.Text != String.Empty)
				buttonOK.Enabled = true;
			else
				buttonOK.Enabled = false;
		}

		public void ShowDialog(Form parentForm, bool newAttach)
		{
			if (newAttach)
			{
				Clear();
				this.textBoxFile.Select();
				this.ShowDialog(parentForm);
			} 
			else
			{
				this.Text = ResourceManager.GetString("AttachmentDialog.Edit.Text");
				editedAttachment = Manager.SelectedAttachment;
				textBoxFile.Text = Manager.SelectedAttachment.FileName;
				textBoxFile.Enabled = false;
				buttonBrowse.Enabled = false;
				textBoxDescription.Text = Manager.SelectedAttachment.Description;
				textBoxDescription.Select();
				this.ShowDialog(parentForm);
				// ShowDialog is modal, so these restoring lines run only after the user closes the
				// dialog, which returns the instance to attach mode.
				this.Text = ResourceManager.GetString("AttachmentDialog.Attach.Text");
				textBoxFile.Enabled = true;
				buttonBrowse.Enabled = true;
			}
		}

		private void Clear()
		{
			// OK starts disabled; clearing the file text fires TextChanged only if the box was
			// non-empty, so this explicit assignment also covers an already empty box.
			buttonOK.Enabled = false;
			textBoxFile.Text = String.Empty;
			textBoxDescription.Text = String.Empty;
		}
		#endregion
	}
}

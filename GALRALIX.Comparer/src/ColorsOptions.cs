/*
 * A modal options dialog for picking three tree-view colours: by layout, the first swatch sits
 * beside the new-item label, the second beside the different-files label and the third beside the
 * empty-position label. The constructor builds the controls, replaces their texts with localized
 * strings and loads default colours into the public fields. Each swatch click opens one shared
 * ColorDialog and writes an accepted choice back to its field and button. Activation and
 * visibility changes repaint all swatches from the fields. The public fields carry the colours
 * out, and OK and Cancel only set DialogResult and close.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALRALIX.Comparer
{
	public class ColorsOptions : Form
	{
		/// <summary>
		/// These initial values never reach the user, because the constructor's Reset call
		/// overwrites all three.
		/// </summary>
		public Color firstColor = Color.Red;
		public Color secondColor = Color.Green;
		public Color thirdColor = Color.White;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// One ColorDialog serves all three swatches, and each handler seeds it with its own colour
		/// before showing it.
		/// </summary>
		private System.Windows.Forms.ColorDialog colorDialog;
		private System.Windows.Forms.Button colorButton1;
		private System.Windows.Forms.Button colorButton2;
		private System.Windows.Forms.Button colorButton3;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox colorsGroupBox;
		private System.Windows.Forms.Label labelDiff;
		private System.Windows.Forms.Label labelEmpty;
		private System.Windows.Forms.Label labelNew;

		public ColorsOptions()
		{
			// Must come before InitStrings, which writes to the controls created here.
			InitializeComponent();

			InitStrings();
			Reset();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.colorDialog = new System.Windows.Forms.ColorDialog();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelDiff = new System.Windows.Forms.Label();
			this.labelEmpty = new System.Windows.Forms.Label();
			this.colorButton2 = new System.Windows.Forms.Button();
			this.colorButton3 = new System.Windows.Forms.Button();
			this.colorsGroupBox = new System.Windows.Forms.GroupBox();
			this.colorButton1 = new System.Windows.Forms.Button();
			this.labelNew = new System.Windows.Forms.Label();
			this.colorsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(8, 120);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(72, 24);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(120, 120);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(72, 24);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelDiff
			// 
			this.labelDiff.Location = new System.Drawing.Point(32, 48);
			this.labelDiff.Name = "labelDiff";
			this.labelDiff.Size = new System.Drawing.Size(80, 16);
			this.labelDiff.TabIndex = 6;
			this.labelDiff.Text = "Different files";
			// 
			// labelEmpty
			// 
			this.labelEmpty.Location = new System.Drawing.Point(32, 72);
			this.labelEmpty.Name = "labelEmpty";
			this.labelEmpty.Size = new System.Drawing.Size(80, 16);
			this.labelEmpty.TabIndex = 7;
			this.labelEmpty.Text = "Empty position";
			// 
			// colorButton2
			// 
			this.colorButton2.BackColor = System.Drawing.Color.Firebrick;
			this.colorButton2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton2.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.colorButton2.Location = new System.Drawing.Point(128, 48);
			this.colorButton2.Name = "colorButton2";
			this.colorButton2.Size = new System.Drawing.Size(16, 16);
			this.colorButton2.TabIndex = 9;
			this.colorButton2.Click += new System.EventHandler(this.colorButton2Click);
			// 
			// colorButton3
			// 
			this.colorButton3.BackColor = System.Drawing.Color.Firebrick;
			this.colorButton3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton3.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.colorButton3.Location = new System.Drawing.Point(128, 72);
			this.colorButton3.Name = "colorButton3";
			this.colorButton3.Size = new System.Drawing.Size(16, 16);
			this.colorButton3.TabIndex = 10;
			this.colorButton3.Click += new System.EventHandler(this.colorButton3Click);
			// 
			// colorsGroupBox
			// 
			this.colorsGroupBox.Controls.Add(this.colorButton1);
			this.colorsGroupBox.Controls.Add(this.labelNew);
			this.colorsGroupBox.Controls.Add(this.labelDiff);
			this.colorsGroupBox.Controls.Add(this.colorButton3);
			this.colorsGroupBox.Controls.Add(this.labelEmpty);
			this.colorsGroupBox.Controls.Add(this.colorButton2);
			this.colorsGroupBox.Location = new System.Drawing.Point(8, 8);
			this.colorsGroupBox.Name = "colorsGroupBox";
			this.colorsGroupBox.Size = new System.Drawing.Size(184, 104);
			this.colorsGroupBox.TabIndex = 11;
			this.colorsGroupBox.TabStop = false;
			this.colorsGroupBox.Text = "Tree view colors";
			// 
			// colorButton1
			// 
			this.colorButton1.BackColor = System.Drawing.Color.Firebrick;
			this.colorButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton1.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.colorButton1.Location = new System.Drawing.Point(128, 24);
			this.colorButton1.Name = "colorButton1";
			this.colorButton1.Size = new System.Drawing.Size(16, 16);
			this.colorButton1.TabIndex = 8;
			this.colorButton1.Click += new System.EventHandler(this.colorButton1Click);
			// 
			// labelNew
			// 
			this.labelNew.Location = new System.Drawing.Point(32, 24);
			this.labelNew.Name = "labelNew";
			this.labelNew.Size = new System.Drawing.Size(80, 16);
			this.labelNew.TabIndex = 5;
			this.labelNew.Text = "New folder/file";
			// 
			// ColorsOptions
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(202, 151);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.colorsGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColorsOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Colors";
			this.Activated += new System.EventHandler(this.formEnter);
			this.VisibleChanged += new System.EventHandler(this.formEnter);
			this.colorsGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void InitStrings()
		{
			// Every visible text, including the form caption, is looked up by key and replaces the
			// designer's English text.
			this.buttonOK.Text = ResourceManager.Instance.GetString("Comparer.Options.Button.OK");
			this.buttonCancel.Text = ResourceManager.Instance.GetString("Comparer.Options.Button.Cancel");
			this.labelDiff.Text = ResourceManager.Instance.GetString("Comparer.Options.DiffLabel");
			this.labelEmpty.Text = ResourceManager.Instance.GetString("Comparer.Options.EmptyLabel");
			this.labelNew.Text = ResourceManager.Instance.GetString("Comparer.Options.NewLabel");
			this.colorsGroupBox.Text = ResourceManager.Instance.GetString("Comparer.Options.Colors");
			this.Text = ResourceManager.Instance.GetString("Comparer.Options.Text");
		}

		#region Reset

		/// <summary>
		/// Restores the defaults in the fields only; the swatch buttons keep their old colour until
		/// the form is next activated or its visibility changes.
		/// </summary>
		public void Reset()
		{
			firstColor = Color.YellowGreen;
			secondColor = Color.LightBlue;
			thirdColor = Color.WhiteSmoke;
		}

		#endregion

		private void colorButton1Click(object sender, System.EventArgs e)
		{
			colorDialog.Color = firstColor;
			// Any result other than OK leaves both the field and the swatch unchanged.
			if (colorDialog.ShowDialog() == DialogResult.OK)
			{
				firstColor = colorDialog.Color;
				colorButton1.BackColor = firstColor;
			}
		}

		private void colorButton2Click(object sender, System.EventArgs e)
		{
			colorDialog.Color = secondColor;
			if (colorDialog.ShowDialog() == DialogResult.OK)
			{
				secondColor = colorDialog.Color;
				colorButton2.BackColor = secondColor;
			}
		}

		private void colorButton3Click(object sender, System.EventArgs e)
		{
			colorDialog.Color = thirdColor;
			if (colorDialog.ShowDialog() == DialogResult.OK)
			{
				thirdColor = colorDialog.Color;
				colorButton3.BackColor = thirdColor;
			}
		}

		/// <summary>
		/// Swatches are repainted from the fields on every showing (Mono may raise no activation) and
		/// activation, because the designer paints all three Firebrick.
		/// </summary>
		private void formEnter(object sender, System.EventArgs e)
		{
			colorButton1.BackColor = firstColor;
			colorButton2.BackColor = secondColor;
			colorButton3.BackColor = thirdColor;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}

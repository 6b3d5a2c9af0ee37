/*
 * A Windows Forms dialog that converts one case file to the current service's format through
 * Common.ConverterManager. Browse picks a file filter from the current service, accepts only
 * extensions found in the static dependences table, and records the matching source service on the
 * model. Convert checks the path, asks the converter manager how to classify the file, and then
 * either runs Convertation, renames an already-current file, or reports why nothing was done.
 * While Convertation runs, the form subscribes to the manager's events, and progress callbacks
 * update the bar through Invoke. The converting flag stops the form from closing until the
 * conversion finishes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Convertors;

namespace GALRALIX.Converter
{
	/// <summary>
	/// The main form of the application
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region Controls
		private System.Windows.Forms.ProgressBar ProgressBar;
		private System.Windows.Forms.Button buttonConvert;
		private System.Windows.Forms.PictureBox LogoPictureBox;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.TextBox PathTextBox;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label labelProgress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
		#endregion
        #region Class variables
        /// <summary>
        /// Set by Convertation to the path being converted; buttonConvert_Click declares a local
        /// with the same name that hides this field.
        /// </summary>
        string fileName = string.Empty;
        /// <summary>
        /// Captures GALRALIX.Common.Model.Database at the start of each conversion.
        /// </summary>
        private string oldBaseName = null;
        /// <summary>
        /// True from the start of Convertation until its finally block runs; OnClosing reads it to
        /// refuse closing.
        /// </summary>
        private bool converting = false;
        /// <summary>
        /// Maps a file's extension, in lower case, to the service the file is converted from.
        /// </summary>
        private static readonly Hashtable dependences = new Hashtable();
        #endregion

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Runs once per process to fill the table with three extensions, all lower case, so
        /// callers must lower-case an extension before looking it up.
        /// </summary>
        static MainForm()
        {
            dependences.Add(".pda", ServiceEnumDM.Pda);
            dependences.Add(".csz", ServiceEnumDM.Cell);
            dependences.Add(".cse", ServiceEnumDM.CellExport);
        }
		/// <summary>
		/// Default constructor of creating a form object
		/// </summary>
		public MainForm()
		{
			// Initializes the shared Common state with the current service before any control is
			// created.
			Common.Init(GALRALIX.Common.Service);

			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		#region Windows Form element members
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
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancels every close request made during a conversion, including the title-bar close
            // button, which DisableButtons cannot disable.
            if (converting)
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.buttonConvert = new System.Windows.Forms.Button();
			this.LogoPictureBox = new System.Windows.Forms.PictureBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.PathTextBox = new System.Windows.Forms.TextBox();
			this.buttonClose = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.labelProgress = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
			// 
			// ProgressBar
			// 
			this.ProgressBar.Location = new System.Drawing.Point(88, 104);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(288, 24);
			this.ProgressBar.Step = 1;
			this.ProgressBar.TabIndex = 3;
			// 
			// buttonConvert
			// 
			this.buttonConvert.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonConvert.Location = new System.Drawing.Point(296, 168);
			this.buttonConvert.Name = "buttonConvert";
			this.buttonConvert.Size = new System.Drawing.Size(80, 24);
			this.buttonConvert.TabIndex = 4;
			this.buttonConvert.Text = "C&onvert";
			this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
			// 
			// LogoPictureBox
			// 
			this.LogoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("LogoPictureBox.Image")));
			this.LogoPictureBox.Location = new System.Drawing.Point(16, 16);
			this.LogoPictureBox.Name = "LogoPictureBox";
			this.LogoPictureBox.Size = new System.Drawing.Size(50, 50);
			this.LogoPictureBox.TabIndex = 8;
			this.LogoPictureBox.TabStop = false;
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowse.Location = new System.Drawing.Point(392, 40);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(80, 23);
			this.buttonBrowse.TabIndex = 7;
			this.buttonBrowse.Text = "&Browse";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// PathTextBox
			// 
			this.PathTextBox.Location = new System.Drawing.Point(88, 40);
			this.PathTextBox.Name = "PathTextBox";
			this.PathTextBox.Size = new System.Drawing.Size(288, 20);
			this.PathTextBox.TabIndex = 6;
			this.PathTextBox.Text = "";
			// 
			// buttonClose
			// 
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(392, 168);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(80, 24);
			this.buttonClose.TabIndex = 9;
			this.buttonClose.Text = "&Close";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// labelProgress
			// 
			this.labelProgress.AutoSize = true;
			this.labelProgress.Location = new System.Drawing.Point(24, 72);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.Size = new System.Drawing.Size(0, 16);
			this.labelProgress.TabIndex = 10;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(88, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(216, 24);
			this.label1.TabIndex = 11;
			this.label1.Text = "Case to convert to the newest format:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(0, 152);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(480, 8);
			this.groupBox1.TabIndex = 12;
			this.groupBox1.TabStop = false;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(482, 199);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelProgress);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.LogoPictureBox);
			this.Controls.Add(this.buttonBrowse);
			this.Controls.Add(this.PathTextBox);
			this.Controls.Add(this.buttonConvert);
			this.Controls.Add(this.ProgressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Case Converter";
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

        #region service logic
        /// <summary>
        /// Moves the file to the same directory and base name but with the current service's
        /// extension, then returns the new path; for example, if ServiceToExt returned ".cse",
        /// "C:\cases\a.pda" would become "C:\cases\a.cse".
        /// </summary>
        string renameToCurrentService(string srcName)
        {
            // GetDirectoryName returns no trailing separator, so one is added before the name is
            // appended.
            string dir = System.IO.Path.GetDirectoryName(srcName) + "\\";
            string name = System.IO.Path.GetFileNameWithoutExtension(srcName);
            string ext = DatabaseModel.Model.ServiceToExt(DatabaseModel.Common.Service);
            string res = dir + name + ext;
            // Copying with overwrite replaces any existing target, and the source is deleted only
            // after the copy succeeds.
            System.IO.File.Copy(srcName, res, true);
            System.IO.File.Delete(srcName);
            return res;
        }
        #endregion

		#region Event Handlers
		private void buttonConvert_Click(object sender, System.EventArgs e) 
		{
			labelProgress.Text = "";

			string res = "";
			
			string fileName = PathTextBox.Text;

            // Clears the manager's result from any earlier attempt so a failed or refused attempt
            // does not report stale success.
            Common.ConverterManager.ConvertSuccess = false;
            Common.ConverterManager.FileName = null;

			if ( fileName.Length == 0 )
			{
				res = "Enter file name first.";
			}
			else if ( ! System.IO.File.Exists(fileName) )
			{
				res = "The source file does not exist.";
			}
			else
			{
				try 
				{
					// The manager sorts the file into one of three outcomes: obsolete and
					// convertible, already current, or anything else, which is treated as
					// unsupported.
					switch (Common.ConverterManager.IsObsolete(fileName))
					{
						case ConverterManager.DiskManagerAction.ObsoleteFound:
							{
								// The extension is checked again here because a path typed into
								// the text box never passes Browse's check.
								string ext = System.IO.Path.GetExtension(fileName).ToLower();
								if (dependences.Contains(ext))
								{
									DatabaseModel.Common.Model.ConvertFromService = (ServiceEnumDM)dependences[ext];
									res = Convertation(fileName);
								}
								else
								{
									res = "Incorrect extension";
								}
							}
							break;
						case ConverterManager.DiskManagerAction.ExistingFound:
							{
								// Only under ServicesBase is a current-format file renamed to the
								// service extension and marked successful; under other services it
								// is only reported.
								if (GALRALIX.DatabaseModel.Common.Service == DatabaseModel.ServiceEnumDM.ServicesBase)
								{
                                    DatabaseModel.Common.Model.ConvertFromService = ServiceEnumDM.Undefined;
                                    Common.ConverterManager.ConvertSuccess = true;
                                    Common.ConverterManager.FileName = renameToCurrentService(fileName);
									res = "Case file has been updated.";
								}
								else
								{
									res = "This file is already in the newest format. ";
								}
							}
							break;
						default:
							{
								res = "This file is not supported or corrupted.";
							}
							break;
					}
				}
				catch (Exception ex) 
				{
					// Exceptions from classification or renaming end up here. Convertation catches
					// its own exceptions and returns their messages instead.
					System.Diagnostics.Trace.WriteLine(ex.Message, "Exception >>> ");
					res = ex.Message;
				}
			}

			// Convert stays disabled after every attempt, even after Convertation's finally
			// re-enabled it, until Browse accepts another file.
			buttonConvert.Enabled = false;

			string msg = res;
			string title = GALRALIX.Common.ResourceManager.GetString("Application.Name.Full");
			MessageBox.Show(this, msg, title);

		}

		/// <summary>
		/// Subscribes just before Convert and unsubscribes in Convertation's finally block, so
		/// these handlers run only during a single conversion. Unsubscribing with new delegates
		/// works because delegates compare equal by target and method.
		/// </summary>
		private void HookToConverterManager()
		{
			// register for all converter's events
			Common.ConverterManager.Converting		+= new EventHandler(ConverterManager_Converting);
			Common.ConverterManager.Converted		+= new EventHandler(ConverterManager_Converted);
			Common.ConverterManager.ProgressInitialization	+= new ProgressInitialization(ConvertionManager_ProgressInitialization);
			Common.ConverterManager.ProgressChanged	+= new ProgressChangedEventHandler(ConvertionManager_ProgressChanged);
		}

		private void UnhookFromConverterManager()
		{
			// unregister for all converter's events
			Common.ConverterManager.Converting		-= new EventHandler(ConverterManager_Converting);
			Common.ConverterManager.Converted		-= new EventHandler(ConverterManager_Converted);
			Common.ConverterManager.ProgressInitialization	-= new ProgressInitialization(ConvertionManager_ProgressInitialization);
			Common.ConverterManager.ProgressChanged	-= new ProgressChangedEventHandler(ConvertionManager_ProgressChanged);
		}


		/// <summary>
		/// Конвертирует файл
		/// </summary>
		/// <param name="fileName">Имя файла для конвертации</param>
		/// <returns></returns>
		private string Convertation(string fileName)
		{
			// сохранение старой базы
			this.oldBaseName = GALRALIX.Common.Model.Database;

			// Hooking must come before Convert so the Converting and progress events reach this
			// form.
			HookToConverterManager();

			this.fileName = fileName;
			Common.ConverterManager.FileName = fileName;

			converting = true;
			DisableButtons();

			labelProgress.Text = "Saving old database in backup...";
			// Lets the label repaint before the blocking Convert call.
			System.Windows.Forms.Application.DoEvents();

			try 
			{
				Common.ConverterManager.Convert(fileName);

                Common.ConverterManager.ConvertSuccess = true;
			}
			catch (Exception ex) 
			{
				System.Diagnostics.Trace.WriteLine(" $Exception: Conversion is fault: " + ex.Message + Environment.NewLine + ex.StackTrace);

                // On failure, the exception message becomes the text shown in the message box.
                Common.ConverterManager.ConvertSuccess = false;

				// выходим с тем же сообщением что использует ConversionManager
				return ex.Message;
			}
			finally 
			{
				// Runs on both success and failure, so the controls return, the handlers detach
				// and closing is allowed again.
				EnableButtons();
				UnhookFromConverterManager();
				converting = false;
			}

			return "File has been converted successfully.";
		}



		private void ConverterManager_Converting(object sender, System.EventArgs e) 
		{
			System.Windows.Forms.Application.DoEvents();

			labelProgress.Text = "Convertation...";
			
			// The conversion step itself is started from inside the Converting event, after the
			// label has been updated.
			Common.ConverterManager.StartConvertation();
		}

		
		private void ConvertionManager_ProgressInitialization(int maximum) 
		{
			// Reuses the int-argument delegate type. Invoke runs the update on the form's thread
			// whichever thread raised the event.
			ProgressChangedInvokeDelegate a = new ProgressChangedInvokeDelegate(ProgressInitializationInvoke);
			this.Invoke(a, new object[] {maximum, });
		}
		private delegate void ProgressChangedInvokeDelegate(int step);

		private void ConvertionManager_ProgressChanged(int step) 
		{
			ProgressChangedInvokeDelegate a = new ProgressChangedInvokeDelegate(ProgressChangedInvoke);
			this.Invoke(a, new object[] {step, });
		}


		private void ProgressInitializationInvoke(int maximum)
		{
			System.Windows.Forms.Application.DoEvents();

			ProgressBar.Minimum = 0;
			// Later values set in ProgressChangedInvoke must fall within 0..maximum, or
			// ProgressBar.Value throws ArgumentOutOfRangeException.
			ProgressBar.Maximum = maximum;
		}


		private void ProgressChangedInvoke(int step) 
		{
			System.Windows.Forms.Application.DoEvents();
			ProgressBar.Value = step;
		}

		private void buttonClose_Click(object sender, System.EventArgs e) 
		{
			this.Close();
		}

		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			// CellExport, PdaExport and Cell share the .csz filter, and ServicesBase accepts all
			// three extensions. Any other service fails the assertion, and the dialog keeps
			// whatever filter it had.
			switch (GALRALIX.Common.Service)
			{
				case ServiceEnum.CellExport:
				case ServiceEnum.PdaExport:
				case ServiceEnum.Cell:
					{
						this.openFileDialog.Filter = "Cell Seizure files (*.csz)|*.csz";
						break;
					}
				case ServiceEnum.Pda:
					{
						this.openFileDialog.Filter = "PDA Seizure files (*.pda)|*.pda";
						break;
					}
				case ServiceEnum.ServicesBase:
					{
						this.openFileDialog.Filter = "Device Seizure files (*.csz;*.pda;*.cse)|*.csz;*.pda;*.cse";
						break;
					}
				default:
					System.Diagnostics.Trace.Assert(false); 
					break;
			}
			// Any extension that dependences does not map is refused and leaves the Convert button
			// as it was.
			DialogResult dr = this.openFileDialog.ShowDialog(this);
			if (dr == DialogResult.OK)
			{
				string ext = System.IO.Path.GetExtension(this.openFileDialog.FileName);
				// Lower-casing lets "CASE.PDA" match the ".pda" key.
				ext = ext.ToLower();
				if (dependences.Contains(ext))
				{
					// Records the source service and enables Convert; buttonConvert_Click sets the
					// same value again from the extension.
					DatabaseModel.Common.Model.ConvertFromService = (ServiceEnumDM)dependences[ext];
					this.buttonConvert.Enabled = true;
					PathTextBox.Text = this.openFileDialog.FileName;
				}
				else
				{
					MessageBox.Show(this, "Incorrect extension", GALRALIX.Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void ConverterManager_Converted(object sender, System.EventArgs e)
		{
			EnableButtons();
			labelProgress.Text = "";
			// Resets the bar to its minimum and clears the label once the manager reports
			// completion.
			ProgressBar.Value = ProgressBar.Minimum;
		}
		#endregion
		#region Utility Methods
		private void DisableButtons()
		{
			this.buttonBrowse.Enabled = false; 
			this.buttonClose.Enabled = false;
			this.buttonConvert.Enabled = false;
			// The path box is locked as well, so the path cannot change during a conversion.
			this.PathTextBox.Enabled = false;
		}

		
		private void EnableButtons()
		{
			this.buttonBrowse.Enabled = true; 
			this.buttonClose.Enabled = true;
			this.buttonConvert.Enabled = true;
			this.PathTextBox.Enabled = true;
		}
		#endregion
	}
}

/*
 * Carries out the file menu actions over the shared model: open, new, close, save, save as,
 * report, export, options, about and exit. Execute, Open, New and Close first ask through
 * ConditionalSave when the model is dirty, and stop if the user cancels. The open and save dialogs
 * are built on first use and reused, so a title or directory set on them stays until it is
 * changed. Model errors in open, new, save and save as are shown in message boxes.
 */
using System;
using System.IO;
using System.Diagnostics;

using GALRALIX.GUI.Common;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.Logic
{

	public class FileCommands : ICommand
	{
		#region Variables

		#region OpenFileDialog

		public IFileDialog OpenFileDialog
		{
			get
			{ 
				
				// The dialog is built once; FilterIndex 1 selects the first filter entry.
				if (this.openFileDialog == null)
				{
					this.openFileDialog = Manager.GUIFactory.CreateOpenFileDialog();
					this.openFileDialog.Title = Common.ResourceManager.GetString("Application.OpenSaveDialog.Open.Title");
					this.openFileDialog.Filter = Common.ResourceManager.GetString("PDAConstructor.FileFilter");
					this.openFileDialog.FilterIndex = 1;
					this.openFileDialog.RestoreDirectory = true;
					// The initial directory is set only when the dialog is created.
					this.openFileDialog.InitialDirectory = Common.Settings.BasesDirectory;
				}
				
				return this.openFileDialog;
			}
		}

		#endregion
		#region SaveFileDialog

		public IFileDialog SaveFileDialog
		{
			get
			{ 

				if (this.saveFileDialog == null)
				{
					this.saveFileDialog = Manager.GUIFactory.CreateSaveFileDialog();
					this.saveFileDialog.Filter = Common.ResourceManager.GetString("PDAConstructor.FileFilter");
					this.saveFileDialog = Manager.GUIFactory.CreateSaveFileDialog();
					// Reading OpenFileDialog here builds the open dialog too, if it does not exist
					// yet.
					this.saveFileDialog.Filter = this.OpenFileDialog.Filter;
				}
				
				return this.saveFileDialog;
			}
		}

		#endregion

		#region Member variables

		private IFileDialog openFileDialog = null;
		private IFileDialog saveFileDialog = null;

		private string openingName = string.Empty;

		#endregion
		
		#endregion
		public FileCommands()
		{
		}

		#region ICommand Members

		/// <summary>
		/// Command entry point: asks to save if dirty, then shows the open dialog unless the user
		/// cancelled.
		/// </summary>
		public void Execute()
		{
			bool cancel = false;

			if (Common.Model.IsDirty)
			{
				cancel = this.ConditionalSave();
			}

			if (!cancel)
			{
				this.OpenFileWithDialog();
			}
		}

		#endregion

		#region Members

		public void OpenFileWithDialog()
		{
			try
			{
				// OpenFile reports its own errors, so this catch covers failures from the dialog
				// itself.
				if (OpenFileDialog.ShowDialog() == DialogResult.OK)
				{
					OpenFile(OpenFileDialog.FileName); 
				}
			}
			catch (ApplicationException ex)
			{
				Manager.GUIFactory.MessageBox.Show(ex.Message + "\n" + ex.StackTrace, Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		public void OpenFile(string fileName)
		{
			try
			{
				// A file not in the current format is refused with a warning and never opened.
				// Both failure paths clear the dirty flag, so a later Close does not prompt to
				// save.
				if (Common.Model.IsCurrentFormat(fileName))
				{
					Common.Model.Open(fileName); 
					// Listeners are told only after the model has opened the file.
					Common.Manager.OnFileOpen(fileName);
				}
				else 
				{
					Manager.GUIFactory.MessageBox.Show(Common.ResourceManager.GetString("Application.FileNotSupported"), Common.ResourceManager.GetString("Application.DatabaseOpenError"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Common.Model.IsDirty = false;
				}
			}
			catch (Exception fileException) 
			{
				Manager.GUIFactory.MessageBox.Show(fileException.Message, Common.ResourceManager.GetString("Application.DatabaseOpenError"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				Common.Model.IsDirty = false;
			}
		}
		/// <summary>
		/// Returns true only for Cancel. Yes saves when a database name is set and shows, without
		/// rethrowing, any save error. No rolls the changes back.
		/// </summary>
		public bool ConditionalSave()
		{
			bool cancel = false;
			
			DialogResult result = Manager.GUIFactory.MessageBox.Show(Common.ResourceManager.GetString("MainForm.OnClosing.MessageBox.Text"), Common.ResourceManager.GetString("Application.Name.Full"),MessageBoxButtons.YesNoCancel);

			if (result == DialogResult.Cancel)
			{ 
				cancel = true;
			}
			else
			{ 
				cancel = false;

				if (result == DialogResult.Yes)
				{
					// With no database name, Yes returns without saving.
					if (Common.Model.Database != null && Common.Model.Database != String.Empty)
					{ 
						try
						{
							Common.Model.Save();
						} 
						catch (Exception exception) 
						{               
							Manager.GUIFactory.MessageBox.Show(Common.ResourceManager.GetString("MainForm.OnClosing.Exception.MessageBox.Text") + "\n\n" + exception.Message, Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK, MessageBoxIcon.Error);							
						}
					} 
				} 
				else 
				{ 
					Common.Model.Rollback();
				}
			}

			return cancel;
		}

		public void New()
		{
			bool cancel = false;

			if (Common.Model.IsDirty)
			{ 
				cancel = Common.MainLogic.FileCommands.ConditionalSave();
			}

			if (!cancel)
			{ 
				// Title and directory are set on each call because SaveAs shares this dialog
				// object.
				SaveFileDialog.Title = Common.ResourceManager.GetString("Application.OpenSaveDialog.New.Title");
				SaveFileDialog.InitialDirectory = Common.Settings.BasesDirectory;
				if (SaveFileDialog.ShowDialog() == DialogResult.OK)
				{
					try
					{ 
						// An exception from creating the database or from the case info form
						// clears the database name and is reported.
						Common.Model.New(SaveFileDialog.FileName);

						GALRALIX.WizardCaseInfo.CaseInfoForm frmCaseInfo = new GALRALIX.WizardCaseInfo.CaseInfoForm();
						frmCaseInfo.ShowDialog();
					}
					catch (Exception newEx)
					{
						Common.Model.Database = null;
						Manager.GUIFactory.MessageBox.Show(newEx.Message,
							Common.ResourceManager.GetString("Application.Name.Full") + ": " + Common.ResourceManager.GetString("Application.New.Failed"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		public void Close()
		{
			bool cancel = false;

			if (Common.Model.IsDirty)
			{ 
				cancel = Common.MainLogic.FileCommands.ConditionalSave();
			}

			if (!cancel)
			{ 
				this.FileClose();
			}
		}

		private void FileClose()
		{
			Common.Model.Close();
			Common.Manager.OnFileClose();
		}

		public void Open()
		{
			bool cancel = false;

			if (Common.Model.IsDirty)
			{ 
				cancel = Common.MainLogic.FileCommands.ConditionalSave();
			}

			if (!cancel)
			{ 
				Common.MainLogic.FileCommands.OpenFileWithDialog();
			}
		}

		public void Save()
		{
			try
			{
				Common.Model.Save();
			}
			catch (Exception saveEx)
			{
				Manager.GUIFactory.MessageBox.Show(saveEx.Message,
					Common.ResourceManager.GetString("Application.Name.Full") + ": " + Common.ResourceManager.GetString("Application.Save.Failed"),
					MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		public void SaveAs()
		{
			SaveFileDialog.Title = Common.ResourceManager.GetString("Application.OpenSaveDialog.SaveAs.Title");

			if (SaveFileDialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// The name compare ignores case, so picking the current file saves in place
					// instead of calling SaveAs.
					if (SaveFileDialog.FileName.ToLower() != Common.Model.Database.ToLower())
					{
						Common.Model.SaveAs(SaveFileDialog.FileName);
					}
					else
					{	
						Common.Model.Save();
					}
				}
				catch (Exception saveEx)
				{
					Manager.GUIFactory.MessageBox.Show(saveEx.Message,
						Common.ResourceManager.GetString("Application.Name.Full") + ": " + Common.ResourceManager.GetString("Application.Save.Failed"),
						MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
			}
		}

		public void Options()
		{
			IDialog form = Manager.GUIFactory.CreateOptionsForm();
			form.ShowDialog();
		}

		public void Report()
		{
			// A new wizard is made on each call and kept in Common.
			Common.WizardReportManager = new WizardReportManager();		
			Common.WizardReportManager.ShowDialog();
		}

		/// <summary>
		/// Writes the selected node's bytes to a uniquely named temp file and opens it with its
		/// associated program. If that fails, the shell's Open With dialog is shown instead, or
		/// xdg-open under Mono. Returns false when nothing can be started.
		/// </summary>
		public bool OpenSelectedNodeFile()
		{
			// With nothing selected, nothing is written and true is returned.
			if (Common.Manager.SelectedValue != null && Common.Manager.SelectedNode != null)
			{
				// The model builds a name that is unique in the temp directory, and the name is
				// joined to that directory path.
				string path = Path.GetTempPath() + Common.Model.CreateUniqueFileName(Common.Manager.SelectedNode,Path.GetTempPath());

				Process openFile = new Process();

				try
				{
					// The catch below covers a failed write as well as a failed start.
					FileStream fileStream = new FileStream(path,FileMode.Create,FileAccess.Write);
					byte[] buffer = Common.Manager.SelectedValue.ByteData;
					fileStream.Write(buffer,0,buffer.Length);
					fileStream.Close();
					openFile.StartInfo.FileName = path;
					openFile.StartInfo.Verb = "Open";
					openFile.Start();
				}
				catch
				{
					openFile.StartInfo.FileName = "RUNDLL32.EXE";
					openFile.StartInfo.Arguments = "shell32.dll,OpenAs_RunDLL " + path;
					openFile.StartInfo.Verb = "Open";
					try
					{
						openFile.Start();
					}
					catch (System.ComponentModel.Win32Exception)
					{
						// Mono's own shell execute never reaches xdg-open for a data file.
						try
						{
							// Quotes keep a path with spaces as one argument.
							Process.Start("xdg-open", "\"" + path + "\"");
						}
						catch (System.ComponentModel.Win32Exception)
						{
							// False only when xdg-open also cannot start; exceptions of other
							// types leave the method.
							return false;
						}
					}
				}
			}

			return true;
		}

		public void Export()
		{
			Common.WizardExportManager = new WizardExportManager();		
			Common.WizardExportManager.ShowDialog();
		}

		public void Exit()
		{
			Manager.GUIFactory.MainForm.Close();
		}

		public void About()
		{
			Logic.AboutForm aboutForm = new AboutForm();
			aboutForm.Show();
		}

		#endregion
	}
}

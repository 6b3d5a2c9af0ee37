/*
 * Connects the application's command events to their actions. The constructor subscribes one
 * private handler to each command event of the shared MainManager.Instance, and most handlers
 * forward to a static call on FileCommands, SearchManager, BookmarkManager or AcquisitionManager.
 * No state is kept, so creating an instance is what makes the commands work. Each extra instance
 * adds a second subscription, so that command would run once per instance.
 */
namespace GALRALIX.GUI.WXNET {
	public class CommandHandlers {
		/// <summary>
		/// Subscriptions are never removed in this class, so they last as long as
		/// MainManager.Instance keeps its event lists.
		/// </summary>
		public CommandHandlers() {
			MainManager.Instance.CreateCase += new MainManager.CommandHandler(Instance_CreateCase);
			MainManager.Instance.OpenCase += new MainManager.CommandHandler(Instance_OpenCase);
			MainManager.Instance.Search += new MainManager.CommandHandler(Instance_Search);
			MainManager.Instance.AddBookmark += new MainManager.CommandHandler(Instance_AddBookmark);
			MainManager.Instance.EditBookmark += new MainManager.CommandHandler(Instance_EditBookmark);
			MainManager.Instance.ShowBookmarks += new MainManager.CommandHandler(Instance_ShowBookmarks);
			MainManager.Instance.Acquire += new MainManager.CommandHandler(Instance_Acquire);
			MainManager.Instance.About += new MainManager.CommandHandler(Instance_About);
			MainManager.Instance.Help += new MainManager.CommandHandler(Instance_Help);
			MainManager.Instance.CloseCase += new MainManager.CommandHandler(Instance_CloseCase);
			MainManager.Instance.SaveCase += new MainManager.CommandHandler(Instance_SaveCase);
			MainManager.Instance.SaveCaseAs += new MainManager.CommandHandler(Instance_SaveCaseAs);
			MainManager.Instance.Options += new MainManager.CommandHandler(Instance_Options);
			MainManager.Instance.Copy += new MainManager.CommandHandler(Instance_Copy);
			MainManager.Instance.GenerateReport += new MainManager.CommandHandler(Instance_GenerateReport);
			MainManager.Instance.Quit += new MainManager.CommandHandler(Instance_Quit);
		}

		private void Instance_OpenCase() {
			GALRALIX.Common.MainLogic.FileCommands.Open();
		}

		private void Instance_Search() {
			GALRALIX.Common.SearchManager.ShowDialog();
		}

		/// <summary>
		/// Add and edit open the same bookmark dialog with the same call, so the two commands
		/// cannot be told apart from here.
		/// </summary>
		private void Instance_AddBookmark() {
			GALRALIX.Common.BookmarkManager.OnShowBookmarkDialog();
		}

		private void Instance_EditBookmark() {
			GALRALIX.Common.BookmarkManager.OnShowBookmarkDialog();
		}

		private void Instance_ShowBookmarks() {
		}

		private void Instance_Options() {
			GALRALIX.Common.MainLogic.FileCommands.Options();
		}

		private void Instance_Acquire() {
			// Starts the wizard in its plain acquisition mode by passing
			// AcquisitionTypes.Acquisition.
			GALRALIX.Common.AcquisitionManager.StartWizardAcquisition(GALRALIX.WizardAcquisition.AcquisitionTypes.Acquisition);
		}

		private void Instance_CreateCase() {
			GALRALIX.Common.MainLogic.FileCommands.New();
		}

		private void Instance_About() {
			GALRALIX.Common.MainLogic.FileCommands.About();
		}

		private void Instance_CloseCase() {
			GALRALIX.Common.MainLogic.FileCommands.Close();
		}

		private void Instance_SaveCase() {
			GALRALIX.Common.MainLogic.FileCommands.Save();
		}

		private void Instance_SaveCaseAs() {
			GALRALIX.Common.MainLogic.FileCommands.SaveAs();
		}

		private void Instance_Help() {
		}

		private void Instance_Copy() {
		}

		private void Instance_GenerateReport() {
			GALRALIX.Common.MainLogic.FileCommands.Report();
		}

		/// <summary>
		/// Quitting goes through FileCommands.Exit, the same place as the other case commands,
		/// rather than closing a window here.
		/// </summary>
		private void Instance_Quit() {
			GALRALIX.Common.MainLogic.FileCommands.Exit();
		}
		
	}
}

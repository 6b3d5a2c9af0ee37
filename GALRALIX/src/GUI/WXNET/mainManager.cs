/*
 * Relays application commands from whatever raises them to whatever handles them. Each command has
 * a private event, a public event whose add and remove forward to it, and a public On method that
 * raises it. Handlers are attached through the public events, and a later call to the matching On
 * method runs them with no arguments. Instance hands out a shared object, but the constructor is
 * public too, and each object keeps its own handler lists. Raisers and subscribers therefore reach
 * each other only when both use the same object.
 */
namespace GALRALIX.GUI.WXNET
{
	public class MainManager
	{
		/// <summary>
		/// Shared object behind Instance; it stays null until Instance is first read.
		/// </summary>
		private static MainManager _instance = null;

		public MainManager()
		{
		}

		public static MainManager Instance
		{
			get
			{
				if( _instance == null )
				{
					_instance = new MainManager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Handlers take no arguments and return nothing, so they get no data about the command
		/// that fired.
		/// </summary>
		public delegate void CommandHandler();

		/// <summary>
		/// Private backing events, one per command. Only this class can invoke them, and outside
		/// code reaches them only through the public events further down.
		/// </summary>
		private event CommandHandler CreateEvent;
		private event CommandHandler OpenEvent;
		private event CommandHandler SaveEvent;
		private event CommandHandler SaveAsEvent;
		private event CommandHandler CloseEvent;
		private event CommandHandler GenerateReportEvent;
		private event CommandHandler QuitEvent;

		private event CommandHandler SearchEvent;
		private event CommandHandler CopyEvent;
		private event CommandHandler AcquireEvent;
		private event CommandHandler AddBookmarkEvent;
		private event CommandHandler EditBookmarkEvent;
		private event CommandHandler ShowBookmarksEvent;
		private event CommandHandler OptionsEvent;

		private event CommandHandler HelpEvent;
		private event CommandHandler AboutEvent;

		/// <summary>
		/// With no subscribers the event field is null, and invoking it would throw
		/// NullReferenceException, so the check makes raising a command with no handlers do
		/// nothing. Handlers run in the order they were added. If one throws, the ones after it do
		/// not run, and the exception reaches the caller.
		/// </summary>
		public void OnCreateCase()
		{
			if( CreateEvent != null )
			{
				CreateEvent();
			}
		}

		public void OnOpenCase()
		{
			if( OpenEvent != null )
			{
				OpenEvent();
			}
		}

		public void OnSaveCase()
		{
			if( SaveEvent != null )
			{
				SaveEvent();
			}
		}

		public void OnSaveCaseAs()
		{
			if( SaveAsEvent != null )
			{
				SaveAsEvent();
			}
		}

		public void OnCloseCase()
		{
			if( CloseEvent != null )
			{
				CloseEvent();
			}
		}

		public void OnGenerateReport()
		{
			if( GenerateReportEvent != null )
			{
				GenerateReportEvent();
			}
		}

		/// <summary>
		/// Same pattern as the other On methods: with no Quit handler attached, this call has no
		/// effect.
		/// </summary>
		public void OnQuit()
		{
			if( QuitEvent != null )
			{
				QuitEvent();
			}
		}

		// Search
		public void OnSearch()
		{
			if( SearchEvent != null )
			{
				SearchEvent();
			}
		}

		public void OnCopy()
		{
			if( CopyEvent != null )
			{
				CopyEvent();
			}
		}

		public void OnAcquire()
		{
			if( AcquireEvent != null )
			{
				AcquireEvent();
			}
		}

		public void OnAddBookmark()
		{
			if( AddBookmarkEvent != null )
			{
				AddBookmarkEvent();
			}
		}

		public void OnEditBookmark()
		{
			if( EditBookmarkEvent != null )
			{
				EditBookmarkEvent();
			}
		}

		public void OnShowBookmarks()
		{
			if( ShowBookmarksEvent != null )
			{
				ShowBookmarksEvent();
			}
		}

		public void OnOptions()
		{
			if( OptionsEvent != null )
			{
				OptionsEvent();
			}
		}

		// Help
		public void OnHelp()
		{
			if( HelpEvent != null )
			{
				HelpEvent();
			}
		}

		public void OnAbout()
		{
			if( AboutEvent != null )
			{
				AboutEvent();
			}
		}


		/// <summary>
		/// The add and remove accessors forward to the private field. Removing a handler that was
		/// never added leaves the list unchanged, and removing one added twice drops only its last
		/// occurrence.
		/// </summary>
		public event CommandHandler CreateCase
		{
			add
			{
				CreateEvent += value;
			}
			remove
			{
				CreateEvent -= value;
			}
		}

		public event CommandHandler OpenCase
		{
			add
			{
				OpenEvent += value;
			}
			remove
			{
				OpenEvent -= value;
			}
		}

		public event CommandHandler SaveCase
		{
			add
			{
				SaveEvent += value;
			}
			remove
			{
				SaveEvent -= value;
			}
		}

		public event CommandHandler SaveCaseAs
		{
			add
			{
				SaveAsEvent += value;
			}
			remove
			{
				SaveAsEvent -= value;
			}
		}

		public event CommandHandler CloseCase
		{
			add
			{
				CloseEvent += value;
			}
			remove
			{
				CloseEvent -= value;
			}
		}

		public event CommandHandler GenerateReport
		{
			add
			{
				GenerateReportEvent += value;
			}
			remove
			{
				GenerateReportEvent -= value;
			}
		}

		public event CommandHandler Quit
		{
			add
			{
				QuitEvent += value;
			}
			remove
			{
				QuitEvent -= value;
			}
		}

		// Search
		public event CommandHandler Search
		{
			add
			{
				SearchEvent += value;
			}
			remove
			{
				SearchEvent -= value;
			}
		}

		public event CommandHandler Copy
		{
			add
			{
				CopyEvent += value;
			}
			remove
			{
				CopyEvent -= value;
			}
		}

		public event CommandHandler Acquire
		{
			add
			{
				AcquireEvent += value;
			}
			remove
			{
				AcquireEvent -= value;
			}
		}

		public event CommandHandler AddBookmark
		{
			add
			{
				AddBookmarkEvent += value;
			}
			remove
			{
				AddBookmarkEvent -= value;
			}
		}

		public event CommandHandler EditBookmark
		{
			add
			{
				EditBookmarkEvent += value;
			}
			remove
			{
				EditBookmarkEvent -= value;
			}
		}

		public event CommandHandler ShowBookmarks
		{
			add
			{
				ShowBookmarksEvent += value;
			}
			remove
			{
				ShowBookmarksEvent -= value;
			}
		}

		public event CommandHandler Options
		{
			add
			{
				OptionsEvent += value;
			}
			remove
			{
				OptionsEvent -= value;
			}
		}

		// Help
		public event CommandHandler Help
		{
			add
			{
				HelpEvent += value;
			}
			remove
			{
				HelpEvent -= value;
			}
		}

		/// <summary>
		/// Last command event; it follows the same forwarding pattern as CreateCase.
		/// </summary>
		public event CommandHandler About
		{
			add
			{
				AboutEvent += value;
			}
			remove
			{
				AboutEvent -= value;
			}
		}
	}
}

/*
 * Holds the import wizard's state and runs the import on a worker thread. Pages set Type and
 * Source, and every assignment raises TypeChanged or SourceChanged so the pages can refresh.
 * ShowDialog resets the state and shows a modal import form. Proceed then starts Import on a new
 * thread, which creates a builder for the chosen type and fills Common.Data.Root from the source.
 * The builder is given this manager, so it can use the public progress and mutex routines. Each
 * run ends by raising Imported or Failed.
 */
namespace GALRALIX
{
    using System;
    using System.Windows.Forms;
    using System.Threading;
    using GALRALIX.DatabaseModel.Database;
    using GALRALIX.WizardImport;


    public class WizardImportManager
    {
        #region                                     Fields
        #region                                     Controls
        private Form importForm_ = null;
        #endregion

        private ImportType type_ = ImportType.Undefined;
        private string source_ = String.Empty;

        /// <summary>
        /// Counts Progress reports in the current run and is reset to zero when each Import starts.
        /// </summary>
        private int progressValue_ = 0;
        private Mutex mutex_ = null;
        private Thread import_ = null;

        /// <summary>
        /// True from Proceed until the run ends through OnImported or an abort; exposed read-only
        /// as MessageLock.
        /// </summary>
        private bool messagelock_ = false;
        #endregion

        #region                                     Events
        public delegate void ProgressEventHandler(int value);
        public delegate void SetProgressEventHandler(string text, int maxValue);
        public delegate void ImportedEventHandler();
        public delegate void FailedEventHandler(bool result, string text);
        public delegate void AbortedEventHandler();
        public delegate void SourceChangedEventHandler(string target);
        public delegate void TypeChangedEventHandler(ImportType type);
        public delegate void SelExtChangedEventHandler(string ext);

        public event ProgressEventHandler Progressed;
        public event AbortedEventHandler Aborted;
        public event SetProgressEventHandler SetProgress;
        public event ImportedEventHandler Imported;
        public event FailedEventHandler Failed;
        public event SourceChangedEventHandler SourceChanged;
        public event TypeChangedEventHandler TypeChanged;
        public event SelExtChangedEventHandler SelectedExtChanged;
        #endregion

        #region                                     Initialization
        public WizardImportManager()
        {
            // The field initialisers already hold these values; Clean sets them again.
            Clean();
        }
        #endregion

        #region                                     Core-Routines
        public void ShowDialog(Form parentForm)
        {
            // Each dialog starts with no type, no source and no earlier run.
            Clean();
            importForm_ = Manager.GUIFactory.CreateImportForm();
            importForm_.ShowDialog(parentForm);
        }

        public void Proceed()
        {
            messagelock_ = true;
            // Events raised from Import, such as Imported and Failed, run their handlers on this
            // new thread and not on the UI thread.
            import_ = new System.Threading.Thread(new System.Threading.ThreadStart(Import));
            import_.Start();
            return;
        }

        public void Abort()
        {
            // Needs a prior Proceed, because import_ is null otherwise. The resulting
            // ThreadAbortException is caught in Import, which reports it through Failed.
            import_.Abort();
        }
        #endregion

        #region                                     Events-Routines
        public void SetPropertyProgress(string text, int value)
        {
            OnSetProgress(text, value);
        }

        public void Progress()
        {
            OnProgress();
        }
        #endregion

        #region                                     Mutex-Routines
        public void MutexWaitOne()
        {
            // mutex_ exists only once Import has started, and Clean sets it to null. Like any .NET
            // Mutex, it must be released by the thread that acquired it.
            mutex_.WaitOne();
        }

        public void MutexReleaseMutex()
        {
            mutex_.ReleaseMutex();
        }
        #endregion

        #region                                     Event-Routines
        protected virtual void OnAborted()
        {
            if (Aborted != null)
                Aborted();
        }

        protected void OnProgress()
        {
            // Pre-increments, so the first report after a reset is 1. With no subscribers the
            // counter does not advance.
            if (Progressed != null)
                Progressed(++progressValue_);
        }

        protected void OnSetProgress(string text, int maxValue)		
        {
            if (SetProgress != null)
                SetProgress(text, maxValue);
        }

        public void OnImported()
        {
            if (Imported != null)
                Imported();
            // The lock is cleared after notifying, so handlers still see MessageLock as true.
            messagelock_ = false;
        }

        public void OnFailed(bool result, string text)
        {
            if (Failed != null)
                Failed(result, text);
        }

		protected void OnSelectedExtChanged(string ext)
		{
			if (SelectedExtChanged != null)
				SelectedExtChanged(ext);
		}

        protected void OnSourceChanged(string source)
        {
            if (SourceChanged != null)
                SourceChanged(source);
        }

        protected void OnTypeChanged(ImportType type)
        {
            // The extension event is raised only when TypeChanged has a subscriber, and before
            // TypeChanged itself. Types other than BlackBerry raise no extension event.
            if (TypeChanged != null)
            {
                switch (type)
                {
                    case ImportType.BlackBerry:
                        OnSelectedExtChanged(GALRALIX.Import.BBImportBuilder.Ext);
                        break;
                }
                TypeChanged(type);
            }
        }
        #endregion

        /// <summary>
        /// This function puts the import type in a aprivate variable with 
        /// the same name and also fires a OnTypeChanged event.
        /// </summary>
        /// <param name="value">Its a value of the import type</param>
        public ImportType Type
        {
            get { return type_; }
            set
            {
                // Fires TypeChanged even when the value is unchanged.
                type_ = value; OnTypeChanged(type_);
            }
        }

        /// <summary>
        /// This function puts the import source in a aprivate variable with 
        /// the same name and also fires a OnSourceChanged event.
        /// </summary>
        /// <param name="value">Its a value of the import source</param>
		public string Source
		{
			get { return source_; }
            // Every assignment fires SourceChanged, even with the same value; SourcePage relies on
            // this to refresh itself.
            set { source_ = value; OnSourceChanged(source_); }
		}

        public bool MessageLock
        {
            get { return messagelock_; }
        }

        #region                                     Import-Routines

        private void Import()
        {
            // Each run gets a new mutex that no thread owns yet, created before the builder.
            mutex_ = new Mutex(false);

            progressValue_ = 0;
            try
            {
                GALRALIX.Import.IImportBuilder import = null;
                switch (type_)
                {
                    case ImportType.BlackBerry:
                        import = new GALRALIX.Import.BBImportBuilder(this);
                        break;

                    default:
                        // Any type other than BlackBerry, including Undefined, ends here. The
                        // catch below reports it through Failed with result false.
                        throw new Exception("Importing type not supported");
                }

                import.Build(Common.Data.Root, source_);
            }
            catch (ThreadAbortException)
            {
                // Cancels the automatic rethrow of the abort, so the thread can report the abort
                // and return normally.
                Thread.ResetAbort();
                OnFailed(true, "Importing has been aborted.");
                messagelock_ = false;
                return;
            }
            catch (Exception exc)
            {
                // Reports the exception message with result false; on this path MessageLock stays
                // true.
                OnFailed(false, exc.Message);
                return;
            }
            // Reached only when Build returns without throwing.
            OnImported();
		}
		#endregion
        
        /// <summary>
        /// This function do clean the ImportManager class. It updates 
        /// the private variable.
        /// </summary>
        private void Clean()
        {
            importForm_ = null;
            type_ = ImportType.Undefined;
            source_ = String.Empty;

            progressValue_ = 0;
            import_ = null;
            mutex_ = null;
            messagelock_ = false;            
        }
    }
}

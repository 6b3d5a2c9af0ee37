/*
 * Coordinates a file conversion and turns the converter's callbacks into progress and completion
 * events for the caller. The constructor subscribes three handlers to either the PDA converter or
 * the cell converter, chosen by Common.Service at that moment, and Dispose removes them by testing
 * the same value. A caller first calls ConvertFile, which stores the data and backup paths and
 * raises Converting, and then StartConvertation, which hands those stored paths to the converter
 * for the current service. The converter's entity count sets up a 0–100 progress scale, each next
 * entity advances it, and the finish callback raises Converted, while Cancel rolls back and raises
 * ConvertionInterrupted.
 */
using System;
using System.Diagnostics;

namespace GALRALIX.DatabaseModel.Convertors
{
    public class ConvertionManager : IDisposable
    {
        #region Minimums and maximums

        /// <summary>
        /// Progress is always reported on a scale of this size, whatever the entity count.
        /// </summary>
        private const int MAX_PROGRESS = 100;
        private const int MIN_PROGRESS_STEP = 1;

        #endregion

        #region Events

        public event EventHandler Converting;
        public event EventHandler Converted;
        public event ProgressChangedEventHandler ProgressChanged;
        public event ProgressInitialization ProgressInitialization;
        public event EventHandler ConvertionInterrupted;

        #endregion
        private PDAConvertor pdaConvertor = new PDAConvertor();
        private CellConvertor cellConvertor = new CellConvertor();
        
        private string dataFile = null;
        private string backupFile = null;
        /// <summary>
        /// step and delta are written by pdaConvertor_GetEntityCount and read by
        /// pdaConvertor_GetNextEntity, so the count callback must come before any entity callback;
        /// fileCounter counts the entities between reports when there are more than 100 of them.
        /// </summary>
        private int step = 0;
        private float delta = 0;
        private int fileCounter = 0;
        #region Constructors

        public ConvertionManager()
		{
			HookToPDALoader();
		}
        #endregion
        
        #region IDisposable

        public void Dispose()
        {
            UnHookToPDALoader();
		}
        #endregion

        #region Private region

        private void HookToPDALoader()
        {
            if (Common.Service == ServiceEnumDM.Pda)
            {
                pdaConvertor.FinishProcess += new PDAConvertor.SimpleDelegate(pdaConvertor_FinishProcess);
                pdaConvertor.GetEntityCount += new PDAConvertor.CountDelegate(pdaConvertor_GetEntityCount);
                pdaConvertor.GetNextEntity += new PDAConvertor.CountNameDelegate(pdaConvertor_GetNextEntity);

            }
            else if (Common.Service == ServiceEnumDM.Cell || Common.Service == ServiceEnumDM.Cell_View)
            {
                // The cell converter reuses the PDA handler methods, so progress and completion
                // events look the same for either service.
                cellConvertor.FinishProcess+=new CellConvertor.SimpleDelegate(pdaConvertor_FinishProcess);
                cellConvertor.GetEntityCount+=new CellConvertor.CountDelegate(pdaConvertor_GetEntityCount);
                cellConvertor.GetNextEntity+=new CellConvertor.CountNameDelegate(pdaConvertor_GetNextEntity);
            }
        }
        /// <summary>
        /// This must test the same service value as HookToPDALoader. If the service changes between
        /// construction and Dispose, the handlers stay attached.
        /// </summary>
        private void UnHookToPDALoader()
        {
            if (Common.Service == ServiceEnumDM.Pda)
            {
                // Removing a freshly created delegate works because delegates compare equal when
                // their target and method match.
                pdaConvertor.FinishProcess -= new PDAConvertor.SimpleDelegate(pdaConvertor_FinishProcess);
                pdaConvertor.GetEntityCount -= new PDAConvertor.CountDelegate(pdaConvertor_GetEntityCount);
                pdaConvertor.GetNextEntity -= new PDAConvertor.CountNameDelegate(pdaConvertor_GetNextEntity);

            }
            else if (Common.Service == ServiceEnumDM.Cell || Common.Service == ServiceEnumDM.Cell_View)
            {
                cellConvertor.FinishProcess-=new CellConvertor.SimpleDelegate(pdaConvertor_FinishProcess);
                cellConvertor.GetEntityCount-=new CellConvertor.CountDelegate(pdaConvertor_GetEntityCount);
                cellConvertor.GetNextEntity-=new CellConvertor.CountNameDelegate(pdaConvertor_GetNextEntity);
            }
         
        }
        #endregion
      
        #region Public methods
        public void ConvertFile(string dataFile, string backupFile)
        {
			Trace.Indent();
			Trace.WriteLine("ConvertFile: " + dataFile + " " + backupFile, ToString());
            this.dataFile = dataFile;
            this.backupFile = backupFile;

            // Nothing is converted here; the stored paths are used by the later StartConvertation
            // call.
            this.OnConverting();
            Trace.Unindent();
        }

        public void StartConvertation()
        {
            // Uses the paths saved by ConvertFile, which are null if it has not been called. Sim
            // and any other service value match no case, so nothing is converted.
            switch (Common.Service)
            {
                case ServiceEnumDM.Pda:
                    pdaConvertor.ConvertFile(dataFile, backupFile);
                    break;
                case ServiceEnumDM.Cell:
                case ServiceEnumDM.Cell_View:
                    cellConvertor.ConvertFile(dataFile, backupFile);
                    break;
            }

        }

        #endregion

        #region Protected methods

        private void OnConverting()
        {
            if (this.Converting != null)
                this.Converting(this, new EventArgs());
        }

        public void OnConverted()
        {
            if (this.Converted != null)
                this.Converted(this, new EventArgs());
        }

        public void OnProgressInitialization(int maximum)
        {
            if (this.ProgressInitialization != null)
                this.ProgressInitialization(maximum);
        }

        public void OnProgressChanged(int step)
        {
            if (ProgressChanged != null)
                this.ProgressChanged(step);
        }

        public void OnConvertionInterrupted()
        {
            if (this.ConvertionInterrupted != null)
                this.ConvertionInterrupted(this, new EventArgs());
        }
        #endregion
        /// <summary>
        /// Sim does not roll back the cell converter here, because HookToPDALoader does not subscribe
        /// it for Sim.
        /// </summary>
        public void Cancel()
        {
            switch (Common.Service)
            {
                case ServiceEnumDM.Pda:
                    if (pdaConvertor != null)
                    {
                        pdaConvertor.Rollback();
                        this.OnConvertionInterrupted();
                    }
                    break;
                case ServiceEnumDM.Cell:
                case ServiceEnumDM.Cell_View:
                case ServiceEnumDM.Sim:
                    if (cellConvertor != null)
                    {
                        if (Common.Service != ServiceEnumDM.Sim)
                            cellConvertor.Rollback();
                        this.OnConvertionInterrupted();
                    }
                    break;
            }
        }


        private void pdaConvertor_FinishProcess()
        {
            OnConverted();
        }
        private void pdaConvertor_GetEntityCount(int count)
        {
            // delta is the progress share per entity on the 100 scale. Example: 50 entities give
            // delta 2, so stepDelta and step are 2 and each entity adds 2. 400 entities give delta
            // 0.25, so stepDelta is (int)(1 / 0.25) = 4 entities per unit of progress.
            delta = (float)(MAX_PROGRESS) / count;
            int stepDelta = (int)(delta > MIN_PROGRESS_STEP ? delta : (float)(MIN_PROGRESS_STEP) / delta);
            // step never drops below 1: for 150 entities delta is about 0.67, and 1 / 0.67
            // truncates to 1.
            step = stepDelta > MIN_PROGRESS_STEP ? stepDelta : MIN_PROGRESS_STEP; 
            // The maximum sent is always MAX_PROGRESS, not the entity count.
            OnProgressInitialization(MAX_PROGRESS);
        }
        private void pdaConvertor_GetNextEntity(int number, string name)
        {
            // With 100 or fewer entities delta is at least 1 and each entity adds step; exactly
            // 100 gives delta 1, which takes the else branch and adds 1 per entity. With more
            // entities, fileCounter is incremented before the test and reset to 0, so one unit is
            // reported on every (step + 1)th entity, for example every 5th when step is 4.
            if (MIN_PROGRESS_STEP > delta)
            {
                if (++fileCounter > step)
                {
                    fileCounter = 0;
                    OnProgressChanged(MIN_PROGRESS_STEP); 
                }
            }
            else
            {
                OnProgressChanged(step); 
            }
        }
    }
}

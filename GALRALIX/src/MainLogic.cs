/*
 * Holds the main logic components: the constructor creates file commands, waiting form, loader,
 * start form and command line objects in that order. Only FileCommands is exposed.
 */
using System.Data.OleDb;
using System.Windows.Forms;

using GALRALIX.Device;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Convertors;
using GALRALIX;
using GALRALIX.GUI;

namespace GALRALIX
{
    /// <summary>
    /// Creates the main logic components of the application.
    /// </summary>
    public class MainLogic
    {
        private GALRALIX.Logic.FileCommands fileCommands = null;
        public GALRALIX.Logic.FileCommands FileCommands
        {
            get
            {
                return fileCommands;
            }
        }
        private GALRALIX.Logic.WaitingForm waitingForm = null;
        private GALRALIX.Logic.LoaderInit loaderInit = null;
        private GALRALIX.Logic.StartForm startForm = null;
        private GALRALIX.Logic.CommandLine commandLine = null;
        /// <summary>
        /// Common's static constructor creates this after configuration, options and resources
        /// exist.
        /// </summary>
        public MainLogic()
        {

            fileCommands = new GALRALIX.Logic.FileCommands();
            waitingForm = new GALRALIX.Logic.WaitingForm();
            loaderInit = new GALRALIX.Logic.LoaderInit();
            startForm = new GALRALIX.Logic.StartForm();
            commandLine = new GALRALIX.Logic.CommandLine();
        }

    }
}

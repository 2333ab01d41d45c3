/*
 * Holds a database connection plus the label and progress bar a calculation reports to, so all
 * three can be passed as one argument.
 */
using System.Windows.Forms;
using System.Data.OleDb;

namespace modele
{
    class BackgroundWorkerArgs
    {
        public OleDbConnection conn;
        public Label lblCalculation;
        public ProgressBar pbCalculation;

        /// <summary>
        /// Keeps the given references without null checks, so the caller and this object share the
        /// same connection and controls.
        /// </summary>
        public BackgroundWorkerArgs(OleDbConnection conn, Label lblCalculation, ProgressBar pbCalculation)
        {
            this.conn = conn;
            this.lblCalculation = lblCalculation;
            this.pbCalculation = pbCalculation;
        }
    }
}

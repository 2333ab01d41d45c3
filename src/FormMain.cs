/*
 * Opens a Jet database named on the command line or picked by the user, and runs the model's
 * numbered steps on a background worker while a label and two progress bars follow along. It then
 * fills the grid with stock per species and age class, with row and column totals, and shows two
 * area sums. Main parses the start-up argument into static fields that FormMain_Load reads. One
 * connection, opened by ConnectDataBase, is shared by the calculation and the result queries. A
 * calculation must not start before that connection is open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Text;


namespace modele
{
    /// <summary>
    /// Podsumowanie informacji o FormMain.
    /// </summary>
	public class FormMain : Form
	{
        /// <summary>
        /// Filled by Main before the form exists and read in FormMain_Load; an empty value means no
        /// path was given, and the user picks the file.
        /// </summary>
        static string dbPath = "";
        /// <summary>
        /// Sub-area number from the start-up argument; 0 means the whole district. It is public and
        /// static, so it can be read without a form instance.
        /// </summary>
        public static int nrObr = 0;
           
        /// <summary>
        /// The one connection used both by the worker thread (passed to each model step) and by the
        /// UI thread for the result queries.
        /// </summary>
        private OleDbConnection conn;
        /// <summary>
        /// Progress state for whole-step reports; SetCalculationProgres routes state 1 to the big
        /// bar and state 2 to the small bar.
        /// </summary>
        private int USER_STATE = 1;
            
        #region Designer

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupDataBase;
        private System.Windows.Forms.TextBox textDataBase;
        private System.Windows.Forms.Button cmdDataBase;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.GroupBox groupCalculation;
        private System.Windows.Forms.Button cmdCalculation;
        private System.Windows.Forms.Label lblDataBase;
        private System.Data.DataSet dataSetResult;
        private System.Windows.Forms.ProgressBar pbCalculationBigStep;
        private System.Windows.Forms.Label lblCalculation;
        private System.Windows.Forms.Button cmdClose;
        private System.Data.DataTable klasy_wieku;
        private System.Data.DataColumn dataColumn4;
        private System.Data.DataColumn dataColumn5;
        private System.Data.DataColumn dataColumn6;
        private System.Data.DataColumn dataColumn7;
        private System.Data.DataColumn dataColumn8;
        private System.Data.DataColumn dataColumn9;
        private System.Data.DataColumn dataColumn10;
        private System.Data.DataColumn dataColumn11;
        private System.Data.DataColumn dataColumn12;
        private System.Data.DataColumn dataColumn13;
        private System.Data.DataColumn dataColumn14;
        private System.Data.DataColumn dataColumn15;
        private System.Data.DataColumn dataColumn17;
        private System.Data.DataColumn dataColumn18;
        private System.Windows.Forms.ProgressBar pbCalculationSmallStep;
        private DataGridView dataGV;
        private DataGridViewTextBoxColumn GAT;
        private DataGridViewTextBoxColumn IA;
        private DataGridViewTextBoxColumn IB;
        private DataGridViewTextBoxColumn IIA;
        private DataGridViewTextBoxColumn IIB;
        private DataGridViewTextBoxColumn IIIA;
        private DataGridViewTextBoxColumn IIIB;
        private DataGridViewTextBoxColumn IVA;
        private DataGridViewTextBoxColumn IVB;
        private DataGridViewTextBoxColumn VA;
        private DataGridViewTextBoxColumn VB;
        private DataGridViewTextBoxColumn VI;
        private DataGridViewTextBoxColumn RAZEM;
        private Label lblEtat;
        private RadioButton rbObr;
        private RadioButton rbNadl;
        #endregion

        /// <summary>
        /// WinForms controls need a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)

        {
            if (args.Length > 0)
            {
                // parametry
                string param = args[0];
                // The argument has the form "path|number", e.g. "baza.mdb|3" gives dbPath
                // "baza.mdb" and nrObr 3; a lone path leaves nrObr at 0.
                string[] parts = param.Split('|');
                dbPath = parts[0];
                if (parts.Length > 1)
                {
                    // TryParse writes 0 on failure anyway; the explicit reset keeps a non-numeric
                    // part like "abc" meaning the whole district.
                    bool result = Int32.TryParse(parts[1], out nrObr);
                    if (result == false)
                    { nrObr = 0; }
                    
                }
            }

            
            Application.Run(new FormMain());
        }

        public FormMain()
		{
			//
			// Wymagane dla obsługi konstruktora formularza Windows
			//
			InitializeComponent();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void cmdDataBase_Click(object sender, System.EventArgs e)
        {
            // The dialog opens on the current path, and the text box keeps a path only if the
            // connection and the table check in ConnectDataBase both succeed.
            openFileDialog.Filter = "Pliki bazy danych MS Access (*.mdb)|*.mdb|Wszystkie pliki|*.*";
            openFileDialog.FileName = textDataBase.Text;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (ConnectDataBase(openFileDialog.FileName))
                {
                    textDataBase.Text = openFileDialog.FileName;
                }
                else
                {
                    textDataBase.Text = "";
                }
            }
        }

        private void cmdCalculation_Click(object sender, System.EventArgs e)
        {
            // Choosing the whole district overwrites the start-up sub-area number with 0, so later
            // runs in this process also cover the whole district.
            if (rbNadl.Checked)
            {
                nrObr = 0;
            }
            // A run needs the open connection and shares it with no other run and no other
            // database choice: "Uruchom" and "..." stay disabled until the worker has finished.
            if (conn == null || conn.State != ConnectionState.Open)
            {
                SetCalculationStatus("Błąd!");
                return;
            }
            cmdCalculation.Enabled = false;
            cmdDataBase.Enabled = false;
            BeginCalculation();
        }

        #region BackgroundWorker 
           
        /// <summary>
        /// Each run gets a new worker. Because it is started from the UI thread, its
        /// ProgressChanged and RunWorkerCompleted handlers run on that thread.
        /// </summary>
        private void BeginCalculation()
        {

            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            worker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            // Prepare arguments
            BackgroundWorkerArgs args = new BackgroundWorkerArgs(conn, lblCalculation, pbCalculationBigStep);

            // Start async worker
            worker.RunWorkerAsync(args);
        }

        private bool DoCalculation(BackgroundWorker worker, BackgroundWorkerArgs args)
        {
            
            // The step count and step names come from model_mts. The bar reaches 100 only after
            // the last step, e.g. with 4 steps step 3 reports (3/4)*100 = 75.
            int steps = model_mts.CalculateSteps();
            for (int step = 1; step <= steps; step++)
            {
                // This runs on the worker thread, so the label update goes through Invoke and the
                // worker waits until the UI thread has applied it.
                SetCalculationStatus("Krok " + step + "/" + steps + " - " + model_mts.StepName(step)); 
                // The worker is passed in, so the model code can report through the same
                // ProgressChanged handler; a report with state 2 would move the small bar.
                model_mts.Calculate(step, conn, worker);

                double d = (double)step / steps;
                worker.ReportProgress((int) (d * 100), USER_STATE);

                // Cancellation is checked only between steps, so a step that has started always
                // runs to its end.
                if (worker.CancellationPending)
                {
                    break;
                }
            }
            return true;
        }

        private delegate void SetProgressDelegate(int value, int state);
        
        /// <summary>
        /// On the UI thread it sets the bar chosen by state (1 big, 2 small). A value above the
        /// bar's Maximum is ignored, as is any other state.
        /// </summary>
        private void SetCalculationProgres(int value, int state)
        {
            if (this.InvokeRequired)
            {
                SetProgressDelegate d = new SetProgressDelegate(SetCalculationProgres);
                this.Invoke(d, new object[] { value, state });
            }
            else
            {
                if (state == 1) // Duzy krok
                {
                    if (value <= this.pbCalculationBigStep.Maximum)
                        this.pbCalculationBigStep.Value = value;
                }
                else if (state == 2) // Maly krok
                {
                    if (value <= this.pbCalculationSmallStep.Maximum)
                        this.pbCalculationSmallStep.Value = value;
                }
            }
        }

        private delegate void SetStatusDelegate(string value);

        /// <summary>
        /// Called from the worker thread, so it re-enters itself through Invoke to touch the label
        /// on the UI thread.
        /// </summary>
        private void SetCalculationStatus(string value)
        {
            if (this.InvokeRequired)
            {
                SetStatusDelegate d = new SetStatusDelegate(SetCalculationStatus);
                this.Invoke(d, new object[] { value });
            }
            else
            {
                    this.lblCalculation.Text = value;
            }
        }

        private delegate void ShowResultDelegate();

        private void ShowCalculationResult()
        {
            if (this.InvokeRequired)
            {
                ShowResultDelegate d = new ShowResultDelegate(ShowCalculationResult);
                this.Invoke(d);
            }
            else
            {
                this.dataGV.Visible = true;
                RefreshResultView();
            }
        }

        #endregion

        #region BackgroundWorker event handlers

        /// <summary>
        /// An exception thrown by DoCalculation leaves this handler and reaches RunWorkerCompleted
        /// as e.Error.
        /// </summary>
        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            DoCalculation(worker, (BackgroundWorkerArgs) e.Argument);

            // If it was cancelled during his execution
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }
        void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            /* ProgressChanged is called when ReportProgress is called
             * so e.ProgressPercentage corresponds to the percentage you submitted and
             * e.UserState to the UserState you submitted.
             */

            Console.WriteLine("Progress {1} changed to {0} %", e.ProgressPercentage, e.UserState.ToString());

            // Update UI
            if (e.UserState != null) SetCalculationProgres(e.ProgressPercentage, (int) e.UserState);
        }
        /// <summary>
        /// Exactly one of three outcomes is shown; the result grid is filled only after a run with
        /// no cancel and no error.
        /// </summary>
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            cmdCalculation.Enabled = true;
            // "..." stays locked when the path came with the start-up argument (FormMain_Load)
            cmdDataBase.Enabled = (dbPath == "");
            if (e.Cancelled)
            {
                // Worker was cancelled
                // Update UI
                SetCalculationStatus("Obliczenia przerwane");
            }
            else if (e.Error != null)
            {
                // Exception was thrown in the DoWork method
                // Update UI
                SetCalculationStatus("Błąd!");
            }
            else
            {
                // All OK
                SetCalculationStatus("Obliczenia zakończone");
                
                // Update UI
                dataGV.Visible = true;
                RefreshResultView();
            }
        }
        #endregion

        /// <summary>
        /// Fills the grid from the aggregated table: one row per species, one column per age class,
        /// a RAZEM column and a closing "Razem" row. It then puts two area sums in lblEtat.
        /// </summary>
        private void RefreshResultView()
        {

            string sql;
            // The rows come sorted by species, so all classes of one species are adjacent and one
            // pass can build each species row.
            sql = "SELECT gat, klw, SUM(zap) FROM m_tab_klw GROUP BY gat, klw ORDER BY gat, klw";
            OleDbCommand command = new OleDbCommand(sql, this.conn);
            OleDbDataReader reader = command.ExecuteReader();

            string lastGat = String.Empty;
            double sum = 0;
            int k = 0;
            dataGV.Rows.Clear();

            try
            {
                while (reader.Read())
                {
                    string gat = reader.GetString(0);
                    // Upper-casing turns a class code such as "Ia" into the grid column Name "IA".
                    // A code with no matching column makes the name lookup throw, and the empty
                    // catch drops that value.
                    string klw = reader.GetString(1).ToUpper();
                    double zap = reader.GetDouble(2);
                    // A new species starts a new grid row; k counts the species rows, so the
                    // current row index is k-1.
                    if (gat != lastGat)
                    {
                        dataGV.Rows.Add();
                        k = k + 1;
                        lastGat = gat;
                    }
                    dataGV.Rows[k-1].Cells["GAT"].Value = gat;
                    try
                    {
                        dataGV.Rows[k - 1].Cells[klw].Value = Math.Round(zap);
                    }
                    catch
                    {
                    }
                }

                for (int i = 0; i < dataGV.RowCount; i++)
                {
                    sum = 0;
                    // Columns 1 through ColumnCount-2 skip GAT (first) and RAZEM (last). With 13
                    // columns that is IA through VI, and empty cells count as 0.
                    for (int j = 1; j < dataGV.ColumnCount - 1; j++)
                    {
                        sum = sum + ((dataGV.Rows[i].Cells[j].Value != null) ? (double)dataGV.Rows[i].Cells[j].Value : 0);
                    }
                    dataGV.Rows[i].Cells["RAZEM"].Value = sum;
                }

                // The totals row goes at index k, just after the k species rows. Each column sums
                // rows 0 to RowCount-2, which leaves out this new row, and RAZEM is included, so
                // its cell is the grand total.
                dataGV.Rows.Add();
                dataGV.Rows[k].Cells["GAT"].Value = "Razem";
                for (int j = 1; j < dataGV.ColumnCount; j++)
                {
                    sum = 0;
                    for (int i = 0; i < dataGV.RowCount - 1; i++)
                    {
                        sum = sum + ((dataGV.Rows[i].Cells[j].Value != null) ? (double)dataGV.Rows[i].Cells[j].Value : 0);
                    }
                    dataGV.Rows[k].Cells[j].Value = sum;
                }


                reader.Close();

                command.CommandText = "SELECT SUM(pow) FROM m_tax WHERE r1>0";
                // SUM over no matching rows gives a database null, which counts as area 0.
                object s1 = command.ExecuteScalar();
                double e1 = (s1 != DBNull.Value) ? Math.Round((double)s1, 2) : 0;
                // The second sum counts only rows whose r2 lies in (0, 10].
                command.CommandText = "SELECT SUM(pow) FROM m_tax WHERE r2>0 AND r2<=10";
                object s2 = command.ExecuteScalar();
                double e2 = (s2 != DBNull.Value) ? Math.Round((double)s2, 2) : 0;
                this.lblEtat.Text = "Etat powierzchniowy: " + e1.ToString() + "  Drugi nawrót: " + e2.ToString();



            }
            catch (Exception e)
            {

                string error = e.Message; // Message from the exception
                Console.WriteLine("{0}", error);
                MessageBox.Show(error, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                reader.Close();
            }
        }

        private void PrepareResultView()
        {
            string sql;
            sql = "SELECT klw FROM m_tab_klw GROUP BY klw ORDER BY klw";
            OleDbCommand command = new OleDbCommand(sql, this.conn);
            OleDbDataReader reader = command.ExecuteReader();

            try
            {
                /* 
                 * Przygotuj kolumny dla dynamicznej tabeli 
                 */

                while (reader.Read())
                {
                }
            }
            catch
            {

            }
            finally
            {
                // always call Close when done reading.
                reader.Close();
            }
        }

        /// <summary>
        /// Reuses one connection object. It is closed before the connection string changes, because
        /// an open connection does not accept a new string.
        /// </summary>
        private bool ConnectDataBase(string dataBase)
        {
            // Create Objects and Connect to MS Access database using OleDbConnection
            if (conn == null) conn = new OleDbConnection();
            else if (conn.State == ConnectionState.Open) conn.Close();

            //Microsoft Jet 4.0 OLE DB Provider
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data source=" + dataBase; 

            try
            {
                conn.Open();
            }
            catch (OleDbException e)
            {
                MessageBox.Show("Błąd połączenia z bazą danych. " + e.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The file counts as a usable database only if the table f_arodes is present.
            if (!ExistsDataTable(conn, "f_arodes"))
            {
                MessageBox.Show("Niewłaściwa baza danych. Brak tabeli 'f_arodes'.", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // a rejected database is not kept open for the calculation
                conn.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// For OleDbSchemaGuid.Tables the four restrictions are catalog, schema, table name and
        /// table type; only the name is set. A failing schema query counts as "not found", and only
        /// a single matching row counts as found.
        /// </summary>
        private bool ExistsDataTable(OleDbConnection dbConnection, string tableName)
        {
            DataTable schemaTable;
            Object[] restrictions = new Object[4];
            restrictions[2] = tableName;
            try
            {
                schemaTable = dbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, restrictions);
            }
            catch
            {
                return false;
            }

            if (schemaTable.Rows.Count == 1)
            {
                return true;
            }
            return false;
        }

        private void cmdClose_Click(object sender, System.EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// A path from the start-up argument locks the database picker, so that file is the one
        /// used.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            if (dbPath != "")
            {
                textDataBase.Text = dbPath;
                ConnectDataBase(dbPath);

                textDataBase.Enabled = false;
                cmdDataBase.Enabled = false;
            }

            // The designer creates both radio buttons disabled with the whole-district option
            // checked. The sub-area choice is offered only when a sub-area number came with the
            // start-up argument.
            if (nrObr > 0)
            {
                rbNadl.Enabled = true;
                rbObr.Enabled = true;
            }
        }

        private void openFileDialog_FileOk(object sender, CancelEventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            dataGV.Visible = true;
            RefreshResultView();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The grid column Names GAT, IA to VI and RAZEM are the keys RefreshResultView looks up by
        /// name. RAZEM must stay last and GAT first, because the totals loops go by column
        /// position.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle styleIA = new DataGridViewCellStyle();
            DataGridViewCellStyle styleIB = new DataGridViewCellStyle();
            DataGridViewCellStyle styleIIA = new DataGridViewCellStyle();
            DataGridViewCellStyle styleIIB = new DataGridViewCellStyle();
            DataGridViewCellStyle styleIIIA = new DataGridViewCellStyle();
            DataGridViewCellStyle styleIIIB = new DataGridViewCellStyle();
            DataGridViewCellStyle styleIVA = new DataGridViewCellStyle();
            DataGridViewCellStyle styleIVB = new DataGridViewCellStyle();
            DataGridViewCellStyle styleVA = new DataGridViewCellStyle();
            DataGridViewCellStyle styleVB = new DataGridViewCellStyle();
            DataGridViewCellStyle styleVI = new DataGridViewCellStyle();
            DataGridViewCellStyle styleRAZEM = new DataGridViewCellStyle();
            this.groupDataBase = new System.Windows.Forms.GroupBox();
            this.rbObr = new System.Windows.Forms.RadioButton();
            this.rbNadl = new System.Windows.Forms.RadioButton();
            this.lblDataBase = new System.Windows.Forms.Label();
            this.textDataBase = new System.Windows.Forms.TextBox();
            this.cmdDataBase = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.groupCalculation = new System.Windows.Forms.GroupBox();
            this.pbCalculationSmallStep = new System.Windows.Forms.ProgressBar();
            this.lblCalculation = new System.Windows.Forms.Label();
            this.pbCalculationBigStep = new System.Windows.Forms.ProgressBar();
            this.cmdCalculation = new System.Windows.Forms.Button();
            this.dataSetResult = new System.Data.DataSet();
            this.klasy_wieku = new System.Data.DataTable();
            this.dataColumn4 = new System.Data.DataColumn();
            this.dataColumn5 = new System.Data.DataColumn();
            this.dataColumn6 = new System.Data.DataColumn();
            this.dataColumn7 = new System.Data.DataColumn();
            this.dataColumn8 = new System.Data.DataColumn();
            this.dataColumn9 = new System.Data.DataColumn();
            this.dataColumn10 = new System.Data.DataColumn();
            this.dataColumn11 = new System.Data.DataColumn();
            this.dataColumn12 = new System.Data.DataColumn();
            this.dataColumn13 = new System.Data.DataColumn();
            this.dataColumn14 = new System.Data.DataColumn();
            this.dataColumn15 = new System.Data.DataColumn();
            this.dataColumn17 = new System.Data.DataColumn();
            this.dataColumn18 = new System.Data.DataColumn();
            this.cmdClose = new System.Windows.Forms.Button();
            this.dataGV = new System.Windows.Forms.DataGridView();
            this.GAT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IIA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IIB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IIIA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IIIB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IVA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IVB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.VA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.VB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.VI = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RAZEM = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblEtat = new System.Windows.Forms.Label();
            this.groupDataBase.SuspendLayout();
            this.groupCalculation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetResult)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.klasy_wieku)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGV)).BeginInit();
            this.SuspendLayout();
            // 
            // groupDataBase
            // 
            this.groupDataBase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupDataBase.Controls.Add(this.rbObr);
            this.groupDataBase.Controls.Add(this.rbNadl);
            this.groupDataBase.Controls.Add(this.lblDataBase);
            this.groupDataBase.Controls.Add(this.textDataBase);
            this.groupDataBase.Controls.Add(this.cmdDataBase);
            this.groupDataBase.Location = new System.Drawing.Point(12, 12);
            this.groupDataBase.Name = "groupDataBase";
            this.groupDataBase.Size = new System.Drawing.Size(443, 100);
            this.groupDataBase.TabIndex = 16;
            this.groupDataBase.TabStop = false;
            this.groupDataBase.Text = "Baza Danych programu Taksator";
            // 
            // rbObr
            // 
            this.rbObr.AutoSize = true;
            this.rbObr.Enabled = false;
            this.rbObr.Location = new System.Drawing.Point(341, 63);
            this.rbObr.Name = "rbObr";
            this.rbObr.Size = new System.Drawing.Size(54, 17);
            this.rbObr.TabIndex = 7;
            this.rbObr.Text = "Obręb";
            this.rbObr.UseVisualStyleBackColor = true;
            // 
            // rbNadl
            // 
            this.rbNadl.AutoSize = true;
            this.rbNadl.Checked = true;
            this.rbNadl.Enabled = false;
            this.rbNadl.Location = new System.Drawing.Point(11, 63);
            this.rbNadl.Name = "rbNadl";
            this.rbNadl.Size = new System.Drawing.Size(89, 17);
            this.rbNadl.TabIndex = 6;
            this.rbNadl.TabStop = true;
            this.rbNadl.Text = "Nadleśnictwo";
            this.rbNadl.UseVisualStyleBackColor = true;
            // 
            // lblDataBase
            // 
            this.lblDataBase.AutoSize = true;
            this.lblDataBase.Location = new System.Drawing.Point(6, 19);
            this.lblDataBase.Name = "lblDataBase";
            this.lblDataBase.Size = new System.Drawing.Size(90, 13);
            this.lblDataBase.TabIndex = 5;
            this.lblDataBase.Text = "Plik Bazy Danych";
            // 
            // textDataBase
            // 
            this.textDataBase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textDataBase.Location = new System.Drawing.Point(9, 37);
            this.textDataBase.Name = "textDataBase";
            this.textDataBase.Size = new System.Drawing.Size(386, 20);
            this.textDataBase.TabIndex = 3;
            // 
            // cmdDataBase
            // 
            this.cmdDataBase.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdDataBase.Location = new System.Drawing.Point(401, 37);
            this.cmdDataBase.Name = "cmdDataBase";
            this.cmdDataBase.Size = new System.Drawing.Size(32, 20);
            this.cmdDataBase.TabIndex = 4;
            this.cmdDataBase.Text = "...";
            this.cmdDataBase.Click += new System.EventHandler(this.cmdDataBase_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialog_FileOk);
            // 
            // groupCalculation
            // 
            this.groupCalculation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupCalculation.Controls.Add(this.pbCalculationSmallStep);
            this.groupCalculation.Controls.Add(this.lblCalculation);
            this.groupCalculation.Controls.Add(this.pbCalculationBigStep);
            this.groupCalculation.Controls.Add(this.cmdCalculation);
            this.groupCalculation.Location = new System.Drawing.Point(12, 118);
            this.groupCalculation.Name = "groupCalculation";
            this.groupCalculation.Size = new System.Drawing.Size(442, 69);
            this.groupCalculation.TabIndex = 17;
            this.groupCalculation.TabStop = false;
            this.groupCalculation.Text = "Obliczenia";
            // 
            // pbCalculationSmallStep
            // 
            this.pbCalculationSmallStep.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pbCalculationSmallStep.Location = new System.Drawing.Point(9, 35);
            this.pbCalculationSmallStep.Name = "pbCalculationSmallStep";
            this.pbCalculationSmallStep.Size = new System.Drawing.Size(337, 10);
            this.pbCalculationSmallStep.Step = 1;
            this.pbCalculationSmallStep.TabIndex = 7;
            // 
            // lblCalculation
            // 
            this.lblCalculation.AutoSize = true;
            this.lblCalculation.Location = new System.Drawing.Point(6, 19);
            this.lblCalculation.Name = "lblCalculation";
            this.lblCalculation.Size = new System.Drawing.Size(49, 13);
            this.lblCalculation.TabIndex = 6;
            this.lblCalculation.Text = "Krok 0/0";
            // 
            // pbCalculationBigStep
            // 
            this.pbCalculationBigStep.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pbCalculationBigStep.Location = new System.Drawing.Point(9, 44);
            this.pbCalculationBigStep.Name = "pbCalculationBigStep";
            this.pbCalculationBigStep.Size = new System.Drawing.Size(337, 10);
            this.pbCalculationBigStep.Step = 1;
            this.pbCalculationBigStep.TabIndex = 1;
            // 
            // cmdCalculation
            // 
            this.cmdCalculation.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdCalculation.Location = new System.Drawing.Point(352, 19);
            this.cmdCalculation.Name = "cmdCalculation";
            this.cmdCalculation.Size = new System.Drawing.Size(80, 37);
            this.cmdCalculation.TabIndex = 0;
            this.cmdCalculation.Text = "Uruchom";
            this.cmdCalculation.UseVisualStyleBackColor = true;
            this.cmdCalculation.Click += new System.EventHandler(this.cmdCalculation_Click);
            // 
            // dataSetResult
            // 
            this.dataSetResult.DataSetName = "NewDataSet";
            this.dataSetResult.Tables.AddRange(new System.Data.DataTable[] {
                this.klasy_wieku});
            // 
            // klasy_wieku
            // 
            this.klasy_wieku.Columns.AddRange(new System.Data.DataColumn[] {
                this.dataColumn4,
                this.dataColumn5,
                this.dataColumn6,
                this.dataColumn7,
                this.dataColumn8,
                this.dataColumn9,
                this.dataColumn10,
                this.dataColumn11,
                this.dataColumn12,
                this.dataColumn13,
                this.dataColumn14,
                this.dataColumn15,
                this.dataColumn17,
                this.dataColumn18});
            this.klasy_wieku.TableName = "klasy_wieku";
            // 
            // dataColumn4 .. dataColumn18
            // 
            this.dataColumn4.ColumnName = "GAT";
            this.dataColumn5.ColumnName = "IA";
            this.dataColumn5.DataType = typeof(double);
            this.dataColumn6.ColumnName = "IB";
            this.dataColumn6.DataType = typeof(double);
            this.dataColumn7.ColumnName = "IIA";
            this.dataColumn7.DataType = typeof(double);
            this.dataColumn8.ColumnName = "IIB";
            this.dataColumn8.DataType = typeof(double);
            this.dataColumn9.ColumnName = "IIIA";
            this.dataColumn9.DataType = typeof(double);
            this.dataColumn10.ColumnName = "IIIB";
            this.dataColumn10.DataType = typeof(double);
            this.dataColumn11.ColumnName = "IVA";
            this.dataColumn11.DataType = typeof(double);
            this.dataColumn12.ColumnName = "IVB";
            this.dataColumn12.DataType = typeof(double);
            this.dataColumn13.ColumnName = "VA";
            this.dataColumn13.DataType = typeof(double);
            this.dataColumn14.ColumnName = "VB";
            this.dataColumn14.DataType = typeof(double);
            this.dataColumn15.ColumnName = "VI";
            this.dataColumn15.DataType = typeof(double);
            this.dataColumn17.ColumnName = "VIIA";
            this.dataColumn17.DataType = typeof(double);
            this.dataColumn18.ColumnName = "VIIB";
            this.dataColumn18.DataType = typeof(double);
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdClose.Location = new System.Drawing.Point(364, 410);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(91, 37);
            this.cmdClose.TabIndex = 19;
            this.cmdClose.Text = "Zamknij";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // dataGV
            // 
            this.dataGV.AllowUserToAddRows = false;
            this.dataGV.AllowUserToDeleteRows = false;
            this.dataGV.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dataGV.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGV.Columns.AddRange(new DataGridViewColumn[] {
                this.GAT,
                this.IA,
                this.IB,
                this.IIA,
                this.IIB,
                this.IIIA,
                this.IIIB,
                this.IVA,
                this.IVB,
                this.VA,
                this.VB,
                this.VI,
                this.RAZEM});
            this.dataGV.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGV.Location = new System.Drawing.Point(12, 193);
            this.dataGV.Name = "dataGV";
            this.dataGV.Size = new System.Drawing.Size(442, 211);
            this.dataGV.TabIndex = 20;
            this.dataGV.Visible = false;
            // 
            // GAT
            // 
            this.GAT.HeaderText = "Gat";
            this.GAT.Name = "GAT";
            this.GAT.Width = 49;
            // 
            // IA
            // 
            styleIA.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.IA.DefaultCellStyle = styleIA;
            this.IA.HeaderText = "Ia";
            this.IA.Name = "IA";
            this.IA.Width = 41;
            // 
            // IB
            // 
            styleIB.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.IB.DefaultCellStyle = styleIB;
            this.IB.HeaderText = "Ib";
            this.IB.Name = "IB";
            this.IB.Width = 41;
            // 
            // IIA
            // 
            styleIIA.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.IIA.DefaultCellStyle = styleIIA;
            this.IIA.HeaderText = "IIa";
            this.IIA.Name = "IIA";
            this.IIA.Width = 44;
            // 
            // IIB
            // 
            styleIIB.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.IIB.DefaultCellStyle = styleIIB;
            this.IIB.HeaderText = "IIb";
            this.IIB.Name = "IIB";
            this.IIB.Width = 44;
            // 
            // IIIA
            // 
            styleIIIA.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.IIIA.DefaultCellStyle = styleIIIA;
            this.IIIA.HeaderText = "IIIa";
            this.IIIA.Name = "IIIA";
            this.IIIA.Width = 47;
            // 
            // IIIB
            // 
            styleIIIB.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.IIIB.DefaultCellStyle = styleIIIB;
            this.IIIB.HeaderText = "IIIb";
            this.IIIB.Name = "IIIB";
            this.IIIB.Width = 47;
            // 
            // IVA
            // 
            styleIVA.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.IVA.DefaultCellStyle = styleIVA;
            this.IVA.HeaderText = "IVa";
            this.IVA.Name = "IVA";
            this.IVA.Width = 48;
            // 
            // IVB
            // 
            styleIVB.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.IVB.DefaultCellStyle = styleIVB;
            this.IVB.HeaderText = "IVb";
            this.IVB.Name = "IVB";
            this.IVB.Width = 48;
            // 
            // VA
            // 
            styleVA.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VA.DefaultCellStyle = styleVA;
            this.VA.HeaderText = "Va";
            this.VA.Name = "VA";
            this.VA.Width = 45;
            // 
            // VB
            // 
            styleVB.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VB.DefaultCellStyle = styleVB;
            this.VB.HeaderText = "Vb";
            this.VB.Name = "VB";
            this.VB.Width = 45;
            // 
            // VI
            // 
            styleVI.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VI.DefaultCellStyle = styleVI;
            this.VI.HeaderText = "VI";
            this.VI.Name = "VI";
            this.VI.Width = 42;
            // 
            // RAZEM
            // 
            styleRAZEM.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.RAZEM.DefaultCellStyle = styleRAZEM;
            this.RAZEM.HeaderText = "Razem";
            this.RAZEM.Name = "RAZEM";
            this.RAZEM.Width = 65;
            // 
            // lblEtat
            // 
            this.lblEtat.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblEtat.AutoSize = true;
            this.lblEtat.Location = new System.Drawing.Point(17, 426);
            this.lblEtat.Name = "lblEtat";
            this.lblEtat.Size = new System.Drawing.Size(0, 13);
            this.lblEtat.TabIndex = 21;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(468, 459);
            this.Controls.Add(this.lblEtat);
            this.Controls.Add(this.dataGV);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.groupCalculation);
            this.Controls.Add(this.groupDataBase);
            this.Name = "FormMain";
            this.Text = "Modele";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.groupDataBase.ResumeLayout(false);
            this.groupDataBase.PerformLayout();
            this.groupCalculation.ResumeLayout(false);
            this.groupCalculation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetResult)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.klasy_wieku)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGV)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}

/*
 * Runs a ten-step simulation over working tables reached through one OleDbConnection. Calculate
 * dispatches a step number to its routine, while StepName and CalculateSteps describe the steps
 * for a caller driving them from a BackgroundWorker. The steps compute columns of m_tax and
 * m_tax_drz from per-gat curves (GetAgeHeightRatio, Nma, Ndgg, Piersnice). Rozklad generates
 * m_pow_pr rows, polPow appends rows from f_sample_record, and korPow and sumPowPr then derive aa
 * and the m_sum_pow_pr* totals. etatPow and etatPowRok give qualifying m_tax rows a year window
 * r1..r2, and Obroty runs ten passes that mark rows with rs or ru, grow the rest and refresh the
 * totals. Results pass between steps only through the tables (plus FormMain.nrObr), so steps must
 * run in ascending order on one database.
 */
using System;
using System.Data.OleDb;
using System.ComponentModel;

namespace modele
{
    partial class model_mts
    {
        // bazowa wartość zagęszczenia
        static double zg_e = 0.7;

        /// <summary>
        /// Passed unchanged as the userState argument of every ReportProgress call in this class.
        /// </summary>
        static int USER_STATE = 2;

        /// <summary>
        /// Matches the cases 1..10 handled by Calculate and named by StepName. A caller looping
        /// from 1 to this value runs each step once, so all three must change together.
        /// </summary>
        public static int CalculateSteps()
        {
            return 10;
        }

        /// <summary>
        /// Runs one step. Steps hand results to each other only through table contents, so they
        /// must be called in order 1..10 on the same conn. Step 4 reads the a and bonw written by
        /// step 3, and step 5 reads the m_tax_drz values written by step 4. Step 6 must follow step
        /// 5, because Rozklad empties m_pow_pr. Any number outside 1..10 does nothing.
        /// </summary>
        public static void Calculate(int step, OleDbConnection conn, BackgroundWorker worker)
        {
            // Used only by step 8, to carry etatPow's area figure into etatPowRok.
            double A;

            switch (step)
            {
                // Tworzenie tymczasowych tabel
                case 1:
                    CreateTab(conn, worker);
                    break;
                // Wstępne obliczenia
                case 2:
                    DataPrep(conn, worker);
                    break;
                // Obliczanie elementów taksacyjnych wydzieleń
                case 3:
                    oblTax(conn, worker);
                    break;
                // Obliczanie elementów taksacyjnych drzew
                case 4:
                    oblTaxDrz(conn, worker);
                    break;
                // Generowanie powierzchni próbnych
                case 5:
                    // Deletes every m_pow_pr row before inserting, so running this step again also
                    // throws away rows that step 6 appended.
                    Rozklad(conn, worker);
                    break;
                // Dołączenie powierzchni próbnych z inwentaryzacji
                case 6:
                    polPow(conn, worker);
                    break;
                // Korekta wielkości powierzchni próbnych
                case 7:
                    // korPow must run first: it sets m_tax.aa, which sumPowPr divides by to get
                    // ld_1ha. OblZag with offset 0 then reads those totals to write the zag_g and
                    // nmax that steps 8 and 9 use.
                    korPow(conn, worker);
                    sumPowPr(conn);
                    OblZag(conn, 0);
                    break;
                case 8:
                    // Obliczanie etatu powierzchniowego
                    A = etatPow(conn, worker);
                    // etatPowRok first clears the r1 and r2 values that etatPow just wrote,
                    // keeping only the area A as its limit for each year.
                    etatPowRok(A, conn, worker);
                    break;
                // Obroty needs r1 and r2 from step 8 and the totals from step 7. Over ten passes
                // it rewrites d, h and v in m_pow_pr and sets ru and rs.
                case 9:
                    // Określanie posuszu i drzew do usunięcia, uwzględniając st. zagęszczenia
                    Obroty(conn, worker);
                    break;
                // TabKlw sums only rows that Obroty marked with ru or rs, so its output depends on
                // step 9 having run.
                case 10:
                    // Obliczenia do tabeli klas wieku
                    TabKlw(conn, worker);
                    break;
            }

        }

        /// <summary>
        /// Labels mirror the cases in Calculate. Any other number yields an empty string.
        /// </summary>
        public static string StepName(int step)
        {
            switch (step)
            {
                case 1:
                    return "Tworzenie tymczasowych tabel";
                case 2:
                    return "Wstępne obliczenia";
                case 3:
                    return "Obliczanie elementów taksacyjnych wydzieleń";
                case 4:
                    return "Obliczanie elementów taksacyjnych drzew";
                case 5:
                    return "Generowanie powierzchni próbnych";
                case 6:
                    return "Dołączenie powierzchni próbnych z inwentaryzacji";
                case 7:
                    return "Korekta wielkości powierzchni próbnych";
                case 8:
                    return "Obliczanie etatu powierzchniowego";
                case 9:
                    return "Określanie posuszu i drzew do usunięcia";
                case 10:
                    return "Obliczenia do tabeli klas wieku";
            }

            return string.Empty;
        }

        /// <summary>
        /// Drops and then recreates the ten working tables. Each loop reports progress on its own,
        /// as (i+1)/10, so the bar runs 10..100 twice.
        /// </summary>
        private static void CreateTab(OleDbConnection conn, BackgroundWorker worker)
        {

            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;

            // Each DROP runs inside an empty catch, so a table that does not exist yet is skipped
            // silently, and so is any other failure.
            string[] sqlquery = {   // Tworzenie tymczasowych tabel
                                    "DROP TABLE m_tax;",    //  zawierającej podstawowe dane taksacyjne na poziomie wydzieleń
                                    "DROP TABLE m_tax_drz;",    // zawierającej podstawowe dane taksacyjne dla gatunków w wydzieleniach
                                    "DROP TABLE m_pow_pr;", 
                                    "DROP TABLE m_sum_pow_pr;",
                                    "DROP TABLE m_sum_pow_pr_gat;",
                                    "DROP TABLE m_sum_pow_pr_w100;",
                                    "DROP TABLE m_lpow_klw_tax;",
                                    "DROP TABLE m_tab_klw;",
                                    "DROP TABLE m_zas_klw_inw;",
                                    "DROP TABLE m_zas_klw_tax;",
                                
                                };

            // The CREATE statements have no try/catch. A table that survived the DROP loop makes
            // ExecuteNonQuery throw, and the exception leaves CreateTab.
            string[] sqlcreate = {  // m_tax - dane do powierzchni
            "CREATE TABLE m_tax (\r\n" +
            "            arodes_int_num INTEGER NOT NULL,\r\n" +
            "            pow DOUBLE,\r\n" +
            "            klw VARCHAR(5),\r\n" +
            "            siedl VARCHAR(7),\r\n" +
            "            gos VARCHAR(5),\r\n" +
            "            wr INTEGER,\r\n" +
            "            rpow VARCHAR(10),\r\n" +
            "            bpion VARCHAR(10), \r\n" +
            "            gatp VARCHAR(9),\r\n" +
            "            wiekp INTEGER,\r\n" +
            "            hp DOUBLE,\r\n" +
            "            stad VARCHAR(1),\r\n" +
            "            bonw DOUBLE,\r\n" +
            "            a DOUBLE,\r\n" +
            "            aa DOUBLE,\r\n" +
            "            przedr VARCHAR(1),\r\n" +
            "            zag_g DOUBLE,\r\n" +
            "            nmax INTEGER,\r\n" +
            "            pil DOUBLE,\r\n" +
            "            r1 INTEGER,\r\n" +
            "            r2 INTEGER,\r\n" +
            "            nu INTEGER,\r\n" +
            "            nup INTEGER,\r\n" +
            "            nuo INTEGER,\r\n" +
            "            nw INTEGER,\r\n" +
            "            npan INTEGER,\r\n" +
            "            CONSTRAINT pk_m_tax PRIMARY KEY (arodes_int_num));",

            // m_tax_drz - dane dla poszczególnych gatunków w wydzieleniach
            "CREATE TABLE m_tax_drz (\r\n" +
            "            arodes_int_num INTEGER NOT NULL,\r\n" +
            "            nr_w INTEGER,\r\n" +
            "            nr_gat INTEGER NOT NULL,\r\n" +
            "            gat VARCHAR(9),\r\n" +
            "            wiek INTEGER,\r\n" +
            "            udz DOUBLE,\r\n" +
            "            dg DOUBLE,\r\n" +
            "            hg DOUBLE,\r\n" +
            "            dom DOUBLE,\r\n" +
            "            d100 DOUBLE,\r\n" +
            "            nlp INTEGER,\r\n" +
            "            nl INTEGER,\r\n" +
            "            np INTEGER,\r\n" +
            "            zw VARCHAR(4),\r\n" +
            "            zg VARCHAR(7),\r\n" +
            "            bon VARCHAR(5),\r\n" +
            "            zag DOUBLE,\r\n" +
            "            odl DOUBLE,\r\n" +
            "            odp DOUBLE,\r\n" +
            "            zd DOUBLE,\r\n" +
            "            bonw DOUBLE,\r\n" +
            "            CONSTRAINT pk_m_tax_drz PRIMARY KEY (arodes_int_num, nr_gat));",

            // m_pow_pr - powierzchnie próbne
            "CREATE TABLE m_pow_pr (\r\n" +
            "            arodes_int_num INTEGER NOT NULL,\r\n" +
            "            nr INTEGER NOT NULL,\r\n" +
            "            gat VARCHAR(9),\r\n" +
            "            wiek INTEGER,\r\n" +
            "            d_p DOUBLE,\r\n" +
            "            d DOUBLE,\r\n" +
            "            h_p DOUBLE,\r\n" +
            "            h DOUBLE,\r\n" +
            "            v DOUBLE,\r\n" +
            "            vt DOUBLE,\r\n" +
            "            c DOUBLE,\r\n" +
            "            cw DOUBLE,\r\n" +
            "            ru INTEGER,\r\n" +
            "            rs INTEGER,\r\n" +
            "            kr CHAR(1),\r\n" +
            "            w100 INTEGER,\r\n" +
            "            CONSTRAINT pk_m_pow_pr PRIMARY KEY (arodes_int_num, nr));",

            // m_sum_pow_pr_gat - sumy dotyczące gatunków i p.próbnych
            "CREATE TABLE m_sum_pow_pr_gat (\r\n" +
            "            arodes_int_num INTEGER NOT NULL,\r\n" +
            "            gat VARCHAR(9),\r\n" +
            "            wiek INTEGER,\r\n" +
            "            ld INTEGER,\r\n" +
            "            ld_1ha DOUBLE,\r\n" +
            "            s_d2 DOUBLE,\r\n" +
            "            s_d2h DOUBLE,\r\n" +
            "            s_d2h_2 DOUBLE,\r\n" +
            "            CONSTRAINT pk_m_sum_pow_pr_gat PRIMARY KEY (arodes_int_num, gat, wiek));",

            // m_sum_pow_pr_w100 - sumy dotyczące gatunków i p.próbnych - drzewa >100
            "CREATE TABLE m_sum_pow_pr_w100 (\r\n" +
            "            arodes_int_num INTEGER NOT NULL,\r\n" +
            "            gat VARCHAR(9),\r\n" +
            "            wiek INTEGER,\r\n" +
            "            ld INTEGER,\r\n" +
            "            s_d2 DOUBLE,\r\n" +
            "            s_d2h DOUBLE,\r\n" +
            "            CONSTRAINT pk_m_sum_pow_pr_gat PRIMARY KEY (arodes_int_num, gat, wiek));",

            // m_sum_pow_pr - sumy dotyczące p.próbnych
            "CREATE TABLE m_sum_pow_pr (\r\n" +
            "            arodes_int_num INTEGER NOT NULL,\r\n" +
            "            ld INTEGER,\r\n" +
            "            ld_1ha DOUBLE,\r\n" +
            "            s_d2 DOUBLE,\r\n" +
            "            s_d2h DOUBLE,\r\n" +
            "            s_d2h_2 DOUBLE,\r\n" +
            "            CONSTRAINT pk_m_sum_pow_pr PRIMARY KEY (arodes_int_num));",

            //  klasa wieku - liczba pow z inw i z tax
            "CREATE TABLE m_lpow_klw_tax (\r\n" +
            "            klw VARCHAR(5),\r\n" +
            "            l_pow INTEGER,\r\n" +
            "            CONSTRAINT pk_m_lpow_klw_tax PRIMARY KEY (klw));",

            "CREATE TABLE m_tab_klw (\r\n" +
            "            klw VARCHAR(5),\r\n" +
            "            gat VARCHAR(9),\r\n" +
            "            zap DOUBLE,\r\n" +
            "            CONSTRAINT pk_m_tab_klw PRIMARY KEY (klw, gat));",

            "CREATE TABLE m_zas_klw_inw (\r\n" +
            "            klw VARCHAR(5),\r\n" +
            "            zas DOUBLE,\r\n" +
            "            pow DOUBLE,\r\n" +
            "            zas1ha DOUBLE,\r\n" +
            "            CONSTRAINT pk_m_zas_klw_inw PRIMARY KEY (klw));",
            // dane z tax
            "CREATE TABLE m_zas_klw_tax (\r\n" +
            "            klw VARCHAR(5),\r\n" +
            "            zas DOUBLE,\r\n" +
            "            zas1ha DOUBLE,\r\n" +
            "            CONSTRAINT pk_m_zas_klw_inw PRIMARY KEY (klw));",                 
                                
                                };
            
            int count, i;
            double r;
            count = sqlquery.GetLength(0);

            for (i = 0; i < count; i++)
            {
                // The cast to double keeps the division fractional: with 10 statements the reports
                // are 10, 20, … 100.
                r = (double)(i + 1) / count;
                worker.ReportProgress((int)(r * 100), USER_STATE);

                cmd.CommandText = sqlquery[i];
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch { }
            }

            count = sqlcreate.GetLength(0);

            for (i = 0; i < count; i++)
            {
                r = (double)(i + 1) / count;
                worker.ReportProgress((int)(r * 100), USER_STATE);
                cmd.CommandText = sqlcreate[i];
                cmd.ExecuteNonQuery();

            }


        }

        /// <summary>
        /// Reads every m_tax row once and writes back bonw, a and klw, computed from gatp, wiekp,
        /// hp and bpion. NULL columns fall back to 0 or "", so a row without hp gets bonw 0
        /// whenever its curve value is non-zero.
        /// </summary>
        private static void oblTax(OleDbConnection conn, BackgroundWorker worker)
        {
            OleDbDataReader Dr = null;

            // obliczanie wartości bonitacji, wieku zwiazania dla wydzielenia i ustalenie klasy wieku
            OleDbCommand taxCmd = new OleDbCommand(
@"SELECT arodes_int_num, gatp, bpion, wiekp, hp 
                        FROM m_tax;", conn);

            // aktualizacja tabeli  z danymi taksacyjnymi wydzielenia
            OleDbCommand taxUpdateCmd = new OleDbCommand(
@"UPDATE m_tax SET 
                        bonw = @bonw, a = @a, klw = @klw
                        WHERE arodes_int_num = @ain;", conn);

            // zdefiniowanie parametrów do polecenia taxUpdateCmd
            OleDbParameter updateTax1Par = new OleDbParameter("@bonw", OleDbType.Double);
            OleDbParameter updateTax2Par = new OleDbParameter("@a", OleDbType.Double);
            OleDbParameter updateTax3Par = new OleDbParameter("@klw", OleDbType.Char);

            OleDbParameter updateTaxpar = new OleDbParameter("@ain", OleDbType.Integer);

            // OleDb binds these parameters by their position in the collection, not by name. The
            // Add order must therefore follow the order of the @ names in the UPDATE text: bonw,
            // a, klw, ain.
            taxUpdateCmd.Parameters.Add(updateTax1Par);
            taxUpdateCmd.Parameters.Add(updateTax2Par);
            taxUpdateCmd.Parameters.Add(updateTax3Par);
            taxUpdateCmd.Parameters.Add(updateTaxpar);

            string gatP, klw, BP;
            int w;
            double h, ar;
            int ain;
            double ProgressStep;

            // Obliczenie wielkości kroku dla aktualizowania paska postępu
            OleDbCommand countCmd = new OleDbCommand("SELECT COUNT(*) FROM m_tax;", conn);
            // The count only scales the progress bar. A report is made on every 100th row, so row
            // 300 of 1200 reports 25.
            int count = (int)countCmd.ExecuteScalar();
            int i = 0;

            Dr = taxCmd.ExecuteReader();
            
            while (Dr.Read())
            {
                 //Obsługa paska postępu
                i++;

                if (i % 100 == 0)
                {
                    ProgressStep = (double)i / count;
                    worker.ReportProgress((int)(ProgressStep * 100), USER_STATE);
                }

                // The (int) and (double) casts unbox, so the columns must have exactly the INTEGER
                // and DOUBLE types that CreateTab declares.
                ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                gatP = (Dr["gatp"] != DBNull.Value) ? (string)Dr["gatp"] : "";
                BP = (Dr["bpion"] != DBNull.Value) ? (string)Dr["bpion"] : "";
                w = (Dr["wiekp"] != DBNull.Value) ? (int)Dr["wiekp"] : 0;
                h = (Dr["hp"] != DBNull.Value) ? (double)Dr["hp"] : 0;

                // Obliczenie bonitacji 
                updateTaxpar.Value = ain;
                updateTax1Par.Value = Bonitacja(gatP, w, h);

                // Obliczenie wieku zwiazania - "a"
                ar = w / 2000.0;
                // a is wiekp/2000 clamped to 0.005..0.05. wiekp 60 gives 0.03; wiekp 5 gives
                // 0.0025, raised to 0.005; wiekp 120 gives 0.06, cut to 0.05.
                if (ar > 0.05)
                    ar = 0.05;
                if (ar < 0.005)
                    ar = 0.005;

                // bpion KO or KDO yields "KOKDO" whatever wiekp is. Otherwise wiekp selects a
                // ten-year band label.
                klw = getKlw(w, BP);
                updateTax2Par.Value = ar;
                updateTax3Par.Value = klw;

                taxUpdateCmd.ExecuteNonQuery();
            }
            Dr.Close();
        }

        /// <summary>
        /// Joins each m_tax_drz row to its m_tax row and writes nlp, the Piersnice results, zag and
        /// bonw back per (arodes_int_num, nr_gat). It relies on the a and bonw that oblTax has just
        /// written.
        /// </summary>
        private static void oblTaxDrz(OleDbConnection conn, BackgroundWorker worker)
        {
            OleDbDataReader Dr = null;

           // obliczanie podstawowych parametrów dla gatunków przy wydzieleniu
            OleDbCommand taxDrzCmd = new OleDbCommand(
@"SELECT m_tax.arodes_int_num, nr_gat, a, m_tax.bonw, udz, wiek, gat, zw, zg, hg
                    FROM m_tax INNER JOIN m_tax_drz ON m_tax.arodes_int_num = m_tax_drz.arodes_int_num;", conn);

            // aktualizacja danych taksacyjnych wydzielenia
            OleDbCommand taxDrzUpdateCmd = new OleDbCommand(
@"UPDATE m_tax_drz SET 
                        nlp = @nlp, d100 = @d100, dom = @dom, nl = @nl, np = @np, zag = @zag,
                        odl = @odl, odp = @odp, bonw = @bonw
                        WHERE arodes_int_num = @ain AND nr_gat=@ng;", conn);

            // zdefiniowanie wartości komponentów dla polecenia taxDrzUpdateCmd
            OleDbParameter updatenlppar = new OleDbParameter("@nlp", OleDbType.Integer);
            OleDbParameter updated100par = new OleDbParameter("@d100", OleDbType.Double);
            OleDbParameter updatedompar = new OleDbParameter("@dom", OleDbType.Double);
            OleDbParameter updatenlpar = new OleDbParameter("@nl", OleDbType.Integer);
            OleDbParameter updatenppar = new OleDbParameter("@np", OleDbType.Integer);
            OleDbParameter updatezagpar = new OleDbParameter("@zag", OleDbType.Double);
            OleDbParameter updateodlpar = new OleDbParameter("@odl", OleDbType.Double);
            OleDbParameter updateodppar = new OleDbParameter("@odp", OleDbType.Double);
            OleDbParameter updatebonw = new OleDbParameter("@bonw", OleDbType.Double);
            OleDbParameter updateDrzPar = new OleDbParameter("@ain", OleDbType.Integer);
            OleDbParameter updateDrzPar2 = new OleDbParameter("@ng", OleDbType.Integer);

            taxDrzUpdateCmd.Parameters.Add(updatenlppar);
            taxDrzUpdateCmd.Parameters.Add(updated100par);
            taxDrzUpdateCmd.Parameters.Add(updatedompar);
            taxDrzUpdateCmd.Parameters.Add(updatenlpar);
            taxDrzUpdateCmd.Parameters.Add(updatenppar);
            taxDrzUpdateCmd.Parameters.Add(updatezagpar);
            taxDrzUpdateCmd.Parameters.Add(updateodlpar);
            taxDrzUpdateCmd.Parameters.Add(updateodppar);
            taxDrzUpdateCmd.Parameters.Add(updatebonw);
            taxDrzUpdateCmd.Parameters.Add(updateDrzPar);
            taxDrzUpdateCmd.Parameters.Add(updateDrzPar2);

            double a, udz, bon, hg, nmax;
            int w, ain, ng;
            string zw, zg, gat;

            double zag, d100, dom, nlp, nl, np, Odl, Odp;

            double ProgressStep;

            OleDbCommand countCmd = new OleDbCommand(
@"SELECT COUNT(m_tax.arodes_int_num)
                    FROM m_tax INNER JOIN m_tax_drz ON m_tax.arodes_int_num = m_tax_drz.arodes_int_num;", conn);
            int count = (int)countCmd.ExecuteScalar();
            int i = 0;

            Dr = taxDrzCmd.ExecuteReader();
            
            while (Dr.Read())
            {
                //Obsługa paska postępu
                i++;

                if (i % 100 == 0)
                {
                    ProgressStep = (double)i / count;
                    worker.ReportProgress((int)(ProgressStep * 100), USER_STATE);
                }

                a = Dr["a"] != DBNull.Value ? (double)Dr["a"] : 0;
                udz = (Dr["udz"] != DBNull.Value) ? (double)Dr["udz"] : 0;
                bon = (Dr["bonw"] != DBNull.Value) ? (double)Dr["bonw"] : 0;

                w = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                zw = (Dr["zw"] != DBNull.Value) ? (string)Dr["zw"] : "";
                zg = (Dr["zg"] != DBNull.Value) ? (string)Dr["zg"] : "";

                ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                ng = (Dr["nr_gat"] != DBNull.Value) ? (int)Dr["nr_gat"] : 0;

                hg = (Dr["hg"] != DBNull.Value) ? (double)Dr["hg"] : 0;

                // zag comes from the zw/zg pair and nmax from the Nma curve at this row's wiek and
                // bonw. nlp = round(udz/10 * zag * nmax), so udz 6, zag 0.9 and nmax 1000 give
                // 540.
                zag = Zag(zw, zg);
                nmax = Nma(gat, w, bon);
                nlp = (int)Math.Round((udz / 10) * zag * nmax);

                // Piersnice receives nlp before it is scaled by a. d100, dom, Odl and Odp
                // therefore come from the full count; only the stored counts are scaled.
                Piersnice(gat, w, bon, zag, nlp, out d100, out dom, out nl, out np, out Odl, out Odp);

                // Scaling by a shrinks the counts to what Rozklad will generate: 540 with a 0.03
                // becomes 16. np is taken as nlp − nl, so the two parts always add up to nlp after
                // rounding.
                nlp = (int)Math.Round(nlp * a);
                nl = (int)Math.Round(nl * a);
                np = nlp - nl;

                // These values are already whole numbers; the Round and cast only convert them
                // from double for the INTEGER columns.
                updatenlppar.Value = (int)Math.Round(nlp);
                updated100par.Value = d100;
                updatedompar.Value = dom;
                updatenlpar.Value = (int)Math.Round(nl);
                updatenppar.Value = (int)Math.Round(np);
                updatezagpar.Value = zag;
                updateodlpar.Value = Odl;
                updateodppar.Value = Odp;
                updatebonw.Value = bon;

                updateDrzPar.Value = ain;
                updateDrzPar2.Value = ng;

                taxDrzUpdateCmd.ExecuteNonQuery();
            }
            Dr.Close();

        }


        /// <summary>
        /// Rebuilds the totals from scratch, first per (arodes_int_num, gat, wiek) and then per
        /// arodes_int_num. Only rows with d &gt; 0, h &gt; 0 and neither ru nor rs set are counted,
        /// so rows marked by DrzPos or DrzWyc drop out of every later total. A group with no such
        /// rows gets no total row at all, which leaves it out of the inner joins in OblZag, LdPos,
        /// LdWyc and Przyrost.
        /// </summary>
        private static void sumPowPr(OleDbConnection conn)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;

           // funkcja wpisuje do tabel m_sum_pow_pr_gat i m_sum_pow_pr - sumy dla gaunków i powierzchni
            string[] sqlseq = { "delete from m_sum_pow_pr_gat",
                                "INSERT INTO m_sum_pow_pr_gat\r\n" +
                                "                    (arodes_int_num, gat, wiek, ld, s_d2, s_d2h, s_d2h_2)\r\n" +
                                "                    SELECT arodes_int_num, gat, wiek, COUNT(*), SUM(d*d), SUM(d*d*h), SUM(d*d*h*d*d*h)\r\n" +
                                "                    FROM m_pow_pr\r\n" +
                                "                    WHERE d>0 AND h>0 AND ru IS NULL AND rs IS NULL\r\n" +
                                "                    GROUP BY arodes_int_num, gat, wiek;",
                                "UPDATE m_sum_pow_pr_gat INNER JOIN m_tax ON\r\n" +
                                "                    m_sum_pow_pr_gat.arodes_int_num = m_tax.arodes_int_num\r\n" +
                                "                    SET ld_1ha = ld / aa;",
                                "delete from m_sum_pow_pr",
                                "INSERT INTO m_sum_pow_pr\r\n" +
                                "                    (arodes_int_num, ld_1ha, ld, s_d2, s_d2h, s_d2h_2)\r\n" +
                                "                    SELECT arodes_int_num, SUM(ld_1ha), SUM(ld), SUM(s_d2), SUM(s_d2h), SUM(s_d2h_2)\r\n" +
                                "                    FROM m_sum_pow_pr_gat\r\n" +
                                "                    GROUP BY arodes_int_num;",};

            // Order matters: ld_1ha = ld/aa must be set on the per-group rows before they are
            // summed into m_sum_pow_pr. A failing statement throws and stops the rest.
            var count = sqlseq.Length;
            for (int i = 0; i < count; i++)
            {
                cmd.CommandText = sqlseq[i];
                cmd.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Simulates ten years, giving each przedr = 'T' m_tax row whose summed fill ratio exceeds
        /// a rising threshold the values pil, zag_g, r1 and r2. It returns an area figure computed
        /// from the resulting r2 values, which etatPowRok uses as its yearly limit.
        /// </summary>
        private static double etatPow(OleDbConnection conn, BackgroundWorker worker)
        {
            // funkcja wyznacza etat powierzchniowy
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;

            // Clearing r1 (and zag_g, pil, r2) makes every przedr = 'T' row eligible again,
            // because the SELECT below only takes rows with r1 = 0.
            string[] sqlseq = { "UPDATE m_tax\r\n" +
                                "                    SET zag_g = 0, pil=0, r1 = 0, r2 = 0;"};

            var count = sqlseq.Length;
            for (int i = 0; i < count; i++)
            {
                cmd.CommandText = sqlseq[i];
                cmd.ExecuteNonQuery();
            }

            // Totals must be current, since their ld_1ha drives the s1 sums below.
            sumPowPr(conn);

            OleDbDataReader Dr = null;

            // obliczanie pozycji wydzielenia na osi rębności (r1 - r2)
            OleDbCommand psCmd = new OleDbCommand(
@"SELECT m_tax.arodes_int_num, wiekp, gat, wiek, bonw, ld_1ha
                    FROM m_tax INNER JOIN m_sum_pow_pr_gat 
                    ON m_tax.arodes_int_num = m_sum_pow_pr_gat.arodes_int_num
                    WHERE r1 = 0 AND przedr = 'T' ORDER BY m_tax.arodes_int_num ", conn);

            // zapis r1, r2 do tabeli tax
            OleDbCommand psUpdateCmd = new OleDbCommand(
@"UPDATE m_tax SET 
                    zag_g = @zag_g, pil = @pil, r1 = @r1, r2 = @r2
                    WHERE arodes_int_num = @ain", conn);


            OleDbParameter updatezag_gpar = new OleDbParameter("@zag_g", OleDbType.Double);
            OleDbParameter updatepilpar = new OleDbParameter("@pil", OleDbType.Double);
            OleDbParameter updater1par = new OleDbParameter("@r1", OleDbType.Integer);
            OleDbParameter updater2par = new OleDbParameter("@r2", OleDbType.Integer);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);

            psUpdateCmd.Parameters.Add(updatezag_gpar);
            psUpdateCmd.Parameters.Add(updatepilpar);
            psUpdateCmd.Parameters.Add(updater1par);
            psUpdateCmd.Parameters.Add(updater2par);
            psUpdateCmd.Parameters.Add(updateainpar);

            int ain = 0;
            int w = 0, wg = 0;
            double ld_1ha = 0, zg = 0;
            double s1 = 0;
            int pvt = 0;
            int j = 0;

            string gat;
            double bonw;

            // Ten simulated years, j = 0..9. The reader is re-run each year and still filters on
            // r1 = 0, so a row given r1 in year j is left out of every later year. Rows arrive
            // ordered by arodes_int_num, so each one's gat rows come together.
            for (j = 0; j < 10; j++)
            {
                // Obsługa paska postępu
                double ProgressStep = (double)(j + 1) / 10;
                worker.ReportProgress((int)(ProgressStep * 100), USER_STATE);

                // wyznaczenie zag_g w bieżącym roku j
                Dr = psCmd.ExecuteReader();
                // każdy rok zaczyna się bez wydzielenia z poprzedniego przebiegu
                pvt = 0;

                while (Dr.Read())
                {

                    ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                    w = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                    gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                    ld_1ha = (Dr["ld_1ha"] != DBNull.Value) ? (double)Dr["ld_1ha"] : 0;
                    bonw = (Dr["bonw"] != DBNull.Value) ? (double)Dr["bonw"] : 0;

                    // A new arodes_int_num closes the previous group: its s1 is compared with zg_e
                    // + 0.001*(wg + j). With zg_e 0.7, wg 50 and j 0 the threshold is 0.75; s1 0.9
                    // gives zg = 0.15/0.75 = 0.2 > 0, so r1 = 1 and r2 = 1 + Ok(50) = 8. The pvt
                    // != 0 test stops the s1 left over from the previous year being written on the
                    // first row.
                    if (ain != pvt)
                    {
                        zg = (s1 - (zg_e + 0.001 * (wg + j))) / (zg_e + 0.001 * (wg + j));

                        if (zg > 0 && pvt != 0)
                        {
                            updatepilpar.Value = zg;
                            updatezag_gpar.Value = s1;
                            updater1par.Value = 1 + j;
                            updater2par.Value = 1 + j + Ok(wg + j);
                            updateainpar.Value = pvt;
                            psUpdateCmd.ExecuteNonQuery();
                        }
                        pvt = ain;
                        // wiek panujący nowego wydzielenia - dopiero po zapisie poprzedniego
                        wg = (Dr["wiekp"] != DBNull.Value) ? (int)Dr["wiekp"] : 0;
                        // s1 sums ld_1ha / Nma over the gat rows of one arodes_int_num. Each row's
                        // wiek is advanced by the year j, while wg uses the row's wiekp.
                        s1 = ld_1ha / Nma(gat, w + j, bonw);

                    }
                    else
                        s1 = s1 + ld_1ha / Nma(gat, w + j, bonw);
                }

                // Flushes the last group, which has no following row to close it.
                zg = (s1 - (zg_e + 0.001 * (wg + j))) / (zg_e + 0.001 * (wg + j));

                if (zg > 0)
                {
                    updateainpar.Value = pvt;
                    updatezag_gpar.Value = s1;
                    updatepilpar.Value = zg;
                    updater1par.Value = 1 + j;
                    updater2par.Value = 1 + j + Ok(wg + j);
                    psUpdateCmd.ExecuteNonQuery();
                }

                Dr.Close();
            }

            // SUM bez żadnego wydzielenia daje NULL - wtedy powierzchnia 0
            psCmd.CommandText = "SELECT SUM(pow) FROM m_tax WHERE r1>0 AND r2<=10";
            object sA3 = psCmd.ExecuteScalar();
            double A3 = (sA3 != DBNull.Value) ? (double)sA3 : 0;

            psCmd.CommandText = "SELECT SUM(pow) FROM m_tax WHERE r1>0 AND r2>10";
            object sA4 = psCmd.ExecuteScalar();
            double A4 = (sA4 != DBNull.Value) ? (double)sA4 : 0;

            // Area whose r2 falls within ten years counts twice and the rest once, averaged over
            // ten: A3 30 and A4 40 give (60 + 40)/10 = 10.
            return (A3 * 2 + A4) / 10;
        }

        /// <summary>
        /// Rebuilds m_tab_klw with one total per (gat, klw): the sum of v*pow/aa over rows marked
        /// with ru or rs. The aa &gt; 0 condition keeps the division defined, and HAVING drops
        /// totals that are not positive.
        /// </summary>
        private static void TabKlw(OleDbConnection conn, BackgroundWorker worker)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;

            // wyznacznie tabeli klas wieku
            string[] sqlseq = { "DELETE * from  m_tab_klw;",
                                "INSERT INTO m_tab_klw\r\n" +
                                "                    (gat, klw, zap)\r\n" +
                                "                    SELECT gat, klw, SUM(v*pow/aa)\r\n" +
                                "                    FROM m_tax INNER JOIN m_pow_pr ON m_tax.arodes_int_num = m_pow_pr.arodes_int_num\r\n" +
                                "                    WHERE aa>0 AND aa IS NOT NULL AND aa>0 AND (ru IS NOT NULL OR rs IS  NOT NULL)\r\n" +
                                "                    GROUP BY gat, klw\r\n" +
                                "                    HAVING SUM(v*pow/aa)>0;"
                              };

            var count = sqlseq.Length;
            for (int i = 0; i < count; i++)
            {
                cmd.CommandText = sqlseq[i];
                cmd.ExecuteNonQuery();
            }

        }


        /// <summary>
        /// Re-assigns r1 and r2 year by year. In each year j the m_tax rows with the largest pil
        /// are started until their summed pow exceeds pr, the figure from etatPow; year j = 9 takes
        /// every remaining row with pil &gt; 0. Before picking, each year recomputes pil and zag_g
        /// as etatPow does, for the rows still at r1 = 0.
        /// </summary>
        private static void etatPowRok(double pr, OleDbConnection conn, BackgroundWorker worker)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;

            // Clearing r1 makes every przedr = 'T' row eligible again and discards etatPow's trial
            // assignment.
            string psR = "UPDATE m_tax SET r1 = 0, r2 = 0;";
            cmd.CommandText = psR;
            cmd.ExecuteNonQuery();

            OleDbDataReader Dr = null;

            OleDbCommand psCmd = new OleDbCommand(
@"SELECT m_tax.arodes_int_num, wiekp, gat, wiek, bonw, ld_1ha
                    FROM m_tax INNER JOIN m_sum_pow_pr_gat 
                    ON m_tax.arodes_int_num = m_sum_pow_pr_gat.arodes_int_num
                    WHERE przedr = 'T' AND r1 = 0 ORDER BY m_tax.arodes_int_num;", conn);

            OleDbCommand psUpdateCmd = new OleDbCommand(
@"UPDATE m_tax SET 
                    zag_g = @zag_g, pil = @pil
                    WHERE arodes_int_num = @ain", conn);

            OleDbParameter updatezag_gpar = new OleDbParameter("@zag_g", OleDbType.Double);
            OleDbParameter updatepilpar = new OleDbParameter("@pil", OleDbType.Double);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);

            psUpdateCmd.Parameters.Add(updatezag_gpar);
            psUpdateCmd.Parameters.Add(updatepilpar);
            psUpdateCmd.Parameters.Add(updateainpar);

            OleDbCommand psSelORCmd = new OleDbCommand(
"SELECT arodes_int_num, wiekp, pil, pow, r1, r2\r\n" +
"                    FROM m_tax\r\n" +
"                    WHERE pil > 0 AND przedr = 'T' AND r1 = 0 ORDER BY pil DESC;", conn);

            OleDbCommand psUpdateORCmd = new OleDbCommand("UPDATE m_tax SET \r\n" +
"                    r1 = @r1, r2 = @r2\r\n" +
"                    WHERE arodes_int_num = @ain", conn);

            OleDbParameter updater1par = new OleDbParameter("@r1", OleDbType.Integer);
            OleDbParameter updater2par = new OleDbParameter("@r2", OleDbType.Integer);
            OleDbParameter updateORainpar = new OleDbParameter("@ain", OleDbType.Integer);

            psUpdateORCmd.Parameters.Add(updater1par);
            psUpdateORCmd.Parameters.Add(updater2par);
            psUpdateORCmd.Parameters.Add(updateORainpar);

            int ain = 0;
            int wa = 0;

            int ain1, w, r1, r2;
            double powa, zga, s1 = 0.0;

            double powT;
            double ProgressStep;

            for (int j = 0; j < 10; j++)
            {
                 // Obsługa paska postępu
                ProgressStep = (double)(j + 1) / 10;
                worker.ReportProgress((int)(ProgressStep * 100), USER_STATE);

                // Zerowanie zagęszczenia
                cmd.CommandText = "UPDATE m_tax SET pil = 0;";
                // pil is zeroed each year, so only rows whose excess is positive in this year are
                // picked up by the pil > 0 query below.
                cmd.ExecuteNonQuery();

                // wyznaczenie zag_g w bieżącym roku j
                Dr = psCmd.ExecuteReader();
                // każdy rok zaczyna się bez wydzielenia z poprzedniego przebiegu
                ain = 0;

                while (Dr.Read())
                {
                    ain1 = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                    w = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                    string gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                    double ld_1ha = (Dr["ld_1ha"] != DBNull.Value) ? (double)Dr["ld_1ha"] : 0;
                    double bonw = (Dr["bonw"] != DBNull.Value) ? (double)Dr["bonw"] : 0;

                    // Same group logic as etatPow: the finished group's s1 is tested against zg_e
                    // + 0.001*(wa + j). Only pil and zag_g are written here; r1 and r2 come later
                    // from the ranking by pil.
                    if (ain1 != ain)
                    {
                        zga = (s1 - ((zg_e) + 0.001 * (wa + j))) / ((zg_e) + 0.001 * (wa + j));

                        if (zga > 0 && ain != 0)
                        {
                            updatepilpar.Value = zga;
                            updatezag_gpar.Value = s1;
                            updateainpar.Value = ain;
                            psUpdateCmd.ExecuteNonQuery();
                        }

                        ain = ain1;
                        // wiek panujący nowego wydzielenia - dopiero po zapisie poprzedniego
                        wa = (Dr["wiekp"] != DBNull.Value) ? (int)Dr["wiekp"] : 0;

                        s1 = ld_1ha / Nma(gat, w + j, bonw);

                    }
                    else

                        s1 = s1 + ld_1ha / Nma(gat, w + j, bonw);

                }

                // Flushes the last group read, which no later row closes.
                zga = (s1 - ((zg_e) + 0.001 * (wa + j))) / ((zg_e) + 0.001 * (wa + j));

                if (zga > 0)
                {
                    updateainpar.Value = ain;
                    updatezag_gpar.Value = s1;
                    updatepilpar.Value = zga;
                    psUpdateCmd.ExecuteNonQuery();
                }
                
                Dr.Close();

                // wyznaczenie pozycji na osi rębności 
                Dr = psSelORCmd.ExecuteReader();

                // powT adds up the pow of rows started this year and is compared with pr after
                // each row. With pr 10 and pow 4, 5, 3 in pil order, the third row lifts powT to
                // 12 and is still assigned before the break.
                powT = 0;

                while (Dr.Read())
                {
                    ain1 = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                    powa = (Dr["pow"] != DBNull.Value) ? (double)Dr["pow"] : 0;
                    wa = (Dr["wiekp"] != DBNull.Value) ? (int)Dr["wiekp"] : 0;
                    r1 = (Dr["r1"] != DBNull.Value) ? (int)Dr["r1"] : 0;
                    r2 = (Dr["r2"] != DBNull.Value) ? (int)Dr["r2"] : 0;

                    // r2 = 1 + j + Ok(wiekp + j). For example, j 2 and wiekp 58 give 3 + Ok(60) =
                    // 3 + 8 = 11.
                    if (r1 == 0)
                    {
                        updater1par.Value = 1 + j;
                        updater2par.Value = 1 + j + Ok(wa + j);
                        updateORainpar.Value = ain1;
                        psUpdateORCmd.ExecuteNonQuery();
                        powT = powT + powa;
                    }
                    else if (r2 == 1 + j)
                    {
                        powT = powT + powa;
                    }

                    // The j < 9 test lets the last year assign every row still left.
                    if (powT > pr && j < 9) break;
                }

                Dr.Close();
            }

        }


        /// <summary>
        /// For every m_tax row whose r1 or r2 equals the year r, computes npan, nup, nuo and their
        /// sum nu, which DrzWyc and PanOpan use to mark rows. The inputs are the Ndgg curves, the
        /// zag_g and nmax written by OblZag, and the totals from sumPowPr.
        /// </summary>
        private static void LdWyc(OleDbConnection conn, int r)
        {
            OleDbDataReader Dr = null;

             // wyznaczanie liczby drzew do usunięcia w danym roku
            OleDbCommand selLdCmd = new OleDbCommand("SELECT m_tax.arodes_int_num, wiekp, bonw, r1, r2, m_tax.zag_g, nmax, gat, wiek, aa, m_sum_pow_pr_gat.ld_1ha AS ldg_1ha, m_sum_pow_pr.ld_1ha, m_sum_pow_pr.ld FROM (m_tax INNER JOIN m_sum_pow_pr ON m_tax.arodes_int_num = m_sum_pow_pr.arodes_int_num) INNER JOIN m_sum_pow_pr_gat ON m_tax.arodes_int_num = m_sum_pow_pr_gat.arodes_int_num WHERE r1 = " + r.ToString() + " OR r2 = " + r.ToString() + " ORDER BY m_tax.arodes_int_num;", conn);

            // aktualizacja liczby drzew do usunięcia w wydzieleniu
            OleDbCommand ldUpdCmd = new OleDbCommand(
@"UPDATE m_tax SET 
                    nu = @nu, nup = @nup, nuo = @nuo, npan = @npan
                    WHERE arodes_int_num = @ain", conn);

            OleDbParameter updatenupar = new OleDbParameter("@nu", OleDbType.Integer);
            OleDbParameter updatenuppar = new OleDbParameter("@nup", OleDbType.Integer);
            OleDbParameter updatenuopar = new OleDbParameter("@nuo", OleDbType.Integer);
            OleDbParameter updatenpanpar = new OleDbParameter("@npan", OleDbType.Integer);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);

            ldUpdCmd.Parameters.Add(updatenupar);
            ldUpdCmd.Parameters.Add(updatenuppar);
            ldUpdCmd.Parameters.Add(updatenuopar);
            ldUpdCmd.Parameters.Add(updatenpanpar);
            ldUpdCmd.Parameters.Add(updateainpar);


            int ain = 0, wpr = 0, r1 = 0, r2 = 0, nmax = 0, ld = 0;
            double aa, zg, ptl, ldg, pdg, brp, pdp, pop, res;
            double sumptl = 0, sumpdg = 0;
            double zgt = 0, aat = 0;
            int nmaxt = 0;
            int ldt = 0;
            int npan, nup, nuo;

            Dr = selLdCmd.ExecuteReader();

            while (Dr.Read())
            {
                int ain1 = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                int w = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                int wg = (Dr["wiekp"] != DBNull.Value) ? (int)Dr["wiekp"] : 0;
                string gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                double ld_1ha = (Dr["ld_1ha"] != DBNull.Value) ? (double)Dr["ld_1ha"] : 0;
                ld = (Dr["ld"] != DBNull.Value) ? (int)Dr["ld"] : 0;
                double ldg_1ha = (Dr["ldg_1ha"] != DBNull.Value) ? (double)Dr["ldg_1ha"] : 0;
                double bonw = (Dr["bonw"] != DBNull.Value) ? (double)Dr["bonw"] : 0;
                r1 = (Dr["r1"] != DBNull.Value) ? (int)Dr["r1"] : 0;
                r2 = (Dr["r2"] != DBNull.Value) ? (int)Dr["r2"] : 0;

                aa = (Dr["aa"] != DBNull.Value) ? (double)Dr["aa"] : 0;
                zg = (Dr["zag_g"] != DBNull.Value) ? (double)Dr["zag_g"] : 0;
                nmax = (Dr["nmax"] != DBNull.Value) ? (int)Dr["nmax"] : 0;

                // ldg is this gat row's share of the per-hectare total. ptl is the drop of the
                // Ndgg curve from wiek + r1 to wiek + r2 times that share; pdg is the curve value
                // at wiek + r1 times the share times aa.
                ldg = ldg_1ha / ld_1ha;

                ptl = (Ndgg(gat, w + r1, bonw) - Ndgg(gat, w + r2, bonw)) * ldg;

                pdg = Ndgg(gat, w + r1, bonw) * ldg * aa;

                // Values that belong to the whole arodes_int_num (ld, zag_g, nmax, wiekp, aa) are
                // taken from its first row. The per-gat ptl and pdg are summed across all of its
                // rows.
                if (ain1 != ain)
                {
                    if (ain != 0)
                    {
                        if (zgt > 1) zgt = 1;

                        npan = (int)Math.Round(sumpdg);

                        // brp = 0.6 + 0.001*(wiekp + r). With zag_g 0.9, wiekp 50 and r 1 it is
                        // 0.651, so pop = 24.9 is later cut to 20.
                        brp = 0.6 + 0.001 * (wpr + r);

                        // pdp scales the share sumptl/nmaxt by how far zgt exceeds brp, relative
                        // to 1 − brp. A share of 0.1 gives 100*0.1*0.249/0.349 ≈ 7.13, which stays
                        // under the cap of 20.
                        if (zgt < brp)
                            pdp = 0;
                        else
                            pdp = 100 * (sumptl / nmaxt) * (zgt - brp) / (1 - brp);

                        if (pdp > 20) pdp = 20;

                        // npan is the rounded sum of pdg, lowered to ldt − 1 when it exceeds the
                        // row count ldt.
                        if (npan > ldt) npan = ldt - 1;

                        pop = 100 * (zgt - brp);
                        if (pop < 0) pop = 0;
                        if (pop > 20) pop = 20;

                        // res is what remains of pop after pdp, never below 0.1: 20 − 7.13 leaves
                        // 12.87.
                        res = pop - pdp;
                        if (res <= 0.1)
                        {
                            res = 0.1;
                        }

                        // Percentages become counts through nmax*aa: 1000*0.03 = 30 gives nup =
                        // round(2.14) = 2 and nuo = round(3.86) = 4.
                        nup = (int)Math.Round(nmaxt * aat * pdp / 100);
                        nuo = (int)Math.Round(nmaxt * aat * res / 100);

                        // These two corrections move any excess from one count to the other,
                        // keeping nup within npan and nuo within ldt − npan where possible.
                        // Neither move changes the sum nup + nuo.
                        if (nup > npan)
                        {
                            nuo = nuo + (nup - npan);
                            nup = npan;
                        }
                        if (nuo > ldt - npan)
                        {
                            nup = nup + (nuo - (ldt - npan));
                            nuo = ldt - npan;
                        }

                        updatenupar.Value = nup + nuo;
                        updatenuppar.Value = nup;
                        updatenuopar.Value = nuo;
                        updatenpanpar.Value = npan;
                        updateainpar.Value = ain;

                        ldUpdCmd.ExecuteNonQuery();
                    }

                    sumptl = ptl;
                    sumpdg = pdg;
                    ain = ain1;

                    ldt = ld;
                    zgt = zg;
                    nmaxt = nmax;
                    wpr = wg;
                    aat = aa;

                }
                else
                {

                    sumptl = sumptl + ptl;
                    sumpdg = sumpdg + pdg;
                }

            }
            Dr.Close();

            // The loop flushes a group only when the next one starts, so the last group is written
            // here with the same formulas.
            if (zgt > 1) zgt = 1;

            npan = (int)Math.Round(sumpdg);

            brp = 0.6 + 0.001 * (wpr + r);

            if (zgt < brp)
                pdp = 0;
            else
                pdp = 100 * (sumptl / nmaxt) * (zgt - brp) / (1 - brp);

            if (pdp > 20) pdp = 20;

            if (npan > ldt) npan = ldt - 1;

            pop = 100 * (zgt - brp);
            if (pop < 0) pop = 0;
            if (pop > 20) pop = 20;

            res = pop - pdp;
            if (res <= 0.1)
            {
                res = 0.1;
            }
            nup = (int)Math.Round(nmaxt * aat * pdp / 100);
            nuo = (int)Math.Round(nmaxt * aat * res / 100);

            if (nup > npan)
            {
                nuo = nuo + (nup - npan);
                nup = npan;
            }
            if (nuo > ldt - npan)
            {
                nup = nup + (nuo - (ldt - npan));
                nuo = ldt - npan;
            }

            updatenupar.Value = nup + nuo;
            updatenuppar.Value = nup;
            updatenuopar.Value = nuo;
            updatenpanpar.Value = npan;
            updateainpar.Value = ain;

            ldUpdCmd.ExecuteNonQuery();


        }

        /// <summary>
        /// Marks ru = r on unmarked m_pow_pr rows belonging to year-r m_tax rows with nu &gt; 0,
        /// walking each arodes_int_num in ascending c. The first nuo rows whose kr is "O" and the
        /// first nup rows whose kr is "P", as set by PanOpan, are marked; all others stay unmarked.
        /// </summary>
        private static void DrzWyc(OleDbConnection conn, int r)
        {
            OleDbDataReader Dr = null;

            OleDbCommand selDrzCmd = new OleDbCommand("SELECT m_tax.arodes_int_num, nr, r1, r2, gat, wiek, nu, npan, nup, nuo, kr FROM (m_tax INNER JOIN m_pow_pr ON m_tax.arodes_int_num = m_pow_pr.arodes_int_num) WHERE nu>0  AND ru IS NULL AND rs IS NULL AND (r1 = " + r.ToString() + " OR r2 = " + r.ToString() + ") ORDER BY m_tax.arodes_int_num, c;", conn);

            OleDbCommand ldUpdCmd = new OleDbCommand("UPDATE m_pow_pr SET ru = @ru\r\n" +
"                    WHERE arodes_int_num = @ain AND nr = @nr;", conn);

            OleDbParameter updateripar = new OleDbParameter("@ru", OleDbType.Integer);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);
            OleDbParameter updatenrpar = new OleDbParameter("@nr", OleDbType.Integer);

            ldUpdCmd.Parameters.Add(updateripar);
            ldUpdCmd.Parameters.Add(updateainpar);
            ldUpdCmd.Parameters.Add(updatenrpar);


            int ain, nr, npan, nup, ndo, nu;
            int inup = 0, indo = 0;
            int i = 0;

            Dr = selDrzCmd.ExecuteReader();

            while (Dr.Read())
            {
                ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                nr = (Dr["nr"] != DBNull.Value) ? (int)Dr["nr"] : 0;
                nup = (Dr["nup"] != DBNull.Value) ? (int)Dr["nup"] : 0;
                ndo = (Dr["nuo"] != DBNull.Value) ? (int)Dr["nuo"] : 0;
                npan = (Dr["npan"] != DBNull.Value) ? (int)Dr["npan"] : 0;
                string kr = (Dr["kr"] != DBNull.Value) ? (string)Dr["kr"] : "";

                // The counters restart at each new arodes_int_num; this relies on the ORDER BY
                // keeping its rows together.
                if (ain != i)
                {
                    inup = 0;
                    indo = 0;
                    i = ain;
                }

                nu = 0;

                // kr cannot equal both letters, so at most one of these branches marks a row.
                if (indo < ndo && kr == "O")
                {
                    nu = r;
                    indo++;
                }

                if (inup < nup && kr == "P")
                {
                    nu = r;
                    inup++;
                }

                if (nu > 0)
                {
                    updateripar.Value = nu;
                    updateainpar.Value = ain;
                    updatenrpar.Value = nr;
                    ldUpdCmd.ExecuteNonQuery();

                }

            }
            Dr.Close();

        }

        /// <summary>
        /// Sets kr on each unmarked m_pow_pr row of the year-r m_tax rows. Within an
        /// arodes_int_num, rows are taken in descending c: the first npan get "P" and the rest "O".
        /// With npan 3 and five rows, c ranks 1–3 get P and ranks 4–5 get O.
        /// </summary>
        private static void PanOpan(OleDbConnection conn, int r)
        {
            OleDbDataReader Dr = null;

            // określenie ile drzew danego gatunku będzie usunięta w ramach pielęgnowania 
            OleDbCommand selDrzCmd = new OleDbCommand("SELECT m_tax.arodes_int_num, nr, npan FROM (m_tax INNER JOIN m_pow_pr ON m_tax.arodes_int_num = m_pow_pr.arodes_int_num) WHERE (r1 = " + r.ToString() + " OR r2 = " + r.ToString() + ") AND ru IS NULL AND rs IS NULL  ORDER BY m_tax.arodes_int_num, c DESC;", conn);

            OleDbCommand ldUpdCmd = new OleDbCommand("UPDATE m_pow_pr SET kr = @kr\r\n" +
"                    WHERE arodes_int_num = @ain AND nr = @nr;", conn);

            OleDbParameter updatekrpar = new OleDbParameter("@kr", OleDbType.Char);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);
            OleDbParameter updatenrpar = new OleDbParameter("@nr", OleDbType.Integer);

            ldUpdCmd.Parameters.Add(updatekrpar);
            ldUpdCmd.Parameters.Add(updateainpar);
            ldUpdCmd.Parameters.Add(updatenrpar);

            int ain, nr, npan, inpan = 0;
            int i = 0;
            string kr;

            Dr = selDrzCmd.ExecuteReader();

            while (Dr.Read())
            {
                ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                nr = (Dr["nr"] != DBNull.Value) ? (int)Dr["nr"] : 0;
                npan = (Dr["npan"] != DBNull.Value) ? (int)Dr["npan"] : 0;

                if (ain != i)
                {
                    inpan = 0;
                    i = ain;
                }

                inpan++;

                // A negative or zero npan gives every row of the group "O".
                kr = inpan <= npan ? "P" : "O";

                updatekrpar.Value = kr;
                updateainpar.Value = ain;
                updatenrpar.Value = nr;
                ldUpdCmd.ExecuteNonQuery();
            }
            Dr.Close();

        }

        /// <summary>
        /// Computes nw for each przedr = 'T' m_tax row in year r. For each gat row, the drop in Nma
        /// from wiek + r to wiek + r + 1, times the share ldg and aa, gives a count, and
        /// ldg_1ha/Nma gives a fill ratio; both are summed per arodes_int_num.
        /// </summary>
        private static void LdPos(OleDbConnection conn, int r)
        {
            OleDbDataReader Dr = null;

            OleDbCommand selPosLdCmd = new OleDbCommand(
@"SELECT m_tax.arodes_int_num, wiekp, bonw, gat, wiek, aa, 
                    m_sum_pow_pr_gat.ld_1ha AS ldg_1ha, m_sum_pow_pr.ld_1ha    
                    FROM (m_tax INNER JOIN m_sum_pow_pr ON m_tax.arodes_int_num = m_sum_pow_pr.arodes_int_num)
                    INNER JOIN m_sum_pow_pr_gat ON m_tax.arodes_int_num = m_sum_pow_pr_gat.arodes_int_num
                    WHERE przedr = 'T'
                    ORDER BY m_tax.arodes_int_num;", conn);

            OleDbCommand ldUpdCmd = new OleDbCommand(
@"UPDATE m_tax SET nw = @nw
                    WHERE arodes_int_num = @ain", conn);

            OleDbParameter updatenwpar = new OleDbParameter("@nw", OleDbType.Integer);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);

            ldUpdCmd.Parameters.Add(updatenwpar);
            ldUpdCmd.Parameters.Add(updateainpar);

            int ain = 0;
            int wg, w;
            string gat;
            double ld_1ha, ld, zg, ldg_1ha, bonw, aa, ldg;
            double sumposldge = 0, sumpospow = 0;

            // Zerowanie posuszu  wydzieleniu tymczasowym
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;

            // nw is cleared first, so m_tax rows missing from the join (no totals) end with 0
            // instead of last year's value.
            cmd.CommandText = "UPDATE m_tax SET nw = 0;";
            cmd.ExecuteNonQuery();

           Dr = selPosLdCmd.ExecuteReader();

            while (Dr.Read())
            {
                int ain1 = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                w = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                wg = (Dr["wiekp"] != DBNull.Value) ? (int)Dr["wiekp"] : 0;
                gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                ld_1ha = (Dr["ld_1ha"] != DBNull.Value) ? (double)Dr["ld_1ha"] : 0;
                ldg_1ha = (Dr["ldg_1ha"] != DBNull.Value) ? (double)Dr["ldg_1ha"] : 0;
                bonw = (Dr["bonw"] != DBNull.Value) ? (double)Dr["bonw"] : 0;
                aa = (Dr["aa"] != DBNull.Value) ? (double)Dr["aa"] : 0;

                // ldg is this gat row's share of the arodes_int_num's ld_1ha; the same share
                // weights the count below.
                ldg = ldg_1ha / ld_1ha;
                ld = (Nma(gat, w + r, bonw) - Nma(gat, w + r + 1, bonw)) * ldg * aa;
                zg = ldg_1ha / Nma(gat, w + r, bonw);

                if (ain1 != ain)
                {
                    if (ain != 0)
                    {
                        // The summed ratio is capped at 1 and raised to the 7th power, so a group
                        // keeps most of its count only when it is close to full. Ratio 0.9 and
                        // count 12 give 12*0.478 ≈ 5.74, stored as 6.
                        if (sumposldge > 1) sumposldge = 1;
                        sumpospow = sumpospow * Math.Pow(sumposldge, 7);
                        updatenwpar.Value = (int)Math.Round(sumpospow);
                        updateainpar.Value = ain;
                        ldUpdCmd.ExecuteNonQuery();
                    }

                    sumpospow = ld;
                    sumposldge = zg;
                    ain = ain1;
                }
                else
                {
                    sumpospow = sumpospow + ld;
                    sumposldge = sumposldge + zg;
                }

            }
            Dr.Close();

            // Writes the last group, which the loop leaves unflushed.
            if (sumposldge > 1) sumposldge = 1;
            sumpospow = sumpospow * Math.Pow(sumposldge, 7);
            updatenwpar.Value = (int)Math.Round(sumpospow);
            updateainpar.Value = ain;
            ldUpdCmd.ExecuteNonQuery();

        }

        /// <summary>
        /// Marks rs = r on the first nw unmarked rows of each arodes_int_num, taken in ascending
        /// cw. cw was set by OblWskCw just before, and nw by LdPos.
        /// </summary>
        private static void DrzPos(OleDbConnection conn, int r)
        {
            OleDbDataReader Dr = null;

            OleDbCommand selPosLdCmd = new OleDbCommand(
@"SELECT m_tax.arodes_int_num, nr, gat, wiek, nw 
                    FROM (m_tax INNER JOIN m_pow_pr ON m_tax.arodes_int_num = m_pow_pr.arodes_int_num)
                    WHERE nw>0  AND ru IS NULL AND rs IS NULL
                    ORDER BY m_tax.arodes_int_num, cw;", conn);

            OleDbCommand ldUpdCmd = new OleDbCommand(
@"UPDATE m_pow_pr SET rs = @rs
                    WHERE arodes_int_num = @ain AND nr = @nr;", conn);

            OleDbParameter updaterspar = new OleDbParameter("@rs", OleDbType.Integer);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);
            OleDbParameter updatenrpar = new OleDbParameter("@nr", OleDbType.Integer);

            ldUpdCmd.Parameters.Add(updaterspar);
            ldUpdCmd.Parameters.Add(updateainpar);
            ldUpdCmd.Parameters.Add(updatenrpar);

            int ain, nr;
            int indo = 0;
            int i = 0;
            int nw;
            Dr = selPosLdCmd.ExecuteReader();

            while (Dr.Read())
            {
                ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                nr = (Dr["nr"] != DBNull.Value) ? (int)Dr["nr"] : 0;
                nw = (Dr["nw"] != DBNull.Value) ? (int)Dr["nw"] : 0;
                if (ain != i)
                {
                    indo = 0;
                    i = ain;
                }
                // Once nw rows of a group are marked, its remaining rows are read but left alone.
                if (indo < nw)
                {
                    updaterspar.Value = r;
                    updateainpar.Value = ain;
                    updatenrpar.Value = nr;
                    ldUpdCmd.ExecuteNonQuery();
                    indo++;
                }
            }
            Dr.Close();

        }

        /// <summary>
        /// Maps the zw and zg codes to a factor between 0.4 and 1.1. zw "LUŹ" gives 0.4 whatever zg
        /// is. Any pair not listed, including empty strings from NULL columns, gives 1;
        /// "PEŁ"/"DUŻE" gives 0.9.
        /// </summary>
        private static double Zag(string zw, string zg)
        {
            double rt;

            if (zw == "PEŁ" && zg == "NADM")
                rt = 1.1;
            else if (zw == "PEŁ" && zg == "B DUŻE")
                rt = 1;
            else if (zw == "PEŁ" && zg == "DUŻE")
                rt = 0.9;
            else if (zw == "UM" && zg == "UM DUŻE")
                rt = 0.8;
            else if (zw == "UM" && zg == "UM PRZ")
                rt = 0.7;
            else if (zw == "PRZ" && zg == "PRZ UM")
                rt = 0.6;
            else if (zw == "PRZ" && zg == "PRZ LUŹ")
                rt = 0.5;
            else if (zw == "LUŹ")
                rt = 0.4;
            else
                rt = 1;

            return rt;

        }

        /// <summary>
        /// Same keys as Zag, with each listed value 0.1 lower (1.0 down to 0.3). An unlisted pair
        /// still gives 1.
        /// </summary>
        private static double Zag1(string zw, string zg)
        {
            double rt;

            if (zw == "PEŁ" && zg == "NADM")
                rt = 1;
            else if (zw == "PEŁ" && zg == "B DUŻE")
                rt = 0.9;
            else if (zw == "PEŁ" && zg == "DUŻE")
                rt = 0.8;
            else if (zw == "UM" && zg == "UM DUŻE")
                rt = 0.7;
            else if (zw == "UM" && zg == "UM PRZ")
                rt = 0.6;
            else if (zw == "PRZ" && zg == "PRZ UM")
                rt = 0.5;
            else if (zw == "PRZ" && zg == "PRZ LUŹ")
                rt = 0.4;
            else if (zw == "LUŹ")
                rt = 0.3;
            else
                rt = 1;

            return rt;

        }

        /// <summary>
        /// Sets m_tax.aa to a scaled by the ratio of two per-klw figures. One zas1ha comes from the
        /// m_pow_pr totals of v/a, divided by the number of m_tax rows in that klw. The other comes
        /// from warstwa_strat_t as 10000*volume/pow_warstwy. For example, a 0.03 with 300 and 250
        /// gives aa = 0.036.
        /// </summary>
        private static void korPow(OleDbConnection conn, BackgroundWorker worker)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;


            // Statement order matters: both per-klw tables must be filled and their zas1ha set
            // before the joined UPDATE of aa. The final statement gives aa = a to any row whose
            // klw is missing from either table, because the join skips those rows.
            string[] sqlseq = { "delete from m_zas_klw_tax",
                                "INSERT INTO m_zas_klw_tax\r\n" +
                                "                    (klw, zas)\r\n" +
                                "                    SELECT klw, SUM(v/a)\r\n" +
                                "                    FROM m_tax INNER JOIN m_pow_pr ON \r\n" +
                                "                    (m_tax.arodes_int_num = m_pow_pr.arodes_int_num)\r\n" +
                                "                    GROUP BY klw;",
                                "delete from m_zas_klw_inw",
                                "INSERT INTO m_zas_klw_inw\r\n" +
                                "                    (klw, zas, pow)\r\n" +
                                "                    SELECT klasa_wieku, SUM(volume), SUM(pow_warstwy)\r\n" +
                                "                    FROM warstwa_strat_t\r\n" +
                                "                    GROUP BY klasa_wieku;",
                                "INSERT INTO m_zas_klw_inw\r\n" +
                                "                    (klw, zas, pow)\r\n" +
                                "                    SELECT klasa_wieku, SUM(volume), SUM(pow_warstwy)\r\n" +
                                "                    FROM warstwa_strat_t\r\n" +
                                "                    WHERE nr_obrebu = " + FormMain.nrObr.ToString() + " GROUP BY klasa_wieku;",
                                "UPDATE m_zas_klw_inw\r\n" +
                                "                    SET zas1ha = 10000* zas/pow;",
                                "delete from m_lpow_klw_tax",
                                "INSERT INTO m_lpow_klw_tax\r\n" +
                                "                    (klw, l_pow)\r\n" +
                                "                    SELECT klw, COUNT(arodes_int_num)\r\n" +
                                "                    FROM m_tax\r\n" +
                                "                    GROUP BY klw;",
                                "UPDATE m_zas_klw_tax INNER JOIN m_lpow_klw_tax ON\r\n" +
                                "                    m_zas_klw_tax.klw = m_lpow_klw_tax.klw\r\n" +
                                "                    SET zas1ha=zas/l_pow;",
                                "UPDATE  (m_tax INNER JOIN m_zas_klw_inw ON m_tax.klw = m_zas_klw_inw.klw) \r\n" +
                                "                    INNER JOIN m_zas_klw_tax ON m_tax.klw = m_zas_klw_tax.klw\r\n" +
                                "                    SET aa=a*m_zas_klw_tax.zas1ha/m_zas_klw_inw.zas1ha;",
                                "UPDATE  m_tax\r\n" +
                                "                    SET aa=a\r\n" +
                                "                    WHERE aa IS NULL OR aa=0 ;",};


            var count = sqlseq.Length;
            double ProgressStep;

            for (int i = 0; i < count; i++)
            {
                // Obsługa paska postępu
                ProgressStep = (double)(i + 1) / count;
                worker.ReportProgress((int)(ProgressStep * 100), USER_STATE);

                // Indexes 3 and 4 are alternatives. With FormMain.nrObr 0 the unfiltered insert
                // runs; with nrObr above 0 only the one limited to that nr_obrebu runs. Every
                // other index always runs, so reordering sqlseq would break these checks.
                if ((FormMain.nrObr == 0 && i == 3) || (FormMain.nrObr > 0 && i == 4))
                {
                    cmd.CommandText = sqlseq[i];
                    cmd.ExecuteNonQuery();
                }
                else if ((i != 3) && (i != 4))
                {
                    cmd.CommandText = sqlseq[i];
                    cmd.ExecuteNonQuery();
                }

            }
        }

        /// <summary>
        /// Appends the f_sample_record rows to m_pow_pr after Rozklad's generated rows. It then
        /// adds sample_size/10000 to m_tax.a for every f_random_sample row of that arodes_int_num.
        /// With FormMain.nrObr above 0, the insert, the reader and the count are all limited to
        /// that forest_district_nr.
        /// </summary>
        private static void polPow(OleDbConnection conn, BackgroundWorker worker)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;

            // przeniesienie wartości taksatora z szablonu obserwacji
            string strcmd = "INSERT INTO m_pow_pr\r\n" +
                            "                    (arodes_int_num, nr, gat, wiek, d_p, d, h_p, h, v)\r\n" +
                            "                    SELECT arodes_int_num, 1000 * f_random_sample.sample_nr + sample_record_nr, \r\n" +
                            "                    species_cd, tree_age, breast_height, breast_height, height_br, height_br, tree_volume\r\n" +
                            "                    FROM f_sample_record INNER JOIN f_random_sample ON \r\n" +
                            "                    f_sample_record.forest_district_nr = f_random_sample.forest_district_nr AND\r\n" +
                            "                    f_sample_record.sample_nr = f_random_sample.sample_nr";
            if (FormMain.nrObr > 0)
                strcmd += " WHERE f_random_sample.forest_district_nr = " + FormMain.nrObr.ToString();

            // nr is built as 1000*sample_nr + sample_record_nr, so sample 12, record 3 gives
            // 12003. d_p/d and h_p/h start out equal, and later growth changes only d and h.
            cmd.CommandText = strcmd;
            cmd.ExecuteNonQuery();

            OleDbDataReader Dr = null;

            OleDbCommand selCmd = new OleDbCommand();
            selCmd.Connection = conn;
            if (FormMain.nrObr > 0)
                strcmd = "SELECT arodes_int_num, sample_size\r\n" +
                            "                            FROM f_random_sample WHERE forest_district_nr = " + FormMain.nrObr.ToString();
            else
                strcmd = "SELECT arodes_int_num, sample_size\r\n" +
                            "                            FROM f_random_sample";
            selCmd.CommandText = strcmd;

            OleDbCommand taxUpdateCmd = new OleDbCommand(
@"UPDATE m_tax SET 
                    a = a + @aa
                    WHERE arodes_int_num = @ain", conn);

            OleDbParameter updateTaxaa = new OleDbParameter("@aa", OleDbType.Double);
            OleDbParameter updateTaxain = new OleDbParameter("@ain", OleDbType.Integer);

            taxUpdateCmd.Parameters.Add(updateTaxaa);
            taxUpdateCmd.Parameters.Add(updateTaxain);

            int ain;
            double aa;

            OleDbCommand countCmd = new OleDbCommand();
            countCmd.Connection = conn;
            if (FormMain.nrObr > 0)
                strcmd = "SELECT COUNT(*) FROM f_random_sample WHERE forest_district_nr = " + FormMain.nrObr.ToString();
            else
                strcmd = "SELECT COUNT(*) FROM f_random_sample;";
            countCmd.CommandText = strcmd;

            int count = (int)countCmd.ExecuteScalar();
            int i = 0;
            double ProgressStep;

            Dr = selCmd.ExecuteReader();
            while (Dr.Read())
            {
                //Obsługa paska postępu
                i++;

                if (i % 100 == 0)
                {
                    ProgressStep = (double)i / count;
                    worker.ReportProgress((int)(ProgressStep * 100), USER_STATE);
                }

                ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                // sample_size is read as INTEGER and added as sample_size/10000, so 500 adds 0.05.
                // Several samples on one arodes_int_num each add their own share.
                aa = (Dr["sample_size"] != DBNull.Value) ? (int)Dr["sample_size"] : 0;

                updateTaxaa.Value = aa / 10000;
                updateTaxain.Value = ain;
                taxUpdateCmd.ExecuteNonQuery();

            }
            Dr.Close();
        }

        /// <summary>
        /// Tests the low bit; this also works for negative odd values in two's complement (-3 &amp;
        /// 1 == 1). Callers use it to alternate the cosine and sine forms of the Box–Muller draw.
        /// </summary>
        public static bool IsOdd(int intValue)
        {
            return (intValue & 1) == 1;
        }

        private static double sqr(double po)
        {
            return (po * po);
        }

        /// <summary>
        /// Integer overload: in the default unchecked context the product wraps past int.MaxValue,
        /// that is, for |po| above 46340.
        /// </summary>
        private static int sqr(int po)
        {
            return (po * po);
        }

        /// <summary>
        /// Returns a per-gat curve value that callers use as a height multiplier. The curves come
        /// out at about 1 for wi = 100: for BRZ, (100/(15 + 85))² = 1, and for SO A1 ≈ 100/(30 +
        /// 70) ≈ 1. Codes without a case, DB for example, keep the default curve computed before
        /// the switch.
        /// </summary>
        public static double GetAgeHeightRatio(string gt, int wi)
        {
            double Soe = wi - 2;

            double A1, A2, C;
            double R = sqr((wi - 3) / (7.0 + 0.3 * (wi - 3))) / 7.219865;

            switch (gt)
            {
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                    {
                        A1 = wi / (30.0 + 0.278675 * Math.Pow(wi, 1.2));
                        A2 = 0.00007 * wi * wi - 0.0005 * wi + 1.8;

                        R = Math.Pow(A1, A2);
                        break;
                    }


                case "ŚW":
                case "SW":
                case "DG":
                    {
                        R = Math.Pow(Soe / (7.0 + 0.25 * Soe), 2.5) / 17.0721731;
                        break;
                    }

                case "BK":
                    {
                        R = sqr(wi / (15 + 0.45 * Math.Pow(wi, 0.91))) / 4.997799;
                        break;
                    }

                case "JD":
                    {
                        C = Math.Pow(98 / (29 + 0.447979 * Math.Pow(98, 1.1)), 1.8);
                        // Below 101 the exponent falls with wi as 3 − 0.012*(wi − 2), reaching
                        // 1.824 at 100. That lies next to the fixed 1.8 used from 101 on, so the
                        // two branches nearly meet.
                        if (wi < 101)
                            R = Math.Pow(((wi - 2) / (29 + 0.447979 * Math.Pow(wi - 2, 1.1))), (3 - 0.012 * (wi - 2))) / C;
                        else
                            R = Math.Pow((wi - 2) / (29 + 0.447979 * Math.Pow(wi - 2, 1.1)), 1.8) / C;
                        break;
                    }

                case "BRZ":
                case "BRZ.O":
                    {
                        R = sqr(wi / (15 + 0.85 * wi));
                        break;
                    }

                case "MD":
                    {
                        Soe = wi;
                        R = Math.Pow(Soe / (11 + 0.3 * Soe), 1.2) / 2.9151397;
                        break;
                    }

                case "OL":
                case "OL.S":
                case "OL.Z":
                    {
                        C = Math.Pow(3.3333333333333335, 1.5);
                        R = Math.Pow(wi / (5.0 + 0.25 * wi), 1.5) / C;
                        break;
                    }

                case "OS":
                    {
                        Soe = wi + 1;
                        R = Math.Pow(Soe / (24 + 0.3025 * Math.Pow(Soe, 1.2)), 1.1 + 0.01 * Soe);
                        break;
                    }
            }

            return R;
        }


        /// <summary>
        /// Divides h100 by the curve value at wi, then caps the result by a class picked from gt:
        /// 28, 32, 38, 40, 45, or 20 for any code not listed. SO at wi 100 with h100 28 gives about
        /// 28, under its cap of 32. A zero curve value with positive h100 gives infinity, which the
        /// cap turns into the class maximum.
        /// </summary>
        private static double Bonitacja(string gt, int wi, double h100)
        {
            double boniH = h100 / GetAgeHeightRatio(gt, wi);
            int ki_boni = 6;

            switch (gt)
            {
                case "DG":
                    ki_boni = 5;
                    break;
                case "JD":
                case "MD":
                    ki_boni = 4;
                    break;
                case "ŚW":
                case "SW":
                    ki_boni = 3;
                    break;
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                case "DB":
                case "DB.B":
                case "DB.S":
                case "DB.C":
                case "BK":
                case "JS":
                case "JW":
                case "KL":
                case "ORZ.C":
                    ki_boni = 2;
                    break;
                case "BRZ":
                case "BRZ.O":
                case "OL":
                case "OL.S":
                case "LP":
                case "GB":
                case "WB":
                case "WZ":
                case "AK":
                case "KSZ":
                    ki_boni = 1;
                    break;
            }

            // The caps only lower the value; a small or negative quotient passes through
            // unchanged.
            if (ki_boni == 1 && boniH > 28)
                boniH = 28;
            if (ki_boni == 2 && boniH > 32)
                boniH = 32;
            if (ki_boni == 3 && boniH > 38)
                boniH = 38;
            if (ki_boni == 4 && boniH > 40)
                boniH = 40;
            if (ki_boni == 5 && boniH > 45)
                boniH = 45;
            if (ki_boni == 6 && boniH > 20)
                boniH = 20;

            return boniH;
        }


        /// <summary>
        /// Returns the height factor for one step: ratio(wi + 1)/ratio(wi), with its excess over 1
        /// scaled by Bm and by waspm. Bi and Zg only reduce that excess.
        /// </summary>
        private static double WsH(string gt, int wi, double Bi, double Zg)
        {
            double waspm;
            double Bm;
            double B;
            double WqAH;

            int ki_boni = 6;

            switch (gt)
            {
                case "DG":
                    ki_boni = 5;
                    break;
                case "JD":
                case "MD":
                    ki_boni = 4;
                    break;
                case "ŚW":
                case "SW":
                    ki_boni = 3;
                    break;
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                case "DB":
                case "DB.B":
                case "DB.S":
                case "DBD":
                case "DB.C":
                case "BK":
                case "JS":
                case "JW":
                case "KL":
                case "ORZ":
                    ki_boni = 2;
                    break;
                case "OL":
                case "OL.S":
                case "OL.Z":
                case "BRZ":
                case "BRZ.O":
                case "LP":
                case "GB":
                case "WB":
                case "WZ":
                case "AK":
                case "ROB":
                case "KSZ":
                    ki_boni = 1;
                    break;
            }
            B = Bi;

            if (ki_boni == 1 && Bi > 28)
                B = 28;
            if (ki_boni == 2 && Bi > 32)
                B = 32;
            if (ki_boni == 3 && Bi > 38)
                B = 38;
            if (ki_boni == 4 && Bi > 40)
                B = 40;
            if (ki_boni == 5 && Bi > 45)
                B = 45;
            if (ki_boni == 6 && Bi > 20)
                B = 20;

            // Bm shrinks in proportion to how far Bi exceeds its class cap: Bi 36 against a cap of
            // 32 gives 1 − 4/32 = 0.875.
            if (Bi > B)
                Bm = 1 - (Bi - B) / B;
            else
                Bm = 1;

            // Bm reaches 0 once Bi is double the cap, which leaves a factor of exactly 1.
            if (Bm < 0) Bm = 0;

            // Only when wi is over 50 and Zg is under 0.5 is the excess scaled by 2*Zg; Zg 0.4
            // gives 0.8.
            if (wi > 50 && Zg < 0.5)
                waspm = 2 * Zg;
            else
                waspm = 1;

            WqAH = GetAgeHeightRatio(gt, wi + 1) / GetAgeHeightRatio(gt, wi);
            return 1 + (WqAH - 1) * Bm * waspm;
        }


        /// <summary>
        /// Finds the first i in 3..30 whose curve height ratio*Bo exceeds 1.3 and returns wi − i,
        /// never less than 5. With i 8, wi 60 gives 52 and wi 10 gives 5. If no i up to 30 passes
        /// 1.3, the result is 0.
        /// </summary>
        public static int GetBreastHeightAge(string gt, int wi, double Bo)
        {
            double h, w13;
            w13 = 0;

            for (int i = 3; i <= 30; i++)
            {
                h = GetAgeHeightRatio(gt, i) * Bo;
                if (h > 1.3)
                {
                    if (wi - i < 5)
                    {
                        w13 = 5;
                        break;
                    }
                    else
                    {
                        w13 = wi - i;
                        break;
                    }

                }
            }

            return (int)w13;
        }

        /// <summary>
        /// Per-gat curve for a diameter multiplier at wp. Most branches give about 1 at wp = 100:
        /// in the default, wz = 10 + 13 = 23 equals the reference 23, and SO and SW use (wq/100)^k.
        /// Codes without a case keep the default computed first.
        /// </summary>
        public static double GetDiameterRatio(string gt, int wp)
        {
            double wq = wp;
            double wz = 23;
            double pz = Math.Pow(100, 1.4) / (Math.Pow(100, 1.4) + 35);
            double pw = Math.Pow(wz, pz);
            wz = 10 + 0.13 * wq;
            pz = Math.Pow(wq, 1.4) / (Math.Pow(wq, 1.4) + 35);
            double R = Math.Pow(wz, pz) / pw;
            double dp;

            switch (gt)
            {
                case "BK":
                    dp = Math.Pow(wq / 100, 0.85);
                    // Above 100 the exponent shrinks by 0.002 per unit of wq, which flattens
                    // further growth.
                    if (wq <= 100)
                        R = dp;
                    else
                        R = Math.Pow(dp, 1 - 0.002 * wq);
                    break;
                case "BKK?":
                    dp = Math.Pow(wq / 100, 0.94);
                    if (wp > 100)
                        R = Math.Pow(dp, 1 - 0.0028 * wq);
                    else
                        R = dp;
                    break;
                case "BRZ":
                case "BRZ.O":
                    pw = Math.Pow(6.666666666666667, 0.9960159362549801);
                    R = Math.Pow(wq / (5 + 0.1 * wq), wq * wq / (wq * wq + 40)) / pw;
                    break;
                case "DG":
                    dp = Math.Pow(6 + 0.1 * wq, wq * wq / (wq * wq + 40)) / 15.8242338;
                    if (wp > 100)
                        R = 1 + (dp - 1) / 1.2;
                    else
                        R = dp;
                    break;
                case "JD":
                    pw = Math.Pow(100 / (40.4759 + 0.2849 * Math.Pow(100, 1.16)), 1.257);
                    R = Math.Pow(wq / (40.4759 + 0.2849 * Math.Pow(wq, 1.16)), 1.257) / pw;
                    dp = Math.Pow(wq / 100, 0.65);
                    if (wq < 100)
                        R = dp;
                    else
                        R = Math.Pow(dp, 1 - 0.002 * wq);
                    break;
                case "MD":
                    R = Math.Pow(6 + 0.1 * wq, wq * wq / (wq * wq + 40)) / 15.8242338;
                    break;
                case "OL":
                case "OL.S":
                case "OL.Z":
                    pw = Math.Pow(7.6923076923076925, 0.9970089730807578);
                    R = Math.Pow(wq / (5 + 0.08 * wq), sqr(wq) / (sqr(wq) + 30)) / pw;
                    break;
                case "OS":
                    R = Math.Pow(wq / (52.1737 + 0.02242 * Math.Pow(wq, 1.6587)), 0.665);
                    break;
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                    R = Math.Pow(wq / 100, 0.7 - Math.Sqrt(wq) / 150);
                    break;
                case "ŚW":
                case "SW":
                    R = Math.Pow(wq / 100, 0.62);
                    break;

            }

            return R;
        }

        /// <summary>
        /// Diameter factor for one step: the curve at w1 + 1 over the curve at w1. Only gt and w1
        /// affect the result.
        /// </summary>
        private static double WsD(string gt, int w1, double Bi, double d100)
        {
            return GetDiameterRatio(gt, w1 + 1) / GetDiameterRatio(gt, w1);
        }

        /// <summary>
        /// Per-gat count curve for wi and Bi. The spacing is the line i = a + b*w for w ≥ f, and
        /// below f a parabola that starts at we for w = 0 and meets the line at f with the same
        /// slope b. The count is round((100/i)²) capped at 20000, except MD. For SO with Bi 28 and
        /// wi 60, i = 2.728 and the count is round(36.66²) = 1344.
        /// </summary>
        private static int Nma(string gt, int wi, double Bi)
        {
            int Nmg;
            double a, b, e, f, h, i, nbwm;
            double w = wi, we = 1.1;
            a = Math.Pow(Bi, -0.1) - 1 - (Bi - 34) / 20;
            b = 0.0085 * Math.Sqrt(Bi);

            switch (gt)
            {
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                    we = 0.8;
                    a = 0.6 - 0.02 * Bi;
                    b = 0.0016 * Bi;
                    break;
                case "SW":
                case "ŚW":
                    we = 1.2;
                    a = 6 / Math.Sqrt(Bi) - 1;
                    b = -0.002 + 0.00135 * Bi;
                    break;
                case "JD":
                    we = 1.1;
                    a = -0.3 + 0.03 * Bi;
                    b = 0.02 + 0.0007 * Bi;
                    break;
                case "BK":
                    we = 1.1;
                    a = 5 / Bi;
                    b = 0.008 * Math.Sqrt(Bi);
                    break;
                case "MD":
                    we = 0.025;
                    a = -0.0488;
                    b = -0.00034 + 0.00013 * Bi;
                    break;
                case "DG":
                    we = 2.5;
                    a = -0.3 + 0.031 * Bi;
                    b = 0.0146 + 0.00049 * Bi;
                    break;
                case "BRZ":
                case "BRZ.O":
                case "OS":
                    we = 1.5;
                    a = 6 / Math.Sqrt(Bi) - 1;
                    b = 0.0023 * Bi - 0.002;
                    break;
                case "OL":
                case "OL.S":
                    we = 1.5;
                    a = 8.1 / Math.Sqrt(Bi) - 1;
                    b = 0.00163 * Bi;
                    break;
            }


            // For SO with Bi 28: a 0.04, b 0.0448, e ≈ 16.96, f ≈ 33.9 and h ≈ 1.56, so from w 0
            // to 33.9 the spacing rises from 0.8 to 1.56.
            e = (we - a) / b;
            f = 2 * e;
            h = a + b * f;

            if (w < f)
                i = we + (h - we) / (f * f) * w * w;
            else
                i = a + b * w;

            // For MD the spacing is used as 100/i without squaring, and the 20000 cap does not
            // apply.
            if (gt == "MD")
                Nmg = (int)Math.Round(100 / i);
            else
            {
                nbwm = sqr(100 / i);
                if (nbwm > 20000) nbwm = 20000;
                Nmg = (int)Math.Round(nbwm);
            }
            return Nmg;

        }

        /// <summary>
        /// Rewrites zag_g and nmax for every przedr = 'T' m_tax row at offset r. zag_g sums
        /// ldg_1ha/Nma over the gat rows, and nmax sums Nma weighted by each gat's share
        /// ldg_1ha/ld_1ha, capped at 20000. Shares 600 and 400 of 1000 with Nma 1500 and 1000 give
        /// zag_g 0.4 + 0.4 = 0.8 and nmax 900 + 400 = 1300.
        /// </summary>
        private static void OblZag(OleDbConnection conn, int r)
        {

            // zag_g is zeroed first, so rows without totals, or whose sum is 0, end with 0; their
            // nmax keeps its previous value.
            OleDbCommand cmd = new OleDbCommand(" UPDATE m_tax SET zag_g = 0", conn);
            cmd.ExecuteNonQuery();

            OleDbDataReader Dr = null;

            OleDbCommand tmpPsNCmd = new OleDbCommand(
@"SELECT m_tax.arodes_int_num, wiekp, gat, wiek, bonw, 
                    m_sum_pow_pr_gat.ld_1ha AS ldg_1ha, m_sum_pow_pr.ld_1ha
                    FROM (m_tax INNER JOIN m_sum_pow_pr ON m_tax.arodes_int_num = m_sum_pow_pr.arodes_int_num)
                    INNER JOIN m_sum_pow_pr_gat ON m_tax.arodes_int_num = m_sum_pow_pr_gat.arodes_int_num
                    WHERE przedr = 'T' ORDER BY m_tax.arodes_int_num;", conn);


            OleDbCommand updateCmd = new OleDbCommand(
@"UPDATE m_tax SET 
                    zag_g = @zag_g, nmax = @nmax WHERE arodes_int_num = @ain", conn);

            OleDbParameter updatezag_gpar = new OleDbParameter("@zag_g", OleDbType.Double);
            OleDbParameter updatenmaxpar = new OleDbParameter("@nmax", OleDbType.Integer);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);

            updateCmd.Parameters.Add(updatezag_gpar);
            updateCmd.Parameters.Add(updatenmaxpar);
            updateCmd.Parameters.Add(updateainpar);


            int ain = 0;
            double zg = 0;
            int nmax = 0;

            Dr = tmpPsNCmd.ExecuteReader();

            while (Dr.Read())
            {
                int ain1 = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                int w = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                string gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                double ldg_1ha = (Dr["ldg_1ha"] != DBNull.Value) ? (double)Dr["ldg_1ha"] : 0;
                double ld_1ha = (Dr["ld_1ha"] != DBNull.Value) ? (double)Dr["ld_1ha"] : 0;
                double bonw = (Dr["bonw"] != DBNull.Value) ? (double)Dr["bonw"] : 0;

                if (ain1 != ain)
                {
                    // The first row has ain 0 and is not written; groups whose summed zg is 0 are
                    // skipped as well.
                    if (zg > 0 && ain != 0)
                    {
                        updatezag_gpar.Value = zg;
                        if (nmax > 20000) nmax = 20000;
                        updatenmaxpar.Value = nmax;
                        updateainpar.Value = ain;
                        updateCmd.ExecuteNonQuery();
                    }

                    ain = ain1;
                    zg = ldg_1ha / Nma(gat, w + r, bonw);
                    nmax = (int)Math.Round(Nma(gat, w + r, bonw) * ldg_1ha / ld_1ha);

                }
                else
                {
                    zg = zg + ldg_1ha / Nma(gat, w + r, bonw);
                    nmax = nmax + (int)Math.Round(Nma(gat, w + r, bonw) * ldg_1ha / ld_1ha);
                }
            }

            if (zg > 0)
            {
                updatezag_gpar.Value = zg;
                if (nmax > 20000) nmax = 20000;
                updatenmaxpar.Value = nmax;
                updateainpar.Value = ain;
                updateCmd.ExecuteNonQuery();
            }
            Dr.Close();

        }

        /// <summary>
        /// Same piecewise form as Nma: a parabola from we at w = 0 that joins the line a + b*w with
        /// slope b at w = 2(we − a)/b. It has its own coefficients, returns a double and has no
        /// 20000 cap. Codes without a case use the default coefficients set in the declaration.
        /// </summary>
        private static double Ndgg(string gt, int wi, double Bi)
        {
            double w = wi, i;
            double we = 1.9, a = 9 / Math.Sqrt(Bi) - 1, b = 0.008 + 0.0014 * Bi;
            double c, d, e, n;

            switch (gt)
            {
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                    we = 1;
                    a = 0.05 - 0.015 * Bi;
                    b = 0.009 + 0.0015 * Bi;
                    break;
                case "BK":
                    we = 2.3;
                    a = Math.Pow(Bi, -0.1);
                    b = 0.0074 * Math.Sqrt(Bi);
                    break;
                case "JD":
                    we = 1.8;
                    a = -0.4 + 0.03 * Bi;
                    b = 0.015 + 0.001 * Bi;
                    break;
                case "ŚW":
                case "SW":
                    we = 1.9;
                    a = 6 / Math.Sqrt(Bi) - 1;
                    b = -0.002 + 0.00135 * Bi;
                    break;
                case "BRZ":
                case "OS":
                    we = 2.4;
                    a = 10 / Math.Sqrt(Bi) - 1;
                    b = 0.02 + 0.0013 * Bi;
                    break;
                case "OL":
                case "OL.S":
                case "OL.Z":
                    we = 2;
                    a = 8 / Math.Sqrt(Bi) - 1;
                    b = 0.02 + 0.00125 * Bi;
                    break;
                case "MD":
                    we = 0.065;
                    a = -0.03;
                    b = -0.00034 + 0.00013 * Bi;
                    break;
                case "DG":
                    we = 2.5;
                    a = -0.3 + 0.031 * Bi;
                    b = 0.0146 + 0.00049 * Bi;
                    break;
            }

            c = (we - a) / b;
            d = 2 * c;
            e = a + b * d;
            if (w < d)
            {
                i = we + (e - we) / (d * d) * w * w;
            }
            else
            {
                i = a + b * w;
            }

            // MD stays unsquared as in Nma, and DG is squared and then scaled by 0.8.
            if (gt == "MD")
                n = 100 / i;
            else if (gt == "DG")
                n = 0.8 * sqr(100 / i);
            else
                n = sqr(100 / i);
            return n;
        }

        /// <summary>
        /// Returns a diameter factor close to 1. H is compared with d100/GetDiameterRatio(gt, w1),
        /// and the relative gap is divided by wi². With wi 50 and H/BQHD 1.5, the result is 1 +
        /// 0.5/2500 = 1.0002. The per-gat WYBS and WYBD mostly follow the coefficients a and b in
        /// Piersnice.
        /// </summary>
        private static double gamma(string gt, int wi, int w1, int delta, double Bi, double Za, double d100)
        {
            double H;
            double R = 0;
            int ZP = 0;
            double delt, BQHD;
            double WQe;
            delt = Za;
            if (delt > 1) delt = 1;
            if (delt < 0.5) delt = 0.5;
            double WYBS = -15 + 9.2 * Math.Sqrt(Bi);
            double WYBD = 10 + 1.5 * Bi;
            double WY = sqr(wi);

            switch (gt)
            {
                case "SW":
                case "ŚW":
                    WYBS = -2 + 7.5 * Math.Sqrt(Bi);
                    WYBD = 22 + Bi;
                    break;
                case "MD":
                    WYBS = 8 + Bi;
                    WYBD = 17 + 1.1 * Bi;
                    break;
                case "JD":
                    WYBS = 2.8 * Math.Pow(Bi, 0.8);
                    WYBD = 11 * Math.Sqrt(Bi);
                    break;
                case "BK":
                    WYBS = 6.7 * Math.Sqrt(Bi);
                    WYBD = 11 * Math.Sqrt(Bi);
                    break;
                case "BRZ":
                case "OS":
                    WYBS = 12 + 0.8 * Bi;
                    WYBD = 18 + 0.8 * Bi;
                    break;
                case "DG":
                    WYBS = -16 + (1.708 - 0.0055 * Bi) * Bi;
                    WYBD = WYBS * 1.5;
                    break;
                case "OL":
                case "OL.S":
                    WYBS = 14 + 0.9 * Bi;
                    WYBD = 16 + 1.2 * Bi;
                    break;
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                    WYBS = 9.5 * Math.Sqrt(Bi) - 14;
                    WYBD = 12 + 1.4 * Bi;
                    break;
            }

            // H equals WYBS when Za is 1 or more, and moves toward WYBD as Za falls, reaching WYBS
            // + 0.293(WYBD − WYBS) at the 0.5 floor.
            H = WYBS + (WYBD - WYBS) * (1 - Math.Sqrt(delt));
            if (delta <= 10)
                R = 0;
            else
                R = R + 0.2;
            if (R > 1) R = 1;

            // With Za below 0.5 and an incoming delta of 14 or more, H is reset to WYBS below.
            if (Za < 0.5)
            {
                delta = delta + 1;
                if (delta >= 15) ZP = 1;
            }
            if (Za > 0.5) delta = 0;
            if (ZP == 1)
            {
                H = WYBS;
                R = 1;
            }
            // BQHD divides d100 by the same diameter curve that Piersnice multiplies by, at the
            // age from GetBreastHeightAge.
            BQHD = d100 / GetDiameterRatio(gt, w1);
            WQe = 1 + (H / BQHD - 1) / WY;
            return WQe;
        }

        /// <summary>
        /// Returns WP*WP1 for dgo up to 25 and 0 above. WP is a quadratic in dgo (dgo 20 gives
        /// 0.00109), and WP1 depends on gt: SO with Bi 26 gives √16/8 = 0.5, so the result is about
        /// 0.000545. Przyrost multiplies it by (dg − d).
        /// </summary>
        private static double omega(string gt, double dgo, double Bi)
        {
            double WP, WP1;
            WP = 0.03281 - 0.00261 * dgo + 0.0000512 * dgo * dgo;
            WP1 = -0.1 + 0.015 * Bi;
            switch (gt)
            {
                case "ŚW":
                case "SW":
                    WP1 = -0.1 + 0.015 * Bi;
                    break;
                case "JD":
                    WP1 = -0.1 + 0.015 * dgo;
                    break;
                case "MD":
                    WP1 = 0.09 + 0.02 * dgo;
                    break;
                case "BK":
                    WP1 = 0.09 + 0.02 * dgo;
                    break;
                case "DB":
                case "DB.S":
                case "DB.B":
                case "DB.C":
                    WP1 = 0.3 + 0.001 * Bi;
                    break;
                case "DG":
                    WP1 = 0.1;
                    break;
                case "BRZ":
                case "OS":
                case "OL":
                case "OL.S":
                    WP1 = 0.3 + 0.001 * Bi;
                    break;
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                    if (Bi <= 10)
                        WP1 = 0;
                    else
                        WP1 = Math.Sqrt(Bi - 10) / 8;
                    break;
            }
            double OPom;
            // Above dgo 25 omega is 0, so Przyrost's diameter factor reduces to Ws*gamma.
            if (dgo <= 25)
                OPom = WP * WP1;
            else
                OPom = 0;
            return OPom;

        }

        /// <summary>
        /// Returns pole1cm*d²*h*Nfm, with Nfm chosen per gat. Every branch gives 0 below d 7. For
        /// OS, TP, LP and GB, Nfm is a volume formula divided by pole1cm*d²*h, so the final product
        /// returns that formula itself. Codes not listed use the default Nfm computed before the
        /// switch.
        /// </summary>
        private static double Miazszosc(string gat, double d, double h, double Dx, double Hx)
        {
            double pole1cm = 0.00007853981633974483;
            double A;
            if (d <= 3)
                A = 0.55;
            else
                A = 0.5441 * Math.Pow(d, -0.0415);
            double Nfm;
            if (d < 7)
                Nfm = 0;
            else
                Nfm = A * Math.Pow((d - 3) / (0.9549 + 0.9439 * (d - 3)), 4);

            switch (gat)
            {
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                    A = 1 / (1 + Math.Pow(d / (1.2895 + 0.90645 * d), 4));
                    if (d < 7)
                    {
                        Nfm = 0;
                    }
                    else
                    {
                        Nfm = A * Math.Pow((d - 6) / (0.2834 + 0.988 * (d - 6)), 4);
                    }
                    break;
                case "SW":
                case "ŚW":
                    A = 0.34 + 0.684 / Math.Sqrt(d);
                    if (d < 7)
                        Nfm = 0;
                    else
                        Nfm = A * (1 - 225.73 * Math.Pow(d - 1, -3.2542));
                    break;
                case "BK":
                    A = 0.46 * Math.Pow(Dx, -0.008) + (0.0059 - 0.0001 * Dx) * (Dx - d);
                    if (d < 7)
                        Nfm = 0;
                    else
                        Nfm = A * (1.1168 - 48.115 / sqr(d));
                    break;
                case "JD":
                    A = 0.4132 + 0.4779 / Math.Sqrt(Hx) + 0.4429 * Math.Pow(Hx, -1.6259) * (Dx - d);
                    if (d < 7)
                        Nfm = 0;
                    else
                        Nfm = A * (1 - 559.4519 * Math.Pow(d, -3.5946));
                    break;
                case "DG":
                    A = (0.358 + 0.06 * (h / d - 0.9)) * Math.Pow(Hx / (Hx - 1.3), 3.8) - 160 / (Dx * sqr(Hx - 1.3));
                    // The test reads the default Nfm computed above the switch. When it passes,
                    // Nfm becomes A itself rather than A times a second term.
                    if (d < 7 || Nfm < 0) Nfm = 0;
                    else Nfm = A;
                    break;
                case "BRZ":
                    A = 0.669802 - 0.075276572 * Math.Log(Dx) - (sqr(1.17477 + 0.0008625 * sqr(Dx)) - 1.3) * (1 / Dx - 1 / d);
                    if (d < 7)
                        Nfm = 0;
                    else
                        Nfm = A * (1.0324 - 50.6 / Math.Pow(d - 0.2, 2.3));
                    break;
                case "OL":
                case "OL.S":
                case "OL.Z":
                    A = 0.5355 * Math.Pow(Dx, -0.0362) - (0.0001 - 0.4559 / sqr(Dx)) * (Dx - d);
                    if (d < 7)
                        Nfm = 0;
                    else
                        Nfm = A * (1.0223 - 17.1755 / sqr(d));
                    break;
                case "OS":
                case "TP":
                    if (d < 7)
                        Nfm = 0;
                    else
                        Nfm = (sqr(-0.123182 + 0.00917243 * d) + 4.39076E-05 * Math.Pow(d, 1.8962) * h) / (pole1cm * d * d * h);
                    break;
                case "MD":
                    if (d < 7)
                        Nfm = 0;
                    else
                        Nfm = (0.355 + 0.6 / Math.Sqrt(d)) * (1 - 225 * Math.Pow(d - 1, -3.25));
                    break;
                case "LP":
                    if (d < 7)
                        Nfm = 0;
                    else
                        Nfm = 0.0000528682 * Math.Pow(d, 1.86857) * h / (pole1cm * d * d * h);
                    break;
                case "GB":
                    if (d < 7)
                        Nfm = 0;
                    if (d >= 7 && d <= 45)
                        Nfm = sqr(-0.016008 + 0.006824 * d) * h / (pole1cm * d * d * h);
                    if (d > 45 && d <= 51)
                        Nfm = (-1.47263 + 0.030648 * d + (-0.033182 + 0.002765 * d) * h) / (pole1cm * d * d * h);
                    if (d > 51)
                        Nfm = (-4.10794 + 0.0821111 * d + (0.068102 + 0.000784 * d) * h) / (pole1cm * d * d * h);
                    break;
            }

            double v;

            v = pole1cm * d * d * h * Nfm;

            // Negative, NaN or infinite volumes from extreme inputs are returned as 0.
            if (v < 0 || double.IsNaN(v) || double.IsInfinity(v))
            {
                v = 0;
            }

            return v;

        }


        /// <summary>
        /// Gives each unmarked m_pow_pr row of the year-r m_tax rows a score c. The row's d²h is
        /// standardised with the arodes_int_num totals from m_sum_pow_pr (mean s_d2h/ld, sample
        /// deviation from s_d2h_2), and a Box–Muller normal draw is subtracted. ld 4, s_d2h 40 and
        /// s_d2h_2 500 give mean 10 and std ≈ 5.77, so d²h 16 gives 1.04; a draw of 0.5 leaves c =
        /// 0.54.
        /// </summary>
        private static void OblWskC(OleDbConnection conn, int r)
        {
            Random rnd = new Random();

            OleDbDataReader Dr = null;

            OleDbCommand selLdCmd = new OleDbCommand("SELECT m_sum_pow_pr.arodes_int_num, gat, wiek, nr, ld, s_d2h, s_d2h_2, d, h FROM m_tax INNER JOIN (m_sum_pow_pr INNER JOIN m_pow_pr ON m_sum_pow_pr.arodes_int_num = m_pow_pr.arodes_int_num) ON m_tax.arodes_int_num = m_sum_pow_pr.arodes_int_num WHERE (r1 = " + r.ToString() + " OR r2 = " + r.ToString() + ") AND ru IS NULL AND rs IS NULL ORDER BY m_tax.arodes_int_num, nr;", conn);

            OleDbCommand psUpdateCmd = new OleDbCommand("UPDATE m_pow_pr SET c = @c\r\n" +
"                    WHERE arodes_int_num = @ain AND nr = @nr;", conn);

            OleDbParameter updatecpar = new OleDbParameter("@c", OleDbType.Double);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);
            OleDbParameter updatenrpar = new OleDbParameter("@nr", OleDbType.Integer);

            psUpdateCmd.Parameters.Add(updatecpar);
            psUpdateCmd.Parameters.Add(updateainpar);
            psUpdateCmd.Parameters.Add(updatenrpar);

            Dr = selLdCmd.ExecuteReader();

            while (Dr.Read())
            {
                int ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                int nr = (Dr["nr"] != DBNull.Value) ? (int)Dr["nr"] : 0;
                string gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                int w = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                double pok = (Dr["d"] != DBNull.Value) ? (double)Dr["d"] : 0;
                double poh = (Dr["h"] != DBNull.Value) ? (double)Dr["h"] : 0;
                int n = (Dr["ld"] != DBNull.Value) ? (int)Dr["ld"] : 0;
                double s1 = (Dr["s_d2h"] != DBNull.Value) ? (double)Dr["s_d2h"] : 0;
                double s2 = (Dr["s_d2h_2"] != DBNull.Value) ? (double)Dr["s_d2h_2"] : 0;

                // ld is at least 1 here, since m_sum_pow_pr only has rows built from counted
                // groups. A single row gets std 0 and so a standardised value of 0.
                double mean = s1 / n;
                // jedno drzewo - bez rozrzutu, jak w OblWskCw
                double std = (n == 1) ? 0 : Math.Sqrt((s2 - s1 * s1 / n) / (n - 1));

                double f = rnd.NextDouble();
                double g = rnd.NextDouble();

                double nor;
                // Odd and even nr take the cosine and sine forms of the transform, but each row
                // draws its own f and g.
                if (IsOdd(nr))
                    nor = Math.Sqrt(-2 * Math.Log(f)) * Math.Cos(2 * Math.PI * g);
                else
                    nor = Math.Sqrt(-2 * Math.Log(f)) * Math.Sin(2 * Math.PI * g);

                // obliczenie C dla drzewa
                double aa = (std == 0) ? 0 : (pok * pok * poh - mean) / std;

                // Subtracting the draw adds randomness to the ranking, so rows with equal
                // standardised values can order differently from year to year.
                double c = aa - nor;

                updatecpar.Value = c;
                updateainpar.Value = ain;
                updatenrpar.Value = nr;
                psUpdateCmd.ExecuteNonQuery();
            }
            Dr.Close();

        }


        /// <summary>
        /// Scores every unmarked row of przedr = 'T' m_tax rows with nw &gt; 0 into cw, the order
        /// DrzPos marks in. The method is the same as OblWskC, except that the draw is clipped to
        /// ±3 and a per-gat constant is subtracted.
        /// </summary>
        private static void OblWskCw(OleDbConnection conn)
        {
            Random rnd = new Random();

            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;

            // Clearing cw first leaves no row with a cw from an earlier pass.
            string psR = "UPDATE m_pow_pr\r\n" +
"                    SET cw = NULL;";
            cmd.CommandText = psR;
            cmd.ExecuteNonQuery();

            OleDbDataReader Dr = null;

            OleDbCommand selLdCmd = new OleDbCommand("SELECT m_sum_pow_pr.arodes_int_num, gat, wiek, nr, ld, s_d2h, s_d2h_2, d, h\r\n" +
"                    FROM m_tax INNER JOIN (m_sum_pow_pr INNER JOIN m_pow_pr ON \r\n" +
"                    m_sum_pow_pr.arodes_int_num = m_pow_pr.arodes_int_num) ON\r\n" +
"                    m_tax.arodes_int_num = m_sum_pow_pr.arodes_int_num\r\n" +
"                    WHERE przedr = 'T' AND nw > 0 AND ru IS NULL AND rs IS NULL\r\n" +
"                    ORDER BY m_tax.arodes_int_num, nr ", conn);

            OleDbCommand psUpdateCmd = new OleDbCommand("UPDATE m_pow_pr SET cw = @cw\r\n" +
"                    WHERE arodes_int_num = @ain AND nr = @nr;", conn);

            OleDbParameter updatecpar = new OleDbParameter("@cw", OleDbType.Double);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);
            OleDbParameter updatenrpar = new OleDbParameter("@nr", OleDbType.Integer);

            psUpdateCmd.Parameters.Add(updatecpar);
            psUpdateCmd.Parameters.Add(updateainpar);
            psUpdateCmd.Parameters.Add(updatenrpar);

            Dr = selLdCmd.ExecuteReader();

            while (Dr.Read())
            {
                int ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                int nr = (Dr["nr"] != DBNull.Value) ? (int)Dr["nr"] : 0;
                string gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                int w = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                double pok = (Dr["d"] != DBNull.Value) ? (double)Dr["d"] : 0;
                double poh = (Dr["h"] != DBNull.Value) ? (double)Dr["h"] : 0;
                double n = (Dr["ld"] != DBNull.Value) ? (int)Dr["ld"] : 0;
                double s1 = (Dr["s_d2h"] != DBNull.Value) ? (double)Dr["s_d2h"] : 0;
                double s2 = (Dr["s_d2h_2"] != DBNull.Value) ? (double)Dr["s_d2h_2"] : 0;
                double mean = s1 / n;

                double std;
                if (Math.Round(n) == 1)
                    std = 0;
                else
                    std = Math.Sqrt((s2 - s1 * s1 / n) / (n - 1));

                double f = rnd.NextDouble();
                double g = rnd.NextDouble();

                double nor;
                if (IsOdd(nr))
                    nor = Math.Sqrt(-2 * Math.Log(f)) * Math.Cos(2 * Math.PI * g);
                else
                    nor = Math.Sqrt(-2 * Math.Log(f)) * Math.Sin(2 * Math.PI * g);

                // Clipping keeps one extreme draw from deciding a row's place.
                if (nor > 3) nor = 3;
                if (nor < -3) nor = -3;

                double aa;
                // A std of up to 0.5 rounds to 0 (Math.Round rounds halves to even), and such a
                // group gets a standardised value of 0.
                if (Math.Round(std) == 0)
                    aa = 0;
                else
                    aa = (pok * pok * poh - mean) / std;

                double c = aa - nor;

                // Subtracting cwsp shifts each gat's scores by its own constant, so in DrzPos's
                // ascending cw order a gat with cwsp 2 tends to be picked before one with 0.4. DB
                // at w 100 uses 1 + 0.05*10 = 1.5.
                double cwsp = 2;

                switch (gat)
                {
                    case "ŚW":
                    case "SW":
                        cwsp = 0.4;
                        break;

                    case "JD":
                        cwsp = 0.6;
                        break;

                    case "DG":
                        cwsp = 0.8 + 0.05 * Math.Sqrt(w);
                        break;

                    case "BKK":
                    case "BK":
                        cwsp = 0.4;
                        break;

                    case "DB":
                    case "DB.S":
                    case "DB.B":
                    case "DB.C":
                    case "JS":
                        cwsp = 1 + 0.05 * Math.Sqrt(w);
                        break;

                    case "LP":
                    case "WZ":
                    case "GB":
                        cwsp = 0.4;
                        break;

                    case "JW":
                    case "KL":
                        cwsp = 0.8;
                        break;

                    case "JRZ":
                    case "CZR":
                    case "AK":
                    case "KSZ":
                        cwsp = 1.2;
                        break;

                    case "OL":
                    case "OL.Z":
                    case "OL.S":
                        cwsp = 1.7;
                        break;
                }

                c = c - cwsp;

                updatecpar.Value = c;
                updateainpar.Value = ain;
                updatenrpar.Value = nr;
                psUpdateCmd.ExecuteNonQuery();
            }
            Dr.Close();

        }

        /// <summary>
        /// Runs ten passes. Each pass first picks nw rows to mark rs (LdPos, OblWskCw, DrzPos) and
        /// refreshes the totals and zag_g. For m_tax rows whose r1 or r2 equals obr it then picks
        /// nu rows to mark ru (LdWyc, OblWskC, PanOpan, DrzWyc), refreshes again, and grows every
        /// unmarked row with Przyrost. Each call reads what the one before it wrote.
        /// </summary>
        private static void Obroty(OleDbConnection conn, BackgroundWorker worker)
        {
            // Progress is (obr − 1)*10 + k/1.2 truncated to int, so sub-steps k = 1..12 cover
            // 0..10 within a pass; obr 10 with k 12 reports 100.
            double podkrokiNaProcent = 1.2;

            // obr is passed on as the offset r; it is also the value that DrzPos and DrzWyc store
            // in rs and ru.
            for (int obr = 1; obr <= 10; obr++)
            {
                //  LdPos  -   Wyznaczenie liczby drzew przeznaczonych do posuszu w danym roku
                LdPos(conn, obr);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 1 / podkrokiNaProcent), USER_STATE);

                // OblWskCw - Właściwe obliczenie współczynnika cech drzew uwzgl. w powierzchini
                OblWskCw(conn);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 2 / podkrokiNaProcent), USER_STATE);

                // DrzPos  - Wybór drzew przeznaczonych do posuszony
                DrzPos(conn, obr);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 3 / podkrokiNaProcent), USER_STATE);

                // sumPowPr - Wyliczenie właściwych sumy dla gatunków i powierzchni
                sumPowPr(conn);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 4 / podkrokiNaProcent), USER_STATE);

                // OblZag - Obliczenie stanu zagęszczenia 
                OblZag(conn, obr);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 5 / podkrokiNaProcent), USER_STATE);

                // LDWyc - Wyliczenie liczby drzew przeznaczonych na prześwietlenie i pielęgnowanie 
                LdWyc(conn, obr);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 6 / podkrokiNaProcent), USER_STATE);

                // OblWskC - Obliczenie współczynników cech drzew uwzględnionych w powierzchni - uwzględnienie rozrzutu wokół wartości średnich 
                OblWskC(conn, obr);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 7 / podkrokiNaProcent), USER_STATE);

                // PanOpan - Określenie proporcji poszczególnych tendencji w pielęgnowaniu drzewostanu
                PanOpan(conn, obr);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 8 / podkrokiNaProcent), USER_STATE);

                // DrzWyc - Wytypowanie tendencji w danym roku na poszczególnych drzewach
                DrzWyc(conn, obr);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 9 / podkrokiNaProcent), USER_STATE);

                // sumPowPr - Wyliczenie właściwych sum dla gatunków i powierzchni
                sumPowPr(conn);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 10 / podkrokiNaProcent), USER_STATE);

                // OblZag - Obliczenie stanu zagęszczenia 
                OblZag(conn, obr);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 11 / podkrokiNaProcent), USER_STATE);

                // Przyrost - obliczenie przyrostu na postawie zaproponowanej wyżej tendencji
                Przyrost(conn, obr);
                //  Obsługa paska postępu
                worker.ReportProgress((int)((obr - 1) * 10 + 12 / podkrokiNaProcent), USER_STATE);
            }

        }



        /// <summary>
        /// Sets w100 = 1 on the largest-d unmarked rows of each (arodes_int_num, gat, wiek) group
        /// of przedr = 'T' m_tax rows, then rebuilds m_sum_pow_pr_w100 from just those rows.
        /// </summary>
        private static void dh100(OleDbConnection conn, int r)
        {
            OleDbDataReader Dr = null;

            // Zerowanie w100 
            OleDbCommand cmd = new OleDbCommand("UPDATE m_pow_pr SET w100 = 0;", conn);
            cmd.ExecuteNonQuery();

            OleDbCommand selDrzCmd = new OleDbCommand(
@"SELECT m_tax.arodes_int_num, aa, ld, nr, m_pow_pr.gat, m_pow_pr.wiek, d, h 
                    FROM (m_tax INNER JOIN (m_sum_pow_pr_gat INNER JOIN m_pow_pr ON 
                    m_sum_pow_pr_gat.arodes_int_num = m_pow_pr.arodes_int_num AND
                    m_sum_pow_pr_gat.gat = m_pow_pr.gat AND
                    m_sum_pow_pr_gat.wiek = m_pow_pr.wiek)
                    ON m_tax.arodes_int_num = m_pow_pr.arodes_int_num)
                    WHERE ru IS NULL AND rs IS NULL and przedr = 'T'
                    ORDER BY m_tax.arodes_int_num, m_pow_pr.gat, m_pow_pr.wiek, d DESC;", conn);

            OleDbCommand ldUpdCmd = new OleDbCommand(
@"UPDATE m_pow_pr SET w100 = @w100
                    WHERE arodes_int_num = @ain AND nr = @nr;", conn);

            OleDbParameter updatew100par = new OleDbParameter("@w100", OleDbType.Integer);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);
            OleDbParameter updatenrpar = new OleDbParameter("@nr", OleDbType.Integer);

            ldUpdCmd.Parameters.Add(updatew100par);
            ldUpdCmd.Parameters.Add(updateainpar);
            ldUpdCmd.Parameters.Add(updatenrpar);

            int ain, nr,w;
            int ind = 0;
            int i = 0;
            int ile100 = 0;
            int w1 = 0;
            string gat;
            string gat1 = "";

            Dr = selDrzCmd.ExecuteReader();

            while (Dr.Read())
            {
                ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                nr = (Dr["nr"] != DBNull.Value) ? (int)Dr["nr"] : 0;
                gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                w = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                int ld = (Dr["ld"] != DBNull.Value) ? (int)Dr["ld"] : 0;
                double aa = (Dr["aa"] != DBNull.Value) ? (double)Dr["aa"] : 0;

                // Groups are detected by a change in any of the three keys, which relies on the
                // ORDER BY; d DESC puts the largest rows first.
                if (ain != i || gat != gat1 || w != w1)
                {
                    ind = 0;
                    i = ain;
                    gat1 = gat;
                    w1 = w;
                    // round(100*aa) rows are marked, at least 1 and only 1 when that exceeds the
                    // group's ld. aa 0.036 marks the 4 largest, but a group of 3 rows marks just
                    // 1.
                    ile100 = (int)Math.Round(100.0 * aa);

                    if(ile100==0)
                        ile100=1;

                    if (ile100 > ld)
                        ile100 = 1;
                }

                if (ind < ile100)
                {
                    updatew100par.Value = 1;
                    updateainpar.Value = ain;
                    updatenrpar.Value = nr;
                    ldUpdCmd.ExecuteNonQuery();
                    ind++;
                }


            }

            // The totals use the same filters as sumPowPr plus w100 = 1.
            string[] sqlseq = {"delete from m_sum_pow_pr_w100",
                                "INSERT INTO m_sum_pow_pr_w100\r\n" +
                                "                    (arodes_int_num, gat, wiek, ld, s_d2, s_d2h)\r\n" +
                                "                    SELECT arodes_int_num, gat, wiek, COUNT(*), SUM(d*d), SUM(d*d*h)\r\n" +
                                "                    FROM m_pow_pr\r\n" +
                                "                    WHERE d>0 AND h>0 AND ru IS NULL AND rs IS NULL AND w100 = 1 \r\n" +
                                "                    GROUP BY arodes_int_num, gat, wiek;"};

            var count = sqlseq.Length;
            for (int j = 0; j < count; j++)
            {
                cmd.CommandText = sqlseq[j];
                cmd.ExecuteNonQuery();
            }

        }




        /// <summary>
        /// Grows each unmarked row of the przedr = 'T' m_tax rows by one step. For each
        /// (arodes_int_num, gat, wiek) group it derives hg, dg, a Bi from hg at wiek + r, and the
        /// factors WH, Ws, gamma and omega. It then raises each row's d and h and recomputes v.
        /// </summary>
        private static void Przyrost(OleDbConnection conn, int r)
        {
            OleDbDataReader Dr = null;
            OleDbCommand selDrzCmd = new OleDbCommand(
@"SELECT m_tax.arodes_int_num, aa, zag_g, ld, s_d2, s_d2h, nr, m_pow_pr.gat, m_pow_pr.wiek, d, h 
                    FROM (m_tax INNER JOIN (m_sum_pow_pr_gat INNER JOIN m_pow_pr ON 
                    m_sum_pow_pr_gat.arodes_int_num = m_pow_pr.arodes_int_num AND
                    m_sum_pow_pr_gat.gat = m_pow_pr.gat AND
                    m_sum_pow_pr_gat.wiek = m_pow_pr.wiek)
                    ON m_tax.arodes_int_num = m_pow_pr.arodes_int_num)
                    WHERE ru IS NULL AND rs IS NULL and przedr = 'T'
                    ORDER BY m_tax.arodes_int_num;", conn);

            OleDbCommand ldUpdCmd = new OleDbCommand(
@"UPDATE m_pow_pr SET d = @d, h = @h, v = @vq
                    WHERE arodes_int_num = @ain AND nr = @nr;", conn);

            OleDbParameter updateDpar = new OleDbParameter("@d", OleDbType.Double);
            OleDbParameter updateHpar = new OleDbParameter("@h", OleDbType.Double);
            OleDbParameter updateVpar = new OleDbParameter("@vq", OleDbType.Double);
            OleDbParameter updateainpar = new OleDbParameter("@ain", OleDbType.Integer);
            OleDbParameter updatenrpar = new OleDbParameter("@nr", OleDbType.Integer);

            ldUpdCmd.Parameters.Add(updateDpar);
            ldUpdCmd.Parameters.Add(updateHpar);
            ldUpdCmd.Parameters.Add(updateVpar);
            ldUpdCmd.Parameters.Add(updateainpar);
            ldUpdCmd.Parameters.Add(updatenrpar);


            int ain, nr, w;
            int i = 0;
            int w1 = 0, ld;
            string gat;
            string gat1="";

            double aa, zg;
            double hg = 0;
            double dg = 0;

            double s_d2,s_d2h, v;

            int w13 = 0;
            double Bi = 0;
            double WH = 0;
            double Ws = 0;
            double geq = 0;
            double om = 0;
            int wmgs = 0;

            Dr = selDrzCmd.ExecuteReader();

            while (Dr.Read())
            {
                ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                nr = (Dr["nr"] != DBNull.Value) ? (int)Dr["nr"] : 0;
                gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                w = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                aa = (Dr["aa"] != DBNull.Value) ? (double)Dr["aa"] : 0;
                s_d2 = (Dr["s_d2"] != DBNull.Value) ? (double)Dr["s_d2"] : 0;
                s_d2h = (Dr["s_d2h"] != DBNull.Value) ? (double)Dr["s_d2h"] : 0;
                ld = (Dr["ld"] != DBNull.Value) ? (int)Dr["ld"] : 0;
                zg = (Dr["zag_g"] != DBNull.Value) ? (double)Dr["zag_g"] : 0;
                double d = (Dr["d"] != DBNull.Value) ? (double)Dr["d"] : 0;
                double h = (Dr["h"] != DBNull.Value) ? (double)Dr["h"] : 0;

                // Rows are ordered only by arodes_int_num, so a group's rows may arrive split up
                // and its factors be recomputed. The inputs are the same across the group, so the
                // values are too.
                if (ain != i || gat != gat1 || w != w1)
                {
                    i = ain;
                    gat1 = gat;
                    w1 = w;
                    // hg is the d²-weighted mean of h and dg the quadratic mean of d: ld 4, s_d2
                    // 1600 and s_d2h 28800 give hg 18 and dg 20.
                    hg = s_d2 != 0 ? s_d2h / s_d2 : 0;
                    dg = ld != 0 ? Math.Sqrt(s_d2 / ld) : 0;

                    Bi = Bonitacja(gat1, w1 + r, hg);

                    w13 = GetBreastHeightAge(gat1, w1 + r, Bi);

                    Ws = WsD(gat1, w13, Bi, dg);
                    WH = WsH(gat1, w1 + r, Bi, zg);
                    // The height factor is held between 1 and 1.07.
                    if (WH > 1.07) WH = 1.07;
                    if (WH < 1) WH = 1;

                    geq = gamma(gat1, w1 + r, w13, wmgs, Bi, zg, dg);

                    om = omega(gat1, dg, Bi);
                }
                double dt, ht;
                // Below d 7 the diameter uses the height factor. Otherwise it is d*Ws*(gamma −
                // omega*(dg − d)), which, when omega > 0, lowers the factor for rows thinner than
                // dg and raises it for thicker ones. The result is kept between d and d + 0.3: d 5
                // with WH 1.07 gives 5.35, cut to 5.3.
                if (d < 7)
                    dt = d * WH;
                else
                    dt = d * Ws * (geq - om * (dg - d));

                if (dt < d)
                    dt = d;
                if (dt > d + 0.3)
                    dt = d + 0.3;

                // ht is at least h + 0.05: h 18 with WH 1.02 gives 18.36, while WH 1 gives 18.05.
                ht = h * WH;
                if (ht < h + 0.05) ht = h + 0.05;

                // Volume uses the group's dg and hg as Dx and Hx, the same values the factors were
                // derived from.
                v = Miazszosc(gat1, dt, ht, dg, hg);


                updateDpar.Value = dt;
                updateHpar.Value = ht;
                updateVpar.Value = v;
                updateainpar.Value = ain;
                updatenrpar.Value = nr;
                ldUpdCmd.ExecuteNonQuery();
            }
            Dr.Close();
        }

        /// <summary>
        /// Computes d100 from the gat curves, splits nlp into nl and np in the ratio Odl : Odp, and
        /// builds a histogram of offsets in classes of width delta, going down from about 3*Odp.
        /// Counts above zero come from np, the class around zero mixes nl and np, and counts below
        /// zero come from nl. Dom is the shift that makes the quadratic mean of (Dom + midpoint)
        /// over the counted rows equal d100.
        /// </summary>
        private static void Piersnice(string gt, int wi, double Bi, double zag, double nlp, 
                                      out double d100, out double Dom, out double nl, out double np, out double Odl, out double Odp)
        {
            double a, b, zg, d, s1, s2;
            int w13, k;
            double[] granice = new double[100];
            double[] srodki = new double[100];
            double[] ldKl = new double[100];
            double xDol, xGor;

            // zg is clamped to 0.5..1, so values outside that range do not move d further.
            zg = zag;
            if (zg > 1) zg = 1;
            if (zg < 0.5) zg = 0.5;
            a = -15.9 + 9.2 * Math.Sqrt(Bi);
            b = 10 + 1.5 * Bi;

            switch (gt)
            {
                case "SW":
                case "ŚW":
                    a = -2 + 7.5 * Math.Sqrt(Bi);
                    b = 22 + Bi;
                    break;
                case "JD":
                    a = 2.8 * Math.Pow(Bi, 0.8);
                    b = 11 * Math.Sqrt(Bi);
                    break;
                case "BK":
                case "JW":
                    a = 6.7 * Math.Sqrt(Bi);
                    b = 11 * Math.Sqrt(Bi);
                    break;
                case "BRZ":
                case "BRZ.O":
                    a = 12 + 0.8 * Bi;
                    b = 18 + 0.8 * Bi;
                    break;
                case "OL":
                case "OL.S":
                case "OL.Z":
                case "OS":
                    a = 14 + 0.9 * Bi;
                    b = 16 + 1.2 * Bi;
                    break;
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                    a = 9.5 * Math.Sqrt(Bi) - 14;
                    b = 12 + 1.4 * Bi;
                    break;
                case "MD":
                    a = 8 + Bi;
                    b = 17 + 1.1 * Bi;
                    break;
                case "DG":
                    a = -16 + (1.708 - 0.0055 * Bi) * Bi;
                    b = 1.5 * a;
                    break;
            }
            // d equals a when zg is 1 and moves toward b as zg falls, reaching a + 0.293(b − a) at
            // the 0.5 floor.
            d = a + (b - a) * (1 - Math.Sqrt(zg));
            w13 = GetBreastHeightAge(gt, wi, Bi);
            d100 = d * GetDiameterRatio(gt, w13);
            double udz = 1;
            OdlOdp(gt, d100, out Odl, out Odp);
            // For SO with d100 30, Odl ≈ 2.28 and Odp ≈ 4.15, so nlp 540 splits into nl =
            // round(540*2.28/6.43) = 192 and np = 348.
            nl = (int)Math.Round(nlp * Odl / (Odl + Odp));
            np = nlp - nl;
            s1 = 0;
            s2 = 0;
            double ld = 0;
            // Only the ldMax = min(100, nlp) largest offsets are counted; with nlp 540 that is
            // 100.
            double ldMax = Math.Round(100 * udz);
            if (ldMax > nlp) ldMax = nlp;
            double delta;
            // Class width is 1 when 3(Odl + Odp) exceeds 23, and 0.5 otherwise; the SO example
            // gives 19.3, so 0.5.
            if (3 * (Odl + Odp) > 23)
                delta = 1;
            else
                delta = 0.5;

            k = 1;
            // The top bound is the integer part of 3*Odp plus 1 (13 in the SO example). Bounds are
            // divided by Odp to get the arguments for PKNorm.
            granice[k] = (int)(3 * Odp) + 1;
            xGor = granice[k] / Odp;

            while (granice[k] - delta > 0 && ld < ldMax)
            {
                granice[k + 1] = granice[k] - delta;
                xDol = granice[k + 1] / Odp;
                srodki[k] = granice[k] - delta / 2;
                // PKNorm returns at most 0.5, so 2*np*PKNorm summed over all classes above zero
                // comes to about np.
                ldKl[k] = Math.Round(2 * np * PKNorm(xDol, xGor));
                ld = ld + ldKl[k];
                s1 = s1 + srodki[k] * ldKl[k];
                s2 = s2 + srodki[k] * srodki[k] * ldKl[k];
                xGor = xDol;
                k = k + 1;
            }

            if (ld < ldMax)
            {
                granice[k + 1] = granice[k] - delta;
                xDol = granice[k + 1] / Odp;
                srodki[k] = granice[k] - delta / 2;
                // The class spanning zero takes its part below zero from nl and its part above
                // zero from np.
                ldKl[k] = Math.Round(2 * (PKNorm(xDol, 0) * nl + PKNorm(0, xGor) * np));
                ld = ld + ldKl[k];
                s1 = s1 + srodki[k] * ldKl[k];
                s2 = s2 + srodki[k] * srodki[k] * ldKl[k];
                xGor = xDol;
                k = k + 1;
            }

            // The loop stops once ldMax is reached or the previous class has rounded to 0.
            while (ld < ldMax && ldKl[k - 1] > 0)
            {
                granice[k + 1] = granice[k] - delta;
                xDol = granice[k + 1] / Odl;
                srodki[k] = granice[k] - delta / 2;
                ldKl[k] = Math.Round(2 * PKNorm(xDol, xGor) * nl);
                ld = ld + ldKl[k];
                s1 = s1 + srodki[k] * ldKl[k];
                s2 = s2 + srodki[k] * srodki[k] * ldKl[k];
                xGor = xDol;
                k = k + 1;
            }

            k = k - 1;

            // Any overshoot is taken back from the last class counted, so ld ends at exactly
            // ldMax.
            if (ld > ldMax)
            {
                s1 = s1 - (ld - ldMax) * srodki[k];
                s2 = s2 - (ld - ldMax) * srodki[k] * srodki[k];
                ld = ldMax;
            }

            // Keeps the averages below defined when no class received any count.
            if (ld < 1)
            {
                ld = 1;
            }

            s1 = s1 / ld;
            s2 = s2 / ld;
            // Dom solves mean((Dom + x)²) = d100², that is Dom² + 2·s1·Dom + s2 = d100², taking
            // the positive root.
            Dom = Math.Sqrt(s1 * s1 - s2 + d100 * d100) - s1;

        }

        /// <summary>
        /// Returns Odl and Odp, which Piersnice and Rozklad multiply by normal values below and
        /// above dom respectively. Both come from per-gat curves of Dx. By default, Dx 30 gives Odl
        /// (30/14.45)² ≈ 4.31, capped to 4, and Odp (30/13.2)² ≈ 5.17, capped to 5.
        /// </summary>
        private static void OdlOdp(string gat, double Dx, out double Odl, out double Odp)
        {
            Odl = sqr(Dx / (9.5 + 0.165 * Dx));
            Odp = sqr(Dx / (7.2 + 0.2 * Dx));

            switch (gat)
            {
                case "BK":
                case "BKK?":
                case "JW":
                    Odl = sqr(Dx / (17 + 0.165 * Dx)) + 0.5;
                    Odp = sqr(Dx / (10 + 0.23 * Dx)) + 0.5;
                    break;
                case "BRZ":
                case "BRZ.O":
                    Odl = sqr(Dx / (12 + 0.26 * Dx));
                    Odp = sqr(Dx / (12 + 0.16 * Dx));
                    break;
                case "OL":
                case "OLSZ":
                case "OLS":
                    Odl = sqr(Dx / (13 + 0.23 * Dx)) + 0.3;
                    Odp = sqr(Dx / (12 + 0.22 * Dx)) + 0.5;
                    break;
                case "DG":
                    Odl = sqr(Dx / (6 + 0.2 * Dx));
                    Odp = sqr(Dx / (13 + 0.35 * Dx));
                    break;
                case "JD":
                    Odl = sqr(Dx / (23 + 0.22 * Math.Pow(Dx, 0.6))) + 0.6;
                    Odp = sqr(Dx / (15 + 0.2 * Math.Pow(Dx, 0.9))) + 1.2;
                    break;
                case "SO":
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                    Odl = sqr(Dx / (13 + 0.26 * Dx)) + 0.2;
                    Odp = sqr(Dx / (8 + 0.28 * Dx)) + 0.8;
                    break;
                case "ŚW":
                case "SW":
                    Odl = sqr(Dx / (15.67 + 0.17 * Dx));
                    Odp = sqr(Dx / (7.26 + 0.29 * Dx));
                    break;
                case "MD":
                    Odl = sqr(Dx / (16 + 0.18 * Dx)) + 0.3;
                    Odp = sqr(Dx / (12 + 0.22 * Dx)) + 0.5;
                    break;
            }

            // Caps apply to every gat, after any added constants.
            if (Odl > 4) Odl = 4;
            if (Odp > 5) Odp = 5;

        }

        /// <summary>
        /// Returns half the erf difference between a and b, or half the sum when they lie on
        /// opposite sides of zero. erf is only ever called with non-negative arguments here.
        /// PKNorm(0, 20) = (1 − 0)/2 = 0.5, the most one side of zero can give.
        /// </summary>
        private static double PKNorm(double a, double b)
        {
            double PK = 0;

            if (a >= 0 && b >= 0)
            {
                if (a <= b)
                    PK = (erf(b) - erf(a)) / 2;
                else
                    PK = (erf(a) - erf(b)) / 2;
            }
            else if (a <= 0 && b <= 0)
            {
                if (a < b)
                    PK = (erf(-a) - erf(-b)) / 2;
                else
                    PK = (erf(-b) - erf(-a)) / 2;
            }
            else
                PK = (erf(Math.Abs(a)) + erf(Math.Abs(b))) / 2;


            return PK;

        }

        /// <summary>
        /// Returns 1 for x above 13. Otherwise x is divided by √2 and evaluated with a nested
        /// continued fraction when the scaled value exceeds 1.1, or with a nested power series
        /// below that. erf(0) = 0, because the series result is multiplied by x.
        /// </summary>
        private static double erf(double x)
        {
            double d, s1;
            if (x > 13)
                d = 1;
            else
            {
                x = x / Math.Sqrt(2);

                // The fraction is built from the innermost level outward; each step adds x and
                // divides a constant by the result.
                if (x > 1.1)
                {
                    d = x + 1;
                    d = d / x;
                    d = x + d;
                    d = 3.0 / d;
                    d = x + d;
                    d = 2.5 / d;
                    d = x + d;
                    d = 2.0 / d;
                    d = x + d;
                    d = 1.5 / d;
                    d = x + d;
                    d = 1.0 / d;
                    d = x + d;
                    d = 0.5 / d;
                    d = x + d;
                    s1 = Math.Exp(x * x);
                    d = d * s1;
                    d = d * 1.77245385;
                    d = 1.0 / d;
                    d = 1.0 - d;
                }
                else
                {
                    // Horner-style evaluation in powers of −x², finished by multiplying by 2x.
                    s1 = -x * x;
                    d = (s1 / 90.0 + 1.0 / 11.0) * s1;
                    d = d / 5.0 + 1.0 / 9.0;
                    d = d * s1 / 4.0 + 1.0 / 7.0;
                    d = d * s1 / 3.0 + 0.2;
                    d = d * s1 / 2.0 + 1.0 / 3;
                    d = d * s1 + 1.0;
                    d = d * x * 2;
                    d = d / 1.77245385;
                }

            }


            return d;
        }

       
        /// <summary>
        /// Replaces m_pow_pr with generated rows. Each m_tax_drz row yields nlp rows: the first nl
        /// lie below dom by |normal|*Odl and the rest above it by |normal|*Odp, with the draw
        /// clipped to ±3 and d floored at 1. h comes from the curve through (d100, hg) set by Kwys,
        /// plus ohd times the same draw, floored at 2.
        /// </summary>
        private static void Rozklad(OleDbConnection conn, BackgroundWorker worker)
        {
            string gat;
            int t, wi, pvt, nr;

            double h;
            int ain, nlp;
            double d100, np, dg, hg, be, al, ohd;
            double f, g, nor, dlos;

            double dom, nl, Odl, Odp, d;

            Random rnd = new Random();
            OleDbDataReader Dr = null;

            try
            {   // pobranie danych z tax_drz
                OleDbCommand taxCmd = new OleDbCommand("SELECT m_tax.arodes_int_num, a, \r\n" +
                        "wiek, gat, dom, d100, nl, np, nlp, dg, hg, odl, odp\r\n" +
                        "from m_tax INNER JOIN m_tax_drz \r\n" +
                        "ON m_tax.arodes_int_num = m_tax_drz.arodes_int_num\r\n" +
                        "ORDER BY m_tax.arodes_int_num ", conn);

                // The DELETE runs while the reader is open; it targets m_pow_pr, which the reader
                // does not read.
                Dr = taxCmd.ExecuteReader();

                // wyczyszczenie tabeli powierzchni próbnych
                OleDbCommand cmd = new OleDbCommand("DELETE * from m_pow_pr", conn);
                cmd.ExecuteNonQuery();

                // zdefiniowanie wartości składowych dla wstawienia rekordu do tabeli m_pow_pr
                OleDbCommand insCmd = new OleDbCommand("INSERT INTO m_pow_pr \r\n" +
                                "(arodes_int_num, nr, gat, wiek, d_p, d, h_p, h, v, vt)\r\n" +
                                "VALUES (@ain, @nr, @Gat, @Wiek, @D_p, @D, @H_p, @H, @V, VT)", conn);

                OleDbParameter rozAin = new OleDbParameter("@ain", OleDbType.Integer);
                OleDbParameter rozNr = new OleDbParameter("@nr", OleDbType.Integer);
                OleDbParameter rozGat = new OleDbParameter("@Gat", OleDbType.Char);
                OleDbParameter rozWiek = new OleDbParameter("@Wiek", OleDbType.Integer);
                OleDbParameter rozD_p = new OleDbParameter("@D_p", OleDbType.Double);
                OleDbParameter rozD = new OleDbParameter("@D", OleDbType.Double);
                OleDbParameter rozH_p = new OleDbParameter("@H_p", OleDbType.Double);
                OleDbParameter rozH = new OleDbParameter("@H", OleDbType.Double);
                OleDbParameter rozV = new OleDbParameter("@V", OleDbType.Double);
                OleDbParameter rozVT = new OleDbParameter("@VT", OleDbType.Double);

                insCmd.Parameters.Add(rozAin);
                insCmd.Parameters.Add(rozNr);
                insCmd.Parameters.Add(rozGat);
                insCmd.Parameters.Add(rozWiek);
                insCmd.Parameters.Add(rozD_p);
                insCmd.Parameters.Add(rozD);
                insCmd.Parameters.Add(rozH_p);
                insCmd.Parameters.Add(rozH);
                insCmd.Parameters.Add(rozV);
                insCmd.Parameters.Add(rozVT);

                pvt = 0;
                nr = 0;

                //  Obsługa paska postępu
                OleDbCommand countCmd = new OleDbCommand("SELECT COUNT(m_tax.arodes_int_num) \r\n" +
                        "FROM m_tax INNER JOIN m_tax_drz \r\n" +
                        "ON m_tax.arodes_int_num = m_tax_drz.arodes_int_num;", conn);
                int count = (int)countCmd.ExecuteScalar();
                int i1 = 0;


                while (Dr.Read())
                {
                    //Obsługa paska postępu
                    i1++;

                    if (i1 % 100 == 0)
                    {
                        double ProgressStep = (double)i1 / count;
                        worker.ReportProgress((int)(ProgressStep * 100), USER_STATE);
                    }

                    ain = (Dr["arodes_int_num"] != DBNull.Value) ? (int)Dr["arodes_int_num"] : 0;
                    double a = (Dr["a"] != DBNull.Value) ? (double)Dr["a"] : 0;
                    wi = (Dr["wiek"] != DBNull.Value) ? (int)Dr["wiek"] : 0;
                    gat = (Dr["gat"] != DBNull.Value) ? (string)Dr["gat"] : "";
                    dom = (Dr["dom"] != DBNull.Value) ? (double)Dr["dom"] : 0;
                    d100 = (Dr["d100"] != DBNull.Value) ? (double)Dr["d100"] : 0;
                    nl = (Dr["nl"] != DBNull.Value) ? (int)Dr["nl"] : 0;
                    np = (Dr["np"] != DBNull.Value) ? (int)Dr["np"] : 0;
                    nlp = (Dr["nlp"] != DBNull.Value) ? (int)Dr["nlp"] : 0;
                    dg = (Dr["dg"] != DBNull.Value) ? (double)Dr["dg"] : 0;
                    hg = (Dr["hg"] != DBNull.Value) ? (double)Dr["hg"] : 0;
                    Odl = (Dr["odl"] != DBNull.Value) ? (double)Dr["odl"] : 0;
                    Odp = (Dr["odp"] != DBNull.Value) ? (double)Dr["odp"] : 0;

                    // nr restarts at each new arodes_int_num and keeps counting across its gat
                    // rows, so (arodes_int_num, nr) stays unique for the primary key. This relies
                    // on the ORDER BY.
                    if (pvt != ain)
                    {
                        pvt = ain;
                        nr = 0;
                    }

                    // wi is raised to 4 only for storage, so no generated row gets a wiek below 4.
                    if (wi < 4)
                        wi = 4;


                    // Obliczenie współczynników krzywej Hm - Dm
                    Kwys(gat, d100, hg, out be, out al);
                    // ohd is capped at 2 inside OdWys, so with the draw clipped to ±3 the scatter
                    // moves h by at most ±6.
                    OdWys(gat, d100, hg, out ohd);

                    for (t = 1; t <= nlp; t++)
                    {

                        f = rnd.NextDouble();
                        g = rnd.NextDouble();

                        if (IsOdd(t))
                            nor = Math.Sqrt(-2 * Math.Log(f)) * Math.Cos(2 * Math.PI * g);
                        else
                            nor = Math.Sqrt(-2 * Math.Log(f)) * Math.Sin(2 * Math.PI * g);

                        if (nor > 3) nor = 3;
                        if (nor < -3) nor = -3;

                        // The first nl rows go below dom: dom 25, Odl 2 and a draw of −1.5 give
                        // 22. Later rows go above, so with Odp 4 the same draw gives 31.
                        if (t <= nl)
                            dlos = dom - Math.Abs(nor) * Odl;
                        else
                            dlos = dom + Math.Abs(nor) * Odp;

                        // d never goes below 1, even when dom minus the spread is smaller.
                        if (dlos < 1)
                            d = 1;
                        else
                            d = dlos;

                        // With al and be from Kwys, the curve term gives exactly hg at d = d100
                        // (for hg ≥ 1.4). ohd*nor adds scatter with the same draw that placed d.
                        h = sqr(d / (al + be * d)) + 1.3 + ohd * nor;

                        if (h < 2) h = 2;

                        double v = Miazszosc(gat, d, h, d100, hg);

                        double vt = fVq(d, h, d100, hg, gat, "s");

                        nr++;
                        insCmd.Parameters["@ain"].Value = ain;
                        insCmd.Parameters["@nr"].Value = nr;
                        insCmd.Parameters["@Gat"].Value = gat;
                        insCmd.Parameters["@Wiek"].Value = wi;
                        insCmd.Parameters["@D_p"].Value = d;
                        insCmd.Parameters["@D"].Value = d;
                        insCmd.Parameters["@H_p"].Value = h;
                        insCmd.Parameters["@H"].Value = h;
                        insCmd.Parameters["@V"].Value = v;
                        insCmd.Parameters["@VT"].Value = vt;
                        insCmd.ExecuteNonQuery();
                    }

                }
            }
            finally
            {
                // The reader is closed even when an insert throws, so the connection is not left
                // with an open reader.
                if (Dr != null)
                {
                    Dr.Close();
                }
            }

        }

        /// <summary>
        /// Computes be from per-gat curves of Hx, then al so that h = (d/(al + be*d))² + 1.3 passes
        /// through (Dx, Hx): at d = Dx the bracket is √(Hx − 1.3).
        /// </summary>
        private static void Kwys(string gat, double Dx, double Hx, out double be, out double al)
        {
            be = 0.7445 * Math.Pow(Hx, -0.4531);

            switch (gat)
            {
                case "ŚW":
                case "SW":
                    be = 0.3341 * Math.Pow(Hx, -0.2344);
                    break;

                case "JD":
                    be = 0.2566 * Math.Pow(Hx, -0.142);
                    break;

                case "DB":
                case "DB.S":
                case "DB.B":
                case "DB.C":
                case "AK":
                    be = 0.7895 * Math.Pow(Hx, -0.4696);
                    break;

                case "BK":
                case "BKK":
                case "JW":
                case "JS":
                case "KL":
                    be = 0.6582 * Math.Pow(Hx, -0.4197);
                    break;

                case "GB":
                case "GBM":
                case "WZ":
                case "JRZ":
                case "WB":
                case "IWA":
                case "CZR":
                    be = 0.8992 * Math.Pow(Hx, -0.53);
                    break;

                case "LP":
                case "GL":
                    be = 0.214 * Math.Pow(Hx, -0.0905);
                    break;

                case "DG":
                    be = 0.2822 * Math.Pow(Hx, -0.1979);
                    break;

                case "BRZ":
                case "BRZ.O":
                    be = 0.364043 - 0.0375941 * Math.Sqrt(Hx);
                    break;

                case "OL":
                case "OL.S":
                case "OLS.Z":
                    be = 0.7399 * Math.Pow(Hx, -0.4328);
                    break;

                case "MD":
                    be = 0.6162 * Math.Pow(Hx, -0.4046);
                    break;
            }

            // Hx is raised to 1.4 only after be is computed, which keeps the square root defined;
            // be still uses the raw Hx.
            if (Hx < 1.4) Hx = 1.4;

            al = Dx / Math.Sqrt(Hx - 1.3) - be * Dx;
        }

        /// <summary>
        /// Per-gat scatter ohd, from Hx (JD uses Dx), capped at 2.
        /// </summary>
        private static void OdWys(string gat, double Dx, double Hx, out double ohd)
        {
            ohd = 0.0707 * Math.Pow(Hx, 0.8556);

            switch (gat)
            {
                case "BK":
                case "BKK":
                case "JW":
                    ohd = 0.2842 * Math.Pow(Hx, 0.5507);
                    break;

                case "ŚW":
                case "SW":
                case "DG":
                    ohd = 0.4842 + 0.0379 * Hx;
                    break;

                case "JD":
                    ohd = 0.2613 * Math.Pow(Dx, 0.4476);
                    break;

                case "DB":
                case "DB.B":
                case "DB.S":
                case "DB.C":
                    ohd = 0.12 * Math.Pow(Hx, 0.7513);
                    break;

                case "OL":
                case "LP":
                case "OL.Z":
                case "OL.S":
                    ohd = 0.1566 * Math.Pow(Hx, 0.6327);
                    break;

                case "BRZ":
                case "BRZ.O":
                    ohd = sqr(0.674 + 0.032121 * Hx);
                    break;

                case "MD":
                    ohd = 0.1171 * Math.Pow(Hx, 0.7903);
                    break;

                case "GB":
                case "GBM":
                case "WB":
                    ohd = 0.0985 * Math.Pow(Hx, 0.9026);
                    break;
            }

            if (ohd > 2) ohd = 2;

        }

        /// <summary>
        /// Volume from d, h and the reference values d_prz and h_prz. For d ≥ 7 the converted code
        /// picks e1 and e2, whose product multiplies the constant times d²*h. The converted codes
        /// MD and OS (OS also reached from TP and WB) use their own a and b formulas instead.
        /// Anything below d 7, and any negative result, gives 0.
        /// </summary>
        private static double fVq(double d, double h, double d_prz, double h_prz, string strGrGat, string strTS)
        {
            double e1 = 0;
            double e2 = 0;
            double a = 0, Nm, b, v;
            bool blnTS;
            // blnTS is true only when strTS is one of these thirteen codes; it affects only the BK
            // formula.
            blnTS = (strTS == "BWG" || strTS == "LŁG" || strTS == "BGB" || strTS == "BGŚW" || strTS == "BGW" || strTS == "BMGB"
                || strTS == "BMGŚW" || strTS == "BMGW" || strTS == "LGŚW" || strTS == "LGW" || strTS == "LMGŚW" || strTS == "LMGW"
                || strTS == "OLJG");
            string SpeciesCd = convertSpecies(strGrGat);


            // Below d 7 both factors are 0, and the second switch is skipped as well.
            if (d >= 7)
            {
                switch (SpeciesCd)
                {
                    case "SO":
                        e1 = 1 / (1 + Math.Pow(d / (1.2895 + 0.90645 * d), 4));
                        e2 = Math.Pow((d - 6) / (0.2834 + 0.988 * (d - 6)), 4);
                        break;

                    case "ŚW":
                    case "SW":
                        if (d == 0) break;
                        else
                        {
                            e1 = 0.34 + 0.684 / Math.Sqrt(d);
                            e2 = 1 - 225.73 * Math.Pow(d - 1, -3.2542);
                            break;
                        }

                    case "JD":
                        e1 = 0.4132 + 0.4779 / Math.Sqrt(h_prz) + 0.4426 * Math.Pow(h_prz, -1.6259) * (d_prz - d);
                        e2 = 1 - 559.4519 * Math.Pow(d, -3.5946);
                        break;

                    case "DB":
                        e1 = 0.5441 * Math.Pow(d, -0.0415);
                        e2 = Math.Pow((d - 3) / (0.9549 + 0.9439 * (d - 3)), 4);
                        break;

                    case "BK":
                        if (blnTS)
                        {
                            e1 = 0.5526 * Math.Pow(d_prz, -0.0566) - (0.0001 - 1.6317 / Math.Pow(d_prz, 2)) * (d_prz - d);
                            e2 = 1.2224 - 3.9316 / d;
                        }
                        else
                        {
                            e1 = 0.46 * Math.Pow(d_prz, -0.008) + (0.0059 - 0.0001 * d_prz) * (d_prz - d);
                            e2 = 1.1168 - 48.115 / Math.Pow(d, 2);
                        }
                        break;

                    case "BRZ":
                        double i2 = 0.669802 - 0.07496122 * Math.Log(d);
                        e1 = i2 - (Math.Pow(1.17477 + 0.0008625 * Math.Pow(d_prz, 2), 2) - 1.3) * (1 / d_prz - 1 / d);
                        e2 = 1.03242 - 50.051 / Math.Pow(d, 2.3);
                        break;

                    case "OL":
                        e1 = 0.5755 * Math.Pow(d_prz, -0.0609) - (0.0001 - 0.4561 / Math.Pow(d_prz, 2)) * (d_prz - d);
                        e2 = 1.0207 - 16.613 / Math.Pow(d, 2);
                        break;

                    case "DG":
                        e1 = (0.358 + 0.06 * (h / d - 0.9)) * Math.Pow(h_prz / (h_prz - 1.3), 3.8) - 160 / (d_prz * Math.Pow(h_prz - 1.3, 2));
                        e2 = 1;
                        break;
                }
            }
            else
            {
                e1 = 0;
                e2 = 0;
            }

            // Codes with no case in the first switch leave e1 and e2 at 0, so their volume is 0
            // unless the second switch sets one.
            Nm = e1 * e2;
            v = 0.00007853981633974483 * Math.Pow(d, 2) * h * Nm;

            // These branches replace the factor-based volume with a direct a + b*h or a*h^b form.
            if (d >= 7)
                switch (SpeciesCd)
                {
                    case "MD":
                        a = -0.00202663 + 0.000351243 * d;
                        b = 1.10305 + 0.0938913 * Math.Log(d);
                        v = a * Math.Pow(h, b);
                        break;

                    case "OS":
                        b = 0.0000529644 * Math.Pow(d, 1.88236);
                        if (d > 40)
                            a = -0.729897 + 0.115514 * Math.Sqrt(d);
                        else a = 0;
                        v = a + b * h;
                        break;

                    case "GB":
                        if (d <= 45)
                        {
                            a = 0;
                            b = Math.Pow(-0.016008 + 0.006824 * d, 2);
                        }
                        else
                        {
                            if (d <= 51)
                            {
                                a = -1.47263 + 0.030648 * d;
                                b = -0.033182 + 0.002765 * d;
                            }
                            else
                            {
                                a = -4.10794 + 0.082111 * d;
                                b = 0.068102 + 0.000784 * d;
                            }
                        }
                        v = a + b * h;
                        break;

                    case "TP":
                        a = Math.Pow(-0.123182 + 0.00917243 * d, 2);
                        b = 0.0000439076 * Math.Pow(d, 1.8962);
                        v = a + b * h;
                        break;

                    case "LP":
                        b = 0.0000545466 * Math.Pow(d, 1.85815);
                        if (d > 35)
                            a = Math.Pow(-0.532622 + 0.0163865 * d, 2);
                        else a = 0;
                        v = a + b * h;
                        break;
                }
            else v = 0;

            // Negative volumes from the a + b*h forms are returned as 0.
            if (v < 0) v = 0;

            return v;
        }


        /// <summary>
        /// Bands of ten: w below 11 gives Ia, 11–20 Ib, and so on up to 91–100 Vb, with 101 or more
        /// giving VI; w 45 gives IIIa. bp KO or KDO overrides w.
        /// </summary>
        private static string getKlw(int w, string bp)
        {
            string klw = "";

            if (bp == "KO" || bp == "KDO")
            {
                klw = "KOKDO";
            }
            else
            {
                if (w < 11)
                {
                    klw = "Ia";
                }
                else
                {
                    if (w < 21)
                    {
                        klw = "Ib";
                    }
                    else
                    {
                        if (w < 31)
                        {
                            klw = "IIa";
                        }
                        else
                        {
                            if (w < 41)
                            {
                                klw = "IIb";
                            }
                            else
                            {
                                if (w < 51)
                                {
                                    klw = "IIIa";
                                }
                                else
                                {
                                    if (w < 61)
                                    {
                                        klw = "IIIb";
                                    }
                                    else
                                    {
                                        if (w < 71)
                                        {
                                            klw = "IVa";
                                        }
                                        else
                                        {
                                            if (w < 81)
                                            {
                                                klw = "IVb";
                                            }
                                            else
                                            {
                                                if (w < 91)
                                                {
                                                    klw = "Va";
                                                }
                                                else
                                                {
                                                    if (w < 101)
                                                    {
                                                        klw = "Vb";
                                                    }
                                                    else
                                                    {
                                                        klw = "VI";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return klw;
        }

        /// <summary>
        /// Returns 5..10 by wi: below 40 gives 5, 40–45 6, 46–52 7, 53–60 8, 61–69 9, and 70 or
        /// more 10. etatPow and etatPowRok add it to 1 + j to get r2.
        /// </summary>
        private static int Ok(int wi)
        {
            int rest = 10;
            if (wi < 70) rest = 9;
            if (wi < 61) rest = 8;
            if (wi < 53) rest = 7;
            if (wi < 46) rest = 6;
            if (wi < 40) rest = 5;
            return rest;
        }

        /// <summary>
        /// Folds codes onto the base codes that fVq's switches test (SO.B → SO, GB → DB, WB → OS);
        /// any other code is returned unchanged.
        /// </summary>
        private static string convertSpecies(string strSpeciesCd)
        {
            string SpeciesCd = strSpeciesCd;

            switch (strSpeciesCd)
            {
                case "SO.B":
                case "SO.C":
                case "SO.S":
                case "SO.WE":
                case "SO.K":
                case "SO.L":
                    SpeciesCd = "SO";
                    break;
                case "DB.S":
                case "DB.B":
                case "DB.C":
                case "JS":
                    SpeciesCd = "DB";
                    break;
                case "AK":
                    SpeciesCd = "BRZ";
                    break;
                case "KL":
                case "JKL":
                case "LP":
                    SpeciesCd = "BK";
                    break;
                case "WZ":
                case "GB":
                    SpeciesCd = "DB";
                    break;
                case "TP":
                case "WB":
                    SpeciesCd = "OS";
                    break;
            }

            return SpeciesCd;

        }    

    }
}

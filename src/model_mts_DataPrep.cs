/*
 * Copies the stands of the whole district, or of the sub-area set in FormMain.nrObr, from f_arodes
 * into m_tax, then runs a fixed sequence of updates and one insert over that table on the same
 * connection. The main species fields and the przedr flag are filled on m_tax itself, and
 * m_tax_drz gets its species rows by joining on m_tax. That is why the first insert must run
 * before the sequence, and why the district filter is not repeated later. Progress goes to the
 * worker before each statement of the sequence.
 */
using System;
using System.Data.OleDb;
using System.ComponentModel;

namespace modele
{
    partial class model_mts
    {
        private static void DataPrep(OleDbConnection conn, BackgroundWorker worker)
        {
            // Wstępne obliczenia - przeniesienie wydzieleń i gatunków z bazy Taksatora do m_tax i m_tax_drz
            OleDbCommand taxInsCmd = new OleDbCommand(
@"INSERT INTO m_tax (arodes_int_num, pow, wr, bpion)
                    SELECT arodes_int_num, area, rotation_age, vert_struct_cd
                    FROM f_arodes", conn);

            // tylko wydzielenia wybranego obrębu
            if (FormMain.nrObr > 0)
            {
                // The filter is added only for a positive number, so 0 keeps every stand. OleDb
                // binds parameters by position, so this single parameter serves the single
                // placeholder.
                taxInsCmd.CommandText += " WHERE forest_district_nr = @obr";
                OleDbParameter insertObrPar = new OleDbParameter("@obr", OleDbType.Integer);
                insertObrPar.Value = FormMain.nrObr;
                taxInsCmd.Parameters.Add(insertObrPar);
            }

            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;

            // Order matters: przedr is first set to 'N' for every stand and only then to 'T' below
            // rotation age. A stand whose wiekp or wr is empty compares as unknown and keeps 'N'.
            string[] sqlseq = { // gatunek panujący (nr 1) wydzielenia
                                "UPDATE m_tax INNER JOIN f_storey_species ON\r\n" +
                                "                    m_tax.arodes_int_num = f_storey_species.arodes_int_num\r\n" +
                                "                    SET gatp = species_cd, wiekp = species_age, hp = height\r\n" +
                                "                    WHERE species_nr = 1;",
                                // przed rębnią - wiek poniżej wieku rębności
                                "UPDATE m_tax SET przedr = 'N';",
                                "UPDATE m_tax SET przedr = 'T' WHERE wiekp < wr;",
                                // gatunki wydzieleń
                                "INSERT INTO m_tax_drz\r\n" +
                                "                    (arodes_int_num, nr_w, nr_gat, gat, wiek, udz, dg, hg, zw, zg)\r\n" +
                                "                    SELECT m_tax.arodes_int_num, storey_nr, species_nr, species_cd, species_age,\r\n" +
                                "                    part_cd, breast_height, height, closure_cd, density_cd\r\n" +
                                "                    FROM m_tax INNER JOIN f_storey_species ON\r\n" +
                                "                    m_tax.arodes_int_num = f_storey_species.arodes_int_num;"};

            taxInsCmd.ExecuteNonQuery();

            var count = sqlseq.Length;
            double ProgressStep;

            for (int i = 0; i < count; i++)
            {
                // Obsługa paska postępu
                ProgressStep = (double)(i + 1) / count;
                // With four statements the worker sees 25, 50, 75 and 100, each reported before
                // its statement runs, so 100 arrives before the last insert finishes.
                worker.ReportProgress((int)(ProgressStep * 100), USER_STATE);

                cmd.CommandText = sqlseq[i];
                cmd.ExecuteNonQuery();
            }
        }
    }
}

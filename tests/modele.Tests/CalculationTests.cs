/*
 * Starts the whole program through Harness on a fresh sample database and clicks the run button.
 * The checks then cover the work tables, the result grid and the quota label. The cases are the
 * whole district, a sub-area followed by the whole district in the same window, stands all past
 * rotation age, and a run with no usable database. AssertResult rebuilds the expected grid from
 * m_tab_klw and compares it cell by cell, including the row and column sums.
 */
using System;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

namespace modele.Tests
{
    public class CalculationTests
    {
        [Fact]
        public void WholeDistrictRunFillsTheGridAndTheQuota()
        {
            // Each test gets its own copy of the sample database, so the UPDATE and DROP
            // statements below do not leak into other tests.
            string db = Harness.SampleDatabase();
            // an aspen and a linden among the species, for their volume functions
            Harness.Query(db, "UPDATE f_storey_species SET species_cd = 'OS' WHERE arodes_int_num = 203 AND species_nr = 2");
            Harness.Query(db, "UPDATE f_storey_species SET species_cd = 'LP' WHERE arodes_int_num = 104 AND species_nr = 2");
            // The database path is passed as the start-up argument, so no file dialog is needed.
            Harness.RunMain(new[] { db }, form =>
            {
                // Calculate returns the final status text once the worker has finished.
                Assert.Equal("Obliczenia zakończone", Harness.Calculate(form));

                // One m_tax row per stand when no sub-area is chosen.
                Assert.Equal(Harness.Query(db, "SELECT COUNT(*) FROM f_arodes"), Harness.Query(db, "SELECT COUNT(*) FROM m_tax"));
                // Trees taken from sample records are told apart from generated ones by nr above
                // 1000, and there must be as many of them as sample records.
                Assert.Equal(Harness.Query(db, "SELECT COUNT(*) FROM f_sample_record"), Harness.Query(db, "SELECT COUNT(*) FROM m_pow_pr WHERE nr > 1000"));
                // Every species in the age-class table must come from the stand species.
                Assert.Equal(0L, Harness.Query(db, "SELECT COUNT(*) FROM m_tab_klw WHERE gat NOT IN (SELECT species_cd FROM f_storey_species)"));
                AssertResult(form, db);

                // thinning ranks living trees only: a tree dead by its stand's first pass gets no kr
                Assert.Equal(0L, Harness.Query(db, "SELECT COUNT(*) FROM m_pow_pr p JOIN m_tax t ON t.arodes_int_num = p.arodes_int_num WHERE p.rs <= t.r1 AND p.kr IS NOT NULL"));

                // a generated tree's volume from its own d and h: aspen (v = (a + b d)² + c d^1.8962 h)
                // and linden (v = c d^1.86857 h)
                string trees = "FROM m_pow_pr WHERE gat IN ('OS', 'LP') AND d >= 7 AND nr < 1000";
                // Requiring both species keeps the loop below from passing with no rows. Example
                // for aspen with d = 20 and h = 20: (-0.123182 + 0.183449)² ≈ 0.00363, plus
                // 4.39076E-05 · 293.1 · 20 ≈ 0.25739, giving v ≈ 0.2610.
                Assert.Equal(2L, Harness.Query(db, "SELECT COUNT(DISTINCT gat) " + trees));
                using (SqliteConnection conn = new SqliteConnection("Data Source=" + db))
                {
                    conn.Open();
                    using (SqliteDataReader reader = new SqliteCommand("SELECT gat, d, h, v " + trees, conn).ExecuteReader())
                        while (reader.Read())
                        {
                            double d = reader.GetDouble(1), h = reader.GetDouble(2);
                            double v = reader.GetString(0) == "OS"
                                ? Math.Pow(-0.123182 + 0.00917243 * d, 2) + 4.39076E-05 * Math.Pow(d, 1.8962) * h
                                : 0.0000528682 * Math.Pow(d, 1.86857) * h;
                            // The stored volume must match the formula to nine decimal places.
                            Assert.Equal(v, reader.GetDouble(3), 9);
                        }
                }
            });
        }

        /// <summary>
        /// With a rotation age of 10 for every stand, the run still completes, and both area sums
        /// in the label come out as 0.
        /// </summary>
        [Fact]
        public void DistrictPastRotationAgeEndsWithNoQuota()
        {
            string db = Harness.SampleDatabase();
            Harness.Query(db, "UPDATE f_arodes SET rotation_age = 10");
            Harness.RunMain(new[] { db }, form =>
            {
                Assert.Equal("Obliczenia zakończone", Harness.Calculate(form));
                Assert.Equal("Etat powierzchniowy: 0  Drugi nawrót: 0", Harness.Get<Label>(form, "lblEtat").Text);
            });
        }

        /// <summary>
        /// The "|1" suffix on the start-up argument goes with the checks below, which all filter on
        /// forest_district_nr = 1.
        /// </summary>
        [Fact]
        public void SubAreaRunTakesOnlyItsDataAndTheWholeDistrictFollows()
        {
            string db = Harness.SampleDatabase();
            Harness.RunMain(new[] { db + "|1" }, form =>
            {
                // Choosing the sub-area radio button makes the first run cover district 1 only.
                Harness.Get<RadioButton>(form, "rbObr").Checked = true;
                Assert.Equal("Obliczenia zakończone", Harness.Calculate(form));

                Assert.Equal(Harness.Query(db, "SELECT COUNT(*) FROM f_arodes WHERE forest_district_nr = 1"), Harness.Query(db, "SELECT COUNT(*) FROM m_tax"));
                Assert.Equal(0L, Harness.Query(db, "SELECT COUNT(*) FROM m_tax WHERE arodes_int_num NOT IN (SELECT arodes_int_num FROM f_arodes WHERE forest_district_nr = 1)"));
                // Only the sample records of district 1 become trees with nr above 1000.
                Assert.Equal(Harness.Query(db, "SELECT COUNT(*) FROM f_sample_record WHERE forest_district_nr = 1"), Harness.Query(db, "SELECT COUNT(*) FROM m_pow_pr WHERE nr > 1000"));
                // The inventory volume per age class must add up to the stratum volumes of
                // sub-area 1.
                Assert.Equal(Harness.Query(db, "SELECT SUM(volume) FROM warstwa_strat_t WHERE nr_obrebu = 1"), Harness.Query(db, "SELECT SUM(zas) FROM m_zas_klw_inw"));
                AssertResult(form, db);
                // Kept so it can be compared with the whole-district label after the second run.
                string subArea = Harness.Get<Label>(form, "lblEtat").Text;
                // the path from the start-up argument stays locked after the run
                Assert.False(Harness.Get<Button>(form, "cmdDataBase").Enabled);

                // a second run in the same window, now for the whole district
                Harness.Get<RadioButton>(form, "rbNadl").Checked = true;
                // A second run in the same window must rebuild the work tables instead of keeping
                // the sub-area data.
                Assert.Equal("Obliczenia zakończone", Harness.Calculate(form));

                // Choosing the whole district resets the shared sub-area number to 0.
                Assert.Equal(0, FormMain.nrObr);
                Assert.Equal(Harness.Query(db, "SELECT COUNT(*) FROM f_arodes"), Harness.Query(db, "SELECT COUNT(*) FROM m_tax"));
                AssertResult(form, db);
                // The whole district covers more stands, so its quota label has to differ from the
                // sub-area one.
                Assert.NotEqual(subArea, Harness.Get<Label>(form, "lblEtat").Text);
            });
        }

        /// <summary>
        /// With no start-up argument there is no database, so a run reports "Błąd!", leaves the
        /// grid hidden and enables the run button again. The second attempt shows the window is
        /// still usable.
        /// </summary>
        [Fact]
        public void RunWithoutADatabaseSaysSoAndTheWindowStaysUsable()
        {
            string withoutStands = Harness.SampleDatabase();
            Harness.Query(withoutStands, "DROP TABLE f_arodes");
            Harness.RunMain(new string[0], form =>
            {
                Assert.Equal("Błąd!", Harness.Calculate(form));
                Assert.False(Harness.Get<DataGridView>(form, "dataGV").Visible);
                Assert.True(Harness.Get<Button>(form, "cmdCalculation").Enabled);
                Assert.Equal("Błąd!", Harness.Calculate(form));

                // a database that "..." rejected is not one to run on
                Harness.MessageBoxes(() => Harness.Call(form, "ConnectDataBase", withoutStands));
                Assert.Equal("Błąd!", Harness.Calculate(form));
                Assert.Equal(0L, Harness.Query(withoutStands, "SELECT COUNT(*) FROM sqlite_master WHERE name = 'm_tax'"));
            });
        }

        /// <summary>
        /// The grid holds this run's m_tab_klw: one row per species, a cell per age class, RAZEM as
        /// the row sum, and a closing "Razem" row of column sums; the label holds the two area sums.
        /// </summary>
        static void AssertResult(FormMain form, string db)
        {
            // The grid is shown only after a completed run.
            DataGridView grid = Harness.Get<DataGridView>(form, "dataGV");
            Assert.True(grid.Visible);
            int species = Convert.ToInt32(Harness.Query(db, "SELECT COUNT(DISTINCT gat) FROM m_tab_klw"));
            Assert.True(species > 0);
            // One row per species plus the closing "Razem" row.
            Assert.Equal(species + 1, grid.RowCount);

            // A flat table of species × columns, where cell (i, j) sits at i * ColumnCount + j.
            double[] expected = new double[species * grid.ColumnCount];
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + db))
            {
                conn.Open();
                // Sorting by gat makes each species' rows consecutive, and the grid is expected to
                // list species in that same order.
                SqliteCommand cmd = new SqliteCommand("SELECT gat, klw, SUM(zap) FROM m_tab_klw GROUP BY gat, klw ORDER BY gat, klw", conn);
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    int row = -1;
                    string last = null;
                    while (reader.Read())
                    {
                        // A new gat moves to the next grid row, so the first species goes to row
                        // 0.
                        if (reader.GetString(0) != last) { row++; last = reader.GetString(0); }
                        Assert.Equal(last, grid.Rows[row].Cells["GAT"].Value);
                        // The age class names the grid column in upper case, and the grid holds
                        // the sum rounded to a whole number.
                        expected[row * grid.ColumnCount + grid.Columns[reader.GetString(1).ToUpper()].Index] = Math.Round(reader.GetDouble(2));
                    }
                }
            }

            // Columns 1 to ColumnCount - 2 skip the GAT column at the start and the RAZEM column
            // at the end.
            for (int j = 1; j < grid.ColumnCount - 1; j++)
            {
                double column = 0;
                for (int i = 0; i < species; i++)
                {
                    // An empty cell counts as 0, which is what the expected table holds for an age
                    // class the species lacks.
                    Assert.Equal(expected[i * grid.ColumnCount + j], (double)(grid.Rows[i].Cells[j].Value ?? 0.0));
                    column += expected[i * grid.ColumnCount + j];
                }
                // The "Razem" row holds each column's sum, compared to six decimal places.
                Assert.Equal(column, (double)grid.Rows[species].Cells[j].Value, 6);
            }
            double total = 0;
            for (int i = 0; i < species; i++)
            {
                double sum = 0;
                for (int j = 1; j < grid.ColumnCount - 1; j++) sum += expected[i * grid.ColumnCount + j];
                // RAZEM must equal the sum of the species' age-class cells.
                Assert.Equal(sum, (double)grid.Rows[i].Cells["RAZEM"].Value, 6);
                total += sum;
            }
            Assert.Equal("Razem", grid.Rows[species].Cells["GAT"].Value);
            Assert.Equal(total, (double)grid.Rows[species].Cells["RAZEM"].Value, 6);

            // The quota is the area of stands with r1 above 0. The second return covers stands
            // with r2 from 1 to 10. Both are rounded to two places, as the label shows them.
            double quota = Math.Round(Convert.ToDouble(Harness.Query(db, "SELECT SUM(pow) FROM m_tax WHERE r1>0")), 2);
            double second = Math.Round(Convert.ToDouble(Harness.Query(db, "SELECT SUM(pow) FROM m_tax WHERE r2>0 AND r2<=10")), 2);
            // Both sums must be positive, so the label check below tests real numbers and not two
            // zeros.
            Assert.True(quota > 0 && second > 0);
            // The label separates the two sums with two spaces.
            Assert.Equal("Etat powierzchniowy: " + quota + "  Drugi nawrót: " + second, Harness.Get<Label>(form, "lblEtat").Text);
        }
    }
}

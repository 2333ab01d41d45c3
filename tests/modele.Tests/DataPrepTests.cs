/*
 * Runs the first two steps of model_mts.Calculate against a fresh sample database through the
 * program's own OleDb connection type. The tests then check that m_tax and m_tax_drz mirror
 * f_arodes and f_storey_species, for the whole district and for sub-area 2. Prepare sets the
 * shared FormMain.nrObr for the run and resets it to 0 afterwards.
 */
extern alias modele;
using System.ComponentModel;
using modele::System.Data.OleDb;
using Xunit;

namespace modele.Tests
{
    public class DataPrepTests
    {
        static string Prepare(int nrObr)
        {
            string db = Harness.SampleDatabase();
            OleDbConnection conn = new OleDbConnection();
            // Only the part after "Data source=" names the file. The provider part is there so the
            // string reads like the program's own.
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data source=" + db;
            conn.Open();
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            // DataPrep reads this static field. The finally block puts back 0 so later tests start
            // from the whole district.
            FormMain.nrObr = nrObr;
            try
            {
                model_mts.Calculate(1, conn, worker);
                model_mts.Calculate(2, conn, worker);
            }
            finally
            {
                FormMain.nrObr = 0;
                conn.Close();
            }
            return db;
        }

        [Fact]
        public void StandsTakeTheirMainSpeciesAndArePreRotationBelowRotationAge()
        {
            // 0 takes every stand.
            string db = Prepare(0);
            Assert.Equal(Harness.Query(db, "SELECT COUNT(*) FROM f_arodes"), Harness.Query(db, "SELECT COUNT(*) FROM m_tax"));
            // Each stand species row is copied once, because every stand is present in m_tax.
            Assert.Equal(Harness.Query(db, "SELECT COUNT(*) FROM f_storey_species"), Harness.Query(db, "SELECT COUNT(*) FROM m_tax_drz"));
            // the main species is species_nr 1, not the first or the largest share
            Assert.Equal(0L, Harness.Query(db, @"SELECT COUNT(*) FROM m_tax t JOIN f_storey_species s ON s.arodes_int_num = t.arodes_int_num AND s.species_nr = 1
                JOIN f_arodes a ON a.arodes_int_num = t.arodes_int_num
                WHERE t.gatp IS NOT s.species_cd OR t.wiekp IS NOT s.species_age OR t.hp IS NOT s.height OR t.pow IS NOT a.area OR t.wr IS NOT a.rotation_age OR t.bpion IS NOT a.vert_struct_cd"));
            Assert.Equal(0L, Harness.Query(db, @"SELECT COUNT(*) FROM m_tax_drz d JOIN f_storey_species s ON s.arodes_int_num = d.arodes_int_num AND s.species_nr = d.nr_gat
                WHERE d.nr_w IS NOT s.storey_nr OR d.gat IS NOT s.species_cd OR d.wiek IS NOT s.species_age OR d.udz IS NOT s.part_cd
                OR d.dg IS NOT s.breast_height OR d.hg IS NOT s.height OR d.zw IS NOT s.closure_cd OR d.zg IS NOT s.density_cd"));
            // przedr: 'T' below rotation age only; the KO stand of age 110 and the stands past 100 are 'N'
            Assert.Equal(0L, Harness.Query(db, "SELECT COUNT(*) FROM m_tax WHERE przedr IS NOT (CASE WHEN wiekp < wr THEN 'T' ELSE 'N' END)"));
            // Stand 106 is at or past rotation age and gets 'N', while stand 101 is below it and
            // gets 'T'.
            Assert.Equal("N", Harness.Query(db, "SELECT przedr FROM m_tax WHERE arodes_int_num = 106"));
            Assert.Equal("T", Harness.Query(db, "SELECT przedr FROM m_tax WHERE arodes_int_num = 101"));
        }

        [Fact]
        public void SubAreaKeepsOnlyItsStandsAndTheirSpecies()
        {
            // Only stands of district 2 reach m_tax.
            string db = Prepare(2);
            Assert.Equal(Harness.Query(db, "SELECT COUNT(*) FROM f_arodes WHERE forest_district_nr = 2"), Harness.Query(db, "SELECT COUNT(*) FROM m_tax"));
            Assert.Equal(0L, Harness.Query(db, "SELECT COUNT(*) FROM m_tax WHERE arodes_int_num NOT IN (SELECT arodes_int_num FROM f_arodes WHERE forest_district_nr = 2)"));
            // m_tax_drz gets only the species of those stands, because its insert joins on m_tax.
            Assert.Equal(Harness.Query(db, "SELECT COUNT(*) FROM f_storey_species WHERE arodes_int_num IN (SELECT arodes_int_num FROM f_arodes WHERE forest_district_nr = 2)"),
                Harness.Query(db, "SELECT COUNT(*) FROM m_tax_drz"));
        }
    }
}

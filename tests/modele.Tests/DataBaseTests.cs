/*
 * Calls the form's ConnectDataBase directly with four files: a good sample database, one without
 * f_arodes, a missing path and a plain text file. For each it records the returned flag and every
 * message box shown, and it ends with a run on the accepted database.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace modele.Tests
{
    public class DataBaseTests
    {
        /// <summary>
        /// What "..." does with the file picked in the dialog: ConnectDataBase decides whether the
        /// path stays in the box, and shows why not.
        /// </summary>
        [Fact]
        public void OnlyADatabaseWithFArodesIsAccepted()
        {
            string good = Harness.SampleDatabase();
            string withoutStands = Harness.SampleDatabase();
            Harness.Query(withoutStands, "DROP TABLE f_arodes");
            // A random name in the temp folder, so the file surely does not exist.
            string missing = Path.Combine(Path.GetTempPath(), "brak-" + Path.GetRandomFileName() + ".mdb");
            string notADatabase = Path.GetTempFileName();
            // Longer than a database header, so opening it fails on the header read and not
            // because the file is too short.
            File.WriteAllText(notADatabase, "To nie jest baza danych, tylko zwykły tekst, dłuższy niż nagłówek bazy.\n");

            Harness.RunMain(new string[0], form =>
            {
                bool result = true;
                Assert.Empty(Harness.MessageBoxes(() => result = (bool)Harness.Call(form, "ConnectDataBase", good)));
                Assert.True(result);

                string[] boxes = Harness.MessageBoxes(() => result = (bool)Harness.Call(form, "ConnectDataBase", withoutStands));
                Assert.False(result);
                Assert.Equal(new[] { "Błąd: Niewłaściwa baza danych. Brak tabeli 'f_arodes'." }, boxes);

                foreach (string broken in new[] { missing, notADatabase })
                {
                    boxes = Harness.MessageBoxes(() => result = (bool)Harness.Call(form, "ConnectDataBase", broken));
                    Assert.False(result);
                    Assert.Single(boxes);
                    // Both failures show one box with the connection error prefix followed by the
                    // underlying message.
                    Assert.StartsWith("Błąd: Błąd połączenia z bazą danych. ", boxes[0]);
                }
                // Trying to connect must not create the missing file.
                Assert.False(File.Exists(missing));

                // the picked database is the one a run works on; "..." waits for the run's end
                Assert.Empty(Harness.MessageBoxes(() => Harness.Call(form, "ConnectDataBase", good)));
                Assert.Equal("Obliczenia zakończone", Harness.Calculate(form));
                // The database button is enabled again once the run has ended.
                Assert.True(Harness.Get<Button>(form, "cmdDataBase").Enabled);
            });
        }
    }
}

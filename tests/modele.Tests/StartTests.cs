/*
 * Start the program's main form through Harness with chosen command-line arguments and check its
 * state from inside a callback. Private controls and fields are read by name. The alias exposes
 * the OleDbConnection type as the program's assembly reference sees it.
 */
extern alias modele;
using System.Windows.Forms;
using Xunit;

namespace modele.Tests
{
    public class StartTests
    {
        [Fact]
        public void PathAndSubAreaConnectLockThePickerAndOfferTheSubArea()
        {
            string db = Harness.SampleDatabase();
            // The argument is the database path, a pipe, then a sub-area number. "|1" should set
            // nrObr to 1, open the connection and lock the database picker, while both radio
            // buttons stay usable.
            Harness.RunMain(new[] { db + "|1" }, form =>
            {
                Assert.Equal("Modele", form.Text);
                Assert.Equal(1, FormMain.nrObr);
                Assert.Equal(System.Data.ConnectionState.Open, Harness.Get<modele::System.Data.OleDb.OleDbConnection>(form, "conn").State);
                Assert.Equal(db, Harness.Get<TextBox>(form, "textDataBase").Text);
                Assert.False(Harness.Get<TextBox>(form, "textDataBase").Enabled);
                Assert.False(Harness.Get<Button>(form, "cmdDataBase").Enabled);
                Assert.True(Harness.Get<RadioButton>(form, "rbNadl").Enabled);
                Assert.True(Harness.Get<RadioButton>(form, "rbObr").Enabled);
            });
        }

        /// <summary>
        /// A missing suffix and a non-numeric one ("abc") are both expected to leave nrObr at 0,
        /// disable the radio choice and keep rbNadl selected.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("|abc")]
        public void WithoutASubAreaNumberTheWholeDistrictIsFixed(string suffix)
        {
            string db = Harness.SampleDatabase();
            Harness.RunMain(new[] { db + suffix }, form =>
            {
                Assert.Equal(0, FormMain.nrObr);
                Assert.Equal(db, Harness.Get<TextBox>(form, "textDataBase").Text);
                Assert.False(Harness.Get<RadioButton>(form, "rbNadl").Enabled);
                Assert.False(Harness.Get<RadioButton>(form, "rbObr").Enabled);
                Assert.True(Harness.Get<RadioButton>(form, "rbNadl").Checked);
            });
        }

        [Fact]
        public void CloseEndsTheProgram()
        {
            FormMain shown = null;
            // An empty argument array starts the form with no database given.
            Harness.RunMain(new string[0], form =>
            {
                shown = form;
                Harness.Get<Button>(form, "cmdClose").PerformClick();
            });
            // These checks run after RunMain returns. They show the click disposed the form and
            // left no form open.
            Assert.True(shown.IsDisposed);
            Assert.Empty(Application.OpenForms);
        }
    }
}

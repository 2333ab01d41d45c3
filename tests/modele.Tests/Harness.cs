using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace modele.Tests
{
    /// <summary>
    /// Starts the program the way its user does (FormMain.Main with a start-up argument) on a fresh
    /// copy of the sample database, and runs a job inside the program's own message loop.
    /// </summary>
    static class Harness
    {
        /// <summary>
        /// Mono's WinForms posts the worker's completion to the thread that first ran a message
        /// loop, so every start of the program in this process runs on this one UI thread.
        /// </summary>
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Harness()
        {
            Thread ui = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        public static string SampleDatabase()
        {
            string path = Path.Combine(Path.GetTempPath(), "modele-" + Guid.NewGuid().ToString("N") + ".mdb");
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "taksator.sql"));
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + path))
            {
                conn.Open();
                using (SqliteCommand cmd = new SqliteCommand(script, conn))
                    cmd.ExecuteNonQuery();
            }
            return path;
        }

        public static object Query(string path, string sql)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + path))
            {
                conn.Open();
                using (SqliteCommand cmd = new SqliteCommand(sql, conn))
                    return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Calls Main(args) as a new process would (the static start-up fields empty), and once the
        /// window is up runs the job on the UI thread. Returns when Main returns; the job's failure is
        /// rethrown here. Unless the job ends the program itself, the window is closed after it.
        /// </summary>
        public static void RunMain(string[] args, Action<FormMain> job)
        {
            typeof(FormMain).GetField("dbPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
            FormMain.nrObr = 0;
            Exception failure = null;

            EventHandler idle = null;
            idle = (s, e) =>
            {
                Application.Idle -= idle;
                FormMain form = Application.OpenForms.OfType<FormMain>().Single();
                try { job(form); }
                catch (Exception ex) { failure = ex; }
                if (!form.IsDisposed) form.Close();
            };

            ManualResetEvent returned = new ManualResetEvent(false);
            work.Add(() =>
            {
                Application.Idle += idle;
                try { typeof(FormMain).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args }); }
                catch (Exception ex) { failure = failure ?? ex; }
                returned.Set();
            });
            Assert.True(returned.WaitOne(TimeSpan.FromMinutes(5)), "Main did not return");
            if (failure != null) throw new Exception("The job failed", failure);
        }

        public static T Get<T>(FormMain form, string name)
        {
            return (T)typeof(FormMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static object Call(FormMain form, string method, params object[] args)
        {
            return typeof(FormMain).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>
        /// Clicks "Uruchom" and keeps the message loop going until the worker's completion handler
        /// has set its final label; "Uruchom" and "..." are disabled while the worker runs.
        /// </summary>
        public static string Calculate(FormMain form)
        {
            Label status = Get<Label>(form, "lblCalculation");
            Button run = Get<Button>(form, "cmdCalculation");
            status.Text = "";
            run.PerformClick();
            Assert.True(status.Text == "Błąd!" || !run.Enabled && !Get<Button>(form, "cmdDataBase").Enabled, "a second run or database can start during this run");
            DateTime end = DateTime.Now.AddMinutes(3);
            while (status.Text != "Obliczenia zakończone" && status.Text != "Błąd!" && status.Text != "Obliczenia przerwane")
            {
                Assert.True(DateTime.Now < end, "the calculation did not end: " + status.Text);
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(run.Enabled);
            return status.Text;
        }

        /// <summary>
        /// Shows each message box that opens during the action, records its text and closes it.
        /// </summary>
        public static string[] MessageBoxes(Action action)
        {
            var texts = new System.Collections.Generic.List<string>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return texts.ToArray();
        }
    }
}

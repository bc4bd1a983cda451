using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DrariTia;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One scratch data folder (XDG_DATA_HOME, where Support puts garveVel) and one web stand-in,
    /// serving a copy of stubs/www that a test may change, for the whole run.
    /// </summary>
    static class TestEnv
    {
        public static readonly string Www;
        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();
        private static Exception uiError;

        static TestEnv()
        {
            string home = Path.Combine(Path.GetTempPath(), "draritia-" + Guid.NewGuid().ToString("N"));
            Www = Path.Combine(home, "www");
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Www + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            WebServer.Start(port, Www);
            Environment.SetEnvironmentVariable("DRARITIA_WEB_ROOT", "http://127.0.0.1:" + port);
            Thread ui = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                // An error in the program's event or async code fails the test instead of
                // waiting on a dialog that nobody closes.
                Application.ThreadException += (s, e) =>
                {
                    uiError = e.Exception;
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        form.Close();
                };
                foreach (Action work in uiWork.GetConsumingEnumerable())
                    work();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>
        /// Runs a test on the one UI thread of the run, with a Windows Forms context as the
        /// program's UI thread has, so that awaits come back to it.
        /// </summary>
        public static void OnUi(Action test)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                uiWork.Add(() =>
                {
                    uiError = null;
                    try
                    {
                        test();
                        error = uiError;
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>Pumps messages until done holds, for at most the given seconds.</summary>
        public static void WaitFor(Func<bool> done, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Plays the user on modal dialogs: each form of type T that is open and not yet handled
        /// is handed to act, once ready holds, from a timer of the message loop.
        /// </summary>
        public static System.Windows.Forms.Timer WhenShown<T>(Action<T> act, Func<bool> ready = null) where T : Form
        {
            HashSet<Form> handled = new HashSet<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (T form in Application.OpenForms.OfType<T>().Where(f => f.Visible && !handled.Contains(f)).ToList())
                {
                    if (ready != null && !ready())
                        continue;
                    handled.Add(form);
                    act(form);
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>Runs show while every myMsgBox it opens is read and closed; returns their texts.</summary>
        public static List<string> Messages(Action show)
        {
            List<string> texts = new List<string>();
            using (WhenShown<myMsgBox>(box =>
            {
                texts.Add(Find<Label>(box, "Msg_label").Text);
                box.Close();
            }))
            {
                show();
            }
            return texts;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Builds the airport database from the stand-in when it is missing, as the first start does.</summary>
        public static void AirportDb()
        {
            if (!Support.SetupPgDatabaseDefaults())
                new DbDownload().ShowDialog();
        }

        /// <summary>Runs sql on dbFile with values bound in order to its ? parameters.</summary>
        public static List<object[]> Query(string dbFile, string sql, params object[] values)
        {
            List<object[]> rows = new List<object[]>();
            using (SQLiteConnection db = Support.OpenDB(string.Format("Data Source={0};Version=3", dbFile)))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, db))
            {
                foreach (object value in values)
                    cmd.Parameters.Add(new SQLiteParameter { Value = value });
                using SQLiteDataReader r = cmd.ExecuteReader();
                while (r.Read())
                {
                    object[] row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}

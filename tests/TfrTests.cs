using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DrariTia;
using RouteTFRNamespace;
using Xunit;
using static Tests.TestEnv;

namespace Tests
{
    public class TfrTests
    {
        /// <summary>
        /// Computed on each use, so it follows the current data folder.
        /// </summary>
        private static string tfrDb => Path.Combine(Support.GetGarveVelAppPath(), "tfrDB.sqlite");

        /// <summary>A RouteTFR on a grid and button of a shown form, once its list is read.</summary>
        private static RouteTFR Start(out DataGridView grid, out Button active, string lastTfr)
        {
            Form form = new Form();
            // With no new-row placeholder, Rows.Count counts only TFR rows.
            grid = new DataGridView { AllowUserToAddRows = false };
            // The button starts hidden, so any later true Visible comes from RouteTFR.
            active = new Button { Visible = false };
            form.Controls.Add(new Panel { Controls = { grid } });
            form.Controls.Add(active);
            // A child control reads as not Visible while its form is hidden, so the form is shown
            // for the button checks to work.
            form.Show();
            RouteTFR tfr = new RouteTFR(grid, active);
            // A stored lat for this id means its detail page has been read; the id is bound to the
            // query's ? parameter.
            WaitFor(() => Query(tfrDb, "select lat from tfr where lat is not null and tfrId = ?", lastTfr).Any());
            return tfr;
        }

        [Fact]
        public void TfrsOnTheRouteAreListedWithTimesAndLocation()
        {
            OnUi(() =>
            {
                AirportDb();
                // Without the database, the TFR list is read from scratch.
                File.Delete(tfrDb);
                RouteTFR tfr = Start(out DataGridView grid, out Button active, "6/3456");

                tfr.NewRoute("KDCA", "RIC", "30");
                var rows = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value).ToArray()).ToList();
                // Columns run id, ARTCC, start, end, type and location.
                Assert.Equal(new object[] { "6/1234", "ZDC", "December 13, 2026 at 1400 UTC", "December 20, 2026 at 2359 UTC", "SECURITY", "Washington, DC" }, rows[0]);
                Assert.Equal(new object[] { "6/2345", "ZDC", "December 14, 2026 at 1200 UTC", "December 14, 2026 at 2200 UTC", "HAZARDS", "Fredericksburg, VA" }, rows[1]);
                Assert.Equal(2, rows.Count);
                // The button shows once any TFR is listed.
                Assert.True(active.Visible);

                // Double-clicking a row opens its detail page.
                grid.CurrentCell = grid[0, 1];
                // The link is built from the row's id with the slash turned into an underscore,
                // 6/2345 giving detail_6_2345.html; a row of -1 gives null.
                Assert.Equal("https://tfr.faa.gov/save_pages/detail_6_2345.html", tfr.GetTfrDetailLink(1));
                Assert.Null(tfr.GetTfrDetailLink(-1));

                // One airport at both ends: only what lies within range of it.
                tfr.NewRoute("RIC", "RIC", "30");
                // RIC alone has no TFR within range, so the grid is empty and the button hidden
                // again.
                Assert.Empty(grid.Rows);
                Assert.False(active.Visible);
                // DCA alone finds only 6/1234.
                tfr.NewRoute("DCA", "DCA", "30");
                Assert.Equal("6/1234", grid[0, 0].Value);
                Assert.Single(grid.Rows);
            });
        }

        [Fact]
        public void AChangedTfrIsRebuiltAndAWithdrawnOneDeleted()
        {
            OnUi(() =>
            {
                AirportDb();
                File.Delete(tfrDb);
                Start(out _, out _, "6/3456");

                string list = Path.Combine(Www, "tfr.faa.gov", "tfr2", "list.html");
                string detail = Path.Combine(Www, "tfr.faa.gov", "save_pages", "detail_6_1234.html");
                string oldList = File.ReadAllText(list), oldDetail = File.ReadAllText(detail);
                // A list that cannot be read deletes nothing.
                File.Delete(list);
                try
                {
                    // 6/3456 is already stored, so Start returns at once, and the two seconds of
                    // pumping give the failed list read time to run before the count.
                    Start(out _, out _, "6/3456");
                    DateTime end = DateTime.Now.AddSeconds(2);
                    WaitFor(() => DateTime.Now > end);
                }
                finally
                {
                    File.WriteAllText(list, oldList);
                }
                // All three ids are still stored.
                Assert.Equal(3, Query(tfrDb, "select distinct tfrId from tfr").Count);

                try
                {
                    // The new list drops 6/3456 and moves the 12/10/2026 dates to 12/13/2026.
                    File.WriteAllLines(list, oldList.Split('\n').Where(l => !l.Contains("6/3456")).Select(l => l.Replace("12/10/2026", "12/13/2026")));
                    File.WriteAllText(detail, oldDetail.Replace("December 20", "December 21").Replace("Radius: 15", "Radius: 20"));
                    // Waits for 6/1234's coordinates, stored again after its detail page is read
                    // anew.
                    Start(out _, out _, "6/1234");
                    WaitFor(() => !Query(tfrDb, "select tfrId from tfr where tfrId = ?", "6/3456").Any());
                }
                finally
                {
                    File.WriteAllText(list, oldList);
                    File.WriteAllText(detail, oldDetail);
                }
                var rows = Query(tfrDb, "select tfrId, dateIssued, dateEnd, radius from tfr order by key");
                // Ordered by key, 6/2345 comes first, so the old rows of 6/1234 are gone and its
                // new rows were added after it.
                Assert.Equal(new object[] { "6/2345", "12/11/2026" }, rows[0].Take(2).ToArray());
                // The rebuilt 6/1234 ends the table as two rows: one with the new issue and end
                // dates and no radius, one with the new radius of 20 and no dates.
                Assert.Equal(new object[] { "6/1234", "12/13/2026", "December 21, 2026 at 2359 UTC", System.DBNull.Value }, rows[rows.Count - 2]);
                Assert.Equal(new object[] { "6/1234", System.DBNull.Value, "", 20.0 }, rows.Last());
                // Only two ids remain, so the withdrawn 6/3456 was deleted.
                Assert.Equal(new[] { "6/1234", "6/2345" }, rows.Select(r => (string)r[0]).Distinct().OrderBy(s => s));
            });
        }

        [Fact]
        public void TheRefreshRedrawsTheRouteAndOutlivesAnOutage()
        {
            OnUi(() =>
            {
                AirportDb();
                File.Delete(tfrDb);
                RouteTFR tfr = Start(out DataGridView grid, out Button active, "6/3456");
                tfr.NewRoute("KDCA", "RIC", "30");
                Assert.Equal(2, grid.Rows.Count);

                string list = Path.Combine(Www, "tfr.faa.gov", "tfr2", "list.html");
                string oldList = File.ReadAllText(list);
                string webRoot = Environment.GetEnvironmentVariable("DRARITIA_WEB_ROOT");
                // The private timer is read through reflection so its interval can be shortened.
                var timer = (System.Timers.Timer)typeof(RouteTFR).GetField("RefreshTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tfr);
                try
                {
                    // 6/1234 is withdrawn: the next tick deletes it and takes it off the grid, on the
                    // grid's own thread.
                    File.WriteAllLines(list, oldList.Split('\n').Where(l => !l.Contains("6/1234")));
                    int uiThread = Thread.CurrentThread.ManagedThreadId, rowThread = 0;
                    ((System.Data.DataTable)grid.DataSource).RowChanged += (s, e) => rowThread = Thread.CurrentThread.ManagedThreadId;
                    // With 100 ms ticks the refresh runs several times within each wait.
                    timer.Interval = 100;
                    WaitFor(() => grid.Rows.Count == 1);
                    Assert.Equal("6/2345", grid[0, 0].Value);
                    Assert.Equal(uiThread, rowThread);

                    // With the web out of reach, the ticks keep what is stored and shown.
                    Environment.SetEnvironmentVariable("DRARITIA_WEB_ROOT", "http://127.0.0.1:1");
                    DateTime end = DateTime.Now.AddSeconds(1);
                    // One second of pumping lets about ten failing ticks run before the checks.
                    WaitFor(() => DateTime.Now > end);
                    Assert.Equal("6/2345", grid[0, 0].Value);
                    Assert.True(active.Visible);
                }
                finally
                {
                    // The timer is stopped so it does not keep ticking into later tests, and the
                    // web root and list go back as they were.
                    timer.Stop();
                    Environment.SetEnvironmentVariable("DRARITIA_WEB_ROOT", webRoot);
                    File.WriteAllText(list, oldList);
                }
            });
        }
    }
}

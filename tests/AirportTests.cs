/*
 * xUnit tests, each run through OnUi on the one shared UI thread, for the airport SQLite database
 * that DbDownload builds from the sheet and station list served on 127.0.0.1. They check the
 * stored rows, distance and bearing, route checks, saved defaults and the version checks that
 * reopen Settings. WhenShown timers play the user on modal windows, and Messages collects and
 * closes each myMsgBox. All tests share one data folder, so most first call AirportDb to make sure
 * a database is there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DrariTia;
using Xunit;
using static Tests.TestEnv;

namespace Tests
{
    public class AirportTests
    {
        [Fact]
        public void DbDownloadBuildsTheAirportDatabaseFromTheSheetAndStationList()
        {
            OnUi(() =>
            {
                AirportDb();
                // With no file before the download, the existence checks below show that only a
                // successful download writes one.
                File.Delete(Support.GetApDbFile());
                // A failed download says so, closes the window and writes nothing.
                string sheet = Path.Combine(Www, "adip.faa.gov", "publishedAirports", "all-airport-data.xlsx");
                // The web server answers 404 for a file that does not exist, so the download
                // fails. The finally puts the sheet back even if the dialog throws.
                File.Move(sheet, sheet + ".off");
                List<string> failed;
                try
                {
                    // The close only runs after the 30 seconds, so it matters only if the window
                    // fails to close itself; it keeps a hung dialog from blocking the run.
                    DateTime end = DateTime.Now.AddSeconds(30);
                    using (WhenShown<DbDownload>(d => d.Close(), () => DateTime.Now > end))
                        failed = Messages(() => new DbDownload().ShowDialog());
                }
                finally
                {
                    File.Move(sheet + ".off", sheet);
                }
                // Exactly one message box is expected, with this text.
                Assert.Equal(new[] { "The airport database download failed\n\nClick OK to Continue" }, failed);
                Assert.False(File.Exists(Support.GetApDbFile()));

                // No WhenShown here, so with the sheet back the dialog has to close by itself once
                // the download succeeds.
                new DbDownload().ShowDialog();

                // Rows are keyed by id, so each assertion can pick out one station's row.
                var rows = Query(Support.GetApDbFile(), "select id, icao, mvar, type, metar, taf, city, state, ARTCC from airports order by id")
                    .ToDictionary(r => (string)r[0]);
                // The heliport row is skipped, and so is the station with neither METAR nor TAF.
                Assert.Equal(new[] { "ADW", "BWI", "DCA", "RIC", "W00" }, rows.Keys.ToArray());
                // Columns follow the select list: id, icao, mvar, type, metar, taf, city, state,
                // ARTCC. The variation is read back as 10L because SQLite integers come out as
                // Int64.
                Assert.Equal(new object[] { "DCA", "KDCA", 10L, "A", "X", "T", "Arlington", "Virginia", "ZDC" }, rows["DCA"]);
                // No variation in the sheet: the nearest airport's (BWI, 11W) is taken.
                Assert.Equal(11L, rows["W00"][2]);
                // A "U" TAF flag counts as a TAF.
                Assert.Equal("T", rows["RIC"][5]);
                // A station that is not in the sheet is added as type W.
                Assert.Equal(new object[] { "W", "X", "" }, rows["ADW"].Skip(3).Take(3).ToArray());
                // defaultData holds name and value pairs, and the build writes the app's version
                // among them.
                Assert.Contains(new object[] { "appApDbVersion", Support.appApDbVersion }, Query(Support.GetApDbFile(), "select * from defaultData"));
            });
        }

        [Fact]
        public void FirstStartBuildsTheDatabaseThenARouteShowsDistanceAndBearing()
        {
            OnUi(() =>
            {
                // With no database, MainForm takes the first-start path when shown.
                File.Delete(Support.GetApDbFile());
                MainForm main = new MainForm();
                // Settings is closed only when the database exists and no DbDownload is open, so
                // the download has to finish before Settings goes away.
                int settingsShown = 0;
                using (WhenShown<Settings>(s => { settingsShown++; s.Close(); },
                    () => File.Exists(Support.GetApDbFile()) && !Application.OpenForms.OfType<DbDownload>().Any()))
                {
                    main.Show();
                }
                // The count is checked as soon as Show returns, so the download and Settings must
                // have run and closed within it.
                Assert.Equal(1, settingsShown);
                Assert.True(File.Exists(Path.Combine(Support.GetGarveVelAppPath(), "tfrDB.sqlite")));

                // The leading space and the mix of three- and four-letter ids check that ids are
                // trimmed and both forms are accepted.
                Find<TextBox>(main, "Orig_textBox").Text = " DCA";
                Find<TextBox>(main, "Dest_textBox").Text = "KRIC";
                Find<TextBox>(main, "Width_textBox").Text = "30";
                Find<Button>(main, "Route_button").PerformClick();
                Assert.Equal("Distance: 81 nm", Find<Label>(main, "Dist_label").Text);
                Assert.Equal("Bearing: 200° magnetic", Find<Label>(main, "Bearing_label").Text);
                // The test never closes the form, so it is disposed to leave nothing open on the
                // shared UI thread.
                main.Dispose();
            });
        }

        [Fact]
        public void BearingIsMagneticAndWrapsPastNorth()
        {
            OnUi(() =>
            {
                AirportDb();
                // Both values are passed by ref and overwritten by each call, so one pair serves
                // both checks.
                int dist = 0, bearing = 0;
                // North from RIC: 9° true plus 9W. DCA to BWI: 41° true plus 10W.
                Support.GetDistanceAndBearing("RIC", "DCA", ref dist, ref bearing);
                Assert.Equal((81, 18), (dist, bearing));
                Support.GetDistanceAndBearing("KDCA", "KBWI", ref dist, ref bearing);
                Assert.Equal((25, 51), (dist, bearing));
            });
        }

        [Fact]
        public void RouteCheckListsEveryProblem()
        {
            OnUi(() =>
            {
                AirportDb();
                // ok starts true, so the next assertion shows that the call set it false.
                bool ok = true;
                // With a field left blank, one general message is shown instead of a list of
                // problems.
                Assert.Equal(new[] { "You must provide a valid\nOrigination Airport ID and Destination Airport Id\nAnd a Route Width between 20 and 200" },
                    Messages(() => ok = Support.ValidateRouteData("DCA", " ", "30")));
                Assert.False(ok);
                // When all three fields are filled but wrong, each problem gets its own line, then
                // the continue prompt.
                Assert.Equal(new[] { "Origination Airport XYZ Not Found\nDestination Airport KXYZ Not Found\nRoute Width must be number between 20 and 200\n\n\nClick OK to Continue" },
                    Messages(() => ok = Support.ValidateRouteData("XYZ", "KXYZ", "10")));
                // "2O0" has a letter O, so it fails as a number even though it looks like 200.
                Assert.Equal("Route Width must be number between 20 and 200\n\n\nClick OK to Continue",
                    Messages(() => ok = Support.ValidateRouteData("DCA", "RIC", "2O0")).Single());
                // Spaces around the ids are trimmed and 200 is the top of the allowed range, so no
                // message appears and the check passes.
                Assert.Empty(Messages(() => ok = Support.ValidateRouteData(" KDCA", "RIC ", "200")));
                Assert.True(ok);
            });
        }

        [Fact]
        public void SettingsSaveDefaultsThatTheMainWindowLoads()
        {
            OnUi(() =>
            {
                AirportDb();
                // Scratch boxes that LoadDefaultData fills from the saved defaults.
                TextBox o = new TextBox(), d = new TextBox(), w = new TextBox();
                // Nothing closes this dialog but Save, so ShowDialog returns only if a successful
                // save closes it.
                using (WhenShown<Settings>(s => Find<Button>(s, "Save_button").PerformClick()))
                {
                    new Settings("KDCA", "RIC", "45").ShowDialog();
                }
                // The value is reset first, so the 2.4 checked below must come from the stored
                // data.
                Support.installedApDbVersion = "0.0";
                Support.LoadDefaultData(o, d, w);
                Assert.Equal(new[] { "KDCA", "RIC", "45", "2.4" }, new[] { o.Text, d.Text, w.Text, Support.installedApDbVersion });

                // Empty fields are refused before the route check, and nothing is saved.
                var messages = Messages(() =>
                {
                    using (WhenShown<Settings>(s =>
                    {
                        Find<TextBox>(s, "Dest_textBox").Text = "";
                        Find<Button>(s, "Save_button").PerformClick();
                        // The save is refused and the dialog stays open, so it has to be closed
                        // here for ShowDialog to return.
                        s.Close();
                    }))
                    {
                        new Settings("BWI", "RIC", "45").ShowDialog();
                    }
                });
                Assert.StartsWith("You must provide Default", messages.Single());
                Support.LoadDefaultData(o, d, w);
                // Still KDCA, from the first save, so the refused save wrote nothing.
                Assert.Equal("KDCA", o.Text);
            });
        }

        [Fact]
        public void OldOrEmptyDatabaseOpensSettings()
        {
            OnUi(() =>
            {
                AirportDb();
                int shown = 0;
                // Settings is closed only once the database exists and no download is running.
                using (WhenShown<Settings>(s => { shown++; s.Close(); },
                    () => File.Exists(Support.GetApDbFile()) && !Application.OpenForms.OfType<DbDownload>().Any()))
                {
                    // A matching version opens no Settings window.
                    Support.installedApDbVersion = Support.appApDbVersion;
                    Support.UpdateAirportDbVersion("DCA", "RIC", "30");
                    Assert.Equal(0, shown);
                    // An older version than the app's opens Settings once.
                    Support.installedApDbVersion = "2.3";
                    Support.UpdateAirportDbVersion("DCA", "RIC", "30");
                    Assert.Equal(1, shown);

                    // An empty file is deleted and Settings, finding no database, builds it again.
                    File.WriteAllText(Support.GetApDbFile(), "");
                    Assert.True(Support.SetupPgDatabaseDefaults());
                    Assert.Equal(2, shown);
                    // A file length above zero shows that the database was built again.
                    Assert.NotEqual(0, new FileInfo(Support.GetApDbFile()).Length);
                    File.Delete(Support.GetApDbFile());
                    // With the file gone, the call returns false.
                    Assert.False(Support.SetupPgDatabaseDefaults());
                }
            });
        }
    }
}

/*
 * Tests of the Forecast window and its MdlWx against station bulletins served on 127.0.0.1. Each
 * load waits until btOk is enabled, then reads grid rows by the key in their first cell. Field and
 * Call use reflection to read non-public fields and run the non-public MdlWx methods getRule,
 * formatWinds and formatVis directly.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ExtendedForecast;
using Xunit;
using static Tests.TestEnv;

namespace Tests
{
    public class ForecastTests
    {
        /// <summary>
        /// GetField finds only non-public instance fields, so a wrong name returns null and the
        /// GetValue call then throws.
        /// </summary>
        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Invoke needs arguments that match the method's parameter types, such as an int row index
        /// then strings for getRule, and the result is cast to string.
        /// </summary>
        private static string Call(MdlWx mdl, string method, params object[] args)
        {
            return (string)typeof(MdlWx).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mdl, args);
        }

        [Fact]
        public void ForecastWindowListsBothStationsByTimeAndDistance()
        {
            OnUi(() =>
            {
                Forecast forecast = new Forecast();
                // The three lists line up by position: KDCA at 0 nm and 0, KRIC at 81 nm and 200.
                forecast.getMdlWeather("KDCA,KRIC", "0,81", "0,200");
                forecast.Show();
                // An enabled OK button marks the end of the load, after which updInProgress must
                // be false.
                WaitFor(() => Find<Button>(forecast, "btOk").Enabled);
                Assert.False((bool)Field(Field(forecast, "mdlWx"), "updInProgress"));

                DataGridViewRow[] rows = Find<DataGridView>(forecast, "dataGrid_MDL").Rows.Cast<DataGridViewRow>().ToArray();
                string[] keys = rows.Select(r => (string)r.Cells[0].Value).ToArray();
                // Keys must rise strictly in ordinal order, so duplicate keys would fail.
                for (int i = 1; i < keys.Length; i++)
                    Assert.True(string.CompareOrdinal(keys[i - 1], keys[i]) < 0, keys[i - 1] + " before " + keys[i]);
                // A 15-character time key heads each time, and its station rows follow as time,
                // four-digit distance and id, so KRIC at 81 nm sorts after KDCA as 0081.
                Assert.Equal(new[] { "2026-12-13:1500", "2026-12-13:1500:0000:KDCA", "2026-12-13:1500:0081:KRIC", "2026-12-13:1800" }, keys.Take(4));
                Assert.Equal("2026-12-21:0000:0081:KRIC", keys.Last());
                // 23 NBS times, then the NBE times that come after them.
                Assert.Equal(33, keys.Count(k => k.Length == 15));
                // Each time row shows its time in readable form in the third cell.
                Assert.All(rows.Where(r => r.Cells[0].Value.ToString().Length == 15), r => Assert.StartsWith("2026-12-", (string)r.Cells[2].Value));
                Assert.Equal("2026-12-13 15:00", rows[0].Cells[2].Value);

                // Cells starts at the fourth cell, so station, distance and bearing come first,
                // then flight rule, two readings, winds, visibility, sky and precipitation.
                Assert.Equal(new[] { "KDCA", "0", "0", "V", "1/34", "1/34", "Calm", "10", "Clear", "Rain: 70%, Snow: 20%" }, Cells(forecast, "2026-12-13:1500:0000:KDCA"));
                Assert.Equal(new[] { "KDCA", "0", "0", "M", "8/48", "2/37", "220°@12", "4", "Broken at 2500", "Rain: 10%, Thuderstorm: 30%" }, Cells(forecast, "2026-12-13:1800:0000:KDCA"));
                // Rows 1 and 4 are KDCA at 1500 and at 1800, so the row colour follows the rule, V
                // green and M blue.
                Assert.Equal(new[] { Color.LightGreen, Color.LightBlue }, new[] { 1, 4 }.Select(i => rows[i].DefaultCellStyle.BackColor));
                // An NBE row: no flight rule or visibility, the sky from the spread.
                Assert.Equal(new[] { "KDCA", "0", "0", null, "11/52", "9/49", "220°@17G23", null, "Scattered at 0 to 800", "Rain: 60%, Thuderstorm: 20%" }, Cells(forecast, "2026-12-16:1200:0000:KDCA"));
                forecast.Dispose();
            });
        }

        /// <summary>The cells of the grid row with this key, from the station on.</summary>
        private static string[] Cells(Forecast forecast, string key)
        {
            return Find<DataGridView>(forecast, "dataGrid_MDL").Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == key)
                .Cells.Cast<DataGridViewCell>().Skip(3).Select(c => c.Value?.ToString()).ToArray();
        }

        [Fact]
        public void ColdBulletinKeepsEveryColumnInPlace()
        {
            OnUi(() =>
            {
                Forecast forecast = new Forecast();
                // KBWI at 25 nm with bearing 51, so its keys carry 0025.
                forecast.getMdlWeather("KBWI", "25", "51");
                forecast.Show();
                WaitFor(() => Find<Button>(forecast, "btOk").Enabled);
                // Temperatures below zero, and full 3-character NBS columns such as SKY 100.
                Assert.Equal(new[] { "KBWI", "25", "51", "I", "-15/5", "-20/-4", "340°@12", "6", "Overcast at 800", "Rain: 70%, Snow: 20%" }, Cells(forecast, "2026-12-13:1800:0025:KBWI"));
                Assert.Equal(new[] { "KBWI", "25", "51", "V", "-24/-12", "-27/-18", "340°@16G20", "10", "Broken at 6000", "Snow: 20%" }, Cells(forecast, "2026-12-14:0300:0025:KBWI"));
                // This NBE row has null rule and visibility, like the KDCA one above.
                Assert.Equal(new[] { "KBWI", "25", "51", null, "-19/-3", "-23/-11", "310°@12G18", null, "Scattered at 2200 to 2500", "Rain: 30%, Thuderstorm: 20%" }, Cells(forecast, "2026-12-17:0000:0025:KBWI"));
                forecast.Dispose();
            });
        }

        [Fact]
        public void AStationWithNoBulletinEndsTheWaitWithAnEmptyGrid()
        {
            OnUi(() =>
            {
                Forecast forecast = new Forecast();
                // NBM names its stations by ICAO id, so DCA has no bulletin.
                forecast.getMdlWeather("DCA", "0", "0");
                forecast.Show();
                // The wait is longer here, and an enabled OK button shows the load still ends when
                // no bulletin comes back.
                WaitFor(() => Find<Button>(forecast, "btOk").Enabled, 60);
                // Not even time rows are added when no station has data.
                Assert.Empty(Find<DataGridView>(forecast, "dataGrid_MDL").Rows);
                forecast.Dispose();
            });
        }

        [Fact]
        public void FlightRuleWindsAndVisibilityBands()
        {
            OnUi(() =>
            {
                // One row with only a key column is enough, since only row 0's back colour is read
                // after each getRule call.
                DataGridView grid = new DataGridView();
                grid.Columns.Add("Key", "Key");
                grid.Rows.Add();
                MdlWx mdl = new MdlWx(grid, new Microsoft.Web.WebView2.WinForms.WebView2(), new Button(), new Label());
                (string cig, string vis, string rule, Color color)[] rules =
                {
                    ("-88", "51", "V", Color.LightGreen), ("31", "100", "V", Color.LightGreen),
                    ("30", "100", "M", Color.LightBlue), ("-88", "50", "M", Color.LightBlue), ("10", "30", "M", Color.LightBlue),
                    ("9", "100", "I", Color.Red), ("10", "29", "I", Color.Red), ("5", "10", "I", Color.Red),
                    ("4", "100", "L", Color.Magenta), ("50", "9", "L", Color.Magenta),
                };
                foreach (var r in rules)
                {
                    Assert.Equal(r.rule, Call(mdl, "getRule", 0, r.cig, r.vis));
                    Assert.Equal(r.color, grid.Rows[0].DefaultCellStyle.BackColor);
                }

                // Direction 00 gives Calm even though speed 3 and gust 5 are passed.
                Assert.Equal("Calm", Call(mdl, "formatWinds", "00", "3", "5"));
                // The direction is given in tens of degrees, so 27 shows as 270°, and a gust equal
                // to the speed adds no G.
                Assert.Equal("270°@12", Call(mdl, "formatWinds", "27", "12", "12"));
                // These cases set when the gust is shown: 9 with 14 shows only 14, while 9 with 15
                // and 10 with 14 keep both.
                Assert.Equal("270°@14", Call(mdl, "formatWinds", "27", "9", "14"));
                Assert.Equal("270°@9G15", Call(mdl, "formatWinds", "27", "9", "15"));
                Assert.Equal("270°@10G14", Call(mdl, "formatWinds", "27", "10", "14"));

                // Each band edge is paired with the value just under it: 30 gives 3 but 29 gives 2
                // 1/2, and 5 gives 1/2 but 4 gives <1/2.
                string[] bands = new[] { "104", "30", "29", "25", "20", "15", "10", "5", "4" }.Select(v => Call(mdl, "formatVis", v)).ToArray();
                Assert.Equal(new[] { "10", "3", "2 1/2", "2 1/2", "2", "1 1/2", "1", "1/2", "<1/2" }, bands);
            });
        }
    }
}

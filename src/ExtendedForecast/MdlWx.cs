/*
 * Fetches text forecast bulletins for a list of stations through an embedded browser page, parses
 * the short-range (NBS) and extended (NBE) bulletins out of the page text, and fills a grid with
 * one row per forecast time and station. getMdlWeather turns comma-separated station, distance and
 * bearing lists into apList, and getMdlForecast then loads the page, polls it until the text
 * settles and hands the text to decodeMdlData. decodeMdlData splits the text into station records;
 * each parse path works out the forecast times, adds a header row per time, pulls the labelled
 * data rows and formats each value into the grid. Rows carry a sortable key in column 0 and are
 * sorted on it at the end. A five-second timer reloads the same station list once an hour at
 * minute 30 and keeps the scroll position across that reload.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.Net.Http;

namespace ExtendedForecast
{

    public class MdlWx
    {
        /// <summary>
        /// Cell indexes of the grid columns, in the order the designer defines them. Several
        /// methods also use colVis, colSky and colConditions as the plain numbers 10, 11 and 12 in
        /// thresholds and array indexes.
        /// </summary>
        public const int colKey = 0;
        public const int colMark = 1;
        public const int colDate = 2;
        public const int colStation = 3;
        public const int colDist = 4;
        public const int colBrg = 5;
        public const int colRule = 6;
        public const int colTemp = 7;
        public const int colDewPt = 8;
        public const int colWinds = 9;
        public const int colVis = 10;
        public const int colSky = 11;
        public const int colConditions = 12;

        private readonly string apiKey;
        private readonly HttpClient client;

        /// <summary>
        /// Shared controls owned by the form: the browser that loads the bulletin page, the grid
        /// being filled, the "updating" label shown while the page loads, and the button re-enabled
        /// once a load finishes.
        /// </summary>
        private Microsoft.Web.WebView2.WinForms.WebView2 WebView_MOS;
        private System.Windows.Forms.DataGridView dataGrid_MDL;
        private System.Windows.Forms.Label Mdl_UpdateMessage;
        private System.Windows.Forms.Button btOk;

        /// <summary>
        /// Static, so one factor applies to every instance; setColWidth multiplies each designed
        /// width by it.
        /// </summary>
        private static double ScreenFactor = 1.0;
        /// <summary>
        /// Maps each station id to "distance|bearing", which the fill methods split to fill the
        /// Dist and BRG cells and to build row keys. refreshMdlWeather reuses it as it stands.
        /// </summary>
        NameValueCollection apList = new();
        private System.Timers.Timer timer;
        /// <summary>
        /// doUpdate lets the timer refresh once per minute-30 window; updInProgress blocks timer
        /// refreshes while getMdlWeather rebuilds the list.
        /// </summary>
        private bool doUpdate = false;
        /// <summary>
        /// First visible grid row, restored by decodeMdlData after the rows are rebuilt; -1 means
        /// do not restore.
        /// </summary>
        int scrollPosition = -1;
        private bool updInProgress = false;

        public MdlWx(System.Windows.Forms.DataGridView dataGrid, Microsoft.Web.WebView2.WinForms.WebView2 webView_MOS,
            Button btok, Label mdl_UpdateMessage)
        {
            dataGrid_MDL = dataGrid;

            WebView_MOS = webView_MOS;
            btOk = btok;
            Mdl_UpdateMessage = mdl_UpdateMessage;

            // Fires every 5 s and repeats, but starts disabled; getMdlWeather enables it after the
            // first load.
            timer = new System.Timers.Timer(5000);
            timer.Elapsed += TimerExpired;
            timer.Enabled = false;
            timer.AutoReset = true;
        }

        private void printTime(string s)
        {
            DateTime localDate = DateTime.Now;
        }

        /// <summary>
        /// Also runs setupDatagrid, so it must be called after the grid columns exist and after the
        /// WebView2's CoreWebView2 is initialised, because that property is null until then.
        /// </summary>
        public void setScreenFactor(double screenFactor)
        {
            ScreenFactor = screenFactor;
            setupDatagrid();
        }
        /// <summary>
        /// Runs on a timer thread, so the refresh is sent to the grid's UI thread with Invoke.
        /// Example: a tick at 12:30:02 refreshes and clears doUpdate; a tick at 12:30:07 is still
        /// in minute 30 but skips; the first tick at 12:31 sets doUpdate again, so the next refresh
        /// comes at 13:30.
        /// </summary>
        private void TimerExpired(Object source, System.Timers.ElapsedEventArgs e)
        {
            if (e.SignalTime.Minute == 30 && doUpdate == true && updInProgress == false)
            {
                doUpdate = false;
                dataGrid_MDL.Invoke(new Action(() =>
                {
                    refreshMdlWeather();
                }));
            }
            if (e.SignalTime.Minute != 30)
                doUpdate = true;
        }
        /// <summary>
        /// Styles the headers, freezes the station column so it stays visible while scrolling
        /// sideways, sizes every column, then opens the bulletin page with no stations selected.
        /// </summary>
        private async void setupDatagrid()
        {
            dataGrid_MDL.Columns["mdl_Rule"].HeaderText = "Flight\nRule";
            dataGrid_MDL.Columns["mdl_Conditions"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            dataGrid_MDL.EnableHeadersVisualStyles = false;
            dataGrid_MDL.ColumnHeadersDefaultCellStyle.BackColor = Color.Blue;
            dataGrid_MDL.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;

            dataGrid_MDL.Columns["mdl_apId"].Frozen = true;

            setColWidth("mdl_DateTime", 110, "Date UTC Time ");
            setColWidth("mdl_apId", 50, "Station");
            setColWidth("mdl_Dist", 40, "Dist");
            setColWidth("mdl_Brg", 40, "BRG");
            setColWidth("mdl_Rule", 40, "Flight\nRule");
            setColWidth("mdl_Temp", 60, "Temp\n°C/°F");
            setColWidth("mdl_DewPt", 60, "DewPt\n°C/°F");
            setColWidth("mdl_Winds", 100, "Winds\nKts");
            setColWidth("mdl_Vis", 40, "Vis\nSM");
            setColWidth("mdl_Sky", 150, "Sky\nFt AGL");
            setColWidth("mdl_Conditions", 150, "Conditions");

            WebView_MOS.CoreWebView2.Navigate(DrariTia.Support.WebAddress("https://www.weather.gov/mdl/nbm_text"));
        }
        /// <summary>
        /// Width and minimum width are set to the same scaled value, so a column cannot be dragged
        /// narrower than its design width. Example: 110 at a factor of 1.5 gives 165 pixels.
        /// </summary>
        private void setColWidth(string colName, double width, string hdrTxt)
        {
            dataGrid_MDL.Columns[colName].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGrid_MDL.Columns[colName].MinimumWidth = (int)(width * ScreenFactor);
            dataGrid_MDL.Columns[colName].Width = (int)(width * ScreenFactor);
            dataGrid_MDL.Columns[colName].HeaderText = hdrTxt;
        }
        /// <summary>
        /// Saves the scroll row before the reload so that decodeMdlData can return the view to the
        /// same place.
        /// </summary>
        public void refreshMdlWeather()
        {
            scrollPosition = dataGrid_MDL.FirstDisplayedScrollingRowIndex;
            getMdlForecast(apList);
        }
        /// <summary>
        /// The three arguments are parallel comma-separated lists, such as "KAAA, KBBB", "12, 30"
        /// and "90, 270"; item i of each list belongs to the same station. Any null list ends the
        /// call before the timer is touched.
        /// </summary>
        public void getMdlWeather(string mdlAp, string mdlApDist, string mdlApBrg)
        {
            if (mdlAp == null || mdlApDist == null || mdlApBrg == null)
                return;

            timer.Enabled = false;
            doUpdate = false;
            updInProgress = true;

            string[] aps = Regex.Split(mdlAp, @",\s*");
            string[] dists = Regex.Split(mdlApDist, @",\s*");
            string[] brgs = Regex.Split(mdlApBrg, @",\s*");

            // A new station list starts at the top instead of the old scroll row.
            scrollPosition = -1;


            if (aps.Length != dists.Length || aps.Length != brgs.Length)
            {
                MessageBox.Show("Number of apId, apDist or apBrg\nNot the same.", "Error");
                return;
            }

            // AllKeys returns an array of the keys, so removing entries while looping over it does
            // not disturb the loop.
            foreach (var key in apList.AllKeys)
            {
                apList.Remove(key);
            }
            for (int i = 0; i < aps.Length; i++)
            {
                // A station whose distance item is empty is left out of apList, so it never
                // appears in the page request or the grid.
                if (dists[i] != "")
                    apList.Add(aps[i], string.Format("{0}|{1}", dists[i], brgs[i]));
            }

            getMdlForecast(apList);

            updInProgress = false;
            timer.Enabled = true;
            doUpdate = true;
        }
        /// <summary>
        /// Shows the "updating" label in place of the grid while the page loads. The method is
        /// async void, so the caller continues as soon as the first await is reached.
        /// </summary>
        private async void getMdlForecast(NameValueCollection apList)
        {
            string result = "";
            string stations = "";
            dataGrid_MDL.Visible = false;
            Mdl_UpdateMessage.Visible = true;


            foreach (var key in apList.AllKeys)
            {
                // Builds ",A,B" from keys A and B; the next line strips the leading comma to give
                // "A,B" for the sta parameter.
                stations = string.Format("{0},{1}", stations, key.Split('|')[0]);
            }
            stations = Regex.Replace(stations, @"^,", "");
            WebView_MOS.CoreWebView2.Navigate(DrariTia.Support.WebAddress(string.Format("https://www.weather.gov/mdl/nbm_text?ele=nbs,nbe&sta={0}", stations)));

            int lastLen = 0;
            int readCnt = 0;
            int pollCnt = 0;
            // The page fills the "demo" element a piece at a time. The text counts as complete
            // once it contains a closing pre tag and its length has stayed the same for more than
            // 5 consecutive 100 ms polls. Each growth in length resets that count. After 300 polls
            // (about 30 s) the wait ends with what the page holds, so a page that fails to load or
            // has no bulletin leaves an empty grid instead of waiting for good.
            while (++pollCnt <= 300)
            {
                System.Threading.Thread.Sleep(100);
                Application.DoEvents();
                // ExecuteScriptAsync returns the script's value JSON-encoded, so the text arrives
                // as one quoted string with its line breaks written as escape sequences.
                result = await WebView_MOS.CoreWebView2.ExecuteScriptAsync("document.getElementById(\"demo\").innerHTML");

                if (Regex.IsMatch(result, @"/pre>"))
                {
                    if (lastLen != result.Length)
                    {
                        lastLen = result.Length;
                        readCnt = 0;
                    }
                    else
                    {
                        // The length check keeps a nearly empty reading, such as an empty string,
                        // from counting as a finished page.
                        if (++readCnt > 5 && result.Length > 20)
                            break;
                    }
                }
            }

            decodeMdlData(result);

            // Key strings start with the forecast time, so this ascending sort puts each time's
            // header row ahead of its station rows, which then follow in order of zero-padded
            // distance.
            dataGrid_MDL.Sort(dataGrid_MDL.Columns["Key"], System.ComponentModel.ListSortDirection.Ascending);

            Mdl_UpdateMessage.Visible = false;
            dataGrid_MDL.Visible = true;

            btOk.Enabled = true;

        }
        /// <summary>
        /// Decodes whatever the page holds right now, with no waiting, and sorts it the same way
        /// getMdlForecast does.
        /// </summary>
        private async void button2_Click(object sender, EventArgs e)
        {
            var result = await WebView_MOS.CoreWebView2.ExecuteScriptAsync("document.getElementById(\"demo\").innerHTML");
            decodeMdlData(result);
            dataGrid_MDL.Sort(dataGrid_MDL.Columns["Key"], System.ComponentModel.ListSortDirection.Ascending);
        }
        /// <summary>
        /// Returns 23 times three hours apart, formatted "yyyy-MM-dd:HH00", and adds a header row
        /// for each one. The first hour comes from the first value after the UTC label. If the
        /// first day on the DT line differs from the bulletin date, the start moves one day on.
        /// Example: bulletin day 5, UTC starting at 03 and DT starting at 6 give day 6 at 0300. If
        /// a match or parse fails, the exception is caught and the array comes back partly or
        /// wholly null.
        /// </summary>
        string[] getNbsForecastTimes(string data)
        {
            string[] forecastTimes = new string[23];
            try
            {
                var match = Regex.Match(data, @"\s+[0-9A-Z]{3,4}\s+NBM.+NBS.+?(\d{1,2})/(\d{1,2})/(\d{4}).+UTC");
                if (!match.Success)
                    return forecastTimes;

                int startMo = int.Parse(match.Groups[1].Value);
                int startDay = int.Parse(match.Groups[2].Value);
                int startYr = int.Parse(match.Groups[3].Value);

                match = Regex.Match(data, @"\sUTC\s+(\d\d)");
                int startHr = int.Parse(match.Groups[1].Value);
                match = Regex.Match(data, @"\sDT\s+/\w+\s+(\d{1,2})");
                int startDtDay = int.Parse(match.Groups[1].Value);

                DateTime dt = new DateTime(startYr, startMo, startDay, startHr, 0, 0);
                if (startDtDay != startDay)
                    dt = dt.AddDays(1);
                string format = "yyyy-MM-dd:HH";

                for (int i = 0; i < forecastTimes.Length; i++)
                {
                    forecastTimes[i] = string.Format("{0}00", dt.ToString(format));
                    addTimeKeyRow(forecastTimes[i]);
                    dt = dt.AddHours(3);
                }
            }
            catch (Exception)
            {
                return forecastTimes;
            }
            return forecastTimes;
        }
        /// <summary>
        /// Returns 15 times that alternate between 0000 and 1200 and start on the day after the
        /// bulletin date, adding a header row for each one. When the text has a UTC line starting
        /// at 00, the list begins at day+1 0000, then day+1 1200, then day+2 0000. Otherwise it
        /// begins at day+1 1200. The method returns null when the bulletin header does not match.
        /// </summary>
        string[] getNbeForecastTimes(string data)
        {
            bool startAt00 = Regex.IsMatch(data, @"UTC\s+00");

            var match = Regex.Match(data, @"\s+[0-9A-Z]{3,4}\s+NBM.+NBE.+?(\d{1,2})/(\d{1,2})/(\d{4}).+UTC");
            if (match.Success)
            {
                string[] forecastTimes = new string[15];
                int startMo = int.Parse(match.Groups[1].Value);
                int startDay = int.Parse(match.Groups[2].Value);
                int startYr = int.Parse(match.Groups[3].Value);

                DateTime dt = new DateTime(startYr, startMo, startDay);
                dt = dt.AddDays(1);
                string format = "yyyy-MM-dd";

                for (int i = 0; i < forecastTimes.Length; i++)
                {
                    if (startAt00)
                    {
                        forecastTimes[i] = string.Format("{0}:0000", dt.ToString(format));
                        addTimeKeyRow(forecastTimes[i], true);
                        startAt00 = false;
                    }
                    else
                    {
                        forecastTimes[i] = string.Format("{0}:1200", dt.ToString(format));
                        addTimeKeyRow(forecastTimes[i], true);
                        dt = dt.AddDays(1);
                        startAt00 = true;
                    }
                }
                return forecastTimes;
            }
            return null;
        }
        /// <summary>
        /// Linear search over column 0 for an exact key match; returns the row index, or -1 if no
        /// row has that key.
        /// </summary>
        int keyExist(string key)
        {
            for (int i = 0; i < dataGrid_MDL.Rows.Count; i++)
            {
                if ((string)dataGrid_MDL.Rows[i].Cells[0].Value == key)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Creates the header row for a forecast time, or reuses it if the key is already present.
        /// The Date cell shows "yyyy-MM-dd HH:MM". NBS always rewrites that label, while NBE writes
        /// it only when it creates the row, so a time the NBS bulletin already added keeps the NBS
        /// label.
        /// </summary>
        void addTimeKeyRow(string key, bool isNbe = false)
        {
            int n = keyExist(key);
            bool newRow = false;
            if (keyExist(key) == -1)
            {
                n = dataGrid_MDL.Rows.Add();
                newRow = true;
            }

            dataGrid_MDL.Rows[n].Cells[0].Value = key;


            var match = Regex.Match(key, @"(\d\d\d\d-\d\d-\d\d):(\d\d)(\d\d)");
            if (match.Success)
            {
                if (isNbe)
                {
                    if (newRow)
                        dataGrid_MDL.Rows[n].Cells[2].Value = string.Format("{0} {1}:{2}", match.Groups[1].Value, match.Groups[2], match.Groups[3]);
                }
                else
                {
                    dataGrid_MDL.Rows[n].Cells[2].Value = string.Format("{0} {1}:{2}", match.Groups[1].Value, match.Groups[2], match.Groups[3]);
                }
            }
            else
            {
                // Fallback label for a key without the "date:HHMM" form, with the colon shown as "
                // <".
                key = Regex.Replace(key, ":", " <");
                dataGrid_MDL.Rows[n].Cells[2].Value = key;
            }

        }
        string formatWinds(string dir, string wsp, string gst)
        {
            int wspInt = int.Parse(wsp);
            int gstInt = int.Parse(gst);

            if (dir == "00")
                return "Calm";
            if (wsp == gst)
            {
                return string.Format("{0}0°@{1}", dir, wsp);
            }
            else if (wspInt < colVis && gstInt < 15)
            {
                return string.Format("{0}0°@{1}", dir, gst);
            }
            else
                return string.Format("{0}0°@{1}G{2}", dir, wsp, gst);
        }
        /// <summary>
        /// Input is whole degrees F and the result is "C/F". Integer division truncates toward
        /// zero: 50 gives "10/50", and 20 gives (-12*5)/9 = -6, so "-6/20".
        /// </summary>
        string formatTemp(string t)
        {
            int tInt = int.Parse(t);
            return string.Format("{0}/{1}", f2c(tInt), tInt);
        }
        private int f2c(int f)
        {
            int c = (f - 32) * 5 / 9;
            return c;
        }
        string formatNbeSky(string temp, string txn, string dpt, string cover)
        {
            string coverStr;
            // The temperature/dew point spread is multiplied by 286 and cut down to whole
            // hundreds. Example: 70 and 60 give 10*286 = 2860, then 28, then 2800. A negative
            // spread is set to 0.
            int t = (int.Parse(temp) - int.Parse(dpt)) * 286 / 100 * 100;
            if (t < 0)
                t = 0;
            int tx = (int.Parse(txn) - int.Parse(dpt)) * 286 / 100 * 100;
            if (tx < 0)
                tx = 0;
            int c = int.Parse(cover);
            // Cover is a percentage: 90 and above is Overcast, 50 Broken, 25 Scattered, 10
            // (colVis) Few, and anything lower is Clear.
            if (c >= 90)
                coverStr = "Overcast";
            else if (c >= 50)
                coverStr = "Broken";
            else if (c >= 25)
                coverStr = "Scattered";
            else if (c >= colVis)
                coverStr = "Few";
            else
                coverStr = "Clear";


            // The two heights are shown as a range from the lower one to the higher one, or as a
            // single height when they are equal.
            if (tx == t)
                return string.Format("{0} at {1}", coverStr, t);
            else if (tx > t)
                return string.Format("{0} at {1} to {2}", coverStr, t, tx);
            else
                return string.Format("{0} at {1} to {2}", coverStr, tx, t);
        }
        /// <summary>
        /// The value -88 is shown as Clear whatever the cover. Any other ceiling is multiplied by
        /// 100, so "12" gives 1200, and the cover label follows the same thresholds as
        /// formatNbeSky.
        /// </summary>
        string formatNbsSky(string cig, string cover)
        {
            if (cig == "-88")
                return "Clear";
            else
            {
                string cvr;
                int c = int.Parse(cig) * 100;
                int co = int.Parse(cover);
                if (co >= 90)
                    cvr = "Overcast";
                else if (co >= 50)
                    cvr = "Broken";
                else if (co >= 25)
                    cvr = "Scattered";
                else if (co >= colVis)
                    cvr = "Few";
                else
                    cvr = "Clear";

                return string.Format("{0} at {1}", cvr, c);
            }
        }
        /// <summary>
        /// Values of 30 and above are divided by 10 and shown with no decimals, so 60 gives "6".
        /// Lower values step down through fixed fractions, with 10 (colVis) to 14 giving "1" and
        /// anything under 5 giving "&lt;1/2".
        /// </summary>
        string formatVis(string v)
        {
            int i = int.Parse(v);
            if (i >= 30)
                return string.Format("{0:f0}", (float.Parse(v) / 10.0));
            else if (i >= 25)
                return "2 1/2";
            else if (i >= 20)
                return "2";
            else if (i >= 15)
                return "1 1/2";
            else if (i >= colVis)
                return "1";
            else if (i >= 5)
                return "1/2";
            else
                return "<1/2";
        }
        /// <summary>
        /// Each percentage above 5 is listed, capped at 100, in the order rain, thunderstorm, snow,
        /// sleet, freezing rain. Every item is prefixed with ", " and the first prefix is removed
        /// at the end. Example: rain 40, thunderstorm 3 and snow 10 give "Rain: 40%, Snow: 10%". If
        /// nothing exceeds 5, the result is an empty string.
        /// </summary>
        string formatConditions(string tsh, string pra, string psn, string ppl, string pzr)
        {
            string result = "";

            if (int.Parse(pra) > 5)
            {
                if (int.Parse(pra) > 100)
                    pra = "100";
                result = string.Format(", Rain: {0}%", pra);
            }
            if (int.Parse(tsh) > 5)
            {
                if (int.Parse(tsh) > 100)
                    tsh = "100";
                result = string.Format("{0}, Thuderstorm: {1}%", result, tsh);
            }

            if (int.Parse(psn) > 5)
            {
                if (int.Parse(psn) > 100)
                    psn = "100";
                result = string.Format("{0}, Snow: {1}%", result, psn);
            }
            if (int.Parse(ppl) > 5)
            {
                if (int.Parse(ppl) > 100)
                    ppl = "100";
                result = string.Format("{0}, Sleet: {1}%", result, ppl);
            }
            if (int.Parse(pzr) > 5)
            {
                if (int.Parse(pzr) > 100)
                    pzr = "100";
                result = string.Format("{0}, Freezing Rain: {1}%", result, pzr);
            }
            if (result.Length > 2)
                return result.Substring(2);
            return result;
        }

        /// <summary>
        /// data holds the 12 labelled rows from parseNbeStation, read by position. Splitting on
        /// runs of spaces and '|' makes item i of each row line up with times[i]. Only rows whose
        /// key is new get filled. A failed parse stops filling that row but keeps it, with the
        /// cells after the failure left empty. Visibility and flight rule are left blank for NBE
        /// rows.
        /// </summary>
        private void fillNbeDataGrid(string apId, string[] times, string[] data)
        {
            if (apId == "")
                return;
            var temp = Regex.Split(data[0].Trim(), @"[ |]+");
            var dpt = Regex.Split(data[1].Trim(), @"[ |]+");
            var sky = Regex.Split(data[2].Trim(), @"[ |]+");
            var wdr = Regex.Split(data[3].Trim(), @"[ |]+");
            var wsp = Regex.Split(data[4].Trim(), @"[ |]+");
            var gst = Regex.Split(data[5].Trim(), @"[ |]+");
            var t12 = Regex.Split(data[6].Trim(), @"[ |]+");
            var pra = Regex.Split(data[7].Trim(), @"[ |]+");
            var psn = Regex.Split(data[8].Trim(), @"[ |]+");
            var ppl = Regex.Split(data[9].Trim(), @"[ |]+");
            var pzr = Regex.Split(data[colVis].Trim(), @"[ |]+");
            var txn = Regex.Split(data[colSky].Trim(), @"[ |]+");

            // An apId missing from apList makes these lookups fail, and the exception is not
            // caught here.
            int dist = int.Parse(apList[apId].Split('|')[0]);
            int brg = int.Parse(apList[apId].Split('|')[1]);

            for (int i = 0; i < times.Length; i++)
            {
                // Key is "time:distance:station" with the distance padded to four digits: a
                // distance of 42 gives "...:0042:KAAA". The padding makes text order match numeric
                // order, so the sort lists nearer stations first within each time.
                string key = string.Format("{0}:{1:D4}:{2}", times[i], dist, apId);
                int n = keyExist(key);
                if (n == -1)
                {
                    n = dataGrid_MDL.Rows.Add();
                    try
                    {
                        dataGrid_MDL.Rows[n].Cells[0].Value = key;
                        dataGrid_MDL.Rows[n].Cells[4].Value = dist;
                        dataGrid_MDL.Rows[n].Cells[5].Value = brg;
                        dataGrid_MDL.Rows[n].Cells[3].Value = apId;
                        dataGrid_MDL.Rows[n].Cells[colTemp].Value = formatTemp(temp[i]);
                        dataGrid_MDL.Rows[n].Cells[colDewPt].Value = formatTemp(dpt[i]);
                        dataGrid_MDL.Rows[n].Cells[colWinds].Value = formatWinds(wdr[i], wsp[i], gst[i]);
                        dataGrid_MDL.Rows[n].Cells[colConditions].Value = formatConditions(t12[i], pra[i], psn[i], ppl[i], pzr[i]);
                        dataGrid_MDL.Rows[n].Cells[colSky].Value = formatNbeSky(temp[i], txn[i], dpt[i], sky[i]);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

        }
        /// <summary>
        /// The station id is the first 3 to 4 letters or digits at the start of the record.
        /// </summary>
        private void parseNbsReport(string stationReport)
        {
            string[] times = getNbsForecastTimes(stationReport);
            string apId = Regex.Match(stationReport, @"^\s*([1-9A-Z]{3,4})\s").Groups[1].Value;
            var nbsData = parseNbsStation(stationReport);
            for (int n = 0; n < nbsData.Length; n++)
            {
                int interval = 3;
                // Each step is 4 because the string gets one character longer with every insert.
                // Example: the capture " 100101" becomes " 100|101", so values wide enough to
                // touch are still split apart.
                for (int i = 4; i < nbsData[n].Length; i += interval + 1)
                {
                    nbsData[n] = nbsData[n].Insert(i, "|");
                }
            }

            fillNbsDataGrid(apId, times, nbsData);
        }
        /// <summary>
        /// Unlike the NBE path, an existing row with the same key is filled again, so the latest
        /// values replace earlier ones. The flight rule is computed last because getRule also
        /// colours the row it is given.
        /// </summary>
        private void fillNbsDataGrid(string apId, string[] times, string[] data)
        {
            if (apId == "")
                return;
            var temp = Regex.Split(data[0].Trim(), @"[ |]+");
            var dpt = Regex.Split(data[1].Trim(), @"[ |]+");
            var sky = Regex.Split(data[2].Trim(), @"[ |]+");
            var wdr = Regex.Split(data[3].Trim(), @"[ |]+");
            var wsp = Regex.Split(data[4].Trim(), @"[ |]+");
            var gst = Regex.Split(data[5].Trim(), @"[ |]+");
            var t03 = Regex.Split(data[6].Trim(), @"[ |]+");
            var pra = Regex.Split(data[7].Trim(), @"[ |]+");
            var psn = Regex.Split(data[8].Trim(), @"[ |]+");
            var ppl = Regex.Split(data[9].Trim(), @"[ |]+");
            var pzr = Regex.Split(data[colVis].Trim(), @"[ |]+");
            var vis = Regex.Split(data[colSky].Trim(), @"[ |]+");
            var cig = Regex.Split(data[colConditions].Trim(), @"[ |]+");


            int dist = int.Parse(apList[apId].Split('|')[0]);
            int brg = int.Parse(apList[apId].Split('|')[1]);

            for (int i = 0; i < times.Length; i++)
            {
                string key = string.Format("{0}:{1:D4}:{2}", times[i], dist, apId);
                int n = keyExist(key);
                if (n == -1)
                {
                    n = dataGrid_MDL.Rows.Add();
                }
                try
                {
                    dataGrid_MDL.Rows[n].Cells[0].Value = key;
                    dataGrid_MDL.Rows[n].Cells[3].Value = apId;
                    dataGrid_MDL.Rows[n].Cells[4].Value = dist;
                    dataGrid_MDL.Rows[n].Cells[5].Value = brg;
                    dataGrid_MDL.Rows[n].Cells[colTemp].Value = formatTemp(temp[i]);
                    dataGrid_MDL.Rows[n].Cells[colDewPt].Value = formatTemp(dpt[i]);
                    dataGrid_MDL.Rows[n].Cells[colWinds].Value = formatWinds(wdr[i], wsp[i], gst[i]);
                    dataGrid_MDL.Rows[n].Cells[colConditions].Value = formatConditions(t03[i], pra[i], psn[i], ppl[i], pzr[i]);
                    dataGrid_MDL.Rows[n].Cells[colSky].Value = formatNbsSky(cig[i], sky[i]);
                    dataGrid_MDL.Rows[n].Cells[colVis].Value = formatVis(vis[i]);
                    dataGrid_MDL.Rows[n].Cells[colRule].Value = getRule(n, cig[i], vis[i]);
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Ceiling and visibility arrive as the raw bulletin numbers. A ceiling of -88 counts as
        /// 50, so it falls in the top band. A ceiling above 30 with visibility above 50 gives "V"
        /// on light green. A ceiling of at least 10 (colVis) with visibility of at least 30 gives
        /// "M" on light blue. A ceiling of at least 5 with visibility of at least 10 gives "I" on
        /// red. Anything else gives "L" on magenta. Example: ceiling 20 and visibility 40 give "M".
        /// </summary>
        string getRule(int row, string ceiling, string vis)
        {
            int c = int.Parse(ceiling);
            int v = int.Parse(vis);

            if (c == -88)
                c = 50;
            if (c > 30 && v > 50)
            {
                dataGrid_MDL.Rows[row].DefaultCellStyle.BackColor = Color.LightGreen;
                return "V";
            }
            else if (c >= colVis && v >= 30)
            {
                dataGrid_MDL.Rows[row].DefaultCellStyle.BackColor = Color.LightBlue;
                return "M";
            }
            else if (c >= 5 && v >= colVis)
            {
                dataGrid_MDL.Rows[row].DefaultCellStyle.BackColor = Color.Red;
                return "I";
            }
            dataGrid_MDL.Rows[row].DefaultCellStyle.BackColor = Color.Magenta;
            return "L";
        }
        /// <summary>
        /// Returns the 13 rows in a fixed order, and fillNbsDataGrid reads them by position. The
        /// constants 10, 11 and 12 act here as plain array indexes. A label that is missing leaves
        /// an empty string. Each capture starts with the space before the first column, so that
        /// parseNbsReport's '|' falls between the 3-character columns. TMP and DPT allow '-' for
        /// temperatures below zero, and CIG so that -88 can be captured.
        /// </summary>
        private string[] parseNbsStation(string record)
        {
            // Each pattern takes the first occurrence of its label in the record, so the row order
            // inside the bulletin does not matter.
            string[] result = new string[13];

            var match = Regex.Match(record, @"TMP([\s\-0-9|]+)");
            result[0] = match.Groups[1].Value;
            match = Regex.Match(record, @"DPT([\s\-0-9|]+)");
            result[1] = match.Groups[1].Value;
            match = Regex.Match(record, @"SKY([\s0-9|]+)");
            result[2] = match.Groups[1].Value;
            match = Regex.Match(record, @"WDR([\s0-9|]+)");
            result[3] = match.Groups[1].Value;
            match = Regex.Match(record, @"WSP([\s0-9|]+)");
            result[4] = match.Groups[1].Value;
            match = Regex.Match(record, @"GST([\s0-9|]+)");
            result[5] = match.Groups[1].Value;
            match = Regex.Match(record, @"T03([\s0-9|]+)");
            result[6] = match.Groups[1].Value;
            match = Regex.Match(record, @"PRA([\s0-9|]+)");
            result[7] = match.Groups[1].Value;
            match = Regex.Match(record, @"PSN([\s0-9|]+)");
            result[8] = match.Groups[1].Value;
            match = Regex.Match(record, @"PPL([\s0-9|]+)");
            result[9] = match.Groups[1].Value;
            match = Regex.Match(record, @"PZR([\s0-9|]+)");
            result[colVis] = match.Groups[1].Value;
            match = Regex.Match(record, @"VIS([\s0-9|]+)");
            result[colSky] = match.Groups[1].Value;
            match = Regex.Match(record, @"CIG([\s\-0-9|]+)");
            result[colConditions] = match.Groups[1].Value;

            return result;
        }
        /// <summary>
        /// The id pattern here allows exactly one whitespace character before the station id,
        /// whereas the NBS path allows any amount. No '|' markers are inserted on this path.
        /// </summary>
        private void parseNbeReport(string stationReport)
        {
            string[] times = getNbeForecastTimes(stationReport);
            string apId = Regex.Match(stationReport, @"^\s([1-9A-Z]{3,4})\s").Groups[1].Value;
            var nbsData = parseNbeStation(stationReport);
            fillNbeDataGrid(apId, times, nbsData);
        }
        /// <summary>
        /// Removes every row, including header rows, before decoding, so each load rebuilds the
        /// grid from scratch. Text before the first bulletin header, and any record with neither
        /// guidance label, is skipped.
        /// </summary>
        void decodeMdlData(string data)
        {
            dataGrid_MDL.Rows.Clear();
            string[] records = Regex.Split(data, @"NB[SE] TEXT BULLETIN - STATION");
            foreach (var rec in records)
            {
                if (Regex.IsMatch(rec, @"NBS GUIDANCE"))
                {
                    parseNbsReport(rec);
                }
                else if (Regex.IsMatch(rec, @"NBE GUIDANCE"))
                {
                    parseNbeReport(rec);
                }
            }
            // Restores the row saved by refreshMdlWeather, so an hourly refresh keeps the user's
            // place in the list.
            if (scrollPosition != -1)
                dataGrid_MDL.FirstDisplayedScrollingRowIndex = scrollPosition;
        }
        /// <summary>
        /// Returns 12 rows in a fixed order that fillNbeDataGrid reads by position. Positions 10
        /// and 11 hold PZR and TXN. Each label must be followed by a space, and a missing label
        /// leaves an empty string. TMP, DPT and TXN accept '-' so that values below zero are kept.
        /// </summary>
        private string[] parseNbeStation(string record)
        {
            string[] result = new string[12];

            var match = Regex.Match(record, @"TMP ([\s\-0-9|]+)");
            result[0] = match.Groups[1].Value;
            match = Regex.Match(record, @"DPT ([\s\-0-9|]+)");
            result[1] = match.Groups[1].Value;
            match = Regex.Match(record, @"SKY ([\s0-9|]+)");
            result[2] = match.Groups[1].Value;
            match = Regex.Match(record, @"WDR ([\s0-9|]+)");
            result[3] = match.Groups[1].Value;
            match = Regex.Match(record, @"WSP ([\s0-9|]+)");
            result[4] = match.Groups[1].Value;
            match = Regex.Match(record, @"GST ([\s0-9|]+)");
            result[5] = match.Groups[1].Value;
            match = Regex.Match(record, @"T12 ([\s0-9|]+)");
            result[6] = match.Groups[1].Value;
            match = Regex.Match(record, @"PRA ([\s0-9|]+)");
            result[7] = match.Groups[1].Value;
            match = Regex.Match(record, @"PSN ([\s0-9|]+)");
            result[8] = match.Groups[1].Value;
            match = Regex.Match(record, @"PPL ([\s0-9|]+)");
            result[9] = match.Groups[1].Value;
            match = Regex.Match(record, @"PZR ([\s0-9|]+)");
            result[colVis] = match.Groups[1].Value;
            match = Regex.Match(record, @"TXN ([\s\-0-9|]+)");
            result[colSky] = match.Groups[1].Value;

            return result;
        }

    }
}

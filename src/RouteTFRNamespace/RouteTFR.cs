namespace RouteTFRNamespace
{
    using HtmlAgilityPack;
    using HtmlDocument = HtmlAgilityPack.HtmlDocument;
    using DrariTia;
    using System;
    using System.Data;
    using System.Data.SQLite;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows.Forms;

    /// <summary>
    /// Keeps a local SQLite copy of the published TFR list and shows the TFRs near the current
    /// route in the supplied grid. Each TFR is stored as one header row plus one row per circle.
    /// The header row comes from the list page and holds the dates, type, location and url, with
    /// lat left null. Each circle row holds lat, lon (radians) and radius (nm).
    /// </summary>
    class RouteTFR
    {

        private SQLiteConnection tfrDB;
        private bool routeChanged = false;
        private bool tfrDbChanged = false;

        private DataTable tfrDataTable;

        private double[] origApCoordinates;
        private double[] destApCoordinates;
        private double rtW_Double = 0;
        private readonly DataGridView dgv;
        private readonly Button ActiveTfr_button;
        private readonly System.Timers.Timer RefreshTimer;
        /// <summary>
        /// The timer interval is in milliseconds: 1,800,000 ms = 30 minutes.
        /// </summary>
        const int UPDATE_REFRESH_RATE = 1800000;    // 30 minutes

        /**
         * Constructor
		 * 
         * Sets the datagridview in which the results are shown
         * Opens the tfr database, creating it if it does not exist yet
         * Sets up the tfr tables
         * Performes an Api Get on the FAA temporary flight restriction webpage
        */
        public RouteTFR(DataGridView dgv, Button ActiveTfr_button)
        {
            this.dgv = dgv;
            this.ActiveTfr_button = ActiveTfr_button;
            OpenTfrDb();
            SetupTfrTables();
            // This call is not awaited. The download runs on until its first await, and the
            // constructor then continues and starts the timer.
            DoTfrApiGet();
            RefreshTimer = new System.Timers.Timer(interval: UPDATE_REFRESH_RATE);
            InitRefreshTimer();
        }

        /**
         * Tells the program to call OnRefresh each time the RefreshTimer elapses
        */
        private void InitRefreshTimer()
        {
            // Elapsed is raised on the UI thread of the grid's form, which owns the grid and button,
            // and so are the awaits of OnRefresh: the refresh never runs beside the user's own use
            // of them.
            RefreshTimer.SynchronizingObject = dgv.FindForm();
            RefreshTimer.Elapsed += new ElapsedEventHandler(OnRefresh);
            RefreshTimer.AutoReset = true;
            RefreshTimer.Enabled = true;
        }

        /**
         * Gets called when a new route is entered
         * 
		 * Clears everything out from the tfr data table and datagridview
         * Calls the fetch information method
		*/
        public void NewRoute(string origAp, string destAp, string rtW)
        {
            ActiveTfr_button.Visible = false;
            // The rows from the previous route are cleared first, because GetTfrAroundPt only adds
            // IDs not already in the table.
            tfrDataTable.Clear();
            // This call is not awaited. DisplayTFRsOnRoute contains no await, so it finishes
            // before NewRoute returns.
            DisplayTFRsOnRoute(origAp, destAp, rtW);
        }

        /**
         * Queries database for TFR details
         * 
         * Determines which row has been double clicked and determines what the TFR ID is
         * Queries database for url by asking for url where the TFR ID is equal to the one passed in the string
        */
        public string GetTfrDetailLink(int row)
        {
            if (row < 0)
            {
                return null;
            }
            // Column 0 of the grid holds the TFR ID, as set up in SetupTfrTables.
            string tfrId = dgv[0, row].Value.ToString();
            // Only the header row of a TFR has a url; its circle rows leave url null, so they are
            // filtered out here.
            SQLiteCommand cmd = new SQLiteCommand("SELECT url from tfr WHERE tfrId = @tfrId AND url IS NOT NULL", tfrDB);
            _ = cmd.Parameters.AddWithValue("@tfrId", tfrId);
            using SQLiteDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                // The current cell is deselected before the link is returned.
                int colIdx = dgv.CurrentCell.ColumnIndex;
                dgv.Rows[row].Cells[colIdx].Selected = false;
                return dr.GetString(0);
            }
            return null;
        }

        /**
         * Calls API to get updated TFR's
         * 
         * If either the tfr database has been changed OR the route has changed, the TFRs on the route are updated
         * If the DB gets updated then tfrDbChanged = true
         * If a new route is entered, routechanged = true
        */
        private async void OnRefresh(object source, ElapsedEventArgs e)
        {
            // The list is downloaded again on every tick, whether or not a route has been entered.
            // When it cannot be read, the stored TFRs stay as they are until the next tick.
            try
            {
                await DoTfrApiGet();
            }
            catch (Exception)
            {
            }
            if (tfrDbChanged || routeChanged)
            {
                // routeChanged is cleared and the grid emptied before the redraw, so that a TFR
                // deleted from the database leaves the grid.
                routeChanged = false;
                ActiveTfr_button.Visible = false;
                tfrDataTable.Clear();
                UpdateTFRsOnRoute();
                tfrDbChanged = false;
            }
        }

        /**
         * Called when a new route is entered
        * 
         * Sets the width of the route entered by the user to equal to rtW_double
         * Gets the Lat and Lon of origAp and then checks if it is a direct flight or not
         * Updates TFRs on the entered route with new data
         * Indicates that the route has changed
        */
        private async Task DisplayTFRsOnRoute(string origApName, string destApName, string routeWidth)
        {

            // The width is in nautical miles. double.Parse throws if the text is not a number, and
            // nothing here catches that.
            rtW_Double = double.Parse(routeWidth);

            origApCoordinates = GetApCoord(origApName);
            // When the same airport is given for both ends, the search becomes a circle around
            // that airport rather than a corridor.
            if (origApName == destApName)
            {
                destApCoordinates = null;
            }
            else
            {
                destApCoordinates = GetApCoord(destApName);
            }

            UpdateTFRsOnRoute();
            // This makes the next timer tick redraw the route once more, even if the database did
            // not change.
            routeChanged = true;
        }

        /**
         * Updates temporary flight restrictions on route
         * 
         * If the origAp and destAp are the same then we are not flying anywhere
         * If flight is direct we only need to get TFR's around the origAp
         * Otherwise we need to build a buffer presenting the route to get TFRs around
        */
        private async Task UpdateTFRsOnRoute()
        {
            // destApCoordinates is null only for a single-airport search or an unknown
            // destination. An unknown origin gives null origApCoordinates, and the first branch is
            // skipped.
            if (destApCoordinates == null && origApCoordinates != null)
            {
                GetTfrAroundPt(origApCoordinates[0], origApCoordinates[1], rtW_Double);
            }
            else if (destApCoordinates != null)
            {
                BuildRouteTfrDb(origApCoordinates[0], origApCoordinates[1], destApCoordinates[0], destApCoordinates[1], rtW_Double);
            }
        }

        /**
         * Gets Latitude and Longitude of the airports
         * 
         * Asks for the latitude and longitude of an airport with the id or icao passed into it
         * If the aiport exists gets lat and lon and returns the array of coordinates
        */
        private double[] GetApCoord(string ap)
        {
            // apCoord[0] is latitude and apCoord[1] is longitude. They are compared directly with
            // the TFR centres, which are stored in radians.
            double[] apCoord = new double[2];
            using SQLiteConnection dbConn = new SQLiteConnection(string.Format("Data Source={0};Version=3", Support.GetApDbFile()));
            dbConn.Open();
            string sqlCmd = "SELECT lat, lon, mvar FROM airports WHERE id = @ap OR icao = @ap";
            SQLiteCommand cmd = new SQLiteCommand(sqlCmd, dbConn);
            _ = cmd.Parameters.AddWithValue("@ap", ap);
            using SQLiteDataReader dr = cmd.ExecuteReader();
            // Returns null when neither id nor icao matches. Only the first matching row is used,
            // and mvar is read but not used.
            if (dr.HasRows)
            {
                _ = dr.Read();
                apCoord[0] = dr.GetDouble(0);
                apCoord[1] = dr.GetDouble(1);
                dbConn.Close();
                return apCoord;
            }
            return null;
        }

        /**
         * Builds a route TFR DB
         * 
         * Gets the great circle distance in nautical miles between the origAp and destAp
         * Divides the total distance in nautical miles by 3437.746771 to get the angular distance
         * Determines the step along the route as a quarter of the route width relative to the distance
         * For every step along the route gets the great circle point based on the latitude and longitude of the origAp and destAp, the angular distance, and the fraction of the route that we are at
         * Gets the TFRs around the great circle point
        */
        private void BuildRouteTfrDb(double lat1, double lon1, double lat2, double lon2, double rtW)
        {
            double distanceInNm = GetGCdistNm(lat1, lon1, lat2, lon2);
            // The value is the angular distance in radians: nautical miles divided by 3437.746771,
            // the number of nautical miles per radian (180*60/pi). For example, 343.77 nm gives
            // 0.1 rad.
            double distanceInHours = distanceInNm / 3437.746771;
            // The step is the fraction of the route equal to a quarter of the width. A 20 nm width
            // on a 200 nm route gives 0.025, so about 40 samples spaced 5 nm apart.
            double widthOfRoute = rtW / 4 / distanceInNm;
            double pct = 0;
            // Sampling stops before pct reaches 1, so the last sample lies within one step (rtW/4)
            // short of the destination.
            while (pct < 1)
            {
                double[] GCpt = GetGCpt(lat1, lon1, lat2, lon2, distanceInHours, pct);
                // Each sample checks a circle of half the route width, so consecutive
                // quarter-width samples overlap and cover a continuous corridor.
                GetTfrAroundPt(GCpt[0], GCpt[1], rtW);
                pct += widthOfRoute;
            }
        }

        /**
         * Gets a great circle point at the given fraction of the route
        */
        private static double[] GetGCpt(double lat1, double lon1, double lat2, double lon2, double d, double pct)
        {
            double[] coordinates = new double[2];
            // This is interpolation along the great circle between the two points. Inputs and
            // outputs are in radians, and d must be non-zero, because Math.Sin(d) is the divisor.
            // Identical endpoints are routed to GetTfrAroundPt instead.
            double A = Math.Sin((1 - pct) * d) / Math.Sin(d);
            double B = Math.Sin(pct * d) / Math.Sin(d);
            double x = A * Math.Cos(lat1) * Math.Cos(lon1) + B * Math.Cos(lat2) * Math.Cos(lon2);
            double y = A * Math.Cos(lat1) * Math.Sin(lon1) + B * Math.Cos(lat2) * Math.Sin(lon2);
            double z = A * Math.Sin(lat1) + B * Math.Sin(lat2);
            // Converts the unit vector back to latitude and longitude, in radians.
            coordinates[0] = Math.Atan2(z, Math.Sqrt(x * x + y * y));
            coordinates[1] = Math.Atan2(y, x);
            return coordinates;
        }

        /**
         * Gets temporary flight restrictions around a point
        */
        private void GetTfrAroundPt(double lat, double lon, double rtW)
        {

            // The found* values carry header data across reader rows. Each circle row takes the
            // dates, type, location and facility from the last header row read before it, so
            // results depend on headers coming before their circles in the unordered select.
            String foundTfrId = "";
            String foundDateStart = "";
            String foundDateEnd = "";
            String foundDesc = "";
            String foundLocation = "";
            String foundArtcc = "";
            SQLiteCommand tfrCmd = new("select tfrId, lat, lon, radius, dateStart, dateEnd, type, location, artcc from tfr", tfrDB);
            using (SQLiteDataReader rdr = tfrCmd.ExecuteReader())
            {
                while (rdr.Read())
                {
                    // Once a TFR has been matched or ruled out, its remaining circle rows are
                    // skipped. Rows of the same TFR are assumed to be adjacent.
                    if (rdr.GetString(0) == foundTfrId)
                    {
                        continue;
                    }
                    foundTfrId = "";

                    // A non-null lat marks a circle row; header rows leave lat null.
                    if (rdr[1].GetType() != typeof(DBNull))
                    {
                        double dist = GetGCdistNm(lat, lon, rdr.GetDouble(1), rdr.GetDouble(2));
                        // The route half-width is added to the TFR radius. For example, a 10 nm
                        // width and a 3 nm radius give 8 nm; a circle beyond 80 nm (ten times
                        // that) rules out the whole TFR.
                        double rad = (rtW / 2) + rdr.GetDouble(3);
                        if (dist < (rad * 10))
                        {
                            // Between the radius and ten times the radius, foundTfrId stays empty,
                            // so the other circles of the same TFR are still tested.
                            if (dist <= rad)
                            {
                                foundTfrId = rdr.GetString(0);

                                try
                                {
                                    // A TFR that touches several route samples is added to the
                                    // grid only once.
                                    if (!(tfrDataTable.Select().ToList().Exists(row => row["TFR ID"].ToString() == foundTfrId)))
                                    {
                                        if (foundTfrId != "")
                                        {
                                            tfrDataTable.Rows.Add(foundTfrId, foundArtcc, foundDateStart, foundDateEnd, foundDesc, foundLocation);
                                            ActiveTfr_button.Visible = true;
                                            // Adding a row moves the grid's current cell; the new
                                            // selection is cleared so that no row shows as
                                            // selected.
                                            int rowIndex = dgv.CurrentCell.RowIndex;
                                            int columnIndex = dgv.CurrentCell.ColumnIndex;
                                            dgv.Rows[rowIndex].Cells[columnIndex].Selected = false;
                                        }

                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            foundTfrId = rdr.GetString(0);
                        }
                    }
                    else if (rdr[4].GetType() != typeof(DBNull))
                    {
                        foundDateStart = rdr.GetString(4);
                        foundDateEnd = rdr.GetString(5);
                        foundDesc = rdr.GetString(6);
                        if (rdr[7].GetType() != typeof(DBNull))
                        {
                            foundLocation = rdr.GetString(7);
                        }
                        if (rdr[8].GetType() != typeof(DBNull))
                        {
                            foundArtcc = rdr.GetString(8);
                        }
                    }
                }
            }
        }

        /**
         * Gets the distance in nautical miles
         * 
         * Calculated as such:
         * 3437.746771 * acos(sin(y1)*sin(y2) + cos(y1)*cos(y2)*cos(x1-x2))
         * Arc cos needed!
        */
        public static double GetGCdistNm(double lat1, double lon1, double lat2, double lon2)
        {
            // Spherical law of cosines. Inputs are in radians and the result is in nm. Rounding can
            // push the argument slightly above 1 for identical points, so it is held at 1.
            return 3437.746771 * Math.Acos(Math.Min(1, Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(lon1 - lon2)));
        }

        /**
         * Sets up the tfr data table and datagridview
         * 
         * Adds columns for TFR ID, Facility, Active Start, Active End, Type, and Location to tfr data table
         * Datasource for the data grid view is now set to the tfrDataTable
         * Sets data grid views visible row headers to false
         * Locations cell is set to resize to the column itself
         * Docks the datagridview to fill the associated form
         * Sets the datagridview cells so that the column headings are always on top
         * Adjusts column widths to match predefined sizes
         * Sets TFR ID font to blue!
        */
        private void SetupTfrTables()
        {
            // The column order here must match the Rows.Add call in GetTfrAroundPt, and column 0
            // must stay the TFR ID for GetTfrDetailLink.
            tfrDataTable = new DataTable();
            _ = tfrDataTable.Columns.Add("TFR ID", typeof(string));
            _ = tfrDataTable.Columns.Add("Facility", typeof(string));
            _ = tfrDataTable.Columns.Add("Active Start", typeof(string));
            _ = tfrDataTable.Columns.Add("Active End", typeof(string));
            _ = tfrDataTable.Columns.Add("Type", typeof(string));
            _ = tfrDataTable.Columns.Add("Location", typeof(string));

            dgv.DataSource = tfrDataTable;
            dgv.RowHeadersVisible = false;
            // Column 5 (Location) fills the remaining width and wraps, since location texts are
            // long.
            dgv.Columns[5].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgv.Dock = DockStyle.Fill;
            dgv.BackgroundColor = System.Drawing.Color.LightBlue;
            dgv.Columns[0].Width = 60;
            dgv.Columns[1].Width = 60;
            dgv.DefaultCellStyle.BackColor = System.Drawing.Color.LightBlue;
            dgv.EnableHeadersVisualStyles = false;
            dgv.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.Color.Blue;
            dgv.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.Color.White;
            dgv.Columns[5].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
            dgv.Columns[5].HeaderCell.Style.Alignment = DataGridViewContentAlignment.TopLeft;
            dgv.Columns[5].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            dgv.Columns[0].DefaultCellStyle.Font = new Font(dgv.DefaultCellStyle.Font, FontStyle.Underline);
            dgv.Columns[0].DefaultCellStyle.ForeColor = System.Drawing.Color.Blue;
        }

        /**
         * Opens the Temporary flight restriction database
         * 
         * Opens the database with the path the creation string
         * If the database does not exist, it is created there
         * If the database exists, it is opened at that path
        */
        private void OpenTfrDb()
        {
            string dbFile = Path.Combine(Support.GetGarveVelAppPath(), "tfrDB.sqlite");
            if (!File.Exists(dbFile))
            {
                SQLiteConnection.CreateFile(dbFile);
                tfrDB = new SQLiteConnection(string.Format("Data Source={0};Version=3", dbFile));
                tfrDB.Open();
                // mark drives the delete cycle in DoTfrApiGet. A TFR has one header row and
                // several circle rows under the same tfrId.
                new SQLiteCommand("CREATE TABLE tfr(key INTEGER PRIMARY KEY, mark INTEGER DEFAULT 0, tfrId TEXT, lat DOUBLE, lon DOUBLE, radius DOUBLE, dateIssued TEXT, dateStart TEXT, dateEnd TEXT, artcc TEXT, state TEXT, type TEXT, location TEXT, desc TEXT, url TEXT)", tfrDB).ExecuteNonQuery();
                return;
            }
            tfrDB = new SQLiteConnection(string.Format("Data Source={0};Version=3", dbFile));
            tfrDB.Open();
        }

        /*
         * FAA changed their file format again.
         * Below I'm trying to note how each TFR type appears to the various screen elments available.
         * 
         * TFR TYPES AS SEEN ON LIST.HTML
         * -------------------------------
         *   Airshow 
         *   DOD / VIP
         *   Hazards - 3 
         *   Hazards - 4
         *   (not available, but possibly given a double star)**
         *   Hazards - event
         *   Security
         *   Space Operations 
         *   
         *  TFR INFO IN TD_DETAILS WHEN getTfrLocations IS CALLED
         *   -----------------------------------
         *  Airbourne
         *  Stadium
         *  VIP Movement
         *  Flight Restriction Universal Conditions (used on route TFRs)
         *  Military Base Strict (used on some Military Base style TFRs)
         *  
         *  TFRs written in OCR format.
         *  -----------------------------------
         *  F/C
         *  SPACE OPS
         *  CTF
         *  HAZZARDS
         *  
         *  TD_DETAILS FORMATS BY OCR IS UNAVAILABLE FOR THESE AS THEY ARE ONLY LISTED AS DMS
         * 
         * */
        private async Task DoTfrApiGet()
        {
            //let us assume that they have ALL been deleted.
            //then re add them as you go
            //finally, check for ones still marked and delete
            MarkAllForDelete();
            Uri tfrGetUrl = new Uri(Support.WebAddress("http://tfr.faa.gov/tfr2/list.html"));
            using HttpClientHandler handler = new HttpClientHandler();
            using (HttpClient client = new HttpClient(handler) { BaseAddress = tfrGetUrl })
            {
                using HttpResponseMessage response = await client.GetAsync(tfrGetUrl);
                if (response.IsSuccessStatusCode)
                {
                    string tfrUrl = "http://tfr.faa.gov/tfr2/list.html";
                    string responseBody = await response.Content.ReadAsStringAsync();
                    HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(responseBody);
                    string xpath = "//td[contains(.,'Click column headings to sort data')]/table/tr/td[contains(., 'Facility')]";
                    HtmlNode n = doc.DocumentNode.SelectSingleNode(xpath);
                    if (n != null)
                    {
                        // Splits the header cell's XPath into the table prefix and its row number.
                        // The row number is a single digit only.
                        Match m = Regex.Match(n.XPath, @"^(.+)tr\[(\d)\]/td\[\d\]$");
                        xpath = m.Groups[1].Value;
                        int rowNum = int.Parse(m.Groups[2].Value);

                        while (true)
                        {
                            string xpathNew = xpath;
                            // Column 6 of each row is the description. The loop ends at the first
                            // row that has no such cell.
                            xpathNew += "tr[" + rowNum + "]/td[6]";
                            HtmlNode n1 = doc.DocumentNode.SelectSingleNode(xpathNew);
                            if (n1 == null)
                            {
                                break;
                            }
                            string desc = n1.InnerText.Trim();
                            // Rows numbered 3 and below carry no link. tfrUrl then keeps its
                            // previous value, which is the list page at first.
                            if (rowNum > 3)
                            {
                                xpathNew += "/a[@href]";
                                n1 = doc.DocumentNode.SelectSingleNode(xpathNew);
                                tfrUrl = "https://tfr.faa.gov/" + Regex.Replace(n1.Attributes["href"].Value, @"^\.\./", "");
                            }

                            xpathNew = xpath;
                            xpathNew += "tr[" + rowNum + "]/td[1]";
                            string date = doc.DocumentNode.SelectSingleNode(xpathNew).InnerText.Trim();

                            xpathNew = xpath;
                            xpathNew += "tr[" + rowNum + "]/td[2]";
                            string tfrNumber = doc.DocumentNode.SelectSingleNode(xpathNew).InnerText.Trim();

                            xpathNew = xpath;
                            xpathNew += "tr[" + rowNum + "]/td[3]";
                            string artcc = doc.DocumentNode.SelectSingleNode(xpathNew).InnerText.Trim();

                            xpathNew = xpath;
                            xpathNew += "tr[" + rowNum + "]/td[4]";
                            string state = doc.DocumentNode.SelectSingleNode(xpathNew).InnerText.Trim();

                            xpathNew = xpath;
                            xpathNew += "tr[" + rowNum + "]/td[5]";
                            string type = doc.DocumentNode.SelectSingleNode(xpathNew).InnerText.Trim();

                            // Rows whose number cell reads "NOTAM" are not stored, but
                            // ClearMarkForDelete still runs for them.
                            if (tfrNumber != "NOTAM")
                            {
                                // tfrChangeCheck has already deleted every row of a changed TFR,
                                // so its header and circles are rebuilt from scratch.
                                if (tfrChangeCheck(tfrNumber, date, desc))
                                {
                                    InsertTfrDb(tfrNumber, date, artcc, state, type, desc, tfrUrl);
                                    await getTfrLocations(tfrNumber);
                                    tfrDbChanged = true;
                                }
                            }
                            ClearMarkForDelete(tfrNumber);
                            rowNum++;
                        }
                        // Only a list that was read deletes the TFRs it no longer names; a failed
                        // request or an unknown page keeps them all.
                        DeleteMarkedRecords();
                    }
                }
            }
        }

        /*
         * Produces the active times and the location of a TFR.
         */
        private string[] GetActiveTimes(string page)
        {
            // Index 0 is the start, 1 is the end and 2 is the location. Any entry left null is
            // stored as an empty string, or, for the location, leaves the column unchanged.
            string[] retTimes = new string[3];
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(page);
            string xpath = "//table/tr/td/table/tr[contains(.,'Beginning Date')]";
            HtmlNode n = doc.DocumentNode.SelectSingleNode(xpath);
            if (n != null)
            {
                // The ending date is looked up only when a beginning date was found.
                retTimes[0] = GetInnerTextDate(n.InnerText);
                xpath = "//table/tr/td/table/tr[contains(.,'Ending Date')]";
                n = doc.DocumentNode.SelectSingleNode(xpath);
                retTimes[1] = GetInnerTextDate(n.InnerText);
            }
            xpath = "//table/tr/td/table/tr[contains(.,'Location')]";
            HtmlNode n1 = doc.DocumentNode.SelectSingleNode(xpath);
            if (n1 != null)
            {
                retTimes[2] = GetInnerTextDate(n1.InnerText);
            }
            return retTimes;
        }

        /*
         * Cleans up time string, removing unnecessary parts.
         */
        private static string GetInnerTextDate(string text)
        {
            text = Regex.Replace(text, @"[\r\n]", "");
            // The pattern is greedy, so only the text after the last colon is kept. For example,
            // "Location: Somewhere" becomes "Somewhere".
            text = Regex.Replace(text, @"^.*:\s*", "");
            return Regex.Replace(text, @"\s+$", "");
        }

        private void DeleteMarkedRecords()
        {
            // The select only checks whether anything is marked, so that tfrDbChanged is set only
            // when rows are actually removed.
            SQLiteCommand cmd = new SQLiteCommand(string.Format("SELECT mark FROM tfr WHERE mark = :mark"), tfrDB);
            _ = cmd.Parameters.Add("mark", DbType.Int16).Value = 1;
            using SQLiteDataReader dr = cmd.ExecuteReader();
            if (dr.HasRows)
            {
                cmd = new SQLiteCommand(string.Format("DELETE FROM tfr WHERE mark = :mark"), tfrDB);
                _ = cmd.Parameters.Add("mark", DbType.Int16).Value = 1;
                _ = cmd.ExecuteNonQuery();
                tfrDbChanged = true;
            }
        }

        private void ClearMarkForDelete(string tfrNumber)
        {
            SQLiteCommand cmd = new SQLiteCommand("UPDATE tfr SET mark = :mark WHERE tfrId = :tfrId", tfrDB);
            _ = cmd.Parameters.Add("mark", DbType.Int16).Value = 0;
            // Unmarks both the header row and the circle rows of this TFR.
            _ = cmd.Parameters.AddWithValue("tfrId", tfrNumber);
            _ = cmd.ExecuteNonQuery();
        }

        private void MarkAllForDelete()
        {
            SQLiteCommand cmd = new SQLiteCommand("UPDATE tfr SET mark = :mark", tfrDB);
            _ = cmd.Parameters.Add("mark", DbType.Int16).Value = 1;
            _ = cmd.ExecuteNonQuery();
        }

        private void InsertTfrDb(string id, string date, string artcc, string state, string type, string desc, string url)
        {
            SQLiteCommand cmd;
            // A header row is inserted only if no row with this ID exists yet.
            cmd = new SQLiteCommand("select tfrId from tfr where tfrId=@id", tfrDB);
            _ = cmd.Parameters.AddWithValue("@id", id);
            using (SQLiteDataReader rdr = cmd.ExecuteReader())
            {
                if (!rdr.HasRows)
                {
                    cmd = new SQLiteCommand("INSERT INTO tfr(tfrId, dateIssued, artcc, state, type, desc, url) VALUES (@p1, @p2, @p3, @p4, @p5, @p6, @p7)", tfrDB);
                    _ = cmd.Parameters.AddWithValue("@p1", id);
                    _ = cmd.Parameters.AddWithValue("@p2", date);
                    _ = cmd.Parameters.AddWithValue("@p3", artcc);
                    _ = cmd.Parameters.AddWithValue("@p4", state);
                    _ = cmd.Parameters.AddWithValue("@p5", type);
                    _ = cmd.Parameters.AddWithValue("@p6", desc);
                    _ = cmd.Parameters.AddWithValue("@p7", url);
                    try
                    {
                        _ = cmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        /*error is normally NOTAM changed from CTC to DMS/DMS
                         * so its already there.
                         */
                    }
                }
            }
        }

        /**
         * Gets temporary flight restriction locations
         * 
         * If the tfr number did not come from the API then it cannot be accessed from the URL given
         * Replaces / in the tfrNumber with _, which is needed in the URL
         * Creates a string containing the url of the given tfr based on tfrNumber
         * Gets and sets the active time of the tfr based on the events that we parsed above
         * Parses the center points and radii of the tfr and adds them to the db
        */
        private async Task getTfrLocations(string tfrNumber)
        {
            // Only IDs of the form n/nnnn or nn/nnnnn have detail pages. For example, 3/1234 maps
            // to detail_3_1234.html.
            if (!Regex.IsMatch(tfrNumber, @"\d{1,2}/\d{4,5}"))
            {
                return;
            }
            string tfrNumberUseDash = Regex.Replace(tfrNumber, "/", "_");
            Uri tfrPageUri = new Uri(Support.WebAddress(string.Format("https://tfr.faa.gov/save_pages/detail_{0}.html", tfrNumberUseDash)));
            using HttpClientHandler handler = new HttpClientHandler();
            using HttpClient client = new HttpClient(handler) { BaseAddress = tfrPageUri };
            using HttpResponseMessage response = await client.GetAsync(tfrPageUri);
            if (response.IsSuccessStatusCode)
            {
                string page = await response.Content.ReadAsStringAsync();
                if (page == null)
                {
                    return;
                }
                string[] times = GetActiveTimes(page);
                if (times != null)
                {
                    UpdateTfrActiveTimes(tfrNumber, times[0], times[1], times[2]);
                }
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(page);
                // Polygon TFRs ("Region bounded by:") are stored as a circle per listed point. A
                // point without an "NM" radius in its text gets 5 nm.
                if (Regex.IsMatch(doc.DocumentNode.InnerText, "Region bounded by:", RegexOptions.Singleline))
                {
                    foreach (HtmlNode n in doc.DocumentNode.SelectNodes("//table/tr/td/table/tr/td/table/tr") ?? Enumerable.Empty<HtmlNode>())
                    {
                        if (n != null)
                        {
                            string n1 = Regex.Replace(n.InnerText, @"[\r\n]", "", RegexOptions.Singleline);
                            // The degree sign entity becomes a space, so that the coordinates
                            // match the "dd mm.ss" shape used below.
                            string n2 = Regex.Replace(n1, "&#xBA;", " ", RegexOptions.Singleline);
                            foreach (Match m3 in Regex.Matches(n2, @"\s*(.+) +(\d{1,3} \d{2}.\d{2}.[NS]) +(\d{1,3} \d{2}.\d{2}.[EW]) ", RegexOptions.IgnoreCase))
                            {
                                // Degrees are converted to radians (pi/180) to match GetGCdistNm.
                                double lat3 = convertLatLon(m3.Groups[2].Value) * 0.017453292519943295;
                                double lon3 = convertLatLon(m3.Groups[3].Value) * 0.017453292519943295;
                                string radius3 = "5";
                                Match m4 = Regex.Match(m3.Groups[1].Value, @"(\d+\.?\d*) *NM");
                                if (m4.Success)
                                {
                                    radius3 = m4.Groups[1].Value;
                                }
                                InsertTfrCoor(tfrNumber, "", "", lat3, lon3, double.Parse(radius3, CultureInfo.InvariantCulture));
                            }
                        }
                    }
                    Console.WriteLine();
                    return;
                }

                foreach (HtmlNode n3 in doc.DocumentNode.SelectNodes("//table/tr/td/table") ?? Enumerable.Empty<HtmlNode>())
                {
                    if (n3 != null)
                    {
                        string n1 = n3.InnerText;
                        if (Regex.IsMatch(n1, "Center"))
                        {
                            // Tables that contain "Other Information:" are skipped, so that
                            // centres repeated in that wrapping table are not stored twice.
                            if (!Regex.IsMatch(n1, "Other Information:"))
                            {
                                n1 = Regex.Replace(n1, @"[\r\n]", "", RegexOptions.Singleline);
                                n1 = Regex.Replace(n1, "&#xBA;", " ");

                                foreach (Match m3 in Regex.Matches(n1, @"Latitude: (\d{1,3} \d{2}.\d{2}.[NS]), Longitude: (\d{1,3} \d{2}.\d{2}.[EW]). +Radius: +([\d\.]+) nautical miles"))
                                {
                                    double lat3 = convertLatLon(m3.Groups[1].Value) * 0.017453292519943295;
                                    double lon3 = convertLatLon(m3.Groups[2].Value) * 0.017453292519943295;
                                    InsertTfrCoor(tfrNumber, "", "", lat3, lon3, double.Parse(m3.Groups[3].Value, CultureInfo.InvariantCulture));
                                }
                            }
                        }
                    }
                }
            }
        }

        /**
         * Converts a degrees/minutes/seconds lat/lon string to decimal degrees
        */
        private double convertLatLon(string str)
        {
            // The separators between the parts match any character. For example, "38 30 36N" gives
            // 38 + 30/60 + 36/3600 = 38.51, and S or W makes the value negative.
            Match m4 = Regex.Match(str, @"(\d+) (\d+).(\d+).([NSEW])");
            double d = double.Parse(m4.Groups[1].Value);
            d += double.Parse(m4.Groups[2].Value) / 60;
            d += double.Parse(m4.Groups[3].Value) / 3600;
            if ((m4.Groups[4].Value == "S") || (m4.Groups[4].Value == "W"))
            {
                d *= -1;
            }

            return d;
        }

        private void InsertTfrCoor(string id, string dateStart, string dateEnd, double lat, double lon, double radius)
        {
            // A circle with an exactly zero latitude or longitude is not stored.
            if ((lat == 0) || (lon == 0))
            {
                return;
            }
            // Circle rows leave url and dateIssued null. tfrChangeCheck and GetTfrDetailLink rely
            // on that.
            SQLiteCommand cmd = new SQLiteCommand("INSERT INTO tfr(tfrId, dateStart, dateEnd, lat, lon, radius) VALUES (@p1, @p2, @p3, @p4, @p5, @p6)", tfrDB);
            _ = cmd.Parameters.AddWithValue("@p1", id);
            _ = cmd.Parameters.AddWithValue("@p2", dateStart);
            _ = cmd.Parameters.AddWithValue("@p3", dateEnd);
            _ = cmd.Parameters.AddWithValue("@p4", lat);
            _ = cmd.Parameters.AddWithValue("@p5", lon);
            _ = cmd.Parameters.AddWithValue("@p6", radius);
            try
            {
                _ = cmd.ExecuteNonQuery();
            }
            catch
            {
                /*error is normally NOTAM changed from CTC to DMS
                 * so its already there.
                 */
            }
        }

        /**
         * Updates TFR active times
         * 
         * If the description is null then we will get the Sql command from the TFR Id, start time, and endtime of the TFR
         * Otherwise we will also get the location from the TFR
         * Executes the SQL command
        */
        private void UpdateTfrActiveTimes(string tfrId, string start, string end, string desc)
        {
            string sqlCmd;
            if (desc == null)
            {
                sqlCmd = "UPDATE tfr SET dateStart = @start, dateEnd = @end WHERE tfrId = @tfrId";
            }
            else
            {
                sqlCmd = "UPDATE tfr SET dateStart = @start, dateEnd = @end, location = @location WHERE tfrId = @tfrId";
            }
            SQLiteCommand cmd = new SQLiteCommand(sqlCmd, tfrDB);
            _ = cmd.Parameters.AddWithValue("@start", start ?? "");
            _ = cmd.Parameters.AddWithValue("@end", end ?? "");
            _ = cmd.Parameters.AddWithValue("@tfrId", tfrId);
            if (desc != null)
            {
                _ = cmd.Parameters.AddWithValue("@location", desc);
            }
            _ = cmd.ExecuteNonQuery();
        }

        /**
         * Checks for new or updated Temporary Flight Restrictions
        */
        private bool tfrChangeCheck(string tfrId, string tfrDate, string tfrDesc)
        {
            bool found = false;
            // Returns false only if a row holds the same issue date and description as the list.
            // Otherwise every row of the ID is deleted and true is returned, including when the ID
            // is new.
            using (SQLiteCommand tfrCmd = new SQLiteCommand("SELECT tfrId, dateIssued, desc FROM tfr WHERE tfrId = @tfrId", tfrDB))
            {
                _ = tfrCmd.Parameters.AddWithValue("@tfrId", tfrId);
                using SQLiteDataReader rdr = tfrCmd.ExecuteReader();
                while (rdr.Read())
                {
                    found = true;
                    try
                    {
                        // Circle rows have a null dateIssued, so GetString throws. The catch stops
                        // the scan, so only rows read before the first circle row are compared.
                        string dbTime = rdr.GetString(1);
                        string dbDesc = rdr.GetString(2);
                        if ((dbTime == tfrDate) && (dbDesc == tfrDesc))
                        {
                            //this means that no update came out from FAA website
                            rdr.Close();
                            return false;
                        }
                    }
                    catch
                    {
                        rdr.Close();
                        break;
                    }
                }
                if (found)
                {
                    //need to clear it out and update it.
                    SQLiteCommand deleteCmd = new SQLiteCommand("DELETE FROM tfr WHERE tfrId = @tfrId", tfrDB);
                    _ = deleteCmd.Parameters.AddWithValue("@tfrId", tfrId);
                    _ = deleteCmd.ExecuteNonQuery();
                }
                return true;
            }
        }
    }
}

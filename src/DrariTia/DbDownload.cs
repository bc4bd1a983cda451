/*
 * Builds an airport database in memory from a downloaded spreadsheet, adds weather-station data
 * from a downloaded fixed-width text list, fills in missing magnetic variation from nearby
 * airports, and then copies the result to a file on disk. The form's Load handler opens the
 * in-memory connection and hands it to GetWebFile, which inserts airport rows and then calls
 * GetWeatherStations and GetClosestMVar in that order. GetClosestMVar writes the disk copy and
 * closes the shared connection. Both UpdProgress overloads call Application.DoEvents so the bar
 * repaints while the work runs on the UI thread.
 */
namespace DrariTia
{
    using ExcelDataReader;
    using System.Data;
    using System.Data.SQLite;
    using System.Globalization;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Text.Json;

    public partial class DbDownload : Form
    {
        public DbDownload()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load only starts the work. It returns at the first await in GetWebFile, and each step
        /// resumes on the UI thread after its await.
        /// </summary>
        private async void DbDownload_Load(object sender, EventArgs e)
        {
            // The bar starts at 2 out of the 350 maximum set in the designer.
            UpdProgress(2);
            // The in-memory database lasts only while this connection stays open, so the same
            // connection is passed to every later step and is closed only after the backup to
            // disk.
            SQLiteConnection db = Support.OpenDB("Data Source=:memory:;Version=3");
            Support.CreateStoredDbTables(db);
            try
            {
                // The weather and magnetic-variation steps run inside GetWebFile, so their
                // exceptions also reach this catch. So does the FileNotFoundException thrown for a
                // non-success status.
                await GetWebFile(db, Support.WebAddress("https://adip.faa.gov/publishedAirports/all-airport-data.xlsx"));
            }
            catch (Exception)
            {
                // A failed download or an error status: nothing is written, and the user is told.
                db.Close();
                Support.showMsgBox("The airport database download failed\n\nClick OK to Continue");
                Close();
            }
        }

        /// <summary>
        /// The check against 350, the designer's maximum, keeps repeated steps from setting Value
        /// past the bar's limit, which would throw.
        /// </summary>
        private void UpdProgress()
        {
            // Progress bar 350 Max as basis - some algorithm usage
            if (dbProgress.Value < 350)
                dbProgress.Value += 1;
            Application.DoEvents();
        }

        /// <summary>
        /// Sets an absolute position with no range check, so v must stay between 0 and 350.
        /// </summary>
        private void UpdProgress(int v)
        {
            dbProgress.Value = v;
            Application.DoEvents();
        }

        private async Task GetWebFile(SQLiteConnection db, string url)
        {
            // Counts airports stored with a variation of 0. GetClosestMVar uses this count only to
            // space its progress steps.
            int emptyMvarCount = 0;
            Uri uri = new(url);
            CookieContainer cookies = new();
            using HttpClientHandler? handler = new()
            {
                CookieContainer = cookies
            };
            using HttpClient? client = new(handler)
            {
                BaseAddress = uri
            };
            cookies.Add(uri, new Cookie("s_cc", "true"));
            cookies.Add(uri, new Cookie("akamai_pilotweb_access", "true"));
            HttpResponseMessage response = await client.GetAsync(uri);
            if (response.IsSuccessStatusCode)
            {
                // ExcelDataReader needs the code-page encodings registered to read older workbook
                // formats, and registering again on later calls does no harm.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                using Stream? stream = await response.Content.ReadAsStreamAsync();
                UpdProgress(50);
                using IExcelDataReader? reader = ExcelReaderFactory.CreateReader(stream);
                // UseHeaderRow turns the first sheet row into column names, which is why rows are
                // read by header text such as "Loc Id". The workbook must contain a sheet named
                // "Airports".
                DataTable dt = reader.AsDataSet(new ExcelDataSetConfiguration()
                {
                    ConfigureDataTable = (tableReader) => new ExcelDataTableConfiguration()
                    {
                        UseHeaderRow = true
                    }
                }).Tables["Airports"];
                UpdProgress(70);
                // For example, 3,000 rows gives i = 1000, so the bar steps at rows 1000, 2000 and
                // 3000.
                int i = dt.Rows.Count / 3;
                int j = 0;
                // Import stored database from file
                foreach (DataRow row in dt.Rows)
                {
                    j++;
                    if (j % i == 0)  // Progress bar is 1/3 of loop
                        UpdProgress();
                    // Get list of fields
                    string id = "";     // LID
                    string ctr = "";    // ARTCC
                    string icao = "";   // ICAO
                    string fuel = "";   // Contract Fuel Available
                    string opr = "";    // NASP Code
                    string city = "";   // City
                    string state = "";  // State
                    int mvar = 0;       // MVAR
                    double lat = 0D;    // Lat and Lon
                    double lon = 0D;
                    // Rows of any other facility type are skipped. For stored rows, fuel and opr
                    // stay empty and the type is always "A".
                    if (row["Facility Type"].ToString() == "AIRPORT")
                    {
                        id = row["Loc Id"].ToString().ToString();
                        lat = SecToRad(row["ARP Latitude Sec"].ToString());
                        lon = SecToRad(row["ARP Longitude Sec"].ToString());
                        ctr = row["ARTCC Id"].ToString();
                        mvar = GetMagV(row["Magnetic Variation"].ToString());
                        icao = row["ICAO Id"].ToString();
                        city = row["City"].ToString();
                        // Only the first letter is capitalised: "NEW YORK" becomes "N" + "ew
                        // york", giving "New york".
                        if (city != "")
                            city = $"{city.First().ToString().ToUpper() + city.ToLower().Substring(1)}";
                        state = row["State Name"].ToString();
                        if (state != "")
                            state = $"{state.First().ToString().ToUpper() + state.ToLower().Substring(1)}";
                        Support.InsertApDbEntry(db, id, icao, mvar, lat, lon, ctr, "A", fuel, opr, city, state);
                        // This count includes airports whose variation text did not parse as well
                        // as those with a true zero, since GetMagV returns 0 in both cases.
                        if (mvar == 0)
                            emptyMvarCount++;
                    }
                }
            }
            else
                throw new FileNotFoundException();
            // GetClosestMVar writes the disk file and closes db, so it has to run last.
            await GetWeatherStations(db);
            GetClosestMVar(db, emptyMvarCount);
            try
            {
                // Errors from closing the form are swallowed so they cannot reach Load's catch and
                // be reported as a failed download.
                Close();
            }
            catch
            { }
        }

        /// <summary>
        /// Reads the station list line by line. A line is kept only if it matches the pattern, ends
        /// in "US" and has either an "X" at offset 62 or a "T" or "U" at offset 68. Lines that fail
        /// to match or are too short for the substring offsets are skipped by the empty catch.
        /// </summary>
        private async Task GetWeatherStations(SQLiteConnection db)
        {
            int linecount = 0;
            // Go get data via URL
            Uri uri = new(Support.WebAddress("https://weather.ral.ucar.edu/surface/stations.txt"));
            using (HttpClientHandler? handler = new())
            {
                using (HttpClient client = new(handler)
                {
                    BaseAddress = uri
                })
                {
                    using (HttpResponseMessage response = await client.GetAsync(uri))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // Increment the progress bor for this step
                            dbProgress.Value += 5;
                            Application.DoEvents();
                            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                            var s = await response.Content.ReadAsStringAsync();
                            foreach (string line in s.Split('\n'))
                            {
                                linecount++;
                                // The bar steps once every 800 lines.
                                if (linecount % 800 == 0)
                                    UpdProgress();
                                try {
                                    // This is a fixed field format
                                    Match m = Regex.Match(line, @"[A-Z]{2}\s.{16}\s.+(US)$");
                                    if (m.Success)
                                    {
                                        if (m.Groups[1].Value == "US")  // Limit to US weather reporting stations
                                        {
                                            // These are zero-based offsets into the fixed-width
                                            // line. A "Z" precipitation flag is cleared, and "U"
                                            // in the temperature column counts as "T".
                                            string pcp = line.Substring(62, 1);
                                            string tmp = line.Substring(68, 1);
                                            if (pcp == "Z")
                                                pcp = "";
                                            if (tmp == "U")
                                                tmp = "T";
                                            if (tmp != "T")
                                                tmp = "";
                                            if (pcp == "X" || tmp == "T")
                                            {
                                                string state = line.Substring(20, 4);
                                                string site = line.Substring(26, 3);
                                                // Latitude and longitude are the seven characters
                                                // starting at offsets 38 and 47.
                                                double lat = Support.MinSec2Rad(line.Substring(38, 7));
                                                double lon = Support.MinSec2Rad(line.Substring(47, 7));
                                                Support.UpdateDbWeatherData(db, site, state, lat, lon, pcp, tmp);
                                            }
                                        }
                                    }
                                }
                                catch 
                                { }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each airport with mvar 0, takes the mvar of the closest airport with a nonzero value
        /// inside a box of ±0.2 in stored latitude and longitude. Distance is a flat Euclidean
        /// measure, and the starting limit of 10 lets any candidate in the box win. On equal
        /// distances the first row read is kept.
        /// </summary>
        private void GetClosestMVar(SQLiteConnection db, int emptyMvarCount)
        {
            SQLiteCommand cmd = new(string.Format($"select id, lat, lon, mvar from airports where mvar = 0"), db);
            var reader = cmd.ExecuteReader();
            // For example, 4,000 empty airports gives prog = 20, so the bar steps every 20th
            // airport. With fewer than 200, prog is 0 and the guard below skips progress entirely.
            int prog = emptyMvarCount / 200;
            int ec = 0;
            // Go through each airport and assign an mvar value
            while (reader.Read())
            {
                int foundMvar = 0;
                double smallestDist = 10;
                ec++;
                if (prog > 0 && ec % prog == 0)
                    UpdProgress();
                double lat1 = (double)reader.GetDecimal(1);
                double lon1 = (double)reader.GetDecimal(2);
                using SQLiteCommand cmd1 = new("select id, lat, lon, mvar from airports where mvar != '0' AND lat > @latMin AND lat < @latMax AND lon > @lonMin AND lon < @lonMax", db);
                cmd1.Parameters.AddWithValue("@latMin", lat1 - 0.2);
                cmd1.Parameters.AddWithValue("@latMax", lat1 + 0.2);
                cmd1.Parameters.AddWithValue("@lonMin", lon1 - 0.2);
                cmd1.Parameters.AddWithValue("@lonMax", lon1 + 0.2);
                using var reader1 = cmd1.ExecuteReader();
                while (reader1.Read())
                {
                    double lat2 = (double)reader1.GetDecimal(1);
                    double lon2 = (double)reader1.GetDecimal(2);
                    double distance = Math.Sqrt(Math.Pow(lat1 - lat2, 2) + Math.Pow(lon1 - lon2, 2));
                    if (distance < smallestDist)
                    {
                        smallestDist = distance;
                        foundMvar = (int)reader1.GetDecimal(3);
                    }
                }
                // foundMvar stays 0 when the box held no candidate, and the airport then keeps its
                // 0.
                if (foundMvar != 0)
                {
                    // The update runs while the outer reader is still open on the same connection.
                    // A failing update is swallowed, so the remaining airports are still
                    // processed.
                    try
                    {
                        using SQLiteCommand upd = new("update airports set mvar=@mvar where id=@id", db);
                        upd.Parameters.AddWithValue("@mvar", foundMvar);
                        upd.Parameters.AddWithValue("@id", reader.GetString(0));
                        upd.ExecuteNonQuery();
                    }
                    catch
                    {
                    }
                }
            }
            // The outer reader is closed before the backup starts.
            reader.Close();
            // Filter only airports and copy to "disk db" and save
            SQLiteConnection.CreateFile(Support.apDbFile);
            string cnString = string.Format($"Data Source={Support.apDbFile};Version=3");
            UpdProgress();
            using (SQLiteConnection diskdb = new(cnString))
            {
                diskdb.Open();
                // Copies the whole "main" database from memory into the disk file. A page count of
                // -1 copies everything in one step, with no progress callback.
                db.BackupDatabase(diskdb, "main", "main", -1, null, 0);
                diskdb.Close();
            }
            // Closing this connection discards the in-memory copy.
            db.Close();
        }

        /// <summary>
        /// Takes the first run of digits followed by W or E. "15W" gives 15 and "12E" gives -12,
        /// while text with no match gives 0.
        /// </summary>
        private static int GetMagV(string s)
        {
            int mag = 0;
            Match matchMag = Regex.Match(s, @"([0-9]+)([WE])");
            if (matchMag.Success)
            {
                mag = int.Parse(matchMag.Groups[1].Value);
                if (matchMag.Groups[2].Value == "E")
                    mag = mag * -1;
            }
            return mag;
        }

        /// <summary>
        /// The text is a seconds value with a hemisphere letter. "151200.0000N" gives 151200 / 3600
        /// = 42 degrees, about 0.7330 radians, and S or W makes it negative. Input without a match
        /// makes double.Parse throw, which ends the load through Load's catch.
        /// </summary>
        private static double SecToRad(string s)
        {
            Match matchPos = Regex.Match(s, @"(\d+\.\d+)([NSEW])");
            double pos = (double.Parse(matchPos.Groups[1].Value, CultureInfo.InvariantCulture) / 3600 * Math.PI) / 180;  // Convert to Radian
            if (Regex.IsMatch(matchPos.Groups[2].Value, "[WS]"))
                pos *= -1;
            return pos;
        }
    }
}

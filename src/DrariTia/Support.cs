using HtmlAgilityPack;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DrariTia
{
    internal class Support
    {
        //
        // Access to Application Database
        //
        static public string appApDbVersion = "2.4";
        static public string installedApDbVersion = "0.0";
        /// <summary>
        /// All of these paths are fixed when the class is first used. apDbConnectString is built
        /// from apDbFile at that time.
        /// </summary>
        static public string apDbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garveVel");
        static public string apDbFile = Path.Combine(apDbPath, "pgBrieferDb.sqlite");
        static public string apDbConnectString = string.Format("Data Source={0};Version=3", apDbFile);

        /// <summary>
        /// When the setting DRARITIA_WEB_ROOT is set, a web address is fetched from
        /// &lt;root&gt;/&lt;host&gt;&lt;path and query&gt; instead; unset, the address stays as it is.
        /// </summary>
        static public string WebAddress(string url)
        {
            string root = Environment.GetEnvironmentVariable("DRARITIA_WEB_ROOT");
            if (string.IsNullOrEmpty(root))
                return url;
            Uri uri = new Uri(url);
            return string.Format("{0}/{1}{2}", root.TrimEnd('/'), uri.Host, uri.PathAndQuery);
        }

        /// <summary>
        /// The message box is modal and blocks until the user dismisses it.
        /// </summary>
        static public void showMsgBox(string msg)
        { 
            myMsgBox m = new myMsgBox(msg);
            m.ShowDialog();
        }
        static public void cursorWait(Form F, bool val = true)
        {
            F.UseWaitCursor = val;   
        }

        /// <summary>
        /// Whitespace is stripped first, so " KJFK " and "KJFK" are treated as the same ID. The
        /// empty check returns before any database lookup. Otherwise every failure is collected, so
        /// the user sees one box listing all problems.
        /// </summary>
        static public bool ValidateRouteData(string origAp, string destAp, string rtWidth)
        {
            // delete any whitespace from Data
            string message = "";

            origAp = Regex.Replace(origAp, "\\s", "");
            destAp = Regex.Replace(destAp, "\\s", "");
            rtWidth = Regex.Replace(rtWidth, "\\s", "");
            
            if (origAp == "" || destAp == "" || rtWidth == "")
            {
                Support.showMsgBox("You must provide a valid\nOrigination Airport ID and Destination Airport Id\nAnd a Route Width between 20 and 200");
                return false;
            }

            if (!Support.CheckForAirport(origAp))
            {
                message += string.Format("Origination Airport {0} Not Found\n", origAp);
            }


            if (!Support.CheckForAirport(destAp))
            {
                message += string.Format("Destination Airport {0} Not Found\n", destAp);
            }

            string routeWidthMessage = "Route Width must be number between 20 and 200\n";
            try
            {
                // test for valid integer  
                int test = int.Parse(rtWidth);

                // test for valid integer between 20 and 200
                if (test < 20 || test > 200)
                {
                    message += routeWidthMessage;
                }
            }
            catch
            {
                message += routeWidthMessage;
            }

            if(message != "")
            {
                message += "\n\nClick OK to Continue";
                showMsgBox(message);
                return false;
            }

            return true;
        }


        /// <summary>
        /// This tests the raw strings before whitespace removal. A whitespace-only field passes
        /// this check but is then rejected by ValidateRouteData's own empty check.
        /// </summary>
        static public bool CheckData(string orig, string dest, string width)
        {
            // make sure data is there
            if ( orig == "" || dest == "" || width == "" )
            {
                Support.showMsgBox("You must provide Default\nOrigination Airport ID, Destination Airport ID\nand Route Width\n\nClick OK to Continue");
                return false;
            }
            
            // go validate the data
            return ValidateRouteData(orig, dest, width);
        }

        /// <summary>
        /// Precondition: both IDs must already exist in airports (as id or icao), because
        /// GetAirportData reads the first row without checking for one. dist and bearing are
        /// overwritten.
        /// </summary>
        static public void GetDistanceAndBearing(string ap1, string ap2, ref int dist, ref int bearing)
        {
            // assume we are able to do this because all airport IDs were checked valid prior to this call

            double lat1 = 0.0;
            double lat2 = 0.0;
            double lon1 = 0.0;
            double lon2 = 0.0;
            int mvar1 = 0;
            int mvar2 = 0;

            // Gets airport data for the two airports in database.  Airports must be set in database as having been validated prior to getting here
            GetAirportData(ap1, ref lat1, ref lon1, ref mvar1);
            GetAirportData(ap2, ref lat2, ref lon2, ref mvar2);

            // Great Circle Distance in radians
            double radDist = Support.GetGCdist(lat1, lon1, lat2, lon2);

            // distance in nautical miles (temp)
            dist = (int) rad2nm(radDist);

            // bearing in degrees magnetic at origination
            bearing = Support.getMagCrs(lat1, lon1, lat2, lon2, dist, mvar1);
        }

        /// <summary>
        /// Spherical law of cosines. All four arguments must be in radians, as stored by MinSec2Rad
        /// and in the lat and lon columns. The result is the central angle in radians, not a
        /// distance. Rounding can push the cosine of identical points just above 1, so it is held
        /// at 1.
        /// </summary>
        static public double GetGCdist(double lat1, double lon1, double lat2, double lon2)
        {
            return Math.Acos(Math.Min(1, Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(lon1 - lon2)));
        }

        /// <summary>
        /// Converts the great-circle course into whole degrees magnetic at the origin. The d
        /// argument is only passed through to getGCtc.
        /// </summary>
        static public int getMagCrs(double olat, double olon, double lat1, double lon1, double d, int mvar)
        {
            double tcRad = rad2degrees(getGCtc(olat, olon, lat1, lon1, (int) d));
            // The int cast truncates toward zero, so -45.7° becomes -45 and then tc = 45. Adding
            // mvar (here taken from the stored airport value) with mvar = -10 gives 35.
            int tc = (-1 * (int) tcRad) + mvar;

            // A single +360 is only enough while the negated course plus mvar stays at or above
            // -360. For example, a course of 170° with mvar -10 gives -170 + (-10) = -180, which
            // wraps to 180.
            if (tc < 0)
            {
                tc += 360;
            }

            return tc;
        }

        /// <summary>
        /// 3437.7467707849396 is the number of nautical miles per radian of arc (60 × 180 / π). For
        /// example, 0.01 rad gives 34.377, which the caller's int cast truncates to 34 nm.
        /// </summary>
        static double rad2nm(double radDist)
        {
            return 3437.7467707849396 * radDist;
        }

        /// <summary>
        /// 57.29577951308232 is 180 / π. For example, 0.5 rad gives 28.6479 degrees.
        /// </summary>
        static public double rad2degrees(double rad)
        {
            return 57.29577951308232 * rad;
        }

        /// <summary>
        /// Returns the initial true course from point 1 toward point 2, in radians within (-π, π].
        /// Its sign follows from using lon1 - lon2 with west longitudes negative, and getMagCrs
        /// negates it to get a clockwise bearing.
        /// </summary>
        static double getGCtc(double lat1, double lon1, double lat2, double lon2, int d)
        {
            return (Math.Atan2(Math.Sin(lon1 - lon2) * Math.Cos(lat2), Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(lon1 - lon2)) % (2 * Math.PI));
        }

        //
        // Database access functions
        //
        static public string GetApDbFile()
        {
            return apDbFile;
        }
        static public string GetGarveVelAppPath()
        {
            return apDbPath;
        }
        /// <summary>
        /// Returns false only when the database file is absent. A zero-length file is deleted and
        /// the Settings dialog is shown, yet this still returns true.
        /// </summary>
        static public bool SetupPgDatabaseDefaults()
        {
            // if path doesn't exist, create path
            if (!Directory.Exists(apDbPath))
            {
                Directory.CreateDirectory(apDbPath);
            }

            // if database is not there exit as garveVel has not been setup
            if (!File.Exists(apDbFile))
            {
                return false;
            }

            // if database is empty delete it and initialze garveVel
            FileInfo fileinfo = new FileInfo(apDbFile);
            if(fileinfo.Length == 0 )
            {
                fileinfo.Delete();
                Settings SettingsForm = new Settings();
                SettingsForm.ShowDialog();
            }

            return true;
        }

        /// <summary>
        /// installedApDbVersion stays "0.0" unless LoadDefaultData found an appApDbVersion row. So
        /// a missing row or an older version both open Settings with the current values.
        /// </summary>
        static public void UpdateAirportDbVersion(string orig, string dest, string width) 
        {
            // if there isn't an appropriate database version, initialize it
            if (installedApDbVersion != appApDbVersion)
            {
                Settings U = new Settings(orig, dest, width);
                U.ShowDialog();
                return;
            }
        }

        /// <summary>
        /// If creating defaultData fails, the method returns without attempting the airports table.
        /// Default rows are only seeded when defaultData was newly created here.
        /// </summary>
        static public void CreateStoredDbTables(SQLiteConnection db)
        {
            // because this is a newly created db, defaultData and airports tables will not exist in db.  Create them here
            // if there are errors they were most likely caused by table already existing and this is a load of DB from some other source
            // therefore assume some other source provided data. First create Defaults with blank data and then attempt create Airports table

            // it is ok to try and create these tables as SQLite does not allow a second create with the same table name
            string cmdText = "CREATE TABLE defaultData(Field TEXT PRIMARY KEY NOT NULL, Value TEXT)";
            SQLiteCommand cmd = new SQLiteCommand(cmdText, db);
            try
            {
                cmd.ExecuteNonQuery();
                CreateDefaults(db, "", "", "");
            }
            catch
            {
                return;
            }


            cmdText = "CREATE TABLE airports(id TEXT PRIMARY KEY NOT NULL, icao TEXT, mvar INTEGER, lat DOUBLE, lon DOUBLE, ARTCC TEXT, type TEXT, metar TEXT, taf TEXT, city TEXT, state TEXT)";
            cmd = new SQLiteCommand(cmdText, db);
            try
            {
                cmd.ExecuteNonQuery();
                return;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Each insert runs on its own, so a failure part way through leaves only the earlier rows.
        /// The stored version is always the running appApDbVersion.
        /// </summary>
        static void CreateDefaults(SQLiteConnection db, string o, string d, string w)
        {
            // create initial Default data

            try
            {
                SQLiteCommand cmd = new SQLiteCommand("INSERT INTO defaultData (Field, Value) VALUES ('OrigApId', @value)", db);
                cmd.Parameters.AddWithValue("@value", o);
                cmd.ExecuteNonQuery();
                cmd = new SQLiteCommand("INSERT INTO defaultData (Field, Value) VALUES ('DestApId', @value)", db);
                cmd.Parameters.AddWithValue("@value", d);
                cmd.ExecuteNonQuery();
                cmd = new SQLiteCommand("INSERT INTO defaultData (Field, Value) VALUES ('rtWidth', @value)", db);
                cmd.Parameters.AddWithValue("@value", w);
                cmd.ExecuteNonQuery();
                cmd = new SQLiteCommand("INSERT INTO defaultData (Field, Value) VALUES ('appApDbVersion', @value)", db);
                cmd.Parameters.AddWithValue("@value", appApDbVersion);
                cmd.ExecuteNonQuery();
                return;
            }
            catch
            {
                return;
            }

        }

        public static void InsertApDbEntry(SQLiteConnection db, string id, string icao, int mvar, double radLat, double radLon, string artcc, string type, string metar, string taf, string city, string state)
        {
            // Insert row into Airports table.
            string cmdText = "INSERT INTO airports(id, icao, mvar, lat, lon, ARTCC, type, metar, taf, city, state) VALUES (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)";

            try
            {
                SQLiteCommand cmd = new SQLiteCommand(cmdText, db);

                cmd.Parameters.AddWithValue("@p1", id);
                cmd.Parameters.AddWithValue("@p2", icao);
                cmd.Parameters.AddWithValue("@p3", mvar);
                cmd.Parameters.AddWithValue("@p4", radLat);
                cmd.Parameters.AddWithValue("@p5", radLon);
                cmd.Parameters.AddWithValue("@p6", artcc);
                cmd.Parameters.AddWithValue("@p7", type);
                cmd.Parameters.AddWithValue("@p8", metar);
                cmd.Parameters.AddWithValue("@p9", taf);
                cmd.Parameters.AddWithValue("@p10", city);
                cmd.Parameters.AddWithValue("@p11", state);
                cmd.ExecuteNonQuery();
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// UPDATE changes existing rows only, so a missing Field row is not created. Exceptions
        /// from the commands propagate to the caller. When it returns, it always returns true.
        /// </summary>
        public static bool UpdateDefaults(SQLiteConnection db, string o, string d, string w)
        {
            SQLiteCommand cmd = new SQLiteCommand("UPDATE defaultData SET Value = @value WHERE FIELD = 'OrigApId'", db);
            cmd.Parameters.AddWithValue("@value", o);
            cmd.ExecuteNonQuery();
            cmd = new SQLiteCommand("UPDATE defaultData SET Value = @value WHERE FIELD = 'DestApId'", db);
            cmd.Parameters.AddWithValue("@value", d);
            cmd.ExecuteNonQuery();
            cmd = new SQLiteCommand("UPDATE defaultData SET Value = @value WHERE FIELD = 'rtWidth'", db);
            cmd.Parameters.AddWithValue("@value", w);
            cmd.ExecuteNonQuery();
            cmd = new SQLiteCommand("UPDATE defaultData SET Value = @value WHERE FIELD = 'appApDbVersion'", db);
            cmd.Parameters.AddWithValue("@value", appApDbVersion);
            cmd.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// This builds the same path as apDbFile, computed again on each call.
        /// </summary>
        public static string AirportDbPath()
        { 
            string apPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garveVel");
            return Path.Combine(apPath, "pgBrieferDb.sqlite");
        }

        /// <summary>
        /// The caller owns the returned open connection and must close or dispose it.
        /// </summary>
        public static SQLiteConnection OpenDB(string connection)
        {
            SQLiteConnection db = new SQLiteConnection(connection);
            db.Open();
            return db;
        }

        /// <summary>
        /// Rows are matched by Field name, so row order does not matter. This is also where
        /// installedApDbVersion gets set for UpdateAirportDbVersion.
        /// </summary>
        public static void LoadDefaultData(TextBox orig, TextBox dest, TextBox width)
        {
            using SQLiteConnection db = Support.OpenDB(string.Format("Data Source={0};Version=3", AirportDbPath()));

            string cmdText = "select * from defaultData";

            using (SQLiteCommand cmd = new SQLiteCommand(cmdText, db))
            {
                using (SQLiteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        switch (r.GetString(0))
                        {
                            case "OrigApId":
                                orig.Text = r.GetString(1);
                                break;
                            case "DestApId":
                                dest.Text = r.GetString(1);
                                break;
                            case "rtWidth":
                                width.Text = r.GetString(1);
                                break;
                            case "appApDbVersion":
                                installedApDbVersion = r.GetString(1);
                                break;
                            default:   // ignore weird records that aren't loaded by the defaults process
                                break;
                        }
                    }
                }
            }

            db.Close();
        }

        /// <summary>
        /// Returns true if any row matches either the local id or the ICAO code.
        /// </summary>
        public static bool CheckForAirport(string apId)
        {
            // open the database 
            bool status;

            string cmdText = "select id from airports where id = @apId OR icao = @apId";
               
            using (SQLiteConnection db = OpenDB(apDbConnectString))
            {
                using (SQLiteCommand cmd = new SQLiteCommand(cmdText, db))
                {
                    cmd.Parameters.AddWithValue("@apId", apId);
                    SQLiteDataReader r = cmd.ExecuteReader();
                    status = r.HasRows;
                    r.Close();
                }

                db.Close();
            }

            return status;
        }

        /// <summary>
        /// Matches on id or icao, and the first matching row wins. mvar is read as a 16-bit
        /// integer, so the stored value must fit in a short. If there is no row, Read returns false
        /// and the GetDouble call throws.
        /// </summary>
        public static void GetAirportData(string ap, ref double lat, ref double lon, ref int mvar)
        {
            // assumption is that Airport ID can be either ICAO or ID value, either way they are unique and both in the database as both columns are populated

            // open the database 
            SQLiteConnection db = Support.OpenDB(apDbConnectString);

            string cmdText = "SELECT lat, lon, mvar FROM airports WHERE id = @ap OR icao = @ap";

            using (SQLiteCommand cmd = new SQLiteCommand(cmdText, db))
            {
                cmd.Parameters.AddWithValue("@ap", ap);
                using (SQLiteDataReader r = cmd.ExecuteReader())
                {
                    r.Read();

                    lat = r.GetDouble(0);
                    lon = r.GetDouble(1);
                    mvar = (int)r.GetInt16(2);

                    // The connection is closed here, inside the reader block, so it is only closed
                    // when the query succeeded.
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Needs at least one of id or icao after whitespace removal. When an airport is not found,
        /// lat and lon are stored as given, so they should already be in radians to match other
        /// rows.
        /// </summary>
        public static void UpdateDbWeatherData(SQLiteConnection db, string id, string icao, double lat, double lon, string metar, string taf)
        {
            string cmdText;

            // clean the ids of empty space
            id = Regex.Replace(id, "\\s*", "");
            icao = Regex.Replace(icao, "\\s*", "");

            // if we don't have an Airport Id or ICAO go home
            if(id == "" && icao == "" )
            {
                return;
            }

            // we know we have one or the other initialized.  If id is empty initialize it with the value of ICAO
            if( id == "" ) 
            {
                id = icao;
                // now we are only checking on ICAO as ID is undefined and this will blow away the initial assignment of ID to prevent
                // invalid searches.  Ok because we know ICAO is valid since not emtpy string
                cmdText = "select id, icao from airports where icao = @icao";
            }
            else
            {
                // we have a valid ID, we don't yet know if ICAO is valid, check if not empty
                if(icao == "")
                {
                    // ICAO not defined so ID is the only one we check for
                    cmdText = "select id, icao from airports where id = @id";
                }
                else
                {
                    // Both ICAO and ID are not empty so check for airport by either
                    cmdText = "select id, icao from airports where id = @id OR icao = @icao";
                }
            }

            using (SQLiteCommand cmd = new SQLiteCommand(cmdText, db))
            {
                // Both parameters are always bound. A query text that names only one of them
                // leaves the other unused.
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@icao", icao);
                string apIdFound = "";
                string icaoFound = "";
                using SQLiteDataReader r = cmd.ExecuteReader();
                bool status = r.HasRows;

                try
                {
                    if (status)
                    {
                        r.Read();
                        apIdFound = r.GetString(0);
                        icaoFound = r.GetString(1);
                        // The reader is closed before the update runs on the same connection.
                        r.Close();
                        UpdateAirportWeatherData(db, apIdFound, icaoFound, metar, taf);
                    }
                    else
                    {
                        // if the airport doesn't exist, (new data) insert it with mvar and type set to null
                        // this is possible due to the weather search mechanism
                        InsertApDbEntry(db, id, icao, 0, lat, lon, "", "W", metar, taf, "", "");
                    }
                    return;
                }
                catch
                {
                    return;
                }
            }
        }

        /// <summary>
        /// A non-empty icao takes priority and updates every row with that icao, then returns. The
        /// id is used only when icao is empty. Errors are swallowed, so a failed update leaves the
        /// old weather in place.
        /// </summary>
        static void UpdateAirportWeatherData(SQLiteConnection db, string id, string icao, string metar, string taf)
        { 
            // update the weather data for any non-empty id column specified.  If icao is specified, do it first, then use the id as only it must exist
            // because anytime ICAO exists an Airport ID will also exist as is enforced in the   airport database creation methods

            if (icao != "")
            {
                // icao id specified in request
                try
                {
                    SQLiteCommand cmd = new SQLiteCommand("UPDATE airports SET (metar, taf) = (@metar, @taf) WHERE icao = @icao", db);
                    cmd.Parameters.AddWithValue("@metar", metar);
                    cmd.Parameters.AddWithValue("@taf", taf);
                    cmd.Parameters.AddWithValue("@icao", icao);
                    cmd.ExecuteNonQuery();
                    // done
                }
                catch
                {
                }
                return;
            }

            if (id != "")
            { 
                // airport id specified in request
                try
                {
                    SQLiteCommand cmd = new SQLiteCommand("UPDATE airports SET (metar, taf) = (@metar, @taf) WHERE id = @id", db);
                    cmd.Parameters.AddWithValue("@metar", metar);
                    cmd.Parameters.AddWithValue("@taf", taf);
                    cmd.Parameters.AddWithValue("@id", id);
                    cmd.ExecuteNonQuery();
                    // done
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Parses "degrees minutes hemisphere", e.g. "40 30N" → 40 + 30/60 = 40.5° → 0.70686 rad.
        /// Minutes must be whole digits. S and W give negative values. Any string that does not
        /// match returns 0.
        /// </summary>
        public static double MinSec2Rad(string s)
        {
            double grads = 0;
            Match d = Regex.Match(s, "([0-9]{1,3})\\s([0-9]+)([NSEW])");
            if (d.Success)
            {
                grads = (double.Parse(d.Groups[1].Value) + double.Parse(d.Groups[2].Value) / 60.0) * Math.PI / 180.0;
                if (d.Groups[3].Value == "S" || d.Groups[3].Value == "W")
                {
                    grads = grads * -1;
                }
            }

            return grads;
        }

    }
}

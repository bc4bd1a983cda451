namespace DrariTia
{
    using ExtendedForecast;
    using RouteTFRNamespace;
    using System.Diagnostics;
    using System.Text.RegularExpressions;

    public partial class MainForm : Form
    {
        private RouteTFR routeTfr;
        private string mdlAp, mdlApDist, mdlApBrg;
        // Created on first use and then only hidden, so that its hourly refresh keeps a live grid.
        private Forecast forecast;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On the first run there is no airport database yet, and Settings builds it before the
        /// defaults are read. RouteTFR keeps its database in the garveVel folder made here.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            if (!Support.SetupPgDatabaseDefaults())
                new Settings().ShowDialog();
            Support.LoadDefaultData(Orig_textBox, Dest_textBox, Width_textBox);
            Support.UpdateAirportDbVersion(Orig_textBox.Text, Dest_textBox.Text, Width_textBox.Text);
            routeTfr = new RouteTFR(Tfr_dataGridView, ActiveTfr_button);
        }

        private void Route_button_Click(object sender, EventArgs e)
        {
            Support.cursorWait(this);
            // The route check ignores white space in the fields, so the lookups below drop it too.
            string orig = Regex.Replace(Orig_textBox.Text, "\\s", "");
            string dest = Regex.Replace(Dest_textBox.Text, "\\s", "");
            string width = Regex.Replace(Width_textBox.Text, "\\s", "");
            if (Support.ValidateRouteData(orig, dest, width))
            {
                int dist = 0;
                int bearing = 0;
                Support.GetDistanceAndBearing(orig, dest, ref dist, ref bearing);
                Dist_label.Text = string.Format("Distance: {0} nm", dist);
                Bearing_label.Text = string.Format("Bearing: {0}° magnetic", bearing);
                routeTfr.NewRoute(orig, dest, width);
                mdlAp = string.Format("{0},{1}", orig, dest);
                mdlApDist = string.Format("0,{0}", dist);
                mdlApBrg = string.Format("0,{0}", bearing);
                Forecast_button.Enabled = true;
            }
            Support.cursorWait(this, false);
        }

        private void Forecast_button_Click(object sender, EventArgs e)
        {
            forecast ??= new Forecast();
            forecast.getMdlWeather(mdlAp, mdlApDist, mdlApBrg);
            forecast.Show();
        }

        private void Settings_button_Click(object sender, EventArgs e)
        {
            new Settings(Orig_textBox.Text, Dest_textBox.Text, Width_textBox.Text).ShowDialog();
        }

        private void ActiveTfr_button_Click(object sender, EventArgs e)
        {
            Tfr_panel.Visible = true;
        }

        private void Tfr_dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            string link = routeTfr.GetTfrDetailLink(e.RowIndex);
            if (link == null)
                return;
            // Mono on Unix cannot shell-execute a URL, so hand it to xdg-open.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", link);
            else
                Process.Start(link);
        }
    }
}

/*
 * A window that shows MdlWx weather rows in a grid. The constructor hands the grid, browser
 * control, OK button and Mdl_UpdateMessage to one MdlWx, and getMdlWeather passes each request
 * straight to it. OK and a user close only hide the window.
 */
namespace ExtendedForecast
{
    public partial class Forecast : Form
    {
        private readonly MdlWx mdlWx;

        public Forecast()
        {
            InitializeComponent();
            mdlWx = new MdlWx(dataGrid_MDL, WebView_MOS, btOk, Mdl_UpdateMessage);
            using (Graphics g = CreateGraphics())
            {
                // DpiX over 96 gives the scale against the standard 96 DPI, so a 144 DPI screen
                // passes 1.5.
                mdlWx.setScreenFactor(g.DpiX / 96.0);
            }
        }

        public void getMdlWeather(string mdlAp, string mdlApDist, string mdlApBrg)
        {
            mdlWx.getMdlWeather(mdlAp, mdlApDist, mdlApBrg);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// The window is only hidden, so that the hourly refresh still finds a live grid.
        /// </summary>
        private void Forecast_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is cancelled; closes for any other reason go ahead and the form
            // closes.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}

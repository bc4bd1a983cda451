namespace DrariTia
{
    using System.Data.SQLite;

    public partial class Settings : Form
    {
        public Settings()
        {
            InitializeComponent();
        }

        public Settings(string orig, string dest, string width) : this()
        {
            Orig_textBox.Text = orig;
            Dest_textBox.Text = dest;
            Width_textBox.Text = width;
        }

        /// <summary>
        /// A missing airport database is built before the defaults can be checked against it.
        /// </summary>
        private void Settings_Load(object sender, EventArgs e)
        {
            if (!File.Exists(Support.GetApDbFile()))
                new DbDownload().ShowDialog();
        }

        private void UpdateDb_button_Click(object sender, EventArgs e)
        {
            new DbDownload().ShowDialog();
        }

        private void Save_button_Click(object sender, EventArgs e)
        {
            if (Support.CheckData(Orig_textBox.Text, Dest_textBox.Text, Width_textBox.Text))
            {
                SQLiteConnection db = Support.OpenDB(Support.apDbConnectString);
                Support.UpdateDefaults(db, Orig_textBox.Text, Dest_textBox.Text, Width_textBox.Text);
                db.Close();
                Close();
            }
        }
    }
}

namespace DrariTia
{
    public partial class myMsgBox : Form
    {
        public myMsgBox(string msg)
        {
            InitializeComponent();
            Msg_label.Text = msg;
        }
    }
}

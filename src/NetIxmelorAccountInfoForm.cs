/*
 * Account dialog that opens with the given email and password in its boxes and hands back whatever
 * the user left there through Email and Password.
 */
using System.Windows.Forms;

namespace EvsaLia
{
    public partial class NetIxmelorAccountInfoForm : Form
    {
        public string Email
        {
            get { return emailTextBox.Text; }
        }
        public string Password
        {
            get { return passwordTextBox.Text; }
        }

        public NetIxmelorAccountInfoForm(string email, string password)
        {
            InitializeComponent();

            emailTextBox.Text = email;
            passwordTextBox.Text = password;
        }
    }
}

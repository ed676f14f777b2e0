using System;
using System.Windows.Forms;
using System.Web;

namespace ZalvaRia
{
    /// <summary>
    /// The Facebook login for Globals.lastApp. The browser opens the app's login address; when
    /// Facebook sends it on to OAUTH_REDIR, the user token in that address's fragment goes into
    /// Globals.lastApp and the dialog closes with OK, or with Cancel when the redirect carries an
    /// error.
    /// </summary>
    public partial class Oauth : Form
    {
        public Oauth()
        {
            InitializeComponent();
        }

        private void Oauth_Load(object sender, EventArgs e)
        {
            this.Icon = Globals.Splash.Icon;
            browser.Navigate(FacebookAPI.GetLoginURL(Globals.lastApp.FBAppID));
        }

        private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (!e.Url.AbsoluteUri.StartsWith(FacebookAPI.OAUTH_REDIR))
                return;
            // The token comes in the fragment (#access_token=...&expires_in=...); a redirect with
            // an error carries none.
            string token = HttpUtility.ParseQueryString(e.Url.Fragment.TrimStart('#'))["access_token"];
            if (string.IsNullOrEmpty(token))
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                Globals.lastApp.FacebookAccessToken = token;
                DialogResult = DialogResult.OK;
            }
            Close();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlneTia;
using static AlneTia.FBJeetLib;

namespace ZalvaRia
{
    /// <summary>
    /// Logs in to Facebook for Globals.lastApp (Oauth), trades the user token for a long-lived one
    /// and, unless only the authorization was asked for, lists the user's pages to tick and saves
    /// the ticked ones. Result tells the caller whether a token came back (argonlyouth) or a page
    /// was saved.
    /// </summary>
    public partial class AddPage : Form
    {
        public bool Result;
        private readonly bool onlyOauth;
        private List<Page> pages;

        public AddPage(bool argonlyouth)
        {
            onlyOauth = argonlyouth;
            InitializeComponent();
        }

        private void AddPage_Shown(object sender, EventArgs e)
        {
            this.Icon = Globals.Splash.Icon;
            Globals.OauthWindow = new Oauth();
            if (Globals.OauthWindow.ShowDialog(this) != DialogResult.OK)
            {
                Close();
                return;
            }
            string userToken = Globals.lastApp.FacebookAccessToken;
            string token = FacebookAPI.GetRefreshToken(Globals.lastApp.FBAppID, Globals.lastApp.FBAppSecret, userToken);
            if (onlyOauth || string.IsNullOrEmpty(token))
            {
                Result = !string.IsNullOrEmpty(token);
                Close();
                return;
            }
            pages = FacebookAPI.GetPages(token, userToken);
            if (pages == null)
            {
                MessageBox.Show("No Facebook pages were found for this account.", "Add Page", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
                return;
            }
            foreach (Page page in pages)
            {
                pagelist.Items.Add(page.FBScreenName);
            }
        }

        private void save_Click(object sender, EventArgs e)
        {
            foreach (int index in pagelist.CheckedIndices)
            {
                if (VideoDB.SavePage(pages[index]))
                    Result = true;
            }
            Close();
        }
    }
}

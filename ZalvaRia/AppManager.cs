/*
 * Loads a local HTML page into a WebBrowser control and exposes this form to the page's script
 * through ObjectForScripting, so the page's buttons call the public methods here. When that page
 * finishes loading, the select element with id ExistsApp is filled from the app records returned
 * by VideoDB.GetAllAPI, and the same dictionary is used later to resolve the chosen option.
 * Confirming a choice stores that record in Globals.lastApp and closes with OK, while asking for a
 * new app closes with Abort. Deleting removes the app from the database and the global auth list,
 * then rebuilds the list in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlneTia;
using static AlneTia.FBJeetLib;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZalvaRia
{
    [ComVisibleAttribute(true)]

    public partial class AppManager : Form
    {
        /// <summary>
        /// Set only by NextPage, once a real app ID has been chosen.
        /// </summary>
        private string SelectedApp;

        public AppManager()
        {
            InitializeComponent();
        }

        private void AppManager_Load(object sender, EventArgs e)
        {
            this.Icon = Globals.Splash.Icon;
            content.Navigate(Globals.GetFilePath(@"FBAppDetails\appmanager.htm"));
            // The ComVisible attribute on the class is what lets the page's script reach these
            // public methods through this object.
            content.ObjectForScripting = this;
        }

        public void goDeveloper()
        {
            Process.Start("https://developers.facebook.com/docs/apps/register");
        }

        private void content_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The title check means only the page titled appmanager gets its list filled, not any
            // other document the control finishes loading.
            if (content.DocumentTitle == "appmanager")
                PopulateList();
        }

        /// <summary>
        /// NextPage indexes this with the selected option's value, which PopulateList sets to
        /// auth.FBAppID.
        /// </summary>
        Dictionary<string, Authentication> allapi = new Dictionary<string, Authentication>(); 
        private void PopulateList()
        {
            allapi.Clear();
            HtmlElement el = content.Document.GetElementById("ExistsApp");
            allapi = VideoDB.GetAllAPI();
            if (allapi != null && allapi.Count > 0)
            {
                el.InnerHtml = "";
                foreach (Authentication auth in allapi.Values)
                {
                    string name = "";
                    // For AppName "Demo" and FBAppID "123" the option text becomes "(Demo) 123";
                    // with no name it is just "123".
                    if (!string.IsNullOrEmpty(auth.AppName)) name = "(" + auth.AppName + ") ";
                    HtmlElement opt = content.Document.CreateElement("option");
                    opt.SetAttribute("value", auth.FBAppID);
                    opt.InnerHtml = name + auth.FBAppID;
                    el.AppendChild(opt);
                }
            }
            else
            {
                // With no stored apps a single selected "None" option is shown, and NextPage and
                // Delete both treat that value as having nothing chosen.
                el.InnerHtml = "";
                HtmlElement opt = content.Document.CreateElement("option");
                opt.SetAttribute("value", "None");
                opt.InnerHtml = "None";
                opt.SetAttribute("selected", "True");
                el.AppendChild(opt);
            }
        }

        public void NextPage()
        {
            HtmlElement el = content.Document.GetElementById("ExistsApp");
            // A select element's value is the value of its selected option; the null-conditional
            // keeps a missing value from throwing here.
            string result = el.GetAttribute("value")?.ToString().Trim();
            if (result == null || result == "None")
            {
                MessageBox.Show("You can not proceed without valid app details. Please Add App Details first.", "None", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                SelectedApp = result;
                Globals.lastApp = allapi[SelectedApp];
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        public void Addnew()
        {
            // Abort sets this outcome apart from OK (app chosen) and from closing by Escape or the
            // title bar, so the caller can open the entry form instead.
            DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.Close();
        }

        public void Delete()
        {
            HtmlElement el = content.Document.GetElementById("ExistsApp");
            string result = el.GetAttribute("value")?.ToString().Trim();

            if (string.IsNullOrEmpty(result) || result == "None")
            {
                MessageBox.Show("Nothing available to Delete.", "None", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                // The count appears only in the confirmation text and does not block deletion.
                int c = VideoDB.GetApiUseCount(result);
                if (MessageBox.Show("Do you really want to delete this App ID: " + result + " This App ID is in use with " + c + " associated pages. If you delete this app, they won't be able to post videos on Facebook."
                                    , "Really delete app details?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No) return;
                VideoDB.DeleteAPIANDPageAppID(result);
                // The database rows go first, then the matching entry in the in-memory auth
                // collection.
                Globals.RemoveAuth(Globals.dictOAuth[result]);
                if (Globals.lastApp != null && !string.IsNullOrEmpty(Globals.lastApp.FBAppID))
                {
                    // The current app is cleared so it no longer refers to the deleted ID.
                    if (Globals.lastApp.FBAppID == result)
                        Globals.lastApp = null;
                }
                // Rebuilding the list shows the single "None" option once the last app is gone.
                PopulateList();
                MessageBox.Show("App ID deleted successfully.", "Successfully deleted app", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void AppManager_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in the designer so the form sees key events before the focused
            // control does.
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }
    }
}

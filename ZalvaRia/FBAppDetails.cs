/*
 * Loads a local HTML entry form into a WebBrowser control and exposes this form to its script,
 * which calls SaveFBApp with the typed app ID and secret. SaveFBApp first checks the pair through
 * FacebookAPI.AppIsValid, then replaces any stored record for that app ID with a new active
 * Authentication. A stored access token and success code are carried over only when the saved ID
 * and secret match the input. On a successful save the optional Page is linked to the app, the app
 * becomes Globals.lastApp and is added to the global auth list, and the form closes with OK.
 */
using System;
using System.Windows.Forms;
using AlneTia;
using static AlneTia.FBJeetLib;
using System.Runtime.InteropServices;
using System.Drawing;

namespace ZalvaRia
{
    [ComVisibleAttribute(true)]
    public partial class FBAppDetails : Form
    {
        public bool Result;
        public bool IsStep2 = false;
        /// <summary>
        /// The Page constructor replaces this; the parameterless constructor keeps this new
        /// instance.
        /// </summary>
        Page _page = new Page();
        public FBAppDetails()
        {
            InitializeComponent();
        }

        public FBAppDetails(Page page)
        {
            _page = page;

            InitializeComponent();
        }

        private void FBAppDetails_Load(object sender, EventArgs e)
        {
            this.Icon = Globals.Splash.Icon;
            content.Navigate(Globals.GetFilePath(@"FBAppDetails\fbappdetails.htm"));
            content.ObjectForScripting = this;
        }

        public void goDeveloper()
        {
            System.Diagnostics.Process.Start("https://developers.facebook.com/docs/apps/register");
        }

        public void SaveFBApp(string appid, string appsec)
        {
            appid = appid.Trim();
            // Whitespace from the HTML inputs is removed so it is neither validated nor stored.
            appsec = appsec.Trim();
            bool isok = false;
            // Lets the window process pending messages before the validation call.
            Application.DoEvents();
            if (!FacebookAPI.AppIsValid(appid, appsec))
            {
                MessageBox.Show("Invalid AppID or AppSecret Please Provide the Valid App ID and AppSecret", "Invalid App ID and AppSecret", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            try
            {
                // The overwrite prompt appears only when no page ID is set; with a page, an
                // existing app record is replaced without asking.
                if (VideoDB.IsAPIExisting(appid) && string.IsNullOrEmpty(_page.PageID))
                {
                    if (MessageBox.Show("App ID already exists in Database. Would you like to Update?\r\n\r\nPlease Click 'YES' to update or Click 'NO' to enter New."
                                     , "Existing FB App ID", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

                }
                Authentication objauth = new Authentication();
                objauth.FBAppID = appid;
                objauth.FBAppSecret = appsec;
                objauth.CreateDate = DateTime.Now;
                objauth.IsActive = true;
                Application.DoEvents();
                Authentication dbauth = VideoDB.GetAPIProperty(appid);
                // Example: the same app ID saved again with a changed secret fails the equality
                // check below, so the new record gets no token or success code.
                if (!string.IsNullOrEmpty(dbauth.Success_Code) && !string.IsNullOrEmpty(dbauth.FacebookAccessToken))
                {
                    if (dbauth.FBAppID == appid && dbauth.FBAppSecret == appsec)
                    {
                        objauth.FacebookAccessToken = dbauth.FacebookAccessToken;
                        objauth.Success_Code = dbauth.Success_Code;
                        VideoDB.DeleteAPI(appid);
                    }
                }
                // Whatever record is still present, for instance when nothing was carried over, is
                // removed before the new one is saved.
                if (VideoDB.IsAPIExisting(appid))
                {
                    VideoDB.DeleteAPI(appid);
                }
                isok = VideoDB.SaveOauthAPI(objauth);
                if (isok)
                {
                    // Only a page that has a PageID is pointed at the saved app.
                    if (_page != null && _page.PageID != null)
                    {
                        _page.AppID = objauth.FBAppID;
                        VideoDB.SavePage(_page, false);
                    }
                    Globals.lastApp = objauth;
                    Globals.AddAuth(objauth);
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    MessageBox.Show("Error occur.\r\n\r\n App ID and AppSecret are not saved. Please reinstall the application", "Error found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                // Retry runs SaveFBApp again with the trimmed values, repeating validation and
                // prompts; Cancel returns and leaves the form open.
                if (MessageBox.Show("Error occur.\r\n\r\n" + ex.Message, "Error found", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Retry)
                    SaveFBApp(appid, appsec);
                else
                    return;
            }
        }

    }
}

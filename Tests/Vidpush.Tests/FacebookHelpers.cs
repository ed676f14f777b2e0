using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using AlneTia;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalvaRia;
using static AlneTia.FBJeetLib;

namespace Vidpush.Tests
{
    /// <summary>
    /// Setup shared by the Facebook tests: the program's main window, the login that the Oauth
    /// window performs, and the posts that reached the stand-in.
    /// </summary>
    public static class FacebookHelpers
    {
        public const string KitchenApp = "1100000000000001";
        public const string KitchenSecret = "c0ffee11secret";
        public const string CatsApp = "1100000000000002";
        public const string CatsSecret = "tea22secret";

        static Main window;

        /// <summary>
        /// Globals.MainWindow as the program makes it, with its handle made on a thread of its own,
        /// so that calls from the tests and the workers go through BeginInvoke, as they do off the
        /// UI thread. The once-an-hour message boxes are marked as shown.
        /// </summary>
        public static Main Window()
        {
            if (window == null)
            {
                var thread = new Thread(() => { window = new Main(); Assert.NotEqual(IntPtr.Zero, window.Handle); });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
                ZalvaRia.Globals.MainWindow = window;
                ZalvaRia.Globals.FirstMessage = false;
                ZalvaRia.Globals.MessageTime = DateTime.Now;
            }
            return window;
        }

        /// <summary>The user token that the login dialog hands to OAUTH_REDIR, as Oauth takes it.</summary>
        public static string LogIn(string appId)
        {
            var request = (HttpWebRequest)WebRequest.Create(FacebookAPI.GetLoginURL(appId));
            request.AllowAutoRedirect = false;
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                var target = new Uri(response.Headers["Location"]);
                Assert.StartsWith(FacebookAPI.OAUTH_REDIR, target.AbsoluteUri);
                return HttpUtility.ParseQueryString(target.Fragment.TrimStart('#'))["access_token"];
            }
        }

        /// <summary>An app saved as FBAppDetails saves it, then logged in and authorized as AddPage does.</summary>
        public static Authentication AuthorizedApp(string appId, string secret)
        {
            Window();
            VideoDB.DeleteAPI(appId);
            Assert.True(VideoDB.SaveOauthAPI(new Authentication { FBAppID = appId, FBAppSecret = secret, CreateDate = DateTime.Now, IsActive = true }));
            ZalvaRia.Globals.lastApp = VideoDB.GetAPIProperty(appId);
            ZalvaRia.Globals.lastApp.FacebookAccessToken = LogIn(appId);
            Assert.NotEmpty(FacebookAPI.GetRefreshToken(appId, secret, ZalvaRia.Globals.lastApp.FacebookAccessToken));
            return ZalvaRia.Globals.dictOAuth[appId];
        }

        /// <summary>The user's Facebook pages for the kitchen app, as AddPage lists them.</summary>
        public static List<Page> KitchenPages()
        {
            Authentication app = AuthorizedApp(KitchenApp, KitchenSecret);
            return FacebookAPI.GetPages(app.Success_Code, app.FacebookAccessToken);
        }

        /// <summary>The video posts that reached the stand-in.</summary>
        public static List<JObject> Posts()
        {
            string log = Environment.GetEnvironmentVariable("STANDIN_POSTS");
            return File.Exists(log) ? File.ReadAllLines(log).Select(JObject.Parse).ToList() : new List<JObject>();
        }
    }
}

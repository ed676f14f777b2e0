/*
 * Runs the Facebook side of the program end to end: checking apps, logging in, listing pages,
 * reauthorizing and posting. The tests get a logged-in app through FacebookHelpers and queue
 * videos with Queued. PostedOffTheUiThread hands a video to WorkerPoster.PostPage on a thread-pool
 * thread, then polls VideoDB until the video is Posted or IsError. What was sent is read back from
 * Posts and matched through the video's PostedVideoID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AlneTia;
using Xunit;
using ZalvaRia;
using static AlneTia.FBJeetLib;
using static Vidpush.Tests.FacebookHelpers;

namespace Vidpush.Tests
{
    /// <summary>
    /// Facebook apps, adding and re-authorizing pages, and posting, also by URL, against the
    /// stand-in.
    /// </summary>
    public class FacebookTests
    {
        public FacebookTests()
        {
            TestDatabase.Ensure();
        }

        /// <summary>
        /// The title and description are built from the address, so each post can be recognized.
        /// The video is returned as read back, so it carries the ID that the database gave it, and
        /// the waits look it up by that ID.
        /// </summary>
        static Video Queued(string pageId, string url, string keywords = "")
        {
            VideoDB.SaveVideo(new Video
            {
                PageID = pageId, Url = url, Title = "Title of " + url, Description = "About " + url, Keywords = keywords,
                CollectedOn = DateTime.Now, IsPostingVideo = true, AddOnQueue = DateTime.Now, IsSearch = true,
            });
            return VideoDB.GetVideoFromURL(url, pageId);
        }

        /// <summary>
        /// The main window is made first because posting runs through it. The wait ends on either
        /// outcome, so the error cases can be checked as well as successes.
        /// </summary>
        static Video PostedOffTheUiThread(Video video)
        {
            Window();
            ThreadPool.QueueUserWorkItem(WorkerPoster.PostPage, video);
            TestDatabase.WaitFor(() => { Video v = VideoDB.GetVideoFromID(video.ID); return v.Posted || v.IsError; });
            return VideoDB.GetVideoFromID(video.ID);
        }

        [Fact]
        public void AppsAreCheckedSavedListedAndDeleted()
        {
            // AppIsValid refuses both a wrong secret and an unknown app id.
            Assert.False(FacebookAPI.AppIsValid(CatsApp, "wrong-secret"));
            Assert.False(FacebookAPI.AppIsValid("1100000000000009", "any"));
            Assert.True(Window().UpdateFBApp(CatsApp, CatsSecret));
            // UpdateFBApp stores the app under the name that it reads for the app.
            Assert.Equal("Vidpush Cats", VideoDB.GetAllAPI()[CatsApp].AppName);

            VideoDB.SavePage(new Page { PageID = "app-page", FBScreenName = "App page", AppID = CatsApp });
            // Deleting the app also clears AppID on pages that used it, leaving an empty string
            // rather than null.
            VideoDB.DeleteAPIANDPageAppID(CatsApp);
            Assert.False(VideoDB.GetAllAPI().ContainsKey(CatsApp));
            Assert.Equal("", VideoDB.GetPage("app-page").AppID);
        }

        [Fact]
        public void PagesAreAddedPastTheLogin()
        {
            Authentication app = AuthorizedApp(KitchenApp, KitchenSecret);
            Authentication stored = VideoDB.GetAPIProperty(KitchenApp);
            Assert.Equal(app.FacebookAccessToken, stored.FacebookAccessToken);
            Assert.Equal(app.Success_Code, stored.Success_Code);
            // The stored user token and Success_Code must differ, which shows the login token was
            // exchanged rather than copied over.
            Assert.NotEqual(stored.FacebookAccessToken, stored.Success_Code);

            List<Page> pages = FacebookAPI.GetPages(app.Success_Code, app.FacebookAccessToken);
            Assert.Equal(new[] { "Cooking Club", "Cat Lovers", "Bread Makers", "Soup Society", "Piano Cats" }, pages.Select(p => p.FBScreenName));
            Assert.All(pages, p => Assert.StartsWith("EAAP", p.PageAccessToken));
            foreach (Page page in pages)
                Assert.True(VideoDB.SavePage(page));
            // Pages from GetPages carry the app's id, so the saved page reads back with
            // KitchenApp.
            Assert.Equal(KitchenApp, VideoDB.GetPage("500000000000005").AppID);
        }

        [Fact]
        public void PageIsReauthorizedWithTheStoredUserToken()
        {
            Authentication app = AuthorizedApp(KitchenApp, KitchenSecret);
            string longLived = app.Success_Code;
            // The app is taken out of Globals, so PopulateOAuth must rebuild it from the stored
            // user token. The code it gets must match the earlier one, both in memory and in the
            // database.
            ZalvaRia.Globals.RemoveAuth(app);
            VideoDB.SavePage(new Page { PageID = "reauth-page", FBScreenName = "Reauth", AppID = KitchenApp });

            Assert.True(Window().PopulateOAuth("reauth-page"));
            Assert.Equal(longLived, ZalvaRia.Globals.dictOAuth[KitchenApp].Success_Code);
            Assert.Equal(longLived, VideoDB.GetAPIProperty(KitchenApp).Success_Code);
        }

        [Fact]
        public void QueuedVideoIsPostedWithItsNoteAndHashtags()
        {
            Page page = KitchenPages()[0];
            page.Note = "Enjoy!";
            page.IsHashTag = true;
            VideoDB.SavePage(page);
            Video video = PostedOffTheUiThread(Queued(page.PageID, "gardenTour1", "italian food,pasta"));

            Assert.True(video.Posted);
            Assert.False(video.IsError);
            var post = Posts().Single(p => (string)p["id"] == video.PostedVideoID);
            Assert.Equal(page.PageID, (string)post["page_id"]);
            Assert.Equal("http://www.youtube.com/videoplayback?id=gardenTour1&itag=22", (string)post["file_url"]);
            // The description is built as the video's description, a newline, the page note and a
            // newline, then each keyword with its spaces dropped. For example, "italian food"
            // becomes "#italianfood " and "pasta" becomes "#pasta ".
            Assert.Equal("About gardenTour1\nEnjoy!\n#italianfood #pasta ", (string)post["description"]);
            Assert.Equal("Title of gardenTour1", (string)post["title"]);
        }

        [Fact]
        public void PostingErrorsAreKeptWithTheirReason()
        {
            KitchenPages();
            // A page token that Facebook no longer takes: the Graph API's message is kept.
            VideoDB.SavePage(new Page { PageID = "500000000000003", FBScreenName = "Bread Makers", AppID = KitchenApp, PageAccessToken = "EAAPstale" });
            Video refused = PostedOffTheUiThread(Queued("500000000000003", "gardenSeed2"));
            Assert.True(refused.IsError);
            Assert.Equal("Invalid OAuth access token. Please try again with another file.", refused.Reason);
            // After the refusal the page's NextUpdateOn lies in the past, so the page is due
            // again.
            Assert.True(VideoDB.GetPage("500000000000003").NextUpdateOn < DateTime.Now);

            // A user token that the check refuses: the page is not authorized.
            AuthorizedApp(CatsApp, CatsSecret).FacebookAccessToken = "EAAUrevoked";
            VideoDB.SavePage(new Page { PageID = "500000000000004", FBScreenName = "Soup Society", AppID = CatsApp, PageAccessToken = "EAAPany" });
            Video unauthorized = PostedOffTheUiThread(Queued("500000000000004", "gardenBird3"));
            Assert.True(unauthorized.IsError);
            Assert.StartsWith("You have not authenticated with 'Soup Society'.", unauthorized.Reason);
        }

        [Fact]
        public void PostingSupervisorPostsOnADuePageAndSchedulesItsNextPost()
        {
            Page page = KitchenPages()[1];
            page.AutoUpdate = true;
            page.PostGap = 30;
            page.NextUpdateOn = DateTime.Now.AddMinutes(-5);
            VideoDB.SavePage(page);
            Video video = Queued(page.PageID, "gardenComp4");
            Window();

            // AssignPosting is private, so reflection runs it once on a new APPSupervisor. The
            // page is due because NextUpdateOn was set five minutes back. Its next post is set
            // PostGap minutes ahead: with 30, it must fall between now plus 29 and now plus 30
            // minutes.
            typeof(APPSupervisor).GetMethod("AssignPosting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new APPSupervisor(), null);
            Page read = VideoDB.GetPage(page.PageID);
            Assert.InRange(read.NextUpdateOn, DateTime.Now.AddMinutes(29), DateTime.Now.AddMinutes(30));
            TestDatabase.WaitFor(() => { Video v = VideoDB.GetVideoFromID(video.ID); return v.Posted || v.IsError; });
            Assert.True(VideoDB.GetVideoFromID(video.ID).Posted);
        }

        [Fact]
        public void VideosArePostedByTheirAddress()
        {
            List<Page> pages = KitchenPages();
            Page page = pages[0];
            page.Keywords = new List<string> { "pasta" };
            VideoDB.SavePage(page);
            // Another page collected the same video first.
            VideoDB.SaveVideo(new Video { PageID = pages[1].PageID, Url = "gardenRain5", Title = "", Description = "", Keywords = "", CollectedOn = DateTime.Now });
            Main main = Window();
            main.ShowPage(page.PageID, 1, false);

            // Task.Run keeps PostbyURL off the UI thread. A watch link posts for this page even
            // though another page stored the video first. A videoplayback link is posted as the
            // file itself. A link to a missing video returns false.
            Assert.True(Task.Run(() => main.PostbyURL("https://www.youtube.com/watch?v=gardenRain5", "Jumping cats", "Funny")).Result);
            string file = "http://www.youtube.com/videoplayback?id=gardenTour1&itag=18";
            Assert.True(Task.Run(() => main.PostbyURL(file, "Pesto", "Fresh")).Result);
            Assert.False(Task.Run(() => main.PostbyURL("http://www.youtube.com/videoplayback?id=missing", "Gone", "")).Result);
            // A watch link with more parameters after the video id.
            Assert.True(Task.Run(() => main.PostbyURL("https://www.youtube.com/watch?v=catsSleep07&t=42s", "Sleepy", "")).Result);

            TestDatabase.WaitFor(() => VideoDB.GetVideoFromURL("gardenRain5", page.PageID).Posted && VideoDB.GetVideoFromURL(file, page.PageID).Posted
                && VideoDB.GetVideoFromURL("catsSleep07", page.PageID).Posted);
            var post = Posts().Single(p => (string)p["id"] == VideoDB.GetVideoFromURL("gardenRain5", page.PageID).PostedVideoID);
            Assert.Equal("http://www.youtube.com/videoplayback?id=gardenRain5&itag=22", (string)post["file_url"]);
            Assert.Equal(page.PageID, (string)post["page_id"]);
            // The other page's copy of the video stays unposted, so posting is kept per page.
            Assert.False(VideoDB.GetVideoFromURL("gardenRain5", pages[1].PageID).Posted);
            // A file link reaches the post as file_url unchanged.
            Assert.Equal(file, (string)Posts().Single(p => (string)p["id"] == VideoDB.GetVideoFromURL(file, page.PageID).PostedVideoID)["file_url"]);
        }
    }
}

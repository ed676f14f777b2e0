/*
 * Exercises VideoDB's list queries and WorkerSearcher.AddVideos against the one database that
 * TestDatabase makes per run. Rows from earlier tests stay in that shared database. Each test
 * saves its rows under its own page id, so its counts and pages see only its own videos. NewPage
 * and NewVideo build the rows, and Found builds the search results that AddVideos turns into
 * videos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlneTia;
using RenbeNo;
using Xunit;
using static AlneTia.FBJeetLib;

namespace Vidpush.Tests
{
    /// <summary>
    /// The collected, queue and error lists with their counts and paging, the edit path and
    /// AddVideos' rules.
    /// </summary>
    public class VideoListTests
    {
        public VideoListTests()
        {
            // Touching TestDatabase runs its static constructor first, which empties the app data
            // folder and prepares the database once per run.
            TestDatabase.Ensure();
        }

        /// <summary>
        /// The id serves as both PageID and screen name, and AutoUpdate is always on. The link
        /// policy and auto-add come from the caller.
        /// </summary>
        static Page NewPage(string id, Page.PageLinkType policy = Page.PageLinkType.PostVideoWithLink, bool autoAdd = false)
        {
            var page = new Page { PageID = id, FBScreenName = id, Disqualify = policy, AutoAddVideo = autoAdd, AutoUpdate = true };
            VideoDB.SavePage(page);
            return page;
        }

        /// <summary>
        /// The URL is the key GetVideoFromURL reads by, and the title is derived from it: "edit1"
        /// gives "Title edit1".
        /// </summary>
        static Video NewVideo(string pageId, string url, bool isSearch = true)
        {
            return new Video { PageID = pageId, Url = url, Title = "Title " + url, Description = "", Keywords = "", CollectedOn = DateTime.Now, IsSearch = isSearch };
        }

        [Fact]
        public void CollectedVideosArePagedByTwentyAndSplitIntoSearchAndTopResults()
        {
            NewPage("list-page");
            for (int i = 0; i < 45; i++)
                VideoDB.SaveVideo(NewVideo("list-page", "s" + i));
            for (int i = 0; i < 3; i++)
                VideoDB.SaveVideo(NewVideo("list-page", "t" + i, isSearch: false));

            // The flag picks search (true) or top results (false); the third argument counts both,
            // 45 + 3 = 48.
            Assert.Equal(45, VideoDB.GetUnpostedVideoCount("list-page", true));
            Assert.Equal(3, VideoDB.GetUnpostedVideoCount("list-page", false));
            Assert.Equal(48, VideoDB.GetUnpostedVideoCount("list-page", true, true));

            var seen = new List<string>();
            // Three pages of 20 over 45 rows hold 20, 20 and 5 rows in saving order, s0 first.
            // Joined, they must equal s0 to s44 with nothing lost or repeated.
            for (int p = 1; p <= 3; p++)
                seen.AddRange(VideoDB.GetUnpostedVideos("list-page", p, 20, false, true).Select(v => v.Url));
            Assert.Equal(Enumerable.Range(0, 45).Select(i => "s" + i), seen);
            Assert.Equal(5, VideoDB.GetUnpostedVideos("list-page", 3, 20, false, true).Count);
            Assert.Equal(new[] { "t0", "t1", "t2" }, VideoDB.GetUnpostedVideos("list-page", 1, 20, false, false).Select(v => v.Url));
        }

        [Fact]
        public void QueueListsNewestFirstAndClears()
        {
            NewPage("queue-page");
            var start = new DateTime(2026, 3, 1, 8, 0, 0);
            for (int i = 0; i < 25; i++)
            {
                var v = NewVideo("queue-page", "q" + i);
                v.IsPostingVideo = true;
                v.AddOnQueue = start.AddMinutes(i);
                VideoDB.SaveVideo(v);
            }
            VideoDB.SaveVideo(NewVideo("queue-page", "unqueued"));
            var failed = NewVideo("queue-page", "failed");
            failed.IsPostingVideo = failed.IsError = true;
            VideoDB.SaveVideo(failed);
            var posted = NewVideo("queue-page", "posted");
            posted.IsPostingVideo = posted.Posted = true;
            VideoDB.SaveVideo(posted);

            // Only the 25 plain queued rows count. The failed and posted rows are queued too but
            // are left out.
            Assert.Equal(25, VideoDB.GetPostingVideoCount("queue-page"));
            var first = VideoDB.GetUnpostedVideos("queue-page", 1, 20, true);
            var second = VideoDB.GetUnpostedVideos("queue-page", 2, 20, true);
            // The queue lists newest AddOnQueue first: page 1 holds q24 down to q5, and page 2
            // holds the last five, q4 down to q0.
            Assert.Equal(Enumerable.Range(5, 20).Reverse().Select(i => "q" + i), first.Select(v => v.Url));
            Assert.Equal(Enumerable.Range(0, 5).Reverse().Select(i => "q" + i), second.Select(v => v.Url));
            // The single queued video returned is the one queued earliest, q0.
            Assert.Equal("q0", VideoDB.GetUnpostedVid("queue-page", true).Url);

            // Clearing the queue leaves the unqueued, failed and posted rows, one each, on their
            // own lists.
            VideoDB.DeleteQueue("queue-page");
            Assert.Equal(0, VideoDB.GetPostingVideoCount("queue-page"));
            Assert.Equal(1, VideoDB.GetUnpostedVideoCount("queue-page"));
            Assert.Equal(1, VideoDB.GetErrorVideoCount("queue-page"));
            Assert.Equal(1, VideoDB.GetPostedVideoCount("queue-page"));
        }

        [Fact]
        public void ErrorListPagesNewestFirstAndClears()
        {
            NewPage("error-page");
            // With no failed rows, the error list is null, not an empty list.
            Assert.Null(VideoDB.GetVideos(true, false, false, "error-page", 1, 20));
            for (int i = 0; i < 22; i++)
            {
                var v = NewVideo("error-page", "e" + i);
                v.IsError = true;
                v.Reason = "failed " + i;
                VideoDB.SaveVideo(v);
            }

            Assert.Equal(22, VideoDB.GetErrorVideoCount("error-page"));
            var first = VideoDB.GetVideos(true, false, false, "error-page", 1, 20);
            var second = VideoDB.GetVideos(true, false, false, "error-page", 2, 20);
            // The 22 rows come newest first: page 1 opens with e21 and its reason, and page 2
            // holds the two oldest.
            Assert.Equal("e21", first[0].Url);
            Assert.Equal("failed 21", first[0].Reason);
            Assert.Equal(new[] { "e1", "e0" }, second.Select(v => v.Url));

            VideoDB.DeleteError("error-page");
            Assert.Equal(0, VideoDB.GetErrorVideoCount("error-page"));
        }

        [Fact]
        public void EditedOrQueuedVideoIsSavedOnItsOwnPageOnly()
        {
            NewPage("edit-page");
            NewPage("other-page");
            VideoDB.SaveVideo(NewVideo("edit-page", "edit1"));
            VideoDB.SaveVideo(NewVideo("other-page", "edit1"));
            // The same URL is saved on two pages, so the read must be by both URL and page, and
            // only this page's row may change.
            Video v = VideoDB.GetVideoFromURL("edit1", "edit-page");
            v.Title = "New title";
            v.Keywords = "a,b";
            v.IsPostingVideo = true;
            Assert.Equal(1, VideoDB.SaveVideo(v));
            Video read = VideoDB.GetVideoFromID(v.ID);
            Assert.Equal("New title", read.Title);
            Assert.Equal("a,b", read.Keywords);
            Assert.Equal(1, VideoDB.GetPostingVideoCount("edit-page"));
            Video other = VideoDB.GetVideoFromURL("edit1", "other-page");
            Assert.Equal("Title edit1", other.Title);
            Assert.False(other.IsPostingVideo);

            // A row with a file path and no posted video id reads back with no posted video id.
            DBManager.ExecuteNonQuery("UPDATE Video SET FilePath = @path, PostedVideoID = NULL WHERE ID = @id",
                new Dictionary<string, object> { { "path", @"C:\videos\edit1.mp4" }, { "id", other.ID } });
            Assert.Null(VideoDB.GetVideoFromID(other.ID).PostedVideoID);
        }

        /// <summary>
        /// Ids start with the prefix, so each caller's videos get URLs of their own. Only the first
        /// description holds a link.
        /// </summary>
        static List<ParserTube.VideoInfo> Found(string prefix)
        {
            return new List<ParserTube.VideoInfo>
            {
                new ParserTube.VideoInfo { VideoID = prefix + "link", Title = "With link", Description = "Great clip see http://example.com/x now" },
                new ParserTube.VideoInfo { VideoID = prefix + "plain", Title = "Plain", Description = "Great clip" },
            };
        }

        [Theory]
        [InlineData(Page.PageLinkType.PostVideoWithLink, "Great clip see http://example.com/x now", false)]
        [InlineData(Page.PageLinkType.RemoveLinksBeforPost, "Great clip see now", false)]
        [InlineData(Page.PageLinkType.DontPost, "Great clip see http://example.com/x now", true)]
        public void AddVideosFollowsThePageLinkPolicy(Page.PageLinkType policy, string linkDescription, bool linkMarkedPosted)
        {
            // The policy's number gives each case its own page, so the cases never see each
            // other's videos.
            string id = "policy-" + (int)policy;
            Page page = NewPage(id, policy);
            WorkerSearcher.AddVideos(Found(id), page);

            Video withLink = VideoDB.GetVideoFromURL(id + "link", id);
            Video plain = VideoDB.GetVideoFromURL(id + "plain", id);
            // The policy touches only the video whose description holds a link. Its description is
            // kept, has the link cut out with one space, or is kept with the video marked posted.
            Assert.Equal(linkDescription, withLink.Description);
            Assert.Equal(linkMarkedPosted, withLink.Posted);
            Assert.Equal("Great clip", plain.Description);
            Assert.False(plain.Posted);
            Assert.True(plain.IsSearch);

            // Already collected videos are not saved twice.
            WorkerSearcher.AddVideos(Found(id), page);
            // A second run with the same results adds nothing: the count stays at 2, or at 1 when
            // the link video was marked posted and so is not unposted.
            Assert.Equal(linkMarkedPosted ? 1 : 2, VideoDB.GetUnpostedVideoCount(id, true));
        }

        [Fact]
        public void AddVideosQueuesAtOnceWhenThePageAutoAdds()
        {
            Page page = NewPage("autoadd-page", autoAdd: true);
            // With auto-add on, both found videos go straight to the queue. They keep the IsSearch
            // value passed in and get AddOnQueue set to the moment of adding.
            WorkerSearcher.AddVideos(Found("autoadd"), page, IsSearch: false);
            Assert.Equal(2, VideoDB.GetPostingVideoCount("autoadd-page"));
            Video v = VideoDB.GetUnpostedVid("autoadd-page", true);
            Assert.True(v.IsPostingVideo);
            Assert.False(v.IsSearch);
            Assert.True(DateTime.Now - v.AddOnQueue < TimeSpan.FromMinutes(1));
        }
    }
}

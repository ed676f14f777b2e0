/*
 * Drives the collecting code in FBJeetLib, ParserTube and Youtuber, then checks what it stored in
 * VideoDB or returned. Each collecting test saves its own page through SavedPage and starts one
 * FBJeetLib search. It then polls the database with TestDatabase.WaitFor, so the checks hold
 * whether or not the search finishes before the call returns. Each page has its own id, so the
 * tests share one database without seeing each other's videos. The tag, rank, channel and download
 * tests call their classes directly and check the values they return.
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
    /// Collecting videos and top videos from YouTube, a video's tags, keyword search, channel
    /// information and a video's download address, against the stand-in's catalog.
    /// </summary>
    public class CollectTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so the database is ensured before each one.
        /// </summary>
        public CollectTests()
        {
            TestDatabase.Ensure();
        }

        /// <summary>
        /// Every list defaults to empty. The save must succeed. The page is returned as read back
        /// from VideoDB, so the test works with the stored values, such as the search dates, rather
        /// than the object it built.
        /// </summary>
        static Page SavedPage(string id, List<string> keywords = null, List<string> channels = null, List<string> playlists = null,
            Page.PageLinkType policy = Page.PageLinkType.PostVideoWithLink, bool autoAdd = false)
        {
            var page = new Page
            {
                PageID = id, FBScreenName = id, Disqualify = policy, AutoAddVideo = autoAdd,
                Keywords = keywords ?? new List<string>(), Channels = channels ?? new List<string>(), Playlists = playlists ?? new List<string>(),
            };
            Assert.True(VideoDB.SavePage(page));
            return VideoDB.GetPage(id);
        }

        [Fact]
        public void KeywordSearchCollectsNewestVideosAndMovesTheSearchDates()
        {
            Page page = SavedPage("collect-keyword", keywords: new List<string> { "pasta" });
            FBJeetLib.SearchForPageUpdates(page);
            // The keyword search has run once the stored LastSearchOn is later than
            // Page.BEGIN_DATE.
            TestDatabase.WaitFor(() => VideoDB.GetPage("collect-keyword").LastSearchOn > Page.BEGIN_DATE);

            var videos = VideoDB.GetUnpostedVideos("collect-keyword", 1, 20, false, true);
            // The addresses are sorted before they are compared, so the order of collection does
            // not matter.
            Assert.Equal(new[] { "pastaCarb01", "pastaPest02", "pastaQuik03" }, videos.Select(v => v.Url).OrderBy(u => u));
            Video carbonara = videos.Single(v => v.Url == "pastaCarb01");
            Assert.Equal("Howto & Style", carbonara.Categories);
            Assert.Contains("https://example.com/carbonara", carbonara.Description);
            Assert.Equal("https://i.ytimg.com/vi/pastaCarb01/default.jpg", carbonara.Thumbnail);
            Page read = VideoDB.GetPage("collect-keyword");
            // The next search is set three hours on. It must fall between now plus 2.9 hours and
            // now plus 3 hours, a six-minute window for the time the test took.
            Assert.InRange(read.NextSearchOn, DateTime.Now.AddHours(2.9), DateTime.Now.AddHours(3));
        }

        [Fact]
        public void ChannelsByIdAndByUserAreCollectedThroughAllTheirPages()
        {
            Page page = SavedPage("collect-channel", channels: new List<string>
                { "https://www.youtube.com/channel/UCbakerybulk000000000002/videos", "https://www.youtube.com/user/cookingchef" },
                policy: Page.PageLinkType.RemoveLinksBeforPost, autoAdd: true);
            FBJeetLib.SearchForChannelUpdates(page);
            // The wait ends at 64 posting videos for this page, counted across both channels and
            // all their result pages. They count as posting videos because autoAdd is true.
            TestDatabase.WaitFor(() => VideoDB.GetPostingVideoCount("collect-channel") == 64);

            Video soup = VideoDB.GetVideoFromURL("soupTomat04", "collect-channel");
            // With the RemoveLinksBeforPost policy the stored description has its link taken out.
            Assert.Equal("Warm tomato soup, see for the list.", soup.Description);
            Assert.True(soup.IsPostingVideo);
            Assert.NotNull(VideoDB.GetVideoFromURL("bulkRec0001", "collect-channel"));
            Assert.NotNull(VideoDB.GetVideoFromURL("bulkRec0060", "collect-channel"));
        }

        [Fact]
        public void PlaylistIsCollected()
        {
            Page page = SavedPage("collect-playlist", playlists: new List<string> { "https://www.youtube.com/playlist?list=PLpastafavourites01" });
            FBJeetLib.SearchForPlaylistUpdates(page);
            TestDatabase.WaitFor(() => VideoDB.GetUnpostedVideoCount("collect-playlist") == 3);
        }

        [Fact]
        public void TopVideosAreCollectedForTheTopResultsList()
        {
            Page page = SavedPage("collect-top", keywords: new List<string> { "funny cats" });
            FBJeetLib.SearchForTopVids(page);
            TestDatabase.WaitFor(() => VideoDB.GetUnpostedVideoCount("collect-top", false) == 2);
            // The top videos are counted only when the flag is false, so they stay apart from the
            // page's ordinary search results.
            Assert.Equal(0, VideoDB.GetUnpostedVideoCount("collect-top", true));
            Assert.Equal(new[] { "catsJumps06", "catsPiano05" },
                VideoDB.GetUnpostedVideos("collect-top", 1, 20, false, false).Select(v => v.Url).OrderBy(u => u));
        }

        [Fact]
        public void VideoTagsAreFetched()
        {
            Assert.Equal(new[] { "cats", "funny cats", "piano" }, ParserTube.GetVideoKeywords("catsPiano05"));
            // An unknown video gives an empty list, not null or an error.
            Assert.Empty(ParserTube.GetVideoKeywords("unknownvid1"));
        }

        [Fact]
        public void TopVideosForAKeywordSpanSeveralPages()
        {
            // Asking for 55 makes the parser follow more than one result page. The Distinct count
            // shows that no video is taken twice. With date order bulkRec0060 comes first, and
            // every video kept has more than 1000 views.
            var found = new ParserTube().GetTopVideosForKeyword("bread recipe", "date", 55);
            Assert.Equal(55, found.Select(v => v.VideoID).Distinct().Count());
            Assert.Equal("bulkRec0060", found[0].VideoID);
            Assert.All(found, v => Assert.True(v.ViewCount > 1000));
        }

        [Fact]
        public void ChannelViewCountIsRead()
        {
            Assert.Equal(78300, new ParserTube().GetChannel("UCbakerybulk000000000002"));
            // An unknown channel gives 0 rather than failing.
            Assert.Equal(0, new ParserTube().GetChannel("UCunknown000000000000000"));
        }

        [Fact]
        public void DownloadAddressIsThePreferredOrFirstOfferedFormatOrTheReason()
        {
            string error;
            // With 0 no format is preferred, so the first offered one, itag 22, is returned and
            // the error is empty.
            Assert.Equal("http://www.youtube.com/videoplayback?id=pastaCarb01&itag=22", new Youtuber(0).getDownloadURL("pastaCarb01", out error));
            Assert.Equal("", error);
            // The preferred format is taken wherever it stands in the map, the last one included.
            Assert.Equal("http://www.youtube.com/videoplayback?id=pastaCarb01&itag=18", new Youtuber(18).getDownloadURL("pastaCarb01", out error));
            Assert.Equal("http://www.youtube.com/videoplayback?id=pastaCarb01&itag=17", new Youtuber(17).getDownloadURL("pastaCarb01", out error));
            // The stand-in's refusal carries its reason as the reply's last pair.
            Assert.Equal("", new Youtuber(0).getDownloadURL("unknownvid1", out error));
            Assert.Equal("This video does not exist.", error);
        }
    }
}

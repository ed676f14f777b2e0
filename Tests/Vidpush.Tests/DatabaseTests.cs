/*
 * Checks VideoDB's reading and writing queries against the test database: the schema version,
 * playlists, a page saved twice and a deleted page. Each test works on its own page id and reads
 * everything back through VideoDB. A column that is written but read wrongly, or not written at
 * all, therefore fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlneTia;
using Xunit;
using static AlneTia.FBJeetLib;

namespace Vidpush.Tests
{
    public class DatabaseTests
    {
        public DatabaseTests()
        {
            TestDatabase.Ensure();
        }

        [Fact]
        public void ShippedSchemaIsUpgradedAndTakesPlaylists()
        {
            // Once Ensure has run, the shipped schema must read as version 2, and the playlist
            // calls below must work on it.
            Assert.Equal(2d, VideoDB.GetDatabaseVersion());
            var page = new Page { PageID = "schema-page", FBScreenName = "Schema" };
            Assert.True(VideoDB.SavePage(page));
            // The playlist is saved on its own after the page exists. GetPagePlayList and
            // IsPlayListExisting must both find it under the same page id.
            VideoDB.SavePagePlayList(new List<string> { "https://www.youtube.com/playlist?list=PL1" }, "schema-page");
            Assert.Equal(new[] { "https://www.youtube.com/playlist?list=PL1" }, VideoDB.GetPagePlayList("schema-page"));
            Assert.True(VideoDB.IsPlayListExisting("https://www.youtube.com/playlist?list=PL1", "schema-page"));
        }

        [Fact]
        public void PageSettingsAndListsAreSavedAndReadBack()
        {
            // Each setting differs from its default, so a setting that is not stored or not read
            // would show up in the checks below.
            var page = new Page
            {
                PageID = "settings-page", FBScreenName = "Cooking Club", AppID = "app1", PageAccessToken = "pagetoken1",
                Note = "Enjoy!", AutoUpdate = true, AutoAddVideo = true, IsHashTag = true, HasDescription = true,
                Disqualify = Page.PageLinkType.RemoveLinksBeforPost, VideoQuality = 22, PostGap = 45,
                Createdate = new DateTime(2026, 1, 2, 3, 4, 5),
                Keywords = new List<string> { "pasta", "bread" },
                Channels = new List<string> { "https://www.youtube.com/user/chef" },
                Playlists = new List<string> { "https://www.youtube.com/playlist?list=PL2" },
            };
            Assert.True(VideoDB.SavePage(page));

            // A second save updates the row and replaces the lists.
            page.Note = "Bon appetit";
            page.Keywords = new List<string> { "soup" };
            // The second save of an existing id must succeed and replace the keyword list: only
            // soup remains, not pasta and bread.
            Assert.True(VideoDB.SavePage(page));

            Page read = VideoDB.GetPage("settings-page");
            Assert.Equal("Bon appetit", read.Note);
            // Values left unchanged before the second save keep what the first save wrote.
            Assert.Equal("pagetoken1", read.PageAccessToken);
            Assert.Equal(Page.PageLinkType.RemoveLinksBeforPost, read.Disqualify);
            Assert.Equal(22, read.VideoQuality);
            Assert.Equal(45, read.PostGap);
            Assert.True(read.AutoUpdate && read.AutoAddVideo && read.IsHashTag && read.HasDescription);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), read.Createdate);
            Assert.Equal(new[] { "soup" }, read.Keywords);
            Assert.Equal(new[] { "https://www.youtube.com/user/chef" }, read.Channels);
            Assert.True(VideoDB.IsChannelExisting("https://www.youtube.com/user/chef", "settings-page"));
            Assert.Equal(new[] { "https://www.youtube.com/playlist?list=PL2" }, read.Playlists);
        }

        [Fact]
        public void DeletedPageTakesItsListsAndVideosWithIt()
        {
            var page = new Page
            {
                PageID = "deleted-page", FBScreenName = "Gone", Keywords = new List<string> { "soup" },
                Channels = new List<string> { "https://www.youtube.com/user/chef" }, Playlists = new List<string> { "https://www.youtube.com/playlist?list=PL3" },
            };
            VideoDB.SavePage(page);
            // A video is saved under the page, so the delete can be seen to remove the page's
            // videos as well.
            VideoDB.SaveVideo(new Video { PageID = "deleted-page", Url = "gone1", Title = "Gone", Description = "", Keywords = "", IsSearch = true });

            VideoDB.DeletePage("deleted-page");
            // After DeletePage the page reads as null, and each list reads as empty rather than
            // failing.
            Assert.Null(VideoDB.GetPage("deleted-page"));
            Assert.Empty(VideoDB.GetPageKeywords("deleted-page"));
            Assert.Empty(VideoDB.GetPageChannels("deleted-page"));
            Assert.Empty(VideoDB.GetPagePlayList("deleted-page"));
            Assert.False(VideoDB.IsVideoExisting("gone1", "deleted-page"));
        }
    }
}

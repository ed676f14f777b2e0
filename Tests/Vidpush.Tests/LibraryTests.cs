/*
 * Calls ParserTube and the static helpers of WorkerSearcher, WorkerPoster and FBJeetLib directly
 * and checks their results. The ParserTube methods that report through events are set up by the
 * Parser helper. It passes named Parameters and records Result each time Finished or Updated is
 * raised. The tests compare those recorded lists with Assert.Equal, so the order and number of
 * reports are checked as well as their values. The other calls are checked through their return
 * values and out parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlneTia;
using Google.GData.Client;
using RenbeNo;
using Xunit;
using ZalvaRia;
using YouTubeVideo = Google.YouTube.Video;

namespace Vidpush.Tests
{
    /// <summary>
    /// The library calls that the program offers its callers against the stand-in.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>A ParserTube with the caller's parameters, recording what it reports.</summary>
        static ParserTube Parser(Dictionary<string, object> parameters, List<object> finished, List<object> updated = null)
        {
            // Each handler reads parser.Result when its event is raised, so an entry holds the
            // result at that moment. When updated is null, Updated reports are dropped.
            var parser = new ParserTube { Parameters = parameters };
            parser.Finished += () => finished.Add(parser.Result);
            parser.Updated += () => updated?.Add(parser.Result);
            return parser;
        }

        [Fact]
        public void GDataKeywordSearchesPageThroughAllResults()
        {
            var finished = new List<object>();
            Parser(new Dictionary<string, object> { { "keyword", "bread recipe" } }, finished).GetVideosForKeyword();
            // Exactly one finished feed is reported, and its 60 entries show that every result
            // page was followed.
            Assert.Equal(60, ((Feed<YouTubeVideo>)finished.Single()).Entries.Count());

            var newest = new ParserTube().GetVideosForKeywordNoThread("pasta");
            // The call without a thread returns the feed directly. The newest pasta video comes
            // first, and its watch page carries the feature=youtube_gdata parameter.
            Assert.Equal("https://www.youtube.com/watch?v=pastaQuik03&feature=youtube_gdata", newest.Entries.First().WatchPage.AbsoluteUri);
            Assert.Equal(3, newest.Entries.Count());
        }

        [Fact]
        public void VideoDetailsFeedHoldsTheOneVideo()
        {
            var finished = new List<object>();
            Parser(new Dictionary<string, object> { { "videoid", "catsSleep07" } }, finished).GetVideoDetails();
            Assert.Contains("v=catsSleep07", ((Feed<YouTubeVideo>)finished.Single()).Entries.Single().WatchPage.AbsoluteUri);
        }

        [Fact]
        public void WatchPageKeywordsAreRead()
        {
            Assert.Equal(new[] { "cats", "funny cats", "piano" }, WorkerSearcher.GetVideoKeywords("catsPiano05"));
            Assert.Equal(new[] { "garden", "seeds" }, WorkerPoster.GetVideoKeywords("gardenSeed2"));
            Assert.Empty(WorkerSearcher.GetVideoKeywords("unknownvid1"));
            Assert.Empty(WorkerPoster.GetVideoKeywords("unknownvid1"));
        }

        [Fact]
        public void UserInfoHasStatisticsAndTheFirstPageOfUploads()
        {
            ParserTube.UserChannelInfo info = new ParserTube().GetUserInfo("bakerybulk");
            Assert.Equal(800, info.SubscriberCount);
            Assert.Equal(78300, info.TotalVidViews);
            Assert.Equal(95000, info.ViewCount);
            // The statistics come with only the first page of uploads: 50 entries, not every
            // upload.
            Assert.Equal(50, info.Videos.Entries.Count());
        }

        [Theory]
        [InlineData("https://www.youtube.com/channel/UCbakerybulk000000000002/videos", "UCbakerybulk000000000002")]
        [InlineData("https://www.youtube.com/user/cookingchef/videos", "cookingchef")]
        [InlineData("https://www.youtube.com/watch?v=pastaCarb01", "")]
        [InlineData("https://www.youtube.com/channel/about", "")]
        public void ChannelStringIsTakenFromTheAddress(string address, string expected)
        {
            // Only a /channel/ id or a /user/ name yields a string. A watch link and
            // /channel/about give an empty string, not null.
            Assert.Equal(expected, new ParserTube().GetChannelString(address));
        }

        [Fact]
        public void RankIsThePositionInTheFeedOrZero()
        {
            var finished = new List<object>();
            // The rank is the video's 1-based place within maxLimit results: pastaPest02 ranks 1.
            // bulkRec0001 is not within the 55 results, so it gives 0. Both runs finish into the
            // same list, in call order.
            Parser(new Dictionary<string, object> { { "keyword", "pasta & pesto" }, { "videoid", "pastaPest02" }, { "maxLimit", 10 } }, finished).GetVideoRank();
            Parser(new Dictionary<string, object> { { "keyword", "bread recipe" }, { "videoid", "bulkRec0001" }, { "maxLimit", 55 } }, finished).GetVideoRank();
            Assert.Equal(new object[] { 1, 0 }, finished);
        }

        [Fact]
        public void RankIsCountedAcrossResultPages()
        {
            var finished = new List<object>();
            // GetVideoRankParse goes on counting across result pages, so bulkRec0035 ranks 26. A
            // video absent from the results gives 0.
            Parser(new Dictionary<string, object> { { "keyword", "bread recipe" }, { "videoid", "bulkRec0035" } }, finished).GetVideoRankParse();
            Parser(new Dictionary<string, object> { { "keyword", "pasta" }, { "videoid", "catsPiano05" } }, finished).GetVideoRankParse();
            Assert.Equal(new object[] { 26, 0 }, finished);
        }

        [Fact]
        public void SimilarKeywordsComeWithTheirVolumes()
        {
            var finished = new List<object>();
            Parser(new Dictionary<string, object> { { "keyword", "cats" } }, finished).GetSimilarKeywords();
            var keywords = (List<ParserTube.KeywordSimilar>)finished.Single();
            Assert.Equal(new[] { "cats", "funny cats", "piano", "compilation", "music", "relax" }, keywords.Select(k => k.Keyword));
            // For "cats" the broad volume of 1094000 halves to 547000 for phrase and halves again
            // to 273500 for exact.
            Assert.Equal(1094000, keywords[0].Volume_Broad);
            Assert.Equal(547000, keywords[0].Volume_Phrase);
            Assert.Equal(273500, keywords[0].Volume_Exact);
        }

        [Fact]
        public void VideoOnGooglesFirstPageIsReportedPerKeyword()
        {
            var words = new List<ParserTube.Keyword> { new ParserTube.Keyword { Title = "funny cats" }, new ParserTube.Keyword { Title = "quantum physics" } };
            var finished = new List<object>();
            Parser(new Dictionary<string, object> { { "keywords", words } }, finished).CheckVidOnPage1();
            // The threaded check finishes once per keyword, with the keyword's index and Yes or No
            // joined by a dash.
            Assert.Equal(new object[] { "0-Yes", "1-No" }, finished);

            finished.Clear();
            var updated = new List<object>();
            // The form without a thread raises Updated with each index in turn and finishes once
            // with the whole list of answers.
            Parser(new Dictionary<string, object> { { "keywords", words } }, finished, updated).CheckVidOnPage1NoThread();
            Assert.Equal(new object[] { 0, 1 }, updated);
            Assert.Equal(new[] { true, false }, (List<bool>)finished.Single());
        }

        [Fact]
        public void BacklinksAreCountedAndDecoded()
        {
            int total;
            var links = new ParserTube().GetBacklinks("http://www.youtube.com/watch?v=pastaCarb01", out total);
            Assert.Equal(1234, total);
            // The link addresses come back decoded, query string included, in the order they were
            // found.
            Assert.Equal(new[] { "http://food.example.com/carbonara?from=yt&list=1", "http://blog.example.org/rome/pasta" }, links.Select(l => l.URL));
            Assert.Equal("The best carbonara videos", links[0].Title);

            Assert.Empty(new ParserTube().GetBacklinks("http://www.youtube.com/watch?v=gardenRain5", out total));
            // A video with no backlinks gives an empty list and a count of 0.
            Assert.Equal(0, total);
            // The tab gives a count while the list holds no links.
            Assert.Empty(new ParserTube().GetBacklinks("http://www.youtube.com/watch?v=catsSleep07", out total));
            Assert.Equal(5, total);
        }

        [Fact]
        public void VideoIdIsTakenFromAWatchAddress()
        {
            // The v parameter is found even when other parameters come before it. An address
            // without one gives an empty string.
            Assert.Equal("pastaCarb01", ParserTube.GetVideoIDFromUrl("http://www.youtube.com/watch?feature=related&v=pastaCarb01"));
            Assert.Equal("", ParserTube.GetVideoIDFromUrl("http://www.youtube.com/results?search_query=pasta"));
        }

        [Fact]
        public void TypedRowsBecomeDisplayRows()
        {
            var row = new ParserTube.VideoInfoInt { Rank = 3, Title = "T", Category = "Music", Description = "D", Keywords = "k", Uploader = "U", URL = "u", Published = DateTime.Now.AddHours(-3).AddMinutes(-5) };
            var rows = ParserTube.ConvertToVidInfo(new List<ParserTube.VideoInfoInt> { row, new ParserTube.VideoInfoInt { Title = "T", Category = "", Description = "", Keywords = "", Uploader = "", Rating = 3.456 } });
            // Rank 3 shows as "3", and a time 3 hours 5 minutes back shows as "3 hours ago". A
            // rating left at 0 shows as "--", and 3.456 rounds to two places as "3.46".
            Assert.Equal("3", rows[0].Rank);
            Assert.Equal("3 hours ago", rows[0].Published);
            Assert.Equal("--", rows[0].Rating);
            Assert.Equal("3.46", rows[1].Rating);
        }

        [Fact]
        public void LinksAreShortenedTheSameWayEachTime()
        {
            string first = FBJeetLib.ShortenURL("http://www.youtube.com/watch?v=pastaCarb01");
            Assert.StartsWith("http://bit.ly/", first);
            // The same address shortens to the same link each time and a different address to a
            // different one. Text that is not a link comes back unchanged.
            Assert.Equal(first, FBJeetLib.ShortenURL("http://www.youtube.com/watch?v=pastaCarb01"));
            Assert.NotEqual(first, FBJeetLib.ShortenURL("http://www.youtube.com/watch?v=catsPiano05"));
            Assert.Equal("not a link", FBJeetLib.ShortenURL("not a link"));
        }
    }
}

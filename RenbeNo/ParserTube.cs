/*
 * Gathers YouTube research data: keyword search results with their statistics, per-video tags,
 * channel view counts, a video's rank for a keyword, similar-keyword volumes, whether a keyword's
 * web search page shows a video, and backlinks to a video URL. It reaches the YouTube Data API v3
 * through RestSharp and JSON.NET, the older GData feed client, and raw pages fetched with
 * HttpWebRequest or HtmlAgilityPack. Methods without arguments read their input from Parameters,
 * store their output in Result and then raise Finished, with Updated used for progress; the other
 * methods take arguments and return values. Search results pass from GetTopVideosForKeyword into
 * GetVideosStats, which fills in the same VideoInfo objects.
 */
using Functions;
using Google.GData.Client;
using Google.GData.YouTube;
using Google.YouTube;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using JsonSerializer = System.Web.Script.Serialization.JavaScriptSerializer;
using Method = RestSharp.Method;

namespace RenbeNo
{
    /// <summary>
    /// An instance carries state across calls: Parameters is the input and Result the output for
    /// the event-driven methods. A caller sets Parameters, attaches handlers, calls one method and
    /// reads Result when Finished fires.
    /// </summary>
    public class ParserTube
    {
        public const string APPLICATION_NAME = "Videojeet";
        public const string DEV = "YOUR_YOUTUBE_DEVELOPER_KEY";
        public const string APIKEY_YOUTUBE = "YOUR_YOUTUBE_API_KEY";
        public const string YT_BASE_URL = "https://www.googleapis.com/youtube/v3/";
        /// <summary>
        /// Used both as the GData page size and as the largest maxResults sent to the v3 search
        /// endpoint. GetTopVideosForKeyword breaks larger requests into pages of this size.
        /// </summary>
        public const int PAGESIZE = 50;

        /// <summary>
        /// One row of GetSimilarKeywords output. The three volumes stay 0 when the service returns
        /// no count entry for the keyword.
        /// </summary>
        public class KeywordSimilar
        {
            public String Keyword;
            public int Volume_Broad;
            public int Volume_Exact;
            public int Volume_Phrase;
            public string VideoOnPage1;
        }

        /// <summary>
        /// Filled by GetUserInfo from the GData user entry's statistics element, plus the first
        /// page of that user's uploads.
        /// </summary>
        public class UserChannelInfo
        {
            public Int32 SubscriberCount;
            public Int64 ViewCount;
            public Int64 TotalVidViews;
            public Google.GData.Client.Feed<Google.YouTube.Video> Videos;
        }

        public class UserChannelDATA
        {
            public List<ParserTube.VideoInfo> Videos;
            public String ptoken;
        }

        /// <summary>
        /// Flat, display-ready record; counts are numeric but Rank, Rating and Published are
        /// strings. GetTopVideosForKeyword sets the id, title, thumbnail and URL, and
        /// GetVideosStats fills in the statistics and channel fields.
        /// </summary>
        public class VideoInfo
        {
            public string Rank;
            public string Title;
            public string URL;
            public long ViewCount;
            public long CommentCount;
            public long FavoriteCount;
            public string Rating;
            public String Published;
            public string Keywords;
            public string Category;
            public string Description;
            public string Uploader;
            public string VideoID;
            public long NumLikes;
            public long NumDislikes;

            public string ChannelID;
            public string ChannelTitle;
            public string Thumbnail;
        }

        /// <summary>
        /// Typed counterpart of VideoInfo. ConvertToVidInfo turns a list of these into display
        /// strings.
        /// </summary>
        public class VideoInfoInt
        {
            public int Rank { get; set; }
            public string Title { get; set; }
            public string URL { get; set; }
            public long ViewCount { get; set; }
            public long CommentCount { get; set; }
            public long FavoriteCount { get; set; }
            public double Rating { get; set; }
            public DateTime Published { get; set; }
            public string Keywords { get; set; }
            public string Category { get; set; }
            public string Description { get; set; }
            public string Uploader { get; set; }
        }

        /// <summary>
        /// String-typed keyword row. CheckVidOnPage1 and CheckVidOnPage1NoThread read only Title
        /// from it.
        /// </summary>
        public class Keyword
        {
            public String Title { get; set; }
            public String Parent { get; set; }
            public String WordCount { get; set; }
            public String CharCount { get; set; }
            public String Broad { get; set; }
            public String Exact { get; set; }
            public String Phrase { get; set; }
            public string VidOnPage1 { get; set; }
        }

        /// <summary>
        /// Typed counterpart of Keyword; VidOnPage1 is nullable so a keyword that has not been
        /// checked can hold null rather than false.
        /// </summary>
        public class KeywordInt
        {
            public String Title { get; set; }
            public String Parent { get; set; }
            public int WordCount { get; set; }
            public int CharCount { get; set; }
            public int Broad { get; set; }
            public int Exact { get; set; }
            public int Phrase { get; set; }
            public bool? VidOnPage1 { get; set; }
        }

        public class Backlinks
        {
            public string Title;
            public string URL;
        }

        public class SortInfo
        {
            public string Property;
            public bool Ascending;
        }

        public delegate void FinishedDelegate();
        /// <summary>
        /// Raised directly with no null check, so a handler must be attached before calling any
        /// method that raises it, or a NullReferenceException is thrown.
        /// </summary>
        public event FinishedDelegate Finished;
        /// <summary>
        /// Raised only by CheckVidOnPage1NoThread, once per keyword, while Result holds the index
        /// just processed; it also needs a handler attached.
        /// </summary>
        public event FinishedDelegate Updated;
        public Dictionary<string, object> Parameters { get; set; }
        /// <summary>
        /// Its type depends on the last method called: a GData feed, an int rank, a keyword list, a
        /// "index-Yes/No" string, an int progress index or a List of bool.
        /// </summary>
        public Object Result;

        /// <summary>
        /// Maps the v3 snippet categoryId to a display name for GetVideosStats. An id missing from
        /// this table makes the indexer throw KeyNotFoundException there.
        /// </summary>
        public readonly Dictionary<int, string> YT_CATEGORIES = new Dictionary<int, string>{
            {1 , "Film & Animation"},
            {2, "Autos & Vehicles"},
            {10, "Music"},
            {15, "Pets & Animals"},
            {17, "Sports"},
            {18, "Short Movies"},
            {19, "Travel & Events"},
            {20, "Gaming"},
            {21, "Videoblogging"},
            {22, "People & Blogs"},
            {23, "Comedy"},
            {24, "Entertainment"},
            {25, "News & Politics"},
            {26, "Howto & Style"},
            {27, "Education"},
            {28, "Science & Technology"},
            {29, "Nonprofits & Activism"},
            {30, "Movies"},
            {31, "Anime/Animation"},
            {32, "Action/Adventure"},
            {33, "Classics"},
            {34, "Comedy"},
            {35, "Documentary"},
            {36, "Drama"},
            {37, "Family"},
            {38, "Foreign"},
            {39, "Horror"},
            {40, "Sci-Fi/Fantasy"},
            {41, "Thriller"},
            {42, "Shorts"},
            {43, "Shows"},
            {44, "Trailers"},
        };

        /// <summary>
        /// Reads Parameters["keyword"], URL-encodes it and runs a GData video search. With
        /// AutoPaging on, the returned feed pages through results 50 at a time as it is enumerated,
        /// and the feed is stored in Result before Finished fires.
        /// </summary>
        public void GetVideosForKeyword()
        {
            String keyword = Parameters["keyword"].ToString();
            keyword = keyword.URLEncode();
            String feedUri = "http://gdata.youtube.com/feeds/api/videos?q=" + keyword;

            YouTubeRequestSettings settings = new YouTubeRequestSettings(
                APPLICATION_NAME, DEV);

            settings.PageSize = PAGESIZE;
            settings.AutoPaging = true;

            YouTubeRequest request = new YouTubeRequest(settings);
            Result = request.Get<Video>(new FeedQuery(feedUri));
            Finished();
        }

        /// <summary>
        /// Returns the snippet tags of one video from the v3 videos endpoint. Any failure in the
        /// request or parsing is swallowed, so the caller gets whatever tags were added before it,
        /// often an empty list.
        /// </summary>
        public static List<String> GetVideoKeywords(String videoId)
        {
            List<String> vidkeys = new List<string>();

            try
            {
                var playClient = new RestClient(YT_BASE_URL + "videos");
                var playRequest = new RestRequest();
                playRequest.AddParameter("id", videoId);
                playRequest.AddParameter("key", ParserTube.APIKEY_YOUTUBE);
                playRequest.AddParameter("part", "snippet");
                playRequest.Method = Method.GET;
                var playResponse = playClient.Execute(playRequest);

                // Throws on empty or non-JSON content; the catch below turns that into the list
                // built so far.
                JObject playObj = JObject.Parse(playResponse.Content);

                if (playObj != null && playObj["items"] != null && playObj["items"].Count() > 0)
                {
                    foreach (var item in playObj["items"])
                    {
                        // Videos with no tags have no tags property, so the null check skips them
                        // rather than failing.
                        if (item["snippet"]["tags"] != null && item["snippet"]["tags"].Count() > 0)
                        {
                            int i = 0;
                            while (i < item["snippet"]["tags"].Count())
                            {
                                var tag = item["snippet"]["tags"][i];
                                vidkeys.Add(tag.ToString());
                                i++;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

            return vidkeys;
        }

        /// <summary>
        /// Pulls a channel identifier out of a channel URL or path. For "/channel/UCabc/videos" it
        /// returns the first segment starting with "UC", here "UCabc". For "/user/foo/videos" it
        /// drops the tab names and returns the last segment left, here "foo".
        /// </summary>
        public string GetChannelString(string channelpath)
        {
            // A watch URL such as "watch?v=abc" is not a channel link, so it yields an empty
            // string.
            if (channelpath.Contains("?v"))
            {
                return string.Empty;
            }

            if (channelpath.Contains("/channel/"))
            {
                // Split on '/' keeps empty segments, but they never start with "UC", so they are
                // dropped by the filter.
                var chanSplit = new List<string>(channelpath.Split('/')).Where(x => x.StartsWith("UC"));
                if (chanSplit.Count() > 0)
                {
                    return chanSplit.FirstOrDefault();
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                var otherTags = new List<string>() { "about", "discussion", "channels", "playlists", "videos" };

                var smallSplit = channelpath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // Removes every segment equal to a known tab name. Except also removes duplicate
                // segments, and the later LastOrDefault is not affected by that.
                smallSplit = smallSplit.Except(smallSplit.Intersect(otherTags)).ToList();

                if (smallSplit.Count > 0)
                {
                    return smallSplit.LastOrDefault();
                }
                // Reached when every segment was a tab name or the path was empty or only slashes,
                // e.g. "/videos"; the input is then returned unchanged.
                return channelpath;
            }
        }

        /// <summary>
        /// Same GData search as GetVideosForKeyword but newest first, returned directly; any
        /// exception while building or sending the request gives null.
        /// </summary>
        public Google.GData.Client.Feed<Video> GetVideosForKeywordNoThread(string keyword)
        {
            try
            {
                keyword = keyword.URLEncode();
                String feedUri = "http://gdata.youtube.com/feeds/api/videos?orderby=published&q=" + keyword;

                YouTubeRequestSettings settings = new YouTubeRequestSettings(
                    APPLICATION_NAME, DEV);

                settings.PageSize = PAGESIZE;
                settings.AutoPaging = true;

                YouTubeRequest request = new YouTubeRequest(settings);
                return request.Get<Video>(new FeedQuery(feedUri));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the viewCount statistic of the channel. It gives 0 when the request or parsing
        /// fails or no item comes back.
        /// </summary>
        public long GetChannel(String channelID)
        {
            long viewCount = 0;

            List<UserChannelInfo> infos = new List<UserChannelInfo>();
            var client = new RestClient(YT_BASE_URL + "channels");
            var request = new RestRequest();
            request.AddParameter("id", channelID);
            request.AddParameter("key", ParserTube.APIKEY_YOUTUBE);
            request.AddParameter("part", "snippet,statistics");
            request.AddParameter("maxResults", PAGESIZE);

            request.Method = Method.GET;

            try
            {
                var response = client.Execute(request);
                JObject chanobj = JObject.Parse(response.Content);
                if (chanobj != null && chanobj["items"] != null && chanobj["items"].Count() > 0)
                {
                    foreach (var item in chanobj["items"])
                    {
                        // TryParse writes 0 into viewCount when the text is not a number, so an
                        // unparsable statistic reads as 0. A missing statistics node throws and
                        // the catch returns 0.
                        long.TryParse(item["statistics"]["viewCount"].ToString(), out viewCount);
                    }
                }
            }
            catch
            {
                return 0;
            }

            return viewCount;
        }

        /// <summary>
        /// Searches v3 for videos matching keyword and returns up to qty of them with stats. It
        /// fetches one page of at most 50, enriches it and recurses with the next page token. For
        /// qty 120 the requests ask for 50, 50, then 20, giving 120 if enough results exist.
        /// </summary>
        public List<VideoInfo> GetTopVideosForKeyword(String keyword, string vidorder = "relevance", int qty = 200, String nextPageToken = "")
        {
            List<VideoInfo> infos = new List<VideoInfo>();

            try
            {
                var client = new RestClient(YT_BASE_URL + "search");
                var request = new RestRequest();
                request.AddParameter("key", ParserTube.APIKEY_YOUTUBE);
                request.AddParameter("part", "snippet");
                // The API caps maxResults per page at 50, so larger qty values are spread over
                // several recursive calls.
                if (qty > PAGESIZE)
                {
                    request.AddParameter("maxResults", PAGESIZE);
                }
                else
                {
                    request.AddParameter("maxResults", qty);
                }

                request.AddParameter("type", "video");
                request.AddParameter("q", keyword);
                request.AddParameter("order", vidorder);
                request.AddParameter("videoSyndicated", "true");

                // An empty token means the first page; later calls pass the token from the
                // previous response.
                if (!string.IsNullOrEmpty(nextPageToken))
                {
                    request.AddParameter("pageToken", nextPageToken);
                }

                IRestResponse response = client.Execute(request);

                if (!string.IsNullOrEmpty(response.Content))
                {
                    JObject jobj = JObject.Parse(response.Content);

                    if (jobj != null)
                    {
                        if (jobj["items"] != null)
                        {
                            foreach (var item in jobj["items"])
                            {
                                VideoInfo vinfo = new VideoInfo();
                                vinfo.VideoID = item["id"]["videoId"].ToString();
                                vinfo.Published = item["snippet"]["publishedAt"].ToString();
                                vinfo.Title = item["snippet"]["title"].ToString();
                                vinfo.Thumbnail = item["snippet"]["thumbnails"]["default"]["url"].ToString();
                                // Built from the id alone, so the URL is set even before the
                                // empty-id check below.
                                vinfo.URL = "http://www.youtube.com/watch?v=" + vinfo.VideoID;

                                if (!string.IsNullOrEmpty(vinfo.VideoID))
                                {
                                    infos.Add(vinfo);
                                }
                            }

                            // GetVideosStats changes these same objects in place. If it throws,
                            // the catch still returns this page's videos, only partly filled.
                            infos = GetVideosStats(infos);
                        }


                        // Recursion stops when qty fits in one page or the response has no
                        // nextPageToken. A failure on a later page keeps the pages already
                        // gathered.
                        if (qty > PAGESIZE)
                        {
                            if (jobj["nextPageToken"] != null)
                            {
                                // Example: qty 200 becomes 150, then 100, then 50; at 50 the qty >
                                // PAGESIZE test fails and paging ends.
                                qty = qty - PAGESIZE;
                                infos.AddRange(GetTopVideosForKeyword(keyword, vidorder, qty, jobj["nextPageToken"].ToString()));
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

            return infos;
        }

        /// <summary>
        /// Fills statistics, description, category and channel fields for the given videos with one
        /// v3 videos call, and returns the same list. An empty list returns at once with no
        /// request. Unlike the search method, exceptions here are not caught.
        /// </summary>
        public List<VideoInfo> GetVideosStats(List<VideoInfo> videos)
        {
            if (videos.Count > 0)
            {
                // All ids are joined with commas into a single id parameter; callers pass at most
                // one search page, so the list stays within the 50-id limit.
                string vids = String.Join(",", videos.Select(x => x.VideoID.ToString()));

                var playClient = new RestClient(YT_BASE_URL + "videos");
                var playRequest = new RestRequest();
                playRequest.AddParameter("key", ParserTube.APIKEY_YOUTUBE);
                playRequest.AddParameter("part", "snippet,statistics,contentDetails");
                playRequest.AddParameter("maxResults", videos.Count);
                playRequest.AddParameter("id", vids);
                playRequest.Method = Method.GET;
                var playResponse = playClient.Execute(playRequest);

                JObject playObj = JObject.Parse(playResponse.Content);

                if (playObj["items"] != null)
                {
                    foreach (var item in playObj["items"])
                    {
                        string vid = (string)item["id"];
                        // Results are matched back by id rather than by position, since the
                        // response order need not follow the request order.
                        int index = videos.FindIndex(x => x.VideoID == vid);

                        videos[index].Description = item["snippet"]["description"].ToString();
                        videos[index].ViewCount = (long)item["statistics"]["viewCount"];

                        // Counts such as likeCount may be absent from statistics, and an absent
                        // count is stored as 0. viewCount above has no such check and is cast
                        // directly.
                        if (item["statistics"]["likeCount"] == null)
                        {
                            videos[index].NumLikes = 0;
                        }
                        else
                        {
                            videos[index].NumLikes = (long)item["statistics"]["likeCount"];
                        }

                        if (item["statistics"]["dislikeCount"] == null)
                        {
                            videos[index].NumDislikes = 0;
                        }
                        else
                        {
                            videos[index].NumDislikes = (long)item["statistics"]["dislikeCount"];
                        }

                        if (item["statistics"]["favoriteCount"] == null)
                        {
                            videos[index].FavoriteCount = 0;
                        }
                        else
                        {
                            videos[index].FavoriteCount = (long)item["statistics"]["favoriteCount"];
                        }

                        if (item["statistics"]["commentCount"] == null)
                        {
                            videos[index].CommentCount = 0;
                        }
                        else
                        {
                            videos[index].CommentCount = (long)item["statistics"]["commentCount"];
                        }

                        // categoryId arrives as a string such as "10" and becomes the int key,
                        // giving "Music" from YT_CATEGORIES.
                        videos[index].Category = YT_CATEGORIES[Convert.ToInt32(item["snippet"]["categoryId"])];
                        videos[index].ChannelID = item["snippet"]["channelId"].ToString();
                        videos[index].ChannelTitle = item["snippet"]["channelTitle"].ToString();
                    }
                }
            }

            return videos;
        }

        /// <summary>
        /// Loads the GData Atom entry for the user, reads the subscriberCount, totalUploadViews and
        /// viewCount attributes of its statistics element, then attaches the uploads feed. A
        /// missing element or attribute throws to the caller.
        /// </summary>
        public UserChannelInfo GetUserInfo(string username)
        {
            String link = "http://gdata.youtube.com/feeds/api/users/" + username;

            XNamespace ns = "http://gdata.youtube.com/schemas/2007";
            XNamespace atomns = "http://www.w3.org/2005/Atom";

            XDocument xdoc = XDocument.Load(link);
            // Both namespaces are needed because the entry is in the Atom namespace while
            // statistics is in the YouTube schema namespace.
            XElement xel = xdoc.Element(atomns + "entry").Element(ns + "statistics");

            UserChannelInfo info = new UserChannelInfo();
            info.SubscriberCount = Convert.ToInt32(xel.Attribute("subscriberCount").Value);
            info.TotalVidViews = Convert.ToInt64(xel.Attribute("totalUploadViews").Value);
            info.ViewCount = Convert.ToInt64(xel.Attribute("viewCount").Value);
            info.Videos = GetUploaderVideos(username);

            return info;
        }

        /// <summary>
        /// Returns the user's uploads newest first. With AutoPaging off, the feed holds only the
        /// first page of up to 50 entries.
        /// </summary>
        public Google.GData.Client.Feed<Video> GetUploaderVideos(string uploadername)
        {
            String feedUri = "http://gdata.youtube.com/feeds/api/users/" + uploadername + "/uploads?orderby=published";

            YouTubeRequestSettings settings = new YouTubeRequestSettings(
                APPLICATION_NAME, DEV);

            settings.PageSize = PAGESIZE;
            settings.AutoPaging = false;

            YouTubeRequest request = new YouTubeRequest(settings);
            return request.Get<Video>(new FeedQuery(feedUri));
        }

        /// <summary>
        /// Fetches the GData feed for Parameters["videoid"] into Result, then raises Finished; no
        /// paging is needed for a single video.
        /// </summary>
        public void GetVideoDetails()
        {
            String videoid = Parameters["videoid"].ToString();
            String feedUri = "http://gdata.youtube.com/feeds/api/videos/" + videoid;

            YouTubeRequestSettings settings = new YouTubeRequestSettings(
                APPLICATION_NAME, DEV);

            settings.PageSize = 10;
            settings.AutoPaging = false;

            YouTubeRequest request = new YouTubeRequest(settings);
            Result = request.Get<Video>(new FeedQuery(feedUri));
            Finished();
        }

        /// <summary>
        /// Finds a video's position by scraping the first five HTML search result pages for
        /// Parameters["keyword"]. Each result block counts as one position across all pages, and
        /// Result holds that position, or stays 0 if the id never appears in a block.
        /// </summary>
        public void GetVideoRankParse()
        {
            String keyword = Parameters["keyword"].ToString();
            String videoid = Parameters["videoid"].ToString();
            // The counter is not reset per page, so a match at the third block of page 2 gives 3
            // plus the number of blocks found on page 1.
            int counter = 0;
            Result = 0;

            keyword = keyword.URLEncode();

            for (int i = 1; i <= 5; i++)
            {
                String url = "http://www.youtube.com/results?search_query=" + keyword + "&page=" + i;
                HtmlWeb hwVideo = new HtmlWeb();
                HtmlDocument viddoc = hwVideo.Load(url);

                var nodeCollection = viddoc.DocumentNode.SelectNodes("//div[@class=\"result-item *sr \"]");

                if (nodeCollection != null)
                {
                    foreach (HtmlNode node in nodeCollection)
                    {
                        // Counted before the id test, so the first block holds position 1.
                        counter += 1;

                        // A plain substring test on the block's markup, so any block whose HTML
                        // contains the id string counts as a match.
                        if (node.InnerHtml.Contains(videoid))
                        {
                            Result = counter;
                            Finished();
                            return;
                        }
                    }
                }
            }

            // Reached when no page matched; Result keeps the 0 set at the start.
            Finished();
        }

        /// <summary>
        /// Finds a video's rank in GData search results for Parameters["keyword"], looking at no
        /// more than Parameters["maxLimit"] entries. Result gets the 1-based rank, or 0 when the
        /// video is not within the limit.
        /// </summary>
        public void GetVideoRank()
        {
            int maxLimit = Convert.ToInt32(Parameters["maxLimit"]);
            String keyword = Parameters["keyword"].ToString();
            String videoid = Parameters["videoid"].ToString();
            int rank = 0;

            keyword = keyword.URLEncode();
            String feedUri = "http://gdata.youtube.com/feeds/api/videos?q=" + keyword;

            YouTubeRequestSettings settings = new YouTubeRequestSettings(
                APPLICATION_NAME, DEV);

            // The limit also serves as the page size, so AutoPaging fetches further pages only
            // when the limit is above the service's page maximum.
            settings.PageSize = maxLimit;
            settings.AutoPaging = true;

            YouTubeRequest request = new YouTubeRequest(settings);
            Google.GData.Client.Feed<Video> searchResultsFeed = request.Get<Video>(new FeedQuery(feedUri));

            // Trace with maxLimit 3: a match at the first entry gives 1; three non-matches raise
            // counter to 4, which passes the limit and gives 0.
            int counter = 1;
            foreach (Video entry in searchResultsFeed.Entries)
            {
                if (entry.WatchPage.AbsoluteUri.Contains(videoid))
                {
                    rank = counter;
                    break;
                }
                else
                {
                    counter += 1;
                }

                if (counter > maxLimit)
                {
                    rank = 0;
                    break;
                }
            }

            Result = rank;
            Finished();
        }

        /// <summary>
        /// Asks the keyword tool endpoint for keywords related to Parameters["keyword"] and pairs
        /// them with their broad, exact and phrase volumes. An empty response gives an empty list
        /// in Result.
        /// </summary>
        public void GetSimilarKeywords()
        {
            String keyword = Parameters["keyword"].ToString();
            SortableList<KeywordSimilar> info = new SortableList<KeywordSimilar>();
            String url = "https://ads.youtube.com/keyword_tool_ajax?action_get_kw_by_score=1&query=" + Functions.Extensions.URLEncode(keyword) + "&lang=en";
            string result = GetWebPageData(url);

            if (!String.IsNullOrEmpty(result))
            {
                JsonSerializer js = new JsonSerializer();
                // JavaScriptSerializer gives JSON objects back as Dictionary<string, object> and
                // JSON arrays as object[], which is what these casts expect; a different shape
                // throws here and is not caught.
                Dictionary<String, Object> fullResult = (Dictionary<String, Object>)js.DeserializeObject(result);
                Object[] found = (Object[])fullResult["keywords"];
                Object[] counts = (Object[])fullResult["count"];

                // keywords[i] pairs with count[i] by position. An entry that fails to convert, or
                // has no matching count, is skipped by the empty catch rather than stopping the
                // loop.
                for (int i = 0; i <= found.Count() - 1; i++)
                {
                    try
                    {
                        KeywordSimilar key = new KeywordSimilar();
                        key.Keyword = found[i].ToString();

                        Dictionary<String, Object> values = (Dictionary<String, Object>)counts[i];

                        if (values != null)
                        {
                            key.Volume_Broad = Convert.ToInt32(values["broad"]);
                            key.Volume_Exact = Convert.ToInt32(values["exact"]);
                            key.Volume_Phrase = Convert.ToInt32(values["phrase"]);
                        }

                        info.Add(key);
                    }
                    catch
                    {
                    }
                }
            }

            // Stored even when empty, so handlers always receive a list.
            Result = info;
            Finished();
        }

        /// <summary>
        /// For each keyword in Parameters["keywords"], fetches the web search page for its title
        /// and reports whether it shows a video box with a YouTube watch link. Finished fires once
        /// per keyword, with Result holding a string such as "0-Yes" or "3-No".
        /// </summary>
        public void CheckVidOnPage1()
        {
            var mywords = (List<Keyword>)Parameters["keywords"];

            for (int i = 0; i <= mywords.Count - 1; i++)
            {
                Keyword key = mywords[i];
                String google = "http://www.google.com/search?q=" + Functions.Extensions.URLEncode(key.Title);
                String googleans = DownloadWebPage(google);

                // Both markers must be present. A failed download returns "---", which contains
                // neither, so it reports "No".
                if (googleans.Contains("videobox") && googleans.Contains("youtube.com/watch"))
                {
                    Result = i + "-Yes";
                }
                else
                {
                    Result = i + "-No";
                }

                // Raised inside the loop, so a Finished handler runs once for each keyword rather
                // than once at the end.
                Finished();
            }
        }

        /// <summary>
        /// Same check as CheckVidOnPage1, but gathers the answers and raises Updated after each
        /// keyword with Result set to that index. Only after all keywords does Result become the
        /// List of bool, one per keyword in input order, followed by one Finished.
        /// </summary>
        public void CheckVidOnPage1NoThread()
        {
            var mywords = (List<Keyword>)Parameters["keywords"];
            List<bool> results = new List<bool>();

            for (int i = 0; i <= mywords.Count - 1; i++)
            {
                Keyword key = mywords[i];
                String google = "http://www.google.com/search?q=" + Functions.Extensions.URLEncode(key.Title);
                String googleans = DownloadWebPage(google);

                if (googleans.Contains("videobox") && googleans.Contains("youtube.com/watch"))
                {
                    results.Add(true);
                }
                else
                {
                    results.Add(false);
                }

                Result = i;
                Updated();
            }

            // Replaces the progress index, so handlers must read Result as a list only in
            // Finished.
            Result = results;
            Finished();
        }

        /// <summary>
        /// Plain GET returning the trimmed body, or an empty string on any failure.
        /// GetSimilarKeywords relies on that empty result to skip parsing.
        /// </summary>
        public string GetWebPageData(string strURL)
        {
            string strResult = "";
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(strURL);
                webRequest.Method = "GET";

                using (WebResponse response = webRequest.GetResponse())
                using (StreamReader stIn = new StreamReader(response.GetResponseStream()))
                {
                    strResult = stIn.ReadToEnd().Trim();
                    stIn.Close();
                }
            }
            catch (Exception) { }

            return strResult;
        }

        public static String GetVideoIDFromUrl(String url)
        {
            url = url.Substring(url.IndexOf("?") + 1);

            String videoID = "";

            String[] parameters = url.Split('&');

            foreach (String parameter in parameters)
            {
                // StartsWith keeps names that only end in v, such as "xv=", from matching; if v=
                // appears twice, the last one wins.
                if (parameter.StartsWith("v="))
                {
                    videoID = parameter.Substring(parameter.IndexOf("v=") + 2);
                }
            }

            return videoID;
        }

        /// <summary>
        /// Fetches a page with a fixed user agent and returns its text, or "---" on any failure.
        /// The marker is deliberately not empty, so Contains checks in callers simply find no
        /// match.
        /// </summary>
        public String DownloadWebPage(string Url)
        {
            System.Net.WebResponse webResponse = null;
            try
            {
                // Open a connection
                HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(Url);
                webRequest.UserAgent = ".NET Framework/2.0";

                // Request response:
                webResponse = webRequest.GetResponse();

                // Open data stream:
                System.IO.Stream webStream = webResponse.GetResponseStream();

                // Create reader object:
                System.IO.StreamReader streamReader = new System.IO.StreamReader(webStream);

                // Read the entire stream content:
                string pageContent = streamReader.ReadToEnd();

                // Cleanup
                streamReader.Close();
                webStream.Close();
                webResponse.Close();

                return pageContent;
            }
            catch
            {
                return "---";
            }
            finally
            {
                // Closed here as well, so a read that fails part way does not hold the connection.
                if (webResponse != null)
                    webResponse.Close();
            }
        }

        /// <summary>
        /// Loads a site-explorer results page for vidurl and returns the listed inbound links.
        /// totalBacklinks holds the number from the summary button, and both are 0 or empty when
        /// that button is absent. The out value is set on both branches, as C# requires.
        /// </summary>
        public List<Backlinks> GetBacklinks(String vidurl, out int totalBacklinks)
        {
            var yahoolink = "http://siteexplorer.search.yahoo.com/search?bwm=i&p=" + vidurl;
            var web = new HtmlWeb();
            var doc = web.Load(yahoolink);
            var node = doc.DocumentNode.SelectSingleNode("//ol[@id=\"results-tab\"]/li/span[@class=\"btn\"]");
            var backlinkscol = new List<Backlinks>();

            if (node != null)
            {
                // Keeps only the digits of the button text, e.g. "1,234" becomes 1234.
                totalBacklinks = StripNonNumeric(node.InnerText);
                var nodecol = doc.DocumentNode.SelectNodes("//table[@id=\"result-list\"]//td[@class=\"info\"]/a");
                if (nodecol != null && nodecol.Count > 0)
                {
                    foreach (var backlink in nodecol)
                    {
                        Backlinks backlinks = new Backlinks();
                        backlinks.Title = backlink.InnerHtml;
                        backlinks.URL = backlink.Attributes["href"].Value;
                        backlinks.URL = HttpUtility.UrlDecode(backlinks.URL.Substring(backlinks.URL.IndexOf("/**") + 3));
                        backlinkscol.Add(backlinks);
                    }
                }
                return backlinkscol;
            }
            else
            {
                totalBacklinks = 0;
                return backlinkscol;
            }
        }

        public static int StripNonNumeric(string str)
        {
            // Removes every non-digit before converting. Text with no digits becomes an empty
            // string and Convert.ToInt32 throws FormatException; digits past the int range throw
            // OverflowException.
            return Convert.ToInt32(Regex.Replace(str, @"\D", ""));
        }

        /// <summary>
        /// Turns typed rows into display rows. Category, Description, Keywords, Title and Uploader
        /// must not be null, since ToString is called on each.
        /// </summary>
        public static List<VideoInfo> ConvertToVidInfo(List<VideoInfoInt> vidints)
        {
            List<VideoInfo> list = new List<VideoInfo>();

            foreach (var item in vidints)
            {
                VideoInfo info = new VideoInfo();
                info.Rank = item.Rank.ToString();
                info.Category = item.Category.ToString();
                info.CommentCount = item.CommentCount;
                info.Description = item.Description.ToString();
                info.FavoriteCount = item.FavoriteCount;
                info.Keywords = item.Keywords.ToString();
                info.Published = Functions.Functions.GetRelativeTime(item.Published);
                // A rating of 0 shows as "--"; otherwise "#.##" gives at most two decimals, e.g.
                // 4.567 becomes "4.57" and 4.5 becomes "4.5".
                info.Rating = item.Rating != 0 ? Convert.ToDouble(item.Rating).ToString("#.##") : "--";
                info.Title = item.Title.ToString();
                info.Uploader = item.Uploader.ToString();
                info.URL = item.URL;
                info.ViewCount = item.ViewCount;
                list.Add(info);
            }

            return list;
        }
    }
}

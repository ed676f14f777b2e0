/*
 * Collects videos into VideoDB for one FBJeetLib.Page per worker call. Each thread entry point
 * takes an object[] holding a search value and a page. Keyword searches go through ParserTube and
 * then AddVideos. Channel and playlist runs page through the playlistItems endpoint 50 items at a
 * time, recursing on nextPageToken while the channel or playlist is still registered for that
 * page. AddVideos is the single write path: it checks for duplicates under a static lock and
 * rewrites descriptions according to the page's Disqualify setting. GetVideoKeywords and
 * GetWebPageData are a separate helper path that scrapes keywords from a watch page's HTML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Functions;
using System.Net;
using RenbeNo;
using RestSharp;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Web;
namespace AlneTia
{
    public class WorkerSearcher
    {
        // All available YT categories
        public readonly Dictionary<int, string> YT_CATEGORIES = new Dictionary<int, string>() 
        { 
            { 1, "Film & Animation" }, 
            { 2, "Autos & Vehicles" }, 
            { 10, "Music" }, 
            { 15, "Pets & Animals" }, 
            { 17, "Sports" }, 
            { 18, "Short Movies" }, 
            { 19, "Travel & Events" }, 
            { 20, "Gaming" }, 
            { 21, "Videoblogging" }, 
            { 22, "People & Blogs" }, 
            { 23, "Comedy" }, 
            { 24, "Entertainment" }, 
            { 25, "News & Politics" }, 
            { 26, "Howto & Style" }, 
            { 27, "Education" }, 
            { 28, "Science & Technology" }, 
            { 29, "Nonprofits & Activism" }, 
            { 30, "Movies" }, 
            { 31, "Anime/Animation" }, 
            { 32, "Action/Adventure" }, 
            { 33, "Classics" }, 
            { 34, "Comedy" }, 
            { 35, "Documentary" }, 
            { 36, "Drama" }, 
            { 37, "Family" }, 
            { 38, "Foreign" }, 
            { 39, "Horror" }, 
            { 40, "Sci-Fi/Fantasy" }, 
            { 41, "Thriller" }, 
            { 42, "Shorts" }, 
            { 43, "Shows" }, 
            { 44, "Trailers" } 
        };
        /// <summary>
        /// Shared by every worker thread, because it is static. It makes the exists check and the
        /// save in AddVideos one step, so two threads handling the same video for the same page
        /// cannot both insert it.
        /// </summary>
        private static object lockobj = new object();
        public class VideoInfo
        {
            public string Rank;
            public string Title;
            public string URL;
            public int ViewCount;
            public int CommentCount;
            public int FavoriteCount;
            public decimal Rating;
            public DateTime Published;
            public string Keywords;
            public string Category;
            public string Description;
            public string Uploader;
            public int LikesCount;
            public int DislikesCount;
            public string VideoID;
            public string Thumbnail;
            public string ChannelID;
            public string ChannelTitle;
        }
        /// <summary>
        /// youtubesearch thread worker to run the youtube search in normal date in background 
        /// </summary>
        /// <param name="datain"></param>
        public static void SearchYoutube(object datain)
        {
            // datain must be an object[] with the keyword at index 0 and an FBJeetLib.Page at
            // index 1; any other shape throws a cast or index exception on the worker thread.
            var args = (object[])datain;

            string keyword = args[0].ToString();
            FBJeetLib.Page page = ((FBJeetLib.Page)args[1]);

            // Results are ordered by "date" here, while SearchYoutubeTop asks for "relevance";
            // these rows are saved with IsSearch left at its default of true.
            var result = new RenbeNo.ParserTube().GetTopVideosForKeyword(keyword, "date");
            if (result != null && result.Count > 0)
            {
                AddVideos(result, page);
                result = null;
            }
            // Both search dates are updated in memory and in VideoDB whether or not any videos
            // were found, so an empty search still pushes the page's next search three hours out.
            page.LastSearchOn = DateTime.Now;
            VideoDB.ChangePageLastSearchDate(page.PageID, page.LastSearchOn);
            page.NextSearchOn = DateTime.Now.AddHours(3);// here we have 3 hours cause we will search in the upper thread every 2 minutes and this will take 3 hours times
            VideoDB.ChangePageNextSearchDate(page.PageID, page.NextSearchOn);
        }

        /// <summary>
        /// thread worker to collect the videos of a youtube channel in background 
        /// </summary>
        /// <param name="datain"></param>
        public static void SearchChannel(object datain)
        {
            // Same object[] contract as SearchYoutube; index 0 may be a channel name or an id,
            // which GetChannelString resolves.
            var args = (object[])datain;
            string username = args[0].ToString();
            FBJeetLib.Page page = ((FBJeetLib.Page)args[1]);
            GetVideosFromChannel(username, page);
        }
        /// <summary>
        /// thread worker to collect the videos of a youtube playlist in background 
        /// </summary>
        /// <param name="datain"></param>
        public static void SearchPlaylist(object datain)
        {
            var args = (object[])datain;
            string pid = args[0].ToString();
            FBJeetLib.Page page = ((FBJeetLib.Page)args[1]);
            GetVideosFromVideoList(pid, "", page);
        }
        /// <summary>
        /// Get All Videos From a youtube channel
        /// </summary>
        /// <param name="username"></param>
        /// <param name="page"></param>
        private static void GetVideosFromChannel(string username,FBJeetLib.Page page)
        {
            string channelname = new RenbeNo.ParserTube().GetChannelString(username);
            try
            {
                var client = new RestClient("https://www.googleapis.com/youtube/v3/channels");
                var request = new RestRequest();

                request.AddParameter("key", "YOUR_YOUTUBE_API_KEY");
                request.AddParameter("part", "contentDetails");
                request.AddParameter("maxResults", ParserTube.PAGESIZE);
                // A trimmed value that contains "UC" in any case and is 24 characters long is sent
                // as an id; anything else, such as "SomeName", is looked up with forUsername.
                if(channelname.Trim().ToUpper().Contains("UC") && channelname.Trim().Length == 24)
                    request.AddParameter("id", channelname);
                else
                    request.AddParameter("forUsername", channelname);

                // Execute the API request
                var response = client.Execute(request);
                var jsonResponse = response.Content;
                if (!string.IsNullOrEmpty(jsonResponse))
                {

                    // Get the "uploads" playlist which contains all user videos
                    var channelInfo = JObject.Parse(jsonResponse);
                    // An empty items array still passes this test, because its text "[]" has
                    // length 2; the loop then simply does nothing.
                    if (channelInfo["items"] != null && channelInfo["items"].ToString() != null && channelInfo["items"].ToString().Length > 0)
                    {
                        foreach (var item in channelInfo["items"])
                        {
                            // This is the "uploads" playlist id
                            if (item["contentDetails"] != null && item["contentDetails"]["relatedPlaylists"]["uploads"] != null)
                                GetVideosFromVideoList(username, item["contentDetails"]["relatedPlaylists"]["uploads"].ToString(), "", page);
                        }
                    }
                }
            }
            catch(Exception e){}

        }
        /// <summary>
        /// Get more details on videos on youtube
        /// </summary>
        /// <param name="username"></param>
        /// <param name="PlaylistID"></param>
        /// <param name="Pagetoken"></param>
        /// <param name="page"></param>
        public static void GetVideosFromVideoList(string username,string PlaylistID, string Pagetoken,FBJeetLib.Page page)
        {
            int pagescount = 0;
            // The list is new on every call, so duplicates are removed only within one response of
            // at most 50 items, not across pages.
            List<RenbeNo.ParserTube.VideoInfo> vids = new List<ParserTube.VideoInfo>();
            var client = new RestClient("https://www.googleapis.com/youtube/v3/playlistItems");
            var request = new RestRequest();

            request.AddParameter("key", "YOUR_YOUTUBE_API_KEY");
            request.AddParameter("part", "snippet");
            request.AddParameter("maxResults", ParserTube.PAGESIZE);
            request.AddParameter("playlistId", PlaylistID);
            // The first call sends no pageToken; later recursive calls pass the token from the
            // previous response.
            if (!string.IsNullOrEmpty(Pagetoken))
                request.AddParameter("pageToken", Pagetoken);

            // Execute the API request
            var response = client.Execute(request);
            var jsonResponse = response.Content;
            if (!string.IsNullOrEmpty(jsonResponse))
            {

                var channelInfo = JObject.Parse(jsonResponse);
                if (channelInfo["items"] != null && channelInfo["items"].ToString() != null && channelInfo["items"].ToString().Length > 0)
                {
                    pagescount++;
                    foreach (var item in channelInfo["items"])
                    {
                        RenbeNo.ParserTube.VideoInfo vid = new RenbeNo.ParserTube.VideoInfo();
                        vid.VideoID = item["snippet"]["resourceId"]["videoId"].ToString();
                        // publishedAt is converted to a DateTime and then back to text in the
                        // current culture's format, because ParserTube.VideoInfo.Published is a
                        // string.
                        vid.Published = Convert.ToDateTime(item["snippet"]["publishedAt"]).ToString();
                        vid.Title = item["snippet"]["title"].ToString();
                        vid.Thumbnail = item["snippet"]["thumbnails"]["default"]["url"].ToString();
                        // URL holds only the bare video id, which AddVideos then stores as the
                        // video's Url.
                        vid.URL = vid.VideoID;
                        // Items with an empty id are skipped, and an id already in this batch is
                        // not added twice.
                        if (!string.IsNullOrEmpty(vid.VideoID))
                            if (!vids.Any(x => x.VideoID == vid.VideoID))
                                vids.Add(vid);
                    }
                    // GetVideosStats returns a new list that may be null, which the next check
                    // handles.
                    vids = new ParserTube().GetVideosStats(vids);
                    if (vids != null && vids.Count > 0)
                    {
                        AddVideos(vids, page);
                    }
                    // The stop check runs after saving, so the current page is always stored.
                    // Later pages are fetched only while the channel is still registered for this
                    // page in VideoDB. An empty username skips the check and follows every page.
                    if (!string.IsNullOrEmpty(username) && !VideoDB.IsChannelExisting(username, page.PageID))
                    {
                        return;
                    }
                    // Each recursion level fetches one page. For example, 120 uploads take three
                    // calls of 50, 50 and 20, and the third response has no nextPageToken.
                    if(channelInfo["nextPageToken"] != null && channelInfo["nextPageToken"].ToString()!=null && channelInfo["nextPageToken"].ToString().Length>0)
                        GetVideosFromVideoList(username,PlaylistID, channelInfo["nextPageToken"].ToString(), page);
                }
            }
        }
        /// <summary>
        /// Get Videos From Video List
        /// </summary>
        /// <param name="PlaylistID"></param>
        /// <param name="Pagetoken"></param>
        /// <param name="page"></param>
        public static void GetVideosFromVideoList(string PlaylistID, string Pagetoken, FBJeetLib.Page page)
        {
            // PlaylistID must contain '='; the id is the text between the first and second '=', so
            // "watch?list=XYZ" gives "XYZ".
            string playlistid = PlaylistID.Split('=')[1];
            int pagescount = 0;
            List<RenbeNo.ParserTube.VideoInfo> vids = new List<ParserTube.VideoInfo>();
            var client = new RestClient("https://www.googleapis.com/youtube/v3/playlistItems");
            var request = new RestRequest();

            request.AddParameter("key", "YOUR_YOUTUBE_API_KEY");
            request.AddParameter("part", "snippet");
            request.AddParameter("maxResults", ParserTube.PAGESIZE);
            request.AddParameter("playlistId", playlistid);
            if (!string.IsNullOrEmpty(Pagetoken))
                request.AddParameter("pageToken", Pagetoken);
            // The request, parsing and saving all sit inside this try, so any failure ends paging
            // at the current page.
            try
            {
                // Execute the API request
                var response = client.Execute(request);
                var jsonResponse = response.Content;
                if (!string.IsNullOrEmpty(jsonResponse))
                {

                    var channelInfo = JObject.Parse(jsonResponse);
                    if (channelInfo["items"] != null && channelInfo["items"].ToString() != null && channelInfo["items"].ToString().Length > 0)
                    {
                        pagescount++;
                        foreach (var item in channelInfo["items"])
                        {
                            RenbeNo.ParserTube.VideoInfo vid = new RenbeNo.ParserTube.VideoInfo();
                            vid.VideoID = item["snippet"]["resourceId"]["videoId"].ToString();
                            vid.Published = Convert.ToDateTime(item["snippet"]["publishedAt"]).ToString();
                            vid.Title = item["snippet"]["title"].ToString();
                            vid.Thumbnail = item["snippet"]["thumbnails"]["default"]["url"].ToString();
                            vid.URL = vid.VideoID;
                            if (!string.IsNullOrEmpty(vid.VideoID))
                                if (!vids.Any(x => x.VideoID == vid.VideoID))
                                    vids.Add(vid);
                        }
                        vids = new ParserTube().GetVideosStats(vids);
                        if (vids != null && vids.Count > 0)
                        {
                            AddVideos(vids, page);
                        }
                        // The full PlaylistID, not the extracted id, is what VideoDB checks and
                        // what the recursion passes on, so each level splits it again.
                        if (!string.IsNullOrEmpty(PlaylistID) && !VideoDB.IsPlayListExisting(PlaylistID, page.PageID))
                        {
                            return;
                        }
                        if (channelInfo["nextPageToken"] != null && channelInfo["nextPageToken"].ToString() != null && channelInfo["nextPageToken"].ToString().Length > 0)
                            GetVideosFromVideoList(PlaylistID, channelInfo["nextPageToken"].ToString(), page);
                    }
                }
            }catch(Exception e)
            {
            }
        }
        /// <summary>
        /// Search and Get Top videos on YouTube
        /// </summary>
        /// <param name="datain"></param>
        public static void SearchYoutubeTop(object datain)
        {
            var args = (object[])datain;

            string keyword = args[0].ToString();
            FBJeetLib.Page page = ((FBJeetLib.Page)args[1]);

            // Results ordered by relevance are saved with IsSearch false. Unlike SearchYoutube,
            // this does not touch the page's search dates.
            List<RenbeNo.ParserTube.VideoInfo> result = new RenbeNo.ParserTube().GetTopVideosForKeyword(keyword, "relevance");
            try
            {
                if (result != null && result.Count > 0)
                {
                    AddVideos(result, page, IsSearch:false);
                    result = null;
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Parse and add videos list to our database
        /// </summary>
        /// <param name="videos"></param>
        /// <param name="page"></param>
        public static void AddVideos(List<RenbeNo.ParserTube.VideoInfo> videos, FBJeetLib.Page page,bool IsSearch = true)
        {
            // Counts every item examined, including ones already in VideoDB, so a list of 250
            // results stops after its first 200.
            int count = 0;
            foreach (var item in videos)
            {
                FBJeetLib.Video vid = new FBJeetLib.Video();//prepair a video class
                vid.PageID = page.PageID;
                vid.CollectedOn = DateTime.Now;
                vid.Description = item.Description;
                vid.Keywords = item.Keywords.GetWordInLimit(255);
                vid.Posted = false;
                vid.Thumbnail = item.Thumbnail;
                vid.Title = item.Title;
                vid.Url = item.VideoID;
                vid.Categories = item.Category;
                vid.Author = item.Uploader;
                // Pages with AutoAddVideo get the video queued at once with an AddOnQueue time;
                // otherwise AddOnQueue keeps its default value.
                if (page.AutoAddVideo)
                {
                    vid.IsPostingVideo = true;
                    vid.AddOnQueue = DateTime.Now;
                }
                else
                {
                    vid.IsPostingVideo = false;
                }
                vid.IsSearch = IsSearch;
                vid.FilePath = "";
                vid.IsError = false;
                vid.IsHide = false;
                // An empty Rating leaves vid.Rating at its default; any other value must parse as
                // a whole number.
                if (!string.IsNullOrEmpty(item.Rating))
                {
                    vid.Rating = Convert.ToInt32(item.Rating);
                }
                lock (lockobj)
                {
                    // The Url, which holds the video id, and the PageID together form the
                    // duplicate key, so the same video can be stored once for each page.
                    if (!VideoDB.IsVideoExisting(vid.Url, page.PageID))
                    {
                        // Set to empty so the Contains checks below never run on null.
                        if (vid.Description == null)
                        {
                            vid.Description = "";
                        }
                        // PostVideoWithLink saves the description unchanged, links included.
                        if (page.Disqualify == FBJeetLib.Page.PageLinkType.PostVideoWithLink)
                        {
                            VideoDB.SaveVideo(vid, false);
                        }
                        else if (page.Disqualify == FBJeetLib.Page.PageLinkType.DontPost && (vid.Description.Contains("http") || vid.Description.Contains("https")))
                        {
                            vid.Posted = true;
                            VideoDB.SaveVideo(vid, false);
                        }
                        else if (vid.Description.Contains("http") || vid.Description.Contains("https"))
                        {
                            string[] words = Regex.Replace(vid.Description, "<a [^>]+>(.*?)<\\/a>", "$1").Split(' ');
                            List<string> str = new List<string>();
                            for (int i = 0; i <= words.Length - 1; i++)
                            {
                                if (!words[i].Contains("http") && !words[i].Contains("https"))
                                {
                                    str.Add(words[i]);
                                }
                            }
                            
                            vid.Description = string.Join(" ", str.ToArray());
                            VideoDB.SaveVideo(vid, false);
                        }
                        else
                        {
                            // Descriptions with no link are saved unchanged.
                            VideoDB.SaveVideo(vid, false);
                        }
                        vid = null;
                    }
                }
                // Incremented outside the lock and regardless of whether the video was saved.
                count++;
                if(count >= 200)
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Downloads the watch page HTML, finds the text after the "keywords" marker up to the next
        /// quote-comma, HTML-decodes it and splits it on commas. It returns an empty list when the
        /// page is empty, the marker is missing, or any step throws.
        /// </summary>
        public static List<string> GetVideoKeywords(string videoid)
        {
            try
            {
                string url = GetWebPageData("https://www.youtube.com/watch?v=" + Functions.Extensions.URLEncode(videoid));
                if (!string.IsNullOrEmpty(url))
                {
                    string x = "\"keywords\": \"";
                    int indexStart = url.IndexOf(x);
                    // Only a marker found after position 0 counts; a missing marker gives -1 and
                    // returns an empty list.
                    if (indexStart > 0)
                    {
                        int index2 = indexStart + x.Length;
                        // If no closing quote-comma follows, this is -1 and the Substring below
                        // throws, which the catch turns into an empty list.
                        int indexEnd = url.IndexOf("\",", index2);

                        // added call to decode URL so "&amp;" becomes "&" so more keywords are returned
                        return HttpUtility.HtmlDecode(url.Substring(index2, indexEnd - index2)).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    }
                    else
                        return new List<string>();
                }
                else
                    return new List<string>();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }
        /// <summary>
        /// Issues a GET request and returns the whole response body trimmed. Any exception returns
        /// an empty string, including the WebException that GetResponse throws for error status
        /// codes.
        /// </summary>
        public static string GetWebPageData(String strURL)
        {
            String result;
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(strURL);
                webRequest.Method = "GET";

                using (var response = (HttpWebResponse)webRequest.GetResponse())
                using (StreamReader responseReader = new StreamReader(response.GetResponseStream()))
                {
                    result = responseReader.ReadToEnd().Trim();
                    responseReader.Close();
                }
            }
            catch (Exception ex)
            {
                return "";
            }
            return result;
        }
    }
}

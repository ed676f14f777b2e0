/*
 * Starts background searches for a managed page's videos and holds the records the rest of the
 * program passes around. Each SearchFor method reads one of the page's lists (keywords, channels
 * or playlists) from VideoDB. It then queues one thread-pool work item per entry, handing the
 * entry and the page to a WorkerSearcher method, and returns as soon as the items are queued.
 * GetWebPageData and SerializeJSON form a small fetch-and-parse path that ShortenURL uses to call
 * the link shortener's API. The nested classes are plain field holders for authentication,
 * posted-video, queue, page and video records.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Script.Serialization;
using System.Text;
using System.Net;
using System.IO;
using System.Web;

namespace AlneTia
{
    public class FBJeetLib
    {
        public const int MAX_TAG_COUNT = 20;

        public Page BlogToUpdate;

        /// <summary>
        /// A null or empty keyword list queues nothing. Every work item gets the same Page
        /// instance, so all workers started by one call share one object. Each item's state is a
        /// two-element object array with the keyword at index 0 and the page at index 1.
        /// </summary>
        public static void SearchForPageUpdates(Page page)
        {
            // Reads VideoDB on every call instead of going through the cached Page.Keywords
            // property, so a page whose cache is already filled still searches with the list as
            // stored now.
            List<string> keywords = VideoDB.GetPageKeywords(page.PageID);
            if (keywords != null && keywords.Count > 0)
            {
                foreach (string keyword in keywords)
                {
                    object[] values = new object[2] { keyword, page };
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchYoutube), values);
                }
            }
        }

        /// <summary>
        /// Same queuing pattern as SearchForPageUpdates: one work item per channel, sent to
        /// WorkerSearcher.SearchChannel with the channel first and the page second.
        /// </summary>
        public static void SearchForChannelUpdates(Page page)
        {
            List<string> channels = VideoDB.GetPageChannels(page.PageID);
            if (channels != null && channels.Count > 0)
            {
                foreach (string channel in channels)
                {
                    object[] values = new object[2] {channel, page };
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchChannel), values);
                }
            }
        }

        /// <summary>
        /// Same queuing pattern again, with one work item per playlist sent to
        /// WorkerSearcher.SearchPlaylist.
        /// </summary>
        public static void SearchForPlaylistUpdates(Page page)
        {
            List<string> playlists = VideoDB.GetPagePlayList(page.PageID);
            if (playlists != null && playlists.Count > 0)
            {
                foreach (string playlist in playlists)
                {
                    object[] values = new object[2] { playlist, page };
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchPlaylist), values);
                }
            }
        }

        /// <summary>
        /// Reads the same keyword list as SearchForPageUpdates but queues
        /// WorkerSearcher.SearchYoutubeTop, so calling both methods queues two work items per
        /// keyword.
        /// </summary>
        public static void SearchForTopVids(Page page)
        {
            List<string> keywords = VideoDB.GetPageKeywords(page.PageID);
            if (keywords != null && keywords.Count > 0)
            {
                foreach (string keyword in keywords)
                {
                    object[] values = new object[2] { keyword, page };
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchYoutubeTop), values);
                }
            }
        }
        /// <summary>
        /// Performs a GET and reports the outcome in a dictionary instead of throwing. On success,
        /// result is true and content holds the trimmed body. On a WebException, result is false,
        /// content holds the error response's headers (or an empty string when no response came
        /// back) and error holds a fixed message. Exceptions other than WebException still
        /// propagate to the caller.
        /// </summary>
        public static Dictionary<string, object> GetWebPageData(string strURL)
        {
            StreamReader reader = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
                request.Method = "GET";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                reader = new StreamReader(response.GetResponseStream());
                string value = reader.ReadToEnd().Trim();
                return new Dictionary<string, object>() { { "result", true }, { "content", value } };
            }
            catch (WebException ex)
            {
                using (ex.Response)
                    return new Dictionary<string, object>() { { "result", false }, { "content", ex.Response != null ? ex.Response.Headers.ToString() : "" },{ "error", "There was an error fetching data from the network." } };
            }
            finally
            {
                // The reader is still null when the request failed before it was created; closing
                // it also closes the underlying response stream.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Parses JSON text into a dictionary. The serializer's length limit is raised to the
        /// input's length whenever the input is longer, so a 3,000,000-character reply sets
        /// MaxJsonLength to 3,000,000 rather than being rejected.
        /// </summary>
        public static Dictionary<string, object> SerializeJSON(string data)
        {
            JavaScriptSerializer oJs = new JavaScriptSerializer();
            if (data.Length > oJs.MaxJsonLength)
            {
                oJs.MaxJsonLength = data.Length;
            }
            object obj = oJs.DeserializeObject(data);
            // A bare JSON true or false deserializes to a Boolean and becomes an empty dictionary.
            // Any other top level that is not an object, such as an array, fails the cast below.
            if (obj.GetType() == typeof(Boolean))
            {
                return new Dictionary<string, object>();
            }
            else
            {
                return (Dictionary<string, object>)obj;
            }
        }

        /// <summary>
        /// Returns the shortened link, an empty string when the HTTP request itself fails, or the
        /// original long URL when the API answers with a status_code other than 200. The long URL
        /// goes through Functions.Extensions.URLEncode before it is placed in the query string.
        /// </summary>
        public static string ShortenURL(string longurl)
        {
            StringBuilder strurl = new StringBuilder("http://api.bitly.com/v3/shorten?login=[login]&apiKey=[apikey]&longUrl=[longurl]&format=json");
            strurl.Replace("[login]", "exampleuser").Replace("[apikey]", "YOUR_BITLY_API_KEY").Replace("[longurl]",Functions.Extensions.URLEncode(longurl));
            Dictionary<string, object> response = GetWebPageData(strurl.ToString());
            string sResult="";
            if((Boolean)response["result"])
            {
                sResult = response["content"].ToString();
            }
            else
            {
                return "";
            }
            Dictionary<string, object> JSonResult = SerializeJSON(sResult);
            // A successful reply carries the short link at data.url. If status_code or data is
            // missing from the reply, the lookup throws KeyNotFoundException.
            if (Convert.ToInt32(JSonResult["status_code"]) == 200)
            {
                return ((Dictionary<string, object>)JSonResult["data"])["url"].ToString();
            }
            else
            {
                return longurl;
            }
        }



        public class Authentication
        {
            public string FBAppID;
            public string FBAppSecret;
            public string FacebookAccessToken;
            public string Success_Code;
            public string AppName;
            public DateTime CreateDate;
            public Boolean IsActive;
        }
        public class PostedVideo
        {
            public string ID;
            public string PageID;
            public string VideoID;
            public string PostVideoID;
            public Boolean DownloadComplete;
            public string FilePath;
            public DateTime CreateDate;
            public Boolean IsActive;
        }
        public class VideoQueue
        {
            public string ID;
            public Boolean IsError;
            public int PostingOrder;
            public DateTime CreateDate;
        }
        public class Page
        {
            public enum PageLinkType
            {
                PostVideoWithLink = 1,
                RemoveLinksBeforPost = 2,
                DontPost = 3
            }
            /// <summary>
            /// Fixed start date; the constructor assigns it to all four schedule dates, so a new
            /// page begins with them all equal to this value.
            /// </summary>
            public static readonly DateTime BEGIN_DATE = new DateTime(2011, 09, 22);
            /// <summary>
            /// Each list is loaded from VideoDB on its first read and then cached on this instance.
            /// Assigning a list replaces the cache, and assigning null makes the next read load
            /// from VideoDB again.
            /// </summary>
            private List<string> _keywords = null;
            private List<string> _channels = null;
            private List<string> _Playlists = null;
            public List<string> Keywords
            {
                get
                {
                    if (_keywords == null)
                    {
                        _keywords = VideoDB.GetPageKeywords(this.PageID);
                    }
                    return _keywords;
                }
                set
                {
                    _keywords = value;
                }
            }
            public List<string> Channels
            {
                get
                {
                    if (_channels == null)
                    {
                        _channels = VideoDB.GetPageChannels(this.PageID);
                    }
                    return _channels;
                }
                set
                {
                    _channels = value;
                }
            }
            public List<string> Playlists
            {
                get
                {
                    if (_Playlists == null)
                    {
                        _Playlists = VideoDB.GetPagePlayList(this.PageID);
                    }
                    return _Playlists;
                }
                set
                {
                    _Playlists = value;
                }
            }
            public string PageID;
            public DateTime LastUpdatedOn;
            public DateTime NextUpdateOn;
            public int MaxPostCountDaily;
            public Boolean AutoUpdate;
            public Boolean AutoAddVideo;
            public Boolean IsPrivate;
            public int PostGap;
            public string PageAccessToken;
            public DateTime LastSearchOn;
            public DateTime NextSearchOn;
            public Boolean FacebookError;
            public PageLinkType Disqualify;
            public Boolean IsActive;
            public string FBScreenName;
            public DateTime Createdate;
            public int VideoQuality;
            public Boolean DontAutoSearch;
            public string Note;
            public Boolean IsHashTag;
            public Boolean HasDescription;
            public string AppID;

            /// <summary>
            /// Disqualify defaults to DontPost, so a page built without setting it carries that
            /// link type.
            /// </summary>
            public Page()
            {
                this.LastUpdatedOn = FBJeetLib.Page.BEGIN_DATE;
                this.NextUpdateOn = FBJeetLib.Page.BEGIN_DATE;
                this.LastSearchOn = FBJeetLib.Page.BEGIN_DATE;
                this.NextSearchOn = FBJeetLib.Page.BEGIN_DATE;
                this.Disqualify = PageLinkType.DontPost;
            }
        }
        public class Video
        {
            public int ID;
            public string PageID;
            public string Keywords;
            public string Categories;
            public string Description;
            public string Title;
            public string Thumbnail;
            public string Author;
            public DateTime CollectedOn;
            public int Rating;
            public Boolean Posted;
            public DateTime PostedOn;
            public Boolean IsError;
            public string Reason;
            public string Url;
            public string FilePath;
            public Boolean IsPostingVideo;
            public string PostedVideoID;
            public Boolean IsHide;
            public Boolean IsSearch;
            public DateTime AddOnQueue;
        }
        public enum PostState
        {
            Private = 1,
            Public = 2
        }

    }
}

/*
 * Posts stored videos to Facebook pages and records each outcome through VideoDB. MakePost(object)
 * turns a video ID into a Video and hands it to MakePost(Video). That method holds a lock while it
 * loads the video's page, builds a text block from the page note and hashtags, resolves the video
 * URL, checks the app token with FacebookAPI.GetOauthRequest, and then posts. The static fields
 * lpage, postvideo and lYTUrl keep the last video handled, and the Close handler posts that video
 * again from them. GetVideoKeywords and GetWebPageData fetch a YouTube watch page and pull its
 * comma-separated keyword list out of the raw HTML.
 */
using System;
using System.Windows.Forms;
using static AlneTia.FBJeetLib;
using AlneTia;
using RenbeNo;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Functions;
using System.IO;
using System.Web;
namespace ZalvaRia
{
    public static class WorkerPoster
    {
        /// <summary>
        /// Set by each MakePost(Video) call and read later by Close, so Close always works on the
        /// most recently processed page.
        /// </summary>
        static Page lpage;
        /// <summary>
        /// The Video most recently passed to MakePost(Video); Close reposts this instance and saves
        /// its result.
        /// </summary>
        static AlneTia.FBJeetLib.Video postvideo;
        /// <summary>
        /// Download or direct URL resolved for the last video; starts empty, so Close before any
        /// MakePost call would post with an empty URL.
        /// </summary>
        static string lYTUrl = "";
        /// <summary>
        /// Takes object so a caller that can only pass an object argument can start a post; a
        /// non-Video argument throws InvalidCastException at the cast, and nothing here catches it.
        /// </summary>
        public static  void PostPage(object video)
        {
            if (video == null)
                return;
            AlneTia.FBJeetLib.Video p = (AlneTia.FBJeetLib.Video)video;
            if (p == null)
                return;
            MakePost(p);
        }
        /// <summary>
        /// Serialises every MakePost(Video) call; without it, two concurrent posts would overwrite
        /// the shared static fields in the middle of a post.
        /// </summary>
        static readonly object objoVideoPostLock = new object();
        /// <summary>
        /// Unboxes the argument to int before the try block, so a non-int argument throws to the
        /// caller instead of reaching the message box.
        /// </summary>
        public static void MakePost(object videonum)
        {
            if (videonum == null)
                return;
            int videoid = (int)videonum;

            try
            {
                AlneTia.FBJeetLib.Video vid = VideoDB.GetVideoFromID(videoid);
                // vid is typed Video, so overload resolution picks MakePost(Video) here rather
                // than calling this method again.
                MakePost(vid);
            }
            catch (Exception ex)
            {
                // Only exceptions that escape MakePost(Video) reach this point, including any
                // thrown from inside its own catch block.
                MessageBox.Show("Critical Error occurred while posting this Video. Error: " + ex.Message, "Error were found", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        public static void MakePost(AlneTia.FBJeetLib.Video vid)
        {
          
            lock (objoVideoPostLock)
            {
                try
                {
                    String finaltags = "";
                    postvideo = vid;
                    lpage = VideoDB.GetPageFromVideoID(vid.ID);
                    // Video quality comes from the page settings; the downloader is only used when
                    // the stored URL does not contain "http".
                    Youtuber cYouTube = new Youtuber(lpage.VideoQuality);

                    // With no App ID the video is not marked as an error or saved; only a status
                    // line is shown, so the video stays in its previous state.
                    if (string.IsNullOrEmpty(lpage.AppID))
                    {
                        //show window only once
                        if (DateTime.Now.Subtract(Globals.MessageTime).TotalHours >= 1)
                            Globals.FirstMessage = true;
                        // The warning box is rate limited through shared globals. FirstMessage is
                        // set back to true once an hour has passed since MessageTime. Example: a
                        // box at 10:00 blocks further boxes until 11:00, even across different
                        // videos.
                        if (Globals.FirstMessage)
                        {
                            MessageBox.Show("Your video " + vid.Title + " is not posted. " + lpage.FBScreenName + " page is not  associated with a Facebook App. Please add a Facebook App and try again.", "No FB App associated!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            Globals.MessageTime = DateTime.Now;
                        }
                        Globals.MainWindow.ShowStatus("Please add an FB app to post this video.", vid.ID);
                        // Cleared even when no box was shown, so the hour window is measured from
                        // the last box actually displayed.
                        Globals.FirstMessage = false;
                        return;
                    }
                    if (!string.IsNullOrEmpty(lpage.Note))
                    {

                        // The page note goes first, on its own line, ahead of any hashtags.
                        finaltags += lpage.Note + "\n";
                    }
                    if (lpage.IsHashTag)
                    {
                        // With no stored keywords, tags are scraped through ParserTube using the
                        // video URL. The joined list is written back to vid.Keywords in memory and
                        // is persisted by a later SaveVideo call.
                        if (vid.Keywords.Length == 0)
                        {
                            var webtags = ParserTube.GetVideoKeywords(vid.Url);
                            string strcommatags = "";
                            if (webtags.Any())
                            {
                                strcommatags = string.Join(",", webtags);
                                vid.Keywords = strcommatags;
                            }
                            if (webtags.Any())
                                for (int j = 0; j < webtags.Count; j++)
                                {
                                    if (webtags[j].Contains(" "))
                                    {
                                        webtags[j] = webtags[j].TrimStart().Replace(" ", "");
                                    }
                                    // Removes everything except ASCII letters and digits. Example:
                                    // " Funny Cats!" becomes "FunnyCats!" after the space removal,
                                    // then "FunnyCats", which is emitted as "#FunnyCats ". A tag
                                    // made only of symbols ends up as a bare "#".
                                    webtags[j] = System.Text.RegularExpressions.Regex.Replace(webtags[j], "[^0-9a-zA-Z]+", "");

                                    finaltags += "#" + webtags[j] + " ";
                                }
                        }
                        else
                        {
                            var hashtags = vid.Keywords.Split(',');
                            for (int i = 0; i <= hashtags.Length - 1; i++)
                            {

                                if (hashtags[i].Contains(" "))
                                {
                                    hashtags[i] = hashtags[i].TrimStart().Replace(" ", "");
                                }
                                hashtags[i] = System.Text.RegularExpressions.Regex.Replace(hashtags[i], "[^0-9a-zA-Z]+", "");

                                finaltags += "#" + hashtags[i] + " ";

                            }
                        }
                    }
                    // A video without a PageID falls through: nothing is posted, saved, or shown.
                    if (!string.IsNullOrEmpty(vid.PageID))
                    {
                        string e = "";
                        // A URL without "http" is passed to getDownloadURL, which reports failure
                        // through e. Any value containing "http" is used as is.
                        if(!vid.Url.Contains("http")&&!vid.Url.Contains("https")){
                        lYTUrl = cYouTube.getDownloadURL(vid.Url, out e);
                        }else 
                         lYTUrl = vid.Url;

                      

                        // Posting needs both no error text and a non-empty URL. An empty URL with
                        // empty e goes to the else branch, where the reason becomes just the "
                        // Please try again with another file." suffix.
                        if (string.IsNullOrEmpty(e)&&!string.IsNullOrEmpty(lYTUrl))
                        {
                            Authentication oauth = new Authentication();
                            // Falls back to a freshly constructed Authentication when the app has
                            // no cached entry, so the token check below runs with that object's
                            // default token values.
                            if (Globals.dictOAuth.ContainsKey(lpage.AppID))
                                oauth = Globals.dictOAuth[lpage.AppID];
                            Dictionary<string, string> oAuthParameter = new Dictionary<string, string>();
                            oAuthParameter.Add("input_token", oauth.FacebookAccessToken);
                            oAuthParameter.Add("access_token", oauth.Success_Code);
                            // The token check is judged only by substring tests on the raw
                            // response text, not by parsed JSON fields.
                            string strResponse = FacebookAPI.GetOauthRequest(oAuthParameter);
                            if (!string.IsNullOrEmpty(strResponse) && strResponse.Contains("error"))
                            {
                                // An error mentioning input_token with any code other than 100
                                // marks the video and returns without clearing the stored tokens.
                                // Code 100 and errors not mentioning input_token drop through to
                                // the token reset below.
                                if (strResponse.Contains("input_token"))
                                {
                                    if (!strResponse.Contains("code\":100"))
                                    {

                                        if (DateTime.Now.Subtract(Globals.MessageTime).TotalHours >= 1)
                                            Globals.FirstMessage = true;
                                        //show window only once
                                        if (Globals.FirstMessage)
                                        {
                                            MessageBox.Show("Your video '" + vid.Title + "' is not posted. Your app is not authorized for (" + lpage.FBScreenName + ") page. Please authorize your app and try again.", "App not authorized", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            Globals.MessageTime = DateTime.Now;
                                            Globals.FirstMessage = false;
                                        }
                                        vid.PostedOn = DateTime.Now;
                                        vid.IsError = true;
                                        vid.Reason = "You have not authenticated with '" + lpage.FBScreenName + "'. Please authenticate your Facebook App and try again." + "Page not authenticated";
                                        VideoDB.SaveVideo(vid, true);
                                        // Backdates the page's next update by one minute and
                                        // stamps LastUpdatedOn with now, persisting both. Every
                                        // failure path in this class repeats these four steps.
                                        lpage.NextUpdateOn = DateTime.Now.AddMinutes(-1);
                                        VideoDB.ChangePageNextUpdateDate(lpage.PageID, lpage.NextUpdateOn);
                                        lpage.LastUpdatedOn = DateTime.Now;
                                        VideoDB.ChangePageLastUpdateDate(lpage.PageID, lpage.LastUpdatedOn);

                                        Globals.MainWindow.ShowStatus("There was an error. Please check the errors list.", vid.ID);
                                        Globals.MainWindow.RefreshSideBar();
                                        return;
                                    }
                                }
                                
                                // Clears the success code for every error reaching this point. The
                                // access token is wiped only for codes 100 or 190, and the cleared
                                // object is saved back.
                                oauth.Success_Code = "";
                                if (strResponse.Contains("code\":100") || strResponse.Contains("code\":190"))
                                {
                                    oauth.FacebookAccessToken = "";
                                }
                                // Globals.lastApp and the auth list are refreshed only when the
                                // database update reports success.
                                if (VideoDB.UpdateOauthAPI(oauth))
                                {
                                    Globals.lastApp = oauth;
                                    Globals.AddAuth(oauth);
                                }

                                //show window only once
                                if (DateTime.Now.Subtract(Globals.MessageTime).TotalHours >= 1)
                                    Globals.FirstMessage = true;
                                //show window only once
                                if (Globals.FirstMessage)
                                {
                                    MessageBox.Show("Your video '" + vid.Title + "' is not posted. Your app is not authorized for (" + lpage.FBScreenName + ") page. Please authorize your app and try again.", "App not authorized", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    Globals.MessageTime = DateTime.Now;
                                    Globals.FirstMessage = false;
                                }
                                vid.PostedOn = DateTime.Now;
                                vid.IsError = true;
                                // The raw response text is stored at the front of the reason so
                                // the error list shows the API's own message.
                                vid.Reason = strResponse + " Found error on " + lpage.FBScreenName + ". please add App or Authenticate your Facebook App and try again for posing video Please try again.";
                                VideoDB.SaveVideo(vid, true);
                                lpage.NextUpdateOn = DateTime.Now.AddMinutes(-1);
                                VideoDB.ChangePageNextUpdateDate(lpage.PageID, lpage.NextUpdateOn);
                                lpage.LastUpdatedOn = DateTime.Now;
                                VideoDB.ChangePageLastUpdateDate(lpage.PageID, lpage.LastUpdatedOn);

                                Globals.MainWindow.ShowStatus("There was an error, please check error list", vid.ID);
                                Globals.MainWindow.RefreshSideBar();
                                return;
                            }


                            // The per-process guard skips a video already recorded, with no status
                            // or save. The ID is added before the request, so an exception from
                            // PostVideoRequest leaves it recorded; only the two error branches
                            // below remove it.
                            if (!Globals.dictAlreadyposted.ContainsKey(vid.ID))
                            {
                               
                                    Globals.dictAlreadyposted.Add(vid.ID, vid.ID);
                          
                                // Both the result and its id and error members are read
                                // dynamically. The hashtag and note block is passed as finaltags,
                                // together with the page's privacy and description flags.
                                dynamic postResult = FacebookAPI.PostVideoRequest(lYTUrl, vid, oauth, lpage.IsPrivate, lpage.HasDescription, finaltags);

                                // A non-null id counts as success; it is stored as PostedVideoID,
                                // and the page dates are not changed on this path.
                                if (postResult.id != null)
                                {
                                    vid.PostedVideoID = postResult.id;
                                    vid.PostedOn = DateTime.Now;
                                    vid.Posted = true;
                                    VideoDB.SaveVideo(vid, true);
                                    Globals.MainWindow.ShowStatus("The video has been posted successfully", vid.ID);
                                }
                                else
                                {
                                    if (postResult.error != null && postResult.error.message != null)
                                    {
                                        // Removing the ID lets a later MakePost attempt post this
                                        // video again in the same process.
                                        Globals.RemovePostedVideo(vid.ID);
                                        vid.IsError = true;
                                        vid.PostedOn = DateTime.Now;
                                        vid.Reason = postResult.error.message + " Please try again with another file.";
                                        VideoDB.SaveVideo(vid, true);
                                        lpage.NextUpdateOn = DateTime.Now.AddMinutes(-1);
                                        VideoDB.ChangePageNextUpdateDate(lpage.PageID, lpage.NextUpdateOn);
                                        lpage.LastUpdatedOn = DateTime.Now;
                                        VideoDB.ChangePageLastUpdateDate(lpage.PageID, lpage.LastUpdatedOn);

                                        Globals.MainWindow.ShowStatus("There was an error, please check error list", vid.ID);
                                    }
                                    else
                                    {
                                        Globals.RemovePostedVideo(vid.ID);
                                        vid.IsError = true;
                                        vid.PostedOn = DateTime.Now;
                                        vid.Reason = "There was a problem uploading your video file. Please try again with another file";
                                        VideoDB.SaveVideo(vid, true);
                                        lpage.NextUpdateOn = DateTime.Now.AddMinutes(-1);
                                        VideoDB.ChangePageNextUpdateDate(lpage.PageID, lpage.NextUpdateOn);
                                        lpage.LastUpdatedOn = DateTime.Now;
                                        VideoDB.ChangePageLastUpdateDate(lpage.PageID, lpage.LastUpdatedOn);

                                        Globals.MainWindow.ShowStatus("There was an error, please check error list", vid.ID);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Name-resolution failures leave the video unsaved and unmarked, and
                            // show no status. Every other download error is recorded on the video
                            // and the page.
                            if (!e.Contains("The remote name could not be resolved"))
                            {
                                Globals.MainWindow.ShowStatus(e + " Please try again with another file.", vid.ID); 
                                    vid.IsError = true;
                                    vid.PostedOn = DateTime.Now;
                                    vid.Reason =e+ " Please try again with another file.";
                                    VideoDB.SaveVideo(vid, true);
                                    lpage.NextUpdateOn = DateTime.Now.AddMinutes(-1);
                                    VideoDB.ChangePageNextUpdateDate(lpage.PageID, lpage.NextUpdateOn);
                                    lpage.LastUpdatedOn = DateTime.Now;
                                    VideoDB.ChangePageLastUpdateDate(lpage.PageID, lpage.LastUpdatedOn);
                            }
                        }

                    }
                }
                catch (Exception ex)
                {

                    vid.IsError = true;
                    vid.Reason = ex.Message;
                    vid.PostedOn = DateTime.Now;
                    VideoDB.SaveVideo(vid, true);
                    lpage.NextUpdateOn = DateTime.Now.AddMinutes(-1);
                    VideoDB.ChangePageNextUpdateDate(lpage.PageID, lpage.NextUpdateOn);
                    lpage.LastUpdatedOn = DateTime.Now;
                    VideoDB.ChangePageLastUpdateDate(lpage.PageID, lpage.LastUpdatedOn);
                }

            }
        }


        /// <summary>
        /// Posts the video held in the shared statics again, with an empty tag string and without
        /// taking the post lock. It does not check or update dictAlreadyposted.
        /// </summary>
        static void Close(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {

            string final = "";
            Globals.IsError = false;

            try
            {
                // The dictionary indexer throws KeyNotFoundException when the page's app is not
                // cached; the catch below then records the generic upload error.
                Authentication ongoingaut = Globals.dictOAuth[lpage.AppID];
                dynamic t = FacebookAPI.PostVideoRequest(lYTUrl, postvideo, ongoingaut, lpage.IsPrivate, lpage.HasDescription, final);
                if (t.id != null)
                {

                    postvideo.PostedVideoID = t.id;
                    postvideo.PostedOn = DateTime.Now;
                    postvideo.Posted = true;
                    Globals.MainWindow.ShowStatus("Video has been posted successfully.", postvideo.ID);
                    VideoDB.SaveVideo(postvideo, true);
                }
                else
                {
                    if (t.error != null && t.error.message != null)
                    {
                        postvideo.IsError = true;
                        postvideo.PostedOn = DateTime.Now;
                        postvideo.Reason = t.error.message + " Please try again with another file.";
                        VideoDB.SaveVideo(postvideo, true);
                        // The reason already ends with the retry suffix, and the status line
                        // appends it again.
                        Globals.MainWindow.ShowStatus(postvideo.Reason + " Please try again with another file..", postvideo.ID);
                        lpage.NextUpdateOn = DateTime.Now.AddMinutes(-1);
                        VideoDB.ChangePageNextUpdateDate(lpage.PageID, lpage.NextUpdateOn);
                        lpage.LastUpdatedOn = DateTime.Now;
                        VideoDB.ChangePageLastUpdateDate(lpage.PageID, lpage.LastUpdatedOn);
                    }
                    else
                    {
                        postvideo.IsError = true;
                        postvideo.Reason = "There was a problem uploading your video file. Please try again with another file";
                        postvideo.PostedOn = DateTime.Now;
                        Globals.MainWindow.ShowStatus(postvideo.Reason, postvideo.ID);
                        VideoDB.SaveVideo(postvideo, true);
                        lpage.NextUpdateOn = DateTime.Now.AddMinutes(-1);
                        VideoDB.ChangePageNextUpdateDate(lpage.PageID, lpage.NextUpdateOn);
                        lpage.LastUpdatedOn = DateTime.Now;
                        VideoDB.ChangePageLastUpdateDate(lpage.PageID, lpage.LastUpdatedOn);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including from the indexer or the dynamic member access, is
                // reported with the same fixed message, and the exception text is discarded.
                Globals.MainWindow.ShowStatus("There was a problem uploading your video file. Please try again with another file", postvideo.ID);
                postvideo.IsError = true;
                postvideo.PostedOn = DateTime.Now;
                postvideo.Reason = "There was a problem uploading your video file. Please try again with another file";
                VideoDB.SaveVideo(postvideo, true);
                lpage.NextUpdateOn = DateTime.Now.AddMinutes(-1);
                VideoDB.ChangePageNextUpdateDate(lpage.PageID, lpage.NextUpdateOn);
                lpage.LastUpdatedOn = DateTime.Now;
                VideoDB.ChangePageLastUpdateDate(lpage.PageID, lpage.LastUpdatedOn);
            }
        }

        /// <summary>
        /// Scrapes keywords from the watch page HTML and returns an empty list on any failure.
        /// </summary>
        public static List<string> GetVideoKeywords(string videoid)
        {
            try
            {
                // The ID is URL-encoded before it is appended, so characters such as '&' cannot
                // add extra query parameters.
                string url = "https://www.youtube.com/watch?v=" + videoid.URLEncode();

                // Fetch our page.
                string page = GetWebPageData(url);
                if (!string.IsNullOrEmpty(page))
                {
                    // Locate the keyword array
                    string tagKey = "\"keywords\": \"";
                    int tagKeyStart = page.IndexOf(tagKey);
                    // A match at index 0 is treated the same as no match, and an empty list is
                    // returned.
                    if (tagKeyStart > 0)
                    {
                        int tagStart = tagKeyStart + tagKey.Length;
                        int tagEnd = page.IndexOf("\",", tagStart);
                        // Takes the text up to the next quote-comma pair; if none follows,
                        // Substring gets a negative length, throws, and the catch returns an empty
                        // list.
                        string tagText = page.Substring(tagStart, tagEnd - tagStart);
                        // Token is assumed to be a stream of characters separated by commas.
                        // Parse our stream into a list of keywords.
                        var list = HttpUtility.HtmlDecode(tagText).
                                   Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        return list;
                    }
                    else
                        return new List<string>();
                }
            }
            catch (Exception ex)
            {
                // Only exception messages containing "remote", such as DNS failures, trigger the
                // connection box; every other failure is silent.
                if (ex.Message.Contains("remote"))
                {
                    MessageBox.Show("Check Your Internet Connection", "No internet connection were found", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                return new List<string>();
            }
            // Reached when the page body is null or empty.
            return new List<string>();

        }

        /// <summary>
        /// Issues a plain GET and returns the whole body with whitespace trimmed. Exceptions are
        /// not caught here, and HttpWebRequest.GetResponse throws WebException for error status
        /// codes.
        /// </summary>
        public static string GetWebPageData(string strURL)
        {
            string strResult = "";
            HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(strURL);
            objRequest.Method = "GET";
            using (HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse())
            using (StreamReader sr = new StreamReader(objResponse.GetResponseStream()))
            {
                string strHTML = sr.ReadToEnd().Trim();//Reads Web Page Contents
                strResult += strHTML;
                sr.Close();
            }

            return strResult;
        }
    }
}

/*
 * Wraps Facebook Graph API calls made with RestSharp and WebClient: checking an app's id and
 * secret, building the login URL, checking and exchanging access tokens, listing a user's pages
 * and posting videos to a page by file URL. Token checks go through GetValidAccessToken, which
 * asks debug_token through GetOauthRequest and, when the token is reported invalid, calls
 * GetRefreshToken to exchange it for a longer-lived one. Results are saved with VideoDB and copied
 * into Globals.lastApp and Globals.AddAuth. The static token field is shared by every call. Page
 * listing reads the app id and secret from Globals.lastApp, so that must be set before GetPages
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using RestSharp;
using static AlneTia.FBJeetLib;
using AlneTia;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net.Mime;

namespace ZalvaRia
{
    public class FacebookAPI : IDisposable
    {
        /// <summary>
        /// Format slots are {0} app id, {1} redirect URL and {2} scope; GetLoginURL fills them with
        /// OAUTH_REDIR and OAUTH_SCOPE.
        /// </summary>
        private static string FB_OAuthURL2 = "https://www.facebook.com/dialog/oauth?client_id={0}&redirect_uri={1}&scope={2}&response_type=token";

        public const string OAUTH_REDIR = "https://www.facebook.com/connect/login_success.html";

        public const string OAUTH_URL = "https://www.facebook.com/dialog/oauth";

        private const string OAUTH_BASE_URL = "https://graph.facebook.com/oauth/authorize";

        public const string OAUTH_SHORT_TOKEN = "https://graph.facebook.com/oauth/access_token";

        public const string OAUTH_SCOPE = "manage_pages,publish_pages,user_posts";

        /// <summary>
        /// Holds the last result of GetValidAccessToken and is shared across all calls; the error
        /// branch there clears it, so that call returns "".
        /// </summary>
        private static string token = "";

        private static string Successtoken = "";

        /// <summary>
        /// Page lookups, user lookups and video uploads all append their path directly to this,
        /// which is why it ends with a slash.
        /// </summary>
        public const string VIDEO_BASE_URL = "https://graph.facebook.com/v2.4/";

        /// <summary>
        /// {0} is the token being checked and {1} the token used to authorise the check;
        /// IsTokenValid fills them in that order.
        /// </summary>
        private static string FB_TokenValidityCheck = "https://graph.facebook.com/debug_token?input_token={0}&access_token={1}";

        /// <summary>
        /// This function checks whether the app id and app secret are accepted by the Graph API
        /// </summary>
        public static bool AppIsValid(string strAppID, string appsecret)
        {
            bool blnIsValid = true;
            // Authorises with an app access token written as appid|secret, so a wrong id or secret
            // makes the roles request fail.
            string url = "https://graph.facebook.com/" + strAppID + "?fields=roles&access_token=" + strAppID + "|" + appsecret;
            var Fbclient = new RestClient(url);
            var request = new RestRequest();

            try
            {
                var response = Fbclient.Execute(request);
                // An empty reply counts as invalid.
                if (string.IsNullOrEmpty(response.Content.ToString()))
                    return blnIsValid = false;
                // Any reply containing "error" anywhere, or the text "Invalid App ID", marks the
                // app invalid; any other non-empty reply is accepted.
                if (response.Content.ToString().Contains("error") || response.Content.ToString().Contains("Invalid App ID"))
                    blnIsValid = false;
            }
            catch (Exception ex)
            {
                // Any failure while sending or reading the request also gives false.
                return blnIsValid = false;
            }
            return blnIsValid;
        }

        public static string GetLoginURL(string strAppID)
        {
            string strURL = string.Format(FB_OAuthURL2, strAppID, OAUTH_REDIR, OAUTH_SCOPE);

            return strURL;
        }

        /// <summary>
        /// Asks debug_token to check inputtoken, authorised with successtoken, and returns the
        /// token to use from then on, or "" when the check reports an error. Callers keep their
        /// current token whenever the result is "" or unchanged.
        /// </summary>
        public static string GetValidAccessToken(string clientid, string appsecret, string successtoken, string inputtoken)
        {
            Successtoken = successtoken;
            Dictionary<string, string> list = new Dictionary<string, string>();
            list.Add("input_token", inputtoken);
            list.Add("access_token", successtoken);

            // The raw reply is searched as text before any JSON parsing, so an error reply never
            // reaches JObject.Parse.
            string res = FacebookAPI.GetOauthRequest(list);

            if (res.Contains("error"))
            {
                //insert new token
                var auth = VideoDB.GetAPIProperty(clientid);
                // On error the stored record gets inputtoken as its access token and loses its
                // Success_Code; a reply containing code":100 clears the access token as well. The
                // record is copied into Globals only if the database update succeeds.
                auth.FacebookAccessToken = inputtoken;
                token = "";
                if (res.Contains("code\":100"))
                {
                    //expired
                    auth.FacebookAccessToken = "";
                }

                auth.Success_Code = "";
                if (VideoDB.UpdateOauthAPI(auth))
                {
            
                    Globals.lastApp = auth;
                    Globals.AddAuth(auth);
                }

            }
            else
            {
                // A reply without "error" must be JSON with a data.is_valid field; a false value
                // triggers the token exchange in GetRefreshToken, and its result, possibly "",
                // becomes the return value.
                dynamic obj = JObject.Parse(res);
                if (obj.data.is_valid == false)
                {
                    token = token.Substring(token.IndexOf("is_valid") + 1);
                    token = GetRefreshToken(clientid, appsecret, inputtoken);
                }
                else
                {
                    // A valid token comes back unchanged, which callers treat as nothing to
                    // update.
                    token = successtoken;
                }
            }

            return token;


        }

        /// <summary>
        /// Asks for the app's name and picture without an access token and returns the name, or ""
        /// when the reply has none. Failures of the request or of JObject.Parse are not caught
        /// here.
        /// </summary>
        public static string GetAppName(string clientid)
        {
            var Fbclient = new RestClient("https://graph.facebook.com/" + clientid + "?fields=name,picture");
            var request = new RestRequest();
            request.Method = Method.GET;
            var content = Fbclient.Execute(request).Content;
            dynamic obj = JObject.Parse(content);
            return obj != null && obj.name != null ? obj.name.ToString() : "";
        }

        /// <summary>
        /// Calls debug_token through WebClient and treats any reply without "error" as valid.
        /// </summary>
        public static bool IsTokenValid(string accesstoken, string lastToken)
        {
            bool blnIsValid = false;

            String sURL = String.Format(FB_TokenValidityCheck, accesstoken, lastToken);

            try
            {
                using (WebClient wc = new WebClient())
                {
                    
                    // The reply is lowercased first, so "Error" or "ERROR" also mark the token
                    // invalid.
                    var res = wc.DownloadString(sURL).ToLower();
                    if (!res.Contains("error"))
                        blnIsValid = true;

                }
            }
            catch (System.Exception ex)
            {
                // A failing download still counts as valid when the exception message contains
                // "resolved"; any other exception gives false.
                if (ex.Message.Contains("resolved"))
                    blnIsValid = true;
                else
                    blnIsValid = false;
            }


            return blnIsValid;

        }

        /// <summary>
        /// This gets a new access token that has longer life span
        /// </summary>
        /// <param name="refreshtoken"></param>
        /// <returns></returns>
        public static string GetRefreshToken(string appid, string appsecret, string refreshtoken)
        {
            // Stays "" when the exchange fails or throws, since the catch below swallows every
            // exception.
            string newtoken = "";
            try
            {

                var list = new Dictionary<string, string>();
                var Fbclient = new RestClient(FacebookAPI.OAUTH_SHORT_TOKEN);
                Fbclient.AddDefaultHeader("Content-Type", "application/json");
                var request = new RestRequest();
                // Uses the fb_exchange_token grant: the given token plus the app id and secret are
                // sent to oauth/access_token.
                request.AddParameter("fb_exchange_token", refreshtoken);
                request.AddParameter("client_id", appid);
                request.AddParameter("client_secret", appsecret);
                request.AddParameter("grant_type", "fb_exchange_token");
                request.Method = Method.GET;
                request.AddParameter("KeepAlive", "true");
                var response = Fbclient.Execute(request).Content;
                dynamic jobj = JsonConvert.DeserializeObject(response);
                if (jobj != null && jobj.access_token != null)
                {
                    newtoken = jobj.access_token;
                    // On success a new Authentication record is built with the old token as
                    // FacebookAccessToken and the exchanged token as Success_Code, then saved and
                    // made the current app in Globals.
                    var auth = new Authentication();
                    auth.FacebookAccessToken = refreshtoken;
                    auth.Success_Code = newtoken;
                    auth.FBAppID = appid;
                    auth.FBAppSecret = appsecret;
                    auth.CreateDate = DateTime.Now;
                    auth.IsActive = true;

                    if (VideoDB.UpdateOauthAPI(auth))
                    {
                        Globals.lastApp = auth;
                        
                        Globals.AddAuth(auth);
                    }
                }

            }
            catch (Exception ex)
            {
            }

            return newtoken;
        }


        /// <summary>
        /// Sends every dictionary entry as a request parameter to debug_token and returns the reply
        /// body as text. RestRequest defaults to GET, so the entries go in the query string.
        /// </summary>
        public static string GetOauthRequest(Dictionary<string, string> param)
        {
            var Fbclient = new RestClient("https://graph.facebook.com/debug_token");
            var request = new RestRequest();
            foreach (var item in param)
            {
                request.AddParameter(item.Key, item.Value);
            }
            var response = Fbclient.Execute(request);

            return response.Content.ToString();
        }

        /// <summary>
        /// Sends the login URL from GetLoginURL with the extra parameters and parses the reply as
        /// JSON; JObject.Parse throws if the reply is not a JSON object.
        /// </summary>
        public static JObject GetFreshToken(string strAppID, Dictionary<string, string> param)
        {
            var strURL = GetLoginURL(strAppID);
            var Fbclient = new RestClient(strURL);
            var request = new RestRequest();
            foreach (var item in param)
            {
                request.AddParameter(item.Key, item.Value);
            }
            var response = Fbclient.Execute(request);
            return JObject.Parse(response.Content);
        }

        /// <summary>
        /// Post video request
        /// </summary>
        /// <param name="fileurl"></param>
        /// <param name="param"></param>
        /// <param name="video"></param>
        /// <param name="Oauth"></param>
        /// <returns></returns>
        public static dynamic PostVideoRequest(string fileurl, Dictionary<string, string> param, AlneTia.FBJeetLib.Video video, AlneTia.FBJeetLib.Authentication Oauth, bool argIsDraft, string lnote)
        {

            dynamic response = null;
            string token = "";

            try
            {
                // Refreshes the user token first and writes a changed, non-empty result back into
                // the caller's Oauth object, so the caller sees the new Success_Code.
                var Success_Code = FacebookAPI.GetValidAccessToken(Oauth.FBAppID, Oauth.FBAppSecret, Oauth.Success_Code, Oauth.FacebookAccessToken);
                if (Success_Code != Oauth.Success_Code && Success_Code!="")
                {
                    Oauth.Success_Code = Success_Code;
                }

                // The page's own token comes from the page lookup; if that lookup threw, the
                // method returns null without posting.
                var access_token = FacebookAPI.GetPageAccessToken(video.PageID, Oauth.Success_Code);
                if (access_token != null)
                {
                    // The cast takes the access_token field from the lookup reply; the upload uses
                    // this page token, not the user token.
                    token = (string)access_token.access_token;
                    var fbclient = new RestClient(VIDEO_BASE_URL + video.PageID + "/videos");

                    var request = new RestRequest();

                    request.Method = Method.POST;
                    request.AddParameter("access_token", token);
                    request.AddParameter("file_url", fileurl);
                    request.AddParameter("title", video.Title);
                    if (!string.IsNullOrEmpty(lnote))
                    {
                        // The note is appended with no separator: a description "Intro" and note
                        // "Credits" are sent as "IntroCredits".
                        request.AddParameter("description", video.Description + lnote);
                    }else
                        request.AddParameter("description", video.Description);

                    // A draft is sent as unpublished DRAFT content; otherwise published is set to
                    // true explicitly.
                    if (argIsDraft)
                    {
                        request.AddParameter("unpublished_content_type", "DRAFT");
                        request.AddParameter("published", "false");
                    }
                    else
                    {
                        request.AddParameter("published", "true");

                    }
                    // Caller parameters are added after the fixed ones, so they come last in the
                    // request.
                    foreach (var item in param)
                    {
                        request.AddParameter(item.Key, item.Value);
                    }

                    response = JObject.Parse(fbclient.Execute(request).Content);
                }

            }
            catch (System.Exception ex)
            {
                response = null;

                // Any exception, including an unparsable reply, gives null here instead of
                // propagating.
                return null;
            }
            return response;


        }

        /// <summary>
        /// Overide Post video request
        /// </summary>
        /// <param name="fileurl"></param>
        /// <param name="video"></param>
        /// <param name="Oauth"></param>
        /// <returns></returns>
        public static dynamic PostVideoRequest(string fileurl, AlneTia.FBJeetLib.Video video, AlneTia.FBJeetLib.Authentication Oauth, bool argIsDraft, bool HasDescription, string lnote)
        {

            dynamic response = null;
            string token = "";

            try
            {

                // Uses the page token stored by VideoDB instead of asking Facebook for one, so no
                // user token check happens on this path.
                var page = VideoDB.GetPage( video.PageID);
                if (page.PageAccessToken != null)
                {
                    token = page.PageAccessToken;

                    var fbclient = new RestClient(VIDEO_BASE_URL + video.PageID + "/videos");

                    var request = new RestRequest();

                    request.Method = Method.POST;
                    request.AddParameter("access_token", token);
                    request.AddParameter("file_url", fileurl);
                    request.AddParameter("title", video.Title);
                    // HasDescription set to true suppresses video.Description. With a note
                    // present, the note alone is sent; with no note, no description is sent.
                    if (string.IsNullOrEmpty(lnote))
                    {
                        if (!HasDescription && !string.IsNullOrEmpty(video.Description))
                            request.AddParameter("description", video.Description);
                    }
                    else
                    {
                        // With HasDescription false, a description "Intro" and a note "Credits"
                        // are joined by a newline as "Intro\nCredits".
                        if (!HasDescription && !string.IsNullOrEmpty(video.Description))
                            request.AddParameter("description", video.Description + "\n" + lnote);
                        else
                            request.AddParameter("description", lnote);
                    }

                    // Every upload through this overload is typed WATCH_VIDEO and asked to go to
                    // the news feed.
                    request.AddParameter("type", "WATCH_VIDEO");
                    request.AddParameter("publish_to_news_feed", "true");
                    // Only drafts set published; a non-draft upload sends no published parameter.
                    if (argIsDraft)
                    {
                        request.AddParameter("unpublished_content_type", "DRAFT");
                        request.AddParameter("published", "false");
                    }

                    response = JObject.Parse(fbclient.Execute(request).Content);
                }
                else
                {
                    // A page stored without a token stops the upload with this message, which the
                    // catch passes on to the caller.
                    throw new Exception("You need to add your page again due to facebook api changes");
                }


            }
            catch (System.Exception ex)
            {
                // Unlike the other overload, failures are rethrown to the caller rather than
                // turned into null.
                throw ex;
            }
            return response;


        }

        /// <summary>
        /// This retrieves the access token of a page
        /// </summary>
        /// <param name="pageid">The page id</param>
        /// <param name="success_code">The user access token</param>
        /// <returns></returns>
        protected static dynamic GetPageAccessToken(string pageid, string success_code)
        {
            try
            {

                var Fbclient = new RestClient(VIDEO_BASE_URL + pageid);
                Fbclient.AddDefaultHeader("Content-Type", "application/json");
                var request = new RestRequest();
                request.AddParameter("fields", "access_token");
                request.AddParameter("access_token", success_code);
                request.Method = Method.GET;
                // The parsed reply is returned as is; if Facebook sends an error object, it has no
                // access_token field and the caller's cast yields null.
                var response = JObject.Parse(Fbclient.Execute(request).Content);
                return response;

            }
            catch (System.Exception)
            {

                return null;
            }
        }
        /// <summary>
        /// This function gets the pages of the user, following the paging links. A request or
        /// reply that fails part way gives null rather than the pages read so far.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="success_code"></param>
        /// <param name="refreshtoken"></param>
        /// <returns></returns>
        protected static List<Page> GetPageID(string url, string success_code, string refreshtoken)
        {
            // Stays an empty list when no usable token is left after the check below; only an
            // exception turns it into null.
            List<Page> pagelist = new List<Page>();
            try
            {
                //check for the validity of the success_code
                var successcode = GetValidAccessToken(Globals.lastApp.FBAppID, Globals.lastApp.FBAppSecret, success_code, refreshtoken);

                //successcode should not be empty
                if (successcode != success_code && successcode!="")
                {
                    success_code = successcode;
                }
                if (!string.IsNullOrEmpty(success_code))
                {
                    var Fbclient = new RestClient(VIDEO_BASE_URL + url);

                    Fbclient.AddDefaultHeader("Content-Type", "application/json");
                    var request = new RestRequest();
                    request.AddParameter("access_token", success_code);
                    // Asking for the accounts field makes the first reply nest the pages under
                    // accounts, which GetFbpagesList detects.
                    request.AddParameter("fields", "accounts,id,name,email");
                    request.Method = Method.GET;
                    dynamic response = JObject.Parse(Fbclient.Execute(request).Content);

                    pagelist.AddRange(FacebookAPI.GetFbpagesList(response));

                    //next page thing here
                    var nextpage = response.accounts.paging.next;
                    while (nextpage != null)
                    {
                        string jsonresponse;
                        using (WebClient client = new WebClient())
                            jsonresponse = client.DownloadString(Convert.ToString(nextpage));
                        // Each later page is parsed and added whether or not it has a next link;
                        // the loop ends at the first page without one.
                        response = JObject.Parse(jsonresponse);
                        if (response.paging.next != null)
                        {
                            nextpage = response.paging.next;
                            pagelist.AddRange(FacebookAPI.GetFbpagesList(response));
                        }
                        else
                        {
                            pagelist.AddRange(FacebookAPI.GetFbpagesList(response));
                            nextpage = null;
                            break;
                        }
                    }


                }

            }
            catch (System.Exception ex)
            {
                pagelist = null;
            }
            return pagelist;
        }

        /// <summary>
        /// Description of GetPages:
        /// This function does the work of retrieving the pages. Each user can have multiple pages or one.
        /// </summary>
        /// <returns>List<Page> </returns>
        public static List<Page> GetPages(string success_token, string refreshtoken)
        {
            // Reads the pages of the user who owns the token by asking for "me".
            List<Page> pagelist = GetPageID("me", success_token, refreshtoken);
            // Both an empty list and null become null, so callers only ever see a non-empty list
            // or null.
            if (pagelist != null && pagelist.Count > 0)
            {
                return pagelist;
            }
            else
            {
                if (pagelist != null && pagelist.Count > 0)
                    return pagelist;
                else
                {
                    pagelist = null;
                    return null;
                }
            }
        }

        /// <summary>
        /// This function returns the values of the data in json file provided
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static List<Page> GetFbpagesList(dynamic data)
        {
            // Accepts either reply shape: a user object whose pages sit under accounts.data, or a
            // paging reply whose pages sit directly under data.
            List<Page> fbpages = new List<Page>();
            // Pages carry their own access_token, both in the accounts field and in the later
            // pages of results.
            if (data.accounts != null)
            {
                foreach (var item in data.accounts.data)
                {
                    Page fbpage = new Page();
                    fbpage.PageID = item.id;
                    fbpage.FBScreenName = item.name;
                    // Every page is tagged with the app id of Globals.lastApp, so that must be set
                    // before this runs.
                    fbpage.AppID = Globals.lastApp.FBAppID;
                    fbpage.PageAccessToken = item.access_token; ;

                    fbpages.Add(fbpage);
                }
            }
            else
            {
                //get the value and chuck to list
                foreach (var item in data.data)
                {
                    Page fbpage = new Page();
                    fbpage.PageID = item.id;
                    fbpage.FBScreenName = item.name;
                    fbpage.AppID = Globals.lastApp.FBAppID;
                    fbpage.PageAccessToken = item.access_token;
                    fbpages.Add(fbpage);
                }
            }

            return fbpages;
        }

        #region IDisposable Members

        /// <summary>
        /// Instances hold no state, since every field is static or const, so there is nothing to
        /// release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

    }
}

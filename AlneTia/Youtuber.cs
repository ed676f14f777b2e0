/*
 * Works out a direct download address for one video at a chosen quality. getDownloadURL fetches
 * the video-info reply and pulls out either the stream map or a refusal reason. It hands the map
 * to getURLFromMap, which walks each format entry, reads its itag code and uses SetQuality and
 * getFormatURL to take that entry's url parameter. The quality and the format table live in static
 * fields, so every instance shares them and the most recent constructor call sets them.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Linq;

namespace AlneTia
{
    public class Youtuber
    {
        private static string videoID = "";
        /// <summary>
        /// Preferred format code; zero or less means no preference, leaving only the table's codes
        /// to decide.
        /// </summary>
        private static int lUserQuality = 0;
        /// <summary>
        /// Format codes with descriptions; only the keys are read, as the set of codes
        /// getURLFromMap accepts.
        /// </summary>
        private static Dictionary<int, string> resolutions;

        public Youtuber(int UserQuality)
        {
            resolutions = new Dictionary<int,string>();
            lUserQuality = UserQuality;
            resolutions.Add(13,"3GP - Low Quality");
            resolutions.Add(17,"3GP - Medium Quality - 176x144");
            resolutions.Add(36,"3GP - High Quality - 320x240");
            resolutions.Add(5,"FLV - Low Quality - 400x226");
            resolutions.Add(6,"FLV - Medium Quality - 640x360");
            resolutions.Add(34,"FLV - Medium Quality - 640x360");
            resolutions.Add(35,"FLV - High Quality - 854x480");
            resolutions.Add(43,"WEBM - Low Quality - 640x360");
            resolutions.Add(44,"WEBM - Medium Quality - 854x480");
            resolutions.Add(45,"WEBM - High Quality - 1280x720");
            resolutions.Add(18,"MP4 - Medium Quality - 480x360");
            resolutions.Add(22,"MP4 - High Quality - 1280x720");
            resolutions.Add(37,"MP4 - High Quality - 1920x1080");
            resolutions.Add(38,"MP4 - High Quality - 4096x230");  
            // Rebuilds the table in descending key order, so for each entry getURLFromMap tries
            // the codes from 45 down to 5.
            resolutions = resolutions.OrderByDescending(keyItem => keyItem.Key).ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value);
        }

        private string getDownloadURLForVideo(string url, string fileName)
        {
            string id = Regex.Match(url, @"(?:youtube\.com\/(?:[^\/]+\/.+\/|(?:v|e(?:mbed)?)\/|.*[?&amp;]v=)|youtu\.be\/)([^&quot;&amp;?\/ ]{11})").Groups[1].Value;
            return "";
        }

        /// <summary>
        /// Returns the download address, or an empty string with error set. error gets the site's
        /// reason text when the reply carries one, or the exception message when the request or
        /// parsing throws. error is empty whenever neither happened, even if no format matched and
        /// the address is empty.
        /// </summary>
        public string getDownloadURL(string videoId, out string error)
        {
            videoID = videoId;
            string filepath = "";

            WebRequest req = WebRequest.Create("http://www.youtube.com/get_video_info?&video_id=" + videoId);
            req.Method = "Get";

            try
            {
                using (Stream s = req.GetResponse().GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(s))
                    {
                        string reason = "";
                        string url_maps = "";

                        // The reply is a query string split into key=value pairs, and scanning
                        // stops at the first url_encoded_fmt_stream_map or reason key. The stream
                        // map stays encoded here because getURLFromMap decodes it. A pair with no
                        // '=' makes Substring throw, which lands in the catch below.
                        string[] nvc = sr.ReadToEnd().Split('&');

                        for (int i = 0; i < nvc.Length; i++)
                        {
                            if (nvc[i] != null)
                            {
                                string key = nvc[i].Substring(0, nvc[i].IndexOf("="));
                                string value = nvc[i].Substring(key.Length + 1);
                                if (key.Equals("url_encoded_fmt_stream_map"))
                                {
                                    url_maps = value;
                                    break;
                                }
                                else if (key.Equals("reason"))
                                {
                                    url_maps = value;
                                    url_maps = HttpUtility.UrlDecode(url_maps, System.Text.Encoding.UTF8);
                                    // Only the text before the first <br/> becomes the reason, or
                                    // the whole text when it has no <br/>.
                                    int indx = url_maps.IndexOf("<br/>");
                                    reason = indx >= 0 ? url_maps.Substring(0, indx) : url_maps;
                                    break;
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(reason))
                        {
                            error = reason;
                            return "";
                        }

                        filepath = getURLFromMap(url_maps);
                        error = "";
                        return filepath;
                    }
                }
            }
            catch (System.Exception ex)
            {
                error = ex.Message;
                return filepath;
            }
        }

        /// <summary>
        /// Decodes the map once and splits it on commas into one entry per format; each entry is
        /// itself an &amp;-separated parameter list. With no preference, entries are checked in map
        /// order and the first whose itag matches a table key wins: an entry with itag 22 returns
        /// its url when the key loop reaches 22. With a preference (lUserQuality positive), the
        /// entry with that itag wins wherever it stands in the map, and the first entry of a table
        /// code is returned only when none has it. Any exception ends the search with an empty
        /// result.
        /// </summary>
        private string getURLFromMap(string url_map)
        {
            //Finds available download urls
            string correctUrl = "";
            string firstUrl = "";
            try
            {
                url_map = HttpUtility.UrlDecode(url_map, System.Text.Encoding.UTF8);
                string[] urlParts = url_map.Split(',');

                for (int i = 0; i < urlParts.Length; i++)
                {
                    if (urlParts[i] != null)
                    {
                        string[] finalUrls = urlParts[i].Split('&');

                        foreach (string finalUrl in finalUrls)
                        {
                            if (finalUrl.StartsWith("itag"))
                            {
                                // The itag parameter is decoded and its value is taken after '='.
                                // A non-numeric value makes Convert.ToInt32 throw, which the outer
                                // catch turns into an empty result.
                                int itag = Convert.ToInt32(HttpUtility.UrlDecode(finalUrl, System.Text.Encoding.UTF8).Split('=')[1]);
                                foreach (int key in resolutions.Keys)
                                {
                                    // This check runs inside the key loop, so a preferred code is
                                    // accepted on the first pass even when it is not in the table.
                                    // If that entry has no usable url, the loop keeps comparing
                                    // the same itag against the remaining table keys.
                                    if (lUserQuality > 0 && itag.Equals(lUserQuality))
                                    {
                                        correctUrl = getFormatURL(urlParts[i]);
                                        if (string.IsNullOrEmpty(correctUrl))
                                        {
                                            correctUrl = SetQuality(itag, key, urlParts[i]);
                                            continue;
                                        }
                                        return correctUrl;
                                    }
                                    correctUrl = SetQuality(itag, key, urlParts[i]);
                                    if (!string.IsNullOrEmpty(correctUrl))
                                    {
                                        if (lUserQuality <= 0)
                                            return correctUrl;
                                        if (string.IsNullOrEmpty(firstUrl))
                                            firstUrl = correctUrl;
                                    }
                                }

                            }
                        }
                    }
                }
                return firstUrl;
            }
            catch (Exception)
            {

            }
            return "";
        }

        /// <summary>
        /// Returns the value of the first parameter whose name starts with url, decoded twice on
        /// top of the whole map's earlier decode; only the text between the first and second '=' is
        /// used. A parameter that throws, such as one with no '=', is skipped, and with no url
        /// parameter the result is empty.
        /// </summary>
        private string getFormatURL(string urlParts)
        {
            string[] finalUrls = urlParts.Split('&');
            string correctUrl = "";

            foreach (string finalUrl in finalUrls)
            {
                if (finalUrl.StartsWith("url"))
                {
                    try
                    {
                        correctUrl = HttpUtility.UrlDecode(HttpUtility.UrlDecode(finalUrl.Split('=')[1], System.Text.Encoding.UTF8), System.Text.Encoding.UTF8);
                        break;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            return correctUrl;
        }

        /// <summary>
        /// Returns the entry's url only when the two format codes are equal and an empty string
        /// otherwise: itag 18 against key 22 gives an empty string, against key 18 the entry's url.
        /// </summary>
        private string SetQuality(int argQuality,int CompareTo,string Url)
        {
            string correctUrl = "";
            if (argQuality.Equals(CompareTo))
            {
                correctUrl = getFormatURL(Url);
            }

            return correctUrl;
        }
    }
}

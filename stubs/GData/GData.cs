/*
 * Stand-in for Google's GData .NET client library, which no package registry serves: only what
 * ParserTube calls. It does the real work: YouTubeRequest.Get fetches the Atom feed at the query's
 * address (asking for PageSize entries), each entry becomes a Video with its watch-page link, and
 * with AutoPaging on the feed follows its "next" links while its entries are enumerated. An
 * address that answers with a single entry gives a feed of one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Google.GData.Client
{
    public class FeedQuery
    {
        public FeedQuery(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; private set; }
    }

    public class Feed<T> where T : Google.YouTube.Video, new()
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private readonly XElement first;
        private readonly bool autoPaging;

        internal Feed(string address, bool autoPaging)
        {
            first = Load(address);
            this.autoPaging = autoPaging;
        }

        public IEnumerable<T> Entries
        {
            get
            {
                XElement root = first;
                while (root != null)
                {
                    IEnumerable<XElement> entries = root.Name == Atom + "entry" ? new[] { root } : root.Elements(Atom + "entry");
                    foreach (XElement entry in entries)
                    {
                        string href = Link(entry, "alternate");
                        if (href != null)
                            yield return new T { WatchPage = new Uri(href) };
                    }
                    string next = autoPaging ? Link(root, "next") : null;
                    root = next != null ? Load(next) : null;
                }
            }
        }

        private static string Link(XElement element, string rel)
        {
            XElement link = element.Elements(Atom + "link").FirstOrDefault(l => (string)l.Attribute("rel") == rel);
            return link == null ? null : (string)link.Attribute("href");
        }

        private static XElement Load(string address)
        {
            using (WebClient client = new WebClient())
            {
                return XDocument.Parse(client.DownloadString(address)).Root;
            }
        }
    }
}

namespace Google.GData.YouTube
{
    public class YouTubeRequestSettings
    {
        public YouTubeRequestSettings(string applicationName, string developerKey)
        {
            ApplicationName = applicationName;
            DeveloperKey = developerKey;
        }

        public string ApplicationName { get; private set; }
        public string DeveloperKey { get; private set; }
        public int PageSize { get; set; }
        public bool AutoPaging { get; set; }
    }

    public class YouTubeRequest
    {
        private readonly YouTubeRequestSettings settings;

        public YouTubeRequest(YouTubeRequestSettings settings)
        {
            this.settings = settings;
        }

        public Google.GData.Client.Feed<T> Get<T>(Google.GData.Client.FeedQuery query) where T : Google.YouTube.Video, new()
        {
            string address = query.Uri;
            if (settings.PageSize > 0)
                address += (address.Contains("?") ? "&" : "?") + "max-results=" + settings.PageSize;
            return new Google.GData.Client.Feed<T>(address, settings.AutoPaging);
        }
    }
}

namespace Google.YouTube
{
    public class Video
    {
        public Uri WatchPage { get; set; }
    }
}

// Runs one of the library's tools with the caller's arguments, for example:
//   VidpushTools.exe similar cats
// Run it through stubs/run.sh, as the README shows, to reach the stand-in's services.
using System;
using System.Collections.Generic;
using System.Linq;
using AlneTia;
using RenbeNo;

class Program
{
    /// <summary>
    /// args[0] names the command and args[1] is its main argument; both are empty when absent.
    /// Known commands return 0, while an unknown or missing command prints the usage line and
    /// returns 1.
    /// </summary>
    static int Main(string[] args)
    {
        string command = args.Length > 0 ? args[0] : "";
        string arg = args.Length > 1 ? args[1] : "";
        var parser = new ParserTube();
        // Commands that only set Parameters and call a parser method print nothing themselves;
        // their output comes from this handler when the parser raises Finished.
        parser.Finished += () => Console.WriteLine("result: " + Describe(parser.Result));
        // Progress is not printed, so Updated gets an empty handler.
        parser.Updated += () => { };
        switch (command)
        {
            // The optional count in args[2] is 20 when absent, and int.Parse throws on a
            // non-number.
            case "top": Print(parser.GetTopVideosForKeyword(arg, "relevance", args.Length > 2 ? int.Parse(args[2]) : 20).Select(v => v.VideoID + "  " + v.ViewCount + "  " + v.Title)); break;
            case "search": parser.Parameters = new Dictionary<string, object> { { "keyword", arg } }; parser.GetVideosForKeyword(); break;
            case "newest": Print(parser.GetVideosForKeywordNoThread(arg).Entries.Select(v => v.WatchPage.AbsoluteUri)); break;
            // Ids are comma-separated, so "a,b" becomes two VideoInfo objects that hold only
            // VideoID.
            case "stats": Print(parser.GetVideosStats(arg.Split(',').Select(id => new ParserTube.VideoInfo { VideoID = id }).ToList()).Select(v => v.VideoID + "  " + v.ViewCount + "  " + v.Category)); break;
            case "tags": Print(ParserTube.GetVideoKeywords(arg)); break;
            case "details": parser.Parameters = new Dictionary<string, object> { { "videoid", arg } }; parser.GetVideoDetails(); break;
            case "watchtags": Print(WorkerSearcher.GetVideoKeywords(arg)); break;
            // The channel string is fetched twice, once for printing and once to look up its
            // views.
            case "channel": Console.WriteLine(parser.GetChannelString(arg) + "  views: " + parser.GetChannel(parser.GetChannelString(arg))); break;
            case "user": var info = parser.GetUserInfo(arg); Console.WriteLine(info.SubscriberCount + " subscribers, " + info.TotalVidViews + " upload views, " + info.ViewCount + " views"); Print(info.Videos.Entries.Select(v => v.WatchPage.AbsoluteUri)); break;
            // rank needs a video id in args[2], failing with an index error without it. maxLimit
            // is passed as a string and defaults to "100".
            case "rank": parser.Parameters = new Dictionary<string, object> { { "keyword", arg }, { "videoid", args[2] }, { "maxLimit", args.Length > 3 ? args[3] : "100" } }; parser.GetVideoRank(); break;
            case "rankpages": parser.Parameters = new Dictionary<string, object> { { "keyword", arg }, { "videoid", args[2] } }; parser.GetVideoRankParse(); break;
            case "similar": parser.Parameters = new Dictionary<string, object> { { "keyword", arg } }; parser.GetSimilarKeywords(); break;
            // Every argument after the command becomes one keyword.
            case "google": parser.Parameters = new Dictionary<string, object> { { "keywords", args.Skip(1).Select(k => new ParserTube.Keyword { Title = k }).ToList() } }; parser.CheckVidOnPage1NoThread(); break;
            case "backlinks": int total; var links = parser.GetBacklinks(arg, out total); Console.WriteLine(total + " backlinks"); Print(links.Select(l => l.URL + "  " + l.Title)); break;
            case "videoid": Console.WriteLine(ParserTube.GetVideoIDFromUrl(arg)); break;
            case "shorten": Console.WriteLine(FBJeetLib.ShortenURL(arg)); break;
            // The optional number in args[2] goes to the Youtuber constructor, 0 when absent. The
            // returned address and the error text print together on one line.
            case "download": string error; Console.WriteLine(new Youtuber(args.Length > 2 ? int.Parse(args[2]) : 0).getDownloadURL(arg, out error) + error); break;
            default:
                Console.WriteLine("usage: VidpushTools top|search|newest|stats|tags|details|watchtags|channel|user|rank|rankpages|similar|google|backlinks|videoid|shorten|download ARGUMENTS");
                return 1;
        }
        return 0;
    }

    static void Print(IEnumerable<string> lines)
    {
        foreach (string line in lines)
            Console.WriteLine(line);
    }

    /// <summary>
    /// A feed becomes one watch address per line, similar keywords one line each with their broad,
    /// phrase and exact volumes, and a bool list one comma-separated line. Anything else goes
    /// through Convert.ToString, which gives an empty string for null.
    /// </summary>
    static string Describe(object result)
    {
        if (result is Google.GData.Client.Feed<Google.YouTube.Video> feed)
            return string.Join(Environment.NewLine, feed.Entries.Select(v => v.WatchPage.AbsoluteUri));
        if (result is List<ParserTube.KeywordSimilar> keywords)
            return string.Join(Environment.NewLine, keywords.Select(k => k.Keyword + "  broad " + k.Volume_Broad + ", phrase " + k.Volume_Phrase + ", exact " + k.Volume_Exact));
        if (result is List<bool> found)
            return string.Join(", ", found);
        return Convert.ToString(result);
    }
}

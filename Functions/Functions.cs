/*
 * Small text helpers shared by the search, parsing and database code: URL encoding for query
 * strings, fitting a keyword list into a column's length, a relative publish time for display,
 * and the list type that keyword results are collected in.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Functions
{
    public static class Extensions
    {
        /// <summary>
        /// Encodes the text for use as a query string value ("cat videos" gives "cat+videos").
        /// </summary>
        public static string URLEncode(this string text)
        {
            return HttpUtility.UrlEncode(text);
        }

        /// <summary>
        /// Returns the text cut to at most limit characters, ending on a whole word or keyword
        /// (the cut falls on the last comma or space within the limit). Null stays null.
        /// </summary>
        public static string GetWordInLimit(this string text, int limit)
        {
            if (text == null || text.Length <= limit)
                return text;
            int cut = text.LastIndexOfAny(new char[] { ',', ' ' }, limit);
            return (cut > 0 ? text.Substring(0, cut) : text.Substring(0, limit)).TrimEnd(',', ' ');
        }
    }

    public static class Functions
    {
        /// <summary>
        /// Describes how long ago the date was, such as "3 hours ago" or "1 day ago".
        /// </summary>
        public static string GetRelativeTime(DateTime date)
        {
            TimeSpan span = DateTime.Now - date;
            if (span.TotalMinutes < 1)
                return "just now";
            if (span.TotalHours < 1)
                return Ago((int)span.TotalMinutes, "minute");
            if (span.TotalDays < 1)
                return Ago((int)span.TotalHours, "hour");
            if (span.TotalDays < 30)
                return Ago((int)span.TotalDays, "day");
            if (span.TotalDays < 365)
                return Ago((int)(span.TotalDays / 30), "month");
            return Ago((int)(span.TotalDays / 365), "year");
        }

        private static string Ago(int count, string unit)
        {
            return count + " " + unit + (count == 1 ? "" : "s") + " ago";
        }
    }

    /// <summary>
    /// The list that keyword results are gathered in.
    /// </summary>
    public class SortableList<T> : List<T>
    {
    }
}

/*
 * Checks that the build output folder holds every HTML screen the forms load, and that each row
 * template holds the placeholders its list fills in. ScreenPath builds each path the same way for
 * both tests, so a screen left out of the output fails only its own case.
 */
using System;
using System.IO;
using Xunit;

namespace Vidpush.Tests
{
    /// <summary>
    /// The HTML screens that Main, AppManager and FBAppDetails load ship beside the program.
    /// </summary>
    public class ScreensTests
    {
        /// <summary>
        /// TrimEnd drops any trailing slash or backslash from BaseDirectory before SCREEN_PATH and
        /// the name are appended as they stand.
        /// </summary>
        static string ScreenPath(string name)
        {
            // As Globals.GetFilePath builds it, from the folder the program was built to.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + ZalvaRia.Globals.SCREEN_PATH + name;
        }

        [Theory]
        [InlineData(@"main\sidebar.htm")]
        [InlineData(@"main\index.htm")]
        [InlineData(@"main\videolist.htm")]
        [InlineData(@"main\videopostinglist.htm")]
        [InlineData(@"main\errorlist.html")]
        [InlineData(@"main\preferences.htm")]
        [InlineData(@"main\addurl.html")]
        [InlineData(@"main\facebookerror.htm")]
        [InlineData(@"main\changefbappdetails.htm")]
        [InlineData(@"FBAppDetails\appmanager.htm")]
        [InlineData(@"FBAppDetails\fbappdetails.htm")]
        public void ScreenShipsBesideTheProgram(string name)
        {
            // The screen's name is the failure message, so a failing case says which file is
            // missing.
            Assert.True(File.Exists(ScreenPath(name)), name);
        }

        [Theory]
        [InlineData(@"main\videolisttable.htm", "[vidtitle] [vidthumbnail] [viddescription] [viddate] [vidviews] [vidid] [vidurl] [autohide] [vidkeywords]")]
        [InlineData(@"main\videopostingtable.htm", "[vidtitle] [vidthumbnail] [viddescription] [viddate] [vidviews] [vidid] [vidurl] [autohide] [vidkeywords]")]
        [InlineData(@"main\errorlisttable.html", "[vidtitle] [vider] [vidid] [vidurl] [vidpost] [posttime]")]
        public void RowTemplateHoldsThePlaceholdersItsListReplaces(string name, string placeholders)
        {
            string template = File.ReadAllText(ScreenPath(name));
            // The list is split on spaces into single placeholders, and each must appear in the
            // template exactly as written with its brackets, for example "[vidid]".
            foreach (string placeholder in placeholders.Split(' '))
                Assert.Contains(placeholder, template);
        }
    }
}

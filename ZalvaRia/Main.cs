/*
 * Runs the application's main window, which shows two embedded web browsers: a sidebar that lists
 * the stored pages and a content area that renders HTML screens for video lists, settings, the
 * error list, the posting queue and adding a URL. The class is exposed to page scripts through
 * ObjectForScripting, so its public methods are called from the HTML, and the HTML's own functions
 * are called back through InvokeScript. Most screens load in two steps: a method such as ShowPage
 * sets _page, the paging counters and the mode flags, then navigates, and
 * content_DocumentCompleted fills the loaded document, choosing by its title. Those fields must
 * therefore be set before Navigate is called. Data is read and written through VideoDB, and
 * posting runs on the thread pool through WorkerPoster.MakePost. A user close hides the window to
 * the tray unless LetClose has been cleared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AlneTia;
using Page = AlneTia.FBJeetLib.Page;
using Video = AlneTia.FBJeetLib.Video;
using Authentication = AlneTia.FBJeetLib.Authentication;
using ZalvaRia.Properties;
using System.ComponentModel;
using System.Threading;
using System.Text;
using mshtml;
using System.IO;
using RenbeNo;

namespace ZalvaRia
{
    [ComVisible(true)]
    public partial class Main : Form
    {
        /// <summary>
        /// Display time in milliseconds for the tray balloon shown when the window is hidden
        /// instead of closed.
        /// </summary>
        private const int NOTIFY_BALLOON_TIME = 1500;
        /// <summary>
        /// The page whose screens are currently shown. ShowPage, ShowPostingPage and AddNewPage set
        /// it, and DelPage sets it to null. Nearly every script-callable method reads it, so a page
        /// has to be selected before those methods run.
        /// </summary>
        private Page _page;
        /// <summary>
        /// CurPage is the 1-based page number of the unposted-video list. TotalPage is its page
        /// count, computed in ShowPage before navigating and read once videolist.htm has loaded.
        /// </summary>
        private int CurPage;
        private int TotalPage;
        /// <summary>
        /// Page count and current page number for the error list, set by ShowErrorList and used by
        /// ShowList.
        /// </summary>
        private int TotalPageError;
        private int CurPageError;
        /// <summary>
        /// Page count and current page number for the posting queue, set by ShowPostingPage and
        /// used by ShowUnpostedVideosForPosting.
        /// </summary>
        private int TotalPostingPage;
        private int CurPostingPage;
        /// <summary>
        /// Set in SaveSettings according to whether any channels or playlists were saved for the
        /// page.
        /// </summary>
        public bool IsChannel = false;
        public bool IsPlaylist = false;
        /// <summary>
        /// When true, a user-initiated close is cancelled and the window goes to the tray. Exitall
        /// clears it so that its Close call passes FormClosing, and DoInit sets it back to true.
        /// </summary>
        private bool LetClose = true;
        /// <summary>
        /// When _ShowAllVideo is false, this chooses between the search-results query (true) and
        /// the top-results query (false) for both the count and the list.
        /// </summary>
        private bool _isSearchVideos = false;
        /// <summary>
        /// Takes precedence over _isSearchVideos. ShowPage sets it from its IsAll argument, and
        /// paging passes it back to ShowPage so the mode survives page changes.
        /// </summary>
        private bool _ShowAllVideo = false;
        /// <summary>
        /// The most recent total computed by ShowPage, ShowErrorList or ShowPostingPage, written
        /// into the totalresults element of the next list screen that loads.
        /// </summary>
        private int _TotalVideos = 0;
        private Dictionary<int,Video> _videos=null;
        public Main()
        {
            InitializeComponent();
        }

        #region Events

        #region Window events
        private void Main_Load(object sender, EventArgs e)
        {
            Icon = Globals.Splash.Icon;
            // Both browsers get this form as their script object before DoInit navigates them, so
            // the loaded pages can call the public methods as soon as they run.
            sidebox.ObjectForScripting = this;
            content.ObjectForScripting = this;
            // The window size is restored before the browsers load, so the first layout uses the
            // saved size.
            SetFormLastSize();
            DoInit();
        }

        #endregion

        #endregion

        #region UI and Settings

        /// <summary>
        /// Runs two dialogs in order and stops at the first that fails: first the app manager, then
        /// the add-page dialog. The result is true only when both succeed.
        /// </summary>
        public bool AddNewFBAppWithAppmanager()
        {
            bool result = ShowAppManagerForm();
            if (!result) return result;
            result = AddPage();
            if (!result) return result;
            return true;
        }

        /// <summary>
        /// Called from the sidebar warning icon with a page ID, or with an empty ID to add a new
        /// page. If the detail dialog is cancelled, the sidebar is reloaded unchanged.
        /// </summary>
        public void AddNewApp(string pageid)
        {
            bool result = ShowAppDetailForm(pageid);
            if (!result)
            {
                sidebox.Navigate(Globals.GetFilePath(@"main\sidebar.htm"));
                return;
            }
            // With no page ID, the new app is followed by the full add-page flow. With an ID, the
            // existing page is authorised again through PopulateOAuth.
            if (string.IsNullOrEmpty(pageid))
            {
                result = AddPage();
                sidebox.Navigate(Globals.GetFilePath(@"main\sidebar.htm"));
            }
            else
            {
                // PopulateOAuth reloads the sidebar itself on the paths where it finds the app and
                // succeeds, so the reload here is needed only when it returns false.
                if(!PopulateOAuth(pageid))
                    sidebox.Navigate(Globals.GetFilePath(@"main\sidebar.htm"));
            }
            if (!result) return;
        }

        /// <summary>
        /// Returns true for OK from the app manager. Abort from the manager opens the app-detail
        /// dialog, stored in Globals.FBAppDetails, and OK from that dialog also counts. Any other
        /// result gives false.
        /// </summary>
        public bool ShowAppManagerForm()
        {
            bool result = false;
            AppManager _man = new AppManager();
            DialogResult res=_man.ShowDialog(this);
            if (res == DialogResult.OK) result = true;
            if (res == DialogResult.Abort)
            {
                Globals.FBAppDetails = new FBAppDetails();
                if (Globals.FBAppDetails.ShowDialog(this) == DialogResult.OK) result = true;
            }
            // The manager dialog is disposed after ShowDialog returns, because a form shown
            // modally is not disposed when it closes.
            _man.Dispose();
            return result;
        }

        /// <summary>
        /// With an empty ID, the dialog opens on a blank Page. Otherwise it opens on the stored
        /// page, and its title names the page's screen name when there is one.
        /// </summary>
        public bool ShowAppDetailForm(string pageid)
        {
            bool result = false;
            Page p = new Page();
            if (!string.IsNullOrEmpty(pageid))
                p = VideoDB.GetPage(pageid);
            Globals.FBAppDetails = new FBAppDetails(p);
            if(!string.IsNullOrEmpty(p.FBScreenName))
                Globals.FBAppDetails.Text = "FB App Details for" + p.FBScreenName;
            if (Globals.FBAppDetails.ShowDialog(this) == DialogResult.OK)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The flag is passed to the AddPage dialog, and PopulateOAuth passes true after it has
        /// filled Globals.lastApp. The result comes from the dialog's Result property after the
        /// modal window closes. Any exception is shown as an error message and gives false.
        /// </summary>
        public bool AddPage(bool argonlyouth=false)
        {
            bool result = false;
            try
            {
                Globals.AddPage = new AddPage(argonlyouth);
                Globals.AddPage.ShowDialog(this);
                if (Globals.AddPage.Result)
                {
                    result = true;
                }
            }
            catch
            {
                MessageBox.Show("Unexpected Error occured while processing request. Please try again later.",
                                    "Add Page",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
            }

            return result;
        }

        /// <summary>
        /// Dispatches on the feature name, and any unrecognised name is allowed. Each of the four
        /// helpers below returns true, so every call yields true and showMessage has no effect on
        /// the result.
        /// </summary>
        public bool GetVariantAllowed(string feature,bool showMessage=true)
        {   
            if (feature == "AddPage")
            {
                return GetVariantAddPageAllowed();
            }
            else if (feature == "AddChannel")
            {
                return GetVariantAddChannelAllowed(showMessage);
            }
            else if (feature == "AddPlaylist")
            {
                return GetVariantAddpalylistAllowed(showMessage);
            }
            else if (feature == "AutoPost")
            {
                return GetVariantAutoPostAllowed(showMessage);
            }
            else
                return true;
        }

        public bool GetVariantAddPageAllowed()
        {
            return true;
        }

        public bool GetVariantAddChannelAllowed(bool showMessage)
        {
            return true;
        }

        public bool GetVariantAddpalylistAllowed(bool showMessage)
        {
            return true;
        }

        public bool GetVariantAutoPostAllowed(bool showMessage)
        {
            return true;
        }

        /// <summary>
        /// The first check passes for every input, because GetVariantAddPageAllowed returns true.
        /// The sidebar is reloaded whether the dialogs succeed or not, so it reflects the stored
        /// pages.
        /// </summary>
        public void AddNewPage()
        {
            if (!GetVariantAllowed("AddPage")) return;            
            if (AddNewFBAppWithAppmanager())
            {
                // Pending window messages are processed after the dialogs close, before the newest
                // page is read from the database.
                Application.DoEvents();
                string _pageid = VideoDB.GetNewestPageID();
                if (!string.IsNullOrEmpty(_pageid))
                {
                    // The page that was just added becomes the current page for the
                    // script-callable methods.
                    _page = VideoDB.GetPage(_pageid);
                    sidebox.Navigate(Globals.GetFilePath(@"main\sidebar.htm"));
                }
            }
            else
                sidebox.Navigate(Globals.GetFilePath(@"main\sidebar.htm"));
        }

        /// <summary>
        /// Repairs a page's Facebook authorisation. With no stored apps at all, it does nothing and
        /// returns true. A page with no AppID, or an app record that is missing or has no FBAppID,
        /// gives false. An app with no access token is authorised again through AddPage(true).
        /// Otherwise the stored token is exchanged for a refresh token.
        /// </summary>
        public bool PopulateOAuth(string pageid)
        {
            if (VideoDB.GetApiCount() > 0)
            {
                Page p = VideoDB.GetPage(pageid);
                if (string.IsNullOrEmpty(p.AppID)) return false;
                Authentication app=VideoDB.GetAPIProperty(p.AppID);
                if (app != null && app.FBAppID != null)
                {
                    if (string.IsNullOrEmpty(app.FacebookAccessToken))
                    {
                        // Globals.lastApp is filled with this app's ID and secret before
                        // AddPage(true) runs, so it holds them while that dialog is open.
                        Globals.lastApp = new Authentication();
                        Globals.lastApp.FBAppID = app.FBAppID;
                        Globals.lastApp.FBAppSecret = app.FBAppSecret;
                        Globals.lastApp.CreateDate = DateTime.Now;
                        Globals.lastApp.IsActive = true;
                        if (!AddPage(true))
                        {
                            return false;
                        }
                        sidebox.Navigate(Globals.GetFilePath(@"main\sidebar.htm"));
                        return true;
                    }
                    string refreshToken = FacebookAPI.GetRefreshToken(app.FBAppID, app.FBAppSecret, app.FacebookAccessToken);
                    // An empty result, or one shorter than 20 characters, is treated as a failed
                    // exchange and leads to the same re-authorisation through AddPage(true) as a
                    // missing token.
                    if (string.IsNullOrEmpty(refreshToken) || refreshToken.Length<20)
                    {
                        Globals.lastApp = new Authentication();
                        Globals.lastApp.FBAppID = app.FBAppID;
                        Globals.lastApp.FBAppSecret = app.FBAppSecret;
                        Globals.lastApp.CreateDate = DateTime.Now;
                        Globals.lastApp.IsActive = true;
                        if (!AddPage(true))
                        {
                            return false;
                        }
                    }
                    else
                    {                        
                        Globals.lastApp = new Authentication();
                        // A usable refresh token is stored as Success_Code, registered in Globals
                        // and saved, so the sidebar check in LoadSidebar can find it.
                        app.Success_Code = refreshToken;
                        Globals.lastApp = app;
                        Globals.AddAuth(app);
                        VideoDB.UpdateOauthAPI(app);
                    }
                    sidebox.Navigate(Globals.GetFilePath(@"main\sidebar.htm"));
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Navigating the sidebar raises sidebox_DocumentCompleted, which rebuilds the page list
        /// from the database.
        /// </summary>
        public void RefreshSideBar()
        {
            sidebox.Navigate(Globals.GetFilePath(@"main\sidebar.htm"));
        }

        /// <summary>
        /// Loads every stored app into Globals.dictOAuth before navigating the sidebar, because
        /// LoadSidebar reads that dictionary once the sidebar finishes loading. It then starts the
        /// search and posting background tasks. An exception in any step skips the steps after it
        /// and is not reported.
        /// </summary>
        private void DoInit()
        {
            try
            {
                LetClose = true;
                Globals.dictOAuth = VideoDB.GetAllAPI();
                sidebox.Navigate(Globals.GetFilePath(@"main\sidebar.htm"));
                content.Navigate(Globals.GetFilePath(@"main\index.htm"));
                Globals.StartAutoTasks();
                Globals.StartAutoPostingTasks();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// After the user confirms, the current page is deleted and DoInit reloads both browsers
        /// and restarts the background tasks. Choosing No changes nothing.
        /// </summary>
        public void DelPage()
        {
            DialogResult res = MessageBox.Show("Do you really want to delete this page?", "Delete Page", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (res == System.Windows.Forms.DialogResult.Yes)
            {
                VideoDB.DeletePage(_page.PageID);
                _page = null;
                DoInit();
            }
        }

        /// <summary>
        /// Process.Start on a URL opens it in the system's default handler for that address.
        /// </summary>
        public void OpenBrowser(string url)
        {
            System.Diagnostics.Process.Start(url);
        }

        /// <summary>
        /// Clears the stored error flag, so ShowPage stops routing to facebookerror.htm, and shows
        /// the same page number and mode again.
        /// </summary>
        public void TwitErrorDone()
        {
            _page.FacebookError = false;
            VideoDB.SavePage(_page);
            ShowPage(_page.PageID,CurPage,_ShowAllVideo);
        }
        #endregion

        #region Sidebox Load

        /// <summary>
        /// Builds one list item for each stored page and replaces the contents of the sidebar's
        /// pageslist element. When no pages are stored, the element is left as the static HTML has
        /// it.
        /// </summary>
        private void LoadSidebar()
        {
            List<Page> _pages = VideoDB.GetAllPages();
            StringBuilder _html = new StringBuilder();
            if (_pages != null && _pages.Count > 0)
            {
                foreach (Page item in _pages)
                {
                    string firstword = "";
                    // A name with spaces becomes up to three upper-case initials: "daily cat
                    // videos now" gives "DCVN", cut to "DCV". RemoveEmptyEntries drops the empty
                    // words that double spaces would produce, whose Substring(0, 1) would throw.
                    if (!string.IsNullOrEmpty(item.FBScreenName) && item.FBScreenName.Contains(" "))
                    {
                        firstword = string.Join("", item.FBScreenName.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Substring(0, 1))).ToUpper();
                        if (firstword.Length > 3) firstword = firstword.Substring(0, 3);
                    }
                    else
                    {
                        // A one-word name gives its first letter, so "music" gives "M". An empty
                        // name leaves the badge blank.
                        if (!string.IsNullOrEmpty(item.FBScreenName))
                            firstword = item.FBScreenName.Substring(0, 1).ToUpper();
                    }
                    string oauthfailed = "";
                    // Pages whose app ID is not in the dictionary get a blank Authentication, so
                    // the checks below treat them as having no app details.
                    var app = Globals.dictOAuth.ContainsKey(item.AppID) ? Globals.dictOAuth[item.AppID] : new Authentication();
                    // A page with no app details at all gets an icon that calls the page script
                    // AddNewApp. Otherwise, a token that fails FacebookAPI.IsTokenValid gets an
                    // icon that calls PopulateOAuth.
                    if (string.IsNullOrEmpty(app.FBAppID) && string.IsNullOrEmpty(app.FBAppSecret) && string.IsNullOrEmpty(item.AppID))
                    {
                        oauthfailed = "<span onclick=\"AddNewApp('" + item.PageID + "');\" class='glyphicon glyphicon-exclamation-sign danger' title='This page not associated with facebook Apps. Click here to add New facebook App'></span>";
                    }
                    else
                    {
                        if (!FacebookAPI.IsTokenValid(app.FacebookAccessToken, app.Success_Code))
                            oauthfailed = "<span onclick=\"PopulateOAuth('" + item.PageID + "');\" class=\"glyphicon glyphicon-exclamation-sign danger\" title=\"Authorization failed with FB App ID: " + app.FBAppID + "Application may not work properly for pages associated with this App ID. click here to Authorization App\"></span>";
                    }
                    // Placeholder {0} is the initials badge and {1} is the screen name, both
                    // HTML-encoded by the Format call below. {2} is the page's Facebook address,
                    // kept in a hidden div.
                    string template = "<li id='"+item.PageID+"' onclick=\"ActivePage('" + item.PageID + "');\"><div class='imgb' title='Click to visit this page'>{0}</div><div class='hidden'>{2}</div><span class='txt' title=\"Click to show videos of " + WebUtility.HtmlEncode(item.FBScreenName) + "\">{1}</span>"+oauthfailed+"</li>";
                    template = string.Format(template, WebUtility.HtmlEncode(firstword), WebUtility.HtmlEncode(item.FBScreenName),"https://www.facebook.com/"+item.PageID);
                    _html.Append(template);
                }
                _pages = null;
                HtmlElement _div = sidebox.Document.GetElementById("pageslist");
                _div.InnerHtml = _html.ToString();
                _html = null;
            }
        }

        /// <summary>
        /// DocumentCompleted is raised for each document the sidebar loads, and only the one titled
        /// "sidebar" has the pageslist element that LoadSidebar fills.
        /// </summary>
        private void sidebox_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (sidebox.Document.Title == "sidebar")
            {
                LoadSidebar();
            }
        }
        #endregion

        public void OpenPage(string url)
        {
            System.Diagnostics.Process.Start(url);
        }

        #region Load Video List
        /// <summary>
        /// Prepares the unposted-video list for one page. It sets the mode, loads the page, counts
        /// the matching videos and navigates to videolist.htm. The list itself is drawn by
        /// content_DocumentCompleted and ShowUnpostedVideos, using CurPage, TotalPage and
        /// _TotalVideos set here.
        /// </summary>
        public void ShowPage(string ID,int curPage,bool IsAll)
        {
            if(IsAll)
                _ShowAllVideo=true;
            else
                _ShowAllVideo=false;
            TotalPage = 0;
            string _pgeid = ID;
            if (string.IsNullOrEmpty(_pgeid)) return;
            _pgeid = _pgeid.Substring(_pgeid.LastIndexOf("/") + 1);
            if (VideoDB.IsPageExisting(_pgeid))
            {
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    CurPage = curPage;
                    _page = VideoDB.GetPage(_pgeid);
                    if (_page.FacebookError)
                    {
                        content.Navigate(Globals.GetFilePath(@"main\facebookerror.htm"));
                        return;
                    }
                    // If the page has no sources and the user agrees to add some, the settings
                    // screen has already been opened, so the list is not shown.
                    if (PromptNoKeyword()) return;
                    int _totalVideo = 0;
                    // The count uses the same mode choice as ShowUnpostedVideos, so the page count
                    // matches the rows that will be listed.
                    if (_ShowAllVideo)
                        _totalVideo = VideoDB.GetUnpostedVideoCount(_page.PageID, true,true);
                    else
                    {
                        if (_isSearchVideos)
                            _totalVideo = VideoDB.GetUnpostedVideoCount(_page.PageID, true);
                        else
                            _totalVideo = VideoDB.GetUnpostedVideoCount(_page.PageID, false);
                    }
                    _TotalVideos = _totalVideo;
                    // Rounds up to whole pages. For example, 45 videos at 20 per page give 2 full
                    // pages with a remainder of 5, so 3 pages. 40 videos give exactly 2, and 0
                    // videos give 0.
                    if ((_totalVideo % VideoDB.PAGE_SIZE) > 0)
                        TotalPage = _totalVideo / VideoDB.PAGE_SIZE + 1;
                    else
                        TotalPage = _totalVideo / VideoDB.PAGE_SIZE;
                    content.Navigate(Globals.GetFilePath(@"main\videolist.htm"));
                }
                finally
                {
                    // The finally block restores the cursor on the early returns above as well.
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// return true if cancel
        /// </summary>
        /// <returns></returns>
        private bool PromptNoKeyword()
        {
            // Returns true only when the page has no keywords, channels or playlists and the user
            // chooses to open the settings. With No, it returns false and callers go on to an
            // empty list.
            if (_page.Keywords.Count == 0 && _page.Channels.Count==0 && _page.Playlists.Count==0)
            {
                DialogResult _res = MessageBox.Show("No keywords or channels have been added to this Page yet. You'll need to add keywords or channels before Vidspush can find videos on Youtube. You can add the keywords or channels in Settings.\n\nDo you want to add keywords or channels now?", "No keywords for Page", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (_res == System.Windows.Forms.DialogResult.Yes)
                {
                    ShowSettings(this, null);
                    return true;
                }
                else
                {
                    return false;
                }                    
            }
            else
                return false;
        }
        /// <summary>
        /// Switches to search mode on page 1. Navigate returns before the new document has loaded,
        /// so SearchShow is invoked on the document that is current at that moment.
        /// </summary>
        public void SearchYT()
        {
            if (!PromptNoKeyword())
            {
                _isSearchVideos = true;
                ShowPage(_page.PageID, 1,false);
            }
            content.Document.InvokeScript("SearchShow");
        }

        /// <summary>
        /// Runs the keyword, channel and playlist searches for the current page, in that order,
        /// unless the prompt sent the user to the settings.
        /// </summary>
        public void SearchYTWithThread()
        {
            if (!PromptNoKeyword())
            {
                FBJeetLib.SearchForPageUpdates(_page);
                FBJeetLib.SearchForChannelUpdates(_page);
                FBJeetLib.SearchForPlaylistUpdates(_page);
            }
        }

        /// <summary>
        /// Same flow as SearchYT, but in top-results mode and with the FindtopShow script.
        /// </summary>
        public void FindTop()
        {
            if (!PromptNoKeyword())
            {
                _isSearchVideos = false;
                ShowPage(_page.PageID, 1, false);
            } 
            content.Document.InvokeScript("FindtopShow");
        }

        public void FindTopWiththread() {
            if (!PromptNoKeyword())
            {
                FBJeetLib.SearchForTopVids(_page);
            }
        }

        /// <summary>
        /// Shows page 1 of the all-videos mode. A user who is sent to the settings gets no list.
        /// </summary>
        public void DoRefresh()
        {
            if (!PromptNoKeyword())
            {
                ShowPage(_page.PageID, 1, true);
            }            
        }

        /// <summary>
        /// The video is only marked hidden, not removed, and the page script DelVideo then removes
        /// its row from the list on screen.
        /// </summary>
        public void DeleteVideo(int videoid)
        {
            Video v=VideoDB.GetVideoFromID(videoid);            
            v.IsHide = true;
            VideoDB.SaveVideo(v);
            v = null;
            content.Document.InvokeScript("DelVideo", new object[] { videoid });
        }

        /// <summary>
        /// Marks the video as hidden, failed and posted, so it no longer counts as unposted, and
        /// tells the page through its SaveVideo script.
        /// </summary>
        public void HideVideo(int videoid)
        {
            Video v = VideoDB.GetVideoFromID(videoid);
            v.IsHide = true;
            v.IsError = true;
            v.Posted = true;
            VideoDB.SaveVideo(v);
            v = null;
            content.Document.InvokeScript("SaveVideo", new object[] { videoid });
        }

        /// <summary>
        /// Clears all three flags and marks the video as queued. It then removes the ID from the
        /// posted list in Globals, so PostVideo can post it again.
        /// </summary>
        public void TryAgainVideo(int videoid)
        {
            Video v = VideoDB.GetVideoFromID(videoid);
            v.IsHide = false;
            v.IsError = false;
            v.Posted = false;
            v.IsPostingVideo = true;
            VideoDB.SaveVideo(v);
            Globals.RemovePostedVideo(v.ID);
            PostVideo(videoid);
            content.Document.InvokeScript("PostedVideo", new object[] { videoid });
        }

        /// <summary>
        /// Queues WorkerPoster.MakePost on the thread pool with the boxed video ID, then records
        /// the page's timing. For example, with a PostGap of 30 at 10:00, NextUpdateOn becomes
        /// 10:30. The post runs alongside these database updates.
        /// </summary>
        public void PostVideo(int videoid)
        {
            Page p = VideoDB.GetPageFromVideoID(videoid);
            Action<object> code = new Action<object>(WorkerPoster.MakePost);
            ThreadPool.QueueUserWorkItem(new WaitCallback(code), videoid);
            p.NextUpdateOn = DateTime.Now.AddMinutes(p.PostGap);
            VideoDB.ChangePageNextUpdateDate(p.PageID, p.NextUpdateOn);
            p.LastUpdatedOn = DateTime.Now;
            VideoDB.ChangePageLastUpdateDate(p.PageID, p.LastUpdatedOn);
        }
        #endregion

        #region Width height

        /// <summary>
        /// Only a user-initiated close is intercepted while LetClose is set. Other reasons, such as
        /// the Application.Exit and Environment.Exit calls in the exit paths, proceed. The size is
        /// saved, the close is cancelled, the tray icon gets the Exit menu and the window is hidden
        /// from the taskbar.
        /// </summary>
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (LetClose && e.CloseReason == CloseReason.UserClosing)
            {
                setSize();
                e.Cancel = true;
                notify.Visible = true;
                notify.BalloonTipText = Globals.APP_NAME + " will be minimized to the system tray so that it can stay active and update your pages. You can exit the software by right clicking on the VidPush icon and clicking 'Exit'.";
                notify.BalloonTipTitle = "Minimizing to tray";
                notify.BalloonTipIcon = ToolTipIcon.Info;
                notify.ShowBalloonTip(NOTIFY_BALLOON_TIME);
                notify.ContextMenuStrip = sysmenu;
                WindowState = FormWindowState.Minimized;
                ShowInTaskbar = false;
            }
        }
        /// <summary>
        /// Reverses the tray hiding: the window returns to the taskbar in normal state and is
        /// brought to the front.
        /// </summary>
        private void notify_DoubleClick(object sender, EventArgs e)
        {
            ShowInTaskbar = true;
            WindowState = FormWindowState.Normal;
            Show();
            Activate();
        }
        /// <summary>
        /// A minimised state is never stored, so the next start does not open minimised. Width and
        /// height are stored only in normal state, so closing while maximised saves the Maximized
        /// state but keeps the earlier normal size.
        /// </summary>
        private void setSize()
        {
            if (WindowState != FormWindowState.Minimized)
            {
                Settings.Default.MainState = (int)WindowState;
            }
            if (WindowState == FormWindowState.Normal)
            {
                Settings.Default.MainHeight = this.Height;
                Settings.Default.MainWidth = this.Width;
            }
            Settings.Default.Save();
        }
        /// <summary>
        /// setSize stores only Normal or Maximized, so those are the two cases handled here. Any
        /// other stored value leaves the designer size.
        /// </summary>
        private void SetFormLastSize()
        {
            if (Settings.Default.MainState == (int)FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Maximized;
            }
            else if (Settings.Default.MainState == (int)FormWindowState.Normal)
            {
                this.Width = Settings.Default.MainWidth;
                this.Height = Settings.Default.MainHeight;
            }
        }
        #endregion

        /// <summary>
        /// The tray icon is hidden and disposed first so it does not stay in the notification area.
        /// Environment.Exit ends the process with code 0 even while foreground threads, such as the
        /// updater thread started in Main_Shown, are still running.
        /// </summary>
        private void cntxExit_Click(object sender, EventArgs e)
        {
            notify.Visible = false;
            notify.Icon = null;
            notify.Dispose();
            Application.Exit();
            Application.Exit();
            Environment.Exit(0);
        }
        /// <summary>
        /// After confirmation, it saves the size and clears LetClose, so Close passes FormClosing
        /// instead of going to the tray. The rest matches the tray Exit item.
        /// </summary>
        public void Exitall()
        {
            DialogResult _res = MessageBox.Show("Do you really want to exit?", "Exit " + Globals.APP_NAME, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (_res == System.Windows.Forms.DialogResult.Yes)
            {
                setSize();
                LetClose = false;
                notify.Visible = false;
                notify.Icon = null;
                notify.Dispose();
                Close();
                Application.Exit();
                Application.Exit();
                Environment.Exit(0);
            }
        }

        #region Functions the screens call
        /// <summary>
        /// Draws the current page of the unposted-video list into the loaded videolist.htm. The
        /// mode flags choose both the query and the CSS class passed to the page's SetCSS function,
        /// and the rows come from the videolisttable.htm template.
        /// </summary>
        private void ShowUnpostedVideos()
        {
            List<Video> list;
            if (_ShowAllVideo)
            {
                list = VideoDB.GetUnpostedVideos(_page.PageID, CurPage, VideoDB.PAGE_SIZE,false,true,true);
                content.Document.InvokeScript("SetCSS", new object[] { "showvideos" });
            }
            else
            {
                if (_isSearchVideos)
                {
                    list = VideoDB.GetUnpostedVideos(_page.PageID, CurPage, VideoDB.PAGE_SIZE,false, true);
                    content.Document.InvokeScript("SetCSS", new object[] { "searchyt" });
                }
                else
                {
                    list = VideoDB.GetUnpostedVideos(_page.PageID, CurPage, VideoDB.PAGE_SIZE, false, false);
                    content.Document.InvokeScript("SetCSS", new object[] { "findtop" });
                }
            }
            StringBuilder html = new StringBuilder();
            string table = Globals.GetScreenFileText(@"main\videolisttable.htm");
            if (list != null && list.Count > 0)
            {
                foreach (Video item in list)
                {
                    string showmore = "";
                    // Descriptions longer than 500 characters after trimming get Show More and
                    // Show Less links, whose ids are "sh" and "hd" followed by the video ID, for
                    // the page's showmore and hidemore functions.
                    if (!string.IsNullOrEmpty(item.Description.Trim()) && item.Description.Trim().Length > 500)
                    {
                        showmore = "<a class='showmore' onclick=\"showmore('" + item.ID + "');\" id=\"sh" + item.ID + "\"  href='javascript:void(0);'>Show More</a><a class='showmore' onclick=\"hidemore('" + item.ID + "');\" id =\"hd" + item.ID + "\" style=\"display:none;\" href='javascript:void(0);'>Show Less</a>";
                    }
                    StringBuilder videolist = new StringBuilder(table);
                    // The placeholders are filled as mapped here: the thumbnail and URL
                    // placeholders both receive the video URL, and the views placeholder receives
                    // its Categories text. Text values are HTML-encoded.
                    videolist =
                        videolist.Replace("[vidtitle]", WebUtility.HtmlEncode(item.Title))
                            .Replace("[vidthumbnail]", WebUtility.HtmlEncode(item.Url))
                            .Replace("[viddescription]", WebUtility.HtmlEncode(item.Description))
                            .Replace("[viddate]", item.CollectedOn.ToString("MMM-dd, yyyy"))
                            .Replace("[vidviews]", WebUtility.HtmlEncode(item.Categories))
                            .Replace("[vidid]", item.ID.ToString())
                            .Replace("[vidurl]", WebUtility.HtmlEncode(item.Url))
                            .Replace("[autohide]",showmore);
                    string keywords = "";
                    if (!string.IsNullOrEmpty(item.Keywords))
                    {
                        // Each comma-separated segment becomes its own chip without trimming, so
                        // "a,,b" gives three chips, the middle one empty. The fallback text
                        // appears only when Keywords is null or empty.
                        string[] str = item.Keywords.Split(new char[] { ',' });
                        foreach (string s in str)
                        {
                            keywords += "<div class='key'>" + WebUtility.HtmlEncode(s) + "</div>";
                        }
                    }
                    if (string.IsNullOrEmpty(keywords)) keywords = "No Keywords found";
                    videolist = videolist.Replace("[vidkeywords]", keywords);
                    html.Append(videolist);
                }
                list = null;
            }
            else
            {
                // An empty result calls the page's Messsage function, and the list container is
                // then set to empty.
                content.Document.InvokeScript("Messsage");
            }
            HtmlElement _div = content.Document.GetElementById("videolist");
            _div.InnerHtml = html.ToString();
            // The paging controls are removed through the MSHTML DOM. On page 1, prev is removed.
            // On the last page, next is removed. With 0 pages, the whole paging block is removed.
            // A single page of results therefore loses both prev and next.
            if (CurPage == 1)
            {
                HTMLDocument doc = content.Document.DomDocument as HTMLDocument;
                IHTMLDOMNode node = doc.getElementById("prevpage") as IHTMLDOMNode;
                node.parentNode.removeChild(node);
            }
            if ((CurPage == TotalPage))
            {
                HTMLDocument doc = content.Document.DomDocument as HTMLDocument;
                IHTMLDOMNode node = doc.getElementById("nextpage") as IHTMLDOMNode;
                node.parentNode.removeChild(node);
            }
            if ((TotalPage == 0))
            {
                HTMLDocument doc = content.Document.DomDocument as HTMLDocument;
                IHTMLDOMNode node = doc.getElementById("paging") as IHTMLDOMNode;
                node.parentNode.removeChild(node);
            }
            if ((TotalPage > 0))
            {
                HtmlElement paging = content.Document.GetElementById("pagenum");
                paging.InnerHtml = CurPage.ToString();
                HtmlElement pagecount = content.Document.GetElementById("pagecount");
                pagecount.InnerHtml = TotalPage.ToString();
            }
            // makeEditable runs last, after the rows exist in the document.
            content.Document.InvokeScript("makeEditable");
        }

        public void PlayVideo(string vidurl)
        {
            System.Diagnostics.Process.Start(vidurl);
        }

        /// <summary>
        /// Stays within 1..TotalPage and keeps the current mode, so a click past either end does
        /// nothing.
        /// </summary>
        public void GoToNextPage()
        {
            if (CurPage < TotalPage)
                ShowPage(_page.PageID, CurPage + 1,_ShowAllVideo);
        }

        public void GoToPrevPage()
        {
            if (CurPage > 1)
                ShowPage(_page.PageID, CurPage - 1,_ShowAllVideo);
        }

        /// <summary>
        /// Fills whichever screen has just loaded, choosing by its title, with the state set before
        /// navigation. Any exception from these steps is shown in a message box instead of escaping
        /// the event.
        /// </summary>
        private void content_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (content.Document.Title == "videolist")
                {
                    string headertext="All Results";
                    if(_ShowAllVideo)
                        headertext="All Results";
                    else
                    {
                        if (_isSearchVideos)
                            headertext = "Search Results";
                        else
                            headertext = "Top Results";
                    }
                    (sender as WebBrowser).Document.GetElementById("toppara").InnerHtml = headertext;
                    // The "#,#" format gives 1234567 as "1,234,567", but gives 0 as an empty
                    // string, so the empty result is replaced by "0".
                    string totalresult = _TotalVideos.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture);
                    if (string.IsNullOrEmpty(totalresult)) totalresult = "0";
                    (sender as WebBrowser).Document.GetElementById("totalresults").InnerHtml = totalresult;
                    ShowToolbar();
                    ShowUnpostedVideos();
                }
                if (content.Document.Title == "preferences")
                {
                    ShowToolbar();
                    LoadPreferences();
                }
                if (content.Document.Title == "addurl")
                {
                    ShowToolbar();
                }
                if(content.Document.Title=="errorlist")                                        
                {
                    string totalresult = _TotalVideos.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture);
                    if (string.IsNullOrEmpty(totalresult)) totalresult = "0";
                    (sender as WebBrowser).Document.GetElementById("totalresults").InnerHtml = totalresult;
                    ShowToolbar();
                    ShowList();
                }
                if (content.Document.Title == "videopostinglist")
                {
                    string totalresult = _TotalVideos.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture);
                    if (string.IsNullOrEmpty(totalresult)) totalresult = "0";
                    (sender as WebBrowser).Document.GetElementById("totalresults").InnerHtml = totalresult;
                    ShowToolbar();
                    ShowUnpostedVideosForPosting();
                }
            }
            catch (Exception exx)
            {
                MessageBox.Show("There was an error: " + exx.Message, "An error occurred", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            
        }


        /// <summary>
        /// The addurl screen needs only the toolbar, which content_DocumentCompleted attaches after
        /// it loads.
        /// </summary>
        public void ShowurlWin()
        {
            content.Navigate(Globals.GetFilePath(@"main\addurl.html"));
        }

        public void ShowHelp()
        {
            string appPath = Globals.GetAppPath();
            System.Diagnostics.Process.Start("https://www.youtube.com/playlist?list=PLHM_l9cKmKaPW4KpwRN8uSotMz0k_6SfH");
        }

        #region Toolbar

        /// <summary>
        /// Connects the settings and videos buttons of the freshly loaded document to the form's
        /// handlers. Each document load brings new elements, so this runs for every screen that has
        /// a toolbar.
        /// </summary>
        private void ShowToolbar()
        {
            HtmlElement cmdSetting = content.Document.GetElementById("showsettings");
            cmdSetting.Click += ShowSettings;
            HtmlElement cmdVideo = content.Document.GetElementById("showvideos");
            cmdVideo.Click += ShowVideos;
        }
        #endregion

        #region preferences

        /// <summary>
        /// Copies the current page's settings into the loaded preferences.htm. SaveSettings reads
        /// back the same element ids, so a renamed element has to be changed in both methods.
        /// </summary>
        private void LoadPreferences()
        {
            HtmlElement p = content.Document.GetElementById("settingname");
            p.InnerHtml = "Setting for <span style='color: #2ab995;'>" + WebUtility.HtmlEncode(_page.FBScreenName)+"</span>";

            HtmlElement custom = content.Document.GetElementById("customcontent");
            custom.SetAttribute("value", _page.Note);


            // The auto-update box is set only when AutoPost is allowed, and the check passes false
            // so that no message is shown.
            if (GetVariantAllowed("AutoPost", false))
            {
                HTMLInputElement _auto = (HTMLInputElement)content.Document.GetElementById("autoupdate").DomElement;
                _auto.@checked = _page.AutoUpdate;
            }

            HTMLInputElement _autoadd = (HTMLInputElement)content.Document.GetElementById("autoadd").DomElement;
            _autoadd.@checked = _page.AutoAddVideo;

            HTMLInputElement dnot = (HTMLInputElement)content.Document.GetElementById("dontautosearch").DomElement;
            dnot.@checked = _page.DontAutoSearch;

            HTMLInputElement istag = (HTMLInputElement)content.Document.GetElementById("tag").DomElement;
            istag.@checked = _page.IsHashTag;

            HTMLInputElement drafterVideo = (HTMLInputElement)content.Document.GetElementById("postdrafts").DomElement;
            drafterVideo.@checked = _page.IsPrivate;

            HTMLInputElement hasdis = (HTMLInputElement)content.Document.GetElementById("hasdis").DomElement;
            hasdis.@checked = _page.HasDescription;

            HtmlElement disqualify = content.Document.GetElementById("disqualify");
            // The numeric value of the enum goes into the hidden field, and the option element
            // whose id is that same number gets the test1 class. Video quality uses ids made of
            // "opt" and the number.
            disqualify.SetAttribute("value", Convert.ToInt32(_page.Disqualify).ToString());
            HtmlElement disqualifyOption = content.Document.GetElementById(Convert.ToInt32(_page.Disqualify).ToString());
            disqualifyOption.SetAttribute("class", "test1");

            HtmlElement videoquality = content.Document.GetElementById("videoquality");
            videoquality.SetAttribute("value", _page.VideoQuality.ToString());
            HtmlElement qval = content.Document.GetElementById("opt" + _page.VideoQuality);
            qval.SetAttribute("class", "test1");

            HtmlElement postgap = content.Document.GetElementById("postgap");
            // Gaps below 15 minutes are raised to 15 in memory and on the form, so a stored 10
            // shows as 15. The change is saved only when SaveSettings runs.
            if (_page.PostGap < 15) _page.PostGap = 15;
            postgap.SetAttribute("value", _page.PostGap.ToString());

            // Keywords, channels and playlists are added one at a time through page scripts, so
            // they appear as the same chips SaveSettings later reads from.
            foreach (string s in _page.Keywords)
            {
                content.Document.InvokeScript("AddKeywords", new string[] { s });
            }
            foreach (string s in _page.Channels)
            {
                content.Document.InvokeScript("AddChannels", new string[] { s });
            }
            foreach (string s in _page.Playlists)
            {
                content.Document.InvokeScript("Addlist", new string[] { s });
            }
            var app = VideoDB.GetAPIProperty(_page.AppID);
            // The app ID and secret are filled only when both are stored.
            if (!string.IsNullOrEmpty(app.FBAppID) && !string.IsNullOrEmpty(app.FBAppSecret))
            {
                HtmlElement fbappid = content.Document.GetElementById("fbappid");
                fbappid.SetAttribute("value", app.FBAppID);
                HtmlElement fbappsecret = content.Document.GetElementById("fbsecret");
                fbappsecret.SetAttribute("value", app.FBAppSecret);
            }
        }

        private void ShowSettings(object sender, HtmlElementEventArgs args)
        {
            content.Navigate(Globals.GetFilePath(@"main\preferences.htm"));
        }
        /// <summary>
        /// Reached from the toolbar's videos button, and shows page 1 of the all-videos mode.
        /// </summary>
        private void ShowVideos(object sender, HtmlElementEventArgs args)
        {
            if (!PromptNoKeyword())
                ShowPage(_page.PageID, 1,true);
        }
        private void ShowStatistics(object sender, HtmlElementEventArgs args)
        {
            content.Navigate(Globals.GetFilePath(@"main\statistics.htm"));
        }

        #endregion

        /// <summary>
        /// Reads every field of preferences.htm back into _page, saves it, resets its schedule and
        /// restarts the background tasks. A blank or whitespace-only note is stored as an empty
        /// string.
        /// </summary>
        public void SaveSettings()
        {
            #region save setting from preferences.htm

            HtmlElement custome = content.Document.GetElementById("customcontent");
            string custom = custome.GetAttribute("value");
            if (string.IsNullOrEmpty(custom.Trim()))
            {
                _page.Note = "";
            }
            else
            {
                custom = custom.Trim();
                _page.Note = custom;
            }            

            HtmlElement qual = content.Document.GetElementById("videoquality");
            string qlty = qual.GetAttribute("value");
            // Convert.ToInt32 throws on a non-numeric value. The exception propagates to the
            // caller before anything has been saved.
            _page.VideoQuality = Convert.ToInt32(qlty);
            

            HTMLInputElement elementAuto = (HTMLInputElement)content.Document.GetElementById("autoupdate").DomElement;
            // Auto-update is kept only when the box is ticked and AutoPost is allowed. Otherwise
            // the flag and the box are both cleared.
            if (elementAuto.@checked && GetVariantAllowed("AutoPost",true))
            {
                _page.AutoUpdate = elementAuto.@checked;
            }
            else
            {
                _page.AutoUpdate = false;
                elementAuto.@checked = false;
            }

            HTMLInputElement _autoadd = (HTMLInputElement)content.Document.GetElementById("autoadd").DomElement;
            _page.AutoAddVideo = _autoadd.@checked;

            HTMLInputElement hasdis = (HTMLInputElement)content.Document.GetElementById("hasdis").DomElement;
            _page.HasDescription = hasdis.@checked;
            
            HTMLInputElement dnot = (HTMLInputElement)content.Document.GetElementById("dontautosearch").DomElement;            
            _page.DontAutoSearch = dnot.@checked;
           
            HTMLInputElement istag = (HTMLInputElement)content.Document.GetElementById("tag").DomElement;            
            _page.IsHashTag = istag.@checked;

            HTMLInputElement draftVideo = (HTMLInputElement)content.Document.GetElementById("postdrafts").DomElement;
            _page.IsPrivate = draftVideo.@checked;

            HtmlElement disqualify = content.Document.GetElementById("disqualify");
            string dis = disqualify.GetAttribute("value");
            int i = Convert.ToInt32(dis);
            // Maps the hidden field's number to a link policy: 1 is PostVideoWithLink, 2 is
            // RemoveLinksBeforPost, and any other number is DontPost.
            if (i == 1) _page.Disqualify = Page.PageLinkType.PostVideoWithLink;
            else if (i == 2) _page.Disqualify = Page.PageLinkType.RemoveLinksBeforPost;
            else _page.Disqualify = Page.PageLinkType.DontPost;


            HtmlElement postgap = content.Document.GetElementById("postgap");
            string gap = postgap.GetAttribute("value");
            // A blank gap field keeps the previous PostGap. A gap of 0 falls back to the gapother
            // field. If that field does not parse, TryParse leaves the gap at 0.
            if (!string.IsNullOrEmpty(gap))
                _page.PostGap = Convert.ToInt32(gap);
            if (_page.PostGap == 0)
            {
                int.TryParse( content.Document.GetElementById("gapother").GetAttribute("value"),out _page.PostGap);
            }

            List<string> keywords = new List<string>();
            HtmlElement keywordscoll = content.Document.GetElementById("keywordscoll");
            // Each chip's text has the ✖ character removed, and chips that are then empty are
            // skipped. The resulting list replaces the page's keywords entirely.
            foreach (HtmlElement htmlElement in keywordscoll.Children)
            {
                string k = htmlElement.InnerText.Replace("✖","");
                if (!string.IsNullOrEmpty(k))
                    keywords.Add(k.Trim());
            }
            _page.Keywords = keywords;

            // Channels and playlists are replaced only when the feature is allowed, and a missing
            // container element saves an empty list.
            if (GetVariantAllowed("AddChannel", false))
            {
                List<string> channels = new List<string>();
                HtmlElement channellist = content.Document.GetElementById("channellist");
                if (channellist != null)
                {
                    foreach (HtmlElement htmlElement in channellist.Children)
                    {
                        string c = htmlElement.InnerText.Replace("✖", "");
                        if (!string.IsNullOrEmpty(c))
                            channels.Add(c.Trim());
                    }
                }
                _page.Channels = channels;
                if (_page.Channels.Count > 0)
                    IsChannel = true;
                else
                    IsChannel = false;
            }

            if (GetVariantAllowed("AddPlaylist", false))
            {
                List<string> list = new List<string>();
                HtmlElement playlist = content.Document.GetElementById("playlist");
                if (playlist != null)
                {
                    foreach (HtmlElement htmlElement in playlist.Children)
                    {
                        string l = htmlElement.InnerText.Replace("✖", "");
                        if (!string.IsNullOrEmpty(l))
                            list.Add(l.Trim());
                    }
                }
                _page.Playlists = list;
                if (_page.Playlists.Count > 0)
                    IsPlaylist = true;
                else
                    IsPlaylist = false;
            }
            HtmlElement fbappid = content.Document.GetElementById("fbappid");
            string fbid = fbappid.GetAttribute("value");
            HtmlElement fbappsecret = content.Document.GetElementById("fbsecret");
            string fbsecret = fbappsecret.GetAttribute("value");
            // The app is changed only when both fields are filled and UpdateFBApp accepts them.
            // Otherwise the page keeps its previous AppID.
            if (!string.IsNullOrEmpty(fbid) && !string.IsNullOrEmpty(fbsecret))
            {
                if (UpdateFBApp(fbid.Trim(), fbsecret.Trim()))
                {
                    _page.AppID = fbid.Trim();
                }
            }
            VideoDB.SavePage(_page);
            // The schedule is reset from the save time. Saving at 12:00 with a 30-minute gap sets
            // the next update to 12:30 and the next search to 11:50, so a search is already due
            // when the tasks restart.
            _page.NextUpdateOn = DateTime.Now.AddMinutes(_page.PostGap);
            VideoDB.ChangePageNextUpdateDate(_page.PageID, _page.NextUpdateOn);

            _page.LastUpdatedOn = DateTime.Now;
            VideoDB.ChangePageLastUpdateDate(_page.PageID, _page.LastUpdatedOn);

            _page.LastSearchOn = DateTime.Now;
            VideoDB.ChangePageLastSearchDate(_page.PageID, _page.LastSearchOn);

            _page.NextSearchOn = DateTime.Now.AddMinutes(-10);
            VideoDB.ChangePageNextSearchDate(_page.PageID, _page.NextSearchOn);

            Globals.StartAutoTasks();
            Globals.StartAutoPostingTasks();
            content.Document.InvokeScript("showResult");
            MessageBox.Show("Your settings have been saved.", "Settings Saved", MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
            #endregion
        }

        /// <summary>
        /// Both checks pass showMessage as true, and both return true for every call because
        /// GetVariantAllowed does.
        /// </summary>
        public bool IsChannelAllowed()
        {
            return GetVariantAllowed("AddChannel");
        }

        public bool IsPlaylistAllowed()
        {
            return GetVariantAllowed("AddPlaylist");
        }
        
        /// <summary>
        /// Validates and stores an app ID and secret. A known ID with an unchanged secret is
        /// re-saved without contacting Facebook. A new ID or a changed secret must pass
        /// FacebookAPI.AppIsValid, or a warning is shown and false is returned. The result is the
        /// return value of SaveOauthAPI.
        /// </summary>
        public bool UpdateFBApp(string appid,string appsecret)
        {
            Authentication auth = null;
            bool idsecretchanged = false;
            bool appexisting = false;
            bool apuserstatus = false;
            auth = VideoDB.GetAPIProperty(appid);
            // For an unknown ID, a new record is built. Its secret starts empty, so any non-empty
            // secret counts as changed below and forces validation.
            if (!VideoDB.IsAPIExisting(appid))
            {
                auth = new Authentication();
                auth.FBAppID = appid;
            }
            else
                appexisting = true;
            if (auth != null && auth.FBAppSecret != appsecret)
            {
                idsecretchanged = true;
                auth.FBAppSecret = appsecret;
            }
            // A known app with the same secret only gets a new date, the active flag and, if
            // missing, its name. It is then stored in Globals and replaced in the database.
            if (appexisting && !idsecretchanged)
            {
                auth.CreateDate = DateTime.Now;
                auth.IsActive = true;
                if (string.IsNullOrEmpty(auth.AppName))
                    auth.AppName = FacebookAPI.GetAppName(appid);
                
                Globals.lastApp = auth;
                Globals.AddAuth(auth);
                // The existing record is deleted before saving, so one row per app ID remains.
                VideoDB.DeleteAPI(auth.FBAppID);
                return VideoDB.SaveOauthAPI(auth);
            }
            if (!appexisting | idsecretchanged)
            {
                apuserstatus = FacebookAPI.AppIsValid(auth.FBAppID, auth.FBAppSecret);
                if (!apuserstatus)
                {
                    MessageBox.Show(
                        "Facebook app details were incorrect or couldn't be verified at this time.", "Invalid Details.",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            auth.CreateDate = DateTime.Now;
            auth.IsActive = true;
            if (string.IsNullOrEmpty(auth.AppName))
                auth.AppName = FacebookAPI.GetAppName(appid);
            Globals.lastApp = auth;
            Globals.AddAuth(auth);
            VideoDB.DeleteAPI(auth.FBAppID);
            return VideoDB.SaveOauthAPI(auth);
        }
        #region Update Video

        /// <summary>
        /// Stores an edit made on screen. The video is loaded by ID, one field is changed, and the
        /// whole record is saved. The two methods that follow do the same for the title and
        /// keywords.
        /// </summary>
        public void ChangeVideoDescription(int videoid,string value)
        {
            Video v = VideoDB.GetVideoFromID(videoid);
            v.Description = value;
            VideoDB.SaveVideo(v);
            v = null;
        }

        public void ChangeVideoTitle(int videoid, string value)
        {
            Video v = VideoDB.GetVideoFromID(videoid);
            v.Title = value;
            VideoDB.SaveVideo(v);
            v = null;
        }

        public void ChangeVideoKeyword(int videoid, string value)
        {
            Video v = VideoDB.GetVideoFromID(videoid);
            v.Keywords = value;
            VideoDB.SaveVideo(v);
            v = null;
        }

        #endregion

        /// <summary>
        /// Starts the update check on its own thread, so the window stays responsive. That thread
        /// is a foreground thread. The argument is the executable's file name with its leading
        /// separator, so "C:\Apps\tool.exe" gives "\tool.exe".
        /// </summary>
        private void Main_Shown(object sender, EventArgs e)
        {
            
            this.Text = "VidPush - PRO";
            Updater _updater = new Updater(Application.ExecutablePath.Substring(Application.ExecutablePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar)));
            ThreadStart st = new ThreadStart(_updater.CheckUpdate);
            Thread th = new Thread(st);
            th.Start();
        }

        public void ShowValteVia()
        {
            System.Diagnostics.Process.Start("http://brightlane.example");
        }

        public void ChangeApp()
        {
            content.Navigate(Globals.GetFilePath(@"main\changefbappdetails.htm"));
        }

        /// <summary>
        /// Both existence checks are limited to the current page.
        /// </summary>
        public bool IsChannelExist(string channelname)
        {
            return VideoDB.IsChannelExisting(channelname,_page.PageID);
        }

        public bool IsPlaylistExist(string channelname)
        {
            return VideoDB.IsPlayListExisting(channelname, _page.PageID);
        }

        public void OpenBlog(string url)
        {
            System.Diagnostics.Process.Start(url);
        }
        public void goDeveloper()
        {
            System.Diagnostics.Process.Start("https://developers.facebook.com/docs/apps/register");
        }

        #region thread calling

        /// <summary>
        /// Runs the delegate on the UI thread. From another thread, BeginInvoke queues it and
        /// returns at once, so the delegate may run after this call returns.
        /// </summary>
        public void OpenWindows(Action code)
        {
            if (InvokeRequired)
                BeginInvoke(new Action<Action>(OpenWindows), code);
            else
                code();
        }

        #endregion

        #region Get videos keywords

        /// <summary>
        /// Fetches the video's keywords from its URL, saves them as a comma-joined string, and
        /// returns them as HTML chips for the page script. For example, ["a", "b"] builds "a, b, ",
        /// and the trailing two characters are cut to give "a, b". With no keywords, nothing is
        /// saved and a plain message is returned.
        /// </summary>
        public string GetKeywords(int vidid)
        {
            Video v = VideoDB.GetVideoFromID(vidid);
            List<string> des=ParserTube.GetVideoKeywords(v.Url);
            // Pending window messages are processed after the fetch, which runs on the UI thread.
            Application.DoEvents();
            string html = "";
            string keyw = "";
            foreach (string s in des)
            {
                html += "<div class='key'>" + WebUtility.HtmlEncode(s) + "</div>";
                keyw += s+", ";
            }
            if (keyw.Length > 0)
            {
                keyw = keyw.Substring(0, keyw.Length - 2);
                v.Keywords = keyw;
                VideoDB.SaveVideo(v);
            }
            else
                html = "No keywords for this video";
            return html;
        }

        #endregion

        /// <summary>
        /// YouTube watch or short-link URLs must give an 11-character video ID. Any other URL is
        /// accepted only if the server reports a positive Content-Length. Failures are shown with
        /// video ID 0, so no row is removed.
        /// </summary>
        public bool PostbyURL(string url, string title, string description)
        {
            bool resultsuc = false;
            string videoid = "";
            string fullpath = url.Trim();
            if(fullpath.Contains("https://www.youtube.com/watch?v") || fullpath.Contains("http://www.youtube.com/watch?v") || fullpath.Contains("https://youtu.be/") || fullpath.Contains("http://youtu.be/"))
            {
                videoid = GetVideoIdFromURL(fullpath);
                if (!string.IsNullOrEmpty(videoid) && videoid.Length==11)
                    resultsuc = PostVideoWithURl(videoid, description, title);
                else
                    ShowStatus("You have enter Wrong Video URL",0);
            }
            else
            {
                // A missing Content-Length header reads as -1, and a failed request gives 0, so
                // both are rejected.
                long length=GetContentLength(fullpath);
                if(length>0)
                {
                    resultsuc = PostVideoWithURl(fullpath, description, title);
                }
                else
                    ShowStatus("You have enter Wrong Video URL", 0);
            }
            return resultsuc;
        }

        /// <summary>
        /// Builds a new queued video for the current page. If the URL is already stored for this
        /// page, the user must confirm. After saving, the stored record is read back by URL to get
        /// its ID, and that ID is queued for WorkerPoster.MakePost. Declining the prompt returns
        /// false without a message.
        /// </summary>
        private bool PostVideoWithURl(string url, string description, string title)
        {
            bool isSuccess = false;
            Video v = new Video();
            v.PageID = _page.PageID;
            v.CollectedOn = DateTime.Now;
            v.Description = description;
            v.Keywords = "";
            v.Posted = false;
            v.Thumbnail = "";
            v.Title = title;
            v.Url = url;
            v.Categories = "";
            v.Author = "";
            v.IsPostingVideo = true;
            v.FilePath = "";
            v.Rating = 0;
            v.IsError = false;
            v.IsHide = false;
            if (VideoDB.IsVideoExisting(v.Url, _page.PageID))
            {
                DialogResult _result = MessageBox.Show("This video already added in our database. Do you really want to post now on facebook?", "Video already added", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (_result == System.Windows.Forms.DialogResult.Yes)
                {
                    // The existing record's ID is removed from the posted list in Globals before
                    // the new record is saved, so the URL can be posted again.
                    Globals.RemovePostedVideo(VideoDB.GetVideoFromURL(v.Url, _page.PageID).ID);
                    int result = 0;
                    if (!string.IsNullOrEmpty(v.Url))
                        result = VideoDB.SaveVideo(v);
                    // A SaveVideo result above 0 is treated as success. Otherwise the failure is
                    // shown to the user and nothing is queued.
                    if (result > 0)
                    {
                        ShowStatus("Ready for posting. It can take few minutes for posting.", 0);
                        v = VideoDB.GetVideoFromURL(v.Url, _page.PageID);
                        Action<object> code = new Action<object>(WorkerPoster.MakePost);
                        ThreadPool.QueueUserWorkItem(new WaitCallback(code), v.ID);
                        v = null;
                        isSuccess = true;
                    }
                    else
                    {
                        ShowStatus("Something is wrong with this video. Please try another video", 0);
                    }
                }
            }
            else
            {
                int result = 0;
                if (!string.IsNullOrEmpty(v.Url))
                    result = VideoDB.SaveVideo(v);
                if (result > 0)
                {
                    ShowStatus("Ready for posting. It can take few minutes for posting.", 0);
                    v = VideoDB.GetVideoFromURL(v.Url, _page.PageID);
                    Action<object> code = new Action<object>(WorkerPoster.MakePost);
                    ThreadPool.QueueUserWorkItem(new WaitCallback(code), v.ID);
                    v = null;
                    isSuccess = true;
                }
                else
                {
                    ShowStatus("Something is wrong with this video. Please try another video", 0);
                }
            }
            return isSuccess;
        }

        public static string GetVideoIdFromURL(string fullpath)
        {
            string videoid = "";
            if (fullpath.Contains("?v="))
            {
                string[] ids = fullpath.Split(new string[] { "v=" }, StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length > 1)
                    return ids[1].Split('&')[0];
                else
                    return "";
            }
            else
            {
                videoid = fullpath.Substring(fullpath.IndexOf(".be") + 4).Split('?')[0];
                return videoid;
            }
        }

        /// <summary>
        /// Can be called from worker threads: it re-invokes itself on the UI thread through
        /// BeginInvoke. A video ID above 0 also removes that video's row through DelVideo.
        /// </summary>
        public void ShowStatus(string status,int videoid)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker( () =>
                {
                    ShowStatus(status, videoid);
                }));                
            }
            else
            {
                content.Document.InvokeScript("ShowStatus", new string[] { status });
                if (videoid > 0) content.Document.InvokeScript("DelVideo", new object[] { videoid });
            }           
        }

        /// <summary>
        /// Sends a GET request and returns the response's Content-Length. Any exception gives 0.
        /// The response is disposed by the using block.
        /// </summary>
        private static long GetContentLength(string _URL)
        {
            long result = 0;
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(_URL);

                using (WebResponse response = req.GetResponse())
                {
                    result = response.ContentLength;
                }
            }
            catch (Exception)
            { }
            return result;
        }

        /// <summary>
        /// Draws the current page of failed videos into errorlist.html from the errorlisttable.html
        /// template. A failed video with no reason shows a default text. The rows are wrapped in a
        /// table with id errortable, and paging works as in ShowUnpostedVideos but with the
        /// error-list counters.
        /// </summary>
        private void ShowList()
        {
            List<Video> list = VideoDB.GetVideos(true, false, false, _page.PageID, CurPageError, VideoDB.ErrorPAGE_SIZE);
            StringBuilder html = new StringBuilder();
            string table = Globals.GetScreenFileText(@"main\errorlisttable.html");
            if (list != null && list.Count > 0)
            {
                foreach (Video item in list)
                {
                    StringBuilder videolist = new StringBuilder(table);
                    if (string.IsNullOrEmpty(item.Reason)) item.Reason = "No description available.";
                    videolist =
                        videolist.Replace("[vidtitle]", WebUtility.HtmlEncode(item.Title))
                       .Replace("[vider]", WebUtility.HtmlEncode(item.Reason))
                       .Replace("[vidid]", item.ID.ToString())
                       .Replace("[vidurl]", WebUtility.HtmlEncode(item.Url))
                       .Replace("[vidpost]", item.PostedOn.ToString("dd-MMM, yyyy"))    
                       .Replace("[posttime]", item.PostedOn.ToString("h:mm:ss tt"));    
                    html.Append(videolist);
                }
                list = null;
            }
            else
            {
                html.Append("");
            }
            string temp = "<table class='table table-striped' id='errortable'><tbody>" + html.ToString();
            string postTable = temp + "</tbody></table>";
            HtmlElement _div = content.Document.GetElementById("videolist");
            try
            {
                // Any exception from setting the list's HTML is caught and ignored, and the paging
                // controls are still updated.
                _div.InnerHtml = postTable.ToString();
            }
            catch (Exception)
            {
            }
            if (CurPageError == 1)
            {
                HTMLDocument doc = content.Document.DomDocument as HTMLDocument;
                IHTMLDOMNode node = doc.getElementById("prevpage") as IHTMLDOMNode;
                node.parentNode.removeChild(node);
            }
            if ((CurPageError == TotalPageError))
            {
                HTMLDocument doc = content.Document.DomDocument as HTMLDocument;
                IHTMLDOMNode node = doc.getElementById("nextpage") as IHTMLDOMNode;
                node.parentNode.removeChild(node);
            }
            if ((TotalPageError == 0))
            {
                HTMLDocument doc = content.Document.DomDocument as HTMLDocument;
                IHTMLDOMNode node = doc.getElementById("paging") as IHTMLDOMNode;
                node.parentNode.removeChild(node);
            }
            if ((TotalPageError > 0))
            {
                HtmlElement paging = content.Document.GetElementById("pagenum");
                paging.InnerHtml = CurPageError.ToString();
                HtmlElement pagecount = content.Document.GetElementById("pagecount");
                pagecount.InnerHtml = TotalPageError.ToString();
            }
        }

        /// <summary>
        /// The prompt appears only when the page has failed videos. After deleting them, the page's
        /// Refreshlist script updates the screen.
        /// </summary>
        public void ClearList()
        {
            if (VideoDB.GetErrorVideoCount(_page.PageID) > 0)
            {
                DialogResult _res = MessageBox.Show("Do you really want to clear list?", "Clear List", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (_res == System.Windows.Forms.DialogResult.Yes)
                {
                    VideoDB.DeleteError(_page.PageID);
                    content.Document.InvokeScript("Refreshlist");
                }
            }
        }        

        /// <summary>
        /// Same pattern for the posting queue: DeleteQueue clears it and the page's ClearVideo
        /// script updates the screen.
        /// </summary>
        public void ClearPostingList()
        {
            if (VideoDB.GetPostingVideoCount(_page.PageID) > 0)
            {
                DialogResult _res = MessageBox.Show("Do you really want to clear list?", "Clear List", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (_res == System.Windows.Forms.DialogResult.Yes)
                {
                    VideoDB.DeleteQueue(_page.PageID);
                    content.Document.InvokeScript("ClearVideo");
                }
            }
        }

        /// <summary>
        /// Computes the error-list page count, rounding up with ErrorPAGE_SIZE as ShowPage does,
        /// and overwrites _TotalVideos with the error count. The list is drawn by ShowList once
        /// errorlist.html has loaded.
        /// </summary>
        public void ShowErrorList(int curPage)
        {
            try
            {
                CurPageError = curPage;
                int _totalVideo = VideoDB.GetErrorVideoCount(_page.PageID);
                _TotalVideos = _totalVideo;
                if ((_totalVideo % VideoDB.ErrorPAGE_SIZE) > 0)
                    TotalPageError = _totalVideo / VideoDB.ErrorPAGE_SIZE + 1;
                else
                    TotalPageError = _totalVideo / VideoDB.ErrorPAGE_SIZE;
                content.Navigate(Globals.GetFilePath(@"main\errorlist.html"));
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Same flow as ShowPage, but it counts queued videos, fills the posting counters and
        /// navigates to videopostinglist.htm, which is then drawn by ShowUnpostedVideosForPosting.
        /// </summary>
        public void ShowPostingPage(string ID, int curPage)
        {
            TotalPostingPage = 0;
            string _pgeid = ID;
            _pgeid = _pgeid.Substring(_pgeid.LastIndexOf("/") + 1);
            if (VideoDB.IsPageExisting(_pgeid))
            {
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    CurPostingPage = curPage;
                    _page = VideoDB.GetPage(_pgeid);
                    if (_page.FacebookError)
                    {
                        content.Navigate(Globals.GetFilePath(@"main\facebookerror.htm"));
                        return;
                    }
                    if(PromptNoKeyword()) return;
                    int _totalVideo = VideoDB.GetPostingVideoCount(_page.PageID);
                    _TotalVideos = _totalVideo;
                    if ((_totalVideo % VideoDB.PAGE_SIZE) > 0)
                        TotalPostingPage = _totalVideo / VideoDB.PAGE_SIZE + 1;
                    else
                        TotalPostingPage = _totalVideo / VideoDB.PAGE_SIZE;
                    content.Navigate(Globals.GetFilePath(@"main\videopostinglist.htm"));
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Paging for the error list, kept within 1..TotalPageError.
        /// </summary>
        public void GoToNextPage1()
        {
            if (CurPageError < TotalPageError)
                ShowErrorList(CurPageError + 1);
        }

        public void GoToPrevPage1()
        {
            if (CurPageError > 1)
                ShowErrorList(CurPageError - 1);
        }

        /// <summary>
        /// Marks the video as queued with the current time, then removes its row from the list on
        /// screen.
        /// </summary>
        public void ReadyToPostVideo(int videoid)
        {
            Video v = VideoDB.GetVideoFromID(videoid);
            v.IsPostingVideo = true;
            v.AddOnQueue = DateTime.Now;
            VideoDB.SaveVideo(v);
            content.Document.InvokeScript("DelVideo", new object[] { videoid });
        }

        public void ShowPostingVideo()
        {
            ShowPostingPage(_page.PageID,1);
        }

        /// <summary>
        /// Same rendering as ShowUnpostedVideos, but with the posting-queue query, the
        /// videopostingtable.htm template and the posting counters. It does not call SetCSS.
        /// </summary>
        private void ShowUnpostedVideosForPosting()
        {
            List<Video> list = VideoDB.GetUnpostedVideos(_page.PageID, CurPostingPage, VideoDB.PAGE_SIZE,true,true);
            StringBuilder html = new StringBuilder();
            string table = Globals.GetScreenFileText(@"main\videopostingtable.htm");
            if (list != null && list.Count > 0)
            {
                foreach (Video item in list)
                {
                    string showmore = "";
                    if (!string.IsNullOrEmpty(item.Description.Trim()) && item.Description.Trim().Length > 500)
                    {
                        showmore = "<a class='showmore' onclick=\"showmore('" + item.ID + "');\" id=\"sh" + item.ID + "\"  href='javascript:void(0);'>Show More</a><a class='showmore' onclick=\"hidemore('" + item.ID + "');\" id =\"hd" + item.ID + "\" style=\"display:none;\" href='javascript:void(0);'>Show Less</a>";
                    }
                    StringBuilder videolist = new StringBuilder(table);
                    videolist =
                        videolist.Replace("[vidtitle]", WebUtility.HtmlEncode(item.Title))
                            .Replace("[vidthumbnail]", WebUtility.HtmlEncode(item.Url))
                            .Replace("[viddescription]", WebUtility.HtmlEncode(item.Description))
                            .Replace("[viddate]", item.CollectedOn.ToString("MMM-dd, yyyy"))
                            .Replace("[vidviews]", WebUtility.HtmlEncode(item.Categories))
                            .Replace("[vidid]", item.ID.ToString())
                            .Replace("[vidurl]", WebUtility.HtmlEncode(item.Url))
                            .Replace("[autohide]",showmore);
                    string keywords = "";
                    if (!string.IsNullOrEmpty(item.Keywords))
                    {
                        string[] str = item.Keywords.Split(new char[] { ',' });
                        foreach (string s in str)
                        {
                            keywords += "<div class='key'>" + WebUtility.HtmlEncode(s) + "</div>";
                        }
                    }
                    if (string.IsNullOrEmpty(keywords)) keywords = "No Keywords found";
                    videolist = videolist.Replace("[vidkeywords]", keywords);
                    html.Append(videolist);
                }
                list = null;
            }
            else
            {
                content.Document.InvokeScript("Messsage");
            }
            HtmlElement _div = content.Document.GetElementById("videolist");
            _div.InnerHtml = html.ToString();
            if (CurPostingPage == 1)
            {
                HTMLDocument doc = content.Document.DomDocument as HTMLDocument;
                IHTMLDOMNode node = doc.getElementById("prevpage") as IHTMLDOMNode;
                node.parentNode.removeChild(node);
            }
            if ((CurPostingPage == TotalPostingPage))
            {
                HTMLDocument doc = content.Document.DomDocument as HTMLDocument;
                IHTMLDOMNode node = doc.getElementById("nextpage") as IHTMLDOMNode;
                node.parentNode.removeChild(node);
            }
            if ((TotalPostingPage == 0))
            {
                HTMLDocument doc = content.Document.DomDocument as HTMLDocument;
                IHTMLDOMNode node = doc.getElementById("paging") as IHTMLDOMNode;
                node.parentNode.removeChild(node);
            }
            if ((TotalPostingPage > 0))
            {
                HtmlElement paging = content.Document.GetElementById("pagenum");
                paging.InnerHtml = CurPostingPage.ToString();
                HtmlElement pagecount = content.Document.GetElementById("pagecount");
                pagecount.InnerHtml = TotalPostingPage.ToString();
            }
            content.Document.InvokeScript("makeEditable");
        }

        /// <summary>
        /// Paging for the posting queue, kept within 1..TotalPostingPage.
        /// </summary>
        public void GoToNextPage3()
        {
            if (CurPostingPage < TotalPostingPage)
                ShowPostingPage(_page.PageID, CurPostingPage + 1);
        }

        public void GoToPrevPage3()
        {
            if (CurPostingPage > 1)
                ShowPostingPage(_page.PageID, CurPostingPage - 1);
        }

        #endregion
    }
}

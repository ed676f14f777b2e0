/*
 * Static data access over a SQLite file, reached only through DBManager for connections,
 * non-queries and scalar reads. A page is stored as one page row plus child rows in keyword,
 * Channel and playlist keyed by PageID. SavePage writes the row and then rewrites all three child
 * sets, and GetPage rebuilds a Page from a reader row, supplying defaults for NULL columns. Videos
 * change state through flags on the Video row (Downloaded marks the posting queue; Posted, IsError
 * and IsHide mark the others), and the list, count and paging methods all filter on matching flag
 * combinations. UpgradeDB has to run before the rest, since SavePage and GetPage use columns such
 * as pagetoken and HasDescription that only the upgrade steps add.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using static AlneTia.FBJeetLib;
using Functions;

namespace AlneTia
{
    /// <summary>
    /// Handles all the database transactions
    /// </summary>
    public static class VideoDB
    {
        /// <summary>
        /// GetPage uses this as the fallback for both MaxPostCountDaily and PostGap when the page
        /// row stores NULL in those columns. A stored 0 is kept as 0, not replaced.
        /// </summary>
        private const int POST_COUNT_DEFAULT = 15; // Default MaxpostCount per Day
        /// <summary>
        /// Nothing in this class reads it. GetUnpostedVideos takes its page size as an argument, so
        /// this value matters only where a caller passes it in.
        /// </summary>
        public const int PAGE_SIZE = 20; //Controls how many videos are shown in Unposted Queue
        /// <summary>
        /// The counterpart of PAGE_SIZE for the error list. GetVideos also takes pagesize as an
        /// argument and never reads this constant.
        /// </summary>
        public const int ErrorPAGE_SIZE = 20;
        /// <summary>
        /// Shared by every SavePage call made with lockit true, so two such calls never rewrite
        /// child lists at the same moment. Calls with lockit false, and every other method here, do
        /// not take it.
        /// </summary>
        private static object lockobj = new object();

        /// <summary>
        /// This class takes care of upgrading the database in new version of AlneTia
        /// </summary>
        public static class DBUpgrader
        {
            /// <summary>
            /// Brings a version-1 database to version 2. It adds the version table holding 2, the
            /// playlist table, and four columns on Video, page and Authentication. Each statement
            /// has its own empty catch, so a failing one (for example a table or column that
            /// already exists) does not stop the later steps. Errors are never reported to the
            /// caller.
            /// </summary>
            public static void Upg1To2()
            {
                    try {
                        DBManager.ExecuteNonQuery("CREATE TABLE version (version Number);");
                    }
                    catch { }

                    // GetDatabaseVersion reads the first value of this table, so this 2 is the
                    // schema version every later start sees.
                    try {
                        DBManager.ExecuteNonQuery("INSERT INTO version (version) VALUES(2)");
                    }
                    catch { }

                    try
                    {
                        DBManager.ExecuteNonQuery("CREATE TABLE playlist (ID INTEGER PRIMARY KEY NOT NULL, PageID TEXT(100), PlayListID TEXT(500));", new Dictionary<string, object>());
                    }
                    catch
                    {}

                    try
                    {
                        // IsSearch and AddOnQueue are the columns GetUnpostedVideos filters and
                        // orders on. Without this step the video list queries would fail on the
                        // missing columns.
                        DBManager.ExecuteNonQuery("ALTER TABLE Video ADD IsSearch INTEGER;", new Dictionary<string, object>());
                    }
                    catch
                    { }

                    try
                    {
                        DBManager.ExecuteNonQuery("ALTER TABLE Video ADD AddOnQueue TEXT;", new Dictionary<string, object>());
                    }
                    catch
                    { }

                    try
                    {
                        // GetPage reads HasDescription on every page, and SavePage writes it in
                        // both its INSERT and UPDATE.
                        DBManager.ExecuteNonQuery("ALTER TABLE page ADD HasDescription INTEGER;", new Dictionary<string, object>());
                    }
                    catch
                    { }

                    try
                    {
                        // GetAPI reads AppName back, and SaveOauthAPI inserts it.
                        DBManager.ExecuteNonQuery("ALTER TABLE Authentication ADD AppName TEXT;", new Dictionary<string, object>());
                    }
                    catch
                    { }
            }

            /// <summary>
            /// Adds the column that SavePage fills from PageAccessToken and GetPage reads back. The
            /// version row is left at 2, so UpgradeDB reaches this step on every run, and the empty
            /// catch keeps the repeated ALTER from throwing.
            /// </summary>
            public static void Upg2To3()
            {
                try
                {
                    DBManager.ExecuteNonQuery("ALTER TABLE page ADD pagetoken TEXT;", new Dictionary<string, object>());
                }
                catch
                {}               
            }
        }

        /// <summary>
        /// Saves page in database
        /// </summary>
        /// <param name="page"></param>
        /// <returns>sucess status</returns>        
        public static bool SavePage(Page page,bool lockit = true)
        {
            // Upsert keyed on PageID. The existence check picks INSERT or UPDATE, and both
            // statements are bound from the same parameter set, so a new column must be added to
            // both statements and to dbParams. The returned status reflects only the page row
            // write, because the three child saves swallow their own errors.
            bool status = false;
            string Query = "";
            // IsPageExisting runs outside the try, so a failing count query throws out of SavePage
            // instead of returning false.
            if (!IsPageExisting(page.PageID))
            {
                Query = "INSERT INTO page (PageID, LastUpdatedOn, NextUpdateOn, MaxPostCountDaily, AutoUpdate, IsPrivate, PostGap, FacebookError, FBScreenName, Createdate, IsActive, DontAutoSearch, Note, VideoQuality, Disqualify, NextSearchOn, AutoAdd, HashTag, AppID, HasDescription,pagetoken) \r\n                    VALUES(@PageID, @LastUpdatedOn, @NextUpdateOn, @MaxPostCountDaily, @AutoUpdate, @IsPrivate, @PostGap, @FacebookError, @FBScreenName, @Createdate, @IsActive, @DontAutoSearch, @Note, @VideoQuality, @Disqualify, @NextSearchOn, @AutoAdd, @HashTag, @AppID, @HasDescription,@pagetoken)";
            }
            else
            {
                Query = "UPDATE page SET LastUpdatedOn=@LastUpdatedOn, DontAutoSearch=@DontAutoSearch, VideoQuality=@VideoQuality, Note=@Note, NextUpdateOn=@NextUpdateOn, MaxPostCountDaily=@MaxPostCountDaily, AutoUpdate=@AutoUpdate, IsPrivate=@IsPrivate \r\n               , PostGap=@PostGap, FacebookError=@FacebookError, FBScreenName=@FBScreenName, IsActive=@IsActive, Createdate=@Createdate, Disqualify=@Disqualify, NextSearchOn=@NextSearchOn, AutoAdd=@AutoAdd, HashTag=@HashTag, AppID=@AppID, HasDescription=@HasDescription,pagetoken=@pagetoken WHERE page.PageID=@PageID";
            }

            try
            {
                Dictionary<string, object> dbParams = new Dictionary<string, object>(){
                    {"PageID",page.PageID},{"LastUpdatedOn",page.LastUpdatedOn},
                    { "NextUpdateOn",page.NextUpdateOn},{"MaxPostCountDaily",page.MaxPostCountDaily},{"AutoUpdate",page.AutoUpdate},
                    {"IsPrivate",page.IsPrivate },{"PostGap",page.PostGap},{"FacebookError",page.FacebookError},
                    {"Createdate",page.Createdate},{"IsActive",page.IsActive},{"FBScreenName",page.FBScreenName},
                    {"DontAutoSearch",page.DontAutoSearch},
                    {"Note",page.Note},{"VideoQuality",page.VideoQuality},
                    {"Disqualify",page.Disqualify},{"NextSearchOn",page.NextSearchOn},
                    {"AutoAdd",page.AutoAddVideo},{"HashTag",page.IsHashTag},{"AppID",page.AppID},
                    {"pagetoken", page.PageAccessToken},{"HasDescription",page.HasDescription}
                };

                // A positive value from ExecuteNonQuery counts as success. When it reports zero,
                // status stays false but the child lists below are still rewritten.
                if (DBManager.ExecuteNonQuery(Query, dbParams) > 0)
                {
                    status = true;
                }

                // Null lists become empty so the save loops below can enumerate them. An empty
                // list still runs the DELETE, which leaves the page with no stored keywords,
                // channels or playlists.
                if (page.Keywords == null)
                    page.Keywords = new List<string>();
                if (page.Channels == null)
                    page.Channels = new List<string>();
                if (page.Playlists == null)
                    page.Playlists = new List<string>();

                // With lockit set, the three delete-then-insert sequences run under lockobj, so
                // concurrent SavePage calls that also pass true cannot interleave their child
                // rows. The page row write above runs outside the lock.
                if (lockit)
                {
                    lock (lockobj)
                    {
                        SavePageKeywords(page.Keywords, page.PageID);
                        SavePageChannels(page.Channels, page.PageID);
                        SavePagePlayList(page.Playlists, page.PageID);       
                    }
                }
                else
                {
                    SavePageKeywords(page.Keywords, page.PageID);
                    SavePageChannels(page.Channels, page.PageID);
                    SavePagePlayList(page.Playlists, page.PageID);               
                }
            }
            catch (Exception)
            {
            }
            page = null;
            return status;
        }

        /// <summary>
        /// Save Authorized API Details
        /// </summary>
        /// <param name="Oauth"></param>
        /// <returns></returns>
        public static bool SaveOauthAPI(Authentication Oauth)
        {
            // Always inserts a new row, with no check for an existing FBAppID. Duplicates matter
            // because GetAllAPI keys its result by that value. The statement is not inside a try,
            // so database errors reach the caller.
            bool status = false;
            int i = DBManager.ExecuteNonQuery(@"INSERT INTO Authentication (FBAppID, FBAppSecret, AppName, FacebookAccessToken, Success_Code, CreateDate, IsActive) 
                    VALUES(@FBAppID, @FBAppSecret,@AppName, @FacebookAccessToken, @Success_Code, @Createdate, @IsActive)",
               new Dictionary<string, object>(){ {"FBAppID",Oauth.FBAppID},{"FBAppSecret",Oauth.FBAppSecret},
                {"FacebookAccessToken",Oauth.FacebookAccessToken},{"Success_Code",Oauth.Success_Code},{"Createdate",Oauth.CreateDate},
                {"IsActive",Oauth.IsActive}, {"AppName",Oauth.AppName}});
            Oauth = null; 
            if (i > 0)
            {
                status = true;
            }
            return status;
        }

        public static bool UpdateOauthAPI(Authentication Oauth)
        {
            // Changes the secret, token, success code and date only on an active row whose FBAppID
            // matches. AppName and IsActive stay unchanged, and the IsActive entry in the
            // parameter set has no placeholder in the statement. Any exception while executing
            // yields false.
            bool status = false;
            string Query = "";
            
            if (IsAPIExisting(Oauth.FBAppID))
            {
                Query = "UPDATE Authentication SET FBAppSecret=@FBAppSecret,CreateDate=@CreateDate, FacebookAccessToken=@Accesstoken, Success_Code=@Success_Code WHERE IsActive = 1 AND Authentication.FBAppID=@FBAppID";
            }
            try
            {
                int i = DBManager.ExecuteNonQuery(Query,
                    new Dictionary<string, object>(){ {"FBAppID",Oauth.FBAppID},{"FBAppSecret",Oauth.FBAppSecret},{"IsActive",Oauth.IsActive},{"Success_Code",Oauth.Success_Code},
                                                                    {"Accesstoken",Oauth.FacebookAccessToken},{"CreateDate",Oauth.CreateDate}});
                Oauth = null;                
                if (i > 0)
                {
                    status = true;
                }
            }
            catch (Exception)
            {
            }
            return status;
        }

        /// <summary>
        /// Changes Page's Next update date in database
        /// </summary>
        /// <param name="id"></param>
        /// <param name="nextupdatedate"></param>
        public static void ChangePageNextUpdateDate(string id, DateTime nextupdatedate)
        {
            // GetPagesToPostOn selects a page once this value is earlier than the local time.
            // Errors are swallowed, so the caller cannot tell whether the row changed, and an
            // unknown PageID is a silent no-op.
            try
            {
                DBManager.ExecuteNonQuery("UPDATE page SET NextUpdateOn=@NextUpdateOn WHERE PageID= @id",
                    new Dictionary<string, object>(){ {"NextUpdateOn",nextupdatedate}, {"id",id}});
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Changes Page's Last update date in database
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lasteupdatedate"></param>
        public static void ChangePageLastUpdateDate(string id, DateTime lasteupdatedate)
        {
            // SavePage also writes LastUpdatedOn, so a later SavePage with an older Page object
            // will overwrite what this method stored.
            try
            {
                DBManager.ExecuteNonQuery("UPDATE page SET LastUpdatedOn=@LastUpdatedOn WHERE PageID=@id",
                    new Dictionary<string, object>(){ {"LastUpdatedOn",lasteupdatedate }, {"id",id}});
            }
            catch (Exception)
            {
            }
        }

        public static void ChangePageLastSearchDate(string pageid, DateTime lastsearchdate)
        {
            // SavePage never writes LastSearchOn, so this method is the only writer of that column
            // in this class. GetPage falls back to Page.BEGIN_DATE while it is NULL.
            try
            {
                DBManager.ExecuteNonQuery("UPDATE page SET LastSearchOn=@lastsearchdate WHERE PageID=@pageid",
                    new Dictionary<string, object>(){ {"lastsearchdate",lastsearchdate }, {"pageid",pageid}});
            }
            catch (Exception)
            {
            }
        }

        public static void ChangePageNextSearchDate(string pageid, DateTime nextSearchOn)
        {
            // GetPagesToSearchYoutube compares NextSearchOn with the local clock. Moving it into
            // the future keeps the page out of that list until the time passes.
            try
            {
                DBManager.ExecuteNonQuery("UPDATE Page SET NextSearchOn=@nextSearchOn WHERE PageID=@pageid",
                    new Dictionary<string, object>(){ {"nextSearchOn",nextSearchOn}, {"pageid",pageid}});
            }
            catch (Exception)
            {
            }
        }

        #region PageChannels
        /// <summary>
        /// Saves Youtube Channels in database
        /// </summary>
        /// <param name="channels"></param>
        /// <param name="id"></param>
        public static void SavePageChannels(List<string> channels,string id)
        {
            // Replaces the set rather than merging it: all channel rows of the page are deleted
            // first, then one insert runs per list entry. There is no transaction, so an exception
            // midway leaves only the entries inserted before it. Duplicate entries in the list are
            // stored as separate rows.
            try
            {
                //First delete existing Channels and add all channels in the list
                string Query = "DELETE FROM Channel WHERE PageID=@id";
                DBManager.ExecuteNonQuery(Query, new Dictionary<string, object>() { { "id", id } });

                Query = "INSERT INTO Channel (PageID, ChannelURL) VALUES(@id, @channel)";
                foreach (string channel in channels)
                {
                    DBManager.ExecuteNonQuery(Query,
                        new Dictionary<string, object>() { { "id", id }, { "channel", channel } });
                }
            }
            catch (Exception)
            {
            }           
        }

        /// <summary>
        /// Does Channel exist for the given page
        /// </summary>
        /// <param name="argchannel"></param>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public static bool IsChannelExisting(string argchannel, string pageid)
        {
            // The inner join with page means channel rows whose page row has gone are not counted.
            // The query is not wrapped in a try, so a database error propagates to the caller.
            bool next = false;
            int count = Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(Channel.ID) FROM Channel INNER JOIN page ON page.PageID= Channel.PageID WHERE Channel.ChannelURL=@channelurl AND Channel.PageID=@pageid",
                   new Dictionary<string, object>(){{"channelurl",argchannel }, {"pageid",pageid}}));
            if (count > 0)
            {
                next = true;  
            }
            return next;
        }

        /// <summary>
        /// Get all channel of a page
        /// </summary>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public static List<string> GetPageChannels(string pageid)
        {          
            // Returns an empty list both when the page has no channels and when the query fails,
            // because the catch is empty.
            string Query = "SELECT ChannelURL FROM channel WHERE PageID=@pageid";
            List<string> channellist = new List<string>();
            try
            {
                // Each call opens its own connection from DBManager and disposes it when the using
                // block ends. The reader is closed before the connection.
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {                   
                    SQLiteCommand command = new SQLiteCommand(Query, Conn);
                    command.Parameters.AddWithValue("pageid", pageid);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                channellist.Add(reader["channelurl"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return channellist;
        }
        #endregion

        #region PagePlaylist
        public static bool IsPlayListExisting(string argchannel, string pageid)
        {
            // The same check as IsChannelExisting, run against the playlist table. Here argchannel
            // carries a PlayListID value.
            bool next = false;
            int count = Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(playlist.ID) FROM playlist INNER JOIN page ON page.PageID= playlist.PageID WHERE playlist.PlayListID=@id AND playlist.PageID=@pageid",
                  new Dictionary<string, object>() { { "id", argchannel }, { "pageid", pageid } }));
            if (count > 0)
            {
                next = true;
            }
            return next;
        }    

        /// <summary>
        /// Saves Youtube Playlists in database
        /// </summary>
        /// <param name="playlist"></param>
        /// <param name="id"></param>
        public static void SavePagePlayList(List<string> playlist, string id)
        {
            // Works like SavePageChannels: all of the page's playlist rows are deleted, then each
            // entry is inserted. A failure part way through leaves a partial set with no rollback.
            try
            {
                //First delete existing playlists and add all playlists in the list
                string Query = "DELETE FROM playlist WHERE PageID=@id";
                DBManager.ExecuteNonQuery(Query, new Dictionary<string, object>() { { "id", id } });

                Query = "INSERT INTO playlist (PageID, PlayListID) VALUES(@id, @channel)";
                foreach (string list in playlist)
                {
                    DBManager.ExecuteNonQuery(Query,
                        new Dictionary<string, object>() { { "id", id }, { "channel", list } });
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Get all playlists of a page
        /// </summary>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public static List<string> GetPagePlayList(string pageid)
        {
            // An empty list means either no playlists or a failed read; the two cases cannot be
            // told apart.
            string Query = "SELECT PlayListID FROM playlist WHERE PageID=@pageid";
            List<string> playlistlist = new List<string>();
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {
                    SQLiteCommand command = new SQLiteCommand(Query, Conn);
                    command.Parameters.AddWithValue("pageid", pageid);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                playlistlist.Add(reader["PlayListID"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return playlistlist;
        }
        #endregion

        #region PageKeywords
        /// <summary>
        /// Saves Youtube Keywords in database
        /// </summary>
        /// <param name="keywords"></param>
        /// <param name="pageid"></param>
        public static void SavePageKeywords(List<string> keywords, string pageid)
        {
            // Keywords are rewritten as a whole set on every SavePage, the same way as channels
            // and playlists. An exception after the DELETE leaves the page with fewer keywords
            // than the list held.
            try
            {
                //First delete existing keyword and add all keywords in the list
                string Query = "DELETE FROM keyword WHERE PageID=@pageid";
                DBManager.ExecuteNonQuery(Query, new Dictionary<string, object>() { { "pageid", pageid } });

                Query = "INSERT INTO keyword (PageID, keyword) VALUES(@pageid, @keyword)";
                foreach (string keyword in keywords)
                {
                    DBManager.ExecuteNonQuery(Query,
                        new Dictionary<string, object>() { { "pageid", pageid }, { "keyword", keyword } });
                }
            }
            catch (Exception)
            {
            }
            
        }
        #endregion

        #region IsExisting
        /// <summary>
        /// Does Page exist in database
        /// </summary>
        /// <param name="argPageID"></param>
        /// <returns></returns>
        public static bool IsPageExisting(string argPageID)
        {
            // SavePage relies on this result to choose INSERT or UPDATE. Errors propagate instead
            // of returning false.
            bool next = false;
            int count = Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(PageID) FROM page WHERE PageID=@pageid",
                   new Dictionary<string, object>(){{"pageid",argPageID }}));
            if (count > 0)
            {
                next = true;
            }
            return next;
        }

        public static bool IsAPIExisting(string argpageID)
        {
            // Unlike IsPageExisting, any error returns false. Inactive rows are counted too, while
            // UpdateOauthAPI's UPDATE only touches active ones.
            string Query = "SELECT COUNT(FBAppID) FROM Authentication WHERE FBAppID=@id";
            try
            {
                return Convert.ToInt32(DBManager.ExecuteScalar(Query, new Dictionary<string, object>() { { "id", argpageID } })) > 0;
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion      

        public static int GetPageCount()
        {
            // Counts every page row regardless of IsActive, AutoUpdate or schedule.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(PageID) FROM page"));
        }

        public static int GetApiCount()
        {
            // Counts all Authentication rows, inactive ones included, whereas GetAllAPI lists only
            // active ones.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(FBAppID) FROM Authentication"));
        }

        //returns Used API count
        public static int GetApiUseCount(string appid)
        {
            // Counts pages whose AppID points at this app. The join repeats each page once per
            // Authentication row sharing that FBAppID, so duplicate app rows raise the count.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(page.AppID) FROM Authentication INNER JOIN page ON Authentication.FBAppID = page.AppID where Authentication.FBAppID = @appid",
                new Dictionary<string, object>() { { "appid", appid } }));
        }

        public static Authentication GetAPIProperty(string argApiID)
        {
            // When several active rows match, the loop keeps the last one read. When none match,
            // the result is a fresh Authentication rather than null, with its fields at their
            // initial values.
            string Query = "SELECT * FROM Authentication where IsActive = 1 AND FBAppID=@id";
            Authentication auth = new Authentication();
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {                    
                    SQLiteCommand command = new SQLiteCommand(Query, Conn);
                    command.Parameters.AddWithValue("id", argApiID);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                auth = GetAPI(reader);
                            }
                        }
                    }
                    
                }
            }
            catch (Exception)
            {
            }
            return auth;
        }

        public static Dictionary<string, Authentication> GetAllAPI()
        {
            // Returns the active apps keyed by FBAppID, reading rows in CreateDate order.
            string Query = "SELECT * FROM Authentication where IsActive = 1 ORDER BY CreateDate";
            Dictionary<string, Authentication> apilist = new Dictionary<string, Authentication>();
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {
                    SQLiteCommand command = new SQLiteCommand(Query, Conn);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // A later row with the same FBAppID replaces the earlier one, so
                                // the newest of the app's rows is kept.
                                Authentication auth = GetAPI(reader);
                                apilist[auth.FBAppID] = auth;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return apilist;
        }

        private static Authentication GetAPI(SQLiteDataReader reader)
        {
            // Maps the reader's current row to an Authentication. Each column is copied only when
            // it is not NULL, so NULL columns keep the new object's defaults.
            Authentication auth = new Authentication();

            if (reader["FBAppID"] != DBNull.Value)
            {
                auth.FBAppID = reader["FBAppID"].ToString();
            }

            if (reader["FBAppSecret"] != DBNull.Value)
            {
                auth.FBAppSecret = reader["FBAppSecret"].ToString();
            }

            if (reader["AppName"] != DBNull.Value)
            {
                auth.AppName = reader["AppName"].ToString();
            }

            if (reader["FacebookAccessToken"] != DBNull.Value)
            {
                auth.FacebookAccessToken = reader["FacebookAccessToken"].ToString();
            }

            if (reader["Success_Code"] != DBNull.Value)
            {
                auth.Success_Code = reader["Success_Code"].ToString();
            }

            if (reader["CreateDate"] != DBNull.Value)
            {
                // CreateDate is converted through its string form, so Convert.ToDateTime parses it
                // with the current culture's date rules.
                auth.CreateDate = Convert.ToDateTime(reader["CreateDate"].ToString());
            }

            if (reader["IsActive"] != DBNull.Value)
            {
                auth.IsActive = Convert.ToBoolean(reader["IsActive"]);
            }

            return auth;
        }

        /// <summary>
        /// Get list of all pages
        /// </summary>
        /// <returns>List of Pages</returns>
        public static List<FBJeetLib.Page> GetAllPages()
        {
            // Child lists are not loaded here. Keywords, channels and playlists come separately
            // from GetPageKeywords, GetPageChannels and GetPagePlayList.
            string Query = "SELECT * FROM page";
            List<FBJeetLib.Page> pagelist = new List<FBJeetLib.Page>();
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {
                    SQLiteCommand command = new SQLiteCommand(Query, Conn);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                FBJeetLib.Page page = GetPage(reader);
                                pagelist.Add(page);
                                page = null;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return pagelist;
        }

        /// <summary>
        /// Use it with SQLiteDataReader which is next to read
        /// i.e. datareader.HasRows also true        
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static FBJeetLib.Page GetPage(SQLiteDataReader reader)
        {
            // Maps only the current row, so the caller must already have called Read. Every column
            // named below must exist in the result set; a query missing one such as pagetoken
            // makes the indexer throw.
            FBJeetLib.Page page = new FBJeetLib.Page();

            if (reader["PageID"] != DBNull.Value)
            {
                page.PageID = reader["PageID"].ToString();
            }

            if (reader["AutoUpdate"] != DBNull.Value)
            {
                page.AutoUpdate = Convert.ToBoolean(reader["AutoUpdate"]);
            }

            if (reader["AutoAdd"] != DBNull.Value)
            {
                page.AutoAddVideo = Convert.ToBoolean(reader["AutoAdd"]);
            }

            if (reader["HashTag"] != DBNull.Value)
            {
                page.IsHashTag = Convert.ToBoolean(reader["HashTag"]);
            }

            if (reader["HasDescription"] != DBNull.Value)
            {
                page.HasDescription = Convert.ToBoolean(reader["HasDescription"]);
            }

            //every datareader holds exception when null value is converted
            page.LastUpdatedOn = reader["LastUpdatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["LastUpdatedOn"]) : Page.BEGIN_DATE;

            // A NULL column becomes POST_COUNT_DEFAULT, 15. A stored 0 stays 0.
            page.MaxPostCountDaily = reader["MaxPostCountDaily"] != DBNull.Value ? Convert.ToInt32(reader["MaxPostCountDaily"]) : POST_COUNT_DEFAULT;

            // NULL schedule dates become Page.BEGIN_DATE on the object. The SQL filters in
            // GetPagesToPostOn and GetPagesToSearchYoutube see the raw NULL instead, and since
            // NULL compared with a time is never true, those pages are not selected there.
            page.NextUpdateOn = reader["NextUpdateOn"] != DBNull.Value ? Convert.ToDateTime(reader["NextUpdateOn"]) : Page.BEGIN_DATE;

            // PostGap shares the fallback of 15 with MaxPostCountDaily when the column is NULL.
            page.PostGap = reader["PostGap"] != DBNull.Value ? Convert.ToInt32(reader["PostGap"]) : POST_COUNT_DEFAULT;

            if (reader["IsPrivate"] != DBNull.Value)
            {
                page.IsPrivate = Convert.ToBoolean(reader["IsPrivate"]);
            }
            
            // LastSearchOn is set only through ChangePageLastSearchDate, so pages never searched
            // read back as Page.BEGIN_DATE.
            page.LastSearchOn = reader["LastSearchOn"] != DBNull.Value ? Convert.ToDateTime(reader["lastSearchOn"]) : Page.BEGIN_DATE;

            page.NextSearchOn = reader["NextSearchOn"] != DBNull.Value ? Convert.ToDateTime(reader["nextSearchOn"]) : Page.BEGIN_DATE;

            if(reader["CreateDate"] != DBNull.Value)
            {
                page.Createdate = Convert.ToDateTime(reader["CreateDate"]);
            }

            if (reader["FacebookError"] != DBNull.Value)
            {
                page.FacebookError = Convert.ToBoolean(reader["FacebookError"]);
            }

            if (reader["FBScreenName"] != DBNull.Value)
            {
                page.FBScreenName = reader["FBScreenName"].ToString();
            }

            if (reader["IsActive"] != DBNull.Value)
            {
                page.IsActive = Convert.ToBoolean(reader["IsActive"]);
            }
            if (reader["Note"] != DBNull.Value)
            {
                page.Note = reader["Note"].ToString();
            }

            if (reader["AppID"] != DBNull.Value)
            {
                page.AppID = reader["AppID"].ToString();
            }

            if (reader["pagetoken"] != DBNull.Value)
            {
                page.PageAccessToken = reader["pagetoken"].ToString();
            }

            if (reader["VideoQuality"] != DBNull.Value)
            {
                page.VideoQuality = Convert.ToInt32(reader["VideoQuality"]);
            }

            if (reader["DontAutoSearch"] != DBNull.Value)
            {
                page.DontAutoSearch = Convert.ToBoolean(reader["DontAutoSearch"]);
            }

            if (reader["Disqualify"] != DBNull.Value)
            {
                // Disqualify is stored as text and parsed with Enum.Parse, which accepts either a
                // member name or a numeric string. Any other text throws.
                page.Disqualify = (Page.PageLinkType)Enum.Parse(typeof(FBJeetLib.Page.PageLinkType), reader["Disqualify"].ToString()); 
            }
            return page;
        }

        /// <summary>
        /// Get page from pageid
        /// </summary>
        /// <param name="argPageID">PageID to search</param>
        /// <returns>Page else null</returns>
        public static FBJeetLib.Page GetPage(string argPageID)
        {
            // Unlike most readers here, this method has no try/catch, so query or mapping errors
            // reach the caller. When no row matches, the result is null.
            string Query = "SELECT * FROM page WHERE PageID=@pageid";
            FBJeetLib.Page page = null;
            using (SQLiteConnection Conn = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(Query, Conn);
                command.Parameters.AddWithValue("pageid", argPageID);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    // PageID is matched with equality, so at most the first matching row is
                    // mapped.
                    if (reader.HasRows)
                    {                        
                        reader.Read();
                        page = GetPage(reader);                       
                    }
                }
            }
            return page;
        }

        /// <summary>
        /// Get all pages where NextSearchOn &lt; now
        /// </summary>
        /// <returns></returns>
        public static List<Page> GetPagesToSearchYoutube()
        {
            // The comparison happens in SQL against the local time as text in YYYY-MM-DD HH:MM:SS
            // form, so it orders correctly only for values stored in that sortable form. A NULL
            // NextSearchOn or DontAutoSearch keeps the page out, because the comparisons are not
            // true for NULL.
            string Query = "SELECT * FROM page WHERE NextSearchOn < datetime('now','localtime') AND DontAutoSearch = 0";
            List<Page> pagelist = new List<Page>();
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {
                    SQLiteCommand command = new SQLiteCommand(Query, Conn);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                FBJeetLib.Page page = GetPage(reader);
                                pagelist.Add(page);
                                page = null;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return pagelist;
        }

        /// <summary>
        /// Get all pages where NextUpdate &lt; now
        /// </summary> 
        /// <returns></returns>
        public static List<Page> GetPagesToPostOn()
        {
            // Selects pages due for posting. Rows with AutoUpdate NULL or 0, or NextUpdateOn NULL,
            // are skipped, and the date comparison follows the same text rule as
            // GetPagesToSearchYoutube.
            string Query = "SELECT * FROM page WHERE NextUpdateOn < datetime('now','localtime') AND Autoupdate = 1";
            List<Page> pagelist = new List<Page>();
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {
                    SQLiteCommand command = new SQLiteCommand(Query, Conn);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                FBJeetLib.Page page = GetPage(reader);
                                pagelist.Add(page);
                                page = null;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return pagelist;
        }

        /// <summary>
        /// Get all keyword of a page
        /// </summary>
        /// <param name="postid"></param>
        /// <returns></returns>
        public static List<string> GetPageKeywords(string postid)
        {
            // The postid argument is compared with PageID. Failures return an empty list, just
            // like a page with no keywords.
            string Query = "SELECT Keyword FROM Keyword WHERE PageID=@postid";
            List<string> keywordlist = new List<string>();
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {
                    SQLiteCommand command = new SQLiteCommand(Query, Conn);
                    command.Parameters.AddWithValue("postid", postid);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                keywordlist.Add(reader["Keyword"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return keywordlist;
        }

        #region Video handling
        /// <summary>
        /// Saves Video in database
        /// </summary>
        /// <param name="video"></param>
        /// <returns>Videoid else 0 if error or empty input</returns>
        public static int SaveVideo(Video video, bool lupdated = true)
        {
            // For the existence check a video is identified by URL together with PageID, so the
            // same URL can be stored once per page. The method returns 0 when the row exists and
            // lupdated is false, and 0 on any exception; otherwise it returns the value
            // ExecuteNonQuery reports. IsVideoExisting runs outside the try, so its errors
            // propagate.
            string Query = "";
            if (!IsVideoExisting(video.Url,video.PageID))
            {
                Query = "INSERT INTO Video (PageID, Keywords, Categories, Description, Title, Thumbnail, Author, CollectedOn, Rating, Posted, Postedon, URL, FilePath, Downloaded, PostedVideoID, IsError, Reason, IsHide, AddOnQueue, IsSearch) \r\n                      VALUES(@PageID, @Keywords, @Categories, @Description, @Title, @Thumbnail, @Author, @CollectedOn, @Rating, @Posted, @Postedon, @URL, @FilePath, @Downloaded, @PostedVideoID, @IsError, @Reason, @IsHide, @AddOnQueue, @IsSearch)";

            }
            else if (lupdated)
            {
                Query = "UPDATE Video SET PageID=@PageID, Keywords=@Keywords, Categories=@Categories, Description=@Description, Title=@Title, Thumbnail=@Thumbnail, Author=@Author, Collectedon=@CollectedOn, IsError=@IsError, Reason=@Reason, Rating=@Rating, Posted=@Posted, Postedon=@Postedon, FilePath=@FilePath, Downloaded=@Downloaded, PostedVideoID=@PostedVideoID, IsHide=@IsHide, AddOnQueue=@AddOnQueue, IsSearch=@IsSearch WHERE URL=@URL AND PageID=@PageID";
            }
         
            if (!string.IsNullOrEmpty(Query))
            {
                try
                {
                    // Downloaded is written from IsPostingVideo. That flag moves a video from the
                    // unposted list into the posting queue in every query below.
                    int i = DBManager.ExecuteNonQuery(Query,new Dictionary<string, object>(){
                    {"PageID",video.PageID},{"Keywords", video.Keywords.GetWordInLimit(250)},{"Categories",video.Categories},
                    {"Description",video.Description},{"Title",video.Title},{"Thumbnail",video.Thumbnail},
                    {"Author", video.Author},{"CollectedOn",video.CollectedOn},{"Rating",video.Rating},{"Posted",video.Posted},
                    {"Postedon",video.PostedOn},{"FilePath",video.FilePath},{"Downloaded",video.IsPostingVideo},
                    {"PostedVideoID",video.PostedVideoID},{"URL",video.Url},{"Reason",video.Reason},{"IsError",video.IsError},
                    {"IsHide",video.IsHide},
                    {"AddOnQueue", video.AddOnQueue},{"IsSearch",video.IsSearch}
                });
                    video = null;
                    return i;
                }catch (Exception)
                {
                    return 0;
                }
            }
            else
                return 0;
        }

        /// <summary>
        /// Does Video exist in database
        /// </summary>
        /// <param name="youtubevideoid">YutubeCode</param>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public static bool IsVideoExisting(string youtubevideoid, string pageid)
        {
            // Hidden, posted and error rows all count, so a video hidden by DeleteError or
            // DeleteQueue still blocks a fresh insert for that page.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(ID) FROM Video WHERE URL=@utubecode AND PageID=@pageid",
                  new Dictionary<string, object>(){{"utubecode",youtubevideoid}, {"pageid",pageid}}))>0;
        }

        /// <summary>
        /// Get unposted video for that page.
        /// </summary>
        /// <param name="pageid"></param>
        /// <param name="IspostingVideo"></param>
        /// <returns></returns>
        public static Video GetUnpostedVid(string pageid, bool IspostingVideo)
        {
            // Picks the next video for a page. IspostingVideo chooses queued rows (Downloaded 1)
            // or the unposted list (Downloaded 0). The flag is concatenated into the SQL, but it
            // can only be 0 or 1.
            int DownloadReadyflag = 0;
            if (IspostingVideo)
                DownloadReadyflag = 1;
            // Takes the oldest AddOnQueue first. SQLite sorts NULLs before other values in
            // ascending order, so rows with no queue time come first. The joined page must have
            // Autoupdate = 1, or nothing is returned.
            string Query = "SELECT * FROM Video V INNER JOIN page P ON V.PageID = P.PageID WHERE P.Autoupdate = 1 AND V.Downloaded="+DownloadReadyflag+" AND P.PageID=@pageid AND V.Posted = 0 AND V.IsError = 0 AND V.IsHide = 0 ORDER BY V.AddOnQueue LIMIT 1";
            Video vid = null;
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {                    
                    var command = new SQLiteCommand(Query, Conn);
                    command.Parameters.AddWithValue("pageid", pageid);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();                            
                            vid = GetVideo(reader);
                        }
                    }                    
                }
            }
            catch (Exception)
            { }
            return vid;
        }

        /// <summary>
        /// Get video by its ID
        /// </summary>
        /// <param name="videoid">videoid</param>
        /// <returns>else null on error or not found</returns>
        public static FBJeetLib.Video GetVideoFromID(int videoid)
        {
            // Returns the first matching row or null. Errors are swallowed and also yield null.
            string Query = "SELECT * FROM video WHERE ID=@videoid";
            FBJeetLib.Video vid = null;
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {
                    SQLiteCommand command = new SQLiteCommand(Query, Conn);
                    command.Parameters.AddWithValue("videoid", videoid);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();                            
                            vid = GetVideo(reader);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return vid;
        }

        /// <summary>
        /// Get video by its URL
        /// </summary>
        /// <param name="videourl">videourl</param>
        /// <param name="pageid">the page whose row is wanted</param>
        /// <returns>else null on error or not found</returns>
        public static FBJeetLib.Video GetVideoFromURL(string videourl, string pageid)
        {
            // The same URL can be stored once per page, so the page's own row is the one mapped.
            string Query = "SELECT * FROM video WHERE URL=@videoid AND PageID=@pageid";
            FBJeetLib.Video vid = null;
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {
                    SQLiteCommand command = new SQLiteCommand(Query, Conn);
                    command.Parameters.AddWithValue("videoid", videourl);
                    command.Parameters.AddWithValue("pageid", pageid);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();                            
                            vid = GetVideo(reader);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return vid;
        }

        /// <summary>
        /// Use it with SQLiteDataReader which is next to read
        /// i.e. datareader.HasRows also true
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static FBJeetLib.Video GetVideo(SQLiteDataReader reader)
        {
            // Copies each non-NULL column of the current row into a new Video; NULL columns keep
            // the Video defaults. The reader must already be positioned with Read.
            FBJeetLib.Video video = new FBJeetLib.Video();
            if (reader["Author"] != DBNull.Value)
            {
                video.Author = reader["Author"].ToString();
            }
            if (reader["PageID"] != DBNull.Value)
            {
                video.PageID = reader["PageID"].ToString();
            }

            if (reader["Categories"] != DBNull.Value)
            {
                video.Categories = reader["Categories"].ToString();
            }

            if (reader["CollectedOn"] != DBNull.Value)
            {
                video.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            }

            if (reader["Description"] != DBNull.Value)
            {
                video.Description = reader["Description"].ToString();
            }

            if (reader["ID"] != DBNull.Value)
            {
                video.ID = Convert.ToInt32(reader["ID"]);
            }

            if (reader["Keywords"] != DBNull.Value)
            {
                video.Keywords = reader["Keywords"].ToString();
            }

            if (reader["Posted"] != DBNull.Value)
            {
                video.Posted = Convert.ToBoolean(reader["Posted"]);
            }

            if (reader["Postedon"] != DBNull.Value)
            {
                video.PostedOn = Convert.ToDateTime(reader["Postedon"]);
            }

            // AddOnQueue is the sort key for the posting queue in GetUnpostedVid and
            // GetUnpostedVideos, so a NULL here leaves the Video default.
            if (reader["AddOnQueue"] != DBNull.Value)
            {
                video.AddOnQueue = Convert.ToDateTime(reader["AddOnQueue"]);
            }

            if (reader["Rating"] != DBNull.Value)
            {
                video.Rating = Convert.ToInt32(reader["Rating"]);
            }

            if (reader["Thumbnail"] != DBNull.Value)
            {
                video.Thumbnail = reader["Thumbnail"].ToString();
            }

            if (reader["Title"] != DBNull.Value)
            {
                video.Title = reader["Title"].ToString();
            }

            if (reader["URL"] != DBNull.Value)
            {
                video.Url = reader["URL"].ToString();
            }

            if (reader["FilePath"] != DBNull.Value)
            {
                video.FilePath = reader["FilePath"].ToString();
            }

            if (reader["Downloaded"] != DBNull.Value)
            {
                // Downloaded maps back to IsPostingVideo, the reverse of the mapping SaveVideo
                // writes.
                video.IsPostingVideo = Convert.ToBoolean(reader["Downloaded"]);
            }

            if (reader["IsSearch"] != DBNull.Value)
            {
                video.IsSearch = Convert.ToBoolean(reader["IsSearch"]);
            }

            if (reader["FilePath"] != DBNull.Value)
            {
                video.FilePath = reader["FilePath"].ToString();
            }

            if (reader["PostedVideoID"] != DBNull.Value)
            {
                video.PostedVideoID = reader["PostedVideoID"].ToString();
            }

            if (reader["IsError"] != DBNull.Value)
            {
                video.IsError = Convert.ToBoolean(reader["IsError"]);
            }

            if (reader["IsHide"] != DBNull.Value)
            {
                video.IsHide = Convert.ToBoolean(reader["IsHide"]);
            }
            if (reader["Reason"] != DBNull.Value)
            {
                video.Reason = reader["Reason"].ToString();
            }
            return video;
        }

        /// <summary>
        /// Return minimum ID of the unposted videos for the given page
        /// </summary>
        /// <param name="pageid"></param>
        /// <param name="IspostingVideo"></param>
        /// <returns></returns>
        public static int GetVidMaxID(string pageid, bool IspostingVideo)
        {
            // Returns the smallest ID of the visible, unposted, non-error rows with the chosen
            // Downloaded value. With no such rows, MIN gives NULL and the method returns 0.
            // GetUnpostedVideos uses this as the first ID of page 1 in unposted mode.
            int DownloadReadyflag = 0;
            if (IspostingVideo)
                DownloadReadyflag = 1;
            object mID = DBManager.ExecuteScalar("SELECT MIN(ID) FROM Video WHERE PageID=@pageid AND IsError = 0 And IsHide = 0 And Posted = 0 AND Downloaded ="+ DownloadReadyflag, 
                new Dictionary<string, object>() { { "pageid", pageid } });
            if (mID != DBNull.Value)
                return Convert.ToInt32(mID);
            return 0;
        }

        public static DateTime GetVidMaxDate(string pageid)
        {
           // Returns the latest AddOnQueue in the posting queue, the top of page 1 when the queue
           // is listed newest first. With an empty queue it falls back to DateTime.Now, so the
           // main query still has an upper bound.
           object LastQueue =  DBManager.ExecuteScalar("SELECT MAX(AddOnQueue) FROM Video WHERE PageID=@pageid AND IsError = 0 And IsHide = 0 And Posted = 0 AND Downloaded =1",
                new Dictionary<string, object>() { { "pageid", pageid } });
            if (LastQueue != DBNull.Value)
                return Convert.ToDateTime(LastQueue);
            return DateTime.Now;
        }

        /// <summary>
        /// Return maximum ID for the video which are error
        /// </summary>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public static int GetVidMaxIDError(string pageid)
        {
            // Returns the largest ID among visible unposted error rows, or 0 when there are none.
            // GetVideos pages downward from it.
            object mID = DBManager.ExecuteScalar("SELECT MAX(ID) FROM Video WHERE PageID=@pageid AND IsError = 1 And IsHide = 0 And Posted = 0", new Dictionary<string, object>() { { "pageid", pageid } });

            if (mID != DBNull.Value) 
                return Convert.ToInt32(mID);
            return 0;
        }

        /// <summary>
        /// Return one page of unposted or queued videos for the given page
        /// </summary>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public static List<FBJeetLib.Video> GetUnpostedVideos(string pageid, int page, int pagesize, bool ISpostingvideo, bool IsSearch = true, bool ShowAll = false)
        {
            // Keyset paging. Instead of using OFFSET, the method steps forward page-1 times to
            // find where the requested page starts, then reads pagesize rows from that point.
            // Unposted mode orders by ID ascending and starts from GetVidMaxID. Queue mode
            // (ISpostingvideo) orders by AddOnQueue descending and starts from GetVidMaxDate.
            string OrderByclause = "ORDER BY ID";
            int DownloadReadyflag = 0;
            int maxvid = 0;
            int IsSearchFlag = 0;
            DateTime date = new DateTime() ;

            if (ISpostingvideo) //if it is a queue - for downloaded videos
            {               
                DownloadReadyflag = 1;
                OrderByclause = "ORDER BY AddOnQueue DESC";  //next 20 is always below of last 20, never cross boundary
                date = GetVidMaxDate(pageid);
            }
            else //for unposted videos queue
            {
                // A result of 0 means no unposted rows, which skips the stepping loop, and the
                // final query with ID >= 0 then finds nothing.
                maxvid = GetVidMaxID(pageid, ISpostingvideo);
            }
            // IsSearch selects one of the two stored values. Rows whose IsSearch is NULL match
            // neither value and appear only with ShowAll.
            if (IsSearch)
                IsSearchFlag = 1;

            string Query;
            //reduce the rows to minimum required                        
            if (maxvid > 0 && !ISpostingvideo && page > 1)
            {
                // Example with IDs 1..50 and pagesize 20. Page 1 starts at 1 and reads 1..20. For
                // page 2, one step takes the 20 IDs after 1 (2..21) and keeps their maximum, 21,
                // so the main query reads 21..40. For page 3, a second step from 21 yields 41. The
                // step uses ID > start while the final read uses ID >= start, so the start row is
                // the first row of the page.
                for (int i = 1; i < page; i++)
                {
                    Query = "SELECT MAX(ID) FROM (SELECT ID FROM Video WHERE PageID=@pageid AND Posted = 0 AND IsError = 0 AND IsSearch= " + IsSearchFlag +
                   " AND IsHide = 0 AND Downloaded =" + DownloadReadyflag + " AND ID > @startid " + OrderByclause + " LIMIT " + pagesize + ") AS tb ";
                    // ShowAll drops the IsSearch filter. The final query below makes the same
                    // choice, so the stepping and the read agree on which rows exist.
                    if (ShowAll)
                        Query = "SELECT MAX(ID) FROM (SELECT ID FROM Video WHERE PageID=@pageid AND Posted = 0 AND IsError = 0 AND IsHide = 0 AND Downloaded =" + DownloadReadyflag + " AND ID > @startid " + OrderByclause + " LIMIT " + pagesize + ") AS tb ";  
                    try
                    {
                        object vidid = DBManager.ExecuteScalar(Query, new Dictionary<string, object>() { { "pageid", pageid }, { "startid", maxvid } });
                        // Stepping past the last row makes MAX NULL, and the method then returns
                        // null rather than an empty list. A failing step does the same.
                        if (vidid != DBNull.Value)
                            maxvid = Convert.ToInt32(vidid);
                        else
                            return null;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }

            if (ISpostingvideo && page>1)
            {
                // Queue example with 50 rows timed t50 (newest) down to t1, pagesize 20. Page 1
                // reads t50..t31 from the start date t50. For page 2, the step takes the 20 times
                // below t50 (t49..t30) and keeps their minimum, t30, so the read returns t30..t11.
                for (int i = 1; i < page; i++)
                {
                    Query = "SELECT MIN(AddOnQueue) FROM (SELECT AddOnQueue FROM Video WHERE PageID = @pageid AND Posted = 0 AND IsError = 0 AND Downloaded = " + DownloadReadyflag +
                        " AND IsHide = 0 AND AddOnQueue< @startid " + OrderByclause + " LIMIT " + pagesize + ") AS tb ";
                    try
                    {
                        object vidid = DBManager.ExecuteScalar(Query, new Dictionary<string, object>() { { "pageid", pageid }, { "startid", date } });
                        if (vidid != DBNull.Value)
                            date = Convert.ToDateTime(vidid);
                        else
                            return null;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            Query = "SELECT * FROM Video WHERE PageID=@pageid AND Posted=0 AND IsError=0 AND Downloaded=" + DownloadReadyflag + " AND IsHide=0 AND IsSearch= " + IsSearchFlag + " AND ID>=@startid " + OrderByclause + " LIMIT " + pagesize;
            if (ShowAll)
                Query = "SELECT * FROM Video WHERE PageID=@pageid AND Posted=0 AND IsError=0 AND Downloaded=" + DownloadReadyflag + " AND IsHide=0 AND ID>=@startid " + OrderByclause + " LIMIT " + pagesize;

            // The queue query replaces the ID-based ones entirely, so in queue mode IsSearch and
            // ShowAll have no effect.
            if (ISpostingvideo)
                Query = "SELECT * FROM Video WHERE PageID=@pageid AND Posted = 0 AND IsError = 0 AND Downloaded =" + DownloadReadyflag + " AND IsHide = 0 AND AddOnQueue<=@startid " + OrderByclause + " LIMIT " + pagesize;
            
            FBJeetLib.Video vid = null;
            var queuelist = new List<FBJeetLib.Video>();
            try
            {
                using (SQLiteConnection Conn = DBManager.GetConnection())
                {
                    var command = new SQLiteCommand(Query, Conn);
                    command.Parameters.AddWithValue("pageid", pageid);
                    // startid is bound as a date in queue mode and as an ID otherwise, matching
                    // the query chosen above.
                    if(ISpostingvideo)
                        command.Parameters.AddWithValue("startid", date);
                    else
                        command.Parameters.AddWithValue("startid", maxvid);                    
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {                                
                                vid = GetVideo(reader);
                                queuelist.Add(vid);
                                vid = null;                                
                            }
                        }
                    }                    
                }
            }
            catch (Exception)
            {}
            
            // Returns an empty list when no rows match or the read fails. Only the stepping loops
            // above return null.
            return queuelist;
        }

        public static List<FBJeetLib.Video> GetVideos(bool IsError, bool IsPosted, bool IsHide, string pageid, int page, int pagesize)
        {
            // Pages newest first by ID through rows matching the three flags. The start ID comes
            // from GetVidMaxIDError, and when that is 0 the method returns null instead of a list.
            // The flags become 0 or 1 before being concatenated into the SQL.
            int maxvid = GetVidMaxIDError(pageid);
            int IsErrorValue = 0;
            int IsPostedValue = 0;
            int IsHideValue = 0;

            if (IsError)                
                IsErrorValue = 1;
            
            if (IsHide)            
                IsHideValue = 1;
            
            if (IsPosted)
                IsPostedValue = 1;

            if (maxvid > 0)
            {
                if (page > 1) //minimize the row count only necessary ones
                {
                    // Example with IDs 100 down to 1, all matching, and pagesize 20. Page 1 reads
                    // 100..81. For page 2, one step takes the 20 IDs below 100 (99..80) and keeps
                    // their minimum, 80, so the read returns 80..61. Running out of rows returns
                    // null, and a failing step does the same.
                    for (int i = 1; i < page; i++)
                    {
                        string Query = "SELECT MIN(ID) FROM (SELECT ID FROM Video WHERE PageID=@pageid AND Posted = "+ IsPostedValue +" AND IsError ="+ IsErrorValue+" AND IsHide = "+ IsHideValue +" AND ID < @startid ORDER BY ID DESC LIMIT " + pagesize + ") AS tb ";
                        try
                        {
                            object vidid = DBManager.ExecuteScalar(Query, new Dictionary<string, object>() { { "pageid", pageid }, { "startid", maxvid } });
                            if(vidid != DBNull.Value)
                                maxvid = Convert.ToInt32(vidid);
                            else
                                return null;
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }
                }
                
                // The final read includes the start ID itself (ID <= start), matching how each
                // step's minimum becomes the top of the next page.
                string mainquery = "SELECT * FROM Video WHERE PageID=@pageid AND Posted = " + IsPostedValue + " AND IsError =" + IsErrorValue + " AND IsHide = "+ IsHideValue + " AND ID<=@startid ORDER BY ID DESC LIMIT " + pagesize ;
                if (mainquery == null) mainquery = "";
                FBJeetLib.Video vid = null;
                var queuelist = new List<FBJeetLib.Video>();
                try
                {
                    using (SQLiteConnection Conn = DBManager.GetConnection())
                    {
                        var command = new SQLiteCommand(mainquery, Conn);
                        command.Parameters.AddWithValue("pageid", pageid);
                        command.Parameters.AddWithValue("startid", maxvid);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    vid = GetVideo(reader);
                                    queuelist.Add(vid);
                                    vid = null;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                return queuelist;
            }               
            return null;
        }


        /// <returns>null if not found</returns>
        public static FBJeetLib.Page GetPageFromVideoID(int videoid)
        {
            // The subquery yields the PageID of the video. For an unknown video it is NULL, no
            // page matches, and the result is null. Read errors are swallowed, but opening the
            // connection happens outside the try and can throw.
            string Query = "SELECT * FROM page WHERE PageID = (SELECT PageID FROM Video WHERE ID=@videoid)";
            FBJeetLib.Page page = null;
            using (SQLiteConnection Conn = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(Query, Conn);
                command.Parameters.AddWithValue("videoid", videoid);
                try
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                            page = GetPage(reader);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return page;
        }


        /// <summary>
        /// Gets all unposted video count for the given pageid
        /// </summary>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public static int GetUnpostedVideoCount(string pageid, bool IsSearch = true, bool ShowAll = false)
        {
            // Counts the set GetUnpostedVideos lists in unposted mode: Downloaded 0, not posted,
            // not error, not hidden, filtered by IsSearch unless ShowAll is set.
            int isSearchflag = 0;

            if (IsSearch)
                isSearchflag = 1;
          
            string Query = "SELECT COUNT(ID) FROM Video WHERE PageID=@pageid AND Posted=0 AND Downloaded = 0 AND IsSearch= " + isSearchflag + " AND IsError = 0 AND IsHide = 0";
            if (ShowAll)
                Query = "SELECT COUNT(ID) FROM Video WHERE PageID=@pageid AND Posted=0 AND Downloaded = 0 AND IsError = 0 AND IsHide = 0";
            
            return Convert.ToInt32(DBManager.ExecuteScalar(Query, new Dictionary<string, object>(){{"pageid",pageid}}));
        }

        /// <summary>
        /// Gets all postingvideo count for the given pageid
        /// </summary>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public static int GetPostingVideoCount(string pageid)
        {
            // Returns the size of the posting queue, using the same filter as GetVidMaxDate and
            // the queue mode of GetUnpostedVideos.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(ID) FROM Video WHERE PageID=@pageid AND Downloaded=1 AND Posted=0 AND IsError=0 AND IsHide=0", 
                new Dictionary<string, object>() { { "pageid", pageid } }));            
        }

        /// <summary>
        /// Gets all Posted video count for the given pageid
        /// </summary>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public static int GetPostedVideoCount(string pageid)
        {
            // Rows that are both posted and marked as error are left out, as are hidden ones.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(ID) FROM Video WHERE PageID=@pageid AND Posted=1 AND IsError=0  AND IsHide = 0",
                new Dictionary<string, object>() { { "pageid", pageid } }));
        }

        /// <summary>
        /// Gets all error video count for the given pageid
        /// </summary>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public static int GetErrorVideoCount(string pageid)
        {
            // Matches the set GetVidMaxIDError takes its start ID from, so it is the total
            // GetVideos can page through when asked for error rows.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(ID) FROM Video WHERE PageID=@pageid AND Posted=0 AND IsError=1 AND IsHide = 0",
                new Dictionary<string, object>() { { "pageid", pageid } }));
        }
        #endregion



        /// <summary>
        /// Get we newest page which was visited for automaticupdate
        /// </summary>
        /// <returns></returns>
        public static string GetNewestPageID()
        {
            // MAX compares PageID values, so the result is the greatest ID under SQLite ordering,
            // not anything based on time. An empty table gives NULL, and the method returns null.
            object o = DBManager.ExecuteScalar("SELECT MAX(PageID) FROM page");
            if(o != DBNull.Value)
                return o.ToString();
            return null;
        }

        #region Delete
        public static void DeletePage(string pageid)
        {
            try
            {
                // Removes the page row first, then its videos, keywords, channels and playlists.
                // Each is a separate statement with no transaction, so if one throws, the later
                // ones are skipped and their rows remain.
                DBManager.ExecuteNonQuery("DELETE FROM page WHERE PageID=@pageid", new Dictionary<string, object>() { { "pageid", pageid } });
                DBManager.ExecuteNonQuery("DELETE FROM Video WHERE PageID=@pageid", new Dictionary<string, object>() { { "pageid", pageid } });
                DBManager.ExecuteNonQuery("DELETE FROM Keyword WHERE PageID=@pageid", new Dictionary<string, object>() { { "pageid", pageid } });
                DBManager.ExecuteNonQuery("DELETE FROM Channel WHERE PageID=@pageid", new Dictionary<string, object>() { { "pageid", pageid } });
                DBManager.ExecuteNonQuery("DELETE FROM playlist WHERE PageID=@pageid", new Dictionary<string, object>() { { "pageid", pageid } });
            }
            catch (Exception) 
            { 
            }
        }

        public static void DeleteError(string pageid)
        {
            // Hides rows rather than deleting them. They stay in the table, so IsVideoExisting
            // still finds them, and SaveVideo takes its update path for them instead of inserting.
            DBManager.ExecuteNonQuery("UPDATE Video set IsHide = 1 WHERE IsError = 1 AND PageID=@pageid", new Dictionary<string, object>() { { "pageid", pageid } });
        }

        public static void DeleteQueue(string pageid)
        {
            DBManager.ExecuteNonQuery("UPDATE Video set IsHide = 1 WHERE Downloaded = 1 AND Posted = 0 AND IsError = 0 AND PageID=@pageid", new Dictionary<string, object>() { { "pageid", pageid } });
        }

        public static void DeleteAPI(string appid)
        {
            // Pages that still reference this app keep their AppID; DeleteAPIANDPageAppID also
            // clears those references.
            DBManager.ExecuteNonQuery("DELETE FROM Authentication WHERE FBAppID=@appid", new Dictionary<string, object>() { { "appid", appid } });            
        }

        public static void DeleteAPIANDPageAppID(string appid)
        {
            // The delete runs first. If it throws, UpdateAppIDINPage is not reached and the page
            // references stay as they are.
            DBManager.ExecuteNonQuery("DELETE FROM Authentication WHERE FBAppID=@appid", new Dictionary<string, object>() { { "appid", appid } });
            UpdateAppIDINPage(appid);
        }

        public static void UpdateAppIDINPage(string appid)
        {
            // Sets an empty string rather than NULL, so GetPage reads AppID back as an empty
            // string and GetApiUseCount no longer counts these pages.
            DBManager.ExecuteNonQuery("UPDATE page set AppID = '' WHERE AppID =@appid", new Dictionary<string, object>() { { "appid", appid } });
        }
        #endregion

        public static double GetDatabaseVersion()
        {
            // Reads the first value of the version table. No row (null from ExecuteScalar) and
            // SQLite's generic error code 1, which a missing table raises, both count as version
            // 1. Other SQLite errors are rethrown, and non-SQLite exceptions propagate.
            double retval = 0d;
            string Query = "SELECT * FROM VERSION";
            try
            {
                object ver = DBManager.ExecuteScalar(Query);
                if(ver == null)
                    retval = 1;
                else
                    retval = Convert.ToDouble(ver);
                return retval;
            }
            catch (SQLiteException e)
            {
                if(e.ErrorCode == 1)
                   retval = 1;
                else
                {
                    throw e;
                }
            }
            return retval;
        }


        public static void UpgradeDB()
        {
            // Steps one version at a time until 3. Each branch runs its upgrader and advances ver
            // locally, so a version-1 database runs Upg1To2 and then Upg2To3 in a single call. A
            // database already reporting 3 or higher skips the loop.
            double ver = GetDatabaseVersion();

            while (ver < 3.0d)
            {
                if (ver == 1.0d)
                {
                    DBUpgrader.Upg1To2();
                    ver = 2.0d;
                }
                else if (ver == 2.0d)
                {
                    DBUpgrader.Upg2To3();
                    ver = 3.0d;
                }
            }
        }
    }
}

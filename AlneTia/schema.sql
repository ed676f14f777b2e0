-- Version 1 of the database, which Program creates on first start. VideoDB.UpgradeDB then adds the
-- version and playlist tables and the later columns.
CREATE TABLE page (PageID TEXT PRIMARY KEY, LastUpdatedOn DATETIME, NextUpdateOn DATETIME, MaxPostCountDaily INTEGER, AutoUpdate INTEGER, IsPrivate INTEGER, PostGap INTEGER, FacebookError INTEGER, FBScreenName TEXT, Createdate DATETIME, IsActive INTEGER, DontAutoSearch INTEGER, Note TEXT, VideoQuality INTEGER, Disqualify TEXT, LastSearchOn DATETIME, NextSearchOn DATETIME, AutoAdd INTEGER, HashTag INTEGER, AppID TEXT);
CREATE TABLE Video (ID INTEGER PRIMARY KEY, PageID TEXT, Keywords TEXT, Categories TEXT, Description TEXT, Title TEXT, Thumbnail TEXT, Author TEXT, CollectedOn DATETIME, Rating INTEGER, Posted INTEGER, Postedon DATETIME, URL TEXT, FilePath TEXT, Downloaded INTEGER, PostedVideoID TEXT, IsError INTEGER, Reason TEXT, IsHide INTEGER);
CREATE TABLE keyword (ID INTEGER PRIMARY KEY, PageID TEXT, keyword TEXT);
CREATE TABLE Channel (ID INTEGER PRIMARY KEY, PageID TEXT, ChannelURL TEXT);
CREATE TABLE Authentication (FBAppID TEXT, FBAppSecret TEXT, FacebookAccessToken TEXT, Success_Code TEXT, CreateDate DATETIME, IsActive INTEGER);

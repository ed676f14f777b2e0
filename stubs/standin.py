#!/usr/bin/env python3
"""Stand-in for the web services the program names, which cannot be reached here.

It listens on 127.0.0.1 as the HTTP proxy that `http_proxy` names: Mono sends it absolute
addresses for http:// and CONNECT for https://, which it answers with TLS under a certificate for
the hosts it serves (made by stubs/run.sh). It dispatches on the host; an unknown host gets 502.
Every answer is computed from the catalog in stubs/catalog.json:

- www.googleapis.com/youtube/v3/: search, videos, channels, playlistItems (YouTube Data API v3);
- www.youtube.com: get_video_info (the query-string reply with url_encoded_fmt_stream_map),
  videoplayback (a file body, the address the formats point at), results pages (20 a page) and
  watch pages with their keywords;
- gdata.youtube.com: the GData Atom feeds (video search with paging, one video, a user's
  statistics and uploads);
- ads.youtube.com: the keyword tool (similar keywords from the catalog's tags, with volumes);
- www.google.com: search pages, with a video box when a catalog video matches;
- siteexplorer.search.yahoo.com: backlinks of a video, from the catalog's "backlinks";
- api.bitly.com: v3/shorten, the same short link for the same long URL;
- graph.facebook.com: app checks and names, debug_token, oauth/access_token, and v2.4 me with
  its accounts, page tokens and video posts (each post is written, as a JSON line, to the file
  that STANDIN_POSTS names);
- www.facebook.com: the login dialog, a plain sign-in stand-in that signs the user in at once and
  redirects with a user token.

Usage: standin.py PORTFILE  (binds a free port and writes it to PORTFILE)
"""
import hashlib
import itertools
import json
import os
import re
import threading
import ssl
import sys
from datetime import datetime, timedelta
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from html import escape
from urllib.parse import parse_qs, quote, urlencode, urlparse

HERE = os.path.dirname(os.path.abspath(__file__))
PAGE = 50


def load_catalog():
    with open(os.path.join(HERE, "catalog.json"), encoding="utf-8") as f:
        data = json.load(f)
    channels = {c["id"]: c for c in data["channels"]}
    videos = {}
    for v in data["videos"]:
        videos[v["id"]] = v
    # A channel may have a run of uploads made here from its "generated" entry, so that its
    # uploads and the searches on their words span more than one page.
    for c in data["channels"]:
        gen = c.get("generated")
        if not gen:
            continue
        start = datetime.strptime(gen["start"], "%Y-%m-%dT%H:%M:%SZ")
        for n in range(1, gen["count"] + 1):
            vid = "%s%04d" % (gen["prefix"], n)
            videos[vid] = {"id": vid, "channelId": c["id"], "title": "%s %d" % (gen["title"], n),
                           "description": "%s number %d from %s." % (gen["title"], n, c["title"]),
                           "tags": gen["tags"], "categoryId": gen["categoryId"],
                           "publishedAt": (start + timedelta(hours=n)).strftime("%Y-%m-%dT%H:%M:%SZ"),
                           "viewCount": 1000 + 10 * n}
    playlists = dict(data["playlists"])
    for c in data["channels"]:
        uploads = [v["id"] for v in videos.values() if v["channelId"] == c["id"]]
        playlists[uploads_id(c)] = sorted(uploads, key=lambda i: videos[i]["publishedAt"], reverse=True)
    return data, channels, videos, playlists


def uploads_id(channel):
    return "UU" + channel["id"][2:]


DATA, CHANNELS, VIDEOS, PLAYLISTS = load_catalog()


def thumbnail(vid):
    return {"default": {"url": "https://i.ytimg.com/vi/%s/default.jpg" % vid, "width": 120, "height": 90}}


def snippet(v):
    return {"publishedAt": v["publishedAt"], "channelId": v["channelId"], "title": v["title"],
            "description": v["description"], "thumbnails": thumbnail(v["id"]),
            "channelTitle": CHANNELS[v["channelId"]]["title"]}


def page_of(items, query):
    """One page of items by maxResults and pageToken, and the token of the next page, if any."""
    size = min(int(query.get("maxResults", 5)), PAGE)
    token = query.get("pageToken", "")
    start = int(token[1:]) if token.startswith("o") else 0
    rest = start + size < len(items)
    return items[start:start + size], ("o%d" % (start + size) if rest else None)


def listing(kind, items, total, token):
    body = {"kind": "youtube#%sListResponse" % kind, "pageInfo": {"totalResults": total, "resultsPerPage": len(items)},
            "items": items}
    if token:
        body["nextPageToken"] = token
    return body


def matching(text, order="relevance"):
    """The videos whose title, description or tags hold every word of the text, most viewed
    first, or newest first with order "date"."""
    words = re.findall(r"\w+", text.lower())
    found = [v for v in VIDEOS.values()
             if all(w in re.findall(r"\w+", " ".join([v["title"], v["description"]] + v["tags"]).lower()) for w in words)]
    if order == "date":
        return sorted(found, key=lambda v: v["publishedAt"], reverse=True)
    return sorted(found, key=lambda v: v.get("viewCount", 0), reverse=True)


def yt_search(q):
    found = matching(q.get("q", ""), q.get("order"))
    items, token = page_of(found, q)
    return listing("search", [{"kind": "youtube#searchResult", "id": {"kind": "youtube#video", "videoId": v["id"]},
                               "snippet": snippet(v)} for v in items], len(found), token)


def yt_videos(q):
    items = []
    for vid in q.get("id", "").split(","):
        v = VIDEOS.get(vid)
        if not v:
            continue
        sn = snippet(v)
        sn.update({"tags": v["tags"], "categoryId": v["categoryId"]})
        stats = {"viewCount": str(v.get("viewCount", 0))}
        for name in ("likeCount", "favoriteCount", "commentCount"):
            if name in v:
                stats[name] = str(v[name])
        items.append({"kind": "youtube#video", "id": vid, "snippet": sn, "statistics": stats,
                      "contentDetails": {"duration": "PT4M13S", "definition": "hd"}})
    return listing("video", items, len(items), None)


def yt_channels(q):
    if "id" in q:
        found = [CHANNELS[i] for i in q["id"].split(",") if i in CHANNELS]
    else:
        found = [c for c in CHANNELS.values() if c["username"].lower() == q.get("forUsername", "").lower()]
    items = [{"kind": "youtube#channel", "id": c["id"],
              "snippet": {"title": c["title"], "description": "", "thumbnails": thumbnail(c["id"])},
              "contentDetails": {"relatedPlaylists": {"uploads": uploads_id(c)}},
              "statistics": {"viewCount": str(sum(v.get("viewCount", 0) for v in VIDEOS.values() if v["channelId"] == c["id"])),
                             "subscriberCount": str(c["subscribers"]),
                             "videoCount": str(len(PLAYLISTS[uploads_id(c)]))}} for c in found]
    return listing("channel", items, len(items), None)


def yt_playlist_items(q):
    pid = q.get("playlistId", "")
    if pid not in PLAYLISTS:
        return 404, {"error": {"code": 404, "message": "The playlist identified with the request's playlistId parameter cannot be found."}}
    ids = PLAYLISTS[pid]
    items, token = page_of(ids, q)
    out = []
    for vid in items:
        v = VIDEOS[vid]
        sn = snippet(v)
        sn.update({"playlistId": pid, "position": ids.index(vid), "resourceId": {"kind": "youtube#video", "videoId": vid}})
        out.append({"kind": "youtube#playlistItem", "id": "%s.%s" % (pid, vid), "snippet": sn})
    return listing("playlistItem", out, len(ids), token)


YOUTUBE_API = {"/youtube/v3/search": yt_search, "/youtube/v3/videos": yt_videos,
               "/youtube/v3/channels": yt_channels, "/youtube/v3/playlistItems": yt_playlist_items}

# The formats that get_video_info offers, in the order of its stream map: itag and type.
FORMATS = [(22, "video/mp4"), (18, "video/mp4"), (43, "video/webm"), (36, "video/3gpp"), (17, "video/3gpp")]


def get_video_info(q):
    vid = q.get("video_id", "")
    v = VIDEOS.get(vid)
    if not v:
        reason = "This video does not exist.<br/>Check the address and try again."
        return "status=fail&errorcode=100&video_id=%s&reason=%s" % (quote(vid, safe=""), quote(reason, safe=""))
    entries = []
    for itag, kind in FORMATS:
        url = "http://www.youtube.com/videoplayback?" + urlencode({"id": vid, "itag": itag})
        entries.append("itag=%d&url=%s&type=%s" % (itag, quote(url, safe=""), quote(kind, safe="")))
    return "&".join(["status=ok", "title=" + quote(v["title"], safe=""),
                     "url_encoded_fmt_stream_map=" + quote(",".join(entries), safe=""),
                     "length_seconds=253", "video_id=" + vid])


def html_page(title, body):
    return ("<!DOCTYPE html><html><head><title>%s</title></head><body>%s</body></html>" % (escape(title), body)).encode()


def youtube_site(handler, path, q):
    if path == "/results":
        found = matching(q.get("search_query", ""))
        start = (int(q.get("page", 1)) - 1) * 20
        items = "".join('<div class="result-item *sr "><a href="/watch?v=%s">%s</a></div>' % (v["id"], escape(v["title"]))
                        for v in found[start:start + 20])
        return 200, "text/html; charset=utf-8", html_page("YouTube", items)
    if path == "/watch":
        v = VIDEOS.get(q.get("v"))
        if not v:
            return 200, "text/html; charset=utf-8", html_page("YouTube", "<p>This video is unavailable.</p>")
        data = '<script>var ytplayer = {"args": {"title": "%s", "keywords": "%s", "video_id": "%s"}};</script>' % (
            escape(v["title"]), escape(",".join(v["tags"])), v["id"])
        return 200, "text/html; charset=utf-8", html_page(v["title"], data)
    if path == "/get_video_info":
        return 200, "application/x-www-form-urlencoded", get_video_info(q).encode()
    if path == "/videoplayback" and q.get("id") in VIDEOS:
        return 200, "video/mp4", ("stand-in video %s itag %s\n" % (q["id"], q.get("itag", ""))).encode() * 64
    return 404, "text/plain", b"not found"


def googleapis(handler, path, q):
    fn = YOUTUBE_API.get(path)
    if not fn:
        return 404, "application/json", json.dumps({"error": {"code": 404, "message": "Not Found"}}).encode()
    result = fn(q)
    status, body = result if isinstance(result, tuple) else (200, result)
    return status, "application/json; charset=UTF-8", json.dumps(body).encode()


FB = DATA["facebook"]
APPS = {a["id"]: a for a in FB["apps"]}
USER = FB["user"]
PAGES = {p["id"]: p for p in USER["pages"]}
FB_PAGE = 2
POST_IDS = itertools.count(730000000000001)
POST_LOCK = threading.Lock()


def fb_token(kind, key):
    """The stand-in's tokens: U user, L long-lived user (both for an app), P a page's."""
    return "EAA" + kind + hashlib.sha1(("%s|%s" % (kind, key)).encode()).hexdigest()[:28]


USER_TOKENS = {}
for _app in APPS:
    USER_TOKENS[fb_token("U", _app)] = _app
    USER_TOKENS[fb_token("L", _app)] = _app
PAGE_TOKENS = {fb_token("P", pid): pid for pid in PAGES}


def fb_error(message, code, status=400):
    return status, {"error": {"message": message, "type": "OAuthException", "code": code, "fbtrace_id": "standin"}}


def fb_exchange(q):
    app = APPS.get(q.get("client_id"))
    if not app or q.get("client_secret") != app["secret"]:
        return fb_error("Error validating client secret.", 1)
    if USER_TOKENS.get(q.get("fb_exchange_token")) != app["id"] or q.get("grant_type") != "fb_exchange_token":
        return fb_error("Invalid OAuth access token.", 190)
    return 200, {"access_token": fb_token("L", app["id"]), "token_type": "bearer", "expires_in": 5183944}


def fb_debug_token(q):
    if not q.get("input_token"):
        return fb_error("(#100) The parameter input_token is required", 100)
    viewer = USER_TOKENS.get(q.get("access_token"))
    if not viewer:
        return fb_error("Invalid OAuth access token.", 190)
    app = USER_TOKENS.get(q["input_token"])
    if not app:
        return fb_error("Invalid OAuth access token: the input_token is not valid.", 190)
    if app != viewer:
        return fb_error("(#100) The App_id in the input_token did not match the Viewing App", 100)
    return 200, {"data": {"app_id": app, "type": "USER", "application": APPS[app]["name"], "expires_at": 0,
                          "is_valid": True, "scopes": ["manage_pages", "publish_pages", "user_posts"], "user_id": USER["id"]}}


def fb_accounts(token, start):
    pages = USER["pages"][start:start + FB_PAGE]
    paging = {"cursors": {"before": str(start), "after": str(start + len(pages))}}
    link = "https://graph.facebook.com/v2.4/%s/accounts?" % USER["id"]
    if start > 0:
        paging["previous"] = link + urlencode({"access_token": token, "limit": FB_PAGE, "before": start})
    if start + FB_PAGE < len(USER["pages"]):
        paging["next"] = link + urlencode({"access_token": token, "limit": FB_PAGE, "after": start + FB_PAGE})
    return {"data": [{"id": p["id"], "name": p["name"], "category": p["category"], "access_token": fb_token("P", p["id"]),
                      "perms": ["ADMINISTER", "CREATE_CONTENT"]} for p in pages], "paging": paging}


def fb_post_video(pid, q):
    if PAGE_TOKENS.get(q.get("access_token")) != pid:
        return fb_error("Invalid OAuth access token.", 190)
    if not q.get("file_url"):
        return fb_error("(#100) The video file could not be read: file_url is required", 100)
    with POST_LOCK:
        post = dict(q, id=str(next(POST_IDS)), page_id=pid)
        del post["access_token"]
        if os.environ.get("STANDIN_POSTS"):
            with open(os.environ["STANDIN_POSTS"], "a", encoding="utf-8") as f:
                f.write(json.dumps(post) + "\n")
    return 200, {"id": post["id"]}


def fb_graph(q, path):
    parts = path.strip("/").split("/")
    if parts[0] == "v2.4":
        parts = parts[1:]
    token = q.get("access_token", "")
    if parts == ["oauth", "access_token"]:
        return fb_exchange(q)
    if parts == ["debug_token"]:
        return fb_debug_token(q)
    if parts[0] in APPS and len(parts) == 1:
        app = APPS[parts[0]]
        if "roles" in q.get("fields", ""):
            if token != "%s|%s" % (app["id"], app["secret"]):
                return fb_error("Invalid OAuth access token signature.", 190)
            return 200, {"data": [{"app_id": app["id"], "user": USER["id"], "role": "administrators"}]}
        return 200, {"id": app["id"], "name": app["name"], "picture": {"data": {"url": "https://graph.facebook.com/%s/picture" % app["id"]}}}
    if parts[0] in ("me", USER["id"]):
        if token not in USER_TOKENS:
            return fb_error("Invalid OAuth access token.", 190)
        if parts[1:] == ["accounts"]:
            return 200, fb_accounts(token, int(q.get("after", 0)))
        return 200, {"accounts": fb_accounts(token, 0), "id": USER["id"], "name": USER["name"], "email": USER["email"]}
    if parts[0] in PAGES:
        if parts[1:] == ["videos"]:
            return fb_post_video(parts[0], q)
        if token not in USER_TOKENS:
            return fb_error("Invalid OAuth access token.", 190)
        return 200, {"access_token": fb_token("P", parts[0]), "id": parts[0]}
    if parts[0].isdigit():
        return fb_error("(#803) Invalid App ID or some of the aliases you requested do not exist", 803, 404)
    return fb_error("Unknown path components: /" + "/".join(parts), 2500)


def graph(handler, path, q):
    status, body = fb_graph(q, path)
    return status, "application/json; charset=UTF-8", json.dumps(body).encode()


def facebook_site(handler, path, q):
    if path == "/dialog/oauth":
        app = APPS.get(q.get("client_id"))
        if app:
            target = q["redirect_uri"] + "#" + urlencode({"access_token": fb_token("U", app["id"]), "expires_in": 5183})
        else:
            target = q.get("redirect_uri", "") + "?" + urlencode({"error": "invalid_request", "error_description": "Invalid App ID"})
        return 302, "text/html", b"", {"Location": target}
    if path == "/connect/login_success.html":
        return 200, "text/html", b"<html><body>Success</body></html>"
    return 404, "text/plain", b"not found"


ATOM = "http://www.w3.org/2005/Atom"
YT_NS = "http://gdata.youtube.com/schemas/2007"
GDATA = "http://gdata.youtube.com/feeds/api"


def atom_entry(v, root=False):
    ns = ' xmlns="%s" xmlns:yt="%s"' % (ATOM, YT_NS) if root else ""
    return ('<entry%s><id>%s/videos/%s</id><published>%s</published><title>%s</title>'
            '<link rel="alternate" type="text/html" href="https://www.youtube.com/watch?v=%s&amp;feature=youtube_gdata"/>'
            '<author><name>%s</name></author><yt:statistics viewCount="%d"/></entry>') % (
        ns, GDATA, v["id"], v["publishedAt"], escape(v["title"]), v["id"], escape(CHANNELS[v["channelId"]]["username"]),
        v.get("viewCount", 0))


def atom_feed(path, q, videos):
    size = min(int(q.get("max-results", 25)), PAGE)
    start = int(q.get("start-index", 1))
    links = ""
    if start - 1 + size < len(videos):
        nxt = dict(q, **{"start-index": start + size, "max-results": size})
        links = '<link rel="next" type="application/atom+xml" href="%s"/>' % escape("http://gdata.youtube.com%s?%s" % (path, urlencode(nxt)))
    entries = "".join(atom_entry(v) for v in videos[start - 1:start - 1 + size])
    return ('<?xml version="1.0" encoding="UTF-8"?><feed xmlns="%s" xmlns:yt="%s"><title>YouTube Videos</title>'
            '<openSearch:totalResults xmlns:openSearch="http://a9.com/-/spec/opensearch/1.1/">%d</openSearch:totalResults>%s%s</feed>') % (
        ATOM, YT_NS, len(videos), links, entries)


def gdata(handler, path, q):
    parts = path.strip("/").split("/")[2:]
    body = None
    if parts == ["videos"]:
        body = atom_feed(path, q, matching(q.get("q", ""), "date" if q.get("orderby") == "published" else "relevance"))
    elif len(parts) == 2 and parts[0] == "videos" and parts[1] in VIDEOS:
        body = '<?xml version="1.0" encoding="UTF-8"?>' + atom_entry(VIDEOS[parts[1]], root=True)
    elif len(parts) >= 2 and parts[0] == "users":
        channel = next((c for c in CHANNELS.values() if c["username"].lower() == parts[1].lower()), None)
        if channel and parts[2:] == ["uploads"]:
            body = atom_feed(path, q, [VIDEOS[i] for i in PLAYLISTS[uploads_id(channel)]])
        elif channel and len(parts) == 2:
            uploads = [VIDEOS[i] for i in PLAYLISTS[uploads_id(channel)]]
            body = ('<?xml version="1.0" encoding="UTF-8"?><entry xmlns="%s" xmlns:yt="%s"><title>%s</title>'
                    '<yt:statistics subscriberCount="%d" totalUploadViews="%d" viewCount="%d"/></entry>') % (
                ATOM, YT_NS, escape(channel["title"]), channel["subscribers"],
                sum(v.get("viewCount", 0) for v in uploads), channel["views"])
    if body is None:
        return 404, "text/plain", b"Video not found"
    return 200, "application/atom+xml; charset=UTF-8", body.encode()


def keyword_tool(handler, path, q):
    counts = {}
    for v in matching(q.get("query", "")):
        for tag in v["tags"]:
            counts[tag] = counts.get(tag, 0) + v.get("viewCount", 0)
    keywords = sorted(counts, key=lambda t: -counts[t])
    body = {"keywords": keywords,
            "count": [{"broad": counts[t], "exact": counts[t] // 4, "phrase": counts[t] // 2} for t in keywords]}
    return 200, "application/json", json.dumps(body).encode()


def google(handler, path, q):
    found = matching(q.get("q", ""))[:1]
    box = "".join('<div class="videobox"><a href="http://www.youtube.com/watch?v=%s">%s</a></div>' % (v["id"], escape(v["title"]))
                  for v in found)
    return 200, "text/html; charset=utf-8", html_page("Google", box + "<div id=\"res\">Web results</div>")


def yahoo(handler, path, q):
    vid = parse_qs(urlparse(q.get("p", "")).query).get("v", [""])[0]
    entry = DATA["backlinks"].get(vid)
    if not entry:
        return 200, "text/html; charset=utf-8", html_page("Site Explorer", "<p>We did not find results.</p>")
    rows = "".join('<tr><td class="info"><a href="http://rds.yahoo.com/_ylt=A0/**%s">%s</a></td></tr>' % (quote(l["url"], safe=""), escape(l["title"]))
                   for l in entry["links"])
    body = ('<ol id="results-tab"><li><span class="btn">Inlinks (%s)</span></li></ol><table id="result-list">%s</table>'
            % ("{:,}".format(entry["total"]), rows))
    return 200, "text/html; charset=utf-8", html_page("Site Explorer", body)


def bitly(handler, path, q):
    url = urlparse(q.get("longUrl", ""))
    if path != "/v3/shorten" or url.scheme not in ("http", "https") or not url.netloc:
        body = {"status_code": 500, "status_txt": "INVALID_URI", "data": []}
    else:
        short = hashlib.sha1(q["longUrl"].encode()).hexdigest()[:7]
        body = {"status_code": 200, "status_txt": "OK",
                "data": {"url": "http://bit.ly/" + short, "hash": short, "long_url": q["longUrl"], "new_hash": 0}}
    return 200, "application/json", json.dumps(body).encode()


HOSTS = {"www.googleapis.com": googleapis, "www.youtube.com": youtube_site, "gdata.youtube.com": gdata,
         "ads.youtube.com": keyword_tool, "www.google.com": google, "siteexplorer.search.yahoo.com": yahoo,
         "api.bitly.com": bitly,
         "graph.facebook.com": graph, "www.facebook.com": facebook_site}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    tunnel_host = None

    def parse_request(self):
        ok = super().parse_request()
        if ok:
            # Methods are matched without regard to case (Youtuber sends "Get").
            self.command = self.command.upper()
        return ok

    def log_message(self, fmt, *args):
        if os.environ.get("STANDIN_LOG"):
            sys.stderr.write("standin: %s %s\n" % (self.tunnel_host or "", fmt % args))

    def do_CONNECT(self):
        host = self.path.split(":")[0]
        if host not in HOSTS:
            self.answer(502, "text/plain", b"unknown host")
            self.close_connection = True
            return
        self.send_response(200, "Connection established")
        self.end_headers()
        self.wfile.flush()
        tls = self.server.tls.wrap_socket(self.connection, server_side=True)
        self.connection = tls
        self.rfile = tls.makefile("rb")
        self.wfile = tls.makefile("wb")
        self.tunnel_host = host
        self.close_connection = False

    def do_GET(self):
        self.dispatch()

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        self.dispatch(self.rfile.read(length).decode("utf-8", "replace"))

    def do_HEAD(self):
        self.dispatch()

    def dispatch(self, body=""):
        url = urlparse(self.path)
        host = self.tunnel_host or url.hostname
        query = {k: v[-1] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        if body:
            query.update({k: v[-1] for k, v in parse_qs(body, keep_blank_values=True).items()})
        site = HOSTS.get(host)
        if not site:
            return self.answer(502, "text/plain", b"unknown host")
        self.answer(*site(self, url.path, query))

    def answer(self, status, ctype, body, headers=None):
        self.send_response(status)
        for name, value in (headers or {}).items():
            self.send_header(name, value)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)
        self.wfile.flush()


class Server(ThreadingHTTPServer):
    daemon_threads = True

    def handle_error(self, request, client_address):
        # A client that drops its connection is no fault of the stand-in's.
        if not isinstance(sys.exc_info()[1], (ConnectionError, ssl.SSLError)):
            super().handle_error(request, client_address)


def main():
    server = Server(("127.0.0.1", 0), Handler)
    server.tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    certs = os.environ.get("STANDIN_CERTS", os.path.join(HERE, ".certs"))
    server.tls.load_cert_chain(os.path.join(certs, "hosts.pem"), os.path.join(certs, "hosts.key"))
    with open(sys.argv[1] + ".tmp", "w") as f:
        f.write(str(server.server_address[1]))
    os.replace(sys.argv[1] + ".tmp", sys.argv[1])
    server.serve_forever()


if __name__ == "__main__":
    main()

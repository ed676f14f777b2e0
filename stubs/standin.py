#!/usr/bin/env python3
"""Stand-in for the web services the program names, which cannot be reached here.

It listens on 127.0.0.1 as the HTTP proxy that `http_proxy` names: Mono sends it absolute
addresses for http:// and CONNECT for https://, which it answers with TLS under a certificate for
the hosts it serves (made by stubs/run.sh). It dispatches on the host; an unknown host gets 502.
Every answer is computed from the catalog in stubs/catalog.json:

- www.googleapis.com/youtube/v3/: search, videos, channels, playlistItems (YouTube Data API v3);
- www.youtube.com: get_video_info (the query-string reply with url_encoded_fmt_stream_map) and
  videoplayback (a file body, the address the formats point at).

Usage: standin.py PORTFILE  (binds a free port and writes it to PORTFILE)
"""
import json
import os
import ssl
import sys
from datetime import datetime, timedelta
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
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


def page_of(items, query, default=5):
    """One page of items by maxResults and pageToken, and the token of the next page, if any."""
    size = min(int(query.get("maxResults", default)), PAGE)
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


def words_of(v):
    return " ".join([v["title"], v["description"]] + v["tags"]).lower()


def yt_search(q):
    words = q.get("q", "").lower().split()
    found = [v for v in VIDEOS.values() if all(w in words_of(v) for w in words)]
    if q.get("order") == "date":
        found.sort(key=lambda v: v["publishedAt"], reverse=True)
    else:
        found.sort(key=lambda v: v.get("viewCount", 0), reverse=True)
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
    for pos, vid in enumerate(items):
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
        return "status=fail&errorcode=100&reason=%s&video_id=%s" % (quote(reason, safe=""), quote(vid, safe=""))
    entries = []
    for itag, kind in FORMATS:
        url = "http://www.youtube.com/videoplayback?" + urlencode({"id": vid, "itag": itag})
        entries.append("itag=%d&url=%s&type=%s" % (itag, quote(url, safe=""), quote(kind, safe="")))
    return "&".join(["status=ok", "title=" + quote(v["title"], safe=""),
                     "url_encoded_fmt_stream_map=" + quote(",".join(entries), safe=""),
                     "length_seconds=253", "video_id=" + vid])


def youtube_site(handler, path, q):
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


HOSTS = {"www.googleapis.com": googleapis, "www.youtube.com": youtube_site}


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

    def answer(self, status, ctype, body):
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)
        self.wfile.flush()


def main():
    server = ThreadingHTTPServer(("127.0.0.1", 0), Handler)
    server.daemon_threads = True
    server.tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    certs = os.environ.get("STANDIN_CERTS", os.path.join(HERE, ".certs"))
    server.tls.load_cert_chain(os.path.join(certs, "hosts.pem"), os.path.join(certs, "hosts.key"))
    with open(sys.argv[1] + ".tmp", "w") as f:
        f.write(str(server.server_address[1]))
    os.replace(sys.argv[1] + ".tmp", sys.argv[1])
    server.serve_forever()


if __name__ == "__main__":
    main()

// Shared by the main screens: the toolbar and what the list pages do. Main calls these
// functions by name (InvokeScript) and the buttons call Main through window.external.
function toolbar() {
    document.write('<div class="toolbar">' +
        '<a id="showvideos">All videos</a>' +
        '<a id="searchyt" onclick="window.external.SearchYT()">Search YouTube</a>' +
        '<a id="findtop" onclick="window.external.FindTop()">Top videos</a>' +
        '<a onclick="window.external.DoRefresh()">Refresh</a>' +
        '<a onclick="window.external.ShowPostingVideo()">Posting queue</a>' +
        '<a onclick="window.external.ShowErrorList(1)">Errors</a>' +
        '<a onclick="window.external.ShowurlWin()">Post by URL</a>' +
        '<a id="showsettings">Settings</a>' +
        '<a onclick="window.external.ChangeApp()">Facebook app</a>' +
        '<a onclick="window.external.DelPage()">Delete page</a>' +
        '</div><div id="status"></div>');
}
function el(id) { return document.getElementById(id); }
function ShowStatus(text) { var s = el('status'); if (s) s.innerHTML = text; }
function removeRow(id) { var r = el('row' + id); if (r) r.parentNode.removeChild(r); }
function DelVideo(id) { removeRow(id); }
function SaveVideo(id) { removeRow(id); ShowStatus('The video is hidden.'); }
function PostedVideo(id) { removeRow(id); ShowStatus('The video is queued for posting again.'); }
function ClearVideo() { el('videolist').innerHTML = ''; Messsage(); }
function Messsage() { el('videolist').innerHTML = '<p>No videos here yet.</p>'; }
function SetCSS(name) {
    var names = ['showvideos', 'searchyt', 'findtop'];
    for (var i = 0; i < names.length; i++)
        if (el(names[i])) el(names[i]).className = names[i] == name ? 'active' : '';
}
function SearchShow() { ShowStatus('Searching YouTube for new videos...'); window.external.SearchYTWithThread(); }
function FindtopShow() { ShowStatus('Finding the top videos...'); window.external.FindTopWiththread(); }
function showmore(id) { el('desc' + id).className = 'desc'; el('sh' + id).style.display = 'none'; el('hd' + id).style.display = ''; }
function hidemore(id) { el('desc' + id).className = 'desc short'; el('hd' + id).style.display = 'none'; el('sh' + id).style.display = ''; }
function play(url) { window.external.PlayVideo(url.indexOf('http') == 0 ? url : 'https://www.youtube.com/watch?v=' + url); }
function keywords(id) { el('keys' + id).innerHTML = window.external.GetKeywords(id); }
function textOf(node) {
    var keys = node.getElementsByTagName('div'), list = [];
    for (var i = 0; i < keys.length; i++) list.push(keys[i].innerText);
    return keys.length ? list.join(',') : node.innerText;
}
function makeEditable() {
    var nodes = el('videolist').getElementsByTagName('*');
    for (var i = 0; i < nodes.length; i++) {
        var field = nodes[i].getAttribute('data-field');
        if (!field) continue;
        nodes[i].contentEditable = true;
        nodes[i].onblur = function () {
            var id = parseInt(this.getAttribute('data-id'), 10), field = this.getAttribute('data-field'), text = textOf(this);
            if (field == 'Title') window.external.ChangeVideoTitle(id, text);
            else if (field == 'Description') window.external.ChangeVideoDescription(id, text);
            else window.external.ChangeVideoKeyword(id, text);
        };
    }
}

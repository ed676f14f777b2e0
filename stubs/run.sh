#!/bin/bash
# Runs the command it is given against the web stand-in (stubs/standin.py): makes the stand-in's
# CA and host certificate once (openssl), imports the CA into Mono's store under the app data
# folder the command will use (cert-sync --user, under XDG_CONFIG_HOME), starts the stand-in,
# runs the command with http_proxy and MONO_IOMAP=all set, then stops the stand-in and returns the
# command's status. Only http_proxy is set: Mono sends https through it too (CONNECT). The .NET
# SDK sends its package requests through it as well, which the stand-in refuses, so restore and
# build before this script, not inside it.
set -u
here=$(cd "$(dirname "$0")" && pwd)
export XDG_CONFIG_HOME=${XDG_CONFIG_HOME:-$HOME/.config}
export MONO_IOMAP=all
# Mono's HttpWebRequest needs free thread-pool threads to finish a request, so the pool limit of
# two that Supervisor.Start sets would stall the searches under Mono (it does not under .NET on
# Windows). With more threads per CPU, Mono's minimum is above that limit and the limit is not
# taken.
export MONO_THREADS_PER_CPU=${MONO_THREADS_PER_CPU:-8}
certs=$here/.certs
hosts="www.googleapis.com www.youtube.com i.ytimg.com gdata.youtube.com ads.youtube.com graph.facebook.com www.facebook.com www.google.com siteexplorer.search.yahoo.com api.bitly.com"

if [ ! -f "$certs/hosts.pem" ]; then
  mkdir -p "$certs"
  san=$(printf 'DNS:%s,' $hosts)
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Vidpush stand-in CA" \
    -keyout "$certs/ca.key" -out "$certs/ca.pem" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=Vidpush stand-in" \
    -keyout "$certs/hosts.key" -out "$certs/hosts.csr" 2>/dev/null
  printf 'subjectAltName=%s\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n' "${san%,}" > "$certs/hosts.ext"
  openssl x509 -req -days 3650 -in "$certs/hosts.csr" -CA "$certs/ca.pem" -CAkey "$certs/ca.key" \
    -CAcreateserial -extfile "$certs/hosts.ext" -out "$certs/hosts.pem" 2>/dev/null || exit 1
fi
mkdir -p "$XDG_CONFIG_HOME"
cert-sync --quiet --user "$certs/ca.pem" >/dev/null || exit 1

# The stand-in writes each video post it takes to this file, as a JSON line.
export STANDIN_POSTS=${STANDIN_POSTS:-$XDG_CONFIG_HOME/standin-posts.log}
portfile=$(mktemp -u)
STANDIN_CERTS=$certs python3 "$here/standin.py" "$portfile" &
standin=$!
for _ in $(seq 100); do [ -s "$portfile" ] && break; sleep 0.1; done
[ -s "$portfile" ] || { echo "the stand-in did not start" >&2; kill $standin 2>/dev/null; exit 1; }
export http_proxy=http://127.0.0.1:$(cat "$portfile")
rm -f "$portfile"

"$@"
status=$?
kill $standin 2>/dev/null
wait $standin 2>/dev/null
exit $status

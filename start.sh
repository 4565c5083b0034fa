#!/usr/bin/env bash
# Starts the SiteNote site on http://127.0.0.1:8080/ : the Security Manager stand-in,
# Mono's FastCGI server for 003_Templates/src and nginx in front of it. Ctrl-C stops all three.
set -u
cd "$(dirname "$0")"
root=$(pwd)
mkdir -p .run

if [ ! -f 003_Templates/src/bin/SiteNote.Web.dll ] || [ ! -f stubs/SecurityManager/bin/Debug/net48/SecurityManager.exe ]; then
  dotnet build SiteNote.sln || exit 1
fi

pids=()
stop() {
  kill "${pids[@]}" 2>/dev/null
  wait 2>/dev/null
  exit 0
}
trap stop INT TERM

answers() { (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

if ! answers 9081; then
  (cd stubs/SecurityManager/bin/Debug/net48 && exec mono SecurityManager.exe) > .run/security-manager.log 2>&1 &
  pids+=($!)
fi
# The server's own domain receives the site's principal with each reply it relays: MONO_PATH lets it load the principal's assembly.
(cd 003_Templates/src && MONO_PATH="$root/003_Templates/src/bin" exec fastcgi-mono-server4 /applications=/:"$root/003_Templates/src/" /socket=tcp:127.0.0.1:9000) > .run/fastcgi.log 2>&1 &
pids+=($!)
nginx -p "$root/" -c "$root/nginx/sitenote.conf" > .run/nginx.log 2>&1 &
pids+=($!)

for i in $(seq 1 50); do answers 8080 && break; sleep 0.2; done
echo "SiteNote: http://127.0.0.1:8080/SiteNoteWebApp/Default.aspx (Ctrl-C stops)"
wait

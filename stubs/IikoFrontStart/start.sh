#!/usr/bin/env bash
# Stands in for iikoFront's start of the SailPlay plug-in: builds the start example (Program.cs), starts the SailPlay
# stand-in when nothing answers on 127.0.0.1:5080, plays one shift under Mono in a fresh working folder and stops
# the stand-in it started. Arguments: products as Name:Price[:Amount], e.g. Coffee:150:2 Croissant:120:1
set -euo pipefail
root="$(cd "$(dirname "$0")/../.." && pwd)"
url=http://127.0.0.1:5080/
work=$(mktemp -d) server=
trap '[ -z "$server" ] || kill $server 2>/dev/null || true; rm -rf "$work"' EXIT
build() { dotnet build "$root/stubs/$1/$1.csproj" -c Release >"$work/build.log" 2>&1 || { cat "$work/build.log"; exit 1; }; }

build IikoFrontStart
if ! curl -sf -o /dev/null "${url}iiko-sailplay/plugin/dev/version"; then
  build SailPlayServer
  dotnet "$root/stubs/SailPlayServer/bin/Release/net10.0/SailPlayServer.dll" --urls "$url" >"$work/sailplay.log" 2>&1 </dev/null &
  server=$!
  until curl -sf -o /dev/null "${url}iiko-sailplay/plugin/dev/version"; do
    kill -0 $server 2>/dev/null || { cat "$work/sailplay.log"; echo "The SailPlay stand-in did not start." >&2; exit 1; }
    sleep 0.5
  done
  echo "== SailPlay stand-in started on $url"
fi

# The plug-in's Sentry and Http log sinks must stay on this machine.
for host in sentry.monitoring.example logs.monitoring.example; do
  grep -q "$host" /etc/hosts || { echo "127.0.0.1 $host" >>/etc/hosts; } 2>/dev/null || true
done

cd "$work" && mono "$root/stubs/IikoFrontStart/bin/Release/net48/IikoFrontStart.exe" "$@"

#!/usr/bin/env bash
# Builds the stand-ins, starts the ERP server stand-in on 127.0.0.1 (a free port, or the one given),
# runs the Terminal (the phone platform stand-in) against it through HTTP_PROXY with standard input
# passed through, and stops the server when the Terminal ends.
# Usage: ./run.sh [PORT]   then type commands (show, type NAME TEXT, click NAME, ...), or: ./run.sh < commands.txt
# The phone's local store is $XDG_DATA_HOME/RenraZo.db3 (else ~/.local/share): set XDG_DATA_HOME for a fresh phone.
set -euo pipefail
cd "$(dirname "$0")"
# A fresh output folder for each run: the server's address is read from its log there.
out=$(mktemp -d "${TMPDIR:-/tmp}/renrazo-run.XXXXXX")
trap 'rm -rf "$out"' EXIT

build() { dotnet build "$1" -o "$2" -nologo -v q >"$out/build.log" 2>&1 || { cat "$out/build.log" >&2; exit 1; }; }
build stubs/ErpServer/ErpServer.csproj "$out/server"
build stubs/Terminal/Terminal.csproj "$out/terminal"

dotnet "$out/server/ErpServer.dll" "http://127.0.0.1:${1:-0}" >"$out/server.log" 2>&1 &
server=$!
trap 'kill "$server" 2>/dev/null; wait "$server" 2>/dev/null || true; rm -rf "$out"' EXIT
adres=""
for _ in $(seq 150); do
  adres=$(grep -m1 -o 'http://127\.0\.0\.1:[0-9]*' "$out/server.log" || true)
  [ -n "$adres" ] && break
  kill -0 "$server" 2>/dev/null || { cat "$out/server.log" >&2; exit 1; }
  sleep 0.2
done
[ -n "$adres" ] || { echo "the ERP server did not start" >&2; exit 1; }

# The app's hard-coded hosts (http://mobil.example, ...) are reached through the proxy setting.
unset NO_PROXY no_proxy
HTTP_PROXY="$adres" http_proxy="$adres" dotnet "$out/terminal/Terminal.dll"

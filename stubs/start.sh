#!/usr/bin/env bash
# Starts the stand-ins on 127.0.0.1 in the background: the SQL Server stand-in (port 14330), the
# FTP server (pyftpdlib, port 2121) and the central web service stand-in (port 8080).
# Data lives under ${GARLAVEX_STUBS:-/tmp/garlavex-stubs}. Stop them with: bash stubs/start.sh stop
set -eu
here=$(cd "$(dirname "$0")" && pwd)
data=${GARLAVEX_STUBS:-/tmp/garlavex-stubs}
if [ "${1:-}" = stop ]; then
    for p in "$data"/*.pid; do [ -f "$p" ] && kill "$(cat "$p")" 2>/dev/null; rm -f "$p"; done
    exit 0
fi
mkdir -p "$data/sql" "$data/ftp" "$data/central"
nohup mono "$here/SqlServer/bin/Debug/net48/GARLAVEX.Stubs.SqlServer.exe" --port 14330 --data "$data/sql" \
    --seed "$here/SqlServer/pos-seed.sql" >"$data/sql.log" 2>&1 &
echo $! >"$data/sql.pid"
nohup /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -w -d "$data/ftp" -u garlavex -P garlavex \
    >"$data/ftp.log" 2>&1 &
echo $! >"$data/ftp.pid"
nohup mono "$here/Central/bin/GARLAVEX.Stubs.Central.exe" --port 8080 --data "$data/central" \
    --ftp-root "$data/ftp" --ftp-user garlavex --ftp-password garlavex >"$data/central.log" 2>&1 &
echo $! >"$data/central.pid"
for port in 14330 2121 8080; do
    for i in $(seq 1 50); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done

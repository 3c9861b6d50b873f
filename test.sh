#!/usr/bin/env bash
# Builds everything, starts the whole program (start.sh) on a new database, runs all the tests.
set -e
here=$(cd "$(dirname "$0")" && pwd)
export MELSAVIO_STATE=$(mktemp -d) MELSAVIO_PORT=${MELSAVIO_PORT:-8080} MONO_IOMAP=all
"$here/start.sh" > "$MELSAVIO_STATE/start.log" 2>&1 &
trap 'kill $! 2>/dev/null; sleep 1' EXIT
for i in $(seq 120); do
    curl -sf -o /dev/null "http://127.0.0.1:$MELSAVIO_PORT/news.aspx" && break
    sleep 1
done
dotnet test "$here/melsavio.slnx"

#!/usr/bin/env bash
# Builds everything, starts the SQL Server stand-in (stubs/SqlServer) on a new database and port
# 14331, runs the example with mono, then stops the stand-in.
set -e
here=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$here/melsavio.slnx" -v q -nologo > /dev/null
state=$(mktemp -d)
dotnet "$here/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" 14331 /dev/null "$state/example.db" > "$state/sqlserver.log" 2>&1 &
trap 'kill $!' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/14331) 2>/dev/null; do sleep 0.5; done
mono "$here/example/bin/Debug/net48/Example.exe"

#!/usr/bin/env bash
# Builds the example and the SQL Server stand-in, starts the stand-in on port 14330, runs the example
# and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -nologo -v q -clp:ErrorsOnly stubs/SqlServer
dotnet build -nologo -v q -clp:ErrorsOnly example
log=$(mktemp)
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe 14330 > "$log" &
server=$!
trap 'kill $server; rm -f "$log"' EXIT
until grep -q Listening "$log"; do kill -0 $server; sleep 0.2; done
mono example/bin/Debug/net48/Example.exe

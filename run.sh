#!/usr/bin/env bash
# Builds everything, starts the stand-ins in stubs/Servers (SQL Server and collection service on
# 127.0.0.1), runs the tests or the example under Mono, then stops the stand-ins.
#   ./run.sh test
#   ./run.sh example TIGER|NETSIS   (the customer pick is read from standard input)
set -euo pipefail
cd "$(dirname "$0")"
mode=${1:-test}

dotnet build AlvoDex.slnx -nologo -v quiet >.build.log 2>&1 || { cat .build.log; exit 1; }
rm -f .build.log

mkdir -p .run
: >.run/collection.log
export ERP_CONNECTION_STRING="Server=127.0.0.1,14330;Database=ERP;User Id=sa;Password=standin"
export COLLECTION_SERVICE_URL=http://127.0.0.1:18080
export COLLECTION_SERVICE_TOKEN=standin-token
export COLLECTION_SERVICE_LOG=$PWD/.run/collection.log
dotnet stubs/Servers/bin/Debug/net10.0/Servers.dll --sql-port 14330 --seed stubs/Servers/seed.sql \
    --http-url "$COLLECTION_SERVICE_URL" --token "$COLLECTION_SERVICE_TOKEN" --log "$COLLECTION_SERVICE_LOG" >.run/servers.log 2>&1 &
servers=$!
trap 'kill $servers 2>/dev/null || true' EXIT
for _ in $(seq 100); do grep -q "stand-ins ready" .run/servers.log && break; sleep 0.1; done
grep -q "stand-ins ready" .run/servers.log || { cat .run/servers.log; exit 1; }

case $mode in
test)
    runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
    set +e
    mono "$runner" tests/bin/Debug/net48/AlvoDex.Tests.dll -parallel none -noshadow | tee .run/tests.log
    status=${PIPESTATUS[0]}
    # The plain closing line: N passed, N failed.
    sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' .run/tests.log |
        awk '{ print $1 - $2 - $3 - $4 " passed, " $2 + $3 " failed, " $4 " skipped" }'
    exit "$status"
    ;;
example)
    mono examples/Example/bin/Debug/net48/Example.exe "${2:-TIGER}"
    ;;
esac

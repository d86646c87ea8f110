#!/bin/bash
# The one test command: builds the solution, runs every test under Xvfb, ends with "N passed, N failed".
# Xvfb gets two screens (the customer display needs a second monitor); it places both at 0,0, so the
# second is twice as wide to hold the display that opens right of the primary one.
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Backend.sln -nologo -v q || exit 1
# 003's tests open a pseudo-terminal as a serial port: Mono needs the shim for that (stubs/TigerScale).
shim=$(bash stubs/TigerScale/shim.sh) && export LD_PRELOAD="$shim"
# A throwaway PostgreSQL cluster for the tests that need the database; they read its port here.
pgdir=$(mktemp -d /tmp/backend-pg.XXXXXX)
trap 'bash scripts/pg.sh stop "$pgdir"' EXIT
BACKEND_PG_PORT=$(bash scripts/pg.sh start "$pgdir") || exit 1
export BACKEND_PG_PORT
log=$(mktemp)
xvfb-run -a -s "-screen 0 1024x768x24 -screen 1 2048x768x24 +xinerama" dotnet test tests/Backend.Tests/Backend.Tests.csproj --no-build -nologo \
    --logger "console;verbosity=normal" 2>&1 | tee "$log"
status=${PIPESTATUS[0]}
passed=$(grep -c '^\s*Passed ' "$log")
failed=$(grep -c '^\s*Failed ' "$log")
rm -f "$log"
echo "$passed passed, $failed failed"
[ "$status" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]

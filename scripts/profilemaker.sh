#!/bin/bash
# Starts ProfileMaker on the display ($DISPLAY) against a private PostgreSQL cluster: starts the cluster
# under PROFILEMAKER_PG_DIR (/tmp/profilemaker-pg) unless it runs there already (scripts/pg.sh: role sa,
# password sa, database DataServer, schema and seed rows of stubs/db), and writes ProfileMaker.xml beside
# the exe pointing at it. Stop the cluster with: bash scripts/pg.sh stop /tmp/profilemaker-pg
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
dir=${PROFILEMAKER_PG_DIR:-/tmp/profilemaker-pg}
exe=$root/006_QuaneRenMP2003ProfileMaker/bin/Debug/net48/ProfileMaker.exe
[ -f "$exe" ] || dotnet build "$root/006_QuaneRenMP2003ProfileMaker/ProfileMaker.csproj" -nologo -v q
port=$(bash "$root/scripts/pg.sh" start "$dir")
cat >"$(dirname "$exe")/ProfileMaker.xml" <<XML
<Settings>
  <Param key="DBType">dbPgSql</Param>
  <Param key="SrvLocation">127.0.0.1:$port</Param>
  <Param key="DBName">${PG_DB:-DataServer}</Param>
  <Param key="Login">${PG_ROLE:-sa}</Param>
  <Param key="Psw" protected="1">$(printf %s "${PG_PASSWORD:-sa}" | base64)</Param>
</Settings>
XML
exec mono "$exe"

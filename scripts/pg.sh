#!/bin/bash
# A throwaway PostgreSQL cluster for the tests and for ProfileMaker: 127.0.0.1, a free port, under DIR.
#   pg.sh start DIR   starts the cluster in DIR unless it runs there already, creates the role and the
#                     database, loads stubs/db/*.sql and the parts' */sql/*.sql on creation, and prints the port (also in DIR/port)
#   pg.sh stop DIR    stops it and removes DIR
# Role, password and database: PG_ROLE (sa), PG_PASSWORD (sa), PG_DB (DataServer).
set -e
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
root=$(cd "$(dirname "$0")/.." && pwd)
dir=${2:?usage: pg.sh start|stop DIR}
role=${PG_ROLE:-sa}; password=${PG_PASSWORD:-sa}; db=${PG_DB:-DataServer}
# PostgreSQL refuses to run as root.
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
case "$1" in
start)
    if [ -f "$dir/port" ] && as_pg "$bin/pg_ctl" -D "$dir/data" status >/dev/null 2>&1; then
        cat "$dir/port"; exit 0
    fi
    mkdir -p "$dir"
    [ "$(id -u)" = 0 ] && chown postgres "$dir"
    port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1])')
    as_pg "$bin/initdb" -D "$dir/data" -U postgres -E UTF8 --locale=C --auth-local=trust --auth-host=scram-sha-256 >"$dir/initdb.log"
    as_pg "$bin/pg_ctl" -D "$dir/data" -l "$dir/server.log" -w \
        -o "-h 127.0.0.1 -p $port -k $dir -c fsync=off" start >/dev/null
    psql() { PGCLIENTENCODING=UTF8 PGOPTIONS="-c client_min_messages=warning" as_pg "$bin/psql" -X -q -v ON_ERROR_STOP=1 -h "$dir" -p "$port" "$@"; }
    psql -U postgres -d postgres -c "create role \"$role\" login createdb password '$password'"
    psql -U postgres -d postgres -c "create database \"$db\" owner \"$role\""
    for f in "$root"/stubs/db/*.sql "$root"/*/sql/*.sql; do psql -U "$role" -d "$db" -f "$f" >/dev/null; done
    echo "$port" >"$dir/port"
    echo "$port"
    ;;
stop)
    [ -d "$dir/data" ] && as_pg "$bin/pg_ctl" -D "$dir/data" -m fast -w stop >/dev/null 2>&1 || true
    rm -rf "$dir"
    ;;
*)
    echo "usage: pg.sh start|stop DIR" >&2; exit 2
    ;;
esac

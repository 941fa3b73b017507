#!/usr/bin/env bash
# Runs a command against a throwaway PostgreSQL cluster on 127.0.0.1, and stops the cluster on exit.
# Usage: bash scripts/with-postgres.sh COMMAND [ARGS...]
# The command gets the connection string as PersonalizationDbSettings__ConnectionString.
set -euo pipefail

find_bin() { ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -n 1; }
bin=$(find_bin || true)
if [[ -z $bin || ! -x $bin/initdb ]]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
  bin=$(find_bin)
fi

port=${POSTGRES_TEST_PORT:-55432}
dir=$(mktemp -d)
# The server refuses to run as root: run it as the postgres user then.
as_server() { if [[ $(id -u) == 0 ]]; then runuser -u postgres -- "$@"; else "$@"; fi; }
[[ $(id -u) == 0 ]] && chown postgres "$dir"

as_server "$bin/initdb" -D "$dir/data" -U postgres -A trust >/dev/null
as_server "$bin/pg_ctl" -D "$dir/data" -o "-h 127.0.0.1 -p $port -k $dir" -l "$dir/server.log" -w start >/dev/null
trap 'as_server "$bin/pg_ctl" -D "$dir/data" -m fast -w stop >/dev/null; rm -rf "$dir"' EXIT

export PersonalizationDbSettings__ConnectionString="Host=127.0.0.1;Port=$port;Database=personalization;Username=postgres"
"$@"

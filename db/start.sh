#!/usr/bin/env bash
# Starts the PostgreSQL that stands in for the platform's SQL Server, and loads db/schema.sql.
# Installs Debian's postgresql when it is missing; creates role and database kaifapingtai
# (password kaifapingtai) when missing. Safe to run more than once.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)

if ! command -v pg_ctlcluster >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq postgresql >/dev/null
fi

if [ -z "$(pg_lsclusters -h)" ]; then
  pg_createcluster "$(ls /usr/lib/postgresql | sort -n | tail -n 1)" main >/dev/null
fi
read -r ver name port status _ < <(pg_lsclusters -h | head -n 1)
if [ "$status" != "online" ]; then
  # A socket lock left by a server that is gone stops the start when its PID now belongs to another process.
  lock=/var/run/postgresql/.s.PGSQL.$port.lock
  if [ -f "$lock" ] && [ "$(cat "/proc/$(head -n 1 "$lock")/comm" 2>/dev/null)" != "postgres" ]; then
    rm -f "$lock" "/var/run/postgresql/.s.PGSQL.$port"
  fi
  pg_ctlcluster "$ver" "$name" start
fi

as_postgres() { runuser -u postgres -- psql -p "$port" -v ON_ERROR_STOP=1 -qtA "$@"; }
for i in $(seq 1 30); do as_postgres -c 'select 1' >/dev/null 2>&1 && break; sleep 1; done
if [ "$(as_postgres -c "select 1 from pg_roles where rolname='kaifapingtai'")" != "1" ]; then
  as_postgres -c "create role kaifapingtai login password 'kaifapingtai'"
fi
if [ "$(as_postgres -c "select 1 from pg_database where datname='kaifapingtai'")" != "1" ]; then
  as_postgres -c "create database kaifapingtai owner kaifapingtai"
fi

PGOPTIONS=--client-min-messages=warning PGPASSWORD=kaifapingtai psql -h localhost -p "$port" -U kaifapingtai -d kaifapingtai \
  -v ON_ERROR_STOP=1 -q -f "$here/schema.sql"
echo "PostgreSQL $ver/$name on port $port: database kaifapingtai ready"
